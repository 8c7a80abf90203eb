/*
 * Builds the list of frame types to request: five base types, the two partial-frame types and AAC
 * when their flags are set, then three types that are always appended.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.Media
{
	internal class MediaTypeRepository
	{
		internal List<FrameType> GetMediaTypes(bool includePartialFrames, bool includeAudio)
		{
			List<FrameType> mediaTypes = new List<FrameType>() {FrameType.IFRAME, FrameType.MPEG, FrameType.FIFRAME, FrameType.BASE_JPEG, FrameType.METADATAJSON};

			if (includePartialFrames)
			{
				mediaTypes.Add(FrameType.FPIFRAME);
				mediaTypes.Add(FrameType.FPFRAME);
			}

			if (includeAudio)
			{
				mediaTypes.Add(FrameType.AAC);
			}

			// With both flags false the list holds eight entries; with both true it holds eleven.
			mediaTypes.Add(FrameType.BIOMETRICDATA);
			mediaTypes.Add(FrameType.MJPEGV2);
			mediaTypes.Add(FrameType.H265_IFRAME);
			return mediaTypes;
		}
	}
}
