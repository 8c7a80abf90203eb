using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary>
	/// Basistrigger für die BRM Area
	/// </summary>
	public class SPCAreaTrigger : TriggerEntity
	{
		#region Constructor
		/// <summary>
		/// ctor.
		/// </summary>
		public SPCAreaTrigger()
		{
		}

		/// <summary>
		/// Basetrigger für die BRM Area
		/// </summary>
		/// <param name="id">Die ID der Entität</param>
		/// <param name="name">Der Name der Entität</param>
		/// <param name="type">Der Typ der Entität</param>
		/// <param name="mediaID">Die MediaID</param>
		public SPCAreaTrigger(long id, string name, EntityType type, long mediaID)
			: base(id, name, type, mediaID) {
		}
		#endregion

		#region Public members
		/// <summary>
		/// Die Areanummer
		/// </summary>
		public int AreaNumber = -1;
		#endregion
	}


}
