/*
 * Opens a DES-protected recorded sequence from a directory and unlocks it with a password. Init
 * scans the directory for the info, secondary index and source entity files. The info parser first
 * runs the base XML parse, then requires a cipher node reading DES and a hash node of the form
 * "halfHash[:encryptedPassword]" in hex. CheckPass compares the leading bytes of the password's
 * MD5 with the stored half hash. SetPass then derives the tile key, either that MD5 itself or the
 * DES decryption of the encrypted internal password, and GetPasswordInfo hands this key to tiles
 * when the base class opens them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Xml;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.ViewerCore
{
    /// <summary>
    /// Index and entity files of this sequence are zip-compressed and are expanded before the
    /// shared base parsers see them.
    /// </summary>
    public class DesSolneDorSequence : SolneDorSequence
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DesSolneDorSequence));
        private const string XML_CIPHER = "cipher";
        private const string XML_HASH = "hash";

        private const string TEXT_DES = "DES";
        /// <summary>
        /// Key handed to tiles; null until SetPass succeeds.
        /// </summary>
        private byte[] _passHashProperty;

        /// <summary>
        /// Optional second part of the hash node; when present, SetPass recovers the tile key by
        /// decrypting it instead of using the password MD5 directly.
        /// </summary>
        private byte[] EncryptedInternalPassword { get; set; }
        /// <summary>
        /// First part of the hash node; CheckPass compares only this many leading bytes of the
        /// password MD5.
        /// </summary>
        private byte[] HalfPassHash { get; set; }

        private byte[] PassHash => _passHashProperty;

        public DesSolneDorSequence(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// Proves whether the image is readable with the given password
        /// </summary>
        /// <param name="pass"></param>
        /// <returns></returns>
        public override bool CheckPass(string pass)
        {
            var MD5Hash = CryptUtils.CreateMD5AsByteArray(pass);
            // An 8-byte half hash, for example, checks bytes 0 to 7 of the 16-byte digest.
            IEnumerable<byte> MD5HashShort = MD5Hash.Take(HalfPassHash.Length);

            return HalfPassHash.SequenceEqual(MD5HashShort);
        }

        public override bool SetPass(string pass)
        {
            // The base SetPass runs CheckPass, so a wrong password fails here before any key is
            // derived.
            if (!base.SetPass(pass))
            {
                return false;
            }

            if (EncryptedInternalPassword == null || (EncryptedInternalPassword.Length == 0))
            {
                // With no encrypted internal password, the full MD5 of the password is the tile
                // key.
                _passHashProperty = CryptUtils.CreateMD5AsByteArray(pass);
            }
            else
            {
                byte[] key = CryptUtils.CreateMD5AsByteArray(pass);
                byte[] key1 = new byte[8];
                byte[] key2 = new byte[8];

                // Splits the 16-byte MD5 into two 8-byte DES keys by alternating bytes: positions
                // 0, 2, ..., 14 go to key1 and 1, 3, ..., 15 go to key2.
                for (int i = 0; i < key1.Length; i++)
                {
                    key1[i] = key[2 * i];
                    key2[i] = key[2 * i + 1];
                }
                int resultStatus = CryptUtils.DecryptDES(key1, key2, EncryptedInternalPassword, out _passHashProperty);

                // A non-zero status means decryption failed; PassHashValid is left unchanged and
                // the call reports failure.
                if (resultStatus != 0)
                {
                    return false;
                }
            }

            // GetImage and Delete in the base class refuse to work until this flag is set.
            PassHashValid = true;
            return true;
        }

        /// <summary>
        /// Returns true only when both the info file and the secondary index parsed. The source
        /// entity file is optional and its result is ignored. File names are matched after lowering
        /// them, so their case does not matter.
        /// </summary>
        public bool Init(IDirectoryInfo info)
        {
            if (!info.Exists)
            {
                Log.Warn("Init", "Directory does not exist");
                return false;
            }

            // Set before any file is read, because Path, GetFileInfo and Delete all resolve
            // through DirInfo.
            DirInfo = info;

            bool infoFileRead = false;
            bool secIndexFileRead = false;
            IEnumerable<IFileInfo> contents = null;
            // A failure to list the directory is only logged; contents stays null and Init returns
            // false.
            try
            {
                contents = info.GetFiles();
            }
            catch (Exception ex)
            {
                Log.Info("Init", "Exception in " + info.FullName + ex);
            }

            if (contents != null)
            {
                foreach (var file in contents)
                {
                    if (file.Name.ToLower().Equals(INFO_FILE))
                    {
                        infoFileRead = ParseInfoFile(file);
                    }

                    else if (file.Name.ToLower().Equals(SEC_INDEX_FILE))
                    {
                        secIndexFileRead = ParseSecondaryIndexFile(file);
                    }
                    else if (file.Name.ToLower().Equals(SOURCE_ENTITY_FILE))
                    {
                        ParseEntityFile<VideoSourceEntity>(file, o => ExportedEntity = o as VideoSourceEntity);
                    }
                }
            }

            return infoFileRead && secIndexFileRead;
        }

        protected override bool ParseInfoFile(IFileInfo file)
        {
            Log.Info("ParseInfoFile", file.FullName);
            var filebytes = FileSystem.File.ReadAllBytes(file.FullName);

            return ParseInfoFile(filebytes);
        }

        protected override bool ParseInfoFile(byte[] rawData)
        {
            if (!base.ParseInfoFile(rawData))
            {
                return false;
            }

            // The base parse of the same bytes has already succeeded; this second pass reads only
            // the DES-specific nodes.
            var infoXml = new XmlDocument();
            try
            {
                using (TextReader rawReader =
                new StringReader(Encoding.UTF8.GetString(rawData)))
                {
                    infoXml.Load(rawReader);
                    XmlNode seqNode = GetChildByName(infoXml, XML_SEQUENCE);
                    if (seqNode == null)
                    {
                        return false;
                    }
                    // The cipher and hash nodes sit in a child named "sequence" inside the top
                    // sequence node, not in the content node that the base parser reads.
                    XmlNode contentNode = GetChildByName(seqNode, XML_SEQUENCE);
                    if (contentNode == null)
                    {
                        return false;
                    }
                    XmlNode cipherNode = GetChildByName(contentNode, XML_CIPHER);
                    if (cipherNode == null)
                    {
                        return false;
                    }
                    if (!cipherNode.InnerText.Equals(TEXT_DES))
                    {
                        return false;
                    }

                    XmlNode hashNode = GetChildByName(contentNode, XML_HASH);
                    if (hashNode == null)
                    {
                        return false;
                    }

                    var hashString = hashNode.InnerText;

                    // Split always yields at least one element, so a hash without ':' gives only
                    // the half hash and leaves EncryptedInternalPassword unset.
                    var hashParts = hashString.Split(':');

                    if (hashParts.Length == 0)
                    {
                        return false;
                    }

                    HalfPassHash = StringUtils.StringToByteArrayHex(hashParts[0]);
                    if (hashParts.Length > 1)
                        EncryptedInternalPassword = StringUtils.StringToByteArrayHex(hashParts[1]);
                }
            }
            catch (Exception ex)
            {
                Log.Error("ParseInfoFile", "Exception: " + ex);
                return false;
            }

            return true;
        }

        protected override bool ParseSecondaryIndexFile(IFileInfo file)
        {
            Log.Info("ParseSecondaryIndexFile", file.FullName);
            var data = FileSystem.File.ReadAllBytes(file.FullName);

            // A non-zero expand status fails the parse and leaves the tiles untouched.
            if (ZipUtils.Expand(data, out var decompressedData) != 0)
            {
                Log.Warn("ParseSecondaryIndexFile", $"Cannot decompress {data.Length} bytes of data");
                return false;
            }

            return ParseSecondaryIndexFile(decompressedData);
        }

        protected override TileFactory CreateTileFactory()
        {
            return new DesTileFactory();
        }

        protected override bool ParseEntityFile<T>(IFileInfo file, Action<object> convertAction)
        {
            var data = FileSystem.File.ReadAllBytes(file.FullName);

            var expandStatus = ZipUtils.Expand(data, out var decompressedData);
            // Parsing runs only when expansion returned 0, because of the short-circuiting &&.
            return expandStatus == 0 && ParseEntityFile<T>(decompressedData, convertAction);
        }

        protected override object GetPasswordInfo()
        {
            // Tiles receive PassHash to open their data; only a successful SetPass sets it.
            return PassHash;
        }
    }
}
