/*
 * Device entity for a machine reached by host and port that holds a list of linked camera IDs. It
 * counts as affected when its base entity or any listed camera changes.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AutomaticTellingMachine : DeviceEntity
    {
        private ILogger _log = LoggerFactory.GetLogger (typeof(AutomaticTellingMachine));
        private const string ClassName = "CountingMachine";

        public string MachineHost = "";

        public int MachinePort = 80;

        public string Bus = "";

        // 3 Cams
        public const int MaxCams = 3;

        public List<long> Cams = new List<long>();

        #region ConstructorsAndDestructor
        public AutomaticTellingMachine()
        {
            // Assign an entity type here!
            Type       = EntityType.AutomaticTellingMachine;
            MediaID    = -1;
        }
        #endregion

        #region OverrideMethods
        protected override string GetName()
        {
            return string.Concat("CountingMachine<", Name, "/", ID, ">");
        }

        public override bool IsAffectedBy(long entityID)
        {
            string CN = "[" + GetName() + ".IsAffectedBy]";
            _log.Debug(CN, " " + entityID.ToString());

            // The base check runs first. Only when it fails are the camera IDs scanned in order,
            // so an empty Cams list falls through to false.
            if (base.IsAffectedBy(entityID)) return true;
            foreach (long l in Cams)
            {
                if (l == entityID) return true;
            }
            _log.Debug(CN, " return false");
            return false;
        }
        #endregion
        public string MachineNumber 
        {
            // Always built from the host and port fields, e.g. host "h" with the default port 80
            // gives "h:80". The setter discards any assigned value.
            get { return string.Format("{0}:{1}", MachineHost, MachinePort); }
            set { }
        }
    }
}
