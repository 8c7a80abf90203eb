namespace SolneDor.Media
{
    /// <summary>
    /// Tells the image handler whether it spaces the frames by their time stamps: live streams arrive with network
    /// jitter and are smoothed; archive playback is paced by the server.
    /// </summary>
    internal class FrameTimeAdjustmentCheck
    {
        public bool ShouldBeApplied(VideoGraphSetupData videoGraphSetupData)
        {
            return videoGraphSetupData != null && !videoGraphSetupData.IsArchiveVideo;
        }
    }
}
