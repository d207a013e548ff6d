// Stand-in for the parts of the program that are not here: the editor engine (documents, lines,
// entries, items) and the destructors of two of the program's classes. They would outgrow all
// their callers, so each function does only the plain work on the fields below, where a test can
// set and read them.
using System;
using System.Collections.Generic;

/// <summary>
/// A document: its first field points to its first line. It keeps the last message it was sent.
/// </summary>
internal unsafe struct ᝬ
{
    internal ត* First;
    // Nonzero while the document can be edited.
    internal int Editable;
    // What the document answers a message or an editor query with.
    internal long Value;
    internal uint Message;
    internal ulong WParam;
    internal long LParam;
}

/// <summary>
/// A line: its first field points to the next.
/// </summary>
internal unsafe struct ត
{
    internal ត* Next;
}

/// <summary>
/// An entry: its value, and what was last handed to it.
/// </summary>
internal unsafe struct ᜑ
{
    internal int Value;
    internal uint Kind;
    internal void* Data;
    internal uint Size;
    internal uint Mode;
}

/// <summary>
/// An item's two states.
/// </summary>
internal struct ᝍ
{
    internal bool First;
    internal bool Second;
}

internal struct ᠬ
{
    internal bool Destroyed;
}

internal struct ᠻ
{
    internal bool Destroyed;
}

internal partial class Module1
{
    // The entries that aje finds, by id.
    internal static readonly Dictionary<ushort, IntPtr> Entries = new();

    // The document's message handler.
    internal unsafe static long ᜀ(ᝬ* document, uint message, ulong wParam, long lParam) {
        document->Message = message;
        document->WParam = wParam;
        document->LParam = lParam;
        long result = document->Value;
        return result;
    }

    internal unsafe static int apj(ᝬ* document) {
        int editable = document->Editable;
        return editable;
    }

    // An editor query.
    internal unsafe static int ᜀ(HWND__* window, ᝬ* document, uint query, int argument, uint flags) {
        int result = (int)document->Value;
        return result;
    }

    internal unsafe static ᜑ* aje(ushort id) {
        IntPtr entry;
        Entries.TryGetValue(id, out entry);
        return (ᜑ*)entry;
    }

    internal unsafe static int ᜁ(ᜑ* entry) {
        int value = entry->Value;
        return value;
    }

    internal unsafe static void ᜀ(ᜑ* target, ᠧ* source, uint kind, void* data, uint size, uint mode) {
        target->Kind = kind;
        target->Data = data;
        target->Size = size;
        target->Mode = mode;
    }

    internal unsafe static void awy(ᝍ* item) {
        item->First = false;
        item->Second = false;
    }

    internal unsafe static bool ᜁ(ᝍ* item) {
        bool set = item->First;
        return set;
    }

    internal unsafe static bool awz(ᝍ* item) {
        bool set = item->Second;
        return set;
    }

    internal unsafe static void ᜀ(ᠬ* instance) {
        instance->Destroyed = true;
    }

    internal unsafe static void ᜀ(ᠻ* instance) {
        instance->Destroyed = true;
    }

    // The owner's value.
    internal static int ᜀ(object owner) {
        int value = Convert.ToInt32(owner);
        return value;
    }
}
