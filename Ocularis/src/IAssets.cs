using System.Collections;
using System.Collections.Generic;

namespace Ocularis
{
    /// <summary>
    /// Numbering starts at 1, so a default AssetTypes value of 0 matches no named member.
    /// </summary>
    public enum AssetTypes
    {
        Audio = 1,
        Map,
        Icon
    }

    public interface IAsset
    {
        /// <summary>
        /// Returns id of asset.
        /// </summary>
        /// <returns>Id of asset</returns>
        string GetID();

        /// <summary>
        /// Returns type of asset.
        /// </summary>
        AssetTypes AssetType { get; }

        /// <summary>
        /// Returns endpoint of asset.
        /// </summary>
        string AssetUrl { get; }
    }

    /// <summary>
    /// GetAssetByID takes the same id string that IAsset.GetID returns.
    /// </summary>
    public interface IAssets
    {
        /// <summary>
        /// Returns a list of assets.
        /// </summary>
        /// <returns>A list of assets</returns>
        IList<IAsset> GetAssets();

        /// <summary>
        /// Returns the asset associated with an asset id.
        /// </summary>
        IAsset GetAssetByID(string id);
    }
}
