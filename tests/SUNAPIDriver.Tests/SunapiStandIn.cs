// Test stand-in for a SUNAPI (stw-cgi) camera or recorder: answers device info, video profiles,
// RTSP setup, attributes, PTZ commands and the (overlapped) recording timeline from the state it holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CameraStandIns
{
    public class SunapiStandIn : DigestHttpStandIn
    {
        public string Model = "SNP-6320", DeviceName = "Lobby", Mac = "00:09:18:AA:BB:CC";
        public int RtspPort = 554, Zoom;
        public bool HasPtz = true;
        public string AreaZoomBox;
        public List<(int Channel, int Id, string Name)> Profiles = new List<(int, int, string)> { (0, 1, "MJPEG"), (0, 2, "H.264") };
        public List<int> OverlappedIDs = new List<int> { 0 };
        public List<(int Channel, DateTime Start, DateTime End, string Type)> Recordings = new List<(int, DateTime, DateTime, string)>();

        const string UtcPattern = "yyyy-MM-ddTHH:mm:ssZ";

        protected override string Answer(string path, Dictionary<string, string> a)
        {
            string sub;
            a.TryGetValue("msubmenu", out sub);
            switch (path + "?" + sub)
            {
                case "/stw-cgi/system.cgi?deviceinfo":
                    return "Model=" + Model + "\r\nSerialNumber=S1\r\nDeviceName=" + DeviceName + (Mac == null ? "" : "\r\nConnectedMACAddress=" + Mac) + "\r\n";
                case "/stw-cgi/system.cgi?date":
                    return "LocalTime=" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + "\n";
                case "/stw-cgi/network.cgi?rtsp":
                    return "Port=" + RtspPort + "\n";
                case "/stw-cgi/media.cgi?videoprofile":
                    return string.Concat(Profiles.Select(p => "Channel." + p.Channel + ".Profile." + p.Id + ".Name=" + p.Name + "\n"));
                case "/stw-cgi/attributes.cgi?":
                    return "<capabilities xmlns=\"http://www.samsungtechwin.com/AttributesSchema\"><attributes>"
                        + (HasPtz ? "<group name=\"PTZSupport\"><category name=\"Support\"><channel number=\"0\"><attribute name=\"AreaZoom\" value=\"True\"/></channel></category></group>" : "")
                        + "</attributes></capabilities>";
                case "/stw-cgi/ptzcontrol.cgi?absolute":
                    Zoom = int.Parse(a["Zoom"]);
                    return "OK";
                case "/stw-cgi/ptzcontrol.cgi?relative":
                    Zoom += int.Parse(a["Zoom"]);
                    return "OK";
                case "/stw-cgi/ptzcontrol.cgi?areazoom":
                    AreaZoomBox = a["X1"] + "," + a["Y1"] + "," + a["X2"] + "," + a["Y2"];
                    return "OK";
                case "/stw-cgi/recording.cgi?overlapped":
                    return "OverlappedIDList=" + string.Join(",", OverlappedIDs) + "\n";
                case "/stw-cgi/recording.cgi?timeline":
                    DateTime from = DateTime.Parse(a["FromDate"], CultureInfo.InvariantCulture), to = DateTime.Parse(a["ToDate"], CultureInfo.InvariantCulture);
                    string channels = a.ContainsKey("ChannelIDList") ? "," + a["ChannelIDList"] + "," : null;
                    var hits = Recordings.Where(r => r.Start < to && r.End >= from && (channels == null || channels.Contains("," + r.Channel + ","))).ToList();
                    return "TotalCount=" + hits.Count + "\n" + string.Concat(hits.Select(r =>
                        "Channel." + r.Channel + ".StartTime=" + r.Start.ToString(UtcPattern) + "\nChannel." + r.Channel + ".EndTime=" + r.End.ToString(UtcPattern)
                        + "\nChannel." + r.Channel + ".Type=" + r.Type + "\n"));
            }
            return null;
        }
    }
}
