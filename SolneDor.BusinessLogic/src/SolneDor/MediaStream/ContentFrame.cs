using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SolneDor.Base;
using SolneDor.MediaStream;

namespace SolneDor.MediaStream
{
	/// <summary>
	/// A content frame assembled from UDP segments.
	/// </summary>
	public class ContentFrame
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Ratio unit is promille; also used as the ratio reported when a period has no valid
		/// frames.
		/// </summary>
		private const int RatioFactorConstant = 1000; // invalid promille of all frames

		/// <summary>
		/// flag, if frames are already counted in statistic
		/// </summary>
		private bool FramesIsCounted = false;
		/// <summary>
		/// total valid content frames from application start
		/// </summary>
		private static long TotalValidFrames = 0;
		/// <summary>
		/// total invalid content frames from application start
		/// </summary>
		private static long TotalInvalidFrames = 0;
		/// <summary>
		/// current valid content frames
		/// </summary>
		private static long ValidFramesProperty =0;
		/// <summary>
		/// current invalid content frames
		/// </summary>
		private static long InvalidFramesProperty = 0;
		/// <summary>
		/// factor for recalculating Invalid/ValidFramesRatio. After this number of frames, a statistic entry is calculated. 0... not recalculated
		/// </summary>
		static long RatioFactorProperty = RatioFactorConstant;
		/// <summary>
		/// the last invalid frames ratio for last RatioFactor frames
		/// </summary>
		private static int InvalidFramesRatioProperty = 0;

		/// <summary>
		/// Content frame data.
		/// </summary>
		private byte[] FrameData;

		/// <summary>
		/// Received segments with their byte offsets, kept until the frame is complete.
		/// </summary>
		private List<KeyValuePair<uint, byte[]>> Segments;

		/// <summary>
		/// Maps offsets of received UDP frame segments for debugging purposes.
		/// </summary>
		private ArrayList SegmentInfos;

		// protocol data
		private uint Number;
		private int SegmentCountProperty;
		private uint FrameSizeProperty;
		private uint SumProperty; // current data size
		private ushort TransactionIDProperty;
		private bool IsReadyProperty;
		private bool IsIllegalProperty;

		/// <summary>
		/// Current factor for recalculating InvalidFramesRatio after RatioFactor frames.
		/// </summary>
		public static long RatioFactor
		{
			get 
			{
				return RatioFactorProperty;
			}
			set
			{
				// Locks on the type because the counters are static and shared by all frames.
				lock(typeof(ContentFrame)) {
					// Once RatioFactor is 0 it can never be changed again, because this guard
					// skips the assignment.
					if (RatioFactorProperty != 0) 
					{
						RatioFactorProperty = value;
						// Folds the current period into the totals so the new factor starts a
						// fresh period.
						TotalValidFrames += ValidFramesProperty;
						ValidFramesProperty =0;
						TotalInvalidFrames += InvalidFramesProperty;
						InvalidFramesProperty=0;
					}
				}
			}
		}

		/// <summary>
		/// valid content frames
		/// </summary>
		public static long ValidFrames
		{ 
			get 
			{ 
				return TotalValidFrames+ValidFramesProperty;
			}
		}
		/// <summary>
		/// invalid content frames
		/// </summary>
		public static long InvalidFrames
		{ 
			get 
			{ 
				return TotalInvalidFrames+InvalidFramesProperty;
			}
		}
		/// <summary>
		/// Total content frames
		/// </summary>
		public static long Frames
		{ 
			get 
			{ 
				return ValidFrames+InvalidFrames;
			}
		}
		/// <summary>
		/// the last invalid frames ratio for last RatioFactor frames
		/// </summary>
        public static int InvalidFramesRatio
		{ 
			get 
			{ 
				return InvalidFramesRatioProperty;
			}
		}
		/// <summary>
		/// counts used frames und calculates Invalid/ValidFramesRatio after RatioFactor frames
		/// </summary>
		private static void UpdateStatistics()
		{
            // Runs only when the period count is an exact multiple of the factor, so with 1000 the
            // ratio is recomputed once every 1000 counted frames.
            if (RatioFactorProperty != 0 && (ValidFramesProperty + InvalidFramesProperty) % RatioFactorProperty == 0)
            {
                if (ValidFramesProperty != 0)
                {
                    // Ratio is invalid per valid, not per all frames: 30 invalid and 970 valid
                    // gives 30*1000/970 = 30.
                    InvalidFramesRatioProperty = (int)(InvalidFramesProperty * 1000 / ValidFramesProperty);
                }
                else
                {
                    // With no valid frames, the ratio is forced to the maximum promille instead of
                    // dividing by zero.
                    InvalidFramesRatioProperty = RatioFactorConstant;
                }

                Log.Info("updateStatistics", "UDP-Frames Statistic: valid frames: " + ValidFrames + " invalid frames: " + InvalidFrames);
                Log.Info("updateStatistics", "UDP-Frames Statistic: invalid frames ratio in promille last periode: " + InvalidFramesRatioProperty);

                // Resets the period counters; the running totals still include them through
                // ValidFrames and InvalidFrames.
                TotalValidFrames += ValidFramesProperty;
                ValidFramesProperty = 0;
                TotalInvalidFrames += InvalidFramesProperty;
                InvalidFramesProperty = 0;
            }
		}

