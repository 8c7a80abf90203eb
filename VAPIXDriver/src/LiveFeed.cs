/*
 * Discovers a camera's supported image resolutions, image formats and stream profiles by starting
 * three parameter-list requests back to back and parsing each reply into the public lists. Each
 * request has its own success and failure handler; a success parses its reply, sets its tri-state
 * flag and calls CheckAggregateStatus, which reports to the caller once all three flags are set. A
 * failure records the error details and reports false at once, without waiting for the other
 * requests. Parent must be set before Discover, and the lists are appended to, never cleared, on
 * repeat calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

namespace VAPIXDriver
{
    public class LiveFeed
    {
        public VapixCamera Parent;
        public List<Resolution> Resolutions = new List<Resolution>();
        public List<Format> Formats = new List<Format>();
        public List<StreamProfile> Profiles = new List<StreamProfile>();
        /// <summary>
        /// Null while the matching request is pending; the reply handlers set them, and
        /// CheckAggregateStatus reports only when all three are non-null.
        /// </summary>
        bool? _resOK = null;
        bool? _formatsOK = null;
        bool? _streamsOK = null;
        /// <summary>
        /// Kept so CancelDiscover can cancel any of the three requests Discover started.
        /// </summary>
        WebClient _resClient;
        WebClient _formatClient;
        WebClient _streamClient;
        /// <summary>
        /// Caller's completion callback, stored by Discover and invoked by the handlers.
        /// </summary>
        Action<bool> _allDone;
        /// <summary>
        /// The error fields are filled by the failure handlers; _lastError takes the inner
        /// exception's message when there is one, otherwise the outer one.
        /// </summary>
        internal string _lastError = "";
        internal bool _hasError;
        internal Exception _errorExpt;

        private void ResDoneOK(string resolutions, object context)
        {
            Trace.WriteLine("Got Resolutions");
            // Parsing runs before the flag is set, so if it throws, _resOK stays null and this
            // reply never completes the aggregate.
            ParseResolutions(resolutions);
            _resOK = true;
            CheckAggregateStatus();
        }

        /// <summary>
        /// Reports false straight away rather than through CheckAggregateStatus, so the caller
        /// hears of the failure without waiting for the other two replies.
        /// </summary>
        private void ResFailed(Exception ex, object context)
        {
            _hasError = true;
            if (ex.InnerException != null)
            {
                _lastError = ex.InnerException.Message;
            }
            else
            {
                _lastError = ex.Message;
            }
            _errorExpt = ex;

            _resOK = false;
            _allDone(false);
        }

        private void FormatsDoneOK(string formats, object context)
        {
            Trace.WriteLine("Got Formats");
            ParseFormats(formats);
            _formatsOK = true;
            CheckAggregateStatus();
        }

        private void FormatsFailed(Exception ex, object context)
        {
            _hasError = true;
            if (ex.InnerException != null)
            {
                _lastError = ex.InnerException.Message;
            }
            else
            {
                _lastError = ex.Message;
            }
            _errorExpt = ex;
            _formatsOK = false;
            _allDone(false);
        }

        private void StreamsDoneOK(string streams, object context)
        {
            Trace.WriteLine("Got Streams");
            ParseStreams(streams);
            _streamsOK = true;
            CheckAggregateStatus();
        }

        private void StreamsFailed(Exception ex, object context)
        {
            Trace.WriteLine("Failed to get stream info " + ex.Message);
            _hasError = true;
            if (ex.InnerException != null)
            {
                _lastError = ex.InnerException.Message;
            }
            else
            {
                _lastError = ex.Message;
            }
            _errorExpt = ex;
            _formatsOK = false;
            _allDone(false);
        }

        private void CheckAggregateStatus()
        {
            // Example: after resolutions and formats succeed, _streamsOK is still null so nothing
            // is reported; once the stream reply parses, all three are true and the callback gets
            // true.
            if (_formatsOK != null && _resOK != null && _streamsOK != null)
            {
                _allDone((bool)_formatsOK && (bool)_resOK && (bool)_streamsOK);
            }
        }

        // parameters MaxResolution, Formats and streamprofiles
        public void Discover(Action<bool> onDiscoverDone)
        {
            // Stored before any request starts, since every handler calls it.
            _allDone = onDiscoverDone;
            // The replies can arrive in any order, so each handler updates only its own list and
            // flag.
            _resClient = Parent.POSTRequest(
                "/axis-cgi/param.cgi",
                "action=list&group=Properties.Image.Resolution",
                new Action<string, object>(ResDoneOK),
                new Action<Exception, object>(ResFailed),
                this);

            _formatClient = Parent.POSTRequest(
                "/axis-cgi/param.cgi",
                "action=list&group=Properties.Image.Format",
                new Action<string, object>(FormatsDoneOK),
                new Action<Exception, object>(FormatsFailed),
                this);

            _streamClient = Parent.POSTRequest(
                "/axis-cgi/param.cgi",
                "action=list&group=StreamProfile",
                new Action<string, object>(StreamsDoneOK),
                new Action<Exception, object>(StreamsFailed),
                this);
        }

        public void CancelDiscover()
        {
            // Fields still null because Discover was never called are skipped.
            if (_resClient != null) _resClient.CancelAsync();
            if (_formatClient != null) _formatClient.CancelAsync();
            if (_streamClient != null) _streamClient.CancelAsync();
        }

        void ParseStreams(string streams)
        {
            Trace.Write(streams);
            // Lines look like root.StreamProfile.S<n>.Name=value; the expected index starts at 0
            // and advances only after a Parameters line, which stores the profile. Example:
            // S0.Name, S0.Description, S0.Parameters add profile 0, then S1 keys are matched. Keys
            // for other indexes are ignored, so a profile without a Parameters line is never added
            // and later profiles are not matched.
            int id = 0;
            StreamProfile current = new StreamProfile();
            var lines = streams.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                var cmds = line.Split(new char[] { '=' }, 2);
                var key = cmds[0];
                // A line without '=' throws here. A value that itself holds '=' is kept whole.
                var val = cmds[1];
                var prefix = "root.StreamProfile.S" + id + ".";
                if (key == prefix + "Name")
                {
                    current.Name = val;
                }
                else if (key == prefix + "Description")
                {
                    current.Desc = val;
                }
                else if (key == prefix + "Parameters")
                {
                    current.Params = val;
                    Profiles.Add(current);
                    current = new StreamProfile();
                    id++;
                }
            }
        }

        void ParseFormats(string formats)
        {
            // Takes the text between the first and second '=' as a comma list; a reply with no '='
            // throws on cmds[1].
            var cmds = formats.Split('=');

            // Example: "root.Properties.Image.Format=jpeg,mjpeg,h264\n" trims to
            // "jpeg,mjpeg,h264", giving JPEG then H264; jpeg and any other unknown name are
            // skipped.
            var formats_array = cmds[1].Trim().Split(',');
            foreach (var raw in formats_array)
            {
                switch (raw.Trim())
                {
                    case "mjpeg":
                        Formats.Add(Format.JPEG);
                        break;
                    case "h264":
                        Formats.Add(Format.H264);
                        break;
                    case "mpeg4":
                        Formats.Add(Format.MPEG4);
                        break;
                }
            }
        }

        void ParseResolutions(string resolutions)
        {
            var cmds = resolutions.Split('=');

            // Same layout as formats but without trimming, so the last entry keeps any trailing
            // newline: "x=1920x1080,640x480\n" passes "1920x1080" and "640x480\n" to Resolution.
            var ress = cmds[1].Split(',');
            foreach (var fmt in ress)
            {
                Resolutions.Add(new Resolution(fmt));
            }
        }
    }
}
