/*
 * Opens and closes per-session receivers on a UDP demultiplexer, checks session IDs and sends
 * audio bytes to an endpoint.
 */
using System.Net;
using System;

namespace SolneDor.MediaStream
{
    public interface UDPDemux
    {
        bool Open(StreamReceiver imageStream, UInt64 sessionId);
        void Close(UInt64 sessionId);
        bool IsSessionIDValid(UInt64 sessionId);
        SolneDor.Base.Error SendAudioData(byte[] audioBytes, IPEndPoint endPoint, UInt64 sessionID);
    }
}
