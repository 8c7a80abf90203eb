/*
 * Adapts the maximum size requested for the next packet from the frames of the packet just
 * received. CalculateNextPacketSize first handles a packet of one frame, then, when playback speed
 * is nonzero, scales the size by how much real playback time the packet covered. Every change is
 * clamped to the minimum and maximum and logged as an increase or decrease. All state is read and
 * written through IPacketInformation, and exceptions are logged rather than rethrown.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.Camera
{
    public class PacketSizeHandler
    {
        private readonly IPacketInformation _packetInformation;
        private readonly int _hashCode;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(PacketSizeHandler));
        private static readonly ILogger LogEnhancedArchive = LoggerFactory.GetLoggerForName("SolneDor.BusinessLogic.EnhancedArchivePlaybackLogs");

        public PacketSizeHandler(IPacketInformation packetInformation, int hashCode)
        {
            _packetInformation = packetInformation;
            _hashCode = hashCode;
        }

        /// <summary>
        /// The maximum is applied before the minimum, so if the minimum exceeds the maximum, the
        /// minimum wins.
        /// </summary>
        private void ClipToBoundsMaxPacketSize()
        {
            if (_packetInformation.NextRequestMaxPacketSize > _packetInformation.MaxPacketSize)
                _packetInformation.NextRequestMaxPacketSize = _packetInformation.MaxPacketSize;

            if (_packetInformation.NextRequestMaxPacketSize < _packetInformation.MinPacketSize)
                _packetInformation.NextRequestMaxPacketSize = _packetInformation.MinPacketSize;
        }

        private void LogMaxPacketSizeChange(float nextPacketSize, float lastPacketSize, long packetDuration)
        {
            if (nextPacketSize > lastPacketSize)
                Log.Debug("CalculateNextPacketSize", "HashCode:" + _hashCode +
                                                     "Increase packetSize. Old: " + lastPacketSize + " New: " +
                                                     nextPacketSize + " Packet duration in sec : " +
                                                     packetDuration / 1000);

            if (nextPacketSize < lastPacketSize)
                Log.Debug("CalculateNextPacketSize", "HashCode:" + _hashCode +
                                                     "Decrease packetSize. Old: " + lastPacketSize + " New: " +
                                                     nextPacketSize + " Packet duration in sec : " +
                                                     packetDuration / 1000);
        }

        public void CalculateNextPacketSize(List<MediaFrame> receivedPaket)
        {
            try
            {
                var lastPacketSize = _packetInformation.NextRequestMaxPacketSize;
                LogEnhancedArchive.Debug("CalculateNextPacketSize", "HashCode:" + _hashCode + "CalculateNextPacketSize");

                // An empty list also enters here, and its index throws. The catch below logs that,
                // and the size stays unchanged.
                if (receivedPaket.Count <= 1)
                {
                    // A single frame larger than half the request multiplies it by 8. For example,
                    // a request of 100000 with a 60000-byte frame becomes 800000 before clamping.
                    if (receivedPaket[0].DataLength > _packetInformation.NextRequestMaxPacketSize / 2.0f)
                    {
                        _packetInformation.NextRequestMaxPacketSize = _packetInformation.NextRequestMaxPacketSize * 8;
                        ClipToBoundsMaxPacketSize();
                        LogMaxPacketSizeChange(_packetInformation.NextRequestMaxPacketSize, lastPacketSize, 0);
                        LogEnhancedArchive.Debug("CalculateNextPacketSize", "HashCode:" + _hashCode + "Small packet received");
                        return;
                    }
                }

                // A single frame no larger than half the request leaves the size unchanged.
                if (receivedPaket.Count <= 1)
                    return;

                // The timespan calculation divides by the playback speed, so a speed of 0 skips
                // it.
                if (_packetInformation.PlaybackSpeed != 0)
                {
                    CalculateNextPacketSizeBasedOnTimespan(receivedPaket, lastPacketSize);
                }
            }
            catch (Exception ex)
            {
                Log.Info("CalculateNextPacketSize", "HashCode:" + _hashCode + "Exception: " + ex);
            }
        }

        private void CalculateNextPacketSizeBasedOnTimespan(List<MediaFrame> receivedPaket, float oldPacketSize)
        {
            long receivedBytes = 0;
            long receivedRealTime;
            // The span from first to last frame divided by the speed gives the playback time, in
            // the same units as the timestamps. The absolute value covers negative speeds and
            // descending timestamps.
            long receivedArchiveTime = receivedPaket[receivedPaket.Count - 1].TimeStamp - receivedPaket[0].TimeStamp;
            receivedRealTime = (long)(receivedArchiveTime / _packetInformation.PlaybackSpeed);
            receivedRealTime = Math.Abs(receivedRealTime);

            foreach (var packet in receivedPaket)
            {
                receivedBytes += packet.DataLength;
            }

            // A packet totalling less than half the requested size leaves the size unchanged.
            if (receivedBytes < _packetInformation.NextRequestMaxPacketSize / 2.0f)
            {
                LogEnhancedArchive.Debug("CalculateNextPacketSize", "HashCode:" + _hashCode + "Packet smaller than requested. Ignore for calculation");
                return;
            }

            LogEnhancedArchive.Debug("CalculateNextPacketSize", "HashCode:" + _hashCode + "Size in ms for calculation: " + receivedRealTime);

            // Below 500 the size is multiplied by 6, below 2000 by 3 and below 5000 by 2. From
            // 5000 to 20000 it is unchanged, and above 20000 it drops by 1024. For example, a span
            // of 4000 at speed 2 gives 2000, which doubles the size.
            if (receivedRealTime < 500)
            {
                // < 500ms
                _packetInformation.NextRequestMaxPacketSize = _packetInformation.NextRequestMaxPacketSize * 6;
            }
            else if (receivedRealTime < 2000)
            {
                // < 2s
                _packetInformation.NextRequestMaxPacketSize = _packetInformation.NextRequestMaxPacketSize * 3;
            }
            else if (receivedRealTime < 5000)
            {
                // < 5s
                _packetInformation.NextRequestMaxPacketSize = _packetInformation.NextRequestMaxPacketSize * 2;
            }
            else if (receivedRealTime > 20000)
            {
                // > 20s
                _packetInformation.NextRequestMaxPacketSize = _packetInformation.NextRequestMaxPacketSize - 1024;
            }

            ClipToBoundsMaxPacketSize();

            LogMaxPacketSizeChange(_packetInformation.NextRequestMaxPacketSize, oldPacketSize, 0);
        }

    }
}