		/// <summary>
		/// Returns frame number.
		/// </summary>
		public uint Nr { get { return Number; } }

		/// <summary>
		/// Returns number of segments this frame was assembled of.
		/// </summary>
		public int SegmentCount { get { return SegmentCountProperty; } }

		/// <summary>
		/// Returns content frame size.
		/// </summary>
		public uint FrameSize { get { return FrameSizeProperty; } }

		/// <summary>
		/// Returns currently received bytes.
		/// </summary>
		public uint Sum { get { return SumProperty; } }

		/// <summary>
		/// Returns content frame transaction ID.
		/// </summary>
		public ushort TransactionID { get { return TransactionIDProperty; } }

		/// <summary>
		/// Returns true if content frame is ready.
		/// </summary>
		public bool IsReady { get { return IsReadyProperty; } }

		/// <summary>
		/// Returns true if something's wrong with received segments.
		/// </summary>
		public bool IsIllegal { get { return IsIllegalProperty; } }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="nr">Frame number.</param>
		public ContentFrame(uint nr)
		{
			Number = nr;
		}
		/// <summary>
		/// The finalizer counts a frame that was never counted, so frames dropped before completion
		/// still show in the statistics.
		/// </summary>
		~ContentFrame()
		{
			Delete();
		}

		/// <summary>
		/// Counts the frame in the statistic if not yet done and releases its data.
		/// </summary>
		public void Delete()
		{
			// Counts each frame at most once here; later increments from stray segments still add
			// to the invalid count.
			if (!FramesIsCounted) 
			{
				if (IsIllegalProperty) 
				{
					IncInvalidFrames();
				} 
				else 
				{
					IncValidFrames();
				}
			}
			FrameData = null;
			Segments = null;
			if (SegmentInfos != null) 
			{
				SegmentInfos.Clear();
			}
			SegmentInfos = null;
		}

