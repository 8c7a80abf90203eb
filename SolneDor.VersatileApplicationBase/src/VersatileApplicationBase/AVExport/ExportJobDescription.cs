/*
 * Reads and writes export job files that hold an alarm scenario id, a camera id and a start and
 * stop media time as bare XML elements. Load accepts such a file with or without an XML
 * declaration and an ExportJob wrapper. It strips both, wraps the rest in a root element named
 * after this class and deserializes it with XmlSerializer. Store writes the bare elements that
 * Load accepts. The fields inherited from BlockingJob are excluded from XML.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    public class ExportJobDescription : BlockingJob
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ExportJobDescription));

        public long AlarmScenarioID = -1;
        public long CameraID = -1;

        /// <summary>
        /// The file uses the element names StartTimestamp and StopTimestamp, not the field names.
        /// </summary>
        [XmlElement("StartTimestamp")]
        public long MediaTimeStart = -1;
        [XmlElement("StopTimestamp")]
        public long MediaTimeStop = -1;

        /// <summary>
        /// Returns null instead of throwing when the file cannot be read, cannot be deserialized,
        /// or has a start that is not before the stop. An IOException gets one retry after a
        /// one-second pause; any other read error gives up at once.
        /// </summary>
        public static ExportJobDescription Load(string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ExportJobDescription));
            MemoryStream ms = new MemoryStream();

            byte[] data;
            try
            {
                data = FileUtils.ReadFile(filename);
            }
            catch (IOException e)
            {
                Log.Info("Load",
                               "Cannot read file because of IOException, retry in 1 second (" +
                               e.Message + ")");
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                try
                {
                    data = FileUtils.ReadFile(filename);
                }
                catch (Exception retryError)
                {
                    Log.Error("Load", "Still cannot read file " + filename + ", giving up");
                    Log.Error("Load", retryError.GetType().Name + ": " + retryError.Message);
                    return null;
                }
            }
            catch (Exception e)
            {
                Log.Error("Load", "Cannot read file " + filename + " " + e);
                return null;
            }

            // remove xml deklaration header etc.
            string dataStr = Encoding.UTF8.GetString(data).Trim();

            // Only this exact declaration text is removed, and the remainder is trimmed at the
            // front so the wrapper check below can match. The ExportJob start and end tags are
            // each removed separately, when present.
            string s = @"<?xml version=""1.0"" encoding=""UTF-8""?>";
            if (dataStr.StartsWith(s, StringComparison.Ordinal))
                dataStr = dataStr.Substring(s.Length, dataStr.Length - s.Length).TrimStart();
            s = @"<ExportJob>";
            if (dataStr.StartsWith(s, StringComparison.Ordinal))
                dataStr = dataStr.Substring(s.Length, dataStr.Length - s.Length);
            s = @"</ExportJob>";
            if (dataStr.EndsWith(s, StringComparison.Ordinal))
                dataStr = dataStr.Substring(0, dataStr.Length - s.Length);
            data = Encoding.UTF8.GetBytes(dataStr);

            // The header supplies the declaration and the root element the serializer expects; the
            // stream is rewound so Deserialize reads from the beginning.
            ms.Write(HeaderBytes, 0, HeaderBytes.Length);
            ms.Write(data, 0, data.Length);
            ms.Write(FooterBytes, 0, FooterBytes.Length);
            ms.Flush();
            ms.Seek(0, SeekOrigin.Begin);

            ExportJobDescription job;

            try
            {
                job = (ExportJobDescription) serializer.Deserialize(ms);
            }
            catch (Exception e)
            {
                Log.Error("Load", " Cannot deserialize ExportJobDescription " + e);
                job = null;
            }
            finally
            {
                ms.Close();
            }

            if (job != null)
            {
                // Equal times count as invalid too: a start of 500 with a stop of 500 makes Load
                // return null.
                if (job.MediaTimeStart >= job.MediaTimeStop)
                {
                    Log.Error("Load", string.Format("Cannot deserialize job file, start >= stop: {0} >= {1}", job.MediaTimeStart, job.MediaTimeStop));
                    job = null;
                }
            }
            return job;
        }

        /// <summary>
        /// Writes one element per line with no declaration or root, which is the shape Load
        /// expects. It returns true whenever File.WriteAllText does not throw; a write error
        /// reaches the caller.
        /// </summary>
        public bool Store(string filename)
        {
            StringBuilder conf = new StringBuilder();

            conf.AppendFormat(@"<AlarmScenarioID>{0}</AlarmScenarioID>", AlarmScenarioID.ToString().ToLower());
            conf.Append(Environment.NewLine);

            conf.AppendFormat(@"<CameraID>{0}</CameraID>", CameraID);
            conf.Append(Environment.NewLine);

            conf.AppendFormat(@"<StartTimestamp>{0}</StartTimestamp>", MediaTimeStart);
            conf.Append(Environment.NewLine);

            conf.AppendFormat(@"<StopTimestamp>{0}</StopTimestamp>", MediaTimeStop);
            conf.Append(Environment.NewLine);

            File.WriteAllText(filename, conf.ToString());
            return true;
        }

        static readonly byte[] HeaderBytes;
        static readonly byte[] FooterBytes;

        /// <summary>
        /// Runs once for the type. The header is an XML declaration plus an opening
        /// ExportJobDescription root with the standard xsi and xsd namespace declarations, and the
        /// footer closes that root. Both are kept as UTF-8 bytes for every Load.
        /// </summary>
        static ExportJobDescription()
        {
            string header = @"<?xml version=""1.0""?>" + "\n" +
                                                         @"<" + typeof (ExportJobDescription).Name +
                                                         @" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">" +
                                                         "\n";
            string footer = @"</" + typeof (ExportJobDescription).Name + ">";
            HeaderBytes = StringUtils.StringToByteArrayUTF8(header);
            FooterBytes = StringUtils.StringToByteArrayUTF8(footer);
        }
    }
}
