using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Kapselt die Input off - Daten eines iSPS-Geraetes.
    /// </summary>
    public class SPSInputOff : TwoStateInputTrigger
    {
        /// <summary>
        /// This trigger fires when the input is not triggered, that is, when the status equals
        /// OutputStateNotTriggered.
        /// </summary>
        public override bool IsTriggered
	    { 
            get { return IsOff; }
	    }

        #region Constructor
        /// <summary>
		/// Der Standardconstructor
		/// </summary>
        public SPSInputOff()
            : this(-1, "unnamed")
        {
        }

        /// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="id">Die ID</param>
		/// <param name="name">Der Name</param>
        public SPSInputOff(long id, string name)
            : this(id, name, 86)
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
        public SPSInputOff(long id, string name, long mediaID)
            : base(id, name, (EntityType)EntityTypes.TriggerInputOff, mediaID)
        {
        }
        #endregion
    }
}
