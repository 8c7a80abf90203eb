using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace SUNAPIDriver
{
    /// <summary>
    /// Game plan :
    /// - all data is accessed via the SUNAPIStorage
    /// - SUNAPIStorage caches data locally and prefetches data on a background thread in group (one workint thread per camera device)
    /// - data lock is async
    /// 
    /// </summary>
    public class SUNAPIStorage
    {
        private BackgroundWorker _workerThread = null;
        private bool _queryInFlight = false;

        internal SUNAPIDevice _Parent = null;

        private object _lock = new object();

        /// <summary>
        /// One cache per channel index, keyed 0 to CameraCount-1 at construction; a cameraID
        /// outside that range never gets a cache.
        /// </summary>
        private Dictionary<int, ClipCache> _clipCaches = new Dictionary<int, ClipCache>();

        internal class ClipCache
        {
            /// <summary>
            /// Keyed by hour ID. An entry holds either the parsed clips for that hour or a single
            /// no-video clip, so an empty hour is cached too and is not refetched.
            /// </summary>
            internal Dictionary<long, SUNAPIClip[]> _cachedClips = new Dictionary<long, SUNAPIClip[]>();

        }

        /// <summary>
        /// Throttles the refresh of the current hour so GetClipsAt hits the device at most once
        /// every ten seconds.
        /// </summary>
        private DateTime _lastNowCheck = DateTime.Now;

        public SUNAPIStorage(SUNAPIDevice parentCamera)
        {
            _workerThread = new BackgroundWorker();
            _workerThread.DoWork += new DoWorkEventHandler(_workerThread_DoWork);
            _workerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_workerThread_RunWorkerCompleted);
            
            _Parent = parentCamera;
            
            for (int d = 0; d < _Parent.CameraCount; d++)
            {
                _clipCaches.Add(d, new ClipCache());
            }
        }

        /// <summary>
        /// Overload for channel 0.
        /// </summary>
        public SUNAPIClip[] GetClipsAt(long hourID)
        {
            return GetClipsAt(hourID, cameraID: 0);
        }

        /// <summary>
        /// Returns the cached clips for the hour, or null when they are not cached yet; a null
        /// result has already queued a background fetch, so callers poll again later.
        /// </summary>
        public SUNAPIClip[] GetClipsAt(long hourID, int cameraID)
        {
            lock (this)
            {
                if (!_clipCaches.ContainsKey(cameraID))
                    return null;

                // this is the fast path
                if (_clipCaches[cameraID]._cachedClips.ContainsKey(hourID))
                {
                    SUNAPIClip[] ret = null;

                        // The current hour is returned as cached even when a refresh is started
                        // below; the refreshed clips show up on a later call.
                        ret = _clipCaches[cameraID]._cachedClips[hourID];
                        
                        // if this is the current hour - then we need to refresh every few seconds 
                        // or so, but only hit the deviec once every few seconds
                        long nowHour = SUNAPIClip.GetHourID(DateTimeOffset.UtcNow);
                        if (hourID == nowHour)
                        {
                            if ((DateTime.Now - _lastNowCheck).TotalSeconds > 10)
                            {
                                // we should refresh
                                this.ReadClips(hourID);
                                // Stamped when the refresh is requested, not when it succeeds, so
                                // a busy worker or a failed fetch still waits another ten seconds.
                                _lastNowCheck = DateTime.Now;
                            }
                        }
                        return ret;
                    }

                // this is the slow path - we need to ask the device fo them
                ReadClips(hourID);
                // Null means the data is not cached yet, not that the hour is empty; an empty hour
                // comes back as a no-video clip.
                return null;
            }
        }

        public bool IsContinous(DateTimeOffset start, DateTimeOffset stop)
        {
            return IsContinous(start, stop, cameraID: 0);
        }

        /// <summary>
        /// Returns true when any hour from start to stop (inclusive) is not cached yet, and queues
        /// fetches for those hours. An unknown cameraID also returns true.
        /// </summary>
        public bool IsContinous(DateTimeOffset start, DateTimeOffset stop, int cameraID)
        {
            long hourStart = SUNAPIClip.GetHourID(start);
            long hourStop = SUNAPIClip.GetHourID(stop);

            bool breakFound = false;
            
            lock (this)
            {
                // we don;t have a cache for that one yet :-)
                if (!_clipCaches.ContainsKey(cameraID))
                {
                    this.ReadClips(hourStart);
                    return true;
                }

                // Both ends are inclusive, so a range from 10:30 to 12:05 checks hours 10, 11 and 12.
                for (long item = hourStart; item <= hourStop; item++)
                {
                    if (!_clipCaches[cameraID]._cachedClips.ContainsKey(item))
                    {
                        breakFound = true;
                        // Only the first call here can start while the worker is idle; the others are
                        // dropped by ReadClips and retried on the next call.
                        this.ReadClips(item);
                    }
                }

                return breakFound;
            }
        }

        
        private class ReadClipsQuery
        {
            public long _hourID;
        }

        /// <summary>
        /// Fire and forget: while a fetch runs, any other request is dropped rather than queued, so
        /// callers must keep polling until the hour shows up in the cache.
        /// </summary>
        private void ReadClips(long hourID)
        {

            // can only do one query at a time
            if (_workerThread.IsBusy)
                return;

            _workerThread.RunWorkerAsync(argument: new ReadClipsQuery() { _hourID = hourID });
        }

        private void _workerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the worker thread. Every exception is traced and swallowed, so a failed hour
        /// stays uncached and is requested again on the next lookup.
        /// </summary>
        private void _workerThread_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var q = e.Argument as ReadClipsQuery;
                long hourID = q._hourID;

                DateTimeOffset timeStart = SUNAPIClip.HourIDToDateTime(hourID);
                DateTimeOffset timeStop = SUNAPIClip.HourIDToDateTime(hourID + 1);

                if (_Parent.UseOverlappedTimeline)
                {
                    // start by getting the overlapped list
                    var overlappedIDsUrl = SUNAPIUrls.OverlappedTimelineIDUrl(_Parent, hourID);
                    var overlappedString = _Parent.DownloadURI(overlappedIDsUrl);
                    Trace.WriteLine("timeline IDs " + overlappedString);

                    // The reply looks like "Count=N"; anything else leaves the cache unchanged for
                    // this hour.
                    var overlapIDParts = overlappedString.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

                    // this will be like Count=1

                    if (overlapIDParts.Length != 2)
                        return;

                    // now parse the ID list
                    var IDs = overlapIDParts[1].Split(new string[] { ","}, StringSplitOptions.RemoveEmptyEntries);

                    this.ClearHour(hourID);
                    
                    foreach (var id in IDs)
                    {
                        // A non-numeric ID throws and ends the whole fetch; IDs parsed before that
                        // have already filled the cache.
                        int idNumber = int.Parse(id.Trim());

                        // construct the url for the metadata
                        var url = SUNAPIUrls.OverlappedTimelineUrl(_Parent, hourID, idNumber);

                        var reply = _Parent.DownloadURI(url);

                        Trace.WriteLine("reading timeline ID for hour " + hourID + " (" + url.ToString() + " (local time : " + timeStart.ToLocalTime() + " to " + timeStop.ToLocalTime() + ")");
                        Trace.WriteLine("== response start == ");
                        Trace.WriteLine(reply);
                        Trace.WriteLine("== response end == ");

                        // and parse the output
                        this.ParseTimelineReply(hourID, reply);
                    }
                }
                else
                {
                    // timestamps in iso8601 format are allso possible  - "yyyy-MM-dd HH:mm:ss"
                    var url = SUNAPIUrls.Timeline(_Parent._ServerIP, SUNAPIClip.HourIDToDateTime(hourID), SUNAPIClip.HourIDToDateTime(hourID + 1));
                    var reply = _Parent.DownloadURI(url);

                    this.ClearHour(hourID);
                    this.ParseTimelineReply(hourID, reply);
                }
            }
            catch (Exception err)
            {
                Trace.WriteLine("exception getting the timeline : " + err.Message);
            }
        }

        

        /*

        refresh time : 1484277600
        TotalCount=5
        Note.1=Start=2017-01-13T08:00:00Z
        Type.1=Video
        End.1=2017-01-13T08:00:15Z
        Note.2=Start=2017-01-13T08:00:15Z
        Type.2=Video
        End.2=2017-01-13T08:03:15Z
        Note.3=Start=2017-01-13T08:03:15Z
        Type.3=Video
        End.3=2017-01-13T08:03:25Z
        Note.4=Start=2017-01-13T08:03:25Z
        Type.4=Video
        End.4=2017-01-13T08:08:25Z
        Note.5=Start=2017-01-13T08:08:25Z
        Type.5=Video
        End.5=2017-01-13T09:00:00Z
        Note.6=Start=2017-01-13T09:00:00Z

        or …

        TotalCount=3
        Note.1=Ch=0,StartTime=2017-01-30T09:11:20Z,EndTime=2017-01-30T09:11:32Z,Type=Video,SubType=Motion Detection
        Note.2=Ch=0,StartTime=2017-01-30T09:11:32Z,EndTime=2017-01-30T09:18:32Z,Type=Video
        Note.3=Ch=0,StartTime=2017-01-30T09:18:32Z,EndTime=2017-01-30T10:00:00Z,Type=Video

        */

        /// <summary>
        /// Clears the hour for every channel once per fetch, before parsing, so a reply that does
        /// not start with TotalCount= leaves the hour uncached and it is fetched again.
        /// </summary>
        private void ClearHour(long hourID)
        {
            // clear the cache for that hour
            lock(this)
            {
                foreach (var cache in _clipCaches.Values)
                {
                    cache._cachedClips.Remove(hourID);
                }
            }
        }

        private void ParseTimelineReply(long hourID, string reply)
        {
            // HACK = the reply is CR and maybe CR+LF based - handle both
            // they 'll just ignore the empty fields due to the options

            if (!reply.StartsWith("TotalCount="))
            {
                return;
            }

            // five second video clip but no output - the testing software shows blue
            if (reply.CompareTo("TotalCount=0\r\n") == 0)
            {
                SUNAPIClip noVideoClip = new SUNAPIClip();
                noVideoClip.SetNoVideo(hourID);

                lock(this)
                {
                    for (int cam = 0; cam < this._Parent.CameraCount; cam++)
                    {
                        if (!_clipCaches[cam]._cachedClips.ContainsKey(hourID))
                            _clipCaches[cam]._cachedClips[hourID] = new SUNAPIClip[] { noVideoClip };
                    }
                }

                return;
            }
            // Splitting on both CR and LF with empty entries removed turns CR+LF, lone CR and lone
            // LF all into one line break.
            string[] lines = reply.Split(new string[] { "\n", "\r", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // line[0] is the clip count
            int sum = int.Parse(lines[0].Substring("TotalCount=".Length));
            SUNAPIClip ongoing = null;

            // 3 lines per clip
            int lastChannel = -1;

            Dictionary<int, List<SUNAPIClip>> accu = new Dictionary<int, List<SUNAPIClip>>();

            for (int clip = 0; clip < sum; clip++)
            {
                // Each clip takes three lines after the header: clip 0 is lines 1 to 3, clip 1 is
                // lines 4 to 6.
                int lineNumber = 1 + clip * 3;


                var line1 = lines[lineNumber];
                var line2 = lines[lineNumber + 1];
                var line3 = lines[lineNumber + 2];

                var parts = line1.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                var noteKind = parts[0].Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                // The number after "Note." in the first line is used as the channel, and clips are
                // grouped by it.
                var newChannel = int.Parse(noteKind[1]);
                if (newChannel != lastChannel)
                {
                    // A merge only happens within one channel; a new channel index resets the clip
                    // being extended.
                    ongoing = null;
                    lastChannel = newChannel;
                }

                if (!accu.ContainsKey(newChannel))
                {
                    accu.Add(newChannel, new List<SUNAPIClip>());
                }

                var resultAccu = accu[newChannel];

                var typePart = parts[1];

                var valuepart = line2.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1];
                var endPart = line3.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1];

                DateTimeOffset startDate = DateTimeOffset.ParseExact(typePart, SUNAPIUrls.TimestampPatternUTC, System.Globalization.CultureInfo.InvariantCulture);
                DateTimeOffset endDate = DateTimeOffset.ParseExact(valuepart, SUNAPIUrls.TimestampPatternUTC, System.Globalization.CultureInfo.InvariantCulture);

                // end date is exclusive, otherwise there are rounding problems
                endDate = endDate.AddSeconds(1);

                SUNAPIClip newone = new SUNAPIClip() { _start = startDate.ToUniversalTime(), _stop = endDate.ToUniversalTime(), _hasVideo = true, _metaData = endPart, _recordingType = 1};

                // check for motion
                if (newone._metaData.CompareTo("MotionDetection") == 0)
                {
                    newone._recordingType = 2;
                }

                bool doAdd = false;
                // Merges only when the earlier clip starts exactly where the new one stops (stop
                // already includes the +1 s) and the metadata matches; the earlier clip then
                // starts at the new clip's start.
                if (ongoing != null && (ongoing._start == newone._stop && ongoing._metaData == newone._metaData))
                {
                    // combine them
                    ongoing._start = newone._start;
                    doAdd = true;
                }

                // or a new one
                if (!doAdd)
                {
                    resultAccu.Add(newone);
                    ongoing = newone;
                }

            }

            // construoct clips & insert tiem gaps
            lock(this)
            {
                // Channels with no clips in the reply and nothing cached yet get a single no-video
                // clip for the hour, so they count as known and empty instead of being fetched again.
                for (int cam = 0; cam < this._Parent.CameraCount; cam++)
                {
                    if (accu.ContainsKey(cam))
                    {
                        // An earlier timeline ID of the same fetch may already have filled the entry;
                        // the new clips are appended to it.
                        if (!_clipCaches[cam]._cachedClips.ContainsKey(hourID))
                        {
                            _clipCaches[cam]._cachedClips[hourID] = accu[cam].ToArray();
                        }
                        else
                        {
                            // this can happen when the stream query is still ongoing - just concat the two arrays in that case;
                            // a no-video clip that an earlier ID left for this channel is dropped
                            var accuTempo = new List<SUNAPIClip>(_clipCaches[cam]._cachedClips[hourID].Where(c => c._hasVideo));
                            accuTempo.AddRange(accu[cam]); 
                            _clipCaches[cam]._cachedClips[hourID] = accuTempo.ToArray();
                        }
                    }
                    else if (!_clipCaches[cam]._cachedClips.ContainsKey(hourID))
                    {
                        SUNAPIClip hourEmpty = new SUNAPIClip();
                        hourEmpty.SetNoVideo(hourID);
                        _clipCaches[cam]._cachedClips[hourID] = new SUNAPIClip[] { hourEmpty };

                    }
                }
            }
        }

        public SUNAPIClip[] GetClipsInRange(DateTimeOffset dtStart, DateTimeOffset dtStop)
        {
            return GetClipsInRange(dtStart, dtStop, cameraID: 0);
        }

        /// <summary>
        /// Returns null, after queuing a fetch, as soon as any hour in the range is missing. It
        /// never returns a partial result.
        /// </summary>
        public SUNAPIClip[] GetClipsInRange(DateTimeOffset dtStart, DateTimeOffset dtStop, int cameraID)
        {
            long hourStart = SUNAPIClip.GetHourID(dtStart);
            long hourStop = SUNAPIClip.GetHourID(dtStop);

            List<SUNAPIClip> found = new List<SUNAPIClip>();

            lock (this)
            {
                if (!_clipCaches.ContainsKey(cameraID))
                {
                    // we don't even have the hour - we;ll need to fetch it
                    this.ReadClips(hourStart);
                    return null;
                }

                for (long hour = hourStart; hour <= hourStop;hour++)
                {
                    if (!_clipCaches[cameraID]._cachedClips.ContainsKey(hour))
                    {
                        this.ReadClips(hour);
                        return null;
                    }
                    foreach (var clip in _clipCaches[cameraID]._cachedClips[hour])
                    {
                        // Keeps a clip that starts inside the range, or that starts before it and
                        // is still running at the range start.
                        if (clip._start >= dtStart && clip._start < dtStop)
                            found.Add(clip);
                        else if (clip._start < dtStart && clip._stop > dtStart)
                            found.Add(clip);
                    }

                }

                return found.ToArray();
            }

        }


        
    }
}
