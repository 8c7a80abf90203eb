/*
 * Produces the metadata the update server publishes for an update directory, plus helpers for
 * client version strings. BuildUpdateInformation zips the ISSetupPrerequisites folder, reads
 * ProductVersion from the named MSI through the Windows Installer COM interfaces, then hashes
 * every top-level file with ComputeMd5Sum. File listing and hashing go through the injected
 * IFileSystem, while the zip and MSI steps use the disk directly. The version helpers cut client
 * versions to three parts and pick the highest licensed version.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Security.Cryptography;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.UpdateServer;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;
using System.Runtime.InteropServices;
using WindowsInstaller;

namespace SolneDor.UpdateServerImpl.Helper
{
    
    public static class FileInformationHandler
    {
        /// <summary>
        /// Gets a logger instance for this class.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(FileInformationHandler));

        public static UpdateInformation BuildUpdateInformation(String directory, IFileSystem fileSystem, string msiFilename)
        {
            var updateInformation = new UpdateInformation { Path = directory, UpdateDateTime = new DateTime() };

            // A null or blank directory skips all work and returns an object holding only Path and
            // a default DateTime; Version and Md5sum stay unset.
            if (!string.IsNullOrWhiteSpace(updateInformation.Path))
            {
                // Build zip of ISSetupPrerequisites directory
                var zip = new FastZip();

                // The zip is built only when the zip library setup reports OK; otherwise the step
                // is skipped without logging. It recurses into subfolders, and the empty filters
                // include every file.
                if (ZipUtils.SetupZiplib() == Error.OK)
                {
                    zip.CreateZip(FileUtils.CombinePath(updateInformation.Path, "ISSetupPrerequisites.zip"), FileUtils.CombinePath(updateInformation.Path, "ISSetupPrerequisites"), true, "", "");
                }

                try
                {
                    // The installer object is created late-bound from its ProgID, so OpenDatabase
                    // is resolved at run time; open mode 0 is read-only.
                    Type type = Type.GetTypeFromProgID("WindowsInstaller.Installer");
                    dynamic installer = Activator.CreateInstance(type);

                    // msiFilename is appended without a separator, so Path must end with one, as
                    // the factory's directories do.
                    Database database = installer.OpenDatabase(updateInformation.Path + msiFilename, 0);

                    string sql = "SELECT `Value` FROM `Property` WHERE `Property` = 'ProductVersion'";
                    View view = database.OpenView(sql);

                    view.Execute(null);

                    Record record = view.Fetch();
                    // Fetch gives null when the MSI has no ProductVersion row, and Version then
                    // stays unset.
                    if (record != null)
                    {
                        // Field 1 is the first selected column, which holds the Value of the
                        // property.
                        updateInformation.Version = record[1];

                        Marshal.FinalReleaseComObject(record);
                    }
                    else
                    {
                        view.Close();
                        Marshal.FinalReleaseComObject(view);
                        Marshal.FinalReleaseComObject(database);
                    }



                    view.Close();
                    Marshal.FinalReleaseComObject(view);

                    try
                    {
                        Marshal.FinalReleaseComObject(database);
                    }
                    catch (Exception e)
                    {
                        Log.Error("UpdateDownloadFinished", " Exception occured: " + e.Message);
                    }



                }
                catch (Exception e)
                {
                    // Any COM failure is only logged, so hashing still runs and the result simply
                    // lacks a version.
                    Log.Error("UpdateDownloadFinished", " Exception occured: " + e.Message);
                }

                // Only files directly in the folder are listed, which includes the zip just
                // written and the MSI itself.
                var files = fileSystem.Directory.GetFiles(updateInformation.Path);
                var md5Sums = new List<String>();

                foreach (var file in files)
                {
                    var fileInfo = fileSystem.FileInfo.FromFileName(file);

                    if (fileInfo.Exists)
                    {

                        var md5Sum = ComputeMd5Sum(fileInfo.FullName, fileSystem);
                        // Each entry is the 32-digit lowercase hex hash, then a semicolon, then
                        // the bare file name.
                        md5Sums.Add(md5Sum + ";" + fileInfo.Name);
                    }
                }

                updateInformation.Md5sum = md5Sums.ToArray();
            }

            return updateInformation;
        }

        public static List<String> GetVersionsForPatches(List<ClientInformation> clientInformations)
        {
            List<String> versions = new List<string>();

            foreach (ClientInformation clientInformation in clientInformations)
            {
                // Null entries and clients without an installed version are skipped.
                String installedSolneDorVersion = clientInformation?.InstalledSolneDorVersion;
                if (installedSolneDorVersion != null)
                {
                    var version = installedSolneDorVersion.Split('_')[0];
                    if (version.Split('.').Length == 4)
                    {
                        version = version.Split('.')[0] + "." + version.Split('.')[1] + "." + version.Split('.')[2];
                    }
                    if (!versions.Contains(version))
                    {
                        versions.Add(version);
                    }
                }
            }
            return versions;
        }

        public static void RemoveSecurityFlagFromFile(IFileInfo info)
        {
            if (info != null && info.Exists)
            {
                try
                {
                    // Names containing cmd metacharacters are refused, because the name is spliced
                    // into a cmd command line below.
                    if (info.Name.IndexOfAny(new[] { '"', '&', '|', '<', '>', '^', '%' }) >= 0)
                    {
                        Log.Error("RemoveSecurityFlagFromFile", " Invalid file name: " + info.Name);
                        return;
                    }

                    Process process = new Process();
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = false;
                    process.StartInfo.CreateNoWindow = true;
                    // A missing directory throws here and lands in the catch below, so it is only
                    // logged.
                    process.StartInfo.WorkingDirectory = info.DirectoryName ?? throw new InvalidOperationException(
                    	"DirectoryName is " + info.DirectoryName);
                    // Redirecting echo output into the Zone.Identifier alternate data stream
                    // overwrites the mark Windows places on downloaded files.
                    process.StartInfo.FileName = "cmd";

                    // use "echo.>" instead of type nul because later powershell was also deleting ":Zone.Identifier:$DATA" beside ":Zone.Identifier"
                    process.StartInfo.Arguments = "/c \"echo.>" + info.Name + ":Zone.Identifier\"";

                    process.Start();
                    process.WaitForExit();
                    process.Close();
                    process.Dispose();
                }
                catch (Exception e)
                {
                    Log.Error("RemoveSecurityFlagFromFile", " Exception occured: " + e.Message);
                }
            }
        }
        
        /// <summary>
        /// Returns the highest of the given version and every client's licensed version. Clients
        /// without a licensed version are ignored, and an empty list returns version unchanged.
        /// </summary>
        public static String GetVersionString(List<ClientInformation> clientInformations, String version)
        {
            foreach (ClientInformation item in clientInformations)
            {
                if (item?.SolneDorVersionInLicense != null && !string.IsNullOrWhiteSpace(item.SolneDorVersionInLicense))
                {
                    version = GetVersion(version, item);
                }
            }

            return version;
        }

        private static string GetVersion(string version, ClientInformation item)
        {
            var tmpVersion = item.SolneDorVersionInLicense;
            var licenseSplitted = tmpVersion.Split('.');
            var versionSplitted = version.Split('.');

            // Compares the first three dotted parts as integers, major first. With version "5.1.9"
            // and license "5.2.0", the majors tie, 2 beats 1, and "5.2.0" is taken; a full tie
            // keeps version. A non-numeric part throws FormatException to the caller.
            if (Convert.ToInt32(licenseSplitted[0]) > Convert.ToInt32(versionSplitted[0]))
            {
                version = tmpVersion;
            }
            else if (Convert.ToInt32(licenseSplitted[0]) == Convert.ToInt32(versionSplitted[0]))
            {
                if (Convert.ToInt32(licenseSplitted[1]) > Convert.ToInt32(versionSplitted[1]))
                {
                    version = tmpVersion;
                }
                else if (Convert.ToInt32(licenseSplitted[1]) == Convert.ToInt32(versionSplitted[1]))
                {
                    if (Convert.ToInt32(licenseSplitted[2]) > Convert.ToInt32(versionSplitted[2]))
                    {
                        version = tmpVersion;
                    }
                }
            }

            return version;
        }

        public static T ReadXmlFile<T>(String file, IFileSystem fileSystem) where T : class
        {
            Log.Info("ReadXmlFile", "open " + file);
            var xmlSerializer = new XmlSerializer(typeof(T));

            var reader = fileSystem.File.Open(file, FileMode.Open);
            var result = (T)xmlSerializer.Deserialize(reader);
            reader.Close();
            return (result);
        }

        public static string ComputeMd5Sum(string file, IFileSystem fileSystem)
        {
            var stream = fileSystem.File.OpenRead(file);
            var md5 = new MD5CryptoServiceProvider();
            var checkSum = md5.ComputeHash(stream);
            stream.Close();
            // BitConverter gives "AB-CD-..."; removing the dashes and lowering the case yields the
            // 32-character hex form used in the Md5sum entries.
            return BitConverter.ToString(checkSum).Replace("-", String.Empty).ToLower();
        }
    }
}
