using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary> Die Entität, die die SMTP-Server-Info enthält </summary>
    public class ServerInfo : HeavyweightEntity
    {
        #region private constant values

        /// <summary>
        /// Der Name der Klasse
        /// </summary>
        private const string Class = "ServerInfo";

        #endregion

        #region override Name property
        /// <summary>
        /// Der Name der Entität
        /// </summary>
        protected override string GetName()
        {
            // Used as the entity's display and log name, for example "ServerInfo<Mail/5>" for name
            // "Mail" and ID 5.
            return "ServerInfo<" + Name + "/" + ID.ToString() + ">";
        }
        #endregion

        #region private member

        /// <summary>
        /// Each instance gets its own logger field, which the constructor uses for its ID check.
        /// </summary>
        private ILogger _log = LoggerFactory.GetLogger(typeof(ServerInfo));
        /// <summary>
        /// Every new instance uses this as its Sender until a value is set or loaded.
        /// </summary>
        private string _defaultSender = "systeminfo@vendor.example";

        #endregion

        #region Constructor

        /// <summary>
        /// Der Standard-Konstruktor.
        /// </summary>
        public ServerInfo()
            : this((long)EntityStaticIDs.SMTPServerEntity, "unnamed")
        {
        }

        /// <summary>
        /// Der Konstruktor
        /// </summary>
        /// <param name="id">Die ID der Entität</param>
        /// <param name="name">Der Name der Entität</param>
        public ServerInfo(long id, string name)
            : this(id, name, -1)
        {
        }

        /// <summary>
        /// Der Konstruktor
        /// </summary>
        /// <param name="id">Die ID der Entität</param>
        /// <param name="name">Der Name der Entität</param>
        /// <param name="mediaID">Die MediaID</param>
        public ServerInfo(long id, string name, long mediaID)
            : base(id, name, (EntityType)EntityTypes.SMTPServerEntity_, mediaID)
        {
            // Method tag passed to the logger so that the ID error below can be traced back to the
            // constructor.
            const string METH = @"ctor";
            
            // Only one SMTP server entity is expected. Any other ID is logged as an error, but the
            // object is still built with that ID.
            if (id != (long)EntityStaticIDs.SMTPServerEntity)
            {
                _log.Error(METH, @" Bad ID, is: " + id.ToString() + ", should be: " + ((long)EntityStaticIDs.SMTPServerEntity).ToString());
            }
            // The string properties start as empty, not null, so callers can read them straight
            // away. Protocol is not set here and stays null.
            this.Server = string.Empty;
            this.User = string.Empty;
            this.Pass = string.Empty;
            this.Sender = _defaultSender;
        }

        /// <summary>
        /// Gibt den Server-Namen an,
        /// der verwendet werden soll.
        /// </summary>
        public string Server
        {
            set;
            get;
        }

        /// <summary>
        /// Der Username, falls er sich angemeldet werden muss.
        /// </summary>
        public string User
        {
            set;
            get;
        }

        /// <summary>
        /// Das Passwort falls er sich anmelden muss.
        /// </summary>
        public string Pass
        {
            set;
            get;
        }

        /// <summary>
        /// Das Protokoll, das für die E-Email-Server Kommunikation
        /// verwendet werden soll
        /// </summary>
        public string Protocol
        {
            set;
            get;
        }

        /// <summary>
        /// Der Absender der gesendet werden soll.
        /// </summary>
        public string Sender
        {
            set;
            get;
        }

        /// <summary>
        /// Der Port, der verwendet werden soll
        /// </summary>
        public int Port
        {
            set;
            get;
        }
        #endregion

        #region consts


        /// <summary>
        /// SmtpEncryptionMethodNone
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "ENCRYPTIONMETHOD_NONE")]
        public const int EncryptionMethodNone = 0;

        /// <summary>
        /// SmtpEncryptionMethodSSL
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "ENCRYPTIONMETHOD_SSL")]
        public const int EncryptionMethodSSL = 1;

        /// <summary>
        /// SmtpEncryptionMethodTLS
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "ENCRYPTIONMETHOD_TLS")]
        public const int EncryptionMethodTLS = 2;
		#endregion

        #region public member

        /// <summary>
        /// Holds one of the EncryptionMethod constants: 0 none, 1 SSL, 2 TLS. The default of 0
        /// means no encryption.
        /// </summary>
        public int EncryptionMethod = 0;

        #endregion
    }
}
