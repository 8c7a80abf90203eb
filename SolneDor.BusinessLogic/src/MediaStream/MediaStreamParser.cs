/*
 * Turns one multi content frame buffer into a MediaFrameList. The buffer header holds a start
 * timestamp, a stop timestamp and a last-frame flag. After it, embedded content frames follow back
 * to back, each with its own header and payload. Each payload is copied into a MediaFrame and run
 * through MediaFrameParser.ParseMediaFrameHeader. The header timestamps are then checked against
 * the first and last parsed frames. When the last-frame flag is set, the final frame is marked, or
 * a terminating frame is added if none were parsed.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;

namespace SolneDor.BusinessLogic.MediaStream
{
    public static class MediaStreamParser
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaStreamParser));
        /// <summary>
        /// Second logger, looked up by name, that gets copies of the header and frame-count
        /// messages next to the class logger.
        /// </summary>
        private static readonly ILogger LogEnhancedArchive = LoggerFactory.GetLoggerForName("SolneDor.BusinessLogic.EnhancedArchivePlaybackLogs");
        /// <summary>
        /// Each ByteArraySerializer.ReadIntX call reads an integer of the given byte width at
        /// srcIndex and moves srcIndex past it, so the reads must stay in this order.
        /// </summary>
        internal static MediaFrameList ParseMultiContentFrame(ushort transactionID, byte[] data)
        {
            // With this start, the start timestamp is read from bytes 4 to 11, the stop timestamp
            // from 12 to 19 and the flag from byte 20, so the first content frame begins at index
            // 21.
            int srcIndex = 4; // size++ 3xun8, devider+ts++ 1xun8 = 4 
            long startTimestamp = ByteArraySerializer.ReadIntX(data, 8, ref srcIndex);
            long stopTimestamp = ByteArraySerializer.ReadIntX(data, 8, ref srcIndex);
            byte lastFrame = (byte)ByteArraySerializer.ReadIntX(data, 1, ref srcIndex);
            List<MediaFrame> mediaFrameList = new List<MediaFrame>();
            
            Log.Debug("ProcessMultiContentFrame", "MultiFrameContent StartTimeStamp: "+TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(startTimestamp)) +" TransactionID:"+transactionID.ToString());
            Log.Debug("ProcessMultiContentFrame", "MultiFrameContent StopTimeStamp: " + TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(stopTimestamp))+ " TransactionID:" + transactionID.ToString());
            Log.Debug("ProcessMultiContentFrame", "Size MulticontentFrame: " + data.Length.ToString()+ " TransactionID:" + transactionID.ToString());
            LogEnhancedArchive.Debug("ProcessMultiContentFrame", "MultiFrameContent StartTimeStamp: "+TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(startTimestamp)) +" TransactionID:"+transactionID.ToString());
            LogEnhancedArchive.Debug("ProcessMultiContentFrame", "MultiFrameContent StopTimeStamp: " + TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(stopTimestamp))+ " TransactionID:" + transactionID.ToString());
            LogEnhancedArchive.Debug("ProcessMultiContentFrame", "Size MulticontentFrame: " + data.Length.ToString()+ " TransactionID:" + transactionID.ToString());
            try
            {
                // Another content frame header is read only while more than 4 bytes remain after
                // srcIndex; for example, with 30 bytes and srcIndex 21 the loop runs, because 25 <
                // 30.
                while (srcIndex + 4 < data.Length)
                {
                    uint lengthType =(uint) ByteArraySerializer.ReadIntX(data, 3, ref srcIndex);
                    int baseMaskingBits = (int)ByteArraySerializer.ReadIntX(data, 1, ref srcIndex);
                    // The hierarchy level is the upper nibble of the masking byte; for example,
                    // 0x3A gives 3.
                    int hierarchyLevel = (baseMaskingBits & 0xF0) >> 4;
                    // A wrong marker or hierarchy is only logged; the rest of the frame is still
                    // read with the same layout.
                    if (lengthType != (uint)0x5EFE4C)
                    {
                        string error = String.Format("Received an none v6 content frame within a multi content frame with wrong header expected {0}, received {1}", 0x5EFE4C, lengthType);
                        Log.Error("ProcessMultiContentFrame", error);
                        
                    }
                    else if (hierarchyLevel != 3)
                    {
                        string error = "Received an none v6 content frame within a multi content frame with wrong header hierarchy, expected 3, received " + hierarchyLevel;
                        Log.Error("ProcessMultiContentFrame", error);
                        
                    }
                    long timestampV6 = (long)ByteArraySerializer.ReadIntX(data, 8, ref srcIndex);
                    uint frameType=(uint)ByteArraySerializer.ReadIntX(data, 4, ref srcIndex);
                    uint frameValueLength=(uint)ByteArraySerializer.ReadIntX(data, 4, ref srcIndex);
                    // 104857600 is 100 * 1024 * 1024 bytes; a larger frame is logged and not added
                    // to the list.
                    if (frameValueLength > 104857600)
                    {
                        Log.Warn("ProcessMultiContentFrame", "The size field in the is bigger than 100 MB. Sure this is ok ? Size of frame is: " + ((float)frameValueLength / 1024f / 1024f).ToString() + " Megabyte.");
                        Log.Warn("ProcessMultiContentFrame", "We will skip this frame");
                        continue;
                    }
                    
                    byte[] actualFrameValue;
                    try
                    {
                        actualFrameValue = new byte[frameValueLength];
                    }
                    catch (Exception e)
                    {
                        Log.Warn("ProcessMultiContentFrame", "Exception allocating bytes. Datasize is :" + frameValueLength + " Exception: " + e);
                        continue;
                    }
                    // If the stated length runs past the end of data, Array.Copy throws and the
                    // outer catch ends the loop.
                    Array.Copy(data, srcIndex, actualFrameValue, 0, frameValueLength);
                    MediaFrame dataFrameV6 = new MediaFrame(actualFrameValue, timestampV6, (SolneDor.Base.FrameType)frameType, Error.OK, transactionID);
                    dataFrameV6.Continue = true;
                    // ParseMediaFrameHeader takes the frame by ref, so the value it leaves in this
                    // variable is the one that is stored.
                    MediaFrame dataFrameV6Updated = dataFrameV6;
                        MediaFrameParser.ParseMediaFrameHeader(ref dataFrameV6Updated,"");
                        // Moves past the payload so the next pass starts at the following content
                        // frame header.
                        srcIndex += (int)frameValueLength;
                        mediaFrameList.Add(dataFrameV6Updated);
                }
                    
            }
            catch (Exception e)
            {
                // Any exception here, such as a read past the end of the buffer, stops parsing but
                // keeps the frames collected so far, and the method still returns normally.
                Log.Warn("ProcessMultiContentFrame", "Exception parsing MultiContentFrames. " + e);
            }

            Log.Debug("ProcessMultiContentFrame", "Number of MulticontentFrames: " + mediaFrameList.Count.ToString()+ " TransactionID:" + transactionID.ToString());
            LogEnhancedArchive.Debug("ProcessMultiContentFrame", "Number of MulticontentFrames: " + mediaFrameList.Count.ToString()+ " TransactionID:" + transactionID.ToString());
            if (mediaFrameList.Count > 0)
            {
                long firstTimestamp = mediaFrameList[0].TimeStamp;
                long lastTimestamp = mediaFrameList[mediaFrameList.Count - 1].TimeStamp;
                // A mismatch with the header timestamps is only logged; the frames keep their own
                // timestamps.
                if (startTimestamp!=firstTimestamp || stopTimestamp!= lastTimestamp)
                {
                    Log.Warn("ProcessMultiContentFrame", "The timestamps from multi content frame header and the start and stop content frame header are not equal!");
                    Log.Info("ProcessMultiContentFrame", "MultiContenHeader Start: " + startTimestamp.ToString()+ " First ContentFrame Timestamp: " + firstTimestamp.ToString());
                    Log.Info("ProcessMultiContentFrame", "MultiContenHeader Stop: " + stopTimestamp.ToString()+ " Last ContentFrame Timestamp: " + lastTimestamp.ToString());
                }
                // A nonzero flag marks the final parsed frame as LastFrame and gives it the
                // header's stop timestamp in place of its own.
                if (lastFrame != 0)
                {
                    // The element is read out, changed and written back, so the change lands in
                    // the list.
                    MediaFrame newLast = mediaFrameList[mediaFrameList.Count - 1];
                    newLast.LastFrame = true;
                    newLast.TimeStamp = stopTimestamp;
                    mediaFrameList[mediaFrameList.Count - 1] = newLast;
                    Log.Info("SendMultiContentFrame", "LastFrame detected TransactionID:" + transactionID.ToString()+ " Timestamp: " + SolneDor.Base.TimeConversion.LongToDateTimeStringWithMillisec(newLast.TimeStamp) + "FrameType: " + newLast.FrameType);
                }
            }
            else if(lastFrame != 0)
            {
                // With the last-frame flag set but no frames parsed, a frame with no payload
                // carries the stop timestamp, so the list still ends with a terminating frame.
                MediaFrame newLastFrame = new MediaFrame(null, stopTimestamp, SolneDor.Base.FrameType.MultiContentTerminateLast);
                newLastFrame.TransactionID = transactionID;
                mediaFrameList.Add(newLastFrame);
            }
            // The list carries the header's start and stop timestamps, not those of the parsed
            // frames.
            return new MediaFrameList(mediaFrameList, startTimestamp, stopTimestamp, transactionID);
        }
    }
}
