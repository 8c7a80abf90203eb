/*
 * Choice of TCP or UDP transport; TCP is the default value, zero.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public enum TransmissionProtocol
    {
        TCP,
        UDP
    }
}
