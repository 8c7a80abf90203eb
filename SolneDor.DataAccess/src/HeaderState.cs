namespace SolneDor.DataAccess
{
    /// <summary>
    /// Object is used to store the Header data.
    /// </summary>
    internal class HeaderState
    {
        /// <summary>
        /// Every header this buffer assembles is exactly this many bytes long; the Data array is
        /// sized from it.
        /// </summary>
        internal const int DataLength = 64;

        /// <summary>
        /// Number of bytes already written into the data-array
        /// </summary>
        internal int BytesRead = 0;

        /// <summary>
        /// The store used to assemble the message header
        /// </summary>
        internal byte[] Data = new byte[DataLength];

        public HeaderState()
        {
            Init();
        }
        public void Init()
        {
            Data.Initialize();
        }
    }
}
