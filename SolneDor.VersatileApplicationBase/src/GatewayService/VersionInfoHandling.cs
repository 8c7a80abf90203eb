/*
 * Answers a session's version request with a product version and a patch number, both taken from
 * the file version of the executing assembly. GetVersion does the parsing, and
 * Request_Version_Info turns any failure into ExceptionOccured with empty strings.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    internal class VersionInfoHandling : Handling
    {
        public VersionInfoHandling(IGatewayServiceLogic gatewayServiceLogic)
            : base(gatewayServiceLogic)
        {
        }

        public VersionInfo Request_Version_Info(SessionContext context)
        {
            VersionInfo versionInfo = new VersionInfo();

            try
            {
                Log.Info("Request_Version_Info", " Session with session ID: " + context.SessionID + " requesting version info of GatewayService.");

                Tuple<string,string> version = GetVersion();
                versionInfo.Version = version.Item1;
                versionInfo.Patch = version.Item2;
                versionInfo.SetError(ErrorCode.OK, context.Culture);
            }
            catch (Exception ex)
            {
                // A null file version or a part that is not an integer throws in GetVersion and
                // ends here; the closing info log still runs.
                versionInfo.SetError(ErrorCode.ExceptionOccured);
                versionInfo.Patch = string.Empty;
                versionInfo.Version = string.Empty;
                Log.Error("Request_Version_Info", " Exception occured: " + ex.Message);
            }

            Log.Info("Request_Version_Info", " Sent version info of GatewayService to session with session ID: " + context.SessionID);
            
            return versionInfo;
        }

        private Tuple<string,string> GetVersion()
        {
            string version;
            string patch;

            // FileVersion is split on dots and each part is parsed as an integer; Int32.Parse
            // throws on anything else.
            var versionSplit = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.Split('.');
            int[] versionNumbers = new int[versionSplit.Length];

            // convert versionSplit to int array
            for (int i = 0; i < versionSplit.Length; ++i)
            {
                versionNumbers[i] = Int32.Parse(versionSplit[i]);
            }

            // Fewer than three parts give the fixed fallback 6.0.x with patch 0. With four or more
            // parts, a fourth part of 0 gives patch 0, and any other is padded to two digits, so 7
            // gives 07 and 12 gives 12. Parts after the fourth are ignored.
            if (versionNumbers.Length < 3)
            {
                // version number is too short, cannot determine version
                version = "6.0.x";
                patch = "0";
            }
            else if (versionNumbers.Length == 3 || versionNumbers[3] == 0)
            {
                // version number does not contain 4th number, no patch
                version = String.Format("{0}.{1}.{2}", versionNumbers[0], versionNumbers[1], versionNumbers[2]);
                patch = "0";
            }
            else
            {
                // version contains 4th number, equals patch number
                version = String.Format("{0}.{1}.{2}", versionNumbers[0], versionNumbers[1], versionNumbers[2]);
                patch = String.Format("{0:00}", versionNumbers[3]);
            }

            // return the result
            return new Tuple<string, string>(version, patch);
        }
    }
}
