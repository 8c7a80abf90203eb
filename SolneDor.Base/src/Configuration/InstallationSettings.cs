/*
 * Holds the connection and per-user settings of one installation for XmlSerializer. Members marked
 * XmlIgnore are not stored, so after each load they hold their constructor values. The display
 * name resolves through Name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.Base.Configuration
{
	public class InstallationSettings
	{
		#region Public Members

		public Guid InstallationID;

		public string DefaultName;

		public string UserSpecifiedName;

		public bool AutoConnectOnStart;

		public bool AutoConnectOnMIL;

		public ServerAddress EntityMgr;

		public bool UseNatMapping;

		public List<long> ArchiveSelectedAlarmIDs;

		public List<long> ArchiveSelectedVideoSourceIDs;

		// default encryption off !
		[XmlIgnore]
		public bool EncryptTraffic;

		// Security Info for encryption per installation
		[XmlIgnore]
		public CryptoSettings CryptoInfo;

		[XmlIgnore]
		public string Name
		{
			// Falls back from UserSpecifiedName to DefaultName to the entity manager host, so it
			// needs EntityMgr set once both names are empty.
			get
			{
				if (!string.IsNullOrEmpty(UserSpecifiedName))
				{
					return UserSpecifiedName;
				}
				if (!string.IsNullOrEmpty(DefaultName))
				{
					return DefaultName;
				}
				return EntityMgr.Host;
			}
			set
			{
				// Setting the default name or an empty value clears UserSpecifiedName; with
				// DefaultName "Site", setting "Site" stores null and the getter then returns
				// "Site".
				if (!string.IsNullOrEmpty(value) && !value.Equals(DefaultName))
				{
					UserSpecifiedName = value;
					return;
				}
				UserSpecifiedName = null;
			}
		}

		[XmlIgnore]
		public long ClientID;

		public AuthenticationSettings Authentication;

		public SipSettings Sip;

		public bool IsFrench;

		public int SortIndex = -1;

		public List<long> ArchiveSelectedAlarmClassificationIDs { get; set; }

		public long? LastArchiveBandwidthOptimization;

		#endregion Public Members

		#region Constructors

		public InstallationSettings()
		{
			InstallationID = Guid.Empty;
			// Defaults to localhost port 60000; EncryptTraffic stays false as nothing sets it.
			EntityMgr = new ServerAddress("localhost", 60000);
			UseNatMapping = false;
			ClientID = 1566000;
			ArchiveSelectedAlarmIDs = new List<long>();
			ArchiveSelectedVideoSourceIDs = new List<long>();
			ArchiveSelectedAlarmClassificationIDs = new List<long>();
			Sip = new SipSettings();
			Authentication = new AuthenticationSettings();
		}

		#endregion Constructors

		#region Public methods

		public override string ToString()
		{
			// With DefaultName "North", UserSpecifiedName "Gate", host srv and port 60000 this
			// gives "InstallationSettings, North [Gate] (srv:60000), Guid.Empty" while the ID is
			// unset.
			return $"{GetType().Name}, {DefaultName}{(!string.IsNullOrEmpty(UserSpecifiedName) ? " [" + UserSpecifiedName + "]" : "")} ({EntityMgr.Host}:{EntityMgr.Port}), {(!InstallationID.Equals(Guid.Empty) ? InstallationID.ToString() : "Guid.Empty")}";
		}
		#endregion Public methods
	}
}
