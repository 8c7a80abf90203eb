/*
 * Supplies one 32-byte key array through a static field shared by all callers; its length suits
 * AesEncryption's byte-array constructor as an AES-256 key.
 */
namespace SolneDor.Base.Cryptography
{
    public class AesGeneralPurposeKey
    {
        public static readonly byte[] AESKeyBytes =
        {
            (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0,
            (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0,
            (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0,
            (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0
        };
    }
}
