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
        // Names that callers use beside the ones above: the manufacturer list's central names, which it takes from the high
        // priority infos, point at that member.
        CENTRAL = HIGH,
    }
}
