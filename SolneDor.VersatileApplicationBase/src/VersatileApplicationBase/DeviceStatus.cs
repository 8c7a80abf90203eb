namespace SolneDor.VersatileApplicationBase
{
    /// <summary>The status a module sets on the entity of a device it runs (0 when it works).</summary>
    public enum DeviceStatus
    {
        Ok = 0
    }
}
