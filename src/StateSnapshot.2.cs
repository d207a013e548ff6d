using System;

internal partial struct StateSnapshot
{
    /// <summary>
    /// Copies field by field, so a field added to the struct stays uncopied unless it is listed
    /// here too.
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

    /// <summary>
    /// Does nothing, so every field keeps its current value after a call.
    /// </summary>
    public void Reset()
    {
    }
}
