/*
 * Configures motion detection for one analytics channel: named regions, a full-frame region,
 * reference-image comparison, tampering thresholds and processing flags. Copy makes a deep copy by
 * converting the channel to its VMS entity form and back, using the entity agent of its
 * installation. Copy returns null when that installation is not found.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class VideoAnalysisMotionDetectionChannel : AnalyticsDevice
    {
        public List<VideoAnalysisMotionDetectionRegion> Regions = new List<VideoAnalysisMotionDetectionRegion>();

        public VideoAnalysisMotionDetectionRegion FullFrame = new VideoAnalysisMotionDetectionRegion(true);

        public VideoAnalysisRefImageCompareProperties VARefImageCompareProperties =
          new VideoAnalysisRefImageCompareProperties();

        public bool PerformMotiondetection;
        public bool PerformAutomaticReferenceImageCheck;
        public bool PerformTampering;

        public bool ActivateGaussFilter;

        /// <summary>
        /// Defines if motion detection should be done very fast with less accuracy.
        /// </summary>
        public bool FastModeMotionDetection = true;

        public bool UseIFramesOnly = true;

        public int ThresholdTamperingValue = 50;

        public int ThresholdTamperingValueEx = 50;

        public long TriggerTampering = -1;

        /// <summary>
        /// Excluded from XML, so serializing the channel never builds a copy.
        /// </summary>
        [XmlIgnore]
        public VideoAnalysisMotionDetectionChannel Copy
        {
            get
            {
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
                if (installation != null)
                {
                    return
                      (VideoAnalysisMotionDetectionChannel)
                      FromVMSEntity(ToVMSEntity(), installation.EntityAgent.GetParentEntityType);
                }
                return null;
            }
        }

        /// <summary>
        /// Recreates Regions and the comparison properties, replacing the instances made by the
        /// field initializers.
        /// </summary>
        public VideoAnalysisMotionDetectionChannel()
        {
            Type = EntityType.FOLDER_VA_MOTIONDETECTION_CHANNEL;
            Regions = new List<VideoAnalysisMotionDetectionRegion>();
            VARefImageCompareProperties = new VideoAnalysisRefImageCompareProperties();

            // set CameraFps to default value of 1000;
            CameraFPS = 1000;
        }

        public void AddRegion(VideoAnalysisMotionDetectionRegion region)
        {
            Regions.Add(region);
        }

        /// <summary>
        /// Removes every region whose Name equals the given name, so duplicate names are all
        /// removed; the comparison is case-sensitive.
        /// </summary>
        public void RemoveRegion(string name)
        {
            Regions.RemoveAll(r => r.Name.Equals(name));
        }
    }
}
