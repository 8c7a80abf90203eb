namespace Ocularis
{
    /// <summary>
    /// Structure that represents a codec
    /// </summary>
    public class Codecs
    {
        /// <summary>
        /// Different Audio Codecs
        /// </summary>
        public enum AudioCodec
        {
            /// <summary>
            /// Values are positional from 0, so reordering changes the stored numbers.
            /// </summary>
            PCM16kb,
            PCM32kb,
            G711,
            G721a,
            G721u,
            // an adapter that leaves the choice to the client reports the default
            AUTO = PCM16kb,
            // G.711 A-law at 8 kHz
            Pcma8000 = G711, G711Alaw = G711
        };

    };

}
