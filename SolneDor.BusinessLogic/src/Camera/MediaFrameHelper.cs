/*
 * Merges a batch of frames into one container frame that carries them as prerolls. Event frames
 * are removed from the caller's own list, and the rest are sorted by timestamp into a new list. An
 * empty result gives MediaFrame.Invalid and a single frame is returned as it is. Otherwise
 * P-frames whose codec or resolution differ from the earliest frame are dropped. The container
 * takes its codec, size and transaction from the earliest frame and its timestamp from the latest
 * kept frame. Each kept frame's header is then parsed before the frame is added.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Camera
{
    internal class MediaFrameHelper
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaFrameHelper));

        internal static MediaFrame CreateGopWithPreroll(List<MediaFrame> list)
        {
            // RemoveAll changes the list the caller passed in, but the sort that follows builds a
            // new list, so the caller's list keeps its original order.
            list.RemoveAll(frame => frame.FrameType == FrameType.EventBase);
            list = list.OrderBy(o => o.TimeStamp).ToList();

            if (list.Count == 0)
                return MediaFrame.Invalid;

            if (list.Count == 1)
                return list.First();

            MediaFrame firstFrame = list.First();

            var cleaned = new List<MediaFrame>();
            foreach (MediaFrame mediaFrame in list)
            {
                if (mediaFrame.FrameType == FrameType.PFrame)
                {
                    // Only P-frames are compared with the earliest frame; frames of any other type
                    // are kept even when their codec or resolution differ.
                    if (!MediaFrame.ResolutionAndCodecEqual(firstFrame, mediaFrame))
                    {
                        Log.Error("CreateGopWithPreroll",
                            $"Dropping P-Frame because of different Codec ({firstFrame.MediaCodec} vs {mediaFrame.MediaCodec} )or Resolution ({firstFrame.Resolution} vs {mediaFrame.Resolution} Timestamp: {mediaFrame.TimeStamp}/{TimeConversion.LongToDateTimeStringWithMillisec(mediaFrame.TimeStamp)}");
                        continue;
                    }
                }
                cleaned.Add(mediaFrame);
            }

            MediaFrame gopFrame = new MediaFrame(Error.OK);
            gopFrame.MediaCodec = firstFrame.MediaCodec;
            gopFrame.Width = firstFrame.Width;
            gopFrame.Height = firstFrame.Height;
            gopFrame.FrameType = FrameType.MediaGopAndFramesAndPreRolls;
            gopFrame.TimeStamp = cleaned.Last().TimeStamp;
            gopFrame.TransactionID = firstFrame.TransactionID;

            cleaned.ForEach(newMediaFrame =>
            {
                MediaFrameParser.ParseMediaFrameHeader(ref newMediaFrame);
                // The flag is false only for frames whose timestamp equals the container's, which
                // is the latest one. For example, timestamps 100, 140 and 180 give true, true and
                // false.
                gopFrame.AddPrerollFrame(newMediaFrame, newMediaFrame.TimeStamp != gopFrame.TimeStamp
                    ? true
                    : false);
            });

            return gopFrame;
        }
    }
}
