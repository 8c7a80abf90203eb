/*
 * Cache of decoded frames keyed by timestamp. The lookup returns a found flag with a long, and a
 * separate check compares a new frame's resolution.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public interface IDecodedCacheController
	{
		Tuple<bool, long> CheckDecodedImageCacheForTimestamp(long timestamp);
		void DecodeToCache(MediaFrame mediaFrame);
		void ClearCache();
		bool CheckDecodedImageCacheForResolutionChanged(MediaFrame newFrame);
	}
}
