/*
 * Describes the external IP discovery and setup tools the configuration UI can offer, one entry
 * per tool, and works out whether each tool's executable can be found. Private factory methods
 * build the entries, and the All property yields a newly built entry for each one in a fixed order
 * every time it is enumerated. Each constructor runs CheckAvailable, which first applies the
 * static AllowedManufacturers list and then looks for the tool under Program Files and then below
 * the installation directory, setting Available and FullFileName. AllowedManufacturers therefore
 * has to be filled before All is enumerated; entries built earlier keep their old result until
 * CheckAvailable runs again. Entries sort and display by DisplayName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Implements both comparison interfaces so that collections of entries can be sorted by
    /// DisplayName.
    /// </summary>
    public class IPUtilityInfo : IComparable, IComparable<IPUtilityInfo>
	{
        /// <summary>
        /// Each factory passes the manufacturer label, the display name, and then either one
        /// executable used for both lookups plus a local and an install folder, or separate local
        /// and installed executables. Local folders are relative to the installation directory, and
        /// install folders are relative to Program Files.
        /// </summary>
        private static IPUtilityInfo CreateAper()
        {
            // An empty install path makes the Program Files lookup test the executable directly
            // inside the Program Files folder.
            return new IPUtilityInfo("Aper", "Aper Admin Tool", "AdminToolv2_4.exe", @"tools\ip-installer\Aper\", "");
        }


        private static IPUtilityInfo CreateAxisA()
        {
            return new IPUtilityInfo("Axis", "AXIS IP-Utility (Firmware Version >= 4.0)", "IPUtility.exe", @"tools\ip-installer\Axis", "Axis Communications");
        }
        private static IPUtilityInfo CreateAxisB()
        {
            return new IPUtilityInfo("Axis", "AXIS IP-Utility (Firmware Version < 4.0)", "AXIS IP Installer.exe", @"tools\ip-installer\Axis", "Axis Communications");
        }
        private static IPUtilityInfo CreateBasler()
        {
            return new IPUtilityInfo("Basler", "Basler IP-Finder", "BIPFinder.exe", @"tools\ip-installer\Basler\", @"BASLER\IP Setup Program");
        }

        private static IPUtilityInfo CreateCyberdata()
        {
            // An empty manufacturer skips the AllowedManufacturers check in CheckAvailable, so
            // this entry depends only on the file lookups.
            return new IPUtilityInfo(string.Empty, "Cyberdata Voip Discovery", "Voip Discovery Util.exe", @"tools\ip-installer\CyberData\", "");
        }

        private static IPUtilityInfo CreateSony()
        {
            // Six-argument form: the first executable is searched in the local folder, while a
            // different executable is searched under the Program Files install folder.
            return new IPUtilityInfo("Sony", "SONY IP-Setup", "Sony_SncToolbox_Setup.exe", @"tools\ip-installer\Sony", @"SNCToolbox.exe", @"Sony\SNC toolbox");
        }
        private static IPUtilityInfo CreatePanasonicWV()
        {
            return new IPUtilityInfo("Panasonic", "PANASONIC IP-Setup (WV-...)", "EasyIpSetup.exe", @"tools\ip-installer\Panasonic\Panasonic_WV", @"PANASONIC\IP Setup Program");
        }
        private static IPUtilityInfo CreatePanasonicKX()
        {
            return new IPUtilityInfo("Panasonic", "PANASONIC IP-Setup (KX-...)", "Config.exe", @"tools\ip-installer\Panasonic\Panasonic_KX-HCM", @"PANASONIC\IP Setup Program");
        }
        private static IPUtilityInfo CreatePanasonicBB()
        {
            return new IPUtilityInfo("Panasonic", "PANASONIC IP-Setup (BB-..., BL-...)", "EasyConfig.exe", @"tools\ip-installer\Panasonic\Panasonic_BB_BL", @"PANASONIC\IP Setup Program");
        }
        private static IPUtilityInfo CreatePelco()
        {
            return new IPUtilityInfo("Pelco", "Pelco Device Utility", "install.exe", @"tools\ip-installer\Pelco ", @"PelcoDeviceUtility.exe", @"Pelco\Device Utility");
        }
        private static IPUtilityInfo CreateAdvantech()
        {
            return new IPUtilityInfo("Advantech", "ADVANTECH IP-Setup", "AdamApax+.NET+Utility+V2.05.09.msi", @"tools\ip-installer\Advantech", @"AdamNET.exe", @"ADVANTECH\AdamApax.NET Utility\Program");
        }
        private static IPUtilityInfo CreateAmericanDynamics()
        {
            return new IPUtilityInfo("American Dynamics", "American Dynamics Illustra Connect", "IllustraConnect.exe", @"tools\ip-installer\American Dynamics", "");
        }
        private static IPUtilityInfo CreateEltroscan()
        {
            return new IPUtilityInfo("Etrovision", "Etrovision EtroScan", "EtroScan.exe", @"tools\ip-installer\Etrovision", "");
        }
        private static IPUtilityInfo CreateDLink()
        {
            return new IPUtilityInfo("D-Link", "D-Link Setup Wizard SE", "SetupWizardSE_Setup.exe", @"tools\ip-installer\D-Link", @"D-Link Setup Wizard.exe", @"D-Link\SetupWizardSE");
        }
        private static IPUtilityInfo CreateJVC()
        {
            return new IPUtilityInfo("JVC", "JVC VN IPSettingTool", "JVC-VN-IPSettingTool.exe", @"tools\ip-installer\JVC", "");
        }
        private static IPUtilityInfo CreateVista()
        {
            return new IPUtilityInfo("VISTA", "Vista SmartManager", "SmartManager.exe", @"tools\ip-installer\Vista", "");
        }
        private static IPUtilityInfo CreateArecont()
        {
            return new IPUtilityInfo("Arecont Vision", "ARECONT IP-Setup", "AVInstaller.exe", @"tools\ip-installer\Arecont", @"Arecont Vision\Video Surveillance");
        }
        private static IPUtilityInfo CreateActi()
        {
            return new IPUtilityInfo("ACTi", "ACTi IP-Utility", "IP Utility.exe", @"tools\ip-installer\ACTi", @"ACTi\Streaming Activator");
        }
        private static IPUtilityInfo CreateAcutVista()
        {
            return new IPUtilityInfo("Acutvista", "AcutVista IP Wizard", "IPWizardII.exe", @"tools\ip-installer\AcutVista", @"IP Wizard II");
        }
        private static IPUtilityInfo CreateLG()
        {
            return new IPUtilityInfo("LG", "LG IP Utility", "IP Utility.exe", @"tools\ip-installer\LG\IP Utility", "");
        }
        private static IPUtilityInfo CreateLumenera()
        {
            return new IPUtilityInfo("Lumenera", "Lumenera - iWitness", "iWitness.exe", @"tools\ip-installer\Lumenera", @"Lumenera");
        }
        private static IPUtilityInfo CreateIQinvision()
        {
            return new IPUtilityInfo("IQinvision", "IQinvision IQ Finder", "iqfinder.exe", @"tools\ip-installer\IQinvision", @"IQinvision");
        }
        private static IPUtilityInfo CreateGrandeye()
        {
            return new IPUtilityInfo("Grandeye", "Grandeye Oncam IP Config Tool", "setup.exe", @"tools\ip-installer\Grandeye", @"CameraConfigurationTool.exe", @"Oncam Grandeye\Camera Configuration Tool");
        }
        private static IPUtilityInfo CreateGrundig()
        {
            return new IPUtilityInfo("Grundig", "Grundig Finder", "GRUNDIG Finder.exe", @"tools\ip-installer\Grundig", "");
        }
        private static IPUtilityInfo CreateVivotekA()
        {
            return new IPUtilityInfo("Vivotek", "Vivotek Installation Wizard", "InstallationWizard.exe", @"tools\ip-installer\Vivotek\Installation Wizard", @"Vivotek\Installation Wizard");
        }
        private static IPUtilityInfo CreateVivotekB()
        {
            return new IPUtilityInfo("Vivotek", "Vivotek Installation Wizard 2", "IW2.exe", @"tools\ip-installer\Vivotek\Installation Wizard 2", @"Vivotek\Installation Wizard 2");
        }
        private static IPUtilityInfo CreateSamsung()
        {
            return new IPUtilityInfo("Samsung", "Samsung IP Installer", "IPInstaller.exe", @"tools\ip-installer\Samsung_Techwin", @"Samsung");
        }
        private static IPUtilityInfo CreateSantec()
        {
            return new IPUtilityInfo("Santec", "Santec IPAdminTool", "IPAdminTool.exe", @"tools\ip-installer\Santec", @"Santec");
        }
        /// <summary>
        /// This entry and several others use the same local folder and executable under different
        /// manufacturer labels, so one tool can be offered under each label that is allowed.
        /// </summary>
        private static IPUtilityInfo CreateUDP()
        {
            return new IPUtilityInfo("UDP", "UDP IPAdminTool", "IPAdminTool.exe", @"tools\ip-installer\Santec", @"Santec");
        }
        private static IPUtilityInfo CreateJVCEncoder()
        {
            return new IPUtilityInfo("JVC", "JVC Encoder IPAdminTool", "IPAdminTool.exe", @"tools\ip-installer\Santec", @"Santec");
        }
        private static IPUtilityInfo CreateRiva()
        {
            return new IPUtilityInfo("Riva", "Riva IPAdminTool", "IPAdminTool.exe", @"tools\ip-installer\Santec", @"Santec");
        }
        private static IPUtilityInfo CreateIQLE()
        {
            return new IPUtilityInfo("IQLE", "IQLE ConfigTool", "ConfigTool.exe", @"tools\ip-installer\IQLE", @"Santec");
        }
        private static IPUtilityInfo CreateGanz()
        {
            return new IPUtilityInfo("Ganz", "Ganz IPAdminTool", "IPAdminTool.exe", @"tools\ip-installer\Santec", @"Santec");
        }
        private static IPUtilityInfo CreateSanyo()
        {
            return new IPUtilityInfo("Sanyo", "Sanyo Auto IP Setup Utility", "AutoIPSet.exe", @"tools\ip-installer\Sanyo", "Sanyo");
        }
        private static IPUtilityInfo CreateSiemens()
        {
            return new IPUtilityInfo("Siemens", "Siemens IP Finder", "IPFinder_setup.exe", @"tools\ip-installer\Siemens", @"IpFinder.exe", @"IpFinder");
        }
        private static IPUtilityInfo CreateConvision1()
        {
            return new IPUtilityInfo("Convision", "Convision IP-Setup Vxxx", "IpStp.exe", @"tools\ip-installer\Convision", @"Convision\ConvisionIPSetup");
        }
        private static IPUtilityInfo CreateConvision2()
        {
            return new IPUtilityInfo("Convision", "Convision Cyexplorer CC-6xxx/7xxx", "Cyexplorer.exe", @"tools\ip-installer\Convision", "");
        }
        private static IPUtilityInfo CreateConvision3()
        {
            return new IPUtilityInfo("Convision", "Convision Scan CC-8xxx", "Convision Scan.exe", @"tools\ip-installer\Convision", "");
        }
        private static IPUtilityInfo CreateBosch()
        {
            return new IPUtilityInfo("Convision", "Bosch Config Manager", "Setup_ConfigManager.exe", @"tools\ip-installer\Bosch", @"VL_ConfigManager.exe", @"Bosch\ConfigManager\bin");
        }

        private static IPUtilityInfo CreateSentry360()
        {
            return new IPUtilityInfo("Sentry360", "Sentry360 View", "sentryViewSetup.exe", @"tools\ip-installer\Senty360", @"sentryView.exe", @"sentryView");
        }


        /// <summary>
        /// Shared by all instances. CheckAvailable matches Manufacturer against it using the list's
        /// default case-sensitive string equality, and it starts empty, so until names are added
        /// only entries with an empty manufacturer can become available.
        /// </summary>
        public static List<string> AllowedManufacturers = new List<string>();

        /// <summary>
		/// Enthaelt alle managebaren IP-Utilities.
		/// </summary>
		public static IEnumerable<IPUtilityInfo> All
		{
			// An iterator, so nothing is built until enumeration, and every pass constructs new
			// instances and checks the file system again for each one. The order is fixed by this
			// list, and callers that want DisplayName order have to sort.
			get
			{
				yield return CreateActi();
                yield return CreateAcutVista();
                yield return CreateAdvantech();
				yield return CreateAmericanDynamics();
                yield return CreateAper();
                yield return CreateArecont();
                yield return CreateAxisA();
                yield return CreateAxisB();
				yield return CreateBasler();
                yield return CreateBosch();
                yield return CreateConvision1();
                yield return CreateConvision2();
                yield return CreateConvision3();
                yield return CreateCyberdata();
                yield return CreateDLink();
				yield return CreateEltroscan();
                yield return CreateGanz();
                yield return CreateGrandeye();
                yield return CreateGrundig();
                yield return CreateIQinvision();
                yield return CreateIQLE();
                yield return CreateJVC();
                yield return CreateJVCEncoder();
				yield return CreateLG();
                yield return CreateLumenera();
                yield return CreatePanasonicBB();
				yield return CreatePanasonicKX();
				yield return CreatePanasonicWV();
                yield return CreatePelco();
                yield return CreateRiva();
                yield return CreateSamsung();
                yield return CreateSantec();
				yield return CreateSanyo();
                yield return CreateSentry360();
                yield return CreateSiemens();
                yield return CreateSony();
                yield return CreateUDP();
                yield return CreateVista();
                yield return CreateVivotekA();
				yield return CreateVivotekB();
			}
		}


		/// <summary>
		/// The five-argument form uses the same executable name for both the local lookup and the
		/// Program Files lookup.
		/// </summary>
		IPUtilityInfo(string manufacturer, string name,
			string exe, string localPath, string installPath)
			: this(manufacturer, name, exe, localPath, exe, installPath)
		{
		}
		/// <summary>
		/// Constructors are private, so the factory methods are the only way to create entries.
		/// Availability is decided at construction, because CheckAvailable runs after all fields
		/// are set.
		/// </summary>
		IPUtilityInfo(string manufacturer, string name,
			string localExe, string localPath,
			string installExe, string installPath)
		{
			Manufacturer = manufacturer;
			DisplayName = name;
			LocalExecutable = localExe;
			LocalPath = localPath;
			InstallExecutable = installExe;
			InstallPath = installPath;
            CheckAvailable();
		}


		public string Manufacturer { get; private set; }

		public string DisplayName { get; private set; }

		/// <summary>
		/// Available and FullFileName are written only by CheckAvailable. FullFileName stays null
		/// when the manufacturer is not allowed or no installation directory is known, and it
		/// becomes empty when both file lookups fail.
		/// </summary>
		public bool Available { get; private set; }

		public string FullFileName { get; private set; }

		private string LocalExecutable { get; set; }

		private string LocalPath { get; set; }


		private string InstallExecutable { get; set; }

		private string InstallPath { get; set; }

		/// <summary>
		/// Returning DisplayName lets controls that fall back to ToString show the tool's name.
		/// </summary>
		public override string ToString()
		{
			return DisplayName;
		}


		internal void CheckAvailable()
		{
			// A non-empty manufacturer missing from AllowedManufacturers ends the check with
			// Available false, before any file access.
			if(!string.IsNullOrEmpty(Manufacturer) && !AllowedManufacturers.Contains( Manufacturer ))
			{
				Available = false;
				return;
			}
            // Example: install folder 'Vendor\Tool' with executable 'tool.exe' gives '<Program
            // Files>\Vendor\Tool\tool.exe'. SpecialFolder.ProgramFiles follows the process
            // bitness, so on 64-bit Windows a 32-bit process searches the x86 Program Files
            // folder.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Path.Combine(InstallPath, InstallExecutable));
			

			if(File.Exists(path))
			{
				Available = true;
				FullFileName = path;
			}
			else
			{
                // This fallback runs only when the Program Files path does not exist. A null,
                // empty or whitespace installation directory makes the tool unavailable and leaves
                // FullFileName untouched.
                string installationDirectory = EnvironmentUtils.GetInstallationDirectory();
                if (string.IsNullOrWhiteSpace(installationDirectory))
                {
                    Available = false;
                    return;
                }
                
                // Example: installation directory 'D:\App', local folder 'tools\ip-installer\X'
                // and 'x.exe' give 'D:\App\tools\ip-installer\X\x.exe'. This relies on the local
                // folders being relative, since a rooted path would replace the installation
                // directory.
                path = Path.Combine(installationDirectory, Path.Combine(LocalPath,LocalExecutable));

                if (File.Exists(path))
                {
                    Available = true;
                    FullFileName = path;
                }
                else
                {
                    Available = false;
                    FullFileName = string.Empty;
                }
			}
		}

        public int CompareTo(object obj)
        {
            // An object that is not an IPUtilityInfo becomes null through the as-cast, so the
            // method returns 1 instead of throwing.
            return CompareTo(obj as IPUtilityInfo);
        }

        public int CompareTo(IPUtilityInfo other)
        {
            // A null other yields 1, so null sorts before every entry.
            if (other == null) return 1;

            // String.Compare here uses the current culture, so the order of display names can vary
            // with the UI culture.
            return String.Compare(this.DisplayName, other.DisplayName);
        }
    }
}
