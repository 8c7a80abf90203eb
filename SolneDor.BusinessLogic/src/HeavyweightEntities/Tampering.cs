using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Kapselt den Trigger Tampering.
    /// </summary>
    public class Tampering : TriggerEntity
    {
        #region Constructor
        /// <summary>
		/// Der Standardconstructor
		/// </summary>
        public Tampering()
            : this(-1, "unnamed")
        {
        }

        /// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="id">Die ID</param>
		/// <param name="name">Der Name</param>
        public Tampering(long id, string name)
            : base(id, name, (EntityType)EntityTypes.Tampering, (long)HeavyweightEntities.MediaID.HWIcon_contrast_138_136)
        {
        }
        #endregion

        #region Public Member
        /// <summary>
        /// Bevor ein gesetzter Alarm wieder ausgelöst wird, 
        /// wird er auf Totzeit geschalten. 
        /// </summary>
        public long DeadTime = 5000; 
        #endregion
    }
}
