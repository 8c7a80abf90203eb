using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Kapselt Outputport Trigger, hat zwei einen verschiedenen Status (z.B.: schaltet man ein Output ein aus, dann hat es zwei Zustände: OFF/ON.
    /// </summary>
    public abstract class TwoStateInputTrigger : TriggerEntity
    {
        /// <summary>
        /// IsHigh and IsOn mean the same thing, and so do IsLow and IsOff. Any status other than
        /// these two values makes all four false.
        /// </summary>
        public bool IsHigh
        {
            get { return (this.Status == (int)OutputState.OutputStateTriggered);}
        }

        public bool IsOn
        {
			get { return (this.Status == (int)OutputState.OutputStateTriggered); }
        }

        public bool IsLow
        {
			get { return ( this.Status == (int)OutputState.OutputStateNotTriggered); }
        }

        public bool IsOff
        {
			get { return ( this.Status == (int)OutputState.OutputStateNotTriggered); }
        }

	    #region Abstract Methods

	    /// <summary>
	    /// Gibt an, ob der Trigger ausgelöst wurde.
	    /// </summary>
	    public abstract bool IsTriggered { get; }

	    #endregion

        #region Constructor
        /// <summary>
        /// Der Standardconstructor
        /// </summary>
        protected TwoStateInputTrigger()
            : this(-1, "unnamed", (EntityType)EntityTypes.Trigger,
                3004)
        {
        }

        /// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="id">Die ID</param>
		/// <param name="name">Der Name</param>
		/// <param name="type">Der Typ der Entität</param>
		/// <param name="mediaID">Die Media-ID</param>
        protected TwoStateInputTrigger(long id, string name, EntityType type, long mediaID)
            : base(id, name, type, mediaID)
        {
        }
        #endregion
    }
}
