/*
 * SIP account and audio settings. The public fields are stored with the installation, while device
 * names, listen ports, echo cancellation and mic boost are read from ConfigurationManager.Conf and
 * never written to XML.
 */
using System.Xml.Serialization;

namespace SolneDor.Base.Configuration
{
	public class SipSettings
	{
		public bool Enabled;

		public int MaxLines = 20;

		public string LoginID = "";
		public string Password = "";
		public string DisplayName = "";
		public string Proxy = "";
		public string OutboundProxy = "";

		public bool UseProxy = true;
		
		public bool UseKeepAlive = true;
		public int KeepAliveInterval = 10;

		public bool UseAutoGainController = true;
		public int AutoGainLevel = 8000;

		public int RegistrationInterval = 3600;

		public int AudioInputVolume = 50;
		public int AudioOutputVolume = 50;

		/// <summary>
		/// Each XmlIgnore property reads the shared configuration on every call, so it reflects the
		/// current global value and needs ConfigurationManager.Conf set.
		/// </summary>
		[XmlIgnore]
		public string AudioInputDevice => ConfigurationManager.Conf.SipInputDevice;

		[XmlIgnore]
		public string AudioOutputDevice => ConfigurationManager.Conf.SipOutputDevice;

		[XmlIgnore]
		public int SipListenPort => ConfigurationManager.Conf.SipListenBasePort;

		[XmlIgnore]
		public int RtpListenPort => ConfigurationManager.Conf.SipRtpBasePort;

		[XmlIgnore]
		public bool UseEchoNoiceCancellation => ConfigurationManager.Conf.SipUseEchoNoiceCancellation;

		[XmlIgnore]
		public bool UseMicBoost => ConfigurationManager.Conf.SipUseMicBoost;
	}
}
