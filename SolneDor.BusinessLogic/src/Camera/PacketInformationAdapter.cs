/*
 * Implements IPacketInformation over delegates, so the next requested packet size and the playback
 * speed are read and written live in the owner's state. Only the minimum and maximum packet sizes
 * are fixed at construction.
 */
using System;

namespace SolneDor.BusinessLogic.Camera
{
    public class PacketInformationAdapter : IPacketInformation
    {
        private readonly Func<float> _getNextRequestMaxPacketSize;
        private readonly Action<float> _setNextRequestMaxPacketSize;
        private readonly Func<float> _getPlaybackSpeed;

        public int MaxPacketSize { get; }

        public int MinPacketSize { get; }

        /// <summary>
        /// Each get and set goes through the delegates, so no copy of the value is kept here.
        /// </summary>
        public float NextRequestMaxPacketSize
        {
            get => _getNextRequestMaxPacketSize.Invoke();
            set => _setNextRequestMaxPacketSize.Invoke(value);
        }

        public float PlaybackSpeed => _getPlaybackSpeed.Invoke();

        public PacketInformationAdapter(
            int maxPacketSize,
            int minPacketSize,
            Func<float> getNextRequestMaxPacketSize,
            Action<float> setNextRequestMaxPacketSize,
            Func<float> getPlaybackSpeed)
        {
            _getNextRequestMaxPacketSize = getNextRequestMaxPacketSize;
            _setNextRequestMaxPacketSize = setNextRequestMaxPacketSize;
            _getPlaybackSpeed = getPlaybackSpeed;

            MaxPacketSize = maxPacketSize;
            MinPacketSize = minPacketSize;
        }
    }
}
