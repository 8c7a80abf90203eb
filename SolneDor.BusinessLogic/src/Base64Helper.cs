/*
 * Packs a user name, a Windows name and an IP into one string and unpacks it again. Each part is
 * UTF-8 encoded as Base64, and the parts are joined with spaces, which the Base64 alphabet never
 * contains, so splitting on spaces recovers them. For example, ("a", "b", "c") encodes to "YQ==
 * Yg== Yw==".
 */
using System;
using System.Text;

namespace SolneDor.BusinessLogic
{
    static class Base64Helper
    {
        internal static string EncodeName(string userName, string windowsName, string ip)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(userName)) + " " +
                   Convert.ToBase64String(Encoding.UTF8.GetBytes(windowsName)) + " " +
                   Convert.ToBase64String(Encoding.UTF8.GetBytes(ip));
        }

        internal static void DecodeName(string encodedName, string branchLockDefaultName, out string userName, out string windowsName, out string ip)
        {
            // Every output starts empty, so early returns and failed parts still give empty
            // strings, never null.
            userName = string.Empty;
            windowsName = string.Empty;
            ip = string.Empty;
            // A value equal to the given default name is treated as carrying no encoded names.
            if (string.Equals(branchLockDefaultName, encodedName))
                 return;
            if (string.IsNullOrWhiteSpace(encodedName))
                return;

            // Parts are decoded in order. If one fails, the earlier ones keep their decoded values
            // and the rest stay empty.
            var splitted = encodedName.Split(' ');
            try {
                if (splitted.Length > 0)
                {
                    userName = Encoding.UTF8.GetString(Convert.FromBase64String(splitted[0]));
                }
                if (splitted.Length > 1)
                {
                    windowsName = Encoding.UTF8.GetString(Convert.FromBase64String(splitted[1]));
                }
                if (splitted.Length > 2)
                {
                    ip = Encoding.UTF8.GetString(Convert.FromBase64String(splitted[2]));
                }
            } catch (Exception)
            {
                // If a part is not base 64 then a exception will occur.
                // It is not important what exception was caught, we just do nothing.
            }
        }
    }
}
