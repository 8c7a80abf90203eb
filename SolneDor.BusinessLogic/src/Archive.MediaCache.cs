/*
 * Stores media blobs as files named by media ID under a base directory, and reads, timestamps or
 * deletes the newest file found for an ID. Setting BasePath creates the directory, and every path
 * is built from it, so it must be assigned before the other methods run. Writes take the extension
 * from the caller, while the other operations find the file by pattern through GetFullFilename.
 * File system exceptions are caught and logged by type name, then reported as an error code, -1 or
 * an empty array instead of being thrown.
 */
using System;
using System.IO;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.BusinessLogic
{
    public class FileSystemMediaCache : IMediaCache
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(FileSystemMediaCache));

        private string _basePathProperty;

        /// <summary>
        /// Returns the base path.
        /// </summary>
        public string GetBasePath()
        {
            return BasePath;
        }
        public string BasePath
        {
            get
            {
                return _basePathProperty;
            }
            set
            {
                _basePathProperty = value;
                // The field is assigned before this call because CreateBasePath reads it, and
                // creating the directory here lets Set write without checking for it.
                CreateBasePath();
            }
        }

        private void CreateBasePath()
        {
            if (!Directory.Exists(_basePathProperty))
            {
                Directory.CreateDirectory(_basePathProperty);
            }
            // Logged whether or not the directory was newly created.
            Log.Info("CreateBasePath", BasePath);
        }

        public Error Set(long mediaID, byte[] data, string fileExtension)
        {
            Error error = Error.OK;
            string fullFilename = BuildFullFilename(mediaID, fileExtension);
            try
            {
                File.WriteAllBytes(fullFilename, data);
            }
            catch (Exception ex)
            {
                // Only the exception type name is logged; the caller gets a generic media cache
                // error.
                error = new Error(ErrorCode.RPL_MEDIACACHE_ERROR);
                Log.Info("Set", "Exception writing  " + fullFilename + ": " + ex.GetType().Name);
            }
            return error;
        }

        private string BuildFullFilename(long mediaID, string extension)
        {
            // For mediaID 42 with extension "jpg" or ".jpg" the result is BasePath/42.jpg; a null,
            // empty or whitespace extension leaves BasePath/42.
            string result = Path.Combine(
                BasePath,
                mediaID.ToString());

            if (!string.IsNullOrWhiteSpace(extension))
            {
                if (extension.StartsWith(".", StringComparison.Ordinal))
                {
                    result += extension;
                }
                else
                {
                    result += "." + extension;
                }
            }
            return result;
        }

        public bool Exists(long mediaID)
        {
            // When no file matches, the path is empty and File.Exists returns false.
            string fullFilename = GetFullFilename(mediaID);
            return File.Exists(fullFilename);
        }

        public string GetFullFilename(long mediaID)
        {
            // media file can have different file extensions; find the most recent media file with any extension
            DirectoryInfo di = new DirectoryInfo(BasePath);
            string fullFilename = string.Empty;
            DateTime last = DateTime.MinValue;
            // The pattern "42.*" matches files for ID 42 with any extension; because the
            // comparison below is strict, the first file enumerated wins when write times tie, and
            // the result stays empty when nothing matches.
            foreach(var file in di.GetFiles(mediaID.ToString() + ".*"))
            {
                DateTime lastWrite = File.GetLastWriteTime(file.FullName);
                if (lastWrite > last)
                {
                    last = lastWrite;
                    fullFilename = file.FullName;
                }
            }
            return fullFilename;
        }

        public long GetTimeStamp(long mediaID)
        {
            long result;
            string fullFilename = GetFullFilename(mediaID);
            try
            {
                DateTime lastWriteTimeUtc = File.GetLastWriteTime(fullFilename);
                result = TimeConversion.DateTimeToLong(lastWriteTimeUtc);
            }
            catch (Exception ex)
            {
                // -1 marks a timestamp that could not be read.
                result = -1L;
                Log.Info("GetTimeStamp", "Exception reading  " + fullFilename + ": " + ex.GetType().Name);
            }
            return result;
        }

        public byte[] GetData(long mediaID)
        {
            // Stays empty when the read fails, including when no file exists for the ID.
            byte[] data = Array.Empty<byte>();
            string fullFilename = GetFullFilename(mediaID);
            try
            {
                data = File.ReadAllBytes(fullFilename);
            }
            catch (Exception ex)
            {
                Log.Info("GetData", "Exception reading  " + fullFilename + ": " + ex.GetType().Name);
            }
            return data;
        }

        public Error Delete(long mediaID)
        {
            Error error = Error.OK;
            // A missing file yields an empty path, which File.Delete rejects, so that case comes
            // back as an error.
            string fullFilename = GetFullFilename(mediaID);
            try
            {
                File.Delete(fullFilename);
            }
            catch (Exception ex)
            {
                error = new Error(ErrorCode.RPL_MEDIACACHE_ERROR);
                Log.Info("Delete", "Exception deleting  " + fullFilename + ": " + ex.GetType().Name);
            }
            return error;
        }
    }
}
