/*
 * Declares one call that records a session ID as invalid for a host.
 */
using System;
using System.ServiceModel;

namespace SolneDor.MediaStream
{
    public interface InvalidSessionManager
    {
        void AddInvalidSession(string host, UInt64 sessionID);
    }
}
