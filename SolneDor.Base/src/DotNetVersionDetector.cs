using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace SolneDor.Base
{
    /// <summary>
    /// Lists the .NET Framework versions installed on this machine, as the registry records them
    /// under "NET Framework Setup\NDP".
    /// </summary>
    public static class DotNetVersionDetector
    {
        private const string NdpKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";

        public static List<string> DetectDotNetVersions()
        {
            var versions = new List<string>();
            try
            {
                using (RegistryKey ndp = Registry.LocalMachine.OpenSubKey(NdpKey))
                {
                    if (ndp == null)
                    {
                        return versions;
                    }
                    foreach (string name in ndp.GetSubKeyNames())
                    {
                        using (RegistryKey versionKey = ndp.OpenSubKey(name + @"\Full") ?? ndp.OpenSubKey(name))
                        {
                            object version = versionKey?.GetValue("Version");
                            object release = versionKey?.GetValue("Release");
                            if (version != null)
                            {
                                versions.Add(".NET Framework " + name + ": " + version + (release != null ? " (release " + release + ")" : string.Empty));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                versions.Add(".NET Framework versions cannot be read: " + ex.Message);
            }
            return versions;
        }
    }
}
