/*
 * Holds the recording status of one entity together with its normal and alarm tracks, built by
 * FromGObject from a list-typed GObject whose children are read by position. The recording state
 * field drives the three Is…Recording properties. Equality and hashing rest on EntityID alone, so
 * two instances with the same ID but different tracks or states compare equal.
 */
using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Content Info
    /// </summary>
    public class ContentInfo
    {
        private const string THE_CLASS = "Content";        
               
        /// <summary>EntityID</summary>
        public Int64 EntityID;
        /// <summary>EntityAlias</summary>
        public String EntityAlias;
        /// <summary>NormalTrack</summary>
        public Track NormalTrack;
        /// <summary>AlarmTrack</summary>
        public Track AlarmTrack;        
        /// <summary>RecordingStateProperty</summary>
        public RecordingState RecordingStateProperty;

        /// <summary>IsNormalRecording Property</summary>
        public bool IsNormalRecording
        {
            get { return RecordingStateProperty == RecordingState.Normal; }
        }

        /// <summary>IsAlarmRecording Property</summary>
        public bool IsAlarmRecording
        {
            get { return RecordingStateProperty == RecordingState.Alarm; }
        }

        /// <summary>
        /// Is None or Prealarm
        /// </summary>
        public bool IsNoneRecording
        {
            // Both None and PreAlarm count as not recording.
            get { return RecordingStateProperty == RecordingState.None ||
                         RecordingStateProperty == RecordingState.PreAlarm; }
        }

        /// <summary>Erzeugt ein Content-Objekt aus einem GObject.</summary>
        /// <param name="gobj">Das GObject.</param>
        /// <returns>Ein Content-Objekt oder null.</returns>
        public static ContentInfo FromGObject(GObject gobj)
        {
            if ( gobj == null )
            {
                return null;
            }
            if ( gobj.Type != GObject.TYPE.LIST )
            {
                return null;
            }

            // This cursor advances past each child it consumes. Child 0 holds the ID, child 1 the
            // alias, an optional INT4 state follows, and after it comes the track list.
            int _iup = 0;

            ContentInfo cont = new ContentInfo();

            cont.EntityID = gobj.GetChildAt(_iup++).AsInt8;
            cont.EntityAlias = gobj.GetChildAt(_iup++).AsString;

            // When the state is missing, the cursor stays at 2, so the track list is read from
            // child 2 instead of child 3.
            if (gobj.GetChildAt(_iup).Type == GObject.TYPE.INT4)
            {
                // Code 0 maps to Alarm, 1 to Normal and 0xff to PreAlarm. Any other integer falls
                // back to None.
                switch (gobj.GetChildAt(_iup).AsInt4)
                {
                    case 0:
                        cont.RecordingStateProperty = RecordingState.Alarm;
                        break;
                    case 1:
                        cont.RecordingStateProperty = RecordingState.Normal;
                        break;
                    case 0xff:
                        cont.RecordingStateProperty = RecordingState.PreAlarm;
                        break;

                    default:
                        cont.RecordingStateProperty = RecordingState.None;
                        break;
                }
                _iup++;
            }
            else
            {
                cont.RecordingStateProperty = RecordingState.None;
                Log.Warn("FromGObject", "[Content.Merge] Old Version without Recording State. Fix this, Tom!"); 
            }

            GObject contents = gobj.GetChildAt(_iup);
            // If this child is not a list, both tracks stay null.
            if (contents.Type == GObject.TYPE.LIST)
            {
                cont.NormalTrack = Track.FromGObject(contents.GetChildAt(1));
                // Within the track list, child 0 is the alarm track and child 1 the normal track,
                // the reverse of the field order above.
                cont.AlarmTrack = Track.FromGObject(contents.GetChildAt(0));
            }

            // The logged text comes from ToString below.
            Log.Debug("FromGObject", "[Content.Merge] " + cont);

            return cont;
        }

        /// <summary>einfacher Hash über EntityID</summary>
        /// <returns>Der Hash</returns>
        public override int GetHashCode()
        {
            // The cast keeps only the low 32 bits. For example, EntityID 4294967301 (2^32 + 5)
            // hashes to 5. Equal IDs still always give equal hashes, which keeps this consistent
            // with Equals.
            return (int)this.EntityID;
        }

        /// <summary>Überprüft, ob das übergebene Objekt inhaltlich gleich ist.</summary>
        /// <param name="obj">Das Objekt</param>
        /// <returns>true, wenn beide Objekte gleich sind</returns>
        public override bool Equals(object obj)
        {
            if ( obj == null )
            {
                return false;
            }

            ContentInfo r = obj as ContentInfo;

            if ( r == null )
            {
                return false;
            }
            // Only EntityID is compared; the alias, recording state and tracks are ignored.
            return ( this.EntityID == r.EntityID );            
        }

        /// <summary>Stringkonvertierung des Contents (für Debug Zwecke)</summary>
        /// <returns>Stringinfo zu content</returns>
        public override string ToString()
        {
            string rState = null;
            // An enum value outside these four cases leaves rState null, which string.Format
            // writes as an empty string.
            switch (RecordingStateProperty)
            {
                case RecordingState.None:
                    rState = " no recording in progress";
                    break;
                case RecordingState.Normal:
                    rState = " normal recording in progress";
                    break;
                case RecordingState.Alarm:
                    rState = " alarm recording in progress";
                    break;
                case RecordingState.PreAlarm:
                    rState = " prealarm caching in progress";
                    break;
            }

            return string.Format("ContentInfo for Entity {0}[{1}], {2}, Tracks : {3} {4}", this.EntityAlias,
                this.EntityID, rState, NormalTrack, AlarmTrack);
        }

        /// <summary>
        /// A single static logger is shared by all instances and used by FromGObject.
        /// </summary>
        protected static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ContentInfo));
    }
}
