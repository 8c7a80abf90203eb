namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The values of a camera's service notification (Service.State, the proxy's "is running" flag).
    /// </summary>
    public static class ServiceState
    {
        public const int Active = 1;
    }
}
