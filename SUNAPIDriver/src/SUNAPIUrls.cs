/*
 * Builds the addresses for the device's HTTP interface under /stw-cgi and the RTSP playback
 * address. Some builders return a full Uri made from the device endpoint, while others return only
 * a path string that the caller must put after a host. The timeline builders turn an hour ID into
 * a one-hour window with SUNAPIClip.HourIDToDateTime and format it with the timestamp patterns
 * here. SUNAPIStorage also uses TimestampPatternUTC to parse the device's timeline replies.
 */
using System;
using System.Net;


namespace SUNAPIDriver
{
    /*
        http://192.168.32.159/stw-cgi/eventsources.cgi?msubmenu=eventsources&action=control&EventSource.1.MotionDetection=Enable&EventSource.1.VideoAnalysis=Enable
	
        Basic - View Camera
        http://192.168.32.159/stw-cgi/media.cgi?action=view

        Event Notification
            - add events (single/multi)
            -- http://192.168.32.159/stw-cgi/eventsources.cgi?msubmenu=eventsources&action=control&EventSource.1.MotionDetection=Enable&EventSource.1.VideoAnalysis=Enable
            - event query
            -- http://192.168.32.159/stw-cgi/eventstatus.cgi?msubmenu=eventstatus&action=view
            - delete event
            -- http://192.168.32.159/stw-cgi/eventstatus.cgi?msubmenu=eventstatus&action=remove
            - SSE config (?)
            ???
            http://192.168.32.159/stw-cgi/eventsources.cgi?msubmenu=eventsources&action=set&EventSource.0.VideoLoss=Disable&EventSource.0.VideoAnalysis=Disable&EventSource.0.AlarmInput=Disable&EventSource.0.MotionDetection=Enable

        Live View
            - media config
            - rtsp configuration
            - timezone
            - profiles
            -- http://192.168.32.159/stw-cgi/media.cgi?msubmenu=videoprofile&action=view
            -- http://192.168.32.159/stw-cgi/media.cgi?msubmenu=videoprofilepolicy&action=view
            -- http://192.168.32.159/stw-cgi/attributes.cgi
            -- http://192.168.32.159/stw-cgi/network.cgi?msubmenu=rtsp&action=view
            - live stream addresses
            -- http://192.168.32.159/stw-cgi/media.cgi?msubmenu=streamuri&action=view&Channel=0&MediaType=Live&Mode=Full&ClientType=PC
            -- http://192.168.32.159/stw-cgi/system.cgi?msubmenu=date&action=view


        http://192.168.32.159/stw-cgi/media.cgi?msubmenu=videoprofile&action=view


        PTZ Control 
        //GET /stw-cgi/ptzcontrol.cgi?msubmenu=absolute&action=control&Channel=CHANNEL&Zoom=VALUE HTTP/1.1 
        //192.168.32.159/stw-cgi/ptzcontrol.cgi?msubmenu=pantilt&action=control&Move=UP+LEFT&Channel=0 

        
	 */

    class SUNAPIUrls
    {


        /// <summary>
        /// Every builder puts this prefix straight after the host, so each path below starts with a
        /// slash.
        /// </summary>
        private const string URL_FOLDER_PREFIX = "/stw-cgi";

        /// <summary>
        /// This pattern has no zone field, so the value is written in the offset of the
        /// DateTimeOffset it formats. Only Timeline uses it.
        /// </summary>
        internal const String TimestampPattern = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// T and Z are not custom format specifiers, so they are written and matched as literal
        /// characters. The clock fields come from the value's own offset.
        /// </summary>
        internal const String TimestampPatternUTC = "yyyy-MM-ddTHH:mm:ssZ";

        /// <summary>
        /// IPEndPoint.ToString gives address:port, so a non-default HTTP port ends up in the URL.
        /// </summary>
        internal static Uri SystemInfo(IPEndPoint ep)
        {
            return new Uri("http://" + ep.ToString() + URL_FOLDER_PREFIX + "/system.cgi?msubmenu=deviceinfo&action=view");
        }

        /// <summary>
        /// The path-only properties carry no host, so the caller must add the scheme and address
        /// before sending the request.
        /// </summary>
        internal static String LiveStreamConfig
        {
            get { return URL_FOLDER_PREFIX + "/media.cgi?msubmenu=videoprofile&action=view"; }
        }

        internal static String MediaPolicy
        {
            get { return URL_FOLDER_PREFIX + "/media.cgi?msubmenu=videoprofilepolicy&action=view"; }
        }
        internal static String CameraAttributes
        {
            get { return URL_FOLDER_PREFIX + "/attributes.cgi"; }
        }

