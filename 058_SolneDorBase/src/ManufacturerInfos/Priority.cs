namespace SolneDor.Base.ManufacturerInfos
{
    /// <summary>
    /// Lower value means tried sooner: HIGH is 0. EXCLUDE is the highest value.
    /// </summary>
    enum Priority
    {
        HIGH = 0,
        NORMAL = 1,
        EXCLUDE = 2,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        CENTRAL = 3,
    }
}
