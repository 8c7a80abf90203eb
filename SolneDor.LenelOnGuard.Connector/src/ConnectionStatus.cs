/*
 * Connection states, numbered from 1, so a default value of 0 matches no named member.
 */
namespace SolneDor.LenelOnGuard.Connector
{
    public enum ConnectionStatus {
        Connected = 1,
        Disconnected,
        Unauthorized,
        Unsubscribed
    }
}