        internal static String RTSPConfig
        {
            get { return URL_FOLDER_PREFIX + "/network.cgi?msubmenu=rtsp&action=view"; }
        }
        /// <summary>
        /// The channel number goes straight into the query. Mode, media type and client type are
        /// fixed.
        /// </summary>
        internal static String RTSPUrl(int channelID)
        {
            return URL_FOLDER_PREFIX + "/media.cgi?msubmenu=streamuri&action=view&Channel=" + channelID + "&MediaType=Live&Mode=Full&ClientType=PC";
        }

        internal static String DateTimeConfig
        {
            get { return URL_FOLDER_PREFIX + "/system.cgi?msubmenu=date&action=view"; }
        }

        /// <summary>
        /// Fractional coordinates are scaled by 10000 and cut to an integer. For example, x=0.25
        /// and x2=0.5 give X1=2500 and X2=5000. The channel is fixed at 0.
        /// </summary>
        internal static Uri AreaZoom(IPEndPoint ep, float x, float y, float x2, float y2)
        {
            string zoomcmd = "";
            zoomcmd += "&Channel=0";            // fixed for now
            zoomcmd += "&Type=ZoomIn";
            zoomcmd += "&X1=" + ((int)(x * 10000)).ToString();
            zoomcmd += "&X2=" + ((int)(x2 * 10000)).ToString();
            zoomcmd += "&Y1=" + ((int)(y * 10000)).ToString();
            zoomcmd += "&Y2=" + ((int)(y2 * 10000)).ToString();

            return new Uri("http://" + ep.ToString() + URL_FOLDER_PREFIX + "/ptzcontrol.cgi?msubmenu=areazoom&action=control" + zoomcmd);
        }

        /// <summary>
        /// This sends the same Zoom parameter as DirectZoom, but under msubmenu=relative, so the
        /// device reads it as a step rather than a level.
        /// </summary>
        internal static Uri RelativeZoom(IPEndPoint ep, int amount)
        {
            string zoomcmd = "";
            zoomcmd += "&Channel=0";            // fixed for now
            zoomcmd += "&Zoom=" + amount.ToString();

            return new Uri("http://" + ep.ToString() + URL_FOLDER_PREFIX + "/ptzcontrol.cgi?msubmenu=relative&action=control" + zoomcmd);

        }

        /// <summary>
        /// Under msubmenu=absolute, the device reads zoomlevel as a target level, not as a step.
        /// </summary>
        internal static Uri DirectZoom(IPEndPoint ep, int zoomlevel)
        {
            string zoomcmd = "";
            zoomcmd += "&Channel=0";            // fixed for now
            zoomcmd += "&Zoom=" + zoomlevel.ToString();

            return new Uri("http://" + ep.ToString() + URL_FOLDER_PREFIX + "/ptzcontrol.cgi?msubmenu=absolute&action=control" + zoomcmd);

        }

        /// <summary>
        /// SUNAPIStorage uses this builder when the overlapped timeline is off. It asks for all
        /// recording types between start and end, each written with the zone-less pattern.
        /// </summary>
        internal static Uri Timeline(IPEndPoint ep, DateTimeOffset start, DateTimeOffset end)
        {
            string timeconstraints = "";

            // HACK - the device will auto adjust the endTime to the current time - but it 
            // will throw an error when the requested stop is in our future - that;s why we limit it here for now
            //

            // timestamps in iso8601 format are allso possible  - "yyyy-MM-dd HH:mm:ss"
            timeconstraints += "&FromDate=";
            // The start is written in its own offset with no zone marker. The device therefore has
            // to read it in that same offset.
            timeconstraints += start.ToString(TimestampPattern);

            // don't query for the future or the request will fail 
            DateTimeOffset useEnd = end;
            // Capped at the current time, in the start's offset; the device rejects an end time in the future.
            if (useEnd > DateTimeOffset.Now)
                useEnd = DateTimeOffset.Now.ToOffset(start.Offset);

            // When the cap applies, useEnd was shifted to the start's offset. This keeps both
            // bounds on the same clock even though the pattern drops the offset.
            timeconstraints += "&ToDate=";
            timeconstraints += useEnd.ToString(TimestampPattern);

            return new Uri("http://" + ep.ToString() + URL_FOLDER_PREFIX + @"/recording.cgi?msubmenu=timeline&action=view&Type=All" + timeconstraints);
        }
            
        /// <summary>
        /// No port is given, so the RTSP client's default port applies. User name and password are
        /// URL-escaped in the same way as in SUNAPIStream.URI.
        /// </summary>
        internal static string GetPlaybackUrl(SUNAPICamera cam)
        {
            return "rtsp://" + Uri.EscapeDataString(cam.Device._user) + ":" + Uri.EscapeDataString(cam.Device._pass) + "@" + cam.Device._ServerIP.Address.ToString() + "/recording/play.smp";
        }

