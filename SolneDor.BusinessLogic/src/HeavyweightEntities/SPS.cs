using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary>
	/// Represents all SPS devices, but only iSPS-devices can be created
	/// </summary>
	[XmlRoot(ElementName="SPSEntity")]
    public class SPS : DeviceEntity
	{
        /// <summary>
        /// Logger used by IsAffectedBy for its debug output.
        /// </summary>
        private ILogger _log = LoggerFactory.GetLogger(typeof(SPS));

		#region private constant values

		/// <summary>
		/// Der Name der Klasse
		/// </summary>
		private const string Class = "SPSEntity";

		#endregion

		#region override Name property
		/// <summary>
		/// Der Name der Entität
		/// </summary>
		protected override string GetName()
		{
			// Uses the XML root name "SPSEntity" rather than the class name, for example
			// "SPSEntity<Plc/3>".
			return "SPSEntity<" + this.Name + "/" + ID.ToString() + ">";
		}
		#endregion

		/// <summary> TCP/IP-Port at which the iSPS-software listens for commands from the client system </summary>
		public int HardwarePort;

        /// <summary> Windows network host name under which the iSPS-device can be accessed (either "localhost" or an IP-number or FQDN) </summary>
        public string HardwareHost = "localhost";

        /// <summary> HTTPS/IP port at which the iSPS-software listens for property change and event transfer </summary>
		public int HardwareHttpsPort = 443;

		/// <summary> Unique name of the iSPS-API.</summary>
		public string API = "";

		/// <summary> Username for accessing the iSPS device </summary>
		public string User = "";

		/// <summary> Password for accessing the iSPS device </summary>
		public string Password = "";

		/// <summary> Indicates whether the iSPS device can use http or not.</summary>
		public bool CanChangeHttpPort = false;

		/// <summary> Indicates whether the iSPS device can use https or not.</summary>
		public bool CanChangeHttpsPort = false;

		/// <summary> Indicates whether the iSPS device uses https or not. </summary>
		public bool UseHttps = false;

		/// <summary> Indicates whether the iSPS device uses authorisation or not. </summary>
		public bool UseAuthorization = false;

		/// <summary> Indicates whether the iSPS device uses a proxy or not. </summary>
		public bool UseProxy = false;

		/// <summary> Name of the used proxy's host. </summary>
		public string ProxyHost = "";


		/// <summary> The proxy's server port. </summary>
		public int ProxyPort = 0;

		/// <summary> User name for accessing the proxy. </summary>
		public string ProxyUser = "";

		/// <summary> Password for accessing the proxy. </summary>
		public string ProxyPassword = "";

		/// <summary> Business name of the iSPS device. </summary>
		public string Manufacturer = "";

		/// <summary> Business description of the iSPS device. </summary>
		public string Model = "";

		/// <summary>
		/// The constructor of the class SPS
		/// </summary>
		public SPS()
			: base(-1, "SPS", (EntityType) EntityTypes.SPS100, (long)HeavyweightEntities.MediaID.HWIcon_StandardDevice_96x96_3)
		{
		}

		/// <summary>
		/// Prüft, ob die Entität mit der gegebenen Entity-ID das Object be#
		/// </summary>
		/// <param name="entityID">Die ID einer Entität</param>
		public override bool IsAffectedBy(long entityID) 
		{
			// Method tag for the debug messages in this method.
			string METH = "IsAffectedBy";
			// Every call is logged with the entity ID that was passed in.
			_log.Debug(METH, entityID.ToString());
			// Base-class references are checked first.
			if (base.IsAffectedBy(entityID))
			{
				return true;
			}
			// The device's own REID also counts as a match.
			if (REID == entityID) 
			{
				return true;
			}
            // Only the negative result is logged; the two true results return without a message.
            _log.Debug(METH, "return false");
			return false;
		}
	}
}
