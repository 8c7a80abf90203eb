using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace SolneDor.Base
{
    /// <summary>
    /// Where the installation, its configuration, logs and tools lie, facts about this machine,
    /// and starting other programs. The installation directory comes from the environment
    /// variable SolneDorINSTALL; without it the directories lie below the startup directory.
    /// </summary>
    public static class EnvironmentUtils
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(EnvironmentUtils));

        /// <summary>The installation directory, or an empty string if none is set.</summary>
        public static string GetInstallationDirectory()
        {
            return Environment.GetEnvironmentVariable(Constants.ENVIRONMENT_INSTALL_DIR) ?? string.Empty;
        }

        /// <summary>The directory of the running program.</summary>
        public static string GetStartupDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static string GetConfigurationDirectory()
        {
            return Path.Combine(GetBaseDirectory(), Constants.CONFIGURATION_DIR);
        }

        public static string GetFileInConfDirectory(string filename)
        {
            return Path.Combine(GetConfigurationDirectory(), filename);
        }

        public static string GetSystemLoggingDirectory()
        {
            return Path.Combine(GetBaseDirectory(), Constants.LOGGING_DIR);
        }

        public static string GetToolsDirectory()
        {
            return Path.Combine(GetBaseDirectory(), Constants.TOOLS_DIR);
        }

        /// <summary>
        /// The client's own log directory: the one ConfigurationManager.SetSolneDorLocalAppData
        /// published, else the user's local application data.
        /// </summary>
        public static string GetClientLoggingDirectory()
        {
            string localAppData = Environment.GetEnvironmentVariable("SOLNEDOR_LOCALAPPDATA");
            if (string.IsNullOrEmpty(localAppData))
            {
                localAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolneDor");
            }
            return Path.Combine(localAppData, Constants.LOGGING_DIR);
        }

        private static string GetBaseDirectory()
        {
            string installationDirectory = GetInstallationDirectory();
            return string.IsNullOrEmpty(installationDirectory) ? GetStartupDirectory() : installationDirectory;
        }

        public static void SetEnvironmentVariable(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value);
        }

        public static bool IsWindows64()
        {
            return Environment.Is64BitOperatingSystem;
        }

        public static bool IsOperatingSystem64()
        {
            return Environment.Is64BitOperatingSystem;
        }

        public static bool IsProcess64()
        {
            return Environment.Is64BitProcess;
        }

        /// <summary>"x64" or "x86", after the running process.</summary>
        public static string GetProductPlatform()
        {
            return Environment.Is64BitProcess ? "x64" : "x86";
        }

        public static bool TryGetBuildDate(out DateTime date)
        {
            return SystemStatusLogging.TryGetBuildDate(out date);
        }

        /// <summary>The first IPv4 address of this machine, else its first address, else an empty string.</summary>
        public static string GetIPAddress()
        {
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(Dns.GetHostName());
                IPAddress address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))
                                    ?? addresses.FirstOrDefault();
                return address == null ? string.Empty : address.ToString();
            }
            catch (Exception ex)
            {
                Log.Info(nameof(GetIPAddress), ex.Message);
                return string.Empty;
            }
        }

        /// <summary>True if the address is a loopback address or one of this machine's addresses.</summary>
        public static bool IsLocal(this IPAddress address)
        {
            return IPAddress.IsLoopback(address) || IsLocal(address.ToString());
        }

        /// <summary>True if the host is this machine: a loopback address, its name or one of its addresses.</summary>
        public static bool IsLocal(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                return false;
            }
            try
            {
                IPAddress[] hostAddresses = Dns.GetHostAddresses(host);
                IPAddress[] localAddresses = Dns.GetHostAddresses(Dns.GetHostName());
                return hostAddresses.Any(a => IPAddress.IsLoopback(a) || localAddresses.Contains(a));
            }
            catch (Exception ex)
            {
                Log.Info(nameof(IsLocal), ex.Message);
                return string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool IsValidEMail(string address)
        {
            return !string.IsNullOrWhiteSpace(address) && Regex.IsMatch(address, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>The names and driver versions of the graphics cards; empty where they can't be queried.</summary>
        public static string[] GetGraficscardInfo()
        {
            var infos = new List<string>();
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Name, DriverVersion FROM Win32_VideoController"))
                {
                    foreach (ManagementBaseObject card in searcher.Get())
                    {
                        infos.Add(card["Name"] + " (" + card["DriverVersion"] + ")");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info(nameof(GetGraficscardInfo), ex.Message);
            }
            return infos.ToArray();
        }

        public static bool ExecuteCommand(string command)
        {
            return ExecuteCommand(command, null);
        }

        /// <summary>Starts a program, document or URL; false if it could not be started.</summary>
        public static bool ExecuteCommand(string command, string arguments)
        {
            try
            {
                var startInfo = new ProcessStartInfo(command) { UseShellExecute = true };
                if (!string.IsNullOrEmpty(arguments))
                {
                    startInfo.Arguments = arguments;
                }
                Process.Start(startInfo);
                return true;
            }
            catch (Exception ex)
            {
                Log.Warn(nameof(ExecuteCommand), "Cannot start " + command + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>Opens the mail program with a new mail; the null parts are left out.</summary>
        public static bool OpenMailApplication(string to, string cc, string subject, string body, string bcc)
        {
            var parts = new List<string>();
            AddMailPart(parts, "cc", cc);
            AddMailPart(parts, "bcc", bcc);
            AddMailPart(parts, "subject", subject);
            AddMailPart(parts, "body", body);
            string mailto = "mailto:" + Uri.EscapeDataString(to ?? string.Empty) + (parts.Count > 0 ? "?" + string.Join("&", parts) : string.Empty);
            return ExecuteCommand(mailto);
        }

        private static void AddMailPart(List<string> parts, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                parts.Add(name + "=" + Uri.EscapeDataString(value));
            }
        }

        /// <summary>Opens the address in the given browser, or in the default one when none is given.</summary>
        public static bool OpenWebBrowserApplication(string browser, string url)
        {
            return string.IsNullOrWhiteSpace(browser) ? ExecuteCommand(url) : ExecuteCommand(browser, "\"" + url + "\"");
        }

        public static void BeginPlay(string filename, bool loopSound)
        {
            SoundPlaybackFacade.GetInstance().BeginPlay(filename, loopSound);
        }

        public static void StopPlay()
        {
            SoundPlaybackFacade.GetInstance().StopPlay();
        }

        public static void PlayNoWav(string filename, bool loopSound)
        {
            SoundPlaybackFacade.GetInstance().PlayNoWav(filename, loopSound);
        }

        public static void StopNoWav()
        {
            SoundPlaybackFacade.GetInstance().StopNoWav();
        }
    }
}
