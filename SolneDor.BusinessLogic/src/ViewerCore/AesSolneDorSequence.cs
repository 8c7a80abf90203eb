/*
 * Opens an AES-encrypted sequence directory and checks a password against it. Init confirms that
 * the directory, its required files and at least one image subdirectory exist, then reads the
 * salt. CheckPass derives a key from the password and salt with PBKDF2 and tests it by parsing the
 * secondary index, info and source entity files, plus the server entity and events files when they
 * exist. Each parse override reads the whole file, decrypts it with an IV carried at the start of
 * the data, decompresses it unless it is the info file, and hands the plain bytes to the matching
 * parser. The key is kept in _key and shared by every parse, so Init must succeed before
 * CheckPass, and CheckPass must run before the parse overrides are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Abstractions;
using SolneDor.Base;
using SolneDor.Base.Cryptography;
using SolneDor.BusinessLogic.HeavyweightEvents;
using Org.BouncyCastle.Crypto.Parameters;
using Range = SolneDor.Base.Range;

namespace SolneDor.BusinessLogic.ViewerCore
{
    /// <summary>
    /// This class has been designed to retrieve images from SOLNEDOR ISS .tile files
    /// that have been encrypted with AES
    /// </summary>
    public class AesSolneDorSequence : SolneDorSequence
    {
        #region Constructor
        public AesSolneDorSequence(IFileSystem fileSystem) : base(fileSystem)
        {
        }
        #endregion

        public override bool CheckPass(string pass)
        {
            bool isValid;

            try
            {
                Pbkdf2KeyGenerator keyGenerator = new Pbkdf2KeyGenerator();
                // The key is replaced on every call, even when the password later proves wrong, so
                // GetPasswordInfo always returns the key from the most recent attempt.
                _key = keyGenerator.CreateKey(pass, _salt);

                // The chained && stops at the first parse that returns false, so later files are
                // not read; any exception from decryption, decompression or parsing is caught
                // below and makes the result false.
                isValid = ParseSecondaryIndexFile();
                isValid = isValid && ParseInfoFile();
                isValid = isValid && ParseSourceEntityFile();

                // The server entity and events files are optional; when they are absent they do
                // not affect the result.
                if (GetFileInfo(SERVER_ENTITY_FILE).Exists)
                {
                    isValid = isValid && ParseServerEntityFile();
                }
                if (GetFileInfo(EVENTS_FILE).Exists)
                {
                    isValid = isValid && ParseEventsFile();
                }
            }
            catch (Exception ex)
            {
                Log.Debug("CheckPass", ex.GetType().Name + " while parsing file in " + DirInfo.FullName + ": " + ex.Message);
                Log.Debug("CheckPass", ex.Source + " " + ex.StackTrace);
                System.Diagnostics.Trace.WriteLine(ex.GetType().Name + " " + ex.Source + " " + ex.StackTrace);
                isValid = false;
            }

            // PassHashValid is written on every path, including after an exception.
            PassHashValid = isValid;

            return isValid;
        }
        #region Public Methods

        /// <summary>
        /// Returns false when the directory is missing, when any required file is missing, or when
        /// the directory has no subdirectories; _salt is loaded only on success.
        /// </summary>
        public bool Init(IDirectoryInfo info)
        {
            if (!info.Exists)
            {
                Log.Warn("Init", "Directory does not exist");
                return false;
            }
            // DirInfo is assigned before the checks below, so it stays set even when Init then
            // returns false.
            DirInfo = info;

            if (_requiredFiles.Any(requiredFile => !GetFileInfo(requiredFile).Exists))
            {
                return false;
            }

            if (FileSystem.Directory.GetDirectories(DirInfo.FullName).Length == 0)
            {
                Log.Warn("Init", "Directory " + DirInfo.FullName + " does not contain image data");
                return false;
            }

            _salt = FileSystem.File.ReadAllBytes(GetFileInfo(SALT_FILE).FullName);

            return true;
        }

        #endregion

        #region Private Methods

        private bool ParseEventsFile()
        {
            return ParseEventsFile(GetFileInfo(EVENTS_FILE));
        }

        private bool ParseEventsFile(IFileInfo file)
        {
            Log.Info("ParseEventsFile", file.FullName);

            AesDecryption aesDecryption = new AesDecryption(_key);
            byte[] rawData = FileSystem.File.ReadAllBytes(file.FullName);
            byte[] extractedData = aesDecryption.DecryptWithPrependedIv(rawData);

            // Expand reports success with 0; any other code makes the parse fail without throwing.
            if (0 != ZipUtils.Expand(extractedData, out byte[] unzippedData))
            {
                Log.Warn("ParseEventsFile", $"Cannot decompress {extractedData.Length} bytes of data");
                return false;
            }

            return ParseEventsFile(unzippedData);
        }

        private bool ParseEventsFile(byte[] rawData)
        {
            // Comments is cleared first, so repeated CheckPass calls replace the list rather than
            // append to it; AddRange enumerates the lazy parser at once, so its format exceptions
            // surface here, inside CheckPass.
            Comments.Clear();
            Comments.AddRange(new UserCommentParser().CreateEvents(rawData));
            return true;
        }

        /// <summary>
        /// Unlike the other encrypted files, the info data is decrypted but not decompressed before
        /// parsing.
        /// </summary>
        protected override bool ParseInfoFile(IFileInfo file)
        {
            Log.Info("ParseInfoFile", file.FullName);

            AesDecryption aesDecryption = new AesDecryption(_key);
            byte[] rawData = FileSystem.File.ReadAllBytes(file.FullName);
            byte[] extractedData = aesDecryption.DecryptWithPrependedIv(rawData);

            return ParseInfoFile(extractedData);
        }

        /// <summary>
        /// This method reads all Tile nodes of a secondary index file and adds them to the tile list
        /// </summary>
        /// <param name="file">secondary index file</param>
        /// <returns>true if data could be parsed</returns>
        protected override bool ParseSecondaryIndexFile(IFileInfo file)
        {
            Log.Info("ParseSecondaryIndexFile", file.FullName);

            AesDecryption aesDecryption = new AesDecryption(_key);
            byte[] rawData = FileSystem.File.ReadAllBytes(file.FullName);
            byte[] extractedData = aesDecryption.DecryptWithPrependedIv(rawData);

            if (0 != ZipUtils.Expand(extractedData, out byte[] unzippedData))
            {
                Log.Warn("ParseSecondaryIndexFile", $"Cannot decompress {extractedData.Length} bytes of data");
                return false;
            }

            return ParseSecondaryIndexFile(unzippedData);
        }

        protected override TileFactory CreateTileFactory()
        {
            return new AesTileFactory();
        }

        protected override bool ParseEntityFile<T>(IFileInfo file, Action<object> convertAction)
        {
            Log.Info("ParseEntityFile", file.FullName);

            AesDecryption aesDecryption = new AesDecryption(_key);
            byte[] rawData = FileSystem.File.ReadAllBytes(file.FullName);
            byte[] extractedData = aesDecryption.DecryptWithPrependedIv(rawData);

            if (0 != ZipUtils.Expand(extractedData, out byte[] unzippedData))
            {
                Log.Warn("ParseEntityFile", $"Cannot decompress {extractedData.Length} bytes of data");
                return false;
            }
            return base.ParseEntityFile<T>(unzippedData, convertAction);
        }

        /// <summary>
        /// Null until CheckPass has run; after that, the key from the most recent password attempt.
        /// </summary>
        protected override object GetPasswordInfo()
        {
            return _key;
        }
        #endregion
        #region Member Variables
        private const string SALT_FILE = "salt.bin";
        private const string EVENTS_FILE = "events.bin";
        private byte[] _salt;
        private KeyParameter _key;

        /// <summary>
        /// The events and server entity files are not in this list, which matches the optional
        /// handling in CheckPass.
        /// </summary>
        private readonly IEnumerable<string> _requiredFiles = new[]
            {SALT_FILE, "info.bin", "vsc.bin", "si.idx"};

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AesSolneDorSequence));
        #endregion
    }
}
