using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Media
{
    /// <summary>
    /// Lets the media agent use the decoded-image cache of a tile's render facade: when stepping backwards through the
    /// archive it looks there first, and it has frames decoded into it.
    /// </summary>
    public class DecodedCacheController : IDecodedCacheController
    {
        private readonly IRenderFacade _renderFacade;

        public DecodedCacheController(IRenderFacade renderFacade)
        {
            _renderFacade = renderFacade;
        }

        public Tuple<bool, long> CheckDecodedImageCacheForTimestamp(long timestamp)
        {
            return _renderFacade?.CheckDecodedImageCacheForTimestamp(timestamp) ?? Tuple.Create(false, timestamp);
        }

        public void DecodeToCache(MediaFrame mediaFrame)
        {
            _renderFacade?.DecodeToCache(mediaFrame);
        }

        public void ClearCache()
        {
            _renderFacade?.ClearDecodedImageCache();
        }

        public bool CheckDecodedImageCacheForResolutionChanged(MediaFrame newFrame)
        {
            return _renderFacade != null && _renderFacade.IsResolutionChanged(newFrame);
        }
    }
}
