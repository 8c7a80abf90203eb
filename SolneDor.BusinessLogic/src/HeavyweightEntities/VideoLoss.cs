using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Kapselt den Trigger Video loss.
    /// </summary>
    public class VideoLoss : TriggerEntity
    {
        #region Constructor

        /// <summary>
		/// Der Standardconstructor
		/// </summary>
        public VideoLoss()
			: this (-1, "unnamed")
		{
        }

        /// <summary>
        /// Der Konstruktor
        /// </summary>
        /// <param name="id">Die ID</param>
        /// <param name="name">Der Name</param>
        public VideoLoss(long id, string name)
            : base(id, name, (EntityType)EntityTypes.VideoLoss, (long)HeavyweightEntities.MediaID.HWIcon_videolossackn_136_136)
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
