using System;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Mutable progress snapshot shared with feedback listeners; the same instance is updated and
    /// pushed again throughout one export.
    /// </summary>
    public class ManualExportState
    {
        /// <summary>The server exports the cameras' recordings (State).</summary>
        public const int Preparing = 1;

        /// <summary>The exported recordings are transferred to the client (State).</summary>
        public const int Transferring = 2;

        /// <summary>The two states under the names the root export view reads them by.</summary>
        public static class ManualExportDataState
        {
            public const int InitialisedForClientProgress = Preparing;
            public const int Transfering = Transferring;
        }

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

        public long DataTransfered => DataTransferred;
    }
}