        /// <summary>
        /// The first flag keeps a comma off the front of the list. Channels 0, 1 and 2 give
        /// "&amp;ChannelIDList=0,1,2". An empty ChannelList gives the key with no values.
        /// </summary>
        internal static string GetChannelListString(SUNAPIDevice cam)
        {
            string res = "&ChannelIDList=";
            bool first = true;
            foreach (int channelID in cam.ChannelList)
            {
                if (!first)
                    res += ",";
                first = false;
                res += channelID.ToString();
            }
            return res;

        }

        /// <summary>
        /// The window always covers exactly one hour from the start of the hour ID. SUNAPIStorage
        /// splits the reply on '=' and then on ',' to get the IDs, one per timeline query.
        /// </summary>
        internal static Uri OverlappedTimelineIDUrl(SUNAPIDevice cam, long hourID)
        {
            string channels = GetChannelListString(cam);

            DateTimeOffset start = SUNAPIClip.HourIDToDateTime(hourID);
            DateTimeOffset end = start + TimeSpan.FromHours(1);

            // Here the endpoint's ToString is used, so the host includes the port, the same as in
            // SystemInfo.
            return new Uri("http://" + cam._ServerIP.ToString() + URL_FOLDER_PREFIX + "/recording.cgi?msubmenu=overlapped&action=view" + "&FromDate=" + start.ToString(TimestampPatternUTC) + "&ToDate=" + end.ToString(TimestampPatternUTC));
        }

        /// <summary>
        /// SUNAPIStorage calls this once for each overlapped ID, over the same one-hour window. It
        /// parses each reply and merges the clips into the hour's cache.
        /// </summary>
        internal static Uri OverlappedTimelineUrl(SUNAPIDevice cam, long hourID, int overlappedID)
        {
            string channels = GetChannelListString(cam);

            DateTimeOffset start = SUNAPIClip.HourIDToDateTime(hourID);
            DateTimeOffset end = start + TimeSpan.FromHours(1);

            // The channel list goes last because GetChannelListString already starts with '&'.
            return new Uri("http://" + cam._ServerIP.ToString() + URL_FOLDER_PREFIX + @"/recording.cgi?msubmenu=timeline&action=view&Type=All" 
                                            + "&FromDate=" + start.ToString(TimestampPatternUTC) 
                                            + "&ToDate=" + end.ToString(TimestampPatternUTC) 
                                            + "&OverlappedID=" + overlappedID 
                                            + channels);
        }

        /*
         http://192.168.32.132/stw-cgi/recording.cgi?msubmenu=timeline&action=view&Type=All&FromDate=2017-10-16 03:50:00&ToDate=2017-10-17 03:50:00
 
        12Oct2017_23:50:35 2017-10-13 14:00:40 DEBUG  - querying  http://192.168.47.122/stw-cgi/recording.cgi?msubmenu=calendarsearch&action=view&Month=2017-10&ChannelIDList=0

        HTTP/1.0 200 OK
        Server: webbox/0.1
        Date: Fri, 13 Oct 2017 14:00:40 GMT
        Content-Type: text/plain
        Connection: Close
        Pragma: no-cache
        Expires: 0
        Cache-Control: no-cache
        Content-Length: 251
        X-Rtp-Info: null
        X-Content-Type-Options: nosniff

        TotalCount=1
        Note.1=Year=2017,Mon=10,Day1=2,Day2=4,Day3=5,Day4=6,Day5=9,Day6=11,Day7=12,Day8=13

        [UTC time] Recording status e.g. 
          1：Recording 
          2：Motion recording 
          3：Alarm recording 
        [Output example 2] 
        TotalCount=24 
        Note.1=Hour=0,Type=0 
        Note.2=Hour=1,Type=1 
        Note.3=Hour=2,Type=0 
    */
        internal static System.Uri TimelineMonthlyBitmap(SUNAPIDevice cam, DateTime when, int[] channels)
        {
            // The list comes from the device's ChannelList, the same as in the timeline builders.
            string channelsString = GetChannelListString(cam);

            // The month is written without zero padding. For example, month 3 gives
            // Month=<year>-3, while month 10 gives Month=<year>-10.
            return new Uri("http://" + cam._ServerIP.ToString() + URL_FOLDER_PREFIX + @"/recording.cgi?msubmenu=calendarsearch&action=view&Month=" + when.Year.ToString() + "-" + when.Month + channelsString);

        }

        


    }
}
