/*
 * Settings for unrecognized license plates: an ad hoc mode switch, font and background colors
 * stored as strings, and a flag for XML export.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class UnknownLicensePlate
    {
        public bool EnableAdHocModeForUnknownLicensePlate { get; set; }
        public string FontColor { get; set; }
        public string BackgroundColor { get; set; }
        
        /// <summary>
        /// Export OCR result XML-File.
        /// </summary>
        public bool EnableXmlExport { get; set; }
    }
}
