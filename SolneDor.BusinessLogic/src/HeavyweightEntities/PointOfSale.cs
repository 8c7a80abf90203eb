/*
 * Device entity for a point-of-sale client addressed by host and port that holds linked camera
 * IDs. It counts as affected when its base entity or any listed camera changes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class PointOfSale : DeviceEntity
    {
        public string MachineNumber
        {
            // Rebuilt from the host and port fields on each read, e.g. "h:80" with the default
            // port. Assigned values are discarded.
            get { return string.Format("{0}:{1}", MachineHost, MachinePort); }
            set { }
        }
        
        public string MachineHost = "";

        public int MachinePort = 80;

        // BonSeparatorString is used if more than one Bon is received by the PoSClient
        public string BonSeparatorString = "";

        // MaxCams
        [XmlElement(ElementName = "MAX_CAMS")]
        public const int MaxCams = 3;
        
        // Cams
        public List<long> Cams = new List<long>();

        #region ConstructorsAndDestructor
        public PointOfSale()
        {
            // Assign an entity type here!
            Type       = EntityType.PoSClient;
            MediaID    = -1;
        }
        #endregion

        #region OverrideMethods
        public override bool IsAffectedBy(long entityID)
        {
            // Checks the base entity before scanning Cams, and returns false when neither matches.
            if (base.IsAffectedBy(entityID)) return true;
            foreach (long l in Cams)
            {
                if (l == entityID) return true;
            }
            return false;
        }
        #endregion
    }
}
