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
        B_FRAME,
        Metadata,
        // Other spellings of the values above, used by plug-ins written against other versions of this API.
        UnknownFrame = UNKNOWN, PFrame = P_FRAME, I = I_FRAME, P = P_FRAME, B = B_FRAME
    }
}
