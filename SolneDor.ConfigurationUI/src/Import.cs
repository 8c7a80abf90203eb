/*
 * Reads a hardware inventory file into a Configuration, choosing the parser by file extension:
 * comma-separated text or XML. Each parser builds VideoServer objects with their VideoSource lists
 * and keeps only servers whose IsComplete passes. A configuration is returned only if
 * Configuration.IsComplete passes, which needs a known type and at least one server. Any exception
 * during parsing is logged as a warning, and the caller gets null, the same result as an empty or
 * unusable file.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// This class imports a file and returns a configuration, that could be valid or not. 
    /// </summary>
    public class Import
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(Import));

        /// <summary>
        /// Checks which extension the file has and redirects to the call to appropriate import lib.
        /// 
        /// csv => Milestone + Others...
        /// xml => Milestone + Others...
        /// </summary>
        /// <param name="fileName">complete path with file extension</param>
        /// <returns>null, if file can not be imported</returns>
        public static Configuration ImportFile(string fileName)
        {
            // The extension is lowercased, so ".CSV" matches ".csv". A name without an extension
            // yields an empty string and falls to the default branch, while a null name makes
            // Path.GetExtension return null and the ToLower call throw, outside any try.
            switch (Path.GetExtension(fileName).ToLower().ToLower())
            {
                case ".csv":
                    return ImportCSVFile(fileName);

                case ".xml":
                    return ImportXMLFile(fileName);

                default: return null;
            }
        }

        /// <summary>
        /// Redirects the import of all csv configuration files to the configuration type specific handler.
        /// </summary>
        /// <param name="csvFileName">complete path with file extension</param>
        /// <returns>null, if file can not be imported</returns>
        private static Configuration ImportCSVFile(string csvFileName)
        {
            return MilestoneCSV(csvFileName);
        }

        /// <summary>
        /// Redirects the import of all xml configuration files to the configuration type specific handler.
        /// </summary>
        /// <param name="xmlFileName">complete path with file extension</param>
        /// <returns>null, if file can not be imported</returns>
        private static Configuration ImportXMLFile(string xmlFileName)
        {
            return MilestoneXML(xmlFileName);
        }

        #region Milestone

        /// <summary>
        /// Imports a a file, which has been created with the Milestone Hardware Inventory to a configuration, that could be valid or not.
        /// </summary>
        /// <param name="csvFileName">complete path with file extension</param>
        /// <returns>null, if file can not be imported</returns>
        private static Configuration MilestoneCSV(string csvFileName)
        {
            try
            {
                Configuration configuration = new Configuration();
                // The type is set first so the type half of Configuration.IsComplete passes, and
                // only the server count decides the result.
                configuration.Type = ConfigurationType.Milestone;

                // A plain split on commas, so every field keeps its text exactly, surrounding
                // quotes included.
                Char csvDelimiter = ',';
                Dictionary<string, int> columns = new Dictionary<string, int>();
                // The whole file is read at once, and a missing or unreadable file throws into the
                // catch below, which returns null.
                string[] lines = File.ReadAllLines(csvFileName);
                foreach (string line in lines)
                {
                    if (String.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    // The first line that contains both header names becomes the column map. Rows
                    // before it find an empty map, so their servers get no name, fail IsComplete
                    // and are dropped. A later line that looks like a header is treated as data.
                    if (line.Contains("IPAddress") && line.Contains("DisplayName") && columns.Count == 0)
                    {
                        //collumns
                        string[] splitted = line.Split(new Char[] { csvDelimiter });
                        for (int i = 0; i < splitted.Length; i++)
                        {
                            // A header that repeats a column name makes Dictionary.Add throw, and
                            // the whole import returns null.
                            columns.Add(splitted[i], i);
                        }
                    }
                    else
                    {
                        //contend
                        VideoServer videoServer = new VideoServer(true);
                        string[] splitted = line.Split(new Char[] { csvDelimiter });

                        // Each mapped column copies the field at its index into the server. For
                        // example, with the header "DisplayName,IPAddress,MAC" and the row
                        // "A,B,C", Name becomes A, IP becomes B and MAC becomes C. A row with
                        // fewer fields than a mapped index throws, and that fails the whole file
                        // rather than just the row.
                        foreach (KeyValuePair<string, int> column in columns)
                        {
                            switch (column.Key)
                            {
                                case "DisplayName":
                                    videoServer.Name = splitted[column.Value];
                                    break;
                                case "MAC":
                                    videoServer.MAC = splitted[column.Value];
                                    break;
                                case "IPAddress":
                                    videoServer.IP = splitted[column.Value];
                                    break;
                                case "UserName":
                                    videoServer.UserName = splitted[column.Value];
                                    break;
                                case "Password":
                                    videoServer.Password = splitted[column.Value];
                                    break;
                                case "DriverName":
                                    videoServer.Manufacturer = splitted[column.Value];
                                    // The driver name fills both Manufacturer and Type.
                                    videoServer.Type = splitted[column.Value];
                                    break;
                                default:
                                    break;
                            }
                        }

                        // A text-based server always gets exactly one source named "Dummy", so its
                        // completeness depends only on Name and IP.
                        VideoSource videoSource = new VideoSource();
                        videoSource.Name = "Dummy";
                        videoServer.VideoSources.Add(videoSource);

                        if (videoServer.IsComplete())
                        {
                            configuration.VideoServers.Add(videoServer);
                        }
                    }
                }

                // If no row produced a complete server, null is returned even though parsing
                // succeeded.
                if (configuration.IsComplete())
                {
                    return configuration;
                }
            }
            catch (Exception ex)
            {
                // The warning holds only the file name and the exception message.
                Log.Warn("MilestoneCSV", "couldn't parse the csv-file \"" + csvFileName + "\". Exception: " + ex.Message);
            }
            return null;
        }

        private static Configuration MilestoneXML(string xmlFileName)
        {
            try
            {
                Configuration configuration = new Configuration();
                configuration.Type = ConfigurationType.Milestone;

                XmlDocument doc = new XmlDocument();
                // With no resolver, the document does not load external resources that it
                // references.
                doc.XmlResolver = null;
                doc.Load(xmlFileName);

                // Only direct children of the root element named exactly "Devices" are read, and
                // each child of such an element is one device. Several "Devices" sections all add
                // to the same configuration.
                foreach (XmlNode head in doc.DocumentElement.ChildNodes)
                {
                    if (head.Name.Equals("Devices"))
                    {
                        foreach (XmlNode device in head.ChildNodes)
                        {
                            // XML servers are created with false and have no password case, so
                            // Password stays empty.
                            VideoServer videoServer = new VideoServer(false);

                            foreach (XmlNode content in device.ChildNodes)
                            {
                                // Child nodes are matched by name, and nodes such as comments or
                                // text fall to the default branch.
                                string name = content.Name;
                                switch (name)
                                {
                                    case "DisplayName":
                                        videoServer.Name = content.InnerText;
                                        break;
                                    case "MAC":
                                        videoServer.MAC = content.InnerText;
                                        break;
                                    case "IPAddress":
                                        videoServer.IP = content.InnerText;
                                        break;
                                    case "UserName":
                                        videoServer.UserName = content.InnerText;
                                        break;
                                    case "DriverName":
                                        videoServer.Manufacturer = content.InnerText;
                                        videoServer.Type = content.InnerText;
                                        break;
                                    // Each child of "Cameras" becomes one source, named by its
                                    // "DisplayName" child. Sources without a name are dropped, so
                                    // a device with no named camera fails IsComplete.
                                    case "Cameras":
                                        foreach (XmlNode camera in content.ChildNodes)
                                        {
                                            VideoSource videoSource = new VideoSource();
                                            foreach (XmlNode child in camera.ChildNodes)
                                            {
                                                name = child.Name;
                                                switch (name)
                                                {
                                                    case "DisplayName":
                                                        videoSource.Name = child.InnerText;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }

                                            if (videoSource.IsComplete())
                                            {
                                                videoServer.VideoSources.Add(videoSource);
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // A device is kept only with a non-blank name, a non-blank IP and at
                            // least one named camera.
                            if (videoServer.IsComplete())
                            {
                                configuration.VideoServers.Add(videoServer);
                            }
                        }
                    }
                }

                // If no device passed, null is returned, the same result as a parse error.
                if (configuration.IsComplete())
                {
                    return configuration;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("MilestoneXML", "couldn't parse the xml-file \"" + xmlFileName + "\". Exception: " + ex.Message);
            }
            return null;
        }

        #endregion
    }
}
