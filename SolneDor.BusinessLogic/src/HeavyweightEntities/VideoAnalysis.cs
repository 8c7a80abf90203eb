/*
 * Holds the settings of a generic video analysis device. The constructor fills defaults for
 * connection strings, view type, calibration arrays sized by
 * VideoAnalysisManager.MaxNumberOfCalibrationPoints and an empty rule list, and GetName builds a
 * label from Name and ID.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Heavyweight Entity for a generic VideoAnalysis device.
    /// </summary>
    public class VideoAnalysis : AnalyticsDevice
    {
        protected const string Class = "VideoAnalysis";

        /// <summary>
        /// XmlSerializer calls this constructor before reading elements, so fields missing from the
        /// XML keep these defaults.
        /// </summary>
        public VideoAnalysis()
        {
            _log = LoggerFactory.GetLogger(typeof(RuntimeVideoAnalysis));
            ExtDeviceChannelName = "";
            ExtDeviceParameterString = "";
            ExtDeviceURL = "";
            ExtDeviceUsername = "admin";
            ExtDevicePassword = "Password1";
            AdditionalParamterString = "";
            CameraViewType = VCACameraViewType.VCA_CAMERA_VIEW_OBLIQUE;
            // The field is typed CalibrationData[] but holds a PersonCalibrationData[], so array
            // covariance makes storing any other CalibrationData subtype throw
            // ArrayTypeMismatchException.
            PeopleOnlyTrackerData = new PersonCalibrationData[VideoAnalysisManager.MaxNumberOfCalibrationPoints];
            VehicleTrackerData = new VehicleCalibrationData[VideoAnalysisManager.MaxNumberOfCalibrationPoints];
            GUIDString = "";
            Rules = new List<VideoAnalysisRuleOV6>();
            CameraFPS = 8000;
        }

        private ILogger _log;

        public string ExtDeviceChannelName;
        public string ExtDeviceParameterString;
        public string ExtDeviceURL;
        public string ExtDeviceUsername;
        public string ExtDevicePassword;
        public string AdditionalParamterString;
        public bool AutoAcquire;
        public bool ForceView;
        public bool ExportAlertImages;
        public bool UsePeopleOnlyTracker;
        public VCACameraViewType CameraViewType;

        public CalibrationData[] PeopleOnlyTrackerData;
        public VehicleCalibrationData[] VehicleTrackerData;
        /// <summary>
        /// Excluded from XML, so a deserialized instance keeps the empty string set by the
        /// constructor.
        /// </summary>
        [XmlIgnore]
        public string GUIDString;
        public bool UseCameraPhysics;
        public LoopCalibration LoopCalibration = new LoopCalibration();

        public List<VideoAnalysisRuleOV6> Rules;

        public static readonly int MaxNumberOfRules = 5;

        protected override string GetName()
        {
            // For Name "Gate" and ID 7 this yields "VideoAnalysis<Gate/7>".
            return string.Concat("VideoAnalysis<", Name, "/", ID, ">");
        }

    }
}
