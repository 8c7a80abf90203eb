namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AnalyticsDevice : DeviceEntity
    {
        /// <summary>
        /// The associated camera id
        /// </summary>
        public long CameraID = -1;

        /// <summary>
        /// The name of the camera
        /// </summary>
        public string CameraName = "";

        /// <summary>
        /// how many frames per second the camera uses
        /// </summary>
        public long CameraFPS = 2000;

        /// <summary>
        /// Starts at -1 until a classification is set.
        /// </summary>
        public int VideoClassification = -1;

        /// <summary>
        /// When should exported alert images be deleted
        /// (currently only works for the Lanratra VCA provider)
        /// </summary>
        public int DeleteExportedAlertImagesAfterDays = 5;

        /// <summary>
        /// Used to map STEAD Alerts to SolneDor Analytics entities
        /// </summary>
        public string ThirdPartyID = string.Empty;

    }
}
