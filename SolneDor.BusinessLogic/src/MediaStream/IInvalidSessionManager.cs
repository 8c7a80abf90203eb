/*
 * Receives reports of invalid packets by sending host and session ID.
 */
namespace SolneDor.BusinessLogic.MediaStream
{
    public interface IInvalidSessionManager
    {
        void AddInvalidSession(string host, ulong sessionID);
    }
}
