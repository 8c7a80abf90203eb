using System;

namespace SolneDor.Base
{
	/// <summary>
	/// Summary description for Track.
	/// Defines the track of information about a video channel.
	/// </summary>
	public class Track
	{
		/// <summary>
		/// Track number that ToString labels as the normal track.
		/// </summary>
		public const Int32 Normal = 1;
		/// <summary>
		/// Track number that ToString labels as the alarm track.
		/// </summary>
		public const Int32 Alarm = 0;
		
		/// <summary>
		/// Holds the track number.
		/// </summary>
		public Int64 Number;

		/// <summary>
		/// Holds the time stamp of the first frame.
		/// </summary>
		public Int64 FirstTimeStamp;
		
		/// <summary>
		/// Holds the time stamp of the last frame.
		/// </summary>
		public Int64 LastTimeStamp;
		
		/// <summary>
		/// Holds the number of frames inside the track.
		/// </summary>
		public Int64 Entries;
		
		/// <summary>
		/// Holds the size of this track on the disk drive.
		/// </summary>
		public Int64 Size;


		/// <summary>
		/// Create a track by passing a GObject.
		/// </summary>
		/// <param name="gobj">GObject holding the track.</param>
		public static Track FromGObject(GObject gobj)
		{
			if(gobj==null) {
				return null;
			}

			// Only a list-shaped GObject holds a track; any other shape yields null instead of an
			// exception.
			if(gobj.Type != GObject.TYPE.LIST) {
				return null;
			}

			Int32 i = 0;

			Track t = new Track();

			// Children are read by position: number, first time, last time, entries, size. The
			// order must match the sender's list.
			t.Number         = gobj.GetChildAt(i++).AsInt4;
			t.FirstTimeStamp = gobj.GetChildAt(i++).AsInt8;
			t.LastTimeStamp  = gobj.GetChildAt(i++).AsInt8;
			t.Entries        = gobj.GetChildAt(i++).AsInt8;
			t.Size           = gobj.GetChildAt(i).AsInt8;

			return t;
		}

		#region Properties

		
		/// <summary>
		/// Gets or sets the first DateTime using the <see cref="FirstTimeStamp"/>.
		/// </summary>
		public DateTime FirstDateTime
		{
			get { return TimeConversion.LongToDateTime(FirstTimeStamp); }
			set { FirstTimeStamp = TimeConversion.DateTimeToLong(value); }
		}

		/// <summary>
		/// Gets or sets the last DateTime using the <see cref="LastTimeStamp"/>.
		/// </summary>
		public DateTime LastDateTime
		{
			get { return TimeConversion.LongToDateTime(LastTimeStamp); }
			set { LastTimeStamp = TimeConversion.DateTimeToLong(value); }
		}

		#endregion

		public void Merge(Track t) {
			if(t==null) {
				return;
			}

			// The merged span covers both tracks: the earliest first stamp and the latest last
			// stamp.
			FirstTimeStamp  = System.Math.Min(FirstTimeStamp,t.FirstTimeStamp);
			LastTimeStamp   = System.Math.Max(LastTimeStamp, t.LastTimeStamp);
			// Counts and sizes are summed, so merging the same track twice counts it twice.
			Entries        += t.Entries;
			Size           += t.Size;
		}

		public override string ToString()
		{
			string str = "Track " + Number;
			// Uses the values of the Alarm and Normal constants to pick the label.
			if (this.Number == 0)
				str = "AlarmTrack";
			else if (this.Number == 1)
				str = "NormalTrack";
			return string.Format("{0} [ {1}, {2} ]", str, this.FirstDateTime, this.LastDateTime);
		}
	}
}
