/*
 * Device entity for an ATS central; it counts itself affected by an entity ID when the base rule
 * says so or when that ID equals its REID.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class ATSDevice : DeviceEntity
    {
        /// <summary>
        /// unique ID
        /// of ATS central
        /// </summary>
        public int CentralID;

        public int OHPort = 60030;

        public ATSDevice()
            : base(-1, "ATS", EntityType.ATSDevice, 10046)
        {
        }

        /// <summary>
        /// The base check runs first, and REID is compared only when the base returns false.
        /// </summary>
        public override bool IsAffectedBy(long entityID)
        {
            if (base.IsAffectedBy(entityID))
                return true;

            if (REID == entityID)
                return true;

            return false;
        }
    }
}
