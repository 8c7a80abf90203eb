using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;


namespace SolneDor.Base.Configuration
{
    /// <summary>
    /// Provides:
    /// <para>- Backup/restore of configuration file</para>
    /// <para>- Acquisition of default values</para>
    /// </summary>
    /// <remarks>
    /// The commandline argument can override the configuration directory:
    /// /cd="D:\SolneDorClient"
    /// </remarks>
    public static class ConfigurationManager
    {
        private static readonly ILogger Log;

        /// <summary>
        /// File can be saved like client.version.backup.xml inside the default location.
        /// If this file can be read client will use it if 'client.version.xml' is corrupt.
        /// Also we use this to save always a good config file. But we will not deserialize
        /// this file directly, because we need a 'known good config file' exact on 
        /// situation when the application crashes while saving the configuration file.
        /// </summary>
        internal const string BACKUP_FILE_EXTENSION = ".bkp";

        /// <summary>Configuration that is currently used in the system</summary>
        public static Configuration Conf;

        /// <summary>Create configuration manager instance</summary>
        static ConfigurationManager()
        {
            // The logger is assigned before Conf, so anything logged while Configuration is being
            // built finds Log already set.
            Log = LoggerFactory.GetLogger(typeof(ConfigurationManager));
            // Configuration file will be created the first time statically referenced
            Conf = new Configuration();
        }

        /// <summary>
        /// Returns the full name of the path where the SolneDor configuration files shall be.
        /// </summary>
        /// <returns>The full path as string.</returns>
        /// <remarks>
        /// Normally this name is: "ApplicationData\SolneDor\conf" but if there is an additional
        /// command line argument /cd="ApplicationData\SolneDorSecond\conf", this
        /// instance will get the second directory to save some files.
        /// </remarks>
        public static string GetDefaultFolderName()
        {
            // Only a valid /cd override is created on demand here. The default folder is not
            // created by this method. CreateDefaultFolder does that.
            if (CommandLineArguments.Current.IsConfigDirectoryValid)
            {
                if (!Directory.Exists(CommandLineArguments.Current.ConfigDirectory))
                {
                    Directory.CreateDirectory(CommandLineArguments.Current.ConfigDirectory);
                }

                return CommandLineArguments.Current.ConfigDirectory;
            }

            // For example, this gives "<LocalApplicationData>\SolneDor\conf". It is local, not
            // roaming, application data.
            return Path.Combine(
                                  Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                  "SolneDor",
                                  "conf");
        }

        /// <summary>
        /// Creates the default folder of configurations files, if it doesn't exists.
        /// </summary>
        private static void CreateDefaultFolder()
        {
            // This resolves the folder the same way as every load and save, so a /cd override is
            // honoured here too.
            DirectoryInfo info = new DirectoryInfo(GetDefaultFolderName());
            if (!info.Exists)
            {
                info.Create();
            }
        }

        /// <summary>
        /// Copies file from solnedor program files configurations folder to specific AppData folder.
        /// If a file exists, if will be overwritten.
        /// </summary>
        /// <param name="name">The name of the requested configuration file.</param>
        /// <param name="destination">The destination of the file.</param>
        /// <returns>True if file will be copied with success, false else.</returns>
        public static bool CopyDefaultFile(string name, out string destination)
        {
            // Set before the try block so the out parameter always has a value, even when an
            // exception happens early.
            destination = string.Empty;
            try
            {
                // Creation of the default folder in AppData, if it doesn't exist.
                CreateDefaultFolder();
                // Full path of source file in program folder
                string source = EnvironmentUtils.GetFileInConfDirectory(name);
                destination = Path.Combine(GetDefaultFolderName(), name);
                // Perhaps old destination file shouldn't be overwritten, but deleted
                // before File.Copy will be called to set new file attributes!
                // File.Copy does not change the files attributes, we'll have 
                // the attributes of the file we're overwriting, what the hell?!
                if(File.Exists(destination))
                {
                    // Deleting first lets the copied file take the source's attributes instead of
                    // keeping the old file's, such as read-only. If the delete fails, the error is
                    // swallowed, and File.Copy with overwrite still runs.
                    TryDeleteFile(destination);
                }
                // Copy file from program folder to working folder, overwrite an exist file.
                if (File.Exists(source))
                {
                    // When the source file is missing, nothing is copied, yet the method still
                    // returns true. By then any earlier destination file may already have been
                    // deleted.
                    File.Copy(source, destination, true);
                }
                // True means no exception was thrown, not that a file was actually copied.
                return true;
            }
            catch (Exception)
            {
                // On failure, destination may already hold the computed path, so callers should
                // use the return value rather than destination to judge success.
                return false;
            }
        }

