/*
 * Launches the external analytics setup tool for a set of channel entities. Each
 * AnalyticsServer3DDevice channel is resolved to its runtime analytics server through the
 * installation manager, turned into a stream and grouped under a server entry keyed by server
 * name; other entity types are skipped. The server list is logged and passed to
 * SafeZoneSetup.Start along with the client logging directory, a fixed tool GUID and the current
 * culture. A missing executable and a failed start both return SafeZoneSetupToolNotExistent, and
 * exceptions become Error.Unknown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DBF.SafeZoneSdk;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.SafeZone
{
    public class SafeZoneSetupToolOpener
    {
        #region Private Variables
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (SafeZoneSetupToolOpener));

        /// <summary>
        /// These credential and HTTPS values are copied into every server entry built in
        /// ConvertChannelAndAddToServerList.
        /// </summary>
        private readonly string _safeZonePassword = "";
        private readonly string _safeZoneUsername = "";
        private readonly bool _safeZoneUseHttps = true;

        /// <summary>
        /// Created once per opener with the tool path and reused by each OpenSetup call.
        /// </summary>
        private readonly SafeZoneSetup _setup;
        #endregion

        #region Constructor

        public SafeZoneSetupToolOpener()
        {
            _setup = new SafeZoneSetup
            {
                SetupToolFilePath = GetToolPath()
            };
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The path is built from the tools directory, an AnalyticsSetup subfolder and the
        /// executable name, and is recomputed on every call.
        /// </summary>
        private static string GetToolPath()
        {
            return FileUtils.CombinePath(EnvironmentUtils.GetToolsDirectory(), "AnalyticsSetup",
                "LanratraAnalyticsSetup.exe");
        }
        #endregion

        /// <summary>
        /// Any exception while building or checking the path counts as the tool not existing, so
        /// this method never throws.
        /// </summary>
        public static bool DoesToolExists()
        {
            try
            {
                return System.IO.File.Exists(GetToolPath());
            }
            catch
            {
                return false;
            }
        }

        #region Public Methods

        #region Entities
        /// <summary>
        /// Convenience overload that wraps a single channel in a list and delegates.
        /// </summary>
        public Error OpenSetupWithEntities(HeavyweightEntity channel, Guid installationId)
        {
            return OpenSetupWithEntities(new List<HeavyweightEntity>
            {
                channel
            }, installationId);
        }


        public Error OpenSetupWithEntities(List<HeavyweightEntity> channels, Guid installationId)
        {
            try
            {
                // Existence is checked on each open, so a tool removed after construction yields
                // SafeZoneSetupToolNotExistent instead of a start failure.
                if (DoesToolExists())
                {
                    return OpenSetup(channels);
                }
                return new Error(ErrorCode.SafeZoneSetupToolNotExistent);
            }
            catch (Exception exp)
            {
                // Exceptions from resolving entities or starting the tool end up here, are logged
                // with their message and are returned as Error.Unknown.
                Log.Error("OpenSetupWithEntities", "Can't open SafeZone setup tool: " + exp.Message);
                return Error.Unknown;
            }
        }
        #endregion

        #endregion
        #region open Setup tool region

        private Error OpenSetup(List<HeavyweightEntity> channels)
        {
            var serverList = new List<SafeZoneServer>();

            // Channels are converted in input order, so the order of streams within a server
            // follows the list passed in.
            foreach (var channel in channels)
            {
                ConvertChannelAndAddToServerList(channel, serverList);
            }
            Log.Info("OpenSetup", String.Join(",", serverList.ConvertAll(ServerToString).ToArray()));

            string clientLoggingDirectory = EnvironmentUtils.GetClientLoggingDirectory();
            var directoryInfo = new System.IO.DirectoryInfo(clientLoggingDirectory);
            // A false return from Start leads to the error branch; the SDK's LastErrorMessage is
            // logged when it has text.
            if (!_setup.Start(serverList, directoryInfo, SafeZoneConstants.SetupToolGuid, false,
                CultureInfo.CurrentCulture))
            {
                if (!String.IsNullOrEmpty(_setup.LastErrorMessage))
                {
                    Log.Error("OpenSetup", "Can't start SafeZone setup tool: " + _setup.LastErrorMessage);
                }
                else
                {
                    Log.Error("OpenSetup", "Can't start SafeZone setup tool.");
                }
                


                // A start failure returns the same code as a missing executable, so callers cannot
                // tell the two apart from the code alone.
                return new Error(ErrorCode.SafeZoneSetupToolNotExistent);
            }
            return Error.OK;
        }

        private string ServerToString(SafeZoneServer server)
        {
            var strStreams = "[No streams]";
            // A server with no streams is shown as "[No streams]"; otherwise its streams are
            // joined with commas as "name (Id: n)".
            if (server.Streams.Count > 0)
            {
                strStreams = String.Join(",", server.Streams.ConvertAll(StreamToString).ToArray());
            }
            return server.CustomName + "/" + server.IpAddress + ": " + strStreams;
        }

        private string StreamToString(SafeZoneServer.SafeZoneStream stream)
        {
            return string.Format("{0} (Id: {1})", stream.StreamName, stream.StreamId);
        }

        private void ConvertChannelAndAddToServerList(HeavyweightEntity channel, List<SafeZoneServer> serverList)
        {
            var channelAnalytics3D = channel as AnalyticsServer3DDevice;
            if (channelAnalytics3D != null)
            {
                // The runtime server is looked up by the channel's REID in the channel's own
                // installation; a non-OK result drops this channel without logging.
                var result = InstallationManager.GetInstance().GetInstallation(channelAnalytics3D.InstallationID)
                    .EntityAgent.GetHeavyweightEntityByID<RuntimeAnalyticsServer>(channelAnalytics3D.REID);
                if (result.Result != Error.OK)
                {
                    return;
                }
                int thirdpartyIdAsInt;
                // The TryParse result is ignored and the out value is 0 on failure, so a missing
                // or non-numeric ThirdPartyID gives stream id 0.
                Int32.TryParse(channelAnalytics3D.ThirdPartyID, out thirdpartyIdAsInt);
                SafeZoneServer.SafeZoneStream stream = CreateStream(channelAnalytics3D.Name, thirdpartyIdAsInt);
                bool serverExists = false;
                // Servers are matched by name: two channels on server "A" produce one entry with
                // two streams. The loop does not stop at the first match, so every entry with that
                // name receives the stream.
                foreach (SafeZoneServer sZserver in serverList)
                {
                    if (sZserver.CustomName.Equals(result.ReturnValue.Name))
                    {
                        serverExists = true;
                        sZserver.Streams.Add(stream);
                    }
                }
                if (!serverExists)
                {
                    // A new entry uses the server's last known IP, a fixed port 5000 and the
                    // opener's credential and HTTPS fields.
                    SafeZoneServer sZserver = CreateServer(result.ReturnValue.Name, result.ReturnValue.LastIP,
                        5000, _safeZonePassword, _safeZoneUsername, _safeZoneUseHttps);
                    sZserver.Streams = new List<SafeZoneServer.SafeZoneStream>
                    {
                        stream
                    };
                    serverList.Add(sZserver);
                }
            }
        }
        private SafeZoneServer.SafeZoneStream CreateStream(string name, int id)
        {
            return new SafeZoneServer.SafeZoneStream()
            {
                StreamName = name,
                StreamId = id
            };
        }
        private SafeZoneServer CreateServer(string customName, string ipAddress, int port,
            string password, string username, bool https)
        {
            return new SafeZoneServer()
            {
                CustomName = customName,
                IpAddress = ipAddress,
                IpPort = port,
                Password = password,
                Username = username,
                UseHttps = https,
            };
        }
        #endregion
    }
}
