using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.Media.GridObjects
{ 
    /// <summary>
    /// Kapselung der bisherigen Behandlung von RenderInfo NACH der Aufbereitung ueber den EntityBrowser
    /// </summary>
    public class ExportInfo
    {
        public bool ShowTrackingData { get; }
        public bool ShowRules { get; }
        public bool ShowPath { get; }
        public bool ShowClassification { get; }
        public VsDewarping DewarpOptions { get; }
        public Base.VsPrivacyMask PrivacyMask { get; set; }
        public Privacy PrivacyApplicator { get; }
        public ImageRotation ImageRotation { get; }

        /// <summary>
        /// Takes a snapshot of the grid object's render flags, dewarping, rotation and privacy
        /// settings, so later changes to the grid object do not alter this export.
        /// </summary>
        public static ExportInfo Create(ICameraGridObject cameraGridObject)
        {
            return new ExportInfo(cameraGridObject);
        }

        /// <summary>
        /// Leaves every property at its default; only PrivacyMask can be set afterwards, because it
        /// is the only property with a setter.
        /// </summary>
        public ExportInfo()
        {
        }

        private ExportInfo(ICameraGridObject cameraGridObject)
        {
            ShowTrackingData = cameraGridObject.ShowTrackingData;
            ShowRules = cameraGridObject.ShowRules;
            ShowPath = cameraGridObject.ShowPath;
            ShowClassification = cameraGridObject.ShowClassification;
            // Dewarping and privacy come from the RenderFacade, so cameraGridObject.RenderFacade
            // must be non-null here.
            DewarpOptions = cameraGridObject.RenderFacade.GetDewarpingOptions();
            // Da es sich bei Rotate nicht um ein Rendering Property handelt, kommt es auch nicht aus dem RenderFacade.
            ImageRotation = cameraGridObject.RotateImage;
            PrivacyMask = cameraGridObject.RenderFacade.PrivacyMask;
            PrivacyApplicator = cameraGridObject.RenderFacade.PrivacyApplicator;
        }
    }
}
