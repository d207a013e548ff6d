/*
 * Checks Module1's helpers with xUnit facts. Each fact builds windows, documents, contexts and
 * entries as structs on its own stack or in native memory, points Module1's static globals at
 * them, calls one group of methods, and then reads back the fields that the called code wrote,
 * such as a document's last message or Module1.Released. Facts that use shared statics set or
 * clear them first, so they do not depend on which fact ran before.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

// One class, so that the tests of Module1's globals never run at the same time.
public unsafe class Module1Tests
{
    /// <summary>
    /// These are standard HRESULT failure codes written as signed 32-bit ints, the form in which
    /// the buffer checks and the advise methods are expected to return them.
    /// </summary>
    private const int E_INVALIDARG = -2147024809;
    private const int E_FAIL = -2147467259;

    /// <summary>
    /// Procedure fills this in, so that a fact can see which message and lParam reached a window
    /// procedure; a function pointer target can capture nothing, which is why the field is static.
    /// </summary>
    private static (uint Message, long LParam) received;

    /// <summary>
    /// Serves as a window procedure through a function pointer. Answering the message times two
    /// proves the call came through here, so 21 comes back as 42.
    /// </summary>
    private static long Procedure(HWND__* window, uint message, ulong wParam, long lParam) {
        received = (message, lParam);
        return message * 2L;
    }

    [Fact]
    public void PendingKeyIsPackedAndStoredOnlyWhileNoneIsPending() {
        // Key 0x1234 with count 3 is expected to pack to 0x01030834, and a count of 0 packs the
        // same as a count of 1.
        Assert.Equal(0x01030834u, Module1.PackKeyCode(0x1234, 3));
        Assert.Equal(Module1.PackKeyCode(0x1234, 1), Module1.PackKeyCode(0x1234, 0));

        Document document = default;
        // The window's index-0 value holds the document's address, which is the only link by which
        // the notification can reach the document.
        HWND__ window = new HWND__ { Data = (long)&document };
        Module1.PendingKey = 0u;
        // Key 63 is expected to store nothing and send no message.
        Module1.SetPendingKeyAndNotify(&window, 63, 1);
        Assert.Equal((0u, 0u), (Module1.PendingKey, document.Message));
        // A key accepted while none is pending is stored packed, and the document receives message
        // 1798 with wParam 0 and lParam 1.
        Module1.SetPendingKeyAndNotify(&window, 0x1234, 3);
        Assert.Equal(0x01030834u, Module1.PendingKey);
        Assert.Equal((1798u, 0ul, 1L), (document.Message, document.WParam, document.LParam));

        // Clearing the recorded message lets the next assertion show that neither call below sends
        // anything, and neither replaces a key that is already pending.
        document.Message = 0u;
        Module1.SetPendingKeyAndNotify(&window, 0x4321, 1);
        Module1.SetPendingKey(0x4321, 1);
        Assert.Equal((0x01030834u, 0u), (Module1.PendingKey, document.Message));

        // SetPendingKey also rejects 63 and stores 0x1234, but the document's message stays 0.
        Module1.PendingKey = 0u;
        Module1.SetPendingKey(63, 1);
        Assert.Equal(0u, Module1.PendingKey);
        Module1.SetPendingKey(0x1234, 3);
        Assert.Equal((0x01030834u, 0u), (Module1.PendingKey, document.Message));
        Module1.PendingKey = 0u;
    }

    [Fact]
    public void LoadModuleLoadsARealLibraryOrGivesNull() {
        // .NET on Linux ships libSystem.Native.so in its runtime directory, so that path loads,
        // while a path to no file gives null.
        fixed (char* real = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "libSystem.Native.so"), missing = "/nowhere/libnothing.so") {
            Assert.True(Module1.LoadModule(real) != null);
            Assert.True(Module1.LoadModule(missing) == null);
        }
    }

    [Fact]
    public void BufferChecksRejectACountOfZeroOrAboveTheMaximum() {
        // Each check takes a destination, a count and a maximum. With a maximum of 8, counts 1 and
        // 8 pass with 0, while counts 0 and 9 give E_INVALIDARG. The accepted range is therefore 1
        // to the maximum inclusive, and a null destination is not refused in these cases.
        delegate*<char*, ulong, ulong, int>[] checks = {
            &Module1.CheckCopyDestination, &Module1.CheckAppendDestination, &Module1.CheckFormatDestination,
            &Module1.CheckPrintDestination, &Module1.CheckLengthArguments, &Module1.CheckGetsDestination };
        int[] expected = { 0, 0, E_INVALIDARG, E_INVALIDARG };
        for (int i = 0; i < checks.Length; i++) {
            Assert.Equal(expected, new[] { checks[i](null, 1, 8), checks[i](null, 8, 8), checks[i](null, 0, 8), checks[i](null, 9, 8) });
        }
        delegate*<sbyte*, ulong, ulong, int> ansi = &Module1.CheckCopyDestination;
        Assert.Equal(expected, new[] { ansi(null, 1, 8), ansi(null, 8, 8), ansi(null, 0, 8), ansi(null, 9, 8) });
    }

    [Fact]
    public void ResolveValueAsksTheOwnerFirstThenTheWindow() {
        // An owner that converts to an int gives its own value; a null owner falls back to the
        // window's Value.
        HWND__ window = new HWND__ { Value = 3 };
        Assert.Equal(7, Module1.ResolveValue(7, &window));
        Assert.Equal(3, Module1.ResolveValue(null, &window));
    }

    [Fact]
    public void AttachHandleKeepsTheFirstHandle() {
        // The slot starts at zero. The first AttachHandle writes a GCHandle into it, and a second
        // call with another object leaves it unchanged.
        IntPtr slot = IntPtr.Zero;
        an first = new an();
        Module1.AttachHandle((ff*)&slot, first);
        IntPtr kept = slot;
        Module1.AttachHandle((ff*)&slot, new an());
        Assert.Equal(kept, slot);
        Assert.Same(first, GCHandle.FromIntPtr(slot).Target);
        // A GCHandle keeps its object alive until it is freed, so the fact frees the handle that
        // AttachHandle made.
        GCHandle.FromIntPtr(slot).Free();
    }

    [Fact]
    public void ScaleValueDividesByTheScreenUnit() {
        // Expected values: 600, 10 and 0 against 720 give 3, 1 and 1; 4000 gives 20 and 5000 gives
        // 5; and 600 against 100 or 800 gives 1.
        Assert.Equal(1, Module1.ScaleValue(600, 100));
        Assert.Equal(1, Module1.ScaleValue(600, 800));
        Assert.Equal(1, Module1.ScaleValue(10, 720));
        Assert.Equal(1, Module1.ScaleValue(0, 720));
        Assert.Equal(3, Module1.ScaleValue(600, 720));
        Assert.Equal(20, Module1.ScaleValue(4000, 720));
        Assert.Equal(5, Module1.ScaleValue(5000, 720));
    }

    [Fact]
    public void SendEditorMessageReachesTheWindowsDocument() {
        // The document reached through the window answers with its Value, 42, and records the
        // message, wParam and lParam it was sent.
        Document document = new Document { Value = 42 };
        HWND__ window = new HWND__ { Data = (long)&document };
        Assert.Equal(42L, Module1.SendEditorMessage(&window, 77u, 5ul, 6L));
        Assert.Equal((77u, 5ul, 6L), (document.Message, document.WParam, document.LParam));
        // A default window has Data 0, so no document is reached and the answer is 0.
        HWND__ bare = default;
        Assert.Equal(0L, Module1.SendEditorMessage(&bare, 77u, 5ul, 6L));
    }

    [Fact]
    public void ClosingPunctuationIsTestedOnTheFirstUnit() {
        // The ideographic comma and a closing parenthesis count as closing. An opening
        // parenthesis, a letter, and a character outside the Basic Multilingual Plane, which C#
        // stores as a surrogate pair, do not.
        fixed (char* comma = "、", close = ")", open = "(", letter = "a", pair = "\U0001D11E") {
            Assert.Equal(new[] { 1, 1, 0, 0, 0 }, new[] {
                Module1.IsClosingPunctuation(comma), Module1.IsClosingPunctuation(close), Module1.IsClosingPunctuation(open),
                Module1.IsClosingPunctuation(letter), Module1.IsClosingPunctuation(pair) });
        }
    }

    [Fact]
    public void SecondPositionIsFirstByOffsetOrByTheLineList() {
        // The three lines are linked head, middle, last, and the document's First is head.
        Line last = default;
        Line middle = new Line { Next = &last };
        Line head = new Line { Next = &middle };
        Line other = default, another = default;
        Document document = new Document { First = &head };
        // On one line the offsets decide: 3 lies before 5, which gives 1, and equal offsets give
        // 0.
        Assert.Equal(1, Module1.IsSecondPositionFirst(&document, &middle, 5, &middle, 3));
        Assert.Equal(0, Module1.IsSecondPositionFirst(&document, &middle, 3, &middle, 3));
        // On different lines the list order decides and the offsets do not: middle comes before
        // last, so offset 9 on middle is first even against offset 0 on last, and the reverse case
        // with head gives 0.
        Assert.Equal(1, Module1.IsSecondPositionFirst(&document, &last, 0, &middle, 9));
        Assert.Equal(0, Module1.IsSecondPositionFirst(&document, &head, 9, &last, 0));
        Assert.Equal(0, Module1.IsSecondPositionFirst(&document, &other, 0, &another, 0));
    }

    /// <summary>
    /// CreatePopupMenu returns the list count after adding, so menu handles start at 1 and a menu's
    /// list sits at its handle minus 1.
    /// </summary>
    private static string MenuOf(HMENU__* menu, char** items) {
        var entries = Module1.Menus[(int)menu - 1];
        // An entry with flags 2048 is a separator and must carry 0 as its item; every other
        // entry's item must be the pointer stored at items[Id].
        Assert.All(entries, e => Assert.Equal(e.Flags == 2048u ? 0L : (long)items[e.Id], e.Item));
        return string.Join(" ", entries.Select(e => e.Flags == 2048u ? "-" : $"{e.Id}:{e.Flags}"));
    }

    [Fact]
    public void MenusGreyTheirItemsOnADocumentThatCantBeEdited() {
        // Each slot gets a distinct number, 1000 plus its index, as its pointer; MenuOf only
        // compares these values and never reads through them.
        char** items = stackalloc char*[40];
        for (int i = 0; i < 40; i++) {
            items[i] = (char*)(1000 + i);
        }
        Document editable = new Document { Editable = 1 };
        Document readOnly = default;
        // On an editable document every item is enabled. On one that cannot be edited, every item
        // except 26 and 27 gets flags 1.
        Assert.Equal("26:0 28:0 27:0 29:0 34:0 35:0 36:0 - 25:0 33:0", MenuOf(Module1.BuildEditMenu(null, &editable, 60, items), items));
        Assert.Equal("26:0 28:1 27:0 29:1 34:1 35:1 36:1 - 25:1 33:1", MenuOf(Module1.BuildEditMenu(null, &readOnly, 60, items), items));
        // With 0 instead of 60 as the third argument, only 34, the separator, 25 and 33 remain.
        Assert.Equal("34:0 - 25:0 33:0", MenuOf(Module1.BuildEditMenu(null, &editable, 0, items), items));
        Assert.Equal("30:0 31:0", MenuOf(Module1.BuildSelectionMenu(null, &editable, items), items));
        Assert.Equal("30:1 31:1", MenuOf(Module1.BuildSelectionMenu(null, &readOnly, items), items));
    }

    [Fact]
    public void ItemIsActiveUntilResetAndForwardsInMode2() {
        // ᝍ is cast to Item* because the item methods take that pointer type. Either state alone
        // makes the item active, and ResetItem clears both.
        ᝍ item = new ᝍ { First = true };
        Assert.Equal(1, Module1.IsItemActive((Item*)&item));
        item = new ᝍ { Second = true };
        Assert.Equal(1, Module1.IsItemActive((Item*)&item));
        item.First = true;
        Module1.ResetItem((Item*)&item);
        Assert.Equal(0, Module1.IsItemActive((Item*)&item));

        Entry target = default;
        byte data = 0;
        // Kind, data and size reach the target entry unchanged, and the mode is 2.
        Module1.ForwardWithMode((Item*)&item, &target, null, 9u, &data, 4u);
        Assert.True(target.Data == &data);
        Assert.Equal((9u, 4u, 2u), (target.Kind, target.Size, target.Mode));
    }

    [Fact]
    public void ColoursBlendAndGoToHslAndBack() {
        // 125 matches (200 × 1 + 100 × (4 − 1)) / 4. With 0 for both of the last two arguments,
        // integer division throws.
        Assert.Equal(125u, Module1.BlendColors(200u, 100u, 1u, 4u));
        Assert.Throws<DivideByZeroException>(() => Module1.BlendColors(200u, 100u, 0u, 0u));

        double hue, saturation, lightness;
        // 0x0000FF comes out as hue 0, saturation 1 and lightness 0.5, so the low byte is the
        // channel at hue 0, the one the comment below calls red.
        Module1.ColorToHsl(0x0000FFu, &hue, &saturation, &lightness);
        Assert.Equal((0.0, 1.0, 0.5), (hue, saturation, lightness));
        Module1.ColorToHsl(0x808080u, &hue, &saturation, &lightness);
        Assert.Equal(0.0, saturation);
        Assert.Equal(0x808080u, Module1.HslToColor(hue, saturation, lightness));

        // Red, green and blue each the largest channel; the first wraps a negative hue, the
        // second is lighter than 0.5.
        foreach (uint color in new uint[] { 0x8030C0u, 0xE0F0A0u, 0xC08030u }) {
            // For 0xE0F0A0 the largest and smallest bytes are 240 and 160, so its HSL lightness is
            // (240 + 160) / 2 / 255, about 0.78.
            Module1.ColorToHsl(color, &hue, &saturation, &lightness);
            uint back = Module1.HslToColor(hue, saturation, lightness);
            // Shifts of 0, 8 and 16 pick out the three channel bytes, and after the round trip
            // each may differ from the original by at most 1.
            for (int shift = 0; shift < 24; shift += 8) {
                Assert.InRange((int)((back >> shift) & 255u) - (int)((color >> shift) & 255u), -1, 1);
            }
        }
    }

    [Fact]
    public void DeleteInstanceDestroysAndReleasesOnlyWithBit1() {
        // The block comes from NativeMemory, so freeing it through Module1.free, which calls
        // NativeMemory.Free, is valid.
        ᠬ* first = (ᠬ*)NativeMemory.AllocZeroed((nuint)sizeof(ᠬ));
        Module1.Released = null;
        // Flag 0 destroys the instance and frees nothing, while flag 1 also frees it, which
        // Released records; both calls return the pointer they were given.
        Assert.True(Module1.DeleteInstance(first, 0u) == first);
        Assert.True(first->Destroyed && Module1.Released == null);
        Assert.True(Module1.DeleteInstance(first, 1u) == first);
        Assert.True(Module1.Released == first);

        ᠻ* second = (ᠻ*)NativeMemory.AllocZeroed((nuint)sizeof(ᠻ));
        Module1.Released = null;
        Assert.True(Module1.DeleteInstance(second, 0u) == second);
        Assert.True(second->Destroyed && Module1.Released == null);
        Assert.True(Module1.DeleteInstance(second, 1u) == second);
        Assert.True(Module1.Released == second);
    }

    [Fact]
    public void DragAndDropAnswerWithTheirCodes() {
        // QueryContinueDrag gives 0x40101 for (1, 1), 0x40100 for (0, 0) and 0 for (0, 1); the
        // three advise methods give E_FAIL.
        Assert.Equal(0x40101, Module1.QueryContinueDrag(null, 1, 1u));
        Assert.Equal(0x40100, Module1.QueryContinueDrag(null, 0, 0u));
        Assert.Equal(0, Module1.QueryContinueDrag(null, 0, 1u));
        Assert.Equal(0x40102, Module1.GiveFeedback(null, 1u));
        Assert.Equal(0x40130, Module1.GetCanonicalFormatEtc(null, null, null));
        Assert.Equal(E_FAIL, Module1.DAdvise(null, null, 0u, null, null));
        Assert.Equal(E_FAIL, Module1.DUnadvise(null, 0u));
        Assert.Equal(E_FAIL, Module1.EnumDAdvise(null, null));
    }

    [Fact]
    public void GuidsDifferByAnyByte() {
        // Two default Guids compare equal. Changing only byte 15, the last of the 16, makes them
        // differ, so the comparison reaches the end.
        Guid first = default, second = default;
        Assert.False(Module1.GuidsDiffer(&first, &second));
        ((byte*)&second)[15] = 1;
        Assert.True(Module1.GuidsDiffer(&first, &second));
    }

    [Fact]
    public void SendPointerMessageAnswersFromTheWindowProcedure() {
        // The window's procedure field holds Procedure, so Procedure answers the message: 21 comes
        // back as 42, and the lParam is data's address.
        HWND__ window = new HWND__ { Procedure = (long)(delegate*<HWND__*, uint, ulong, long, long>)&Procedure };
        ᠺ data = default;
        Assert.Equal(42u, Module1.SendPointerMessage(&window, 21u, &data));
        Assert.Equal((21u, (long)&data), received);
    }

    [Fact]
    public void DialogTemplateComesFromTheModuleOrFromTheResourceModule() {
        HINSTANCE__ module = default;
        // Each of the six resources has Data pointing at itself and a size of 10 plus its index,
        // so the returned pointer and size show which one was found.
        HRSRC__* found = stackalloc HRSRC__[6];
        (IntPtr Module, ulong Id)[] places = { ((IntPtr)(&module), 100), (IntPtr.Zero, 100), (IntPtr.Zero, 500), (IntPtr.Zero, 400), (IntPtr.Zero, 600), (IntPtr.Zero, 200) };
        Module1.ResourceModule = null;
        Module1.Resources.Clear();
        for (int i = 0; i < places.Length; i++) {
            found[i] = new HRSRC__ { Data = found + i, Size = (uint)(10 + i) };
            Module1.Resources[(places[i].Module, places[i].Id, 5L)] = (IntPtr)(found + i);
        }
        uint size = 0u;
        Assert.True(Module1.LoadDialogTemplate(100, 33, &module, &size) == found + 0 && size == 10u);
        // An id of 0x10000 + 100 with no module finds the entry stored as 100 in the program
        // itself.
        Assert.True(Module1.LoadDialogTemplate(0x10000 + 100, 0, null, &size) == found + 1 && size == 11u);
        // With id 200 and no module, the second argument picks the entry: 33 finds 500, 39 finds
        // 600, and 300 with 41 finds 400.
        Assert.True(Module1.LoadDialogTemplate(200, 33, null, &size) == found + 2 && size == 12u);
        Assert.True(Module1.LoadDialogTemplate(200, 39, null, &size) == found + 4);
        Assert.True(Module1.LoadDialogTemplate(300, 41, null, &size) == found + 3);
        // With the module given, 200 with 33 finds the program's own entry 200 instead of 500.
        Assert.True(Module1.LoadDialogTemplate(200, 33, &module, &size) == found + 5 && size == 15u);
        // 200 with 41 also finds entry 200, and null is accepted for the size pointer.
        Assert.True(Module1.LoadDialogTemplate(200, 41, null, null) == found + 5);
        size = 77u;
        // When nothing matches, the result is null and size keeps its 77.
        Assert.True(Module1.LoadDialogTemplate(999, 33, &module, &size) == null && size == 77u);
    }

    [Fact]
    public void CloseHelperWindowPutsTheOldProcedureBackBeforeClosing() {
        // The helper's current procedure is 0, so received changes only if the saved Procedure is
        // put back before the message is sent.
        HWND__ helper = default;
        Module1.HelperWindow = &helper;
        Module1.PreviousHelperProcedure = (long)(delegate*<HWND__*, uint, ulong, long, long>)&Procedure;
        received = default;
        Module1.CloseHelperWindow();
        Assert.Equal((16u, 0L), received);
        Assert.True(Module1.HelperWindow == null && Module1.PreviousHelperProcedure == 0L);
    }

    [Fact]
    public void EntriesAreFoundByIdAndRead() {
        Entry entry = new Entry { Value = 5 };
        Module1.Entries.Clear();
        Module1.Entries[7] = (IntPtr)(&entry);
        Assert.True(Module1.LookupEntry(7) == &entry);
        Assert.Equal(5, Module1.GetEntryValue(Module1.LookupEntry(7)));
        Assert.True(Module1.LookupEntry(8) == null);
    }

    [Fact]
    public void FileDialogEventsAnswerSOkAndLeaveTheResponse() {
        // All six events are expected to return 0, and neither response handler changes the 7 it
        // is given.
        int response = 7;
        Assert.Equal(new int[6], new[] {
            Module1.OnFolderChange(null, null), Module1.OnSelectionChange(null, null), Module1.OnFolderChanging(null, null, null),
            Module1.OnShareViolation(null, null, null, (FDE_SHAREVIOLATION_RESPONSE*)&response),
            Module1.OnOverwrite(null, null, null, (FDE_OVERWRITE_RESPONSE*)&response),
            Module1.OnButtonClicked(null, null, 1u) });
        Assert.Equal(7, response);

        IFileDialog* dialog = null;
        IShellItem* item = null;
        IFileDialogEvents* events = null;
        IFileDialogCustomize* customize = null;
        Assert.True(Module1.ToVoidPointer(&dialog) == &dialog && Module1.ToVoidPointer(&item) == &item);
        Assert.True(Module1.ToVoidPointer(&events) == &events && Module1.ToVoidPointer(&customize) == &customize);
    }

    [Fact]
    public void FileTypesMapToIndexesAndBack() {
        uint flags = 99u;
        // 37 has three bits set, 1, 4 and 32, and indexes 1 to 3 give types 10, 6 and 4.
        Assert.Equal(new ushort[] { 10, 6, 4 }, new[] { Module1.GetTypeByIndex(37, 1u, null), Module1.GetTypeByIndex(37, 2u, null), Module1.GetTypeByIndex(37, 3u, null) });
        // 2048 alone gives type 14 with extra flags 0x200000; adding 512 keeps type 14 but the
        // flags drop to 0.
        Assert.Equal(((ushort)14, 0x200000u), (Module1.GetTypeByIndex(2048, 1u, &flags), flags));
        Assert.Equal(((ushort)14, 0u), (Module1.GetTypeByIndex(512 | 2048, 1u, &flags), flags));
        // flags is set to 99 first so that the fact can see index 0, and index 4, one past the
        // three bits, write 0 into it.
        flags = 99u;
        Assert.Equal(((ushort)0, 0u), (Module1.GetTypeByIndex(37, 0u, &flags), flags));
        flags = 99u;
        Assert.Equal(((ushort)0, 0u), (Module1.GetTypeByIndex(37, 4u, &flags), flags));

        // Every bit that GetTypeByIndex walks, each type mapped back to its position.
        ushort mask = 0x9FFD;
        // 0x9FFD has 13 bits set (1, every power of two from 4 to 4096, and 32768), so indexes 1
        // to 13 cover them all.
        for (uint index = 1u; index <= 13u; index++) {
            ushort type = Module1.GetTypeByIndex(mask, index, &flags);
            if (flags == 0u) {
                Assert.Equal(index, Module1.GetIndexByType(mask, type));
            }
        }
        Assert.Equal(3u, Module1.GetIndexByType(37, 2));
    }

    private static byte[] Stored(string text) {
        // The text is NUL-terminated, so ᜀ's digit loop stops at the end of the number.
        return Encoding.ASCII.GetBytes(text + "\0");
    }

    [Fact]
    public void TrialRefusesAnOldStartAndTimesOutOfOrder() {
        // Each start and last time is stored as the decimal text of the time XORed with key; XOR
        // with the same key undoes itself, which is how ᜀ reads the time back.
        const uint key = 0x5A5A5A5Au;
        uint now = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // 31 days back is 2,678,400 seconds; the other times lie one day back, two days back, one
        // hour back and one hour ahead.
        fixed (byte* empty = Stored(""), zero = Stored("0"), set = Stored(now.ToString()),
               oldStart = Stored(((now - 31u * 86400u) ^ key).ToString()), start = Stored(((now - 86400u) ^ key).ToString()),
               before = Stored(((now - 2u * 86400u) ^ key).ToString()), after = Stored(((now + 3600u) ^ key).ToString()),
               recent = Stored(((now - 3600u) ^ key).ToString())) {
            // Text with no digits and the text 0 both count as no date set; the current time as a
            // number counts as set.
            Assert.Equal(new[] { 0L, 0L, 1L }, new[] { Module1.IsDateSet((sbyte*)empty), Module1.IsDateSet((sbyte*)zero), Module1.IsDateSet((sbyte*)set) });
            Assert.Equal(0, Module1.IsWithinTrialPeriod((sbyte*)oldStart, (sbyte*)recent, key));
            // With a start one day ago, a last time one hour ahead, or one before the start, is
            // refused as well.
            Assert.Equal(0, Module1.IsWithinTrialPeriod((sbyte*)start, (sbyte*)after, key));
            Assert.Equal(0, Module1.IsWithinTrialPeriod((sbyte*)start, (sbyte*)before, key));
            Assert.Equal(0, Module1.GetTrialDaysLeft((sbyte*)oldStart, key));
        }
    }

    [Fact]
    public void SharedStateIsReleasedOnce() {
        void* buffer = NativeMemory.Alloc(8);
        Module1.SharedBuffer = buffer;
        Module1.SharedBufferLength = 8;
        Module1.ReleaseSharedBuffer();
        Assert.True(Module1.Released == buffer && Module1.SharedBuffer == null && Module1.SharedBufferLength == 0);
        // With Released reset, a second call must leave it null, so nothing is freed twice.
        Module1.Released = null;
        Module1.ReleaseSharedBuffer();
        Assert.True(Module1.Released == null);

        void* resource = NativeMemory.Alloc(8);
        Module1.SharedResource = resource;
        // Released is still null from above. While any one of the three users holds the resource,
        // it is neither freed nor cleared.
        for (int user = 0; user < 3; user++) {
            Module1.FirstResourceUser = user == 0 ? resource : null;
            Module1.SecondResourceUser = user == 1 ? resource : null;
            Module1.ThirdResourceUser = user == 2 ? resource : null;
            Module1.ReleaseSharedResource();
            Assert.True(Module1.SharedResource == resource && Module1.Released == null);
        }
        // After the loop only the third user still holds the resource; clearing that one lets the
        // next call free it and null the pointer.
        Module1.ThirdResourceUser = null;
        Module1.ReleaseSharedResource();
        Assert.True(Module1.Released == resource && Module1.SharedResource == null);
    }

    [Fact]
    public void ActiveFormatKeepsKindsOrRegistersNames() {
        Module1.Formats.Clear();
        Module1.ActiveFormat = 0;
        fixed (char* first = "First", second = "Second", empty = "") {
            Assert.Equal(1, Module1.SetActiveFormat(2, null));
            Assert.Equal(2, Module1.ActiveFormat);
            // Kind 3 registers the name and stores the number that RegisterClipboardFormatW gave
            // it, counting from 0xC000; switching to another name removes the earlier one's
            // registration.
            Assert.Equal(1, Module1.SetActiveFormat(3, first));
            Assert.Equal(Module1.Formats["First"], Module1.ActiveFormat);
            Assert.Equal(1, Module1.SetActiveFormat(3, second));
            Assert.Equal(Module1.Formats["Second"], Module1.ActiveFormat);
            Assert.False(Module1.Formats.ContainsKey("First"));
            Assert.Equal(1, Module1.SetActiveFormat(1, null));
            Assert.True(Module1.Formats.ContainsKey("Second"));
            // An empty or null name with kind 3, and kind 4 at all, fail with 0 and leave
            // ActiveFormat at 1.
            Assert.Equal(new[] { 0, 0, 0 }, new[] { Module1.SetActiveFormat(3, empty), Module1.SetActiveFormat(3, null), Module1.SetActiveFormat(4, first) });
            Assert.Equal(1, Module1.ActiveFormat);
        }
    }

    [Fact]
    public void InputMethodIsToldOnlyWhileOpen() {
        // The window points at the local context, so assigning a new context below changes what
        // the window sees.
        HIMC__ context = new HIMC__ { Open = 1 };
        Document document = new Document { Value = 0x12345678 };
        HWND__ window = new HWND__ { Context = &context };
        // While the context is open, mode 1 and mode 0 each notify with action 21 (index 1 and
        // index 4 respectively) and release the context once per call.
        Assert.Equal(1, Module1.SetDisplayMode(&window, 1));
        Assert.Equal((21u, 1u, 1), (context.Action, context.Index, context.Released));
        Assert.Equal(1, Module1.SetDisplayMode(&window, 0));
        Assert.Equal((21u, 4u, 2), (context.Action, context.Index, context.Released));
        // This is the top 16 bits of what the editor reports: 0x12345678 shifted right by 16 is
        // 0x1234.
        Assert.Equal(0x1234, Module1.GetUpperStatus(&window, &document));

        // With the context closed, both calls give 0 and nothing is notified, yet each call still
        // releases the context, which makes 2.
        context = new HIMC__ { Open = 0 };
        Assert.Equal(0, Module1.SetDisplayMode(&window, 1));
        Assert.Equal(0, Module1.GetUpperStatus(&window, &document));
        Assert.Equal((0u, 2), (context.Action, context.Released));

        HWND__ bare = default;
        Assert.Equal(0, Module1.SetDisplayMode(&bare, 1));
    }

    private static T Filled<T>() {
        // Boxing first lets FieldInfo.SetValue change the boxed copy; on an unboxed struct each
        // change would land in a temporary copy and be lost.
        object state = default(T);
        int value = 0;
        // Each int instance field gets its own value, 1, 2, 3 and so on, so a field left uncopied
        // or copied into the wrong place breaks equality.
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) {
            if (field.FieldType == typeof(int)) {
                field.SetValue(state, ++value);
            }
        }
        return (T)state;
    }

    [Fact]
    public void LayoutStateCopiesEveryField() {
        LayoutState source = Filled<LayoutState>();
        LayoutState target = default;
        target.CopyFrom(ref source);
        // Assert.Equal on these structs compares them field by field through ValueType.Equals.
        Assert.Equal(source, target);
    }

    [Fact]
    public void StateSnapshotCopiesEveryField() {
        StateSnapshot source = Filled<StateSnapshot>();
        StateSnapshot target = default;
        target.CopyFrom(ref source);
        Assert.Equal(source, target);

        Enterprise.StateSnapshot named = Filled<Enterprise.StateSnapshot>();
        Enterprise.StateSnapshot copy = default;
        copy.CopyFrom(ref named);
        Assert.Equal(named, copy);
    }
}
