/*
 * Carries twenty-six int values in a mutable value type, and CopyFrom overwrites all of them at
 * once from another instance so one snapshot can take on another's full state.
 */
using System;

// A struct of its own that shares StateSnapshot's name, so its CopyFrom and Reset don't clash
// with those of the StateSnapshot in src/StateSnapshot.cs.
namespace Enterprise;

internal partial struct StateSnapshot
{
    /// <summary>
    /// All fields are internal ints with no initializers, so a default instance holds zero in each
    /// and any code in the assembly can set them directly.
    /// </summary>
    internal int FirstValue;
    internal int LeftOffset;
    internal int TopOffset;
    internal int RightOffset;
    internal int Primary;
    internal int BottomOffset;
    internal int Flags;
    internal int Secondary;
    internal int Ordinal;
    internal int Index;
    internal int Count;
    internal int Limit;
    internal int Scale;
    internal int Weight;
    internal int Bias;
    internal int Origin;
    internal int Extent;
    internal int SecondValue;
    internal int ThirdValue;
    internal int Mode;
    internal int FourthValue;
    internal int FifthValue;
    internal int SixthValue;
    internal int SeventhValue;
    internal int EighthValue;
    internal int NinthValue;

    /// <summary>
    /// The source comes by ref, so the struct isn't copied for the call; every field is assigned in
    /// declaration order, and passing this same instance just reassigns each field to itself.
    /// </summary>
    public unsafe void CopyFrom(ref StateSnapshot other)
    {
        FirstValue = other.FirstValue;
        LeftOffset = other.LeftOffset;
        TopOffset = other.TopOffset;
        RightOffset = other.RightOffset;
        Primary = other.Primary;
        BottomOffset = other.BottomOffset;
        Flags = other.Flags;
        Secondary = other.Secondary;
        Ordinal = other.Ordinal;
        Index = other.Index;
        Count = other.Count;
        Limit = other.Limit;
        Scale = other.Scale;
        Weight = other.Weight;
        Bias = other.Bias;
        Origin = other.Origin;
        Extent = other.Extent;
        SecondValue = other.SecondValue;
        ThirdValue = other.ThirdValue;
        Mode = other.Mode;
        FourthValue = other.FourthValue;
        FifthValue = other.FifthValue;
        SixthValue = other.SixthValue;
        SeventhValue = other.SeventhValue;
        EighthValue = other.EighthValue;
        NinthValue = other.NinthValue;
    }

    public void Reset()
    {
    }
}
