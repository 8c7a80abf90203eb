using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// This class represents a bandwitdth restriction object in the ClientConfigViewModel
    /// </summary>
    public class ClientConfigBandWidthRestriction
    {
        /// <summary>
        /// Property for the camera managment
        /// </summary>
        public string CameraManagment { get; set; }

        /// <summary>
        /// Property for the bandwidth
        /// </summary>
        public string BandwidthAsString
        {
            get
            {
                // Any negative bandwidth means no limit and shows the localized unlimited text.
                if (this.Bandwidth < 0)
                {
                    return Resource1.ClientConfigUnlimited;
                }
                // Integer division by 1024 drops the remainder, so 1500 shows as 1 and anything
                // below 1024 shows as 0.
                return (this.Bandwidth / 1024).ToString();
            }
        }

        /// <summary>
        /// Property for the bandwidth
        /// </summary>
        public int Bandwidth { get; set; }

        /// <summary>
        /// The EntID of the camera
        /// </summary>
        public long EntID;
    }
}
