namespace SolneDor.GatewayService
{
    /// <summary>
    /// Client type
    /// </summary>
    public enum CLIENTTYPE
    {
        /// <summary>
        /// Unknown client type.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// A client which connects via the mobile interface.
        /// </summary>
        MobileClient = 1,
        /// <summary>
        /// A client which connects via the web interface.
        /// </summary>
        Webclient = 2,
        /// <summary>
        /// A client which connects via the rich interface.
        /// </summary>
        Interface = 3,
        EventViewer = 4
    }
}
