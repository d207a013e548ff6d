internal partial struct LayoutState {
    internal int ada;
    internal int ᜁ;
    internal int ᜂ;
    internal int ᜃ;
    internal Bounds ᜆ;
    internal int ᜄ;
    internal int ᜅ;
    internal Palette ᜇ;
    internal int ᜉ;
    internal int ᜊ;
    internal int ᜋ;
    internal int ᜌ;
    internal int ᜍ;
    internal int ᜎ;
    internal int ᜏ;
    internal int ᜐ;
    internal int ᜑ;
    internal int adb;
    internal int adc;
    internal int ᜈ;
    internal int ade;
    internal int adf;
    internal int adg;
    internal int adh;
    internal int adi;
    internal int adj;

    /// <summary>
    /// Overwrites each field declared above with the matching field of other, one assignment per
    /// field. Because other is passed by ref, the source is read in place rather than copied for
    /// the call. A field added above needs its own line here, or it keeps its old value.
    /// </summary>
    public void CopyFrom(ref LayoutState other)
    {
        ada = other.ada;
        ᜁ = other.ᜁ;
        ᜂ = other.ᜂ;
        ᜃ = other.ᜃ;
        // Bounds and Palette are structs, so these assignments copy values rather than share a
        // reference.
        ᜆ = other.ᜆ;
        ᜄ = other.ᜄ;
        ᜅ = other.ᜅ;
        ᜇ = other.ᜇ;
        ᜉ = other.ᜉ;
        ᜊ = other.ᜊ;
        ᜋ = other.ᜋ;
        ᜌ = other.ᜌ;
        ᜍ = other.ᜍ;
        ᜎ = other.ᜎ;
        ᜏ = other.ᜏ;
        ᜐ = other.ᜐ;
        ᜑ = other.ᜑ;
        adb = other.adb;
        adc = other.adc;
        ᜈ = other.ᜈ;
        ade = other.ade;
        adf = other.adf;
        adg = other.adg;
        adh = other.adh;
        adi = other.adi;
        adj = other.adj;
    }
    public void Reset() {}
}

internal struct Bounds { }
internal struct Palette { }
