using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// SNMP trap settings. Both trap ports default to 162, and the local send port defaults to 161.
    /// </summary>
    public class SNMPServerInfo : HeavyweightEntity
    {
        /// <summary>
        /// Per-instance logger; nothing in this class writes to it.
        /// </summary>
        private ILogger _log = LoggerFactory.GetLogger(typeof(SNMPServerInfo));

        #region private constant values

        /// <summary>
        /// Der Name der Klasse
        /// </summary>
        private const string Class = "SNMPServerInfo";

        #endregion

        #region override Name property
        /// <summary>
        /// Der Name der Entität
        /// </summary>
        protected override string GetName()
        {
            // Display and log name, for example "SNMPServerInfo<Traps/7>".
            return "SNMPServerInfo<" + this.Name + "/" + ID.ToString() + ">";
        }
        #endregion


        /// <summary>
        /// Management Host IP
        /// </summary>
        public string ManagementHost;

        /// <summary>
        /// Management Host Trap Listen Port
        /// </summary>
        public int ManagementHostTrapListenPort = 162;

        /// <summary>
        /// Additional Management Host IP
        /// </summary>
        public string AdditionalManagementHost;

        /// <summary>
        /// Additional Management Host Port
        /// </summary>
        public int AdditionalManagementHostTrapListenPort = 162;

        /// <summary>
        /// base Enterprise OID
        /// </summary>
        public string EnterpriseOID = "1.3.6.1.4.1.23151";

        /// <summary>
        /// Application trap OID
        /// </summary>
        public string ApplicationTrapOID = "";

        /// <summary>
        /// Local Trap Send Port
        /// </summary>
        public int LocalTrapSendPort = 161;

        /// <summary>
        /// generic trap type. The generic TrapTypes defined in RFC 1215
        /// </summary>
        public int GenericTrapType = 6;

        /// <summary>
        /// specific trap type. Notification specific trap types. SolneDor reserved values: 01-99.
        /// </summary>
        public int SpecificTrapType = 0;

        /// <summary>
        /// SNMP v1 trap in addition
        /// </summary>
        public bool SendSNMPv1 = false;

        /// <summary>
        /// SNMP v2 trap in addition
        /// </summary>
        public bool SendSNMPv2 = false;

        /// <summary>
        /// SNMP v3 trap in addition
        /// </summary>
        public bool SendSNMPv3 = false;

        /// <summary>
        /// CommunityString
        /// </summary>
        public string CommunityString = "public";

        /// <summary>
        /// Username
        /// </summary>
        public string Username = "";

        /// <summary>
        /// AuthenticationType
        /// </summary>
        public int AuthenticationType = 1;

        /// <summary>
        /// AuthenticationPassword
        /// </summary>
        public string AuthenticationPassword = "";

        /// <summary>
        /// EncryptionType
        /// </summary>
        public int EncryptionType = 1;

        /// <summary>
        /// EncryptionPassword
        /// </summary>
        public string EncryptionPassword = "";
    }
}
