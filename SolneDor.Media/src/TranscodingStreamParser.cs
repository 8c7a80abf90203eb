using System;
using System.Globalization;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.Media
{
    /// <summary>
    /// Reads the requests that clients send to the transcoding gateway: RTSP/1.0 requests (a request line
    /// "METHOD URL RTSP/1.0" and "Name: value" headers) and the same requests of the raw-data protocol, whose request
    /// line ends in "RDV/1.0" and which carry no CSeq. SET_PARAMETER requests carry "name: value" lines of dewarping
    /// (pan, tilt, zoom) or metadata (showTrackingData, showClassification, showRules, showPath) parameters.
    /// </summary>
    public static class TranscodingStreamParser
    {
        private const string RtspProtocol = "RTSP/1.0";
        private const string RdvProtocol = "RDV/1.0";
        private const string AudioTrack = "trackID=2";
        private const string OwnClientUserAgent = "Lanratra";
        private static readonly string[] DewarpingParameters = { "pan", "tilt", "zoom" };
        private static readonly string[] MetadataParameters = { "showTrackingData", "showClassification", "showRules", "showPath" };

        /// <summary>True for an RTSP or raw-data request; rdv tells which.</summary>
        public static bool IsRtsPorRdvRequest(string request, ref bool rdv)
        {
            string[] requestLine = RequestLine(request);
            if (requestLine.Length != 3)
            {
                return false;
            }
            if (requestLine[2] == RdvProtocol)
            {
                rdv = true;
                return true;
            }
            if (requestLine[2] == RtspProtocol)
            {
                rdv = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the client named itself, and whether it is a standard RTSP player (all but the product's own clients),
        /// which is offered the RTP/AVP profile of the RFC in the session description.
        /// </summary>
        public static void ParseUserAgent(string request, ref bool useRfcCompliantProtocol, ref bool userAgentProvided, ref bool oldMJPEGStreaming)
        {
            string userAgent = Header(request, "User-Agent");
            if (userAgent == null)
            {
                return;
            }
            userAgentProvided = true;
            useRfcCompliantProtocol = userAgent.IndexOf(OwnClientUserAgent, StringComparison.OrdinalIgnoreCase) < 0;
        }

        /// <summary>
        /// The method of the request (a SETUP of the audio track is "SETUPAUDIO") and the path of its URL, without the
        /// track, which names the stream (for rtsp://host:554/17/trackID=1 that is "/17").
        /// </summary>
        public static ErrorCode ParseCommand(string request, out string command, out string videoSessionID)
        {
            command = string.Empty;
            videoSessionID = string.Empty;
            string[] requestLine = RequestLine(request);
            if (requestLine.Length != 3)
            {
                return ErrorCode.MediaResult_InvalidArgument;
            }

            command = requestLine[0].ToUpperInvariant();
            string url = requestLine[1];
            if (command == "SETUP" && url.EndsWith(AudioTrack, StringComparison.Ordinal))
            {
                command = "SETUPAUDIO";
            }

            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            int path = scheme < 0 ? -1 : url.IndexOf('/', scheme + 3);
            if (path >= 0)
            {
                videoSessionID = url.Substring(path);
                int track = videoSessionID.IndexOf("/trackID=", StringComparison.Ordinal);
                if (track >= 0)
                {
                    videoSessionID = videoSessionID.Substring(0, track);
                }
                videoSessionID = videoSessionID.TrimEnd('/');
            }
            return ErrorCode.OK;
        }

        public static bool ParseCSeq(string request, out int cSeq)
        {
            cSeq = 0;
            string value = Header(request, "CSeq");
            return value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out cSeq);
        }

        /// <summary>The largest RTP payload the client takes ("Blocksize" header); blockSize stays when there is none.</summary>
        public static void ParseBlockSize(string request, ref int blockSize)
        {
            string value = Header(request, "Blocksize");
            if (value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed))
            {
                blockSize = parsed;
            }
        }

        /// <summary>A SET_PARAMETER that sets a dewarping position (pan, tilt and zoom) or a metadata switch.</summary>
        public static bool IsSupportedSetParameterCommand(string request)
        {
            return DewarpingParameters.All(name => Parameter(request, name) != null) || IsMetadataSetParameterCommand(request);
        }

        public static bool IsMetadataSetParameterCommand(string request)
        {
            return MetadataParameters.Any(name => Parameter(request, name) != null);
        }

        public static void ParseDewarpingParameters(string request, out float pan, out float tilt, out float zoom)
        {
            pan = float.Parse(Parameter(request, "pan"), CultureInfo.InvariantCulture);
            tilt = float.Parse(Parameter(request, "tilt"), CultureInfo.InvariantCulture);
            zoom = float.Parse(Parameter(request, "zoom"), CultureInfo.InvariantCulture);
        }

        /// <summary>A switch is on for "1" or "true"; a switch the request does not name is off.</summary>
        public static void ParseMetadataParameters(string request, out bool showTrackingData, out bool showClassification, out bool showRules, out bool showPath)
        {
            showTrackingData = IsOn(Parameter(request, "showTrackingData"));
            showClassification = IsOn(Parameter(request, "showClassification"));
            showRules = IsOn(Parameter(request, "showRules"));
            showPath = IsOn(Parameter(request, "showPath"));
        }

        /// <summary>
        /// The start of "Range: npt=start-end" in seconds ("now" is 0); end is the end in seconds, or -1 when the range is
        /// open.
        /// </summary>
        public static float ParseNptTime(string request, out float end)
        {
            end = -1;
            string range = RangeValue(request, "npt=");
            if (range == null)
            {
                return 0;
            }
            string[] times = range.Split('-');
            if (times.Length > 1 && times[1].Length > 0)
            {
                end = float.Parse(times[1], CultureInfo.InvariantCulture);
            }
            return times[0] == "now" || times[0].Length == 0 ? 0 : float.Parse(times[0], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The start of "Range: clock=start-end" (UTC, as 20240131T120000.000Z) as a time stamp; end is the end as a time
        /// stamp, or -1 when the range is open.
        /// </summary>
        public static long ParseUtcTime(string request, out long end)
        {
            end = -1;
            string range = RangeValue(request, "clock=");
            if (range == null)
            {
                return 0;
            }
            string[] times = range.Split('-');
            if (times.Length > 1 && times[1].Length > 0)
            {
                end = ParseUtc(times[1]);
            }
            return ParseUtc(times[0]);
        }

        /// <summary>A parameter set NAL unit as RTP carries it: without its start code.</summary>
        public static byte[] ParseXps(byte[] parameterSet)
        {
            if (parameterSet == null || FrameTypeParser.FindStartCode(parameterSet, 0, parameterSet.Length, out int payload) != 0)
            {
                return parameterSet;
            }
            var unit = new byte[parameterSet.Length - payload];
            Array.Copy(parameterSet, payload, unit, 0, unit.Length);
            return unit;
        }

        private static long ParseUtc(string time)
        {
            var utc = DateTime.ParseExact(time, new[] { "yyyyMMdd'T'HHmmss.fff'Z'", "yyyyMMdd'T'HHmmss'Z'" }, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            return TimeConversion.DateTimeToLong(DateTime.SpecifyKind(utc, DateTimeKind.Utc), TimeZoneInfo.Utc);
        }

        private static bool IsOn(string value)
        {
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        private static string RangeValue(string request, string unit)
        {
            string range = Header(request, "Range");
            if (range == null || !range.StartsWith(unit, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return range.Substring(unit.Length).Trim();
        }

        private static string[] RequestLine(string request)
        {
            string firstLine = Lines(request).FirstOrDefault() ?? string.Empty;
            return firstLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string Header(string request, string name) => Parameter(request, name);

        /// <summary>The value of the first "name: value" line (name in any case), or null.</summary>
        private static string Parameter(string request, string name)
        {
            foreach (string line in Lines(request).Skip(1))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && string.Equals(line.Substring(0, colon).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(colon + 1).Trim();
                }
            }
            return null;
        }

        private static string[] Lines(string request)
        {
            return (request ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        }
    }
}
