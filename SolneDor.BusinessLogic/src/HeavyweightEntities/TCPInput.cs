using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Kapselt Outputport Trigger.
    /// </summary>
    public class TCPInput : TriggerEntity
    {
        #region Constructor

        /// <summary>
        /// Der Standardconstructor
        /// </summary>
        public TCPInput()
            : this(-1, "unnamed")
        {
        }

        /// <summary>
        /// Der Konstruktor
        /// </summary>
        /// <param name="id">Die ID</param>
        /// <param name="name">Der Name</param>
        public TCPInput(long id, string name)
            : this(id, name, 3004)
        {
        }
        #endregion

        #region Public Member

        /// <summary>
        /// Der Outputport (unused)
        /// </summary>
        public int TCPPort = 0;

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
        public TCPInput(long id, string name, long mediaID)
            : base(id, name, (EntityType)EntityTypes.TriggerTCPIOInput, mediaID)
        {
        }
	    #endregion
    }
}
