// Stand-in for the message system of the VideoOS.Platform SDK: messages are delivered to the receivers
// registered for their id, and to the recording server stand-in's cameras and the playback controllers
// they are sent to.
using System;
using System.Collections.Generic;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId) { MessageId = messageId; }
        public Message(string messageId, object data) { MessageId = messageId; Data = data; }
        public string MessageId { get; private set; }
        public object Data { get; set; }
    }

    public static class MessageId
    {
        public static class Control
        {
            public const string StartRecordingCommand = "Control.StartRecordingCommand";
            public const string StopRecordingCommand = "Control.StopRecordingCommand";
            public const string TriggerCommand = "Control.TriggerCommand";
            public const string PTZMoveCommand = "Control.PTZMoveCommand";
        }

        public static class SmartClient
        {
            public const string PlaybackCommand = "SmartClient.PlaybackCommand";
        }

        public static class System
        {
            public const string ModeChangeCommand = "System.ModeChangeCommand";
        }
    }

    public class PlaybackCommandData
    {
        public string Command { get; set; }
        public double Speed { get; set; }
        public DateTime DateTime { get; set; }
    }

    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    public class MessageIdFilter
    {
        public MessageIdFilter(string messageId) { MessageId = messageId; }
        public string MessageId { get; private set; }
    }
}

namespace VideoOS.Platform
{
    public class EnvironmentManager
    {
        private readonly List<KeyValuePair<MessageReceiver, MessageIdFilter>> receivers = new List<KeyValuePair<MessageReceiver, MessageIdFilter>>();

        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        /// <summary>The first server logged in to.</summary>
        public Item MasterSite { get { return RecordingServer.LoggedIn.Count > 0 ? RecordingServer.LoggedIn[0].Item : null; } }

        public object RegisterReceiver(MessageReceiver receiver, MessageIdFilter filter)
        {
            var registration = new KeyValuePair<MessageReceiver, MessageIdFilter>(receiver, filter);
            lock (receivers) receivers.Add(registration);
            return registration;
        }

        public void UnRegisterReceiver(object registration)
        {
            lock (receivers) receivers.Remove((KeyValuePair<MessageReceiver, MessageIdFilter>)registration);
        }

        public List<object> SendMessage(Message message, FQID destination)
        {
            RecordingServer.Receive(message, destination);
            Client.PlaybackController.Receive(message, destination);
            var answers = new List<object>();
            List<KeyValuePair<MessageReceiver, MessageIdFilter>> registered;
            lock (receivers) registered = new List<KeyValuePair<MessageReceiver, MessageIdFilter>>(receivers);
            foreach (var receiver in registered)
                if (receiver.Value == null || receiver.Value.MessageId == message.MessageId)
                    answers.Add(receiver.Key(message, destination, null));
            return answers;
        }

        public void PostMessage(Message message, FQID destination)
        {
            SendMessage(message, destination);
        }
    }
}

namespace VideoOS.Platform.Login
{
    public class LoginSettings
    {
        public Uri Uri { get; set; }
        public System.Net.NetworkCredential NetworkCredential { get; set; }
    }

    public static class LoginSettingsCache
    {
        internal static readonly Dictionary<string, LoginSettings> Settings = new Dictionary<string, LoginSettings>();

        /// <summary>The settings of the server logged in to at this address, or null.</summary>
        public static LoginSettings GetLoginSettings(string serverAddress)
        {
            LoginSettings settings;
            Settings.TryGetValue(serverAddress.TrimEnd('/'), out settings);
            return settings;
        }
    }
}
