/*
 * Wraps the camera's on-board recording: disk discovery, starting and stopping recordings, and
 * listing clips. Discover requests the disk list, parses each disk, sets HasDisk when any disk
 * reports OK and then calls the supplied callback. GetClips issues its request from a new thread
 * and hands the parsed clips, or null on failure, to the caller's callback; clips that
 * Clip.OnBoundary flags for the query's time range are re-queried one by one, blocking until each
 * reply, with results cached by recording ID. StartRecording and StopRecording keep the current
 * recording ID so a second start is ignored. Parent must be set before any request.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Diagnostics;
using System.Xml;

namespace VAPIXDriver
{
    public class Recordings
    {
        public const string Prefix = "/axis-cgi/record/list.cgi?";
        public VapixCamera Parent;
        List<DiskInfo> _disks = new List<DiskInfo>();
        /// <summary>
        /// Set from the start reply's recordingid attribute and cleared by onRecordingStopped.
        /// </summary>
        string _recordingID;    // if null not recording
        /// <summary>
        /// Clips whose times came from a per-clip lookup, keyed by recording ID; every access locks
        /// the dictionary itself because clip queries can run on several threads.
        /// </summary>
        Dictionary<string, Clip> _knownClips = new Dictionary<string, Clip>();
        internal string _lastError = "";
        internal bool _hasError;
        internal Exception _errorExpt;

        // return a clip with its start and stop time
        class ClipInfoRequest
        {
            /// <summary>
            /// Shared between ExamineClip and the two lookup callbacks: a callback fills _success,
            /// with _clip updated in place, then sets _event to release the waiting thread.
            /// </summary>
            public bool _success;
            public Clip _clip;
            public AutoResetEvent _event = new AutoResetEvent(false);
        }

        public class GetClipsContext
        {
            /// <summary>
            /// Carries the caller's callback and context through a list request to onReceivedString
            /// or onFailedToGetString.
            /// </summary>
            public Action<Clip[], object> _onComplete;
            public object _parentContext;
            // the start and stop time constraints on the results of the query
            public DateTimeOffset _startTime = DateTimeOffset.MinValue;
            /// <summary>
            /// IsRecording leaves both at MinValue, since its query sends no time range.
            /// </summary>
            public DateTimeOffset _stopTime = DateTimeOffset.MinValue;
        }

        private void onGotClipInfo(string response, object context)
        {
            // The context cast relies on ExamineClip passing a ClipInfoRequest with the request.
            ClipInfoRequest cir = (ClipInfoRequest)context;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(response);
                XmlNamespaceManager mgr = new XmlNamespaceManager(doc.NameTable);
                mgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                XmlNode recording = doc.SelectSingleNode("//root/recordings/recording", mgr);
                // Writes straight into the clip being examined, so on success its times are
                // replaced in place. A reply with no recording element makes ParseClipNode throw,
                // which the catch turns into a failed request.
                ParseClipNode(recording, cir._clip);
                cir._success = true;
            }
            catch (Exception)
            {
                cir._success = false;
            }
            // Set on every path so the thread waiting in ExamineClip is released whether parsing
            // worked or not.
            cir._event.Set();
        }

        private void onFailedToGetClipInfo(Exception e, object context)
        {
            ClipInfoRequest cir = (ClipInfoRequest)context;
            cir._success = false;
            cir._event.Set();
        }

        private void ParseClipNode(XmlNode clipNode, Clip clip)
        {
            // core properties
            string recordingstatus = clipNode.Attributes["recordingstatus"].Value;
            // A missing required attribute throws here.
            string r_starttime = clipNode.Attributes["starttime"].Value;
            string r_stoptime = clipNode.Attributes["stoptime"].Value;
            DateTimeOffset starttime = DateTimeOffset.Parse(r_starttime);
            DateTimeOffset stoptime = DateTimeOffset.UtcNow;
            // An empty stoptime means the recording has not ended, so the stop time is taken as
            // the current UTC time.
            if (r_stoptime.Length != 0)
            {
                stoptime = DateTimeOffset.Parse(r_stoptime);
            }

            // InProgress is true only when recordingstatus is exactly recording.
            clip.InProgress = recordingstatus.CompareTo("recording") == 0;
            clip.ClipType = Clip.ClipTypeEnum.NORMAL; // normal recording

            clip.StartTimeUTC = starttime;
            clip.StopTimeUTC = stoptime;
            clip.ID = clipNode.Attributes["recordingid"].Value;
            clip.EventIdentifier = clipNode.Attributes["eventid"].Value;
            // Axis always gives times as UTC

            // optional properties
            XmlNode vidnode = clipNode.SelectSingleNode("./video");

            if (vidnode != null)
            {
                var fr = vidnode.Attributes["framerate"].Value;
                // The first number before ':' goes to FrameRateDenominator and the second to
                // FrameRateNumerator; "30:1" gives 30 and 1.
                var frac = fr.Split(':');
                clip.FrameRateDenominator = Int32.Parse(frac[0]);
                clip.FrameRateNumerator = Int32.Parse(frac[1]);
            }
        }

        private Clip[] ParseClipResponse(string response, GetClipsContext getClipContext)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(response);
            XmlNamespaceManager mgr = new XmlNamespaceManager(doc.NameTable);
            mgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            var recordings = doc.SelectNodes("//root/recordings/recording", mgr);
            var ret = new List<VAPIXDriver.Clip>();
            // One Clip per recording element, in reply order. Each flagged clip goes through
            // ExamineClip, which can block this thread on a network round trip for every clip not
            // yet cached.
            foreach (XmlElement recording in recordings)
            {
                var clip = new Clip();
                ParseClipNode(recording, clip);
                if (clip.OnBoundary(getClipContext))
                {
                    clip.MustExamineTime = true;
                    ExamineClip(clip);
                }
                else
                {
                    clip.MustExamineTime = false;
                }
                clip.MustExamineTime = false;
                ret.Add(clip);
            }
            return ret.ToArray();
        }

        // Sometimes the basic clip.cgi does not report the correct start or stop time, so re-query the clip and return
        // the correct start and stop time.
        private void ExamineClip(Clip clip)
        {
            lock (_knownClips)
            {
                // A cache hit copies the stored times onto this new Clip instance and skips the
                // network call.
                if (_knownClips.ContainsKey(clip.ID))
                {
                    // already got this, they don't change, so just use the correct times.
                    clip.StartTimeUTC = _knownClips[clip.ID].StartTimeUTC;
                    clip.StopTimeUTC = _knownClips[clip.ID].StopTimeUTC;
                    return;
                }
            }

            // Get the complete record from see error on boundary?
            // https://192.168.1.100/axis-cgi/record/list.cgi?recordingid=20140114T080719
            Action<string, object> os = new Action<string, object>(this.onGotClipInfo);
            Action<Exception, object> of = new Action<Exception, object>(this.onFailedToGetClipInfo);
            var cir = new Recordings.ClipInfoRequest();
            // The clip travels inside the request context, so onGotClipInfo rewrites its times in
            // place; on failure it keeps the times from the list reply.
            cir._clip = clip;
            var cmd = "recordingid=" + clip.ID;
            Parent.GETRequest(Recordings.Prefix + cmd, os, of, cir);
            // WaitOne with no timeout blocks until a callback runs. The clip is cached only when
            // the request succeeded.
            if (cir._event.WaitOne() && cir._success)
            {
                // An entry stored by an overlapping lookup for the same clip is replaced.
                lock (_knownClips)
                {
                    _knownClips[clip.ID] = clip;
                }
            }
        }

        // Now ask for the clips
        internal class GetClipsParams
        {
            /// <summary>
            /// Bundles the GetClips arguments into one object because Thread.Start passes a single
            /// parameter to doGetClips.
            /// </summary>
            public DateTimeOffset _start;
            public DateTimeOffset _stop;
            public Action<Clip[], object> _onComplete;
            public bool _asc;
            public int _max_no_results;
            public object _context;
        }

        private void onReceivedString(string response, object context)
        {
            GetClipsContext getClipContext = context as GetClipsContext;
            // Serves both GetClips and IsRecording. If parsing throws, the exception leaves this
            // callback and onComplete is not called.
            getClipContext._onComplete(ParseClipResponse(response, getClipContext), getClipContext._parentContext);
        }

        private void onFailedToGetString(Exception e, object context)
        {
            Trace.WriteLine(e.Message);
            GetClipsContext getClipContext = context as GetClipsContext;
            // Failures reach the caller as a null array, not an empty one, so callers must check
            // for null.
            getClipContext._onComplete(null, getClipContext._parentContext);
        }

        public void GetClips(DateTimeOffset start, DateTimeOffset stop, Action<Clip[], object> onComplete)     // also start/stop time
        {
            // Defaults to ascending order, up to 1000 results and a null context.
            GetClips(start, stop, onComplete, null);
        }

        public void GetClips(DateTimeOffset start, DateTimeOffset stop, Action<Clip[], object> onComplete, object context)
        {
            GetClips(start, stop, onComplete, true, 1000, context);
        }

        public void doGetClips(object q)
        {
            // Runs on the thread started by GetClips; q must be a GetClipsParams.
            var P = q as GetClipsParams;

            Action<string, object> os = new Action<string, object>(this.onReceivedString);
            Action<Exception, object> of = new Action<Exception, object>(this.onFailedToGetString);

            // The time is converted to UTC, formatted in sortable form and "Z" is appended.
            string rstart = P._start.UtcDateTime.ToString("s") + "Z";
            // Example: a stop of 10:00:00 at offset +02:00 is sent as ...T08:00:00Z.
            string rstop = P._stop.UtcDateTime.ToString("s") + "Z";
            string ord = "ascending";
            if (!P._asc) ord = "descending";
            // Results start at index 0, so one call returns at most _max_no_results clips with no
            // paging.
            string cmd = "maxnumberofresults=" + P._max_no_results.ToString();
            cmd += "&startatresultnumber=0&starttime=" + rstart;
            cmd += "&stoptime=" + rstop;
            cmd += "&sortorder=" + ord + "&useactualtime=yes";

            // The request bounds are copied into the context so ParseClipResponse can test each
            // clip against them.
            GetClipsContext co = new GetClipsContext();
            co._onComplete = P._onComplete;
            co._parentContext = P._context;
            co._startTime = P._start;
            co._stopTime = P._stop;

            Parent.GETRequest(Recordings.Prefix + cmd, os, of, co);
        }

        // default ordering is ascending (latest clip last), @ max no results
        // https://192.168.2.116/axis-cgi/record/list.cgi?
        // timezone=UTC
        // &recordingid=20131018T032000
        // &startatresultnumber=0
        // &maxnumberofresults=10
        // &eventid=
        // &starttime=0
        // &stoptime=1382066400
        // &minlength=120
        // &datesortorder=ascending
        // &triggersortorder=ascending
        // &typesortorder=ascending
        // &recordingstatus=
        // &triggertype=
        // &triggerdataname=
        // &triggerdatavalue=
        public void GetClips(DateTimeOffset start, DateTimeOffset stop, Action<Clip[], object> onComplete, bool asc, int max_no_results, object context)   // also start/stop time
        {
            // Returns at once; the request is issued from a new thread and onComplete runs later
            // from the reply callback, on whatever thread that is.
            GetClipsParams P = new GetClipsParams();
            P._start = start;
            P._stop = stop;
            P._onComplete = onComplete;
            P._asc = asc;
            P._max_no_results = max_no_results;
            P._context = context;
            var thread = new Thread(doGetClips);
            thread.Start(P);
        }

        private void onRecordingStarted(string response, object context)
        {
            //<?xml version="1.0"?>
            //<root xmlns="http://www.axis.com/vapix/http_cgi/record/record.cgi">
            //  <record disk="SD_DISK" timezone="UTC" failovertodisk="no"
            //          sourcetoken="10.1.1.10:554/axis-media/media.amp?camera=1"
            //          headertosd="no" locktocurrentrotationslot="no"
            //          recordingid="20140116T040300"
            //          triggeredby="serveradmin" eventid=""/>
            //</root>
            Trace.WriteLine("started recording");
            Trace.WriteLine(response);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(response);
            XmlNamespaceManager mgr = new XmlNamespaceManager(doc.NameTable);
            mgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            var recordNode = doc.SelectSingleNode("//root/record", mgr);
            // Storing the ID makes further StartRecording calls return early until a stop clears
            // it.
            _recordingID = recordNode.Attributes["recordingid"].Value;
        }

        private void onRecordingStartFailed(Exception ex, object context)
        {
            Trace.WriteLine("failed to stop recording " + ex.Message);
        }

        private void onRecordingStopped(string response, object context)
        {
            Trace.WriteLine("stopped recording");
            Trace.WriteLine(response);
            // Cleared by the no-argument stop, or when the stopped clip is the current recording.
            Clip stopped = context as Clip;
            if (stopped == null || stopped.ID == _recordingID)
                _recordingID = null;
        }

        private void onRecordingStopFailed(Exception ex, object context)
        {
            Trace.WriteLine("failed to stop recording " + ex.Message);
        }

        public void StartRecording()
        {
            // The ID is set only once the start reply is parsed, not when the request is sent.
            if (_recordingID != null)
            {
                return;
            }
            Action<string, object> os = new Action<string, object>(this.onRecordingStarted);
            Action<Exception, object> of = new Action<Exception, object>(this.onRecordingStartFailed);
            // https://192.168.1.100/axis-cgi/record/record.cgi?diskid=SD_DISK
            string cmd = "/axis-cgi/record/record.cgi?diskid=SD_DISK";
            Parent.GETRequest(cmd, os, of, this);
        }

        public void StopRecording()
        {
            // Stop the current recording
            Action<string, object> os = new Action<string, object>(this.onRecordingStopped);
            Action<Exception, object> of = new Action<Exception, object>(this.onRecordingStopFailed);
            // https://192.168.1.100/axis-cgi/record/stop.cgi?recordingid=20140114T080719
            string cmd = "/axis-cgi/record/stop.cgi?recordingid=" + _recordingID;
            // The context is this Recordings object, not a Clip, so onRecordingStopped sees a null
            // clip and clears the stored ID.
            Parent.GETRequest(cmd, os, of, this);
        }

        public void StopRecording(Clip clip)
        {
            // Stop a specified recording
            Action<string, object> os = new Action<string, object>(this.onRecordingStopped);
            Action<Exception, object> of = new Action<Exception, object>(this.onRecordingStopFailed);
            // https://192.168.1.100/axis-cgi/record/stop.cgi?recordingid=20140114T080719
            string cmd = "/axis-cgi/record/stop.cgi?recordingid=" + clip.ID;
            // Passing the clip lets onRecordingStopped clear the stored ID only when it matches
            // this clip.
            Parent.GETRequest(cmd, os, of, clip);
        }

        // Called by VapixCamera to determine is the camera is recording
        public void IsRecording(Action<Clip[], object> onComplete, object context)
        {
            Action<string, object> os = new Action<string, object>(this.onReceivedString);
            Action<Exception, object> of = new Action<Exception, object>(this.onFailedToGetString);
            // Asks for the ten most recent clips after a fixed cut-off, newest first, parsed
            // through the same path as GetClips.
            string cmd = "maxnumberofresults=10&startatresultnumber=0&aftertime=2014-01-01T09:00:00Z&sortorder=descending&useactualtime=yes";
            GetClipsContext co = new GetClipsContext();
            co._onComplete = onComplete;
            co._parentContext = context;
            Parent.GETRequest(Recordings.Prefix + cmd, os, of, co);
        }

        /// <summary>
        /// Discovery state, separate from the fields used by the clip and recording requests.
        /// </summary>
        Action<bool> _discoverDone;
        WebClient _discoverClient;
        public bool HasDisk { get; private set; }

        public void Discover( Action<bool> discoverDone )
        {
            try
            {
                // A throw while starting the request reports false; failures of the request itself
                // arrive through onFailedToGetStorage.
                _discoverDone = discoverDone;
                DiscoverStorage();
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Unable to get caps : " + ex.Message );
                _discoverDone( false );
            }
        }

        public void CancelDiscover()
        {
            try
            {
                if( _discoverClient != null )
                {
                    _discoverClient.CancelAsync();
                }
            }
            catch( Exception )
            {
            }
        }

        void Error( Exception ex )
        {
            _hasError = true;
            // Uses only the outer exception's message, unlike the failure handlers in the other
            // discovery classes.
            _lastError = ex.Message;
            _errorExpt = ex;
            _discoverDone( false );
        }

        void onGotStorageOK( string reply, object context )
        {
            Trace.WriteLine( reply );
            try
            {
            //Get all storage:
            //http://ipaddress/axis-cgi/disks/list.cgi?diskid=all
            //To check status of a specified storage device:
            //http://ipaddress/axis-cgi/disks/list.cgi?diskid=SD_DISK
            //To check the status of all storage devices:
            //http://ipaddress/axis-cgi/disks/list.cgi?mediastatus=NO_VIDEO_MEDIA

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml( reply );
            XmlNamespaceManager mgr = new XmlNamespaceManager( doc.NameTable );
            mgr.AddNamespace( "xsi", "http://www.w3.org/2001/XMLSchema-instance" );
            var disk_nodes = doc.SelectNodes( "//root/disks/disk", mgr );
            // Disks are appended, so a second Discover keeps the earlier entries and HasDisk
            // considers them too.
            foreach( XmlElement disk_node in disk_nodes )
            {
                DiskInfo info = new DiskInfo();
                info.Parse( disk_node );
                    _disks.Add(info);
            }
                // Any exception while parsing goes to Error, so the callback gets false and the
                // success report is skipped.
                CheckDiskStatus();
                _discoverDone(true);
            }
            catch(Exception ex)
            {
                Error(ex);
            }
        }

        void CheckDiskStatus()
        {
            // HasDisk becomes true when any disk has status exactly OK; with no disks it stays
            // false.
            bool found_disk = false;
            foreach( var disk in _disks )
            {
                if( disk._status == "OK" ) { found_disk = true; break; }
            }
            HasDisk = found_disk;
        }

        void onFailedToGetStorage( Exception ex, object context )
        {
            Error( ex );
        }

        void DiscoverStorage()
        {
            // Get all storage:
            string cmd = "/axis-cgi/disks/list.cgi?diskid=all";
            // The client is kept so CancelDiscover can cancel this request.
            _discoverClient = Parent.GETRequest( cmd, new Action<string, object>( this.onGotStorageOK ),
                   new Action<Exception, object>( this.onFailedToGetStorage ), this );
        }
    }
}
