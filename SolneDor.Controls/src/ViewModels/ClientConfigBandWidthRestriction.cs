/*
 * Row model pairing a camera management name and entity ID with a bandwidth limit and its display
 * text.
 */
namespace SolneDor.Controls.ViewModels
{
    public class ClientConfigBandWidthRestriction
    {
        public string CameraManagment { get; set; }
        public long EntID;

        public string BandwidthAsString
        {
            get
            {
                // A negative value shows the unlimited text; otherwise the value is
                // integer-divided by 1024, so 2560 shows as 2.
                if (Bandwidth < 0)
                    return TextResources.Resource1.ClientConfigUnlimited;
                else
                    return (Bandwidth / 1024).ToString();
            }
        }

        public int Bandwidth { get; set; }
    }
}
