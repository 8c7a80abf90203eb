/*
 * Camera management configuration covering the failover ID, stored data age, which accesses and
 * alarm IDs to store, redundant recording, the SIP message port and device thresholds.
 * Constructors chain down to the base with EntityType.CAMERA_MANAGEMENT.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class CameraManagement : HeavyweightEntity
    {
        private const string ClassName = "CameraManagement";

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(CameraManagement));

        public long FailoverID = -1;
        /// <summary>
        /// 60 days in milliseconds is 5,184,000,000. The 60L keeps the arithmetic in long, because
        /// the product exceeds int.MaxValue.
        /// </summary>
        public long MaxStoredDataAge = 60L * 24 * 60 * 60 * 1000;

        public bool StoreMediaLiveAccess = false;
        public bool StoreMediaArchiveAccess = false;
        public bool StoreAlarmIDs = false;

        public bool RedundantRecording = false;

        public int SIPMessagePort = 60021;
        public DeviceManagementThresholds Thresholds = new DeviceManagementThresholds();

        protected override string GetName()
        {
            return ClassName;
        }

        /// <summary>
        /// The parameterless constructor uses ID 1052 and MediaID -1.
        /// </summary>
        public CameraManagement() : this(1052, "unnamed")
        {
        }

        public CameraManagement(long id, string name) : this(id, name, -1)
        {
        }

        public CameraManagement(long id, string name, long mediaID) : base(id, name, EntityType.CAMERA_MANAGEMENT, mediaID)
        {
            string nameOfMethod = "[" + GetName() + ".ctor]";
        }
    }
}
