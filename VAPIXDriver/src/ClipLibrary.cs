/*
 * Caches the recorder's clip timeline hour by hour and answers lookups near a given time. The
 * public lookups run under lock(this) and read only the cache. When an hour they need is missing,
 * they call ExamineSpan, which starts an asynchronous GetClips request, and they return null or a
 * placeholder, so callers must retry later. onReceivedClips, also under the lock, turns each reply
 * into a gap-filled ClipCollection in _hourMap and merges its media clips into the sorted
 * _allClips list. request_count allows only one outstanding timeline request at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace VAPIXDriver
{
    public class ClipLibrary
    {
        /// <summary>
        /// Holds one hour's timeline: the recorder's clips with NO_MEDIA clips filling the gaps,
        /// plus the queried range and the time it was read.
        /// </summary>
        public class ClipCollection
        {
            public long _hourID;
            public DateTimeOffset _start;
            public DateTimeOffset _stop;
            public bool _complete;
            public DateTimeOffset _lastReadTime;

            /// <summary>
            /// A complete hour never goes stale; an hour read while still in progress is stale more
            /// than 30 seconds after its last read.
            /// </summary>
            public bool NeedsRefresh {
                get
                {
                    if (_complete)
                        return false;

                    TimeSpan span = DateTimeOffset.UtcNow - _lastReadTime;
                    return span.TotalSeconds > 30;
                }
            }
            internal void DumpClipInfo()
            {
            }
            
            public List<Clip> _clips = new List<Clip>();
            /// <summary>
            /// Expects clips in start order and an empty _clips list; an empty array yields one
            /// NO_MEDIA clip for the whole hour. Example for hour 10:00–11:00 with clips
            /// 10:05–10:20 and 10:30–11:00: NO_MEDIA 10:00–10:05, clip, NO_MEDIA 10:20–10:30, clip,
            /// and no trailing gap because the last stop equals the hour end.
            /// </summary>
            internal void PopulateClips(long hourId,Clip [] clips, DateTimeOffset start, DateTimeOffset stop, bool complete)
            {
                this._hourID = hourId;
                this._start = start;
                this._stop = stop;
                this._complete = complete;
                this._lastReadTime = DateTimeOffset.UtcNow;

                if (clips.Length == 0)
                {
                    this._clips.Add(Clip.NoVideoClip(this._hourID));
                }
                else
                {
                    bool first = true;
                    Clip prev = null;
                    foreach (Clip c in clips)
                    {
                        if (first)
                        {
                            DateTimeOffset hourStart = Clip.HourIDToDateTime(hourId);
                            // A leading gap is added only when the first clip starts after the
                            // hour begins; a clip carried over from the previous hour adds none.
                            if (hourStart < c.StartTimeUTC)
                            {
                                this._clips.Add(Clip.NoVideoClip(hourStart, c.StartTimeUTC));
                            }
                        }
                        first = false;
                        if (prev != null)
                        {
                            // insert a NoVideoClip into the timeline
                            this._clips.Add(Clip.NoVideoClip(prev.StopTimeUTC, c.StartTimeUTC));
                        }
                        prev = c;
                        this._clips.Add(c);
                    }

                    Clip lastClip = clips.Last<Clip>();
                    DateTimeOffset hourEnd = Clip.HourIDToDateTime(hourId + 1);
                    // The trailing gap always runs to the hour end, even when the query stopped at
                    // the current time for an incomplete hour.
                    if (lastClip.StopTimeUTC < hourEnd)
                    {
                        this._clips.Add(Clip.NoVideoClip(lastClip.StopTimeUTC, hourEnd));
                    }
                }

                Console.ForegroundColor = ConsoleColor.Gray;
                DumpClipInfo();
                Console.ResetColor();
            }

            public DateTimeOffset StartTimeUTC
            {
                get
                {
                    return _start;
                }
            }


            public DateTimeOffset StopTimeUTC
            {
                get
                {
                    return _stop;
                }
            }
        }

        /// <summary>
        /// Maps an hour ID to its timeline; a missing key means that hour has not been read yet, or
        /// its read failed.
        /// </summary>
        Dictionary<long, ClipCollection> _hourMap = new Dictionary<long, ClipCollection>();

        /// <summary>
        /// Holds media clips only, across all cached hours, kept sorted by start time for
        /// BinarySearch.
        /// </summary>
        List<Clip> _allClips = new List<Clip>();
        public Recordings _recorder;

        public Clip GetClosestClip(DateTime dtWhenUTC)
        {
            lock (this)
            {
                long hourID = Clip.GetHourID(dtWhenUTC);
                if (!_hourMap.ContainsKey(hourID))
                {
                    // schedule this for examination
                    ExamineSpan(dtWhenUTC);
                    // The placeholder spans the whole requested hour, so the caller has something
                    // to show until the timeline arrives.
                    return Clip.UnknownVideoClip(hourID);
                }

                ClipCollection col = _hourMap[hourID];

                if (col._clips.Count == 0)
                {
                    return Clip.NoVideoClip(hourID);
                }

                // because this clip includes exactly 1 hour and no more, we know
                // that any boundary times are handled exactly by 1 Clip instance
                Clip findClip = new Clip() { StartTimeUTC = dtWhenUTC };
                // An exact start-time match returns that clip.
                int pos = col._clips.BinarySearch(findClip);
                if (pos >= 0)
                    return col._clips[pos];

                // since the value isn't in the list, we have to resolve this ourselves
                int path = ~pos;

                // if path = 0, then the return should be the first element of the list
                // if path > 0, we have to back them up by 1.
                if (path > 0)
                    path--;

                // Example with clips starting 10:00, 10:05 and 10:20 and a request at 10:07: the
                // search misses with insertion point 2, path becomes 1, and the 10:05 clip is
                // returned if it stops at or after 10:07.
                Clip candidate = col._clips[path];
                if (candidate.StartTimeUTC <= dtWhenUTC && candidate.StopTimeUTC >= dtWhenUTC)
                    return candidate;


                // Reached when the clip just before the request time ends before it.
                return FindCloseLame(col, dtWhenUTC);
            }
        }

        /// <summary>
        /// Keeps the smallest signed difference between a clip's start or stop and dt, so times
        /// before dt beat later ones. With a clip 10:00–10:05 and dt 10:07, the start offset of −7
        /// minutes replaces the stop's −2. Returns null only for an empty collection.
        /// </summary>
        Clip FindCloseLame(ClipCollection col, DateTime dt)
        {
            TimeSpan span = TimeSpan.MaxValue;
            DateTimeOffset myDt = dt;
            Clip retClip = null;
            foreach( Clip c in col._clips )
            {
                TimeSpan start = c.StartTimeUTC - myDt;
                TimeSpan stop = c.StopTimeUTC - myDt;

                if (stop < span)
                {
                    retClip = c;
                    span = stop;
                }

                if (start < span)
                {
                    retClip = c;
                    span = start;
                }
            }

            return retClip;
        }
        /// <summary>
        /// Returns returnClip only when every hour from start to stop inclusive is cached;
        /// otherwise it requests the first missing hour and returns null. When start is greater
        /// than stop, nothing is checked and returnClip comes back unchanged.
        /// </summary>
        private Clip ScanClipRange(long start, long stop, Clip returnClip)
        {
            bool foundAll = true;
            for (long i = start; i <= stop; i++)
            {
                if (!_hourMap.ContainsKey(i))
                {
                    foundAll = false;
                    ExamineSpan(i);
                    break;
                }
            }

            if (!foundAll)
                return null;

            return returnClip;

        }
        public Clip GetNextClip(DateTime dtWhenUTC)
        {
            lock (this)
            {
                long hourID = Clip.GetHourID(new DateTimeOffset(dtWhenUTC));
                // nowHourID bounds the forward walks below: they stop at the current hour and
                // request nothing for it.
                long nowHourID = Clip.GetHourID(DateTimeOffset.UtcNow);

                if (_allClips.Count == 0)
                {
                    while (_hourMap.ContainsKey(hourID) && hourID < nowHourID) hourID++;

                    // Every hour from the request up to the current one is cached, so there is
                    // nothing newer to fetch.
                    if( hourID == nowHourID )
                        return null;

                    ExamineSpan(hourID);
                    return null;
                }

                Clip searchClip = new Clip() { StartTimeUTC = dtWhenUTC };

                Clip returnClip = null;

                int path = _allClips.BinarySearch(searchClip);
                if (path >= 0)
                    path = ~path;

                // The double complement makes pos the first clip starting at or after the request
                // time in both cases. An exact hit at index i becomes ~i and then back to i; a
                // miss gives the insertion point.
                int pos = ~path;
                // No cached clip starts at or after the request time, so the next uncached hour
                // before the current one is fetched instead.
                if (pos >= _allClips.Count )
                {
                    while (_hourMap.ContainsKey(hourID) && hourID < nowHourID) hourID++;

                    if (hourID == nowHourID)
                        return null;

                    ExamineSpan(hourID);
                    return null;
                }
                else
                {
                    returnClip = _allClips[pos];
                }

                long maxHourID = Clip.GetHourID(returnClip.StartTimeUTC);

                // An uncached hour between the request and the candidate may hold an earlier clip,
                // so the candidate is returned only once all those hours are cached.
                returnClip = ScanClipRange(hourID, maxHourID, returnClip);
                if (returnClip == null)
                {
                    Trace.WriteLine("Returning null clip from GetNextSeq");
                    return null;
                }

                // is the new return clip the same as the request time plus 1/2 frame?
                // if so, then we need to look at the timeline next to this one
                if (returnClip.StartTimeUTC < dtWhenUTC && returnClip.StopTimeUTC > dtWhenUTC)
                {
                    Trace.WriteLine("Found clip with same time as requested time, will examine timeline and return null");
                    while (_hourMap.ContainsKey(maxHourID) && maxHourID < nowHourID) maxHourID++;

                    if (maxHourID == nowHourID)
                        return null;

                    ExamineSpan(maxHourID);
                    return null;
                }
                Trace.WriteLine("Returning clip ID " + returnClip.ID + " from GetNextSeq");
                Trace.WriteLine(returnClip.StartTimeUTC.ToString() + " to " + returnClip.StopTimeUTC.ToString());
                return returnClip;
            }
        }

        public Clip GetPrevClip(DateTime dtWhenUTC)
        {
            lock (this)
            {
                Trace.WriteLine("GetPrevClip at " + dtWhenUTC.ToString());
                long hourID = Clip.GetHourID(new DateTimeOffset(dtWhenUTC));

                // With no lower bound, the walk back continues through every consecutive cached
                // hour.
                if (_allClips.Count == 0)
                {
                    // we have no clips, lets see if we can request some
                    while (_hourMap.ContainsKey(hourID)) hourID--;

                    ExamineSpan(hourID);
                    return null;
                }

                Clip searchClip = new Clip() { StartTimeUTC = dtWhenUTC };

                Clip returnClip = null;

                int path = _allClips.BinarySearch(searchClip);
                if (path >= 0)
                    path = ~path;

                // As in GetNextClip, pos is the first clip starting at or after the request time.
                int pos = ~path;
                if (pos >= _allClips.Count)
                {
                    returnClip = _allClips.Last<Clip>();
                }
                else if (pos > 0)
                {
                    // The clip at pos gives way to its predecessor when it stops after the
                    // request. With clips 09:00–09:10 and 09:30–09:40 and a request at 09:20 or
                    // 09:30, pos is 1 and the 09:00 clip is chosen.
                    if (_allClips[pos].StopTimeUTC > dtWhenUTC)
                        returnClip = _allClips[pos - 1];
                    else
                        returnClip = _allClips[pos];
                }
                else
                    returnClip = _allClips.First<Clip>();


                long minHourId = Clip.GetHourID(returnClip.StartTimeUTC);
                // Every hour from the chosen clip's hour up to the request hour must be cached
                // before the choice is used.
                returnClip = ScanClipRange(minHourId, hourID, returnClip);
                if (returnClip == null)
                {
                    Trace.WriteLine("Returning null clip from GetPrevSeq");
                    return null;
                }
                // is the new return clip the same as the request time plus 1/2 frame?
                // if so, then we need to look at the timeline previous to this one
                if (returnClip.StartTimeUTC > dtWhenUTC && returnClip.StopTimeUTC > dtWhenUTC)
                {
                    Trace.WriteLine("Found clip is NEWER than requested time, will examine timeline and return null");
                    while (_hourMap.ContainsKey(minHourId)) minHourId--;
                    // The walk skips back past the cached hours to the nearest uncached earlier
                    // one and fetches it.
                    ExamineSpan(minHourId);
                    return null;
                }

                Trace.WriteLine("Returning clip ID " + returnClip.ID + " from GetPrevSeq");
                Trace.WriteLine( returnClip.StartTimeUTC.ToString() + " to " + returnClip.StopTimeUTC.ToString());
                return returnClip;
            }

        }

        private void ExamineSpan(DateTime dtWhenUTC)
        {
            long hourID = Clip.GetHourID(dtWhenUTC);
            ExamineSpan(hourID);
        }

        int request_count = 0;
        /// <summary>
        /// Does nothing while a request is pending, so lookups made meanwhile just return null or a
        /// placeholder and must be retried. For the current hour, the end is clamped to now and the
        /// collection is marked incomplete. For example, hour 14:00 read at 14:20 covers
        /// 14:00–14:20, and NeedsRefresh later triggers a reread.
        /// </summary>
        private void ExamineSpan(long hourID)
        {
            if (this.request_count > 0)
                return;

            DateTimeOffset utc = Clip.HourIDToDateTime(hourID);
            DateTimeOffset utcEnd = utc.AddHours(1);

            bool complete = true;
            if (utcEnd > DateTimeOffset.UtcNow)
            {
                utcEnd = DateTimeOffset.UtcNow;
                complete = false;
            }
            BeginExamineSpan(utc, utcEnd, complete);
        }

        /// <summary>
        /// Travels to the recorder as the callback context, so the reply can be filed under the
        /// right hour.
        /// </summary>
        class ClipQuery
        {
            public long _hourID;
            public DateTimeOffset _start;
            public DateTimeOffset _stop;
            public bool _complete;
        }

        private void onReceivedClips(Clip[] clips, object context)
        {
            lock (this)
            {
                // Decremented before the null check, so a failed read also frees the slot for the
                // next request; that hour stays uncached.
                this.request_count--;
                ClipQuery q = context as ClipQuery;
                if (clips == null)
                {
                    Trace.WriteLine("Error examining timeline");
                    return;
                }

                // remove any old references to this clip collection
                if (this._hourMap.ContainsKey(q._hourID))
                    this._hourMap.Remove(q._hourID);

                ClipCollection col = new ClipCollection();
                col.PopulateClips(q._hourID, clips, q._start, q._stop, q._complete);
                this._hourMap[q._hourID] = col;
                // Re-reading an hour removes the clips it added before, and any earlier copy of a
                // clip it holds again (one that began in an earlier hour), then adds the new ones.
                var added = col._clips.Where<Clip>(cl => cl.ClipType != Clip.ClipTypeEnum.NO_MEDIA).ToList();
                this._allClips.RemoveAll(cl => Clip.GetHourID(cl.StartTimeUTC) == q._hourID || added.Exists(n => n.ID == cl.ID));
                this._allClips.AddRange(added);
                // Sorting restores start-time order, which the BinarySearch calls in GetNextClip
                // and GetPrevClip require.
                this._allClips.Sort();
            }
        }

        /// <summary>
        /// _typeOfClip is used only in the trace message when nothing is received.
        /// </summary>
        class SingleClipQuery
        {
            public enum CLIPTYPE
            {
                FIRST,
                LAST
            }

            public Action<Clip> _callback;
            public CLIPTYPE _typeOfClip;

        }


        /// <summary>
        /// The callback runs while the library lock is held. It gets null for a failed or empty
        /// reply, and otherwise the first clip.
        /// </summary>
        private void onReceivedSingleClip(Clip[] clips, object context)
        {
            lock (this)
            {
                SingleClipQuery q = context as SingleClipQuery;
                if (clips == null || clips.Length == 0)
                {
                    Trace.WriteLine("No clip received while looking for : " + q._typeOfClip.ToString());
                    q._callback(null);
                    return;
                }

                q._callback(clips[0]);
            }
        }

        private void BeginExamineSpan(DateTimeOffset utcStart, DateTimeOffset utcStop, bool complete)
        {
            // Raised before the request is issued; onReceivedClips lowers it again.
            this.request_count++;
            // The hour ID comes from the start, which ExamineSpan always sets to an hour boundary.
            ClipQuery query = new ClipQuery() { _hourID = Clip.GetHourID(utcStart), _start = utcStart, _stop = utcStop, _complete = complete };
            Trace.WriteLine("Examining from " + utcStart.ToString() + " to " + utcStop.ToString());
            _recorder.GetClips(utcStart, utcStop, onReceivedClips, query);
        }

        /// <summary>
        /// Returns the cached hour even while scheduling a refresh of it, so the caller may see
        /// data up to 30 seconds old. Null means the hour is not cached yet; a fetch is started
        /// unless one is already pending.
        /// </summary>
        public ClipCollection GetClipsAt(long hourID)
        {
            lock (this)
            {
                if (this._hourMap.ContainsKey(hourID))
                {
                    ClipCollection cc = this._hourMap[hourID];
                    if (cc.NeedsRefresh)
                    {
                        ExamineSpan(hourID);
                    }

                    return cc;
                }

                ExamineSpan(hourID);
                return null;
            }
        }

        /// <summary>
        /// Asks the recorder for at most one clip between a fixed start time and now, bypassing the
        /// hour cache and request_count. It differs from GetLastClip only in the boolean argument
        /// and the query label.
        /// </summary>
        public void GetFirstClip(Action<Clip> callback)
        {
            SingleClipQuery q = new SingleClipQuery() { _callback = callback, _typeOfClip = SingleClipQuery.CLIPTYPE.FIRST };

            DateTimeOffset start = DateTimeOffset.Parse("2000-1-1T10:00:00Z");

            _recorder.GetClips(start, DateTimeOffset.UtcNow, this.onReceivedSingleClip, true, 1, q);
        }



        public void GetLastClip(Action<Clip> callback)
        {
            SingleClipQuery q = new SingleClipQuery() { _callback = callback, _typeOfClip = SingleClipQuery.CLIPTYPE.LAST };
            DateTimeOffset start = DateTimeOffset.Parse("2000-1-1T10:00:00Z");

            _recorder.GetClips(start, DateTimeOffset.UtcNow, this.onReceivedSingleClip, false, 1, q);
        }
    }
}
