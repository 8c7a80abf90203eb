using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary> 
	/// Dieser Trigger wird feuern, wenn ein Area in den "inactive" wechselt
	/// </summary>
    public class SPCAreaInactiveTrigger : SPCAreaTrigger
    {
        #region Constructor 

        /// <summary>
        /// Der Standardkonstruktor
        /// </summary>
        public SPCAreaInactiveTrigger()
            : this(-1, "SPC Inactive Trigger")
        {
        }

        /// <summary>
        /// Der Konstruktor
        /// </summary>
        /// <param name="id">Die ID der Entität</param>
        /// <param name="name">Der Name der Entität</param>
        public SPCAreaInactiveTrigger(long id, string name)
            : base(id, name, (EntityType)EntityTypes.SPCAreaInactiveTrigger,
                (long)HeavyweightEntities.MediaID.HWIcon_videoLossState_136_136)
        {
        }
        #endregion
    }
}
