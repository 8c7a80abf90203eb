/*
 * Configuration entity for export and connector settings. Two connectors each have a default port
 * constant. The int CITConnector selects the active connector and is exposed as two bool
 * properties whose setters only act on true. Colors are serialized as HTML strings. SetExportPass
 * stores a hex string of the DES-encrypted MD5 digest of the password, together with the
 * password's length.
 */
using SolneDor.Base;
using System.Drawing;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class CITManager : HeavyweightEntity
    {
        /// <summary>
        /// Connector IDs are what CITConnector holds, and the matching port constants seed
        /// CITPortReis and CITPortPecunia.
        /// </summary>
        private const int CONNECTOR_REIS = 0;
        private const int PORT_REIS = 123;
        private const int CONNECTOR_PECUNIA = 1;
        private const int PORT_PECUNIA = 8090;

        public bool ExportEnabled;

        public string ExportPath;

        public int ExportPassEncryptionMethod = 1;

        public string ExportPass;

        public int ExportPassLength;

        public long ExportTime;

        public string Url;

        public string Driver;

        public long DatabaseRetry;

        public long DatabaseRetryDelay;

        public string MultiThreadLevel;

        public long ServerPort;

        public SomeClass3 ClientUI;

        public SomeClass2 EventDeletion;

        [XmlIgnore]
        public Color DifferenceForeColor;

        [XmlIgnore]
        public Color DifferenceBackColor;

        public int CITPort;
        public int CITConnector;
        public int CITPortReis;
        public int CITPortPecunia;

        public CITManager()
        {
            EventDeletion = new SomeClass2();
            ClientUI = new SomeClass3();

            CITPortReis = PORT_REIS;
            CITPortPecunia = PORT_PECUNIA;

            CITConnector = CONNECTOR_REIS;
            // The default is the REIS connector, with CITPort copied from CITPortReis (123).
            CITPort = CITPortReis;

            DifferenceBackColor = Color.White;
            DifferenceForeColor = Color.Red;
        }

        /// <summary>
        /// Hashes pass into a 16-byte MD5 digest, encrypts that digest with DES through CryptUtils
        /// and returns the result as hex text. The password text itself is not kept.
        /// </summary>
        private string EncryptPass(string pass)
        {
            byte[] md5 = CryptUtils.CreateMD5AsByteArray(pass);
            byte[] key = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; // placeholder key
            byte[] iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; // placeholder IV
            byte[] encryptedBytes;
            CryptUtils.EncryptDES(key, iv, md5, out encryptedBytes);
            return StringUtils.ByteArrayToStringHex(encryptedBytes);
        }

        /// <summary>
        /// Records encryption method 1 alongside the hash so readers know its format, and stores
        /// the plaintext length. pass must not be null, because its Length is read.
        /// </summary>
        public void SetExportPass(string pass)
        {
            this.ExportPassEncryptionMethod = 1;
            this.ExportPass = this.EncryptPass(pass);
            this.ExportPassLength = pass.Length;
        }

        [XmlIgnore]
        public bool CITConnectorReis
        {
            get
            {
                return CITConnector == CONNECTOR_REIS;
            }
            set
            {
                // Setting false does nothing. To switch connectors, set the other property to
                // true. CITPort is not changed by either setter.
                if (value)
                    CITConnector = CONNECTOR_REIS;
            }
        }

        [XmlIgnore]
        public bool CITConnectorPecunia
        {
            get
            {
                return CITConnector == CONNECTOR_PECUNIA;
            }
            set
            {
                if (value)
                    CITConnector = CONNECTOR_PECUNIA;
            }
        }

        public string DifferenceForeColorHtml
        {
            // The Color fields are XmlIgnore, so these HTML strings carry them. An HTML color
            // string that FromHtml cannot parse throws.
            get { return ColorTranslator.ToHtml(DifferenceForeColor); }
            set { DifferenceForeColor = ColorTranslator.FromHtml(value); }
        }

        public string DifferenceBackColorHtml
        {
            get { return ColorTranslator.ToHtml(DifferenceBackColor); }
            set { DifferenceBackColor = ColorTranslator.FromHtml(value); }
        }
    }
}
