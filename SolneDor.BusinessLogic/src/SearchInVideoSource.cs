/*
 * Gathers the time range and action IDs a video source references and tags the hits with the
 * VideoSource result type. These cover standard and motion recording time ranges, inactivity and
 * network failure actions, and the streaming start and stop actions. Any part that is null or has
 * a non-positive ID is left out.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInVideoSource : SearchIn<VideoSourceEntity>
    {
        public SearchInVideoSource() : base(EntityReferenceSearchResultType.VideoSource)
        {
        }

        protected override List<long> GetIdsToSearch(VideoSourceEntity videoSource)
        {
            var list = new List<long>();

            // With ?. the comparison is lifted: if StandardRecording is null, the left side is
            // null, and null > 0 is false. The block is therefore skipped without an explicit null
            // check, and so is a TimeRangeID of 0.
            if (videoSource.StandardRecording?.TimeRangeID > 0)
            {

                list.Add(videoSource.StandardRecording.TimeRangeID);
            }

            if (videoSource.InactivityAction?.ActionID > 0)
            {

                list.Add(videoSource.InactivityAction.ActionID);
            }

            if (videoSource.NetworkFailureAction?.ActionID > 0)
            {

                list.Add(videoSource.NetworkFailureAction.ActionID);
            }

            if (videoSource.RecordOnMotionProperty?.TimeRangeId > 0)
            {

                list.Add(videoSource.RecordOnMotionProperty.TimeRangeId);
            }

            // Streaming action IDs go last, after the two time ranges and the two failure actions.
            AddVideoStreamingActionIDs(videoSource, list);

            return list;
        }

        /// <summary>
        /// Appends to the list the caller passes in instead of returning a new one. The start
        /// action goes before the stop action, and both use the same lifted null-and-positive test.
        /// </summary>
        private static void AddVideoStreamingActionIDs(VideoSourceEntity videoSource, List<long> list)
        {
            // VideoStreaming actions are optional (may not exist)
            if (videoSource.VideoStreamingStartAction?.ActionID > 0)
            {
                list.Add(videoSource.VideoStreamingStartAction.ActionID);
            }

            if (videoSource.VideoStreamingStopAction?.ActionID > 0)
            {
                list.Add(videoSource.VideoStreamingStopAction.ActionID);
            }
        }
    }
}
