using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Entity for archiving purposes
    /// </summary>
	public class GenericAccessControlArea : HeavyweightEntity
    {
        /// <summary>
        /// -1 until an external ID is assigned.
        /// </summary>
        public long ExternalID = -1;

		/// <summary>
		/// Creates an entity from the type "Generic Access Control Area"
		/// </summary>
		public GenericAccessControlArea() : base(-1, "Generic Access Control Area", EntityType.GENERIC_ACCESS_CONTROL_AREA, 10064)
		{
		}
	}
}
