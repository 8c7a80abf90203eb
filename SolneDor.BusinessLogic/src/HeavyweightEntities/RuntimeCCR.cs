using System.Collections.Generic;
using SolneDor.Base;
using BL = SolneDor.BusinessLogic.HeavyweightEntities;
using TR = SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RuntimeCCR : RuntimeVersatileApplication
    {
        private SolneDor.Base.ILogger _log = LoggerFactory.GetLogger(typeof(RuntimeCCR));
        private const string ClassName = "CCRModul";

        protected override string GetName()
        {
            return "CCRModul<" + Name + "/" + ID + ">";
        }

        public string SMTPServer = "";
        public string User = "";
        public string UserP = "";

        public int SMTPPort = 25;
        public string SenderEmail = "";
        public string SenderName = "CCR";

        public string XmlExportPath = @"c:\";
        public bool XmlExportWithImages = false;

        public bool GapToSpace = true;

        public string SqlUrl = "";
        public string SqlUser = "";
        public string SqlTable = "";
        public string SqlDatabase = "";
        public string SqlPass = "";

        public List<string> Engines = new List<string>();
        public string SelectedEngine = "";
    }
}
