using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.Media.GridObjects
{
    public class ErrorToImageOverlay
    {
        /// <summary>
        /// Exact matches here take priority over the range rules in GetImageOverlay. For example,
        /// -33047 maps to NotAvailable rather than ArchiveError.
        /// </summary>
        private static readonly Dictionary<int, ImageOverlay> ErrorToOverlay = new Dictionary<int, ImageOverlay>
        {
            {-1, ImageOverlay.Error}, // Unknown IO error, thrown at NVR connect
            {-20100, ImageOverlay.NoSignal},
            {-21603, ImageOverlay.NoSignal}, // Camera disconnected from NVR
            {-21656, ImageOverlay.NoSignal} // Camera disconnected from NVR
            , {-23030, ImageOverlay.NoSignal} // Timeout due to NoSignal be camera
            , {-33003, ImageOverlay.NoSignal} // No key frame available event could not be loaded because of timeout, no live signal!
            , {-33041, ImageOverlay.NoSignal} // The UID of the media item is unknown
            , {-33047, ImageOverlay.NotAvailable} // An error occured while buffering the media payload
            , { -33599, ImageOverlay.NoPermission } // You do not have enough permissions for requested media data
            , { -33151, ImageOverlay.NotAvailable }  // An error occured while loading next i-frame
        };

        public ImageOverlay GetImageOverlay(int localErrorCode)
        {
            if (ErrorToOverlay.TryGetValue(localErrorCode, out var overlay))
            {
                return overlay;
            }

            // Codes between -33000 and -34000, both exclusive, are archive errors. From -33701 to
            // -33739 means connection lost, and -33740 to -33750 means edge storage error.
            if (localErrorCode < -33000 && localErrorCode > -34000)
            {
                // for edge storage errors
                if (localErrorCode <= -33701 && localErrorCode >= -33739)
                {
                    return ImageOverlay.ConnectionLost;
                }
                if (localErrorCode < -33739 && localErrorCode >= -33750)
                {
                    return ImageOverlay.EdgeStorageError;
                }

                return ImageOverlay.ArchiveError;
            }

            return ImageOverlay.UnknownError;
        }

        /// <summary>
        /// Fixed list of device and connection codes treated as relevant in archive mode; any other
        /// code returns false.
        /// </summary>
        public bool ErrorCodeRelevantForArchive(int localErrorCode)
        {
            return localErrorCode == -21656
                   || localErrorCode == -23170
                   || localErrorCode == -23171
                   || localErrorCode == -21603
                   || localErrorCode == -21662
                   || localErrorCode == -21659
                   || localErrorCode == -21657
                   || localErrorCode == -21663
                   || localErrorCode == -20100
                   || localErrorCode == -21712;
        }
    }
}
