#region Using Directives

using SolneDor.Base;

#endregion

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary> 
	/// Dieser Trigger wird feuern, wenn ein Area in den "active" wechselt
	/// </summary>
    public class SPCAreaActiveTrigger : SPCAreaTrigger
    {
		#region Contructor
        /// <summary>Constructor</summary>
        public SPCAreaActiveTrigger()
            : this(-1, "SPC Active Trigger")
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Die ID der Entität</param>
        /// <param name="name">Der Name der Entität</param>
        public SPCAreaActiveTrigger(long id, string name)
            : base(id, name, (EntityType)EntityTypes.SPCAreaActiveTrigger,
                10047)
        {
        }
		#endregion

    }
}
