/*
 * Keeps custom media entries. Update takes a batch, and stored media is read by blob id as bytes
 * or as a string. The manager also exposes an IMediaCache.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public interface ICustomMediaManager
	{
		IMediaCache Cache { get; }
		Error Update(IEnumerable<CustomMediaEntry> entries);
		MethodResult<byte[]> GetMediaData(long blobID);
		String GetMediaFile(long blobID);
	}
}
