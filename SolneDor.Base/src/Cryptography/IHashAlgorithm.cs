/*
 * Contract for turning a byte array into its hash bytes.
 */
namespace SolneDor.Base.Cryptography
{
    public interface IHashAlgorithm
    {
        byte[] CalculateHash(byte[] data);
    }
}