        /// <summary>
        /// Tries to delete a file. The file must not be used by an application.
        /// </summary>
        /// <param name="pathFile">Full path to file to be deleted.</param>
        private static void TryDeleteFile(string pathFile)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(pathFile);
                if (fileInfo.Exists)
                {
                    // Clear readonly flag
                    if (fileInfo.IsReadOnly)
                    {
                        // A read-only file cannot be deleted, so the flag is cleared first.
                        File.SetAttributes(pathFile, FileAttributes.Normal);
                    }
                    // Any failure here is swallowed. The caller cannot tell whether the file is
                    // gone.
                    fileInfo.Delete();
                }
            }
            catch(Exception)
            {
                // We could not delete the file for whatever reason, but no exception
                // can be thrown here to the application.
            }
        }

        public static void SetSolneDorLocalAppData()
        {
            // This is the default when no valid log-directory override was given on the command
            // line.
            string localAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolneDor");
            if (CommandLineArguments.Current.IsLogDirectoryValid)
            {
                if (!Directory.Exists(CommandLineArguments.Current.LogDirectory))
                {
                    Directory.CreateDirectory(CommandLineArguments.Current.LogDirectory);
                }

                // The override directory is created if missing, and then replaces the default as
                // the value published in SOLNEDOR_LOCALAPPDATA.
                localAppData = CommandLineArguments.Current.LogDirectory;
            }

            // This sets an environment variable for other code to read. Nothing in this class
            // reads it back.
            EnvironmentUtils.SetEnvironmentVariable("SOLNEDOR_LOCALAPPDATA", localAppData);
        }

        /// <summary>
        /// Tries to load configuration file. In error case this method try to
        /// load the file name of the backup.
        /// </summary>
        /// <param name="fullFilename">File name to be loaded</param>
        /// <param name="conf">Configuration object reference</param>
        /// <returns></returns>
        private static bool TryLoadWithBackup(string fullFilename, out Configuration conf)
        {
            // The method starts out assuming success. Only a failure of both the main file and the
            // backup changes it to false.
            bool result = true;
            // Try to read normal config file ...
            if (!TryLoadWithoutBackup(fullFilename, out conf))
            {
                // No chance anymore to load the configuration.
                // Your could delete the configuration, or try to read the backup ...
                Log.Info(nameof(TryLoadWithBackup), "Could not read " + fullFilename + ", try backup");

                // ... and try to read the backup file:
                if (!TryLoadWithoutBackup(fullFilename + BACKUP_FILE_EXTENSION, out conf))
                {
                    // No chance anymore to load the configuration from backup.
                    // Your must delete the configuration now!
                    Log.Info(nameof(TryLoadWithBackup), "Backup is invalid");
                    // Even on failure, conf is not null. It holds the fresh default Configuration
                    // from the last failed attempt, without default shortcuts or the DirectInput
                    // translation.
                    result = false;
                }
                else
                {
                    // We read the backup file! Take this as valid backup and
                    // save it as new client.conf.xml
                    Log.Info(nameof(TryLoadWithBackup), "Backup is valid");
                    // The valid backup is written back over the unreadable main file, so the next
                    // start reads the main file directly.
                    SaveConfiguration(fullFilename, conf);
                }
            }
            // Always save the current configuration, we not not know if */client.conf.xml or
            // */client.conf.xml.bkp was ok! File will be created if it does not exist.

            // We save here the correct loaded configuration file as backup, so you must
            // delete your normal config file, the backup file will be loaded on next start!
            SaveConfiguration(fullFilename + BACKUP_FILE_EXTENSION, conf);

            // The backup is overwritten on every call, whatever the outcome. When both files
            // failed to load, this writes the default Configuration into the backup, and the old
            // backup contents are lost.
            return result;
        }

        /// <summary>
        /// Tries to load the configuration file without backup.
        /// </summary>
        /// <param name="fullFilename">Path and filename of the configuration file</param>
        /// <param name="conf">Configuration instance</param>
        /// <returns></returns>
        private static bool TryLoadWithoutBackup(string fullFilename, out Configuration conf)
        {
            // This assignment gives the out parameter its value on every path. If deserialization
            // throws, the caller receives this empty instance.
            conf = new Configuration();

            // Stream is closed!
            // Note: Auf einem USB Stick darf der Filename maximal 32 Zeichen haben,
            // sonst wird er von Windows abgeschnitten und eine FileNotFoundException
            // wird geworfen! (Windows DLL packt den langen Namen nicht auf den Stick).

            try
            {
                // The whole file is read into memory first, so the file handle is released before
                // deserializing. A slow or failing parse then never keeps the file locked.
                using (MemoryStream memStream = new MemoryStream())
                {
                    // Copy configuration file to memstream for ReadOnly:
                    byte[] buffer = File.ReadAllBytes(fullFilename);
                    memStream.Write(buffer, 0, buffer.Length);

                    // Read always from beginning
                    memStream.Seek(0, SeekOrigin.Begin);

                    // Create the XML serializer
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(Configuration));
                    // Deserialize configuration from XML stream
                    conf = (Configuration)xmlSerializer.Deserialize(memStream);
                }

                // Provide a backwards functionality for regular update
                if (conf.Installations != null && conf.Installations.Count > 0)
                {
                    // This only runs when the list has entries, because Max on an empty sequence
                    // throws.
                    int maxSortIndex = conf.Installations.Max(e => e.SortIndex);

                    // Entries with SortIndex -1 are numbered after the current maximum, in list
                    // order. For example, indices 0, 3, -1, -1 become 0, 3, 4, 5. If every entry
                    // is -1, the maximum is -1, so they become 0, 1, 2 and so on. The
                    // pre-increment is what keeps the first new index from repeating the maximum.
                    conf.Installations.FindAll(e => e.SortIndex == -1).ForEach(e => e.SortIndex = ++maxSortIndex);
                    // List.Sort is not stable, so entries that share a SortIndex may swap places
                    // relative to each other.
                    conf.Installations.Sort((e1, e2) => e1.SortIndex.CompareTo(e2.SortIndex));
                }

                // These run only after successful deserialization, so loaded data is completed or
                // translated. A failed load returns the bare default without them.
                conf.GenerateDefaultShortcuts();
                conf.TranslateDirectInputInstanceId();

                return true;
            }
            catch (Exception ex)
            {
                // FileLoadException
                // FileNotFoundException
                // UnauthorizedAccessException
                // DirectoryNotFoundException
                System.Diagnostics.Debug.WriteLine(ex.GetType().Name);
                // Any exception, including malformed XML, counts as "could not load", and the
                // caller then tries the backup.
                return false;
            }
        }

        /// <summary>
        /// Tries to load configuration file from defined file.
        /// </summary>
        /// <param name="fullFilename">File name to be loaded</param>
        /// <param name="conf">Empty configuration to be populated</param>
        /// <returns></returns>
        public static bool TryLoad(string fullFilename, out Configuration conf)
        {
            // Stream is closed!
            // Note: Auf einem USB Stick darf der Filename maximal 32 Zeichen haben,
            // sonst wird er von Windows abgeschnitten und eine FileNotFoundException
            // wird geworfen! (Windows DLL packt den langen Namen nicht auf den Stick).

            return TryLoadWithBackup(fullFilename, out conf);
        }

        /// <summary>
        /// Tries to load configuration file from default location.
        /// </summary>
        /// <param name="filename">Filename of the configuration file</param>
        /// <param name="conf">Out parameter of the loaded configuration</param>
        public static bool TryLoadLoadFromDefaultFolder(string filename, out Configuration conf)
        {
            // Loading from the default folder also runs the backup logic, so it can write both the
            // main file and its .bkp in that folder.
            return TryLoad(Path.Combine(GetDefaultFolderName(), filename), out conf);
        }

        /// <summary>
        /// Saves configuration file.
        /// </summary>
        /// <param name="fullFilename">File name to be saved</param>
        /// <param name="conf">Configuration file to be saved</param>
        private static void SaveConfiguration(string fullFilename, Configuration conf)
        {
            try
            {
                if (!File.Exists(fullFilename))
                {
                    // This makes sure the file exists. WriteAllBytes then overwrites it
                    // completely, so the empty file is never the final result unless that write
                    // fails.
                    FileStream guaranteedFile = File.Create(fullFilename);
                    guaranteedFile.Close();
                }
                using (MemoryStream memStream = new MemoryStream())
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
                    serializer.Serialize(memStream, conf);
                    // The XML is fully built in memory before the file is touched. An exception
                    // during Serialize therefore leaves the existing file unchanged. Only
                    // WriteAllBytes truncates and rewrites it.
                    File.WriteAllBytes(fullFilename, memStream.ToArray());
                }
            }
            catch (Exception ex)
            {
                // FileLoadException
                // FileNotFoundException
                // UnauthorizedAccessException
                // DirectoryNotFoundException
                // Why the exception? When Internet Explorer or an other application
                // tries to read client.conf.xml while its created two times by 
                // configuration manager the second one the system crashes violation
                // an DirectoryNotFoundException "could not find the client.conf.xml".
                // How to find/solve/test this problem?
                // - start ADInsite 
                // - start IE
                // - select "open ADInsights"
                // - select "open ADInsights2"
                // When the account is not administrator the system works.
                Log.Info(nameof(SaveConfiguration), "Exception saving configuration to " + fullFilename + ": " + ex.GetType().Name);
            }
        }

        /// <summary>
        /// Saves configuration file.
        /// </summary>
        /// <param name="fullFilename">File name to be saved</param>
        /// <param name="conf">Configuration file to be saved</param>
        public static void Save(string fullFilename, Configuration conf)
        {
            // Note: Auf einem USB Stick darf der Filename maximal 32 Zeichen haben,
            // sonst wird er von Windows abgeschnitten und eine FileNotFoundException 
            // wird geworfen! (Windows DLL packt den langen Namen nicht auf den Stick).

            try
            {
                // Sort installations via sort index
                if (conf.Installations != null && conf.Installations.Count > 0)
                {
                    int maxSortIndex = conf.Installations.Max(e => e.SortIndex);

                    // This uses the same numbering as on load, so installations added at runtime
                    // with -1 are written to disk with real indices, in sorted order.
                    conf.Installations.FindAll(e => e.SortIndex == -1).ForEach(e => e.SortIndex = ++maxSortIndex);
                    conf.Installations.Sort((e1, e2) => e1.SortIndex.CompareTo(e2.SortIndex));
                }

                // SaveConfiguration catches its own exceptions. The outer catch here mainly covers
                // failures in the sorting step.
                SaveConfiguration(fullFilename, conf);
            }
            catch (Exception ex)
            {
                // FileLoadException
                // FileNotFoundException
                // UnauthorizedAccessException
                // DirectoryNotFoundException
                Log.Info(nameof(Save), "Exception saving configuration to " + fullFilename + ": " + ex.GetType().Name);
            }
        }

        /// <summary>
        /// Saves configuration file to default location.
        /// </summary>
        /// <param name="conf">Configuration to be saved</param>
        public static void Save(Configuration conf)
        {
            // The default file name is fixed here. Loading from the default folder must use the
            // same name to read back what is saved.
            SaveToDefaultFolder("client.conf.xml", conf);
        }

        /// <summary>
        /// Saves the configuration file in the default location.
        /// </summary>
        /// <param name="filename">Filename of configuration</param>
        /// <param name="conf">Configuration instance to be saved</param>
        public static void SaveToDefaultFolder(string filename, Configuration conf)
        {
            // Any command-line directory override applies to this path as well.
            Save(Path.Combine(GetDefaultFolderName(), filename), conf);
        }
    }
}
