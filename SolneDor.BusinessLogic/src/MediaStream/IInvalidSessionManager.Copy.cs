/*
 * Records a session id as invalid for a given host.
 */
using System.Collections.Concurrent;

namespace SolneDor.BusinessLogic.MediaStream
{
    public interface IInvalidSessionManager
    {
        void AddInvalidSession(string host, ulong sessionID);
    }
}
