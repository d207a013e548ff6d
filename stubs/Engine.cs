// Stand-in for the parts of the program that are not here: the editor engine (documents, lines,
// entries, items) and the destructors of two of the program's classes. They would outgrow all
// their callers, so each function does only the plain work on the fields below, where a test can
// set and read them.
using System;
using System.Collections.Generic;

/// <summary>
/// A document: its first field points to its first line. It keeps the last message it was sent.
/// </summary>
internal unsafe struct Document
{
    internal Line* First;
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
internal unsafe struct Line
{
    internal Line* Next;
}

/// <summary>
/// An entry: its value, and what was last handed to it.
/// </summary>
internal unsafe struct Entry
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
    // The entries that FindEntry finds, by id.
    internal static readonly Dictionary<ushort, IntPtr> Entries = new();

    // The document's message handler.
    internal unsafe static long HandleDocumentMessage(Document* document, uint message, ulong wParam, long lParam) {
        document->Message = message;
        document->WParam = wParam;
        document->LParam = lParam;
        long result = document->Value;
        return result;
    }

    internal unsafe static int IsDocumentEditable(Document* document) {
        int editable = document->Editable;
        return editable;
    }

    internal unsafe static int QueryEditor(HWND__* window, Document* document, uint query, int argument, uint flags) {
        int result = (int)document->Value;
        return result;
    }

    internal unsafe static Entry* FindEntry(ushort id) {
        IntPtr entry;
        Entries.TryGetValue(id, out entry);
        return (Entry*)entry;
    }

    internal unsafe static int ReadEntryValue(Entry* entry) {
        int value = entry->Value;
        return value;
    }

    internal unsafe static void ForwardToEntry(Entry* target, ᠧ* source, uint kind, void* data, uint size, uint mode) {
        target->Kind = kind;
        target->Data = data;
        target->Size = size;
        target->Mode = mode;
    }

    internal unsafe static void ResetState(ᝍ* item) {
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

    internal unsafe static void Destroy(ᠬ* instance) {
        instance->Destroyed = true;
    }

    internal unsafe static void Destroy(ᠻ* instance) {
        instance->Destroyed = true;
    }

    internal static int GetOwnerValue(object owner) {
        int value = Convert.ToInt32(owner);
        return value;
    }
}
