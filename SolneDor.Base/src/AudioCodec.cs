namespace SolneDor.Base
{
    /// <summary>
    /// Different codecs for audio
    /// </summary>
    public enum AudioCodec
    {
        /// <summary>G711 uLaw codec</summary>
        G711µLaw = 1,

        /// <summary>G726 codecs</summary>
        G726 = 2,

        /// <summary>AAC codec</summary>
        AAC = 3,

        /// <summary>PCM codec</summary>
        PCM = 4,

        /// <summary>G711 aLaw codec</summary>
        G711aLaw = 9,

        /// <summary>Unknown codec</summary>
        Unknown = 13,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        G711Alaw = G711aLaw,
        Pcma8000 = 14,
    }
}
