using System.Collections;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// This class holds a list of all EMailAdresses and the state of their activation.
    /// </summary>
    public class EMailList : HeavyweightEntity
    {
        private const string ClassName = "EMailList";

        ILogger _log = LoggerFactory.GetLogger(typeof(EMailList));

        private ArrayList _systemList;
        private ArrayList _alertList;

        protected override string GetName()
        {
            return ("EMailList<" + Name + "/" + ID + ">");
        }

        /// <summary>
        /// Default constructor for serialization purposes.
        /// </summary>
        public EMailList() : this(1053, "unnamed")
        {
        }

        /// <summary>
        /// Constructor without resource ID.
        /// </summary>
        /// <param name="id">The ID of the entity (1053).</param>
        /// <param name="name">The name of the email notification</param>
        public EMailList(long id, string name) : this(id, name, -1)
        {
        }

        /// <summary>
        /// Constructor allowing to specify the resource ID.
        /// </summary>
        /// <param name="id">The ID of the entity (1053).</param>
        /// <param name="name">The name of the email notification</param>
        /// <param name="mediaID">The ID of the resource.</param>
        public EMailList(long id, string name, long mediaID) : base(id, name, EntityType.EMailList, mediaID)
        {
            string methodName = "[" + GetName() + "]";
            // A different ID is only logged; the object is still built.
            if (id != 1053)
                _log.Error(methodName, " Bad ID, is: " + id + ", should be: " + 1053L);
            // Both lists start empty, never null, unless a setter later assigns null.
            _systemList = new ArrayList();
            _alertList = new ArrayList();
        }

        /// <summary>
        /// Holds the recipients for system events.
        /// </summary>
        [XmlElement(typeof (string))]
        public ArrayList SystemAddresses
        {
            get { return _systemList; }
            set { _systemList = value; }
        }

        /// <summary>
        /// Holds the recipients for alarm events.
        /// </summary>
        [XmlIgnore]
        public ArrayList AlertAddresses
        {
            get { return _alertList; }
            set { _alertList = value; }
        }
    }
}
