/*
 * Reads and writes an export job file that holds an alarm scenario, a camera, and a start and a
 * stop media timestamp. Store writes only the inner elements. Load strips an optional XML
 * declaration and an ExportJob wrapper, wraps what remains in a root element named after this
 * class, and lets XmlSerializer fill the object, so both files written by Store and wrapped files
 * load. Load returns null instead of throwing when the file cannot be read or parsed, or when its
 * start is not before its stop.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public class ExportJobDescription : BlockingJob
    {
        private static readonly SolneDor.Base.Logger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(ExportJobDescription));

        public long AlarmScenarioID = -1;
        public long CameraID = -1; // main camera of scenario
        /// <summary>
        /// Maps the field to the StartTimestamp element that Store writes; the stop field below is
        /// mapped the same way.
        /// </summary>
        [XmlElement("StartTimestamp")]
        public long MediaTimeStart = -1; // "00D9CC35" would be 00:14:48.341
        [XmlElement("StopTimestamp")]
        public long MediaTimeStop = -1; // "00DDAAA7" would be 00:15:13.665

        private static byte[] HeaderBytes;
        private static byte[] FooterBytes;

        /// <summary>
        /// Builds the header and footer once. The root element name comes from the class name, so
        /// it matches what XmlSerializer expects for this type.
        /// </summary>
        static ExportJobDescription()
        {
            string header = string.Format("<?xml version=\"1.0\"?>\n<{0} xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n", typeof(ExportJobDescription).Name);
            string footer = string.Format("</{0}>", typeof(ExportJobDescription).Name);
            HeaderBytes = SolneDor.Base.StringUtils.StringToByteArrayUTF8(header);
            FooterBytes = SolneDor.Base.StringUtils.StringToByteArrayUTF8(footer);
        }

        public static ExportJobDescription Load(string filename)
        {
            XmlSerializer Serializer = new XmlSerializer(typeof(ExportJobDescription));

            // Explicitly add header and footer tag
            MemoryStream MemStream = new MemoryStream();
            byte[] readBytes;
            // An IOException gets one retry after a one-second pause. Any other read error, or a
            // second failure, returns null.
            try
            {
                readBytes = SolneDor.Base.FileUtils.ReadFile(filename);
            }
            catch (IOException e)
            {
                Log.Info("Load", "Cannot read file because of IOException, retry in 1 second (" + e.Message + ")");

                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));

                try
                {
                    readBytes = SolneDor.Base.FileUtils.ReadFile(filename);
                }
                catch (Exception ex)
                {
                    Log.Error("Load", "Still cannot read file " + filename + ", giving up");
                    Log.Error("Load", ex.GetType().Name + ": " + ex.Message);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Load", "Cannot read file " + filename + " " + ex);
                return null;
            }

            // The content is trimmed first so trailing whitespace cannot defeat the end check for
            // the closing wrapper. The declaration is removed only when it matches exactly,
            // including the UTF-8 encoding attribute, because a second declaration after the
            // header would not parse.
            string sFileContent = System.Text.Encoding.UTF8.GetString(readBytes).Trim();
            string prefix = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
            if (sFileContent.StartsWith(prefix))
            {
                sFileContent = sFileContent.Substring(prefix.Length, sFileContent.Length - prefix.Length).TrimStart();
            }
            prefix = "<ExportJob>";
            if (sFileContent.StartsWith(prefix))
            {
                sFileContent = sFileContent.Substring(prefix.Length, sFileContent.Length - prefix.Length);
            }
            prefix = "</ExportJob>";
            if (sFileContent.EndsWith(prefix))
            {
                sFileContent = sFileContent.Substring(0, sFileContent.Length - prefix.Length);
            }
            readBytes = System.Text.Encoding.UTF8.GetBytes(sFileContent);




            MemStream.Write(HeaderBytes, 0, HeaderBytes.Length);
            MemStream.Write(readBytes, 0, readBytes.Length);
            MemStream.Write(FooterBytes, 0, FooterBytes.Length);
            MemStream.Flush();
            MemStream.Seek(0L, SeekOrigin.Begin);

            // Deserialize
            ExportJobDescription Result;
            try
            {
                Result = (ExportJobDescription)Serializer.Deserialize(MemStream);
            }
            catch (Exception e)
            {
                Log.Error("Load", " Cannot deserialize ExportJobDescription " + e);
                Result = null;
            }
            finally
            {
                if (MemStream != null)
                {
                    MemStream.Close();
                    MemStream = null;
                }
            }

            // Validate input
            if (Result != null && Result.MediaTimeStart >= Result.MediaTimeStop)
            {
                // Equal times are rejected as well as reversed ones; for example, start 500 and
                // stop 500 give null.
                Log.Error("Load", String.Format("Cannot deserialize job file, start >= stop: {0} >= {1}", Result.MediaTimeStart, Result.MediaTimeStop));
                Result = null;
            }

            return Result;
        }

        /// <summary>
        /// Writes the four elements without a declaration or root element and relies on Load to add
        /// them. The file is overwritten, and an I/O failure propagates instead of returning false,
        /// so the result is always true when the method returns.
        /// </summary>
        public bool Store(string filename)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<AlarmScenarioID>{0}</AlarmScenarioID>", AlarmScenarioID.ToString().ToLower());
            sb.Append(System.Environment.NewLine);
            sb.AppendFormat("<CameraID>{0}</CameraID>", CameraID);
            sb.Append(System.Environment.NewLine);
            sb.AppendFormat("<StartTimestamp>{0}</StartTimestamp>", MediaTimeStart);
            sb.Append(System.Environment.NewLine);
            sb.AppendFormat("<StopTimestamp>{0}</StopTimestamp>", MediaTimeStop);
            sb.Append(System.Environment.NewLine);

            File.WriteAllText(filename, sb.ToString());

            return true;
        }
    }
}
