/*
 * Converts tracking data to and from byte frames. CreateTFrame XML-serializes a
 * TrackingDataContainer and puts a 12-byte header in front of it: a 4-byte Int32 frame type, then
 * the 8-byte timestamp. CreateContainerFromTFrame drops those 12 bytes and deserializes the rest.
 * TrackingDataTarget holds one target's classification, identity, video-space geometry and
 * history. It can be copied with a new color, trimmed to a maximum list size, or rotated by 180
 * degrees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Serialization;

namespace SolneDor.Base
{
	public class TrackingData
	{
		private static ILogger Log = LoggerFactory.GetLogger(typeof(TrackingData));

        /// <summary>
        /// Never throws. Any failure, including a null frame or XML that doesn't parse, is logged,
        /// and the empty container created below is returned.
        /// </summary>
        public static TrackingDataContainer CreateContainerFromTFrame(byte[] tframe)
        {
            TrackingDataContainer container = new TrackingDataContainer();
            try
            {
                // Removing the header must come first, because the deserializer expects the XML to
                // start at byte 0.
                byte[] serializedData = RemoveTFrameHeader(tframe);
                XmlSerializer xmlSerializer = new XmlSerializer(container.GetType());
                MemoryStream memoryStream = new MemoryStream(serializedData);
                container = (TrackingDataContainer)xmlSerializer.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                Log.Error("CreateContainerFromTFrame", " Error Deserializing TrackingData: " + e.Message + e.StackTrace);
            }

            return container;
        }

        public static byte[] RemoveTFrameHeader(byte[] tframe)
        {
            // Only frames longer than the 12-byte header are stripped. For example, a 20-byte
            // frame gives the 8 bytes that start at offset 12. A frame of 12 bytes or fewer is
            // returned as it is.
            if (tframe.Length > 12)
            {
                byte[] strippedFrame = new byte[tframe.Length - 12];
                Array.Copy(tframe, 12, strippedFrame, 0, strippedFrame.Length);
                return strippedFrame;
            }

            return tframe;
        }

        /// <summary>
        /// The frame is 12 bytes longer than the XML. For example, 100 serialized bytes give a
        /// 112-byte frame: the type is in bytes 0–3, the timestamp in bytes 4–11, and the XML from
        /// byte 12 on.
        /// </summary>
        public static byte[] CreateTFrame(TrackingDataContainer container, Int64 timestamp)
        {
            byte[] serializedData = SerializeTrackingDataContainer(container);

            // insert frame type
            // insert timestamp
            // insert serializedData
            byte[] tframe = new byte[serializedData.Length + sizeof(Int32) + sizeof(Int64)];
            // BitConverter writes in the machine's byte order, so the header layout depends on the
            // platform's endianness.
            BitConverter.GetBytes(49).CopyTo(tframe, 0);
            BitConverter.GetBytes(timestamp).CopyTo(tframe, 4);
            serializedData.CopyTo(tframe, 12);

            return tframe;
        }

        private static byte[] SerializeTrackingDataContainer(TrackingDataContainer container)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(container.GetType());
            MemoryStream memoryStream = new MemoryStream();
            xmlSerializer.Serialize(memoryStream, container);

            return memoryStream.ToArray();
        }
	}

    public class TrackingDataTarget
    {
        public TrackingDataTargetClassificationSubtypeHuman SubTypeHuman = TrackingDataTargetClassificationSubtypeHuman.Unknown;
        public TrackingDataTargetClassificationSubtypeVehicle SubTypeVehicle = TrackingDataTargetClassificationSubtypeVehicle.Unknown;
        public TrackingDataTargetClassification ClassificationType = TrackingDataTargetClassification.Unknown;
        public long IdInLastFrame = 0;
        public long Id = 0;
        public int Color = 0;
        /// <summary>
        /// Bounding Box in Video Space
        /// </summary>
        public Rect BoundingBox = new Rect(-1, -1, 0, 0);
        /// <summary>
        /// Center of gravity in Video Space
        /// </summary>
        public Point Centroid = new Point(-1, -1);
        /// <summary>
        /// Footprint in Video Space
        /// </summary>
        public Point FootPrint = new Point(-1, -1);
        /// <summary>
        /// Age in seconds, could be fractional
        /// </summary>
        public float Age = -1;
        /// <summary>
        /// Parent  track for each target 
        /// </summary>
        public List<long> ParentTargetIds = new List<long>();
        /// <summary>
        /// History path for each Target list of points indicates history
        /// </summary>
        public List<Point> HistoryPath = new List<Point>();
        /// <summary>
        /// Where footprint or full history is to be displayed
        /// </summary>
        public TrackingDataPathBase HistoryType = TrackingDataPathBase.FullPath;

        public TrackingDataTarget()
        {
        }

        /// <summary>
        /// Struct fields such as BoundingBox, Centroid and FootPrint are copied by value.
        /// ParentTargetIds and HistoryPath are the same list objects as in the source target.
        /// SubTypeHuman, SubTypeVehicle and Age are not copied and keep their defaults.
        /// </summary>
        public TrackingDataTarget(TrackingDataTarget target, int color)
        {
            BoundingBox = target.BoundingBox;
            Centroid = target.Centroid;
            ClassificationType = target.ClassificationType;
            IdInLastFrame = target.IdInLastFrame;
            FootPrint = target.FootPrint;
            ParentTargetIds = target.ParentTargetIds;
            Id = target.Id;
            HistoryPath = target.HistoryPath;
            HistoryType = target.HistoryType;
            Color = color;
        }

        /// <summary>
        /// Keeps the first maxNumber entries of each list and drops the rest, then returns (parent
        /// count, history count). For example, 7 history points with maxNumber 5 leave 5 points. A
        /// negative maxNumber makes RemoveRange throw; the exception is caught and the current
        /// counts are returned unchanged.
        /// </summary>
        public Tuple<int, int> LimitMaxSize(int maxNumber)
        {
            try
            {
                if (ParentTargetIds.Count > maxNumber)
                {
                    ParentTargetIds.RemoveRange(maxNumber, ParentTargetIds.Count - maxNumber);
                }
                if (HistoryPath.Count > maxNumber)
                {
                    HistoryPath.RemoveRange(maxNumber, HistoryPath.Count - maxNumber);
                }

                return new Tuple<int, int>(ParentTargetIds.Count, HistoryPath.Count);
            }
            catch
            {
                return new Tuple<int, int>(ParentTargetIds.Count, HistoryPath.Count);
            }
        }

        public void Rotate180()
        {
            BoundingBox = BoundingBox.Rotate180();
            Centroid = Centroid.Rotate180();
            FootPrint = FootPrint.Rotate180();
            // Select and ToList make a new list, so after a rotation this target no longer shares
            // its HistoryPath with a target it was copied from.
            HistoryPath = HistoryPath.Select(p => p.Rotate180()).ToList();
        }
    }
}
