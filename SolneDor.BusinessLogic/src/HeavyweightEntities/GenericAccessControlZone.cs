using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Entity for archiving purposes
    /// </summary>
	public class GenericAccessControlZone : HeavyweightEntity
    {
        /// <summary>
        /// -1 until an external ID is assigned.
        /// </summary>
        public long ExternalID = -1;

		/// <summary>
		/// Creates an entity from the type "Generic Access Control Zone"
		/// </summary>
		public GenericAccessControlZone() : base(-1, "Generic Access Control Zone", EntityType.GENERIC_ACCESS_CONTROL_ZONE, 10065)
		{
		}
	}
}
