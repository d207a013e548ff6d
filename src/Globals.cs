internal partial class Module1
{
    // The pending key, packed; 0 means none.
    internal static uint PendingKey;

    // The module the program's own resources come from; null means the program itself.
    internal unsafe static HINSTANCE__* ResourceModule;

    // The helper window, and the window procedure it had before the program replaced it.
    internal unsafe static HWND__* HelperWindow;
    internal static long PreviousHelperProcedure;

    internal unsafe static void* SharedBuffer;
    internal static int SharedBufferLength;

    internal static ushort ActiveFormat;

    // The shared resource, and the three things that use it.
    internal unsafe static void* SharedResource;
    internal unsafe static void* FirstResourceUser;
    internal unsafe static void* SecondResourceUser;
    internal unsafe static void* ThirdResourceUser;

    /// <summary>
    /// Reads a stored time: text holds seconds since 1970 as decimal digits, XORed with key. A text
    /// without digits reads 0.
    /// </summary>
    internal unsafe static uint ᜀ(sbyte* text, uint key) {
        uint value = 0u;
        uint result = 0u;
        sbyte* digit = text;

        while (*digit >= '0' && *digit <= '9') {
            value = value * 10u + (uint)(*digit - '0');
            digit++;
        }
        if (digit != text) {
            result = value ^ key;
        }
        return result;
    }

    /// <summary>
    /// Appends item id to menu with state as its flags (0 enabled, 1 greyed) and items[id] as its
    /// text.
    /// </summary>
    internal unsafe static void AddMenuItem(HWND__* window, Document* document, HMENU__* menu, int id, char** items, uint state) {
        AppendMenuW(menu, state, (ulong)id, (long)items[id]);
    }
}

// The program's managed classes, kept alive through AttachHandle.
internal class an { }
internal class ᜧ { }
internal class ka { }
internal class ab { }
internal class ak { }
internal class hs { }

// The program's own types that the code only points at.
internal struct ff { }
internal struct fz { }
internal struct kc { }
internal struct bp { }
internal struct gl { }
internal struct hw { }
internal struct DataObject { }
internal struct DropSource { }
internal struct FileDialogEvents { }
internal struct ᠧ { }
internal struct ᠺ { }
internal struct Item { }
