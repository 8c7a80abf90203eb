// Test stand-in for a VAPIX camera: answers param.cgi, ptz.cgi, the SD-card recording and disk
// CGIs and the I/O CGIs from the parameters, position, presets and recordings it holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CameraStandIns
{
    public class VapixStandIn : DigestHttpStandIn
    {
        public class Recording { public string Id, Status = "completed"; public DateTime Start; public DateTime? Stop; }

        public Dictionary<string, string> Params = new Dictionary<string, string>
        {
            { "root.Brand.ProdShortName", "AXIS M3045" }, { "root.Properties.System.SerialNumber", "ACCC8E000001" },
            { "root.Properties.Audio.Audio", "yes" }, { "root.Network.eth0.IPAddress", "127.0.0.1" },
            { "root.Properties.Image.Resolution", "1920x1080,640x480" }, { "root.Properties.Image.Format", "jpeg,mjpeg,h264" },
            { "root.StreamProfile.S0.Name", "Quality" }, { "root.StreamProfile.S0.Parameters", "videocodec=h264" },
            { "root.StreamProfile.S1.Name", "Mobile" }, { "root.StreamProfile.S1.Parameters", "resolution=640x480" },
            { "root.Output.NbrOfOutputs", "1" }, { "root.Input.NbrOfInputs", "1" },
            { "root.IOPort.I0.Direction", "input" }, { "root.IOPort.I0.Input.Name", "Door" },
            { "root.IOPort.I1.Direction", "output" }, { "root.IOPort.I1.Output.Name", "Siren" },
            { "root.GuardTour.G0.Running", "no" }, { "root.GuardTour.G0.Name", "Round" },
        };
        public List<string> PtzCaps = new List<string> { "pan=[abspos]", "tilt=[abspos]", "zoom=[n]", "rpan=[offset]", "rtilt=[offset]", "rzoom=[offset]", "areazoom=[x],[y],[z]" };
        public Dictionary<int, (string Name, float Pan, float Tilt, float Zoom)> Presets = new Dictionary<int, (string, float, float, float)> { { 1, ("Home", 0, 0, 1) }, { 3, ("Gate", 90, -10, 2000) } };
        public float Pan, Tilt, Zoom = 1;
        public string AreaZoom, DiskStatus = "OK";
        public Dictionary<string, string> Ports = new Dictionary<string, string>();
        public List<Recording> Recordings = new List<Recording>();

        static string Time(DateTime t) { return t.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture); }

        static DateTime ParseTime(Dictionary<string, string> a, string key, DateTime fallback)
        {
            string v;
            return a.TryGetValue(key, out v) ? DateTime.Parse(v, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) : fallback;
        }

        protected override string Answer(string path, Dictionary<string, string> a)
        {
            switch (path)
            {
                case "/axis-cgi/param.cgi":
                    if (a["action"] == "update")
                    {
                        foreach (var p in a.Where(p => p.Key != "action"))
                            Params["root." + p.Key] = p.Value;
                        return "OK";
                    }
                    string group = "root." + (a.ContainsKey("group") ? a["group"] : "");
                    var found = Params.Where(p => p.Key.StartsWith(group)).ToList();
                    return found.Count == 0 ? "# Error: Error -1 getting param in group '" + a["group"] + "'\n" : string.Concat(found.Select(p => p.Key + "=" + p.Value + "\n"));
                case "/axis-cgi/com/ptz.cgi":
                    return Ptz(a);
                case "/axis-cgi/record/list.cgi":
                    DateTime from = ParseTime(a, "starttime", ParseTime(a, "aftertime", DateTime.MinValue)), to = ParseTime(a, "stoptime", DateTime.MaxValue);
                    var list = Recordings.Where(r => a.ContainsKey("recordingid") ? r.Id == a["recordingid"] : r.Start < to && (r.Stop ?? DateTime.MaxValue) > from)
                        .OrderBy(r => a.ContainsKey("sortorder") && a["sortorder"] == "descending" ? -r.Start.Ticks : r.Start.Ticks)
                        .Take(a.ContainsKey("maxnumberofresults") ? int.Parse(a["maxnumberofresults"]) : int.MaxValue);
                    return "<root><recordings>" + string.Concat(list.Select(r => "<recording diskid=\"SD_DISK\" recordingid=\"" + r.Id + "\" starttime=\"" + Time(r.Start)
                        + "\" stoptime=\"" + (r.Stop.HasValue ? Time(r.Stop.Value) : "") + "\" recordingstatus=\"" + r.Status + "\" eventid=\"\"><video framerate=\"30:1\"/></recording>")) + "</recordings></root>";
                case "/axis-cgi/record/record.cgi":
                    var rec = new Recording { Id = "R" + (Recordings.Count + 1), Start = DateTime.UtcNow, Status = "recording" };
                    Recordings.Add(rec);
                    return "<root><record diskid=\"" + a["diskid"] + "\" recordingid=\"" + rec.Id + "\"/></root>";
                case "/axis-cgi/record/stop.cgi":
                    var stop = Recordings.FirstOrDefault(r => r.Id == a["recordingid"] && r.Status == "recording");
                    if (stop == null)
                        return null;
                    stop.Status = "completed";
                    stop.Stop = DateTime.UtcNow;
                    return "<root><stop recordingid=\"" + stop.Id + "\" result=\"OK\"/></root>";
                case "/axis-cgi/disks/list.cgi":
                    return "<root><disks><disk diskid=\"SD_DISK\" totalsize=\"31000000\" freesize=\"30000000\" cleanuplevel=\"90\" cleanupmaxage=\"7\" cleanuppolicy=\"fifo\""
                        + " locked=\"no\" full=\"no\" readonly=\"no\" status=\"" + DiskStatus + "\" filesystem=\"vfat\"/></disks></root>";
                case "/axis-cgi/io/port.cgi":
                case "/axis-cgi/io/virtualinput.cgi":
                    var action = a["action"].Split(':');
                    Ports[(path.Contains("virtual") ? "virtual" : "port") + action[0]] = action[1];
                    return "OK";
            }
            return null;
        }

        string Ptz(Dictionary<string, string> a)
        {
            if (PtzCaps.Count == 0)
                return null;
            if (a.ContainsKey("info"))
                return string.Concat(PtzCaps.Select(c => c + "\r\n"));
            if (a.ContainsKey("query"))
                return string.Concat(Presets.Select(p => "presetposno" + p.Key + "=" + p.Value.Name + "\r\n"));
            if (a.ContainsKey("move"))
            {
                string m = a["move"];
                Pan += m.EndsWith("left") ? -10 : m.EndsWith("right") ? 10 : 0;
                Tilt += m.StartsWith("up") ? 10 : m.StartsWith("down") ? -10 : 0;
            }
            if (a.ContainsKey("zoom")) Zoom = float.Parse(a["zoom"], CultureInfo.InvariantCulture);
            if (a.ContainsKey("rzoom")) Zoom += float.Parse(a["rzoom"], CultureInfo.InvariantCulture);
            if (a.ContainsKey("pan")) Pan = float.Parse(a["pan"], CultureInfo.InvariantCulture);
            if (a.ContainsKey("tilt")) Tilt = float.Parse(a["tilt"], CultureInfo.InvariantCulture);
            if (a.ContainsKey("areazoom")) AreaZoom = a["areazoom"];
            if (a.ContainsKey("gotoserverpresetno"))
            {
                var p = Presets[int.Parse(a["gotoserverpresetno"])];
                Pan = p.Pan; Tilt = p.Tilt; Zoom = p.Zoom;
            }
            return "";
        }
    }
}
