// Stand-in for the VideoOS.Platform assembly of the video management SDK: items and their ids, the
// configuration, the message system and the client controls. The recording server behind it is a plain
// stand-in too (RecordingServer): the servers, users and cameras of RecordingServer.xml beside this
// assembly, whose cameras take the recording, PTZ and playback commands sent to them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VideoOS.Platform.SDK")]

namespace VideoOS.Platform
{
    public enum FolderType { No, SystemDefined, UserDefined }
    public enum HasChildren { No, Yes }
    public enum HasRelated { No, Yes }
    public enum ItemHierarchy { SystemDefined, UserDefined, Both }
    public enum Mode { ClientLive, ClientPlayback, ClientSetup, Idle, Playback }

    public static class Kind
    {
        public static readonly Guid Server = new Guid("5cd8cd5a-6e7c-4d2b-9d1b-000000000001");
        public static readonly Guid Camera = new Guid("5cd8cd5a-6e7c-4d2b-9d1b-000000000002");
        public static readonly Guid Microphone = new Guid("5cd8cd5a-6e7c-4d2b-9d1b-000000000003");
        public static readonly Guid Preset = new Guid("5cd8cd5a-6e7c-4d2b-9d1b-000000000004");
        public static readonly Guid PlaybackController = new Guid("5cd8cd5a-6e7c-4d2b-9d1b-000000000005");
    }

    public class ServerId
    {
        public Guid Id { get; set; }
        public string ServerHostname { get; set; }
        public Uri Uri { get; set; }
    }

    public class FQID
    {
        public ServerId ServerId { get; set; }
        public Guid Kind { get; set; }
        public Guid ObjectId { get; set; }
        public string ObjectIdString { get { return ObjectId.ToString(); } }
        public FolderType FolderType { get; set; }
    }

    public class Item
    {
        internal readonly List<Item> Children = new List<Item>();
        internal readonly List<Item> Related = new List<Item>();
        public string Name { get; set; }
        public FQID FQID { get; set; }
        public HasChildren HasChildren { get { return Children.Count > 0 ? HasChildren.Yes : HasChildren.No; } }
        public HasRelated HasRelated { get { return Related.Count > 0 ? HasRelated.Yes : HasRelated.No; } }
        public List<Item> GetChildren() { return new List<Item>(Children); }
        public List<Item> GetRelated() { return new List<Item>(Related); }
        public ServerId ServerId { get { return FQID.ServerId; } }
    }

    public static class Util
    {
        public static CredentialCache BuildCredentialCache(Uri uri, string user, string password, string authenticationType)
        {
            var cache = new CredentialCache();
            cache.Add(uri, authenticationType, new NetworkCredential(user, password));
            return cache;
        }
    }

    /// <summary>The items of the servers logged in to.</summary>
    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();

        /// <summary>The top-level items: one server item per logged-in server, its cameras below it.</summary>
        public List<Item> GetItemsByKind(Guid kind, ItemHierarchy hierarchy)
        {
            return RecordingServer.LoggedIn.Select(server => server.Item).ToList();
        }
    }

    /// <summary>
    /// The recording server stand-in: a server of RecordingServer.xml, its users and its cameras
    /// (with their presets, microphones and the time they record from), and what its cameras were
    /// last told.
    /// </summary>
    internal class RecordingServer
    {
        internal static readonly List<RecordingServer> LoggedIn = new List<RecordingServer>();
        internal readonly Dictionary<Guid, Camera> Cameras = new Dictionary<Guid, Camera>();
        internal Item Item;
        private XElement definition;

        internal class Camera
        {
            internal Item Item;
            internal DateTime RecordedFrom = DateTime.MaxValue;
            internal bool Recording;
            internal string LastPtz;
        }

        /// <summary>The server at uri's host, or null when none is defined there.</summary>
        internal static RecordingServer Find(Uri uri)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(RecordingServer).Assembly.Location), "RecordingServer.xml");
            XElement server = XDocument.Load(file).Root.Elements("Server").FirstOrDefault(s => (string)s.Attribute("Host") == uri.Host);
            return server == null ? null : new RecordingServer(uri, server);
        }

        private RecordingServer(Uri uri, XElement server)
        {
            definition = server;
            var serverId = new ServerId { Id = Guid.Parse((string)server.Attribute("Id")), ServerHostname = uri.Host, Uri = uri };
            Item = new Item { Name = (string)server.Attribute("Name"), FQID = new FQID { ServerId = serverId, Kind = Kind.Server, ObjectId = serverId.Id, FolderType = FolderType.SystemDefined } };
            foreach (XElement camera in server.Elements("Camera"))
            {
                var item = new Item { Name = (string)camera.Attribute("Name"), FQID = new FQID { ServerId = serverId, Kind = Kind.Camera, ObjectId = Guid.Parse((string)camera.Attribute("Id")) } };
                foreach (XElement preset in camera.Elements("Preset"))
                    item.Children.Add(new Item { Name = (string)preset.Attribute("Name"), FQID = new FQID { ServerId = serverId, Kind = Kind.Preset, ObjectId = Guid.Parse((string)preset.Attribute("Id")) } });
                foreach (XElement microphone in camera.Elements("Microphone"))
                    item.Related.Add(new Item { Name = (string)microphone.Attribute("Name"), FQID = new FQID { ServerId = serverId, Kind = Kind.Microphone, ObjectId = Guid.Parse((string)microphone.Attribute("Id")) } });
                var recording = new Camera { Item = item };
                if (camera.Attribute("RecordedFrom") != null)
                {
                    recording.RecordedFrom = (DateTime)camera.Attribute("RecordedFrom");
                    recording.Recording = true;
                }
                Cameras[item.FQID.ObjectId] = recording;
                Item.Children.Add(item);
            }
        }

        /// <summary>Whether a user of this server has these credentials.</summary>
        internal bool Accepts(NetworkCredential credential)
        {
            return credential != null && definition.Elements("User").Any(u => (string)u.Attribute("Name") == credential.UserName && (string)u.Attribute("Password") == credential.Password);
        }

        /// <summary>The camera with this id, or the camera one of whose presets has it.</summary>
        internal static Camera CameraOf(FQID fqid)
        {
            return LoggedIn.SelectMany(s => s.Cameras.Values).FirstOrDefault(c => c.Item.FQID.ObjectId == fqid.ObjectId || c.Item.Children.Any(p => p.FQID.ObjectId == fqid.ObjectId));
        }

        /// <summary>What a camera does with a command sent to it.</summary>
        internal static void Receive(Messaging.Message message, FQID destination)
        {
            Camera camera = destination == null ? null : CameraOf(destination);
            if (camera == null) return;
            if (message.MessageId == Messaging.MessageId.Control.StartRecordingCommand)
            {
                camera.Recording = true;
                if (camera.RecordedFrom > DateTime.Now) camera.RecordedFrom = DateTime.Now;
            }
            else if (message.MessageId == Messaging.MessageId.Control.StopRecordingCommand)
                camera.Recording = false;
            else if (message.MessageId == Messaging.MessageId.Control.PTZMoveCommand)
                camera.LastPtz = Convert.ToString(message.Data);
            else if (message.MessageId == Messaging.MessageId.Control.TriggerCommand)
                camera.LastPtz = "Preset " + camera.Item.Children.First(p => p.FQID.ObjectId == destination.ObjectId).Name;
        }
    }
}
