/*
 * Pairs a tile's image info with its decrypted bytes for caching.
 */
namespace SolneDor.BusinessLogic.ViewerCore
{
  internal class CachedDecryptedData
  {
    #region members

    internal TileImageInfo TileImageInfo;

    internal byte[] DecryptedData;

    #endregion
  }
}
