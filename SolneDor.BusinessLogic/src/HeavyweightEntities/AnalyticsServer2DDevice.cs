/*
 * Analytics device for the 2D server that sets CameraFPS to 8000 on creation.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AnalyticsServer2DDevice : AnalyticsDevice
    {
        protected const string Class = "AnalyticsServer2DDevice";

        private ILogger _log = LoggerFactory.GetLogger(typeof(AnalyticsServer2DDevice));

        public AnalyticsServer2DDevice()
        {
            CameraFPS = 8000;
        }

        protected override string GetName()
        {
            // For Name "Hall" and ID 5 this yields "AnalyticsServer2DDevice<Hall/5>".
            return "AnalyticsServer2DDevice<" + Name + "/" + ID + ">";
        }
    }
}
