using System.Collections.Generic;
using System.Xml.Serialization;
using SolneDor.Base;
using BL = SolneDor.BusinessLogic.HeavyweightEntities;
using TR = SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RuntimeLPR : RuntimeVersatileApplication
    {
        public string SMTPServer = string.Empty;
        public string User = string.Empty;
        public string UserP = string.Empty;

        public int SMTPPort = 25;
        public string SenderEmail = string.Empty;
        public string SenderName = "LPR";

        public string XmlExportPath = string.Empty;
        public bool XmlExportWithImages = false;
        public bool GapToSpace = true;
        public string GapToSpaceNumber = "1";
        public string SqlUrl = string.Empty;
        public string SqlUser = string.Empty;
        public string SqlTable = string.Empty;
        public string SqlDatabase = string.Empty;
        public string SqlPass = string.Empty;

        public List<string> Engines = new List<string>();

        [XmlElement(ElementName = "selectedEngine")]
        public string SelectedEngine = string.Empty;

        public string Timeout = string.Empty;

        [XmlElement(ElementName = "Contrast_Min")]
        public string ContrastMin = string.Empty;
        public string Size = string.Empty;

        [XmlElement(ElementName = "Nchar_Min")]
        public string NcharMin = string.Empty;
        [XmlElement(ElementName = "Nchar_Max")]
        public string NcharMax = string.Empty;
        [XmlElement(ElementName = "Size_Min")]
        public string SizeMin = string.Empty;
        [XmlElement(ElementName = "Size_Max")]
        public string SizeMax = string.Empty;
        public string Slope = string.Empty;
        [XmlElement(ElementName = "Slope_Min")]
        public string SlopeMin = string.Empty;
        [XmlElement(ElementName = "Slope_Max")]
        public string SlopeMax = string.Empty;
        public string Slant = string.Empty;
        [XmlElement(ElementName = "Slant_Min")]
        public string SlantMin = string.Empty;
        [XmlElement(ElementName = "Slant_Max")]
        public string SlantMax = string.Empty;
        public string XtoYres = string.Empty;
        public string Colortype = string.Empty;
        public string UnicodeInText = string.Empty;

        public bool UseExpertMode;

        public RuntimeLPR()
        {
        }
    }
}
