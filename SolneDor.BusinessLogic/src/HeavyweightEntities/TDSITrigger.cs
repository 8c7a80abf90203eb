using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> 
	/// Dieser Trigger wird feuern, wenn ein spezifischer Event anliegt. 
	/// </summary>
	public class TDSITrigger : TriggerEntity
	{
		#region Default Constructor
		/// <summary>
		/// Standardconstructor
		/// </summary>
		public TDSITrigger()
			: base(-1,"TDSI Trigger", (EntityType) EntityTypes.TDSITrigger,
                10026)
		{
		}
		#endregion

        #region Public Member

		/// <summary> die ID von der ausgewählten Eventgruppe.</summary>
		public long EventGroupID = -1;

        /// <summary> Der Inhalt vom Text_1 Feld.</summary>
        public string Text_1 = string.Empty;

        /// <summary> Der Inhalt vom Text_2 Feld.</summary>
        public string Text_2 = string.Empty;

        /// <summary> Der Inhalt vom Text_3 Feld.</summary>
        public string Text_3 = string.Empty;

        /// <summary> Der Inhalt vom Text_4 Feld.</summary>
        public string Text_4 = string.Empty;

		#endregion
	}
}
