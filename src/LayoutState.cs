internal partial struct LayoutState {
    /// <summary>
    /// Overwrites each field with other's value; passing by ref avoids copying the whole struct for
    /// the call.
    /// </summary>
    public void CopyFrom(ref LayoutState other)
    {
        ada = other.ada;
        ᜁ = other.ᜁ;
        ᜂ = other.ᜂ;
        ᜃ = other.ᜃ;
        ref Bounds reference = ref ᜆ;
        reference = other.ᜆ;
        ᜄ = other.ᜄ;
        ᜅ = other.ᜅ;
        ref Palette reference2 = ref ᜇ;
        reference2 = other.ᜇ;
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
    /// <summary>
    /// Does nothing; all fields keep their current values.
    /// </summary>
    public void Reset() {}
}
