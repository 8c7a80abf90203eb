/*
 * Builds the container-code-recognition service object. The base constructor receives the config
 * ID and config factory. The constructor then fixes the entity types and media ID and sizes the
 * recognition job queue from the MaxQueueLoad of the attached container-code config.
 */
using GarneRia;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    public class VideoAnalyticsCCR : VersatileApplicationBaseClass
    {
        private ContainerCode.ContainerCodeChecker ContainerChecker = new ContainerCode.ContainerCodeChecker();

        public JobQueue ReconJobQueue = new JobQueue();

        public VideoAnalyticsCCR(int configID, IConfigFactory configFactory)
            : base(configID, configFactory)
        {
            this.ConfigID = configID;
            this.ReType = EntityType.VS_VA;
            this.DeviceType = EntityType.VS_VA_CCR;
            this.MediaID = 10012;
            
            try
            {
                // If VaConfig is another config type, `as` yields null and the queue keeps the
                // JobQueue default size. Only an exception thrown while reading it falls back to a
                // size of 4.
                var vaConfig = this.VaConfig as VideoAnalyticsConfigContainerCodeRecognition;
                if (vaConfig != null)
                {
                    this.ReconJobQueue.Size = vaConfig.MaxQueueLoad;
                }
            }
            catch
            {
                this.ReconJobQueue.Size = 4;
            }
        }
    }
}
