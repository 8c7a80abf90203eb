using System;
using System.Collections;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary> Spezifische E-Email-Alarm Info, Entität 23 </summary>
    public class UserEMailList : HeavyweightEntity
    {
        /// <summary>
        /// Per-instance logger; nothing in this class writes to it.
        /// </summary>
        private ILogger _log = LoggerFactory.GetLogger(typeof(UserEMailList));

        #region private constant values

        /// <summary>
        /// Der Name der Klasse
        /// </summary>
        private const string ClassName = "UserEMailList";

        #endregion

        #region override Name property
        /// <summary>
        /// Der Name der Entität
        /// </summary>
        protected override string GetName()
        {
            // Display and log name, for example "UserEMailList<Ops/23>".
            return "UserEMailList<" + this.Name + "/" + ID.ToString() + ">";
        }
        #endregion

        #region private properties
        /// <summary>
		/// Liste mit activen Empfänger-Emails
		/// </summary>
        private ArrayList _addressesProperty;
        #endregion


		#region Constructor
        /// <summary>
        /// default Konstruktor
        /// </summary>
        public UserEMailList()
            : this(-1, "unnamed")
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="id">Die ID der Entität</param>
        /// <param name="name">Der Name der Entität</param>
        public UserEMailList(long id, string name)
            : this(id, name, -1)
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="id">Die ID der Entität</param>
        /// <param name="name">Der Name der Entität</param>
        /// <param name="mediaID">Die Media-ID</param>
        public UserEMailList(long id, string name, long mediaID)
            : base(id, name, (EntityType)EntityTypes.UserEMailListEntity_, mediaID)
        {
            // This tag is built but never used.
            string METH = "[" + GetName() + "]";

            // An empty list, not null. Deserialization fills it with one string per address.
            this._addressesProperty = new ArrayList();

        }
		#endregion
		#region Public Properties

        /// <summary>
		/// Liste mit activen Empfänger-Emails.
		/// </summary>
		[XmlElement(typeof(String))]
        public ArrayList Addresses
        {
            // A null value is stored as given, so Addresses can become null after being set.
            set
            {
                _addressesProperty = value;
            }

            get
            {
                return this._addressesProperty;
            }
        }
        

		#endregion




    }
}
