using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary> 
	/// Dieser Trigger wird feuern, wenn für die Specterpanel
	/// Unit ein spezifischer Event anliegt. 
	/// </summary>
    public class SPCEventTrigger : TriggerEntity
    {
		#region Constructor

        /// <summary>
        /// Standardconstructor
        /// </summary>
        public SPCEventTrigger()
            : this(-1, "SPC Event Trigger")
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="id">Die ID der Entität</param>
        /// <param name="name">Der Name der Entität</param>
        public SPCEventTrigger(long id, string name)
            : base(id, name, (EntityType)EntityTypes.SPCEventTrigger,
                (long)HeavyweightEntities.MediaID.HWIcon_clock_138_136)
        {
        }
		#endregion
		#region Public Member
		/// <summary> Die ID von der ausgewählten Eventgruppe</summary>
        public long EventGroupID = -1;

		/// <summary> Alle mit ';' getrennte Detektoren der Descriptoren der vorkonfigurierten Gruppe.</summary>
		public string DetectorGroup = string.Empty;
		#endregion

    }
}
