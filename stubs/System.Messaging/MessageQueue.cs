// Stands in for System.Messaging.MessageQueue (MSMQ): the queues live in this process's memory,
// one per path, so what is sent can be received back through another MessageQueue on that path.
using System.Collections.Generic;

namespace System.Messaging
{
    public class MessageQueue : IDisposable
    {
        private static readonly Dictionary<string, Queue<Message>> _queues =
            new Dictionary<string, Queue<Message>>(StringComparer.OrdinalIgnoreCase);

        public MessageQueue()
        {
        }

        public MessageQueue(string path)
        {
            Path = path;
        }

        public string Path { get; set; }

        public XmlMessageFormatter Formatter { get; set; }

        public static bool Exists(string path)
        {
            lock (_queues)
            {
                return _queues.ContainsKey(path);
            }
        }

        public static MessageQueue Create(string path, bool transactional)
        {
            lock (_queues)
            {
                if (_queues.ContainsKey(path))
                {
                    throw new InvalidOperationException("A queue already exists at " + path);
                }
                _queues.Add(path, new Queue<Message>());
            }
            return new MessageQueue(path);
        }

        /// <summary>
        /// Writes the body with this queue's formatter and appends it to the queue of Path.
        /// </summary>
        public void Send(object obj)
        {
            Message message = new Message();
            (Formatter ?? new XmlMessageFormatter()).Write(message, obj);
            lock (_queues)
            {
                Queue<Message> queue;
                if (!_queues.TryGetValue(Path, out queue))
                {
                    queue = new Queue<Message>();
                    _queues.Add(Path, queue);
                }
                queue.Enqueue(message);
            }
        }

        /// <summary>
        /// Takes the oldest message of the queue of Path; its body is read with this queue's
        /// formatter.
        /// </summary>
        public Message Receive()
        {
            Message message;
            lock (_queues)
            {
                Queue<Message> queue;
                if (!_queues.TryGetValue(Path, out queue) || queue.Count == 0)
                {
                    throw new InvalidOperationException("No message in " + Path);
                }
                message = queue.Dequeue();
            }
            message.Formatter = Formatter;
            return message;
        }

        public void SetPermissions(MessageQueueAccessControlEntry ace)
        {
        }

        public void SetPermissions(AccessControlList dacl)
        {
        }

        public void Refresh()
        {
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public class Message
    {
        internal byte[] Data;

        public XmlMessageFormatter Formatter { get; set; }

        public object Body
        {
            get { return (Formatter ?? new XmlMessageFormatter()).Read(this); }
        }
    }

    /// <summary>
    /// Writes a body as XML and reads it back as the first of the target types that matches.
    /// </summary>
    public class XmlMessageFormatter
    {
        private readonly Type[] _targetTypes;

        public XmlMessageFormatter()
            : this(new Type[0])
        {
        }

        public XmlMessageFormatter(Type[] targetTypes)
        {
            _targetTypes = targetTypes;
        }

        internal void Write(Message message, object obj)
        {
            using (IO.MemoryStream stream = new IO.MemoryStream())
            {
                new Xml.Serialization.XmlSerializer(obj.GetType()).Serialize(stream, obj);
                message.Data = stream.ToArray();
            }
        }

        internal object Read(Message message)
        {
            foreach (Type type in _targetTypes)
            {
                Xml.Serialization.XmlSerializer serializer = new Xml.Serialization.XmlSerializer(type);
                using (Xml.XmlReader reader = Xml.XmlReader.Create(new IO.MemoryStream(message.Data)))
                {
                    if (serializer.CanDeserialize(reader))
                    {
                        return serializer.Deserialize(reader);
                    }
                }
            }
            throw new InvalidOperationException("The body matches none of the target types.");
        }
    }
}
