/*
 * Models a SiPass device entity with login fields and a list of event groups, plus a plain event
 * group record holding a name, an ID and event type IDs. IsAffectedBy widens the inherited check
 * so the device also counts as affected by its own REID.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class SiPassDevice : DeviceEntity
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(SiPassDevice));

        public string User;
        public string Pass;
        public List<SiPassEventGroup> EventGroups = new List<SiPassEventGroup>();

        /// <summary>
        /// Creates a new instance of the <see cref="SiPassDevice" /> class.
        /// </summary>
        public SiPassDevice()
          : base(-1, "SiPass", EntityType.Device, 10028)
        {
        }

        /// <inheritdoc />
	    public override bool IsAffectedBy(long entityID)
	    {
		    // Returns true when the inherited check matches or the ID equals this device's REID;
		    // any other ID gives false.
		    if (base.IsAffectedBy(entityID)) { return true; }
		    if (REID == entityID) { return true; }
		    return false;
	    }
    }

    public class SiPassEventGroup
    {
        public string Name;
        public long ID;
        public List<long> EventTypes;

        /// <summary>
        /// Creates a new instance of the <see cref="SiPassEventGroup" /> class.
        /// </summary>
        public SiPassEventGroup()
        {
            // New groups start with an empty name, ID 1000000 and an empty event type list, so
            // none of these fields is null.
            Name = string.Empty;
            ID = 1000000;
            EventTypes = new List<long>();
        }

        public override string ToString()
        {
            // A group named Doors prints as "SiPassEventGroup: Doors".
            return GetType().Name + ": " + Name;
        }
    }
}
