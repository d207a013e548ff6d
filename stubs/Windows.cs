// Stand-in for Windows and the C runtime: the types Module1 names and the functions it calls.
// Windows is not on these machines. Each function does the plain work on state that it keeps,
// in the handles it is given or in the fields of Module1 below, where a test can set and read it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// A window, with the values that the functions below keep for it.
/// </summary>
internal unsafe struct HWND__
{
    // Index 0 of the window's values.
    internal long Data;
    // Index -4 (GWLP_WNDPROC): a delegate*<HWND__*, uint, ulong, long, long>, 0 for none.
    internal long Procedure;
    // The window's input context; null when it has none.
    internal HIMC__* Context;
    // What GetWindowValue reads.
    internal int Value;
}

/// <summary>
/// An input context, what it was last told and how often it was released.
/// </summary>
internal struct HIMC__
{
    internal int Open;
    internal uint Action;
    internal uint Index;
    internal int Released;
}

/// <summary>
/// A resource's data and size.
/// </summary>
internal unsafe struct HRSRC__
{
    internal void* Data;
    internal uint Size;
}

internal struct HINSTANCE__ { }
// A menu is the number of a list in Module1.Menus.
internal struct HMENU__ { }
internal struct DLGTEMPLATE { }
internal struct FDE_SHAREVIOLATION_RESPONSE { }
internal struct FDE_OVERWRITE_RESPONSE { }
internal struct IFileDialog { }
internal struct IShellItem { }
internal struct IFileDialogEvents { }
internal struct IFileDialogCustomize { }

internal partial class Module1
{
    // The menus that CreatePopupMenu made, each with what AppendMenuW appended to it.
    internal static readonly List<List<(uint Flags, ulong Id, long Item)>> Menus = new();

    // The resources that FindResourceW finds, by module (null: the program itself), id and type.
    internal static readonly Dictionary<(IntPtr, ulong, long), IntPtr> Resources = new();

    // The registered clipboard formats by name, and the next new one.
    internal static readonly Dictionary<string, ushort> Formats = new();
    internal static ushort NextFormat = 0xC000;

    // The last block that free, delete or FreeSharedResource gave back.
    internal unsafe static void* Released;

    internal unsafe static long GetWindowLongPtrW(HWND__* window, int index) {
        long result;
        if (index == -4) {
            result = window->Procedure;
        }
        else {
            result = window->Data;
        }
        return result;
    }

    internal unsafe static long SetWindowLongPtrW(HWND__* window, int index, long value) {
        long old = GetWindowLongPtrW(window, index);
        if (index == -4) {
            window->Procedure = value;
        }
        else {
            window->Data = value;
        }
        return old;
    }

    // The handle is the memory's address.
    internal unsafe static void* GlobalLock(long handle) {
        void* memory = (void*)handle;
        return memory;
    }

    internal static void GlobalUnlock(long handle) {
    }

    internal unsafe static HINSTANCE__* LoadLibraryW(char* path) {
        IntPtr handle;
        NativeLibrary.TryLoad(new string(path), out handle);
        HINSTANCE__* module = (HINSTANCE__*)handle;
        return module;
    }

    internal unsafe static HMENU__* CreatePopupMenu() {
        Menus.Add(new List<(uint, ulong, long)>());
        HMENU__* menu = (HMENU__*)Menus.Count;
        return menu;
    }

    internal unsafe static void AppendMenuW(HMENU__* menu, uint flags, ulong id, long item) {
        Menus[(int)menu - 1].Add((flags, id, item));
    }

    // The window's procedure answers; a window without one answers 0.
    internal unsafe static long SendMessageW(HWND__* window, uint message, ulong wParam, long lParam) {
        long result = 0L;
        long procedure = GetWindowLongPtrW(window, -4);
        if (procedure != 0L) {
            result = ((delegate*<HWND__*, uint, ulong, long, long>)procedure)(window, message, wParam, lParam);
        }
        return result;
    }

    // SendMessageW with a pointer as lParam.
    internal unsafe static uint SendMessageW(HWND__* window, uint message, ulong wParam, ᠺ* data) {
        uint result = (uint)SendMessageW(window, message, wParam, (long)data);
        return result;
    }

    internal unsafe static HRSRC__* FindResourceW(HINSTANCE__* module, ulong id, long type) {
        IntPtr resource;
        Resources.TryGetValue(((IntPtr)module, id, type), out resource);
        return (HRSRC__*)resource;
    }

    internal unsafe static void* LoadResource(HINSTANCE__* module, HRSRC__* resource) {
        void* data = resource->Data;
        return data;
    }

    internal unsafe static void* LockResource(void* data) {
        return data;
    }

    internal unsafe static uint SizeofResource(HINSTANCE__* module, HRSRC__* resource) {
        uint size = resource->Size;
        return size;
    }

    internal unsafe static int memcmp(void* first, void* second, ulong count) {
        int result = new ReadOnlySpan<byte>(first, (int)count).SequenceCompareTo(new ReadOnlySpan<byte>(second, (int)count));
        return result;
    }

    internal unsafe static void free(void* memory) {
        NativeMemory.Free(memory);
        Released = memory;
    }

    internal unsafe static void delete(void* memory) {
        free(memory);
    }

    internal unsafe static void FreeSharedResource(void* resource) {
        free(resource);
    }

    // time()
    internal static uint aid() {
        uint now = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return now;
    }

    // The same number for the same name; an empty name fails with 0.
    internal unsafe static ushort RegisterClipboardFormatW(char* name) {
        string text = new string(name);
        ushort format = 0;
        if (text.Length != 0 && !Formats.TryGetValue(text, out format)) {
            format = NextFormat++;
            Formats[text] = format;
        }
        return format;
    }

    internal static void GlobalDeleteAtom(ushort format) {
        foreach (KeyValuePair<string, ushort> entry in Formats) {
            if (entry.Value == format) {
                Formats.Remove(entry.Key);
                break;
            }
        }
    }

    internal unsafe static HIMC__* ImmGetContext(HWND__* window) {
        HIMC__* context = window->Context;
        return context;
    }

    internal unsafe static int ImmGetOpenStatus(HIMC__* context) {
        int open = context->Open;
        return open;
    }

    internal unsafe static void ImmReleaseContext(HWND__* window, HIMC__* context) {
        context->Released++;
    }

    internal unsafe static int ImmNotifyIME(HIMC__* context, uint action, uint index, uint value) {
        context->Action = action;
        context->Index = index;
        int result = 1;
        return result;
    }

    // The window's value, used when no owner gives one.
    internal unsafe static int GetWindowValue(HWND__* window) {
        int value = window->Value;
        return value;
    }
}
