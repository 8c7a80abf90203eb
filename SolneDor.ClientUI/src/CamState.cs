namespace SolneDor.ClientUI
{
    /// <summary>
    /// Definition of camstates
    /// </summary>
    public enum CamState
    {
        /// <summary>
        /// cam is ok
        /// </summary>
        OK = 0,

        /// <summary>
        /// have no reference file
        /// </summary>
        OkButNoReference = 1,

        /// <summary>
        /// camstate is unknown
        /// </summary>
        Unknown = 2,

        /// <summary>
        /// the camera have no images
        /// </summary>
        NoImages = 3,

        /// <summary>
        /// indicates that the camera has a dirty lens
        /// </summary>
        Dirty = 4,
    }
}
