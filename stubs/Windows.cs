// Stand-in for Windows and the C runtime: the types Module1 names and the functions it calls.
// Windows is not on these machines. Each function does the plain work on state that it keeps,
// in the handles it is given or in the fields of Module1 below, where a test can set and read it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// HWND: a window, with the values that the functions below keep for it.
/// </summary>
internal unsafe struct ᜇ
{
    // Index 0 of the window's values.
    internal long Data;
    // Index -4 (GWLP_WNDPROC): a delegate*<ᜇ*, uint, ulong, long, long>, 0 for none.
    internal long Procedure;
    // The window's input context; null when it has none.
    internal ᡕ* Context;
    // What ale reads.
    internal int Value;
}

/// <summary>
/// HIMC: an input context, what it was last told and how often it was released.
/// </summary>
internal struct ᡕ
{
    internal int Open;
    internal uint Action;
    internal uint Index;
    internal int Released;
}

/// <summary>
/// HRSRC: a resource's data and size.
/// </summary>
internal unsafe struct ᠽ
{
    internal void* Data;
    internal uint Size;
}

/// <summary>
/// GUID.
/// </summary>
internal unsafe struct ᜀ
{
    internal fixed byte Bytes[16];
}

// HMODULE, HMENU (the number of a list in Module1.Menus), DLGTEMPLATE, FORMATETC, the file
// dialog's two responses and its interfaces.
internal struct ᜁ { }
internal struct ᜊ { }
internal struct ᜏ { }
internal struct hb { }
internal struct ᡆ { }
internal struct ᡅ { }
internal struct IFileDialog { }
internal struct IShellItem { }
internal struct IFileDialogEvents { }
internal struct IFileDialogCustomize { }

internal partial class Module1
{
    // The menus that ain made, each with what AppendMenuW appended to it.
    internal static readonly List<List<(uint Flags, ulong Id, long Item)>> Menus = new();

    // The resources that FindResourceW finds, by module (null: the program itself), id and type.
    internal static readonly Dictionary<(IntPtr, ulong, long), IntPtr> Resources = new();

    // The registered clipboard formats by name, and the next new one.
    internal static readonly Dictionary<string, ushort> Formats = new();
    internal static ushort NextFormat = 0xC000;

    // The last block that free, operator delete or the shared resource's release gave back.
    internal unsafe static void* Released;

    // GetWindowLongPtrW
    internal unsafe static long akj(ᜇ* window, int index) {
        long result;
        if (index == -4) {
            result = window->Procedure;
        }
        else {
            result = window->Data;
        }
        return result;
    }

    // SetWindowLongPtrW
    internal unsafe static long ᜀ(ᜇ* window, int index, long value) {
        long old = akj(window, index);
        if (index == -4) {
            window->Procedure = value;
        }
        else {
            window->Data = value;
        }
        return old;
    }

    // GlobalLock: the handle is the memory's address.
    internal unsafe static void* ayr(long handle) {
        void* memory = (void*)handle;
        return memory;
    }

    // GlobalUnlock
    internal static void ayq(long handle) {
    }

    // LoadLibraryW
    internal unsafe static ᜁ* awn(char* path) {
        IntPtr handle;
        NativeLibrary.TryLoad(new string(path), out handle);
        ᜁ* module = (ᜁ*)handle;
        return module;
    }

    // CreatePopupMenu
    internal unsafe static ᜊ* ain() {
        Menus.Add(new List<(uint, ulong, long)>());
        ᜊ* menu = (ᜊ*)Menus.Count;
        return menu;
    }

    // AppendMenuW
    internal unsafe static void ᜀ(ᜊ* menu, uint flags, ulong id, long item) {
        Menus[(int)menu - 1].Add((flags, id, item));
    }

    // SendMessageW: the window's procedure answers; a window without one answers 0.
    internal unsafe static long akl(ᜇ* window, uint message, ulong wParam, long lParam) {
        long result = 0L;
        long procedure = akj(window, -4);
        if (procedure != 0L) {
            result = ((delegate*<ᜇ*, uint, ulong, long, long>)procedure)(window, message, wParam, lParam);
        }
        return result;
    }

    // SendMessageW with a pointer as lParam.
    internal unsafe static uint ajx(ᜇ* window, uint message, ulong wParam, ᠺ* data) {
        uint result = (uint)akl(window, message, wParam, (long)data);
        return result;
    }

    // FindResourceW
    internal unsafe static ᠽ* ᜀ(ᜁ* module, ulong id, long type) {
        IntPtr resource;
        Resources.TryGetValue(((IntPtr)module, id, type), out resource);
        return (ᠽ*)resource;
    }

    // LoadResource
    internal unsafe static void* ᜀ(ᜁ* module, ᠽ* resource) {
        void* data = resource->Data;
        return data;
    }

    // LockResource
    internal unsafe static void* azp(void* data) {
        return data;
    }

    // SizeofResource
    internal unsafe static uint azx(ᜁ* module, ᠽ* resource) {
        uint size = resource->Size;
        return size;
    }

    // memcmp
    internal unsafe static int azb(void* first, void* second, ulong count) {
        int result = new ReadOnlySpan<byte>(first, (int)count).SequenceCompareTo(new ReadOnlySpan<byte>(second, (int)count));
        return result;
    }

    // free
    internal unsafe static void ᜂ(void* memory) {
        NativeMemory.Free(memory);
        Released = memory;
    }

    // operator delete
    internal unsafe static void ays(void* memory) {
        ᜂ(memory);
    }

    // The release of the shared resource.
    internal unsafe static void ᜀ(void* resource) {
        ᜂ(resource);
    }

    // time()
    internal static uint aid() {
        uint now = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return now;
    }

    // RegisterClipboardFormatW: the same number for the same name; an empty name fails with 0.
    internal unsafe static ushort awp(char* name) {
        string text = new string(name);
        ushort format = 0;
        if (text.Length != 0 && !Formats.TryGetValue(text, out format)) {
            format = NextFormat++;
            Formats[text] = format;
        }
        return format;
    }

    // GlobalDeleteAtom
    internal static void awe(ushort format) {
        foreach (KeyValuePair<string, ushort> entry in Formats) {
            if (entry.Value == format) {
                Formats.Remove(entry.Key);
                break;
            }
        }
    }

    // ImmGetContext
    internal unsafe static ᡕ* ajo(ᜇ* window) {
        ᡕ* context = window->Context;
        return context;
    }

    // ImmGetOpenStatus
    internal unsafe static int ᜀ(ᡕ* context) {
        int open = context->Open;
        return open;
    }

    // ImmReleaseContext
    internal unsafe static void ᜀ(ᜇ* window, ᡕ* context) {
        context->Released++;
    }

    // ImmNotifyIME
    internal unsafe static int ᜀ(ᡕ* context, uint action, uint index, uint value) {
        context->Action = action;
        context->Index = index;
        int result = 1;
        return result;
    }

    // The window's value, used when no owner gives one.
    internal unsafe static int ale(ᜇ* window) {
        int value = window->Value;
        return value;
    }
}
