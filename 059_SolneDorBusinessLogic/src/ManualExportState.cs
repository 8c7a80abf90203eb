using System;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Mutable progress snapshot shared with feedback listeners; the same instance is updated and
    /// pushed again throughout one export.
    /// </summary>
    public class ManualExportState
    {
        public int CameraCount { get; set; }

        public bool TransferDataToClient { get; set; }

        public int State { get; set; }

        /// <summary>
        /// -1 means no camera started yet; the first camera becomes 0.
        /// </summary>
        public int CurrentCameraIndex { get; set; } = -1;

        public string CurrentCameraName { get; set; } = string.Empty;

        public double CurrentCameraProgress { get; set; }

        public long TotalDataProcessed { get; set; }

        public DateTime DataTransferStarted { get; set; } = DateTime.MinValue;

        public long DataTransferred { get; set; }
    }
}
