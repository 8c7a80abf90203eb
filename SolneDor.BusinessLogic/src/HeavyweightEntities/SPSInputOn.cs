using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Kapselt die Input on - Daten eines SPS-Geraetes.
    /// </summary>
    public class SPSInputOn : TwoStateInputTrigger
    {
        /// <summary>
        /// This trigger fires when the status equals OutputStateTriggered.
        /// </summary>
        public override bool IsTriggered
        {
            get { return IsOn; }
        }

        #region Constructor

        /// <summary>
		/// Der Standardconstructor
		/// </summary>
        public SPSInputOn()
			: this (-1, "unnamed")
		{
        }

        /// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="id">Die ID</param>
		/// <param name="name">Der Name</param>
        public SPSInputOn(long id, string name)
			: this (id, name, 85)
		{
        }
	    #endregion

        #region Public Member
		/// <summary>
		/// Die Inputnummer
		/// </summary>
		public int InputNumber = 1;

        /// <summary>
        /// Bevor ein gesetzter Alarm wieder ausgelöst wird, wird er auf Totzeit geschalten 
        /// (dataType: xsdt:nonNegativeInteger, unit: ms, defultValue: 1000)
        /// </summary>
        public long DeadTime = 1000;
        #endregion

        #region internal Constructor
        /// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="id">Die ID</param>
		/// <param name="name">Der Name</param>
		/// <param name="mediaID">Die Media-ID</param>
        public SPSInputOn(long id, string name, long mediaID)
            : base(id, name, (EntityType)EntityTypes.TriggerInputOn, mediaID)
        {
        }
        #endregion
    }
}
