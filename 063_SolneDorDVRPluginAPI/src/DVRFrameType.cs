namespace SolneDor.DVRPluginAPI
{
    /// <summary>
    /// This enum contains the possible kinds of frames, the plugins can deliver
    /// </summary>
    public enum DVRFrameType
    {
        /// <summary>
        /// UNKNOWN is value 0 and is the default for an unset field.
        /// </summary>
        UNKNOWN,
        I_FRAME,
        P_FRAME,
        B_FRAME
    }
}
