using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class VideowallScreenModuleEntity : DeviceEntity
    {
        #region attributes

        private const string ClassName = "VideowallScreenModuleEntity";
        private ILogger _log = LoggerFactory.GetLogger(typeof(VideowallScreenModuleEntity));
        public bool IsLocalScreen = true;
        public string HostIP = "";
        public long ParentScreenID = 0;
        public int Port;
        public string DisplayHostName = "";
        public long ModuleNumberX = 1;
        public long ModuleNumberY = 1;
        public long ModuleIndexX = 1;
        public long ModuleIndexY = 1;
        public long ModuleResolutionX = 1280;
        public long ModuleResolutionY = 1024;
        /// <summary>
        /// The last know version of MyCurrentGridLayerEntityProperty modified by an other client.
        /// If version of the screen module entity is smaller than tha one of the gridlayer entity the gridlayerentity gets new version
        /// and stored in the database. If no gridlayer entity with this gridlayerentity version already exits, new one gets stored too 
        /// (aber the old layer entity gets not deleted).
        /// </summary>
        public Guid GridLayerEntityVersion { get; set; }
        public long SGSID = -1;
        [XmlIgnore]
        public GridLayerEntity MyCurrentGridLayerEntity
        {
            get
            {
                GridLayerEntity gridLayerEntity = MyCurrentGridLayerEntityProperty?.CreateCopy();
                if (gridLayerEntity != null)
                {
                    gridLayerEntity.Enabled = MyGridLayerEntityEnabled;
                    gridLayerEntity.ID = MyGridLayerEntityId;
                    gridLayerEntity.InstallationID = MyGridLayerEntityInstallationID;
                    gridLayerEntity.MediaID = MediaID;
                    gridLayerEntity.Name = Name;
                    gridLayerEntity.Status = MyGridLayerEntityStatus;
                    gridLayerEntity.Type = MyGridLayerEntityType;
                    gridLayerEntity.VideowallScreenModuleInstallationID = InstallationID;
                    gridLayerEntity.VideowallScreenModuleID = ID;
                    gridLayerEntity.OriginalEntityID = OriginalEntityID;
                    gridLayerEntity.AlarmEventID = MyGridLayerEntityAlarmEventID;
                    gridLayerEntity.AlarmEventTime = GridLayerEntityAlarmEventTime;
                    gridLayerEntity.UseDetailedAlarmView = UseDetailedAlarmView;
                }
                return gridLayerEntity;
            }

            set
            {
                MyCurrentGridLayerEntityProperty = value?.CreateCopy();
                if (value != null)
                {
                    MyGridLayerEntityEnabled = value.Enabled;
                    MyGridLayerEntityId = value.ID;
                    MyGridLayerEntityInstallationID = value.InstallationID;
                    MyGridLayerEntityStatus = value.Status;
                    MyGridLayerEntityType = value.Type;
                    MyGridLayerEntityAlarmEventID = value.AlarmEventID;
                    GridLayerEntityAlarmEventTime = value.AlarmEventTime;
                    OriginalEntityID = value.OriginalEntityID;
                    UseDetailedAlarmView = value.UseDetailedAlarmView;
                }
            }
        }

        /// <summary>
        /// This is necessary because there is no serialisation support for gridlayerentitys in mytypeofs
        /// </summary>
        public EntityType MyGridLayerEntityType;
        public bool MyGridLayerEntityEnabled;
        public bool UseDetailedAlarmView { get; set; }

        public int MyGridLayerEntityStatus;
        public Guid MyGridLayerEntityInstallationID;
        public GridLayerEntity MyCurrentGridLayerEntityProperty =
            GridLayerDefinitions.CreateEmptyGridLayer();

        public long MyGridLayerEntityId = -1;

        public Guid ActiveAlarmInstallationID = default(Guid);
        public long ActiveAlarmID = default(long);
        public long OriginalEntityID = -1;
        public long MyGridLayerEntityAlarmEventID;
        public long GridLayerEntityAlarmEventTime;
        public string SGSUserName;
        public string SGSPassword;

        #endregion

        #region constructor

        public VideowallScreenModuleEntity() : base(-1, "VideowallScreen", EntityType.TypeVideowallScreenModuleEntity, 37)
        {
            HostIP = "";
            IsLocalScreen = true;
            DisplayHostName = "";
            ModuleNumberX = 1;
            ModuleNumberY = 1;
            ModuleIndexX = 1;
            ModuleIndexY = 1;
            ModuleResolutionX = 1280;
            ModuleResolutionY = 1024;
        }

        #endregion

        #region methods

        protected override string GetName()
        {
            return "VideowallScreenModuleEntity<" + Name + "/" + ID.ToString() + ">";
        }

        public bool EqualsExceptForMyCurrentGridLayerEntity(object obj)
        {
            VideowallScreenModuleEntity videowallScreenModuleEntity = obj as VideowallScreenModuleEntity;
            if (videowallScreenModuleEntity == null)
            {
                return false;
            }

            if (ID != videowallScreenModuleEntity.ID)
            {
                return false;
            }

            if (InstallationID != videowallScreenModuleEntity.InstallationID)
            {
                return false;
            }

            if (Name != videowallScreenModuleEntity.Name)
            {
                return false;
            }

            if (Port != videowallScreenModuleEntity.Port)
            {
                return false;
            }

            if (ParentScreenID != videowallScreenModuleEntity.ParentScreenID)
            {
                return false;
            }

            if (Type != videowallScreenModuleEntity.Type)
            {
                return false;
            }

            if (ModuleResolutionY != videowallScreenModuleEntity.ModuleResolutionY)
            {
                return false;
            }

            if (ModuleResolutionX != videowallScreenModuleEntity.ModuleResolutionX)
            {
                return false;
            }

            if (ModuleNumberY != videowallScreenModuleEntity.ModuleNumberY)
            {
                return false;
            }

            if (ModuleNumberX != videowallScreenModuleEntity.ModuleNumberX)
            {
                return false;
            }

            if (ModuleIndexY != videowallScreenModuleEntity.ModuleIndexY)
            {
                return false;
            }

            if (ModuleIndexX != videowallScreenModuleEntity.ModuleIndexX)
            {
                return false;
            }

            if (IsLocalScreen != videowallScreenModuleEntity.IsLocalScreen)
            {
                return false;
            }

            if (HostIP != videowallScreenModuleEntity.HostIP)
            {
                return false;
            }

            if (DisplayHostName != videowallScreenModuleEntity.DisplayHostName)
            {
                return false;
            }

            if (Enabled != videowallScreenModuleEntity.Enabled)
            {
                return false;
            }

            return true;
        }

        #endregion

    }
}
