/*
 * Bundles a stream receiver with its server address and running flag; SessionID reads through to
 * the receiver, so ImageStream must be set before it is read.
 */
using SolneDor.Base;

namespace SolneDor.MediaStream
{
    class MulticastSession
    {
        public StreamReceiver ImageStream;
        public ulong SessionID { get { return ImageStream.SessionID; } }
        public ServerAddress ServerAddress;
        public bool Running;

        public MulticastSession(StreamReceiver imageStream, ServerAddress serverAddress, bool running)
        {
            ImageStream = imageStream;
            ServerAddress = serverAddress;
            Running = running;
        }
    }
}
