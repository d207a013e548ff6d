/*
 * Static helpers for a native Win32 editor window, working on raw pointers and on shared static
 * fields of Module1. Two methods reach the document the same way: they lock the pointer stored at
 * window-long index 0 with GlobalLock, pass it to HandleDocumentMessage, and then unlock it by
 * reading that slot a second time. Other helpers pack key codes into PendingKey, build popup
 * menus, convert colors between packed RGB and HSL, map mask bits to type codes and back, and load
 * dialog templates. COM data-object, drop-source and file-dialog callbacks return fixed results.
 * Static state such as PendingKey, ActiveFormat, SharedBuffer and HelperWindow is only replaced or
 * cleared under the checks shown, so the order of calls matters.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

internal partial class Module1
{
    internal unsafe static void SetPendingKeyAndNotify(HWND__* window, ushort keyCode, uint count) {
        // A key is stored only when none is pending. Codes below 64 are ignored. Any code of 64 or
        // more has a set bit in bits 6-11 or 12-15, so the packed value is never 0, and
        // PendingKey == 0 reliably means "nothing pending".
        if (keyCode >= 64 && PendingKey == 0u) {
            Document* document = (Document*)GlobalLock(GetWindowLongPtrW(window, 0));
            // PendingKey is assigned before HandleDocumentMessage runs, so the key is already
            // stored during that call.
            PendingKey = PackKeyCode(keyCode, count);
            // The window long is read again for GlobalUnlock, so the slot must hold the same value
            // for the whole call.
            HandleDocumentMessage(document, 1798, 0, 1u);
            GlobalUnlock(GetWindowLongPtrW(window, 0));
        }
    }

    /// <summary>
    /// Does the same as SetPendingKeyAndNotify but sends no message and touches no window. The same
    /// rules apply: codes below 64 are ignored, and a pending key is never overwritten.
    /// </summary>
    internal static void SetPendingKey(ushort keyCode, uint count) {
        if (keyCode >= 64 && PendingKey == 0u) {
            PendingKey = PackKeyCode(keyCode, count);
        }
    }

    /// <summary>
    /// Spreads a 16-bit key code over four bytes. Bits 0-5 go to byte 0, bits 6-11 to byte 1, the
    /// count's low byte to byte 2, and bits 12-15 to byte 3. Example: keyCode 4660 with count 0
    /// gives count 1, a low part of 52 | 8&lt;&lt;8 and a high part of 1 | 1&lt;&lt;8, so the
    /// result is 0x01010834.
    /// </summary>
    internal static uint PackKeyCode(ushort keyCode, uint count) {
        uint packed;

        ushort low = (ushort)((keyCode & 63) | ((keyCode >> 6) & 63) << 8);

        // Only an exact 0 is raised to 1. A count of 256 passes this check but keeps only its low
        // byte, so 0 is stored.
        if (count == 0u) {
            count = 1u;
        }
        packed = low | (uint)(((count & 255u) | (uint)((keyCode >> 12) & 63) << 8) & 65535u) << 16;

        return packed;
    }

    internal unsafe static HINSTANCE__* LoadModule(char* path) {
        HINSTANCE__* module = LoadLibraryW(path);
        return module;
    }

    /// <summary>
    /// The buffer is never read. The result depends only on count and maxCount. A count of 0, or
    /// one above maxCount, gives the negative error code; anything else gives 0. The other
    /// Check*Destination and CheckLengthArguments methods follow the same rule.
    /// </summary>
    internal unsafe static int CheckCopyDestination(char* buffer, ulong count, ulong maxCount) {
        int result = 0;

        if (count == 0ul || count > maxCount) {
            result = -2147024809;
        }
        return result;
    }

    /// <summary>
    /// A non-null owner takes precedence, and the window is then ignored entirely.
    /// </summary>
    internal unsafe static int ResolveValue(object owner, HWND__* window) {
        int result;
        if (owner != null) {
            result = GetOwnerValue(owner);
        }
        else {
            result = GetWindowValue(window);
        }
        return result;
    }

    /// <summary>
    /// A slot that already holds a handle keeps it, and the new value is dropped. Otherwise the
    /// GCHandle keeps value reachable until that handle is freed. The overloads below differ only
    /// in their pointer and value types.
    /// </summary>
    internal unsafe static void AttachHandle(ff* slot, an value) {
        if (*(IntPtr*)slot == IntPtr.Zero) {
            *(IntPtr*)slot = (IntPtr)GCHandle.Alloc(value);
        }
    }

    internal unsafe static void AttachHandle(fz* slot, ᜧ value) {
        if (*(IntPtr*)slot == IntPtr.Zero) {
            *(IntPtr*)slot = (IntPtr)GCHandle.Alloc(value);
        }
    }

    internal unsafe static void AttachHandle(kc* slot, ka value) {
        if (*(IntPtr*)slot == IntPtr.Zero) {
            *(IntPtr*)slot = (IntPtr)GCHandle.Alloc(value);
        }
    }

    internal unsafe static void AttachHandle(bp* slot, ab value) {
        if (*(IntPtr*)slot == IntPtr.Zero) {
            *(IntPtr*)slot = (IntPtr)GCHandle.Alloc(value);
        }
    }

    internal unsafe static void AttachHandle(gl* slot, ak value) {
        if (*(IntPtr*)slot == IntPtr.Zero) {
            *(IntPtr*)slot = (IntPtr)GCHandle.Alloc(value);
        }
    }

    internal unsafe static void AttachHandle(hw* slot, hs value) {
        if (*(IntPtr*)slot == IntPtr.Zero) {
            *(IntPtr*)slot = (IntPtr)GCHandle.Alloc(value);
        }
    }

    /// <summary>
    /// Example: value 1000 at resolution 300 gives 300000 / 144000 = 2. Any product of 144000 or
    /// less divides by itself and gives 1. Value 20000 at resolution 200 gives 27, which is then
    /// capped to 5.
    /// </summary>
    internal static short ScaleValue(int value, ushort resolution) {
        int scaled;
        short result = 1;

        // Outside the open range 100-800, or for a value of 0, the result is always 1. Scaled
        // values above 20 become 5.
        if (resolution > 100 && resolution < 800 && value != 0) {
            scaled = value * resolution;
            // Math.Min picks the divisor: the product itself when it is 144000 or less, otherwise
            // 144000.
            scaled = scaled / Math.Min(144000, scaled);
            if (scaled > 20) {
                scaled = 5;
            }
            result = (short)scaled;
        }
        return result;
    }

    internal unsafe static long SendEditorMessage(HWND__* window, uint message, ulong wParam, long lParam) {
        Document* document;
        long result = 0L;

        // GlobalUnlock is called only when GlobalLock yielded a document, which keeps the two calls
        // paired. With no document, the result is 0.
        document = (Document*)GlobalLock(GetWindowLongPtrW(window, 0));
        if (document != null) {
            result = HandleDocumentMessage(document, message, wParam, lParam);
            GlobalUnlock(GetWindowLongPtrW(window, 0));
        }
        return result;
    }

    internal unsafe static int CheckAppendDestination(char* buffer, ulong count, ulong maxCount) {
        int result = 0;

        if (count == 0ul || count > maxCount) {
            result = -2147024809;
        }
        return result;
    }

    [return: MarshalAs(UnmanagedType.U2)]
    internal static char PassChar([MarshalAs(UnmanagedType.U2)] char value) {
        char result = value;
        return result;
    }

    /// <summary>
    /// Only the first UTF-16 unit at text is read. The result is 1 when it equals one of the listed
    /// codes: eight ASCII codes between 33 and 125, plus wider codes from 8217 up to 65439. Every
    /// other code gives 0.
    /// </summary>
    internal unsafe static int IsClosingPunctuation(char* text) {
        int code = *text;
        int result;

        switch (code) {
        case 33:
        case 37:
        case 41:
        case 44:
        case 46:
        case 63:
        case 93:
        case 125:
        case 8217:
        case 8221:
        case 12289:
        case 12290:
        case 12309:
        case 12443:
        case 12444:
        case 12539:
        case 65281:
        case 65289:
        case 65292:
        case 65294:
        case 65306:
        case 65307:
        case 65311:
        case 65341:
        case 65373:
        case 65377:
        case 65379:
        case 65380:
        case 65381:
        case 65438:
        case 65439:
            result = 1;
            break;
        default:
            result = 0;
            break;
        }
        return result;
    }

    /// <summary>
    /// On the same line, the result is 1 only when secondOffset is strictly less than firstOffset;
    /// equal offsets give 0. Otherwise the line list is walked from its head, and whichever of the
    /// two lines comes first decides. If neither line is found, the result is 0.
    /// </summary>
    internal unsafe static int IsSecondPositionFirst(Document* list, Line* firstLine, ushort firstOffset, Line* secondLine, ushort secondOffset) {
        if (firstLine == secondLine) {
            return secondOffset < firstOffset ? 1 : 0;
        }

        // The first pointer-sized field of the document is read as the head line, and the first
        // field of each line is read as the next line.
        Line* node = *(Line**)list;
        while (node != null) {
            if (node == firstLine) {
                return 0;
            }
            if (node == secondLine) {
                return 1;
            }
            node = *(Line**)node;
        }
        return 0;
    }

    /// <summary>
    /// state is 1 when IsDocumentEditable reports the document is not editable. Items 27 and 26
    /// always get state 0. Items 34, 25 and 33 are always added. Bits 4 and 16 each control two
    /// items. Items are appended in call order.
    /// </summary>
    internal unsafe static HMENU__* BuildEditMenu(HWND__* window, Document* document, int features, char** items) {
        HMENU__* menu = CreatePopupMenu();

        // Every item built with state is enabled or disabled together, depending on this one
        // editability check.
        int editable = IsDocumentEditable(document);
        uint state;
        if (editable != 0) {
            state = 0u;
        }
        else {
            state = 1u;
        }
        if ((features & 4) != 0) {
            AddMenuItem(window, document, menu, 26, items, 0u);
        }
        if ((features & 8) != 0) {
            AddMenuItem(window, document, menu, 28, items, state);
        }
        if ((features & 16) != 0) {
            AddMenuItem(window, document, menu, 27, items, 0u);
        }
        if ((features & 32) != 0) {
            AddMenuItem(window, document, menu, 29, items, state);
        }
        AddMenuItem(window, document, menu, 34, items, state);
        if ((features & 4) != 0) {
            AddMenuItem(window, document, menu, 35, items, state);
        }
        if ((features & 16) != 0) {
            AddMenuItem(window, document, menu, 36, items, state);
        }
        // A separator goes in just before items 25 and 33, which always end the menu.
        AppendMenuW(menu, 2048u, 0ul, 0L);
        AddMenuItem(window, document, menu, 25, items, state);
        AddMenuItem(window, document, menu, 33, items, state);
        // The caller receives the new popup menu and is responsible for destroying it.
        return menu;
    }

    /// <summary>
    /// Two fixed items, 30 and 31, both get the same state derived from editability, as in
    /// BuildEditMenu.
    /// </summary>
    internal unsafe static HMENU__* BuildSelectionMenu(HWND__* window, Document* document, char** items) {
        HMENU__* menu = CreatePopupMenu();

        int editable = IsDocumentEditable(document);
        uint state;
        if (editable != 0) {
            state = 0u;
        }
        else {
            state = 1u;
        }
        AddMenuItem(window, document, menu, 30, items, state);
        AddMenuItem(window, document, menu, 31, items, state);
        return menu;
    }

    internal unsafe static void ResetItem(Item* item) {
        ResetState((ᝍ*)item);
    }

    /// <summary>
    /// Both checks are always called, and the result is 1 when either returns true.
    /// </summary>
    internal unsafe static int IsItemActive(Item* item) {
        int result = ᜁ((ᝍ*)item) ? 1 : 0;
        if (awz((ᝍ*)item)) {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// The item argument is not used. Every call is forwarded with the fixed mode value 2.
    /// </summary>
    internal unsafe static void ForwardWithMode(Item* item, Entry* target, ᠧ* source, uint kind, void* data, uint size) {
        ForwardToEntry(target, source, kind, data, size, 2u);
    }

    /// <summary>
    /// Blends each byte channel separately: weight parts of firstColor plus (total - weight) parts
    /// of secondColor, divided by total. Adding half rounds to the nearest value. Example: red 255
    /// against 0 with weight 1 and total 2 gives (255 + 0 + 1) / 2 = 128. Bits above 23 of either
    /// input are dropped.
    /// </summary>
    internal static uint BlendColors(uint firstColor, uint secondColor, uint weight, uint total) {
        uint firstRed = firstColor & 255u;
        uint firstGreen = (firstColor >> 8) & 255u;
        uint firstBlue = (firstColor >> 16) & 255u;
        uint secondRed = secondColor & 255u;
        uint secondGreen = (secondColor >> 8) & 255u;
        uint secondBlue = (secondColor >> 16) & 255u;
        uint half = total / 2u;
        uint rest = total - weight;

        uint result = (byte)((firstRed * weight + secondRed * rest + half) / total)
            | (uint)(byte)((firstGreen * weight + secondGreen * rest + half) / total) << 8
            | (uint)(byte)((firstBlue * weight + secondBlue * rest + half) / total) << 16;
        return result;
    }

    /// <summary>
    /// Writes hue, saturation and lightness, each in the range 0 to 1. Example: pure red gives
    /// lightness 0.5, saturation 1 / (2 - 1) = 1 and hue 0. Pure green gives hue 2/6. Grays leave
    /// the else branch with hue and saturation at 0.
    /// </summary>
    internal unsafe static void ColorToHsl(uint color, double* hue, double* saturation, double* lightness) {
        uint red = color & 255u;
        uint green = (color >> 8) & 255u;
        uint blue = (color >> 16) & 255u;

        uint maxGreenBlue = green > blue ? green : blue;
        uint max = red > maxGreenBlue ? red : maxGreenBlue;
        uint minGreenBlue = green < blue ? green : blue;
        uint min = red < minGreenBlue ? red : minGreenBlue;

        double maxValue = max / 255.0;
        double minValue = min / 255.0;
        *lightness = (maxValue + minValue) / 2.0;

        if (max != min) {
            double redValue = red / 255.0;
            double greenValue = green / 255.0;
            double blueValue = blue / 255.0;

            double delta = maxValue - minValue;
            // The divisor depends on which half of the lightness range the color falls in, so
            // saturation stays within 0 to 1.
            if (*lightness < 0.5) {
                *saturation = delta / (maxValue + minValue);
            }
            else {
                *saturation = delta / (2.0 - (maxValue + minValue));
            }
            if (redValue == maxValue) {
                *hue = (greenValue - blueValue) / delta / 6.0;
            }
            else if (greenValue == maxValue) {
                *hue = (2.0 + (blueValue - redValue) / delta) / 6.0;
            }
            else {
                *hue = (4.0 + (redValue - greenValue) / delta) / 6.0;
            }

            // A red maximum with more blue than green gives a negative hue. Example: red 255,
            // green 0 and blue 128 give about -0.084, which becomes about 0.916.
            if (*hue < 0.0) {
                *hue = *hue + 1.0;
            }
        }
        else {
            *saturation = 0.0;
            *hue = 0.0;
        }
    }

    /// <summary>
    /// t is moved into 0 to 1 by at most one addition or subtraction of 1. After that, the first
    /// sixth rises linearly from p toward q, the range up to one half stays at q, the range up to
    /// two thirds falls back, and the rest stays at p.
    /// </summary>
    internal static double HueToRgb(double p, double q, double t) {
        if (t < 0.0) {
            t = t + 1.0;
        }
        if (t > 1.0) {
            t = t - 1.0;
        }
        double result;
        if (6.0 * t < 1.0) {
            result = p + (q - p) * t * 6.0;
        }
        else if (2.0 * t < 1.0) {
            result = q;
        }
        else if (3.0 * t < 2.0) {
            result = p + (q - p) * (0.6666666666666666 - t) * 6.0;
        }
        else {
            result = p;
        }
        return result;
    }

    /// <summary>
    /// The reverse of ColorToHsl. Example: hue 0, saturation 1 and lightness 0.5 give q = 1 and p =
    /// 0. Red uses t = 1/3 and lands on q, giving 255. Green uses t = 0 and gives p, which is 0.
    /// Blue wraps to t = 2/3 and gives p, which is 0. The packed result is 0x0000FF.
    /// </summary>
    internal static uint HslToColor(double hue, double saturation, double lightness) {
        double red;
        double green;
        double blue;
        if (saturation == 0.0) {
            blue = lightness;
            green = blue;
            red = green;
        }
        else {
            double q;
            if (lightness <= 0.5) {
                q = lightness * (1.0 + saturation);
            }
            else {
                q = lightness + saturation - lightness * saturation;
            }
            double p = 2.0 * lightness - q;
            red = HueToRgb(p, q, hue + 0.3333333333333333);
            green = HueToRgb(p, q, hue);
            blue = HueToRgb(p, q, hue - 0.3333333333333333);
        }

        // Each channel is truncated rather than rounded before it is masked to one byte, so a
        // color may not survive a round trip exactly.
        uint color = (uint)(red * 255.0) & 255u | ((uint)(green * 255.0) & 255u) << 8 |
         ((uint)(blue * 255.0) & 255u) << 16;
        return color;
    }

    /// <summary>
    /// Destroy always runs. The memory is released only when bit 0 of flags is set. In both cases
    /// the pointer that was passed in is returned.
    /// </summary>
    internal unsafe static void* DeleteInstance(ᠬ* instance, uint flags) {
        Destroy(instance);
        if ((flags & 1u) != 0u) {
            delete(instance);
        }
        return instance;
    }

    /// <summary>
    /// Returns a fixed code and reads or writes neither FORMATETC.
    /// </summary>
    internal unsafe static int GetCanonicalFormatEtc(DataObject* self, FORMATETC* formatIn, FORMATETC* formatOut) {
        int result = 262448;
        return result;
    }

    /// <summary>
    /// This method and the next two return the same fixed negative code without storing the sink or
    /// a connection.
    /// </summary>
    internal unsafe static int DAdvise(DataObject* self, FORMATETC* format, uint advf, IAdviseSink* sink, uint* connection) {
        int result = -2147467259;
        return result;
    }

    internal unsafe static int DUnadvise(DataObject* self, uint connection) {
        int result = -2147467259;
        return result;
    }

    internal unsafe static int EnumDAdvise(DataObject* self, IEnumSTATDATA** enumAdvise) {
        int result = -2147467259;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GuidsDiffer(Guid* first, Guid* second) {
        // Compares all 16 bytes, so any difference in any field counts.
        bool differ = memcmp(first, second, 16ul) != 0;
        return differ;
    }

    internal unsafe static uint SendPointerMessage(HWND__* window, uint message, ᠺ* data) {
        // The pointer is sent as lParam, with wParam set to 0.
        uint result = SendMessageW(window, message, 0ul, data);
        return result;
    }

    internal unsafe static void* DeleteInstance(ᠻ* instance, uint flags) {
        Destroy(instance);
        if ((flags & 1u) != 0u) {
            delete(instance);
        }
        return instance;
    }

    /// <summary>
    /// Escape takes precedence over button state. Otherwise a clear bit 0 in keyState gives one
    /// code, and a set bit gives 0.
    /// </summary>
    internal unsafe static int QueryContinueDrag(DropSource* self, int escapePressed, uint keyState) {
        int result;
        if (escapePressed != 0) {
            result = 262401;
        }
        else if ((keyState & 1u) == 0u) {
            result = 262400;
        }
        else {
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// The requested effect is ignored, and the same code is always returned.
    /// </summary>
    internal unsafe static int GiveFeedback(DropSource* self, uint effect) {
        int result = 262402;
        return result;
    }

    /// <summary>
    /// A passed module is searched alone, under the id as given. Without one, ResourceModule is
    /// searched under a variant-shifted id. Both paths fall back to the unshifted id in
    /// ResourceModule. Ids are truncated to 16 bits.
    /// </summary>
    internal unsafe static DLGTEMPLATE* LoadDialogTemplate(int dialogId, ushort variant, HINSTANCE__* module, uint* size) {
        HRSRC__* resource;
        void* data;
        DLGTEMPLATE* template = null;

        if (module != null) {
            // Only the low 16 bits of the id are used. Example: 70000 is looked up as 4464.
            resource = FindResourceW(module, (ulong)(ushort)dialogId, 5L);
            if (resource != null) {
                data = LoadResource(module, resource);
                template = (DLGTEMPLATE*)LockResource(data);
                if (size != null) {
                    *size = SizeofResource(module, resource);
                }
            }
        }
        else {
            int id = dialogId;
            switch (variant) {
            case 33:
                // Example: variant 39 with dialogId 120 first searches ResourceModule for 520. If
                // that is missing, the block below retries 120.
                id = id + 300;
                break;
            case 39:
                id = id + 400;
                break;
            case 41:
            case 43:
            case 49:
                id = id + 100;
                break;
            }

            resource = FindResourceW(ResourceModule, (ulong)(ushort)id, 5L);
            if (resource != null) {
                data = LoadResource(ResourceModule, resource);
                template = (DLGTEMPLATE*)LockResource(data);
                if (size != null) {
                    *size = SizeofResource(ResourceModule, resource);
                }
            }
        }

        // This fallback is reached from both branches. For variants with no offset, it repeats the
        // lookup the else branch just made.
        if (template == null) {
            resource = FindResourceW(ResourceModule, (ulong)(ushort)dialogId, 5L);
            if (resource != null) {
                data = LoadResource(ResourceModule, resource);
                template = (DLGTEMPLATE*)LockResource(data);
                if (size != null) {
                    *size = SizeofResource(ResourceModule, resource);
                }
            }
        }
        return template;
    }

    internal unsafe static void CloseHelperWindow()
    {
        // PreviousHelperProcedure and HelperWindow are read before they are cleared, so these steps
        // must stay in this order.
        SetWindowLongPtrW(HelperWindow, -4, PreviousHelperProcedure);
        PreviousHelperProcedure = 0L;
        SendMessageW(HelperWindow, 16u, 0ul, 0L);
        HelperWindow = null;
    }

    internal unsafe static int CheckFormatDestination(char* buffer, ulong count, ulong maxCount) {
        int result = 0;

        if (count == 0ul || count > maxCount) {
            result = -2147024809;
        }
        return result;
    }

    internal unsafe static Entry* LookupEntry(ushort id) {
        // Both this method and GetEntryValue return the helper's result unchanged, with no check
        // of their own.
        Entry* entry = FindEntry(id);
        return entry;
    }

    internal unsafe static int GetEntryValue(Entry* entry) {
        int value = ReadEntryValue(entry);
        return value;
    }

    internal unsafe static int CheckPrintDestination(char* buffer, ulong count, ulong maxCount) {
        int result = 0;

        if (count == 0ul || count > maxCount) {
            result = -2147024809;
        }
        return result;
    }

    /// <summary>
    /// This handler and the five below all return 0 and leave their pointer arguments, including
    /// any response, unwritten.
    /// </summary>
    internal unsafe static int OnFolderChange(FileDialogEvents* self, IFileDialog* dialog) {
        int result = 0;
        return result;
    }

    internal unsafe static int OnSelectionChange(FileDialogEvents* self, IFileDialog* dialog) {
        int result = 0;
        return result;
    }

    internal unsafe static int OnFolderChanging(FileDialogEvents* self, IFileDialog* dialog, IShellItem* folder) {
        int result = 0;
        return result;
    }

    internal unsafe static int OnShareViolation(FileDialogEvents* self, IFileDialog* dialog, IShellItem* item, FDE_SHAREVIOLATION_RESPONSE* response) {
        int result = 0;
        return result;
    }

    internal unsafe static int OnOverwrite(FileDialogEvents* self, IFileDialog* dialog, IShellItem* item, FDE_OVERWRITE_RESPONSE* response) {
        int result = 0;
        return result;
    }

    internal unsafe static int OnButtonClicked(FileDialogEvents* self, IFileDialogCustomize* customize, uint controlId) {
        int result = 0;
        return result;
    }

    /// <summary>
    /// The set bits of mask are numbered from 1 in the fixed order tested here, and index picks one
    /// of them. Example: mask 37 (bits 32, 4 and 1) with index 2 reaches bit 4 second and gives
    /// type 6. Index 0, or an index past the set bits, gives type 0.
    /// </summary>
    internal unsafe static ushort GetTypeByIndex(ushort mask, uint index, uint* extraFlags) {
        uint position;
        ushort type = 0;
        uint flags = 0u;
        position = 0u;
        if ((mask & 32) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 10;
            }
        }
        if ((mask & 8) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 7;
            }
        }
        if ((mask & 4) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 6;
            }
        }
        if ((mask & 1024) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 16;
            }
        }
        if ((mask & 64) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 11;
            }
        }
        if ((mask & 128) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 12;
            }
        }
        if ((mask & 256) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 13;
            }
        }
        if ((mask & 512) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 14;
            }
        }
        if ((mask & 2048) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 14;
                // Bit 2048 yields the same type as bit 512 and is told apart only by this extra
                // flag.
                flags = flags | 2097152u;
            }
        }
        if ((mask & 4096) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 17;
            }
        }
        if ((mask & 1) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 4;
            }
        }
        if ((mask & 16) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 8;
            }
        }
        if ((mask & 32768) != 0) {
            position = position + 1u;
            if (position == index) {
                type = 1;
            }
        }
        // The flags are written even when nothing matched, in which case 0 is written.
        if (extraFlags != null) {
            *extraFlags = flags;
        }
        return type;
    }

    /// <summary>
    /// Walks the same bit order as GetTypeByIndex and returns the 1-based position of the first set
    /// bit whose type matches. Example: mask 37 with type 4 returns 3.
    /// </summary>
    internal static uint GetIndexByType(ushort mask, ushort type) {
        uint position = 0u;
        if ((mask & 32) != 0) {
            position = position + 1u;
            if (type == 10) {
                return position;
            }
        }
        if ((mask & 8) != 0) {
            position = position + 1u;
            if (type == 7) {
                return position;
            }
        }
        if ((mask & 4) != 0) {
            position = position + 1u;
            if (type == 6) {
                return position;
            }
        }
        if ((mask & 1024) != 0) {
            position = position + 1u;
            if (type == 16) {
                return position;
            }
        }
        if ((mask & 64) != 0) {
            position = position + 1u;
            if (type == 11) {
                return position;
            }
        }
        if ((mask & 128) != 0) {
            position = position + 1u;
            if (type == 12) {
                return position;
            }
        }
        if ((mask & 256) != 0) {
            position = position + 1u;
            if (type == 13) {
                return position;
            }
        }
        if ((mask & 512) != 0) {
            position = position + 1u;
            if (type == 14) {
                return position;
            }
        }
        // Bit 2048 still takes a position but is never matched, so type 14 always resolves to bit
        // 512's position.
        if ((mask & 2048) != 0) {
            position = position + 1u;
        }
        if ((mask & 4096) != 0) {
            position = position + 1u;
            if (type == 17) {
                return position;
            }
        }
        if ((mask & 1) != 0) {
            position = position + 1u;
            if (type == 4) {
                return position;
            }
        }
        if ((mask & 16) != 0) {
            position = position + 1u;
            if (type == 8) {
                return position;
            }
        }
        if ((mask & 32768) != 0) {
            position = position + 1u;
            if (type == 1) {
                return position;
            }
        }

        // An unmatched type returns the number of listed bits set in mask, not 0. Example: mask 37
        // with type 99 returns 3.
        return position;
    }

    /// <summary>
    /// Only retypes the address for calls that take void**. The four overloads differ only in their
    /// parameter type.
    /// </summary>
    internal unsafe static void** ToVoidPointer(IShellItem** item) {
        void** result = (void**)item;
        return result;
    }

    internal unsafe static void** ToVoidPointer(IFileDialog** dialog) {
        void** result = (void**)dialog;
        return result;
    }

    internal unsafe static void** ToVoidPointer(IFileDialogEvents** events) {
        void** result = (void**)events;
        return result;
    }

    internal unsafe static void** ToVoidPointer(IFileDialogCustomize** customize) {
        void** result = (void**)customize;
        return result;
    }

    internal unsafe static int CheckCopyDestination(sbyte* buffer, ulong count, ulong maxCount) {
        int result = 0;

        if (count == 0ul || count > maxCount) {
            result = -2147024809;
        }
        return result;
    }

    internal unsafe static int CheckLengthArguments(char* buffer, ulong count, ulong maxCount) {
        int result = 0;

        if (count == 0ul || count > maxCount) {
            result = -2147024809;
        }
        return result;
    }

    /// <summary>
    /// Returns 1 when ᜀ of text with key 0 is nonzero, otherwise 0, widened to long.
    /// </summary>
    internal unsafe static long IsDateSet(sbyte* text) {
        int isSet;
        if (ᜀ(text, 0) != 0) {
            isSet = 1;
        }
        else {
            isSet = 0;
        }
        long result = isSet;
        return result;
    }

    /// <summary>
    /// All three conditions must hold: now is strictly after last, last is not before start, and
    /// now is less than 2592000 (30 times 86400) after start. Example: start 1000, last 2000 and
    /// now 3000 give 1. A now equal to last gives 0.
    /// </summary>
    internal unsafe static int IsWithinTrialPeriod(sbyte* startText, sbyte* lastText, uint key) {
        int result;

        uint start = ᜀ(startText, key);
        uint last = ᜀ(lastText, key);
        uint now = aid();
        if (now > last && last >= start && now < start + 2592000u) {
            result = 1;
        }
        else {
            result = 0;
        }
        return result;
    }

    internal unsafe static int GetTrialDaysLeft(sbyte* startText, uint key) {
        uint start = ᜀ(startText, key);
        uint now = aid();
        uint days;
        // The remaining span is divided by 86400 and rounded down. Example: now equal to start
        // gives 30, and now 100 later gives 29. Once the span is used up, the result is 0.
        if (start + 2592000u > now) {
            days = (start + 2592000u - now) / 86400u;
        }
        else {
            days = 0u;
        }
        return (int)days;
    }

    internal unsafe static int CheckGetsDestination(char* buffer, ulong count, ulong maxCount) {
        int result = 0;

        if (count == 0ul || count > maxCount) {
            result = -2147024809;
        }
        return result;
    }

    internal unsafe static void ReleaseSharedBuffer()
    {
        // SharedBuffer and SharedBufferLength are cleared together, so a second call does nothing.
        if (SharedBuffer != null) {
            free(SharedBuffer);
            SharedBuffer = null;
            SharedBufferLength = 0;
        }
    }

    /// <summary>
    /// Kinds below 3 are stored as they are; a negative kind wraps when cast to ushort. Kind 3
    /// registers the name through RegisterClipboardFormatW. A failed registration leaves
    /// ActiveFormat unchanged and returns 0.
    /// </summary>
    internal unsafe static int SetActiveFormat(int kind, char* name) {
        int result = 0;

        ushort format;
        // Any kind above 3, or kind 3 with a null name, falls through and returns 0 without
        // changing ActiveFormat.
        if (kind < 3) {
            ActiveFormat = (ushort)kind;
            result = 1;
        }
        else if (kind == 3 && name != null) {
            format = RegisterClipboardFormatW(name);
            if (format != 0) {
                // Only values of 3 or more came from RegisterClipboardFormatW, so only those are
                // handed to GlobalDeleteAtom before being replaced.
                if (ActiveFormat >= 3) {
                    GlobalDeleteAtom(ActiveFormat);
                }
                ActiveFormat = format;
                result = 1;
            }
        }
        return result;
    }

    internal unsafe static void ReleaseSharedResource()
    {
        // The shared resource is freed only once none of its three users remain.
        if (SharedResource != null && FirstResourceUser == null && SecondResourceUser == null && ThirdResourceUser == null) {
            FreeSharedResource(SharedResource);
            SharedResource = null;
        }
    }

    internal unsafe static ushort GetUpperStatus(HWND__* window, Document* document) {
        HIMC__* context;
        ushort result = 0;

        // Nothing is read unless the context exists and its open status is nonzero. Otherwise the
        // result is 0.
        context = ImmGetContext(window);
        // The context is handed back through ImmReleaseContext whether or not the check passes.
        if (context != null) {
            if (ImmGetOpenStatus(context) != 0) {
                // Only the high 16 bits of the query are kept. Example: 0x00050003 gives 5.
                result = (ushort)((QueryEditor(window, document, 0u, 0, 1u) >> 16) & 65535);
            }
            ImmReleaseContext(window, context);
        }
        return result;
    }

    internal unsafe static int SetDisplayMode(HWND__* window, int enable) {
        HIMC__* context;
        uint mode;
        int result = 0;

        context = ImmGetContext(window);
        if (context != null) {
            if (ImmGetOpenStatus(context) != 0) {
                // A nonzero enable selects mode 1, and zero selects mode 4. Both are sent with the
                // same action 21.
                if (enable != 0) {
                    mode = 1u;
                }
                else {
                    mode = 4u;
                }
                // Without a context, or with a closed one, the result stays 0.
                result = ImmNotifyIME(context, 21u, mode, 0u);
            }
            ImmReleaseContext(window, context);
        }
        return result;
    }

    /// <summary>
    /// The body is empty, so a call has no effect on window, entry or document.
    /// </summary>
    internal unsafe static void HandleUpdate(HWND__* window, Entry* entry, Document* document) {
    }
}