		/// <summary>
		/// Hi, I'm a content frame. Add this segment to my data.
		/// </summary>
		/// <param name="data"></param>
		public void AddContentFrameSegment(byte[] data)
		{
			// Segments arriving after completion count as invalid frames, even though this frame
			// stays valid.
			if (IsReadyProperty == true)
			{
				IncInvalidFrames();
				return;	// ignore stray packets
			}
			if (IsIllegalProperty == true) 
			{
				IncInvalidFrames();
				return;
			}
			// Header fields: frame size at offset 18 and byte offset at 22, each 4 bytes.
			uint RealFrameSize = (uint)ByteArraySerializer.ReadIntX(data, 4, 18);
			uint ByteOffset = (uint)ByteArraySerializer.ReadIntX(data, 4, 22);
			uint SegmentSize = (uint)(data.Length - Constants.UDPHHeaderLen);	// data.Length is segment length
			if (SegmentSize > RealFrameSize)
			{
				IsIllegalProperty = true;
				IncInvalidFrames();
				return;	// weird segment size
			}
			// Widened to ulong so a huge offset cannot wrap around and pass the check.
			if ((ulong)ByteOffset + SegmentSize > RealFrameSize)
			{
				IsIllegalProperty = true;
				IncInvalidFrames();
				return;	// read segment past frame data
			}
			SegmentInfo segmentInfo = new SegmentInfo(SegmentSize, ByteOffset);
			// The first accepted segment fixes frame size and transaction ID; every later segment
			// must report the same size.
			if (SegmentCount == 0)	// first segment?
			{
				FrameSizeProperty = RealFrameSize;
				Segments = new List<KeyValuePair<uint, byte[]>>();
				TransactionIDProperty = (ushort)ByteArraySerializer.ReadIntX(data, 2, 12);

				// SegmentInfos exists only if debug logging was on at the first segment; enabling
				// it later skips the debug checks for this frame.
				SegmentCountProperty++;
				// allocate and initialize segment info objects
				if (Log.IsDebugEnabled())
				{
					SegmentInfos = new ArrayList();
					SegmentInfos.Add(segmentInfo);
				}
			}
			else		// any further segment
			{
				if (FrameSizeProperty != RealFrameSize)	// is frame size fake?
				{
					IncInvalidFrames();
					IsIllegalProperty = true;
					return;	// yes -> ignore
				}
				else
				{
					foreach (KeyValuePair<uint, byte[]> segment in Segments)
					{
						if ((ulong)ByteOffset < segment.Key + (ulong)(segment.Value.Length - Constants.UDPHHeaderLen) && segment.Key < (ulong)ByteOffset + SegmentSize)
						{
							return; // don't store duplicates or overlapping segments
						}
					}
					SegmentCountProperty++;
				}
				if (Log.IsDebugEnabled() && SegmentInfos != null)
				{
					// Keeps SegmentInfos sorted by offset by scanning from the end and inserting
					// after the first smaller offset.
					for (int i = SegmentInfos.Count - 1; i >= 0; i--)
					{
						SegmentInfo info = SegmentInfos[i] as SegmentInfo;
						if (info != null && segmentInfo.Offset == info.Offset)
						{
							// This return skips adding to Sum; duplicates are also rejected
							// above when debug logging is off.
							return; // don't store duplicates
						}
						if (info != null && segmentInfo.Offset < info.Offset)
						{
							if (i == 0)
							{
								SegmentInfos.Insert(0, segmentInfo);
								break;
							}
							continue;
						}

						SegmentInfos.Insert(i + 1, segmentInfo);
						break;
					}
				}
			}
			SumProperty += SegmentSize;
			// store data
			Segments.Add(new KeyValuePair<uint, byte[]>(ByteOffset, data));
			
			// Completion is detected by byte count; overlapping or duplicate segments are not
			// stored, so the size is reached only without gaps in the data.
			if (SumProperty == FrameSizeProperty)	// if full frame
			{
				FrameData = new byte[FrameSizeProperty];
				foreach (KeyValuePair<uint, byte[]> segment in Segments)
				{
					// Offsets were checked against the frame size, so each copy stays inside
					// FrameData.
					Array.Copy(segment.Value, Constants.UDPHHeaderLen, FrameData, segment.Key, segment.Value.Length - Constants.UDPHHeaderLen);	// data starts after the UDP header of the segment
				}
				Segments = null;
				if ( Log.IsDebugEnabled() && SegmentInfos != null )
				{
					uint Index = 0;
					for (int i = 0; i < SegmentInfos.Count; ++i)
					{
						SegmentInfo info = SegmentInfos[i] as SegmentInfo;
						// Sorted offsets must be contiguous from 0: sizes 100 and 50 need offsets
						// 0 and 100.
						if (info != null && info.Offset != Index)
						{
							Log.Error("AddContentFrameSegment", "UDP ContentFrame-Check failed. Offsets an Sizes inconsistent");
							IncInvalidFrames();
							// Marked ready so stray segments are ignored, but GetContentFrame
							// still returns the data.
							IsReadyProperty = true;
							return;
						}
						if (info != null) Index += info.Size;
					}
				}
				IncValidFrames();
				IsReadyProperty = true;
			}
		}

		/// <summary>
		/// get contentframe data
		/// </summary>
		public byte[] GetContentFrame()
		{
			if (IsReadyProperty == false)	return null;
			return FrameData;
		}

		/// <summary>
		/// count content frame
		/// </summary>
		private void IncValidFrames()
		{
			// Locks on this instance while the counters it changes are static.
			lock(this)
			{
				ValidFramesProperty++;
				UpdateStatistics();
				FramesIsCounted = true;
			}
		}
		/// <summary>
		/// count invalid content frame
		/// </summary>
		private void IncInvalidFrames()
		{
			lock(this)
			{
				InvalidFramesProperty++;
				UpdateStatistics();
				FramesIsCounted = true;
			}
		}
	}

}
