using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SolneDor.Base
{
    /// <summary>
    /// Temporal Range of time stamps or frames values.
    /// All dates / times / frames are Tick UTC
    /// </summary>
    public class Range : IComparable<Range>
    {
        #region public
        /// <summary>
        /// Start of range. Valid value.
        /// </summary>
        public long Start { get; set; }

        /// <summary>
        /// Stop of range. Valid value. If ending is not defined, set to -1.
        /// </summary>
        public long Stop { get; set; }

        /// <summary>
        /// Installation id of recording range
        /// </summary>
        public Guid InstallationID { get; set; }

        /// <summary>
        /// Optional id of recording range
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Recording or event
        /// </summary>
        public bool IsRecording { get; set; }

        /// <summary>
        /// Special drawing brush
        /// </summary>
        public Brush Brush { get; set; }

        /// <summary>
        /// Indicates the range of the export
        /// </summary>
        public bool DrawExportMarker { get; set; }

        /// <summary>
        /// Tag to reference an associated object
        /// </summary>
        /// <remarks>
        /// Note that using the ID is prefered over the Tag, but the Tag offers more Flexibility
        /// This feature is currently used for motion (which does not want to be 'hard-coded' in media
        /// </remarks>
        public object Tag { get; set; }

        /// <summary>
        /// Cumulates all given ranges by using a default tolerance (1000 ms) and adding the ranges.
        /// </summary>
        /// <param name="collection1">First table of ranges to cumulate</param>
        /// <param name="collection2">Second table of ranges to cumulate</param>
        /// <param name="tolerance">Gap in milliseconds where ranges still count as connected. Default is 1000ms</param>
        /// <param name="collection3">Optional third table of ranges to cumulate</param>
        /// <returns>Cumulated list of ranges</returns>
        public static List<Range> Cumulate(ICollection<Range> collection1, ICollection<Range> collection2, int tolerance = DefaultCumulationTolerance, ICollection<Range> collection3 = null)
        {
            List<Range> allRanges = new List<Range>();
            allRanges.AddRange(collection1);
            allRanges.AddRange(collection2);
            if (collection3 != null) allRanges.AddRange(collection3);
            return Cumulate(allRanges, tolerance);
        }

        /// <summary>
        /// Cumulates all given ranges by using a default tolerance (1000 ms).
        /// </summary>
        /// <param name="collection">List of ranges to cumulate></param>
        /// <param name="tolerance">Gap in milliseconds where ranges still count as connected. Default is 1000ms</param>
        /// <returns>Cumulated list of ranges</returns>
        public static List<Range> Cumulate(ICollection<Range> collection, int tolerance = DefaultCumulationTolerance)
        {
            // copy to list, unless it already is one
            var cRanges = collection as List<Range>;
            if (cRanges == null)
            {
                cRanges = new List<Range>();
                cRanges.AddRange(collection);
            }

            // return empty
            if (cRanges.Count == 0)
                return cRanges;

            // sort so only the not connected need comparing
            cRanges.Sort(delegate (Range a, Range b) { return a.Start >= b.Start ? (a.Start <= b.Start ? 0 : 1) : -1; });

            // prepare variables
            Range r = null;
            List<Range> cRangesTemp = new List<Range>();
            foreach (Range c in cRanges)
            {
                if (r == null)
                    r = new Range(c.InstallationID, c.ID, c.IsRecording, c.Start, c.Stop).Combine(c);
                else
					// +1 because Intersects does Contains(Start, tolerance)
                    if (r.Intersects(c, tolerance + 1))
                        r = r.Combine(c);
                    else
                    {
                        cRangesTemp.Add(r);
                        r = new Range(c.InstallationID, c.ID, c.IsRecording, c.Start, c.Stop).Combine(c);
                    }
            }
            // The list was non-empty, so r is never null here.
            cRangesTemp.Add(r);

            return cRangesTemp;
        }
        #endregion

        #region internal
        public Range(long start, long stop)
            : this(Guid.Empty, -1, true, start, stop)
        {
        }

        public Range(long id, long start, long stop)
            : this(Guid.Empty, id, true, start, stop)
        {
        }

        // no constructor for isRecording and special brush, since these are not to be set by actions within mediaclient
        /// <summary>
        /// End to End range with ID field
        /// </summary>
        /// <param name="id">ID of the range</param>
        /// <param name="start">Start tick / frame</param>
        /// <param name="stop">End tick / frame</param>
        public Range(Guid installationID, long id, bool isRecording, long start, long stop)
        {
            InstallationID = installationID;
            ID = id;
            IsRecording = isRecording;
            Start = start;
            Stop = stop;
            Brush = null;
            DrawExportMarker = true;
        }
        #endregion

        #region IComparable Members

        public int CompareTo(Range range)
            {
            if (range == null)
                return 1;
            int result = this.Start.CompareTo(range.Start);
            if (result == 0)
                result = this.Stop.CompareTo(range.Stop);
            return result;
        }

        #endregion

        /// <summary>
        /// Checks whether this range is visible, using the given start and stop inclusion (start-stop can completly cover this-start-stop)
        /// </summary>
        /// <param name="start">Start of range to check against</param>
        /// <param name="stop">Stop of range to check against</param>
        /// <returns>True, if visible.</returns>
        public bool Visible(long start, long stop) 
        {
            // A Stop of -1 is treated as open-ended here. Contains and CompareTime do not give -1
            // that meaning.
            return ((Stop >= start || Stop == -1)&& (Start <= stop));
        }

        /// <summary>
        /// Checks whether a time occurs between start and stop of this range
        /// </summary>
        /// <param name="time">Time to check</param>
        /// <returns>True, if ranges contains the time</returns>
        public bool Contains(long time) 
        {
            return Contains(time, 0);
        }

        /// <summary>
        /// Checks whether a time occurs between start and stop of this range
        /// </summary>
        /// <param name="time">Time to check</param>
        /// <param name="tolerance">Extra range start to end in ms offset</param>
        /// <returns>True, if ranges contains the time</returns>
        public bool Contains(long time, long tolerance) 
        {
            // The tolerance widens both ends. For Start=100, Stop=200 and tolerance 10, any time
            // from 90 to 210 matches.
            return time >= Start - tolerance && time <= Stop + tolerance;
        }

        /// <summary>
        /// Check whether the given range is completly inside the this range.
        /// </summary>
        /// <param name="range">Range to check</param>
        /// <returns>True, if range is completed contained by this range.</returns>
        public bool Contains(Range range)
        {
            return Start <= range.Start && Stop >= range.Stop;
        }

        /// <summary>
        /// Checks whether the given range partly covers this range
        /// </summary>
        /// <param name="r">Range to check</param>
        /// <returns>True, if partly covered by r</returns>
        public bool Intersects(Range r)
        {
            return Intersects(r, 0);
        }

        /// <summary>
        /// Checks whether the given range partly covers this range with a given tolerance.
        /// </summary>
        /// <param name="r">Range to check</param>
        /// <param name="tolerance">Extra range start to end in ms offset</param>
        /// <returns>True, if partly covered by r or r falls into tolerance distance before or after this range</returns>
        public bool Intersects(Range r, long tolerance)
        {
            if (r == null)
                return false;

            bool intersects = false;
            // All four endpoint checks are needed, so that one range lying entirely inside the
            // other is also caught.
            if (Contains(r.Start, tolerance))
                intersects = true;
            else if (Contains(r.Stop, tolerance))
                intersects = true;
            else if (r.Contains(Start, tolerance))
                intersects = true;
            else if (r.Contains(Stop, tolerance))
                intersects = true;

            return intersects;
        }

        /// <summary>
        /// Combines two ranges creating a new range from lowest start to highest stop.
        /// InstallationID, ID and IsRecordings are taken from this range.
        /// </summary>
        /// <param name="r">Range to combine with</param>
        /// <returns>New range, if r is not null; otherwise the 'this' range'</returns>
        public Range Combine(Range r)
        {
            if (r == null)
                return this;

            // The combined range keeps this range's identity and merges the alarm infos from both
            // ranges. Tag is not kept.
            long start = Math.Min(Start, r.Start);
            long stop = Math.Max(Stop, r.Stop);
            Range combinedRange = new Range(InstallationID, ID, IsRecording, start, stop);
            combinedRange.AlarmRecordingInfos.UnionWith(this.AlarmRecordingInfos);
            combinedRange.AlarmRecordingInfos.UnionWith(r.AlarmRecordingInfos);

            return combinedRange;
        }

        /// <summary>
        /// Compares a timestamp with this range.
        /// </summary>
        /// <param name="time">Time to check against this range.</param>
        /// <returns>-1, if timestamp is before range start; 1, if after range stop; otherwise 0</returns>
        public int CompareTime(long time)
        {
            if (time < Start)
                return -1;
            if (time > Stop)
                return 1;
            return 0;
        }

        public override string ToString()
        {
            return string.Format("Range [{0} / {1}] [{2} / {3}] {4} recording, {5} special brush",
                                 Start, Stop, TimeConversion.LongToDateTime(Start), TimeConversion.LongToDateTime(Stop),
                                 IsRecording ? "" : "no", Brush == null ? "no" : "");
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false; //null is never equal

            Range other = obj as Range;
            if (other == null)
                return false; //null is never equal, wrong object type is also not equal

            //if brushes are SolidColorBrushes then the color values will be checked if they're equal.
            //if not then brushes will be checked for reference equality, because we cannot prove that different brushes are showing the
            //same thing.
            SolidColorBrush dBrush = this.Brush as SolidColorBrush;
            SolidColorBrush oBrush = other.Brush as SolidColorBrush;
            // Two brushes are equal if they are the same reference, or if both are
            // SolidColorBrushes of the same color. Two null brushes therefore count as equal.
            bool areBrushesEqual = ReferenceEquals(this.Brush, other.Brush) || ((dBrush != null) && (oBrush != null) && (dBrush.Color.Equals(oBrush.Color)));

            bool noBrushValuesAreEqual = ((other.Start == Start) && (other.Stop == Stop) &&
                                 (other.InstallationID == InstallationID) && (other.ID == ID) &&
                                 (other.IsRecording == IsRecording));

            return noBrushValuesAreEqual && areBrushesEqual && (other.DrawExportMarker == DrawExportMarker);
        }

        /// <summary>
        /// Brush hashing uses ToString, so solid brushes of the same color, which Equals treats as
        /// equal, hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // ignores IsRecording for backwards compatiblity.

            int hashCode = 17;
            hashCode = hashCode * 23 + this.Start.GetHashCode();
            hashCode = hashCode * 23 + this.Stop.GetHashCode();
            hashCode = hashCode * 23 + this.InstallationID.GetHashCode();
            hashCode = hashCode * 23 + this.ID.GetHashCode();
            if (this.Brush != null) hashCode = hashCode * 23 + this.Brush.ToString().GetHashCode();
            hashCode = hashCode * 23 + this.DrawExportMarker.GetHashCode();

            return hashCode;
        }



        /// <summary>
        /// This covers everything from 0 to the largest representable time and marks it as not a
        /// recording.
        /// </summary>
        public readonly static Range NoRecordingRange = new Range(Guid.Empty, -1, false, 0L,
                                                                  TimeConversion.DateTimeToLong(DateTime.MaxValue));
        public const int DefaultCumulationTolerance = 1 * 1000;

        /// <summary>
        /// List of alarm recording infos that wish to be visualized on this range.
        /// </summary>
        public ConcurrentHashSet<AlarmRecordingInfo> AlarmRecordingInfos = new ConcurrentHashSet<AlarmRecordingInfo>();
    }
}
