// Stand-in for the VideoOS.Platform.SDK assembly of the video management SDK: the environment that adds
// servers and logs in to them (against the recording server stand-in of VideoOS.Platform), and the event
// server proxy that reports the cameras' status.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using VideoOS.Platform.Login;
using VideoOS.Platform.SDK.Config;

namespace VideoOS.Platform.SDK
{
    public static class Environment
    {
        private static readonly Dictionary<Uri, CredentialCache> servers = new Dictionary<Uri, CredentialCache>();
        private static bool initialized;

        public static void Initialize() { initialized = true; }

        public static void AddServer(Uri uri, CredentialCache credentials, bool masterOnly)
        {
            if (!initialized) throw new InvalidOperationException("Environment.Initialize has not been called");
            servers[uri] = credentials;
        }

        public static void RemoveServer(Uri uri)
        {
            servers.Remove(uri);
            Logout(uri);
        }

        /// <summary>Logs in with the credentials added for uri; an unknown server or user throws.</summary>
        public static void Login(Uri uri, bool masterOnly)
        {
            CredentialCache credentials;
            if (!servers.TryGetValue(uri, out credentials)) throw new InvalidOperationException("Server not added: " + uri);
            RecordingServer server = RecordingServer.Find(uri);
            if (server == null) throw new WebException("No server at " + uri);
            NetworkCredential credential = credentials.GetCredential(uri, "Basic") ?? credentials.GetCredential(uri, "Negotiate");
            if (!server.Accepts(credential)) throw new UnauthorizedAccessException("Invalid credentials for " + uri);
            Logout(uri);
            RecordingServer.LoggedIn.Add(server);
            LoginSettingsCache.Settings[uri.ToString().TrimEnd('/')] = new LoginSettings { Uri = uri, NetworkCredential = credential };
        }

        public static bool IsLoggedIn(Uri uri)
        {
            return RecordingServer.LoggedIn.Any(s => s.Item.FQID.ServerId.Uri == uri);
        }

        public static void Logout(Uri uri)
        {
            RecordingServer.LoggedIn.RemoveAll(s => s.Item.FQID.ServerId.Uri == uri);
            LoginSettingsCache.Settings.Remove(uri.ToString().TrimEnd('/'));
        }
    }
}

namespace VideoOS.Platform.SDK.Config
{
    public enum ConnectStates { NotConnected, Connected, Lost }

    public delegate void ConnectionStateChangedEventHandler(object sender, ConnectionStateChangedEventArgs e);

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectStates ConnectionState { get; set; }
    }
}

namespace VideoOS.Platform.SDK.Proxy.Central
{
    /// <summary>The event server of a logged-in server: its cameras and their status.</summary>
    public class Central
    {
        public enum DeviceType { Camera, Microphone, Speaker, Input, Output }
        public enum DeviceStatus { Ok, Defective }

        public class CentralDevice
        {
            public string guid { get; set; }
            public string Name { get; set; }
            public DeviceType DeviceType { get; set; }
            public DeviceStatus DeviceStatus { get; set; }
        }

        public class DeviceEventArgs : EventArgs
        {
            public CentralDevice Device { get; set; }
            public string Status { get; set; }
            public DateTime Time { get; set; }
        }

        public class SystemStatusEventArgs : EventArgs { }
        public class CameraStatisticsEventArgs : EventArgs { }

        public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);
        public delegate void SystemStatusEventHandler(object sender, SystemStatusEventArgs e);
        public delegate void CameraStatisticsEventHandler(object sender, CameraStatisticsEventArgs e);

        public event DeviceEventHandler DeviceEvent;
        public event SystemStatusEventHandler SystemStatusUpdated;
        public event CameraStatisticsEventHandler CameraStatisticsUpdated;
        public event ConnectionStateChangedEventHandler ConnectionStateChanged;

        private readonly ServerId serverId;

        public Central(ServerId serverId, int port)
        {
            this.serverId = serverId;
        }

        public int SystemInfoUpdateInterval { get; set; }
        public ConnectStates ConnectionState { get; private set; }
        public List<CentralDevice> Devices { get; private set; } = new List<CentralDevice>();

        public void Open()
        {
            RecordingServer server = RecordingServer.LoggedIn.FirstOrDefault(s => s.Item.FQID.ServerId.Id == serverId.Id);
            if (server == null) return;
            Devices = server.Cameras.Values.Select(c => new CentralDevice { guid = c.Item.FQID.ObjectId.ToString(), Name = c.Item.Name, DeviceType = DeviceType.Camera, DeviceStatus = DeviceStatus.Ok }).ToList();
            ConnectionState = ConnectStates.Connected;
            if (ConnectionStateChanged != null) ConnectionStateChanged(this, new ConnectionStateChangedEventArgs { ConnectionState = ConnectionState });
        }

        public void Close()
        {
            ConnectionState = ConnectStates.NotConnected;
        }
    }
}
