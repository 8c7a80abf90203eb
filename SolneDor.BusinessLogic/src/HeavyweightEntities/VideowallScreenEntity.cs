using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class VideowallScreenEntity : DeviceEntity
    {
        #region attributes

        private const string ClassName = "VideowallScreenEntity";
        private ILogger _log = LoggerFactory.GetLogger(typeof(VideowallScreenEntity));
        public bool IsLocalScreen = true;
        public string HostIP = "";
        public int Port;
        public string DisplayHostName = "";
        public long ModuleNumberX = 1;
        public long ModuleNumberY = 1;
        public long ModuleResolutionX = 1280;
        public long ModuleResolutionY = 1024;
        public long SGSID = -1;
        public string SGSUserName;
        public string SgsPassword;
        public int VideoClassification = -1;

        #endregion

        #region constructor

        public VideowallScreenEntity() : base(-1, "VideowallScreen", EntityType.TypeVideowallScreenEntity, 35)
        {
            HostIP = "";
            IsLocalScreen = true;
            DisplayHostName = "";
            ModuleNumberX = 1;
            ModuleNumberY = 1;
            ModuleResolutionX = 1280;
            ModuleResolutionY = 1024;
        }

        #endregion

        #region methods

        protected override string GetName()
        {
            return "VideowallScreenEntity<" + Name + "/" + ID.ToString() + ">";
        }

        #endregion

    }
}
