/*
 * Helpers that inspect the Windows environment. GetOSVersion maps the reported platform and
 * version numbers onto the WindowsVersion enum. MSMQUtility uses it to skip queue permission
 * changes on Windows XP. IsRunningAsAdmin checks the current user's group SIDs.
 * CreateValidUsername rewrites a user name into a string without backslashes, spaces or dollar
 * signs.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;

namespace OcularisSharedTools
{
    public class EnvironmentUtility
    {
        /// <summary>
        /// Windows_Unknown is the fallback for any platform or version number that is not matched.
        /// </summary>
        public enum WindowsVersion
        {
            Windows_Unknown,
            Windows_95,
            Windows_98_Second_Edition,
            Windows_98,
            Windows_Me,
            Windows_NT_3_51,
            Windows_NT_4_0,
            Windows_2000,
            Windows_XP,
            Windows_Vista,
            Windows7
        }

        public static WindowsVersion GetOSVersion()
        {
            System.OperatingSystem OS = Environment.OSVersion;

            //determine if Windows 9X, ME, NT, 2K, or XP
            if ((OS.Platform == System.PlatformID.Win32Windows))
            {
                switch (OS.Version.Minor)
                {
                    case 0:
                        return WindowsVersion.Windows_95;
                    case 10:
                        if (OS.Version.Revision.ToString() == "2222A")
                        {
                            return WindowsVersion.Windows_98_Second_Edition;
                        }
                        else
                        {
                            return WindowsVersion.Windows_98;
                        }
                    case 90:
                        return WindowsVersion.Windows_Me;
                    default:
                        return WindowsVersion.Windows_Unknown;
                }
            }
            else if ((OS.Platform == System.PlatformID.Win32NT))
            {
                // Only major versions 3 to 6 are matched. For example 5.0 is Windows_2000, while
                // 5.1 and 5.2 both return Windows_XP. Version 6.0 is Vista, and any other 6.x,
                // such as 6.2, returns Windows7. Major 10 falls through to Windows_Unknown.
                switch (OS.Version.Major)
                {
                    case 3:
                        return WindowsVersion.Windows_NT_3_51;
                    case 4:
                        return WindowsVersion.Windows_NT_4_0;
                    case 5:
                        if (OS.Version.Minor == 0)
                        {
                            return WindowsVersion.Windows_2000;
                        }
                        else
                        {
                            return WindowsVersion.Windows_XP;
                        }
                    case 6:
                        if (OS.Version.Minor == 0)
                        {
                            return WindowsVersion.Windows_Vista;
                        }
                        else
                        {
                            return WindowsVersion.Windows7;
                        }
                    default:
                        return WindowsVersion.Windows_Unknown;
                }
            }

            return WindowsVersion.Windows_Unknown;
        }

        public static bool IsRunningAsAdmin()
        {
            try
            {
                // Walks the groups on the current Windows token and returns true on the first SID
                // that is the account administrator or the built-in Administrators group.
                WindowsIdentity id = WindowsIdentity.GetCurrent();
                foreach (IdentityReference group in id.Groups)
                {
                    if (group.IsValidTargetType(typeof(SecurityIdentifier)))
                    {
                        SecurityIdentifier sid = (SecurityIdentifier)group.Translate(typeof(SecurityIdentifier));
                        if (sid.IsWellKnown(WellKnownSidType.AccountAdministratorSid) || sid.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch
            {
                // Any failure while reading or translating the groups is reported as not admin.
                return false;
            }
        }

        /// <summary>
        /// A null argument throws on the first Contains call.
        /// </summary>
        public static String CreateValidUsername(String strUsername)
        {
            if (strUsername.Contains(@"\"))
            {
                strUsername = strUsername.Replace(@"\", "-");
            }
            // Underscores are doubled before spaces become single underscores, so an original "_"
            // stays distinguishable from a space. For example @"DOM\a b_c$" becomes "DOM-a b_c$",
            // then "DOM-a b__c$", then "DOM-a_b__c$", and finally "DOM-a_b__c--".
            if (strUsername.Contains("_"))
            {
                strUsername = strUsername.Replace("_", "__");
            }
            if (strUsername.Contains(" "))
            {
                strUsername = strUsername.Replace(" ", "_");
            }
            if (strUsername.Contains("$"))
            {
                strUsername = strUsername.Replace("$", "--");
            }

            return strUsername;
        }
    }
}
