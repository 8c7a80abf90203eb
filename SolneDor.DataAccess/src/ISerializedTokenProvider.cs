/*
 * Supplies a token as a byte array through its one method.
 */
namespace SolneDor.DataAccess
{
    public interface ISerializedTokenProvider
    {
        byte[] GetSerializedToken();
    }
}
