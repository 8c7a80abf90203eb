namespace SolneDor.DVRPluginAPI
{
    /// <summary>
    /// Callback delegate for incoming live frames
    /// </summary>
    /// <param name="channelNumber">Number of the channel</param>
    /// <param name="codec">Codec of the video frame</param>
    /// <param name="framerType">Contents meaning of the transmitted frame</param>
    /// <param name="width">Width of the frame</param>
    /// <param name="height">Height of the frame</param>
    /// <param name="frameData">The compressed video frame data</param>
    /// <param name="timestamp">UTC Timestamp (in milliseconds) of the frame</param>
    /// <returns>Communicates the activity to the plugin
    /// DVRError.OK Video Streaming will go on
    /// DVRError.ChannelDeactivated Video Streaming will stop immediately. The server will not receive any more frames and may deallocate resources connected to the plugin</returns>
    public delegate DVRError OnReceiveLiveFrameDelegate(int channelNumber, DVRCodec codec, DVRFrameType framerType, int width, int height, byte[] frameData, long timestamp);

    /// <summary>
    /// Callback delegate for incoming archive frames
    /// </summary>
    /// <param name="channelNumber">Number of the channel</param>
    /// <param name="sessionID">ReplaySessionID, that was supplied in StartArchiveStreaming</param>
    /// <param name="codec">Codec of the video frame</param>
    /// <param name="framerType">Contents meaning of the transmitted frame</param>
    /// <param name="width">Width of the frame</param>
    /// <param name="height">Height of the frame</param>
    /// <param name="frameData">The compressed video frame data</param>
    /// <param name="timestamp">UTC Timestamp (in milliseconds) of the frame</param>
    /// <returns>Communicates the activity to the plugin.
    /// DVRError.OK Video Streaming will go on
    /// DVRError.ChannelDeactivated Video Streaming for this ReplaySessionID will stop immediately. The server will not receive any more frames and may deallocate resources connected to ReplaySessionID</returns>
    public delegate DVRError OnReceiveArchiveFrameDelegate(int channelNumber, string sessionID, DVRCodec codec, DVRFrameType framerType, int width, int height, byte[] frameData, long timestamp);
}
