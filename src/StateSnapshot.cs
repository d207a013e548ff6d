internal unsafe partial struct StateSnapshot
{
    internal int Header;
    internal int Value1;
    internal int Value2;
    internal int Value3;
    internal StateBlock Block;
    internal int Value4;
    internal int Value5;
    internal StateExtension Extension;
    internal int Value6;
    internal int Value7;
    internal int Value8;
    internal int Value9;
    internal int Value10;
    internal int Value11;
    internal int Value12;
    internal int Value13;
    internal int Value14;
    internal int Value15;
    internal int Value16;
    internal int Value17;
    internal int Value18;
    internal int Value19;
    internal int Value20;
    internal int Value21;
    internal int Value22;
    internal int Value23;
    internal int Value24;

    /// <summary>
    /// Copies each field declared above from source into this instance, one assignment per field in
    /// declaration order. Source is passed by ref so the call does not copy the whole struct, and
    /// the body only reads it. Passing this same instance as source leaves every value unchanged.
    /// </summary>
    public void CopyFrom(ref StateSnapshot source)
    {
        Header = source.Header;
        Value1 = source.Value1;
        Value2 = source.Value2;
        Value3 = source.Value3;
        // Block and Extension are struct-typed, so these assignments copy them by value rather
        // than sharing a reference, and a later change to source.Block does not show up here.
        Block = source.Block;
        Value4 = source.Value4;
        Value5 = source.Value5;
        Extension = source.Extension;
        Value6 = source.Value6;
        Value7 = source.Value7;
        Value8 = source.Value8;
        Value9 = source.Value9;
        Value10 = source.Value10;
        Value11 = source.Value11;
        Value12 = source.Value12;
        Value13 = source.Value13;
        Value14 = source.Value14;
        Value15 = source.Value15;
        Value16 = source.Value16;
        Value17 = source.Value17;
        Value18 = source.Value18;
        Value19 = source.Value19;
        Value20 = source.Value20;
        Value21 = source.Value21;
        Value22 = source.Value22;
        Value23 = source.Value23;
        Value24 = source.Value24;
    }

    /// <summary>
    /// The body is empty, so calling Reset leaves every field holding its current value.
    /// </summary>
    public void Reset()
    {
    }
}

/// <summary>
/// Neither struct declares any fields, so assigning Block and Extension in CopyFrom moves no data.
/// </summary>
internal struct StateBlock { }
internal struct StateExtension { }
