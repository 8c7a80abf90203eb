/*
 * Holds the small value types that carry camera results, a random delay source, AES helpers and
 * the reader for exported image files. An export file is read from its end: Importer checks the
 * name suffix and MagicHeader, reads the trailing key and data lengths, and deserializes the XML
 * block into ExportData, recording the SHA-256 of that block and the encrypted key. ImportWrapper
 * then sorts the images by relative time. SetPass must succeed before images are read, because the
 * same password decrypts each image block on demand. JoystickHelper maps values linearly from one
 * range to another.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using SolneDor.Base;
using System.Net.Sockets;
using System.Xml.Serialization;
using CsvHelper;
using System.Drawing;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SolneDor.DataAccess.Srpc.Responses;
using SolneDor.DataAccess.Srpc.Requests;
using CsvHelper.Configuration.Attributes;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Event arguments carrying an error
    /// </summary>
    public class ErrorState : EventArgs
    {
        #region Member variables

        /// <summary>
        /// Error handed to subscribers through Result; it is set only by the constructors.
        /// </summary>
        private Error _error;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="error"></param>
        public ErrorState(Error error)
        {
            this._error = error;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="code"></param>
        public ErrorState(ErrorCode code)
            :this(new Error(code))
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Property for the result
        /// </summary>
        public Error Result
        {
            get
            {
                return this._error;
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds a JPEG snapshot with its result, media type and time stamp
    /// </summary>
    public class JpegSnapshot
    {
        #region Member variables

        /// <summary>
        /// All values are fixed at construction and exposed only through getters; the byte array is
        /// stored and returned as the same reference.
        /// </summary>
        private Error _resultProperty;
        private int _mediaTypeProperty;
        private long _timeStampProperty;
        private byte[] _jpegData;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="result">Property Error</param>
        public JpegSnapshot(Error result, int MediaType, long timeStamp, byte[] jpegdata)
        {
            this._resultProperty = result;
            this._mediaTypeProperty = MediaType;
            this._timeStampProperty = timeStamp;
            this._jpegData = jpegdata;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Property for the result
        /// </summary>
        public Error Result
        {
            get
            {
                return this._resultProperty;
            }
        }

        /// <summary>
        /// Property for time stamp
        /// </summary>
        public long TimeStamp
        {
            get
            {
                return this._timeStampProperty;
            }
        }

        /// <summary>
        /// Property for the media type
        /// </summary>
        public int MediaType
        {
            get
            {
                return this._mediaTypeProperty;
            }
        }

        /// <summary>
        /// Property for the jpeg data.
        /// </summary>
        public byte[] Jpegdata
        {
            get
            {
                return this._jpegData;
            }
        }
        #endregion
    }

    /// <summary>
    /// Wraps a raw motion detection byte block as given; the bytes are not parsed here.
    /// </summary>
    public class MotionDetectionInfos
    {
        #region Member variables

        private byte[] _motionDetectionInfoProperty;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="motionDetectionInfo">Property motionDetectionInfo</param>
        public MotionDetectionInfos(byte[] motionDetectionInfo)
        {
            this._motionDetectionInfoProperty = motionDetectionInfo;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Property for the motionDetectionInfo
        /// </summary>
        public byte[] MotionDetectionInfo
        {
            get
            {
                return this._motionDetectionInfoProperty;
            }
        }
        #endregion
    }

    /// <summary>
    /// Auxilliary class to generate 'random' numbers with Random class
    ///  Use static functions with return only random values
    /// </summary>
    public class ReconnectRandom
    {
        #region Static function members

        // Random generator seeded with the current time
        static Random Random = new Random(DateTime.Now.Millisecond);

        /// <summary>
        /// Return an integer random value between range
        /// </summary>
        public static int RangeNumber
        {
            // Random.Next excludes the upper bound, so with the defaults 3000 and 5000 the result
            // is 3000 to 4999 milliseconds; if RangeMax equals RangeMin the result is RangeMin,
            // and if it is below, Next throws ArgumentOutOfRangeException.
            get
            {
                return Random.Next(RangeMin, RangeMax);
            }
        }
        /// <summary>
        /// Returns a value from 0.0 up to but not including 1.0.
        /// </summary>
        public static double DoubleNumber
        {
            get
            {
                return Random.NextDouble();
            }
        }
        /// <summary>
        /// Returns a non-negative value below Int32.MaxValue.
        /// </summary>
        public static int IntNumber
        {
            get
            {
                return Random.Next();
            }
        }

        #endregion

        #region Static member functions

        // Values used for random number generation
        public static int RangeMin = 3000;
        /// <summary>
        /// Both bounds are public mutable statics, so changing them affects every later RangeNumber
        /// call; they start at the same values as CameraConstants.RANDOM_TIMEOUT_MIN and
        /// RANDOM_TIMEOUT_MAX but are not tied to them.
        /// </summary>
        public static int RangeMax = 5000;

        #endregion
    }

    /// <summary>
    /// Immutable holder for an integer service state; the number is not checked here.
    /// </summary>
    public class Service
    {
        #region Member variables

        private int _stateProperty;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="state">Property stateProperty</param>
        public Service(int state)
        {
            this._stateProperty = state;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Property for the state
        /// </summary>
        public int State
        {
            get
            {
                return this._stateProperty;
            }
        }
        #endregion
    }

    /// <summary>
    /// Immutable holder for whether zero lux is active.
    /// </summary>
    public class ZeroLux
    {
        #region Member variables

        private bool _activeProperty;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="active">Property activeProperty</param>
        public ZeroLux(bool active)
        {
            this._activeProperty = active;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Property for the isActive
        /// </summary>
        public bool Active
        {
            get
            {
                return this._activeProperty;
            }
        }
        #endregion
    }

    /// <summary>
    /// AES helpers keyed only by a password: key and IV both come from the SHA-256 of the password,
    /// so equal passwords give equal key and IV, and Decrypt reverses Encrypt.
    /// </summary>
    public static class Cryptography
    {
        public static byte[] Encrypt(byte[] plain, string pass)
        {
            byte[] key, iv;
            CreateKeyAndIV(pass, out key, out iv);

            MemoryStream ms = null;
            CryptoStream cs = null;
            AesCryptoServiceProvider tdes = null;

            try
            {
                // The provider keeps its default mode and padding (CBC with PKCS7), so a 32-byte
                // input encrypts to 48 bytes.
                tdes = new AesCryptoServiceProvider();
                tdes.Key = key;
                tdes.IV = iv;

                ICryptoTransform ct = tdes.CreateEncryptor(tdes.Key, tdes.IV);

                ms = new MemoryStream();
                cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
                cs.Write(plain, 0, plain.Length);
            }
            finally
            {
                // Closing the CryptoStream writes the final padded block into ms; this must happen
                // before ms.ToArray, which still works on a closed MemoryStream.
                if (cs != null)
                {
                    cs.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }
                if (tdes != null)
                {
                    tdes.Clear();
                }
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Streams the cipher text through a decrypting CryptoStream; a padding mismatch from a
        /// different password or altered data raises CryptographicException, which propagates to
        /// the caller.
        /// </summary>
        public static byte[] Decrypt(byte[] encrypted, string pass)
        {
            byte[] key, iv, ret;
            CreateKeyAndIV(pass, out key, out iv);

            MemoryStream ms = null;
            CryptoStream cs = null;
            AesCryptoServiceProvider tdes = null;
            MemoryStream decryptedMem = null;

            try
            {
                tdes = new AesCryptoServiceProvider();
                tdes.Key = key;
                tdes.IV = iv;

                ICryptoTransform ct = tdes.CreateDecryptor(tdes.Key, tdes.IV);

                ms = new MemoryStream(encrypted);
                cs = new CryptoStream(ms, ct, CryptoStreamMode.Read);
                decryptedMem = new MemoryStream();

                byte[] buffer = new byte[4096];
                int read = 0;

                // Read returns 0 only at the end of the decrypted stream, so the loop collects all
                // plaintext in 4096-byte chunks whatever the total size.
                while ((read = cs.Read(buffer, 0, buffer.Length)) != 0)
                {
                    decryptedMem.Write(buffer, 0, read);
                }

                ret = decryptedMem.ToArray();
            }
            finally
            {
                if (cs != null)
                {
                    cs.Close();
                }

                if (ms != null)
                {
                    ms.Close();
                }

                if (tdes != null)
                {
                    tdes.Clear();
                }

                if (decryptedMem != null)
                {
                    decryptedMem.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes, so the same text always gives the same 32-byte SHA-256 value.
        /// </summary>
        public static byte[] CalculateHash(string text)
        {
            return CalculateHash(Encoding.UTF8.GetBytes(text));
        }

        public static byte[] CalculateHash(byte[] data)
        {
            SHA256 sha = new SHA256Managed();
            return sha.ComputeHash(data);
        }

        /// <summary>
        /// Splits the 32-byte password hash: bytes 0 to 15 become the AES-128 key and bytes 16 to
        /// 31 the IV.
        /// </summary>
        private static void CreateKeyAndIV(string pass, out byte[] key, out byte[] iv)
        {
            byte[] hash4 = CalculateHash(pass);
            key = new byte[16];
            iv = new byte[16];

            Array.Copy(hash4, key, 16);
            Array.Copy(hash4, 16, iv, 0, 16);
        }
    }
    
    /// <summary>
    /// XML-serialized description of an export: the public fields travel in the file, while the
    /// XmlIgnore fields are filled in by Importer after loading.
    /// </summary>
    [Serializable]
    public class ExportData
    {
        /// <summary>
        /// TimeMode holds one of these two values and defaults to relative.
        /// </summary>
        public const int TimeModeRelative = 0;
        public const int TimeModeAbsolute = 1;

        public int Version = 0;
        public string Name;
        public int TimeMode = TimeModeRelative;
        [XmlIgnore]
        public byte[] EncryptedHash;
        [XmlIgnore]
        public byte[] Hash;
        [XmlIgnore]
        public string Filename;
        /// <summary>
        /// Password accepted by SetPass; GetImage needs it to decrypt image blocks, so SetPass must
        /// succeed first.
        /// </summary>
        string _pass;

        public List<ImageMetaData> ImageMetaData = new List<ImageMetaData>();
        public List<TextMetaData> TextMetaData = new List<TextMetaData>();

        /// <summary>
        /// Accepts the password only if decrypting EncryptedHash with it yields exactly Hash, the
        /// SHA-256 of the XML block; a padding failure returns false, and on success the password
        /// is kept for GetImage.
        /// </summary>
        public bool SetPass(string pass)
        {
            byte[] test;
            try
            {
                test = Cryptography.Decrypt(EncryptedHash, pass);
            }
            catch (CryptographicException)
            {
                return false;
            }

            if (test.Length != Hash.Length)
                return false;

            for ( int i = 0; i < test.Length; i++ )
            {
                if (test[i] != Hash[i])
                    return false;
            }

            _pass = pass;
            return true;
        }

        /// <summary>
        /// Reads Length bytes at Offset from the export file, decrypts them and decodes an image; a
        /// bad index or undecodable data throws. The MemoryStream is left open, which
        /// Image.FromStream needs for the life of the image.
        /// </summary>
        public Image GetImage(int i)
        {
            Image img = null;

            ImageMetaData meta = ImageMetaData[i];

            using (FileStream fs = File.OpenRead(Filename))
            {
                fs.Seek(meta.Offset, SeekOrigin.Begin);

                byte[] data = new byte[meta.Length];
                fs.Read(data, 0, data.Length);
                fs.Close();

                img = Image.FromStream(new MemoryStream(Cryptography.Decrypt(data, _pass)));
            }

            return img;
        }
    }

    /// <summary>
    /// Describes one encrypted image block: Offset and Length locate it in the export file,
    /// RelativeTimestamp orders it, and ImportWrapper fills Data with the decrypted bytes.
    /// </summary>
    [Serializable]
    public class ImageMetaData
    {
        public long Offset;
        public long Length;
        public string Name;
        public DateTime OriginalTimestamp;
        public long RelativeTimestamp;
        public byte[] Data = new byte[0];

        /// <summary>
        /// For Name "cam" and RelativeTimestamp 40 this gives "ImageMetaData cam [40ms]".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} {1} [{2}ms]", GetType().Name, Name, RelativeTimestamp);
        }
    }

    /// <summary>
    /// Create is the only entry point; the private constructor prevents instances.
    /// </summary>
    public class Importer
    {
        private Importer()
        {

        }

        /// <summary>
        /// From the back, the file ends with a 4-byte key length, the key block, a 4-byte data
        /// length and the XML block before them. With keylength 48 and datalength 2000, the key
        /// starts 52 bytes from the end, the data length 56 and the XML 2056.
        /// </summary>
        private static ExportData Import(string file)
        {
            if (!IsFileValid(file))
                return null;

            ExportData res = null;

            using (FileStream fsmain = File.OpenRead(file))
            {
                byte[] intbuffer = new byte[4];
                fsmain.Seek(-4, SeekOrigin.End);
                fsmain.Read(intbuffer, 0, intbuffer.Length);
                int keylength = BitConverter.ToInt32(intbuffer, 0);
                
                // Rejects lengths of zero or below and anything from 0x100000 (1 MiB) up before
                // the key buffer is allocated.
                if (keylength <= 0 || keylength >= 0x100000)
                {
                    return null; // key length not in range
                }

                byte[] key = new byte[keylength];
                fsmain.Seek(-4 - keylength, SeekOrigin.End);
                fsmain.Read(key, 0, key.Length);

                intbuffer = new byte[4];
                fsmain.Seek(-8 - keylength, SeekOrigin.End);
                fsmain.Read(intbuffer, 0, intbuffer.Length);
                int datalength = BitConverter.ToInt32(intbuffer, 0);

                // The data block must be above zero and below 0x6400000 bytes (100 MiB).
                if (datalength <= 0 || datalength >= 0x6400000)
                {
                    return null; // data length not in range
                }

                // intbuffer is reused to hold the XML block and is hashed below, so the hash
                // covers exactly the bytes that were deserialized.
                intbuffer = new byte[datalength];
                fsmain.Seek(-8 - keylength - datalength, SeekOrigin.End);
                fsmain.Read(intbuffer, 0, intbuffer.Length);

                using (MemoryStream ms = new MemoryStream(intbuffer))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ExportData));
                    // A block that is not valid ExportData XML makes Deserialize throw
                    // InvalidOperationException, which Create does not catch.
                    res = serializer.Deserialize(ms) as ExportData;
                }

                fsmain.Close();
                
                // Filename, Hash and EncryptedHash are XmlIgnore fields, so they are set here
                // after deserialization; SetPass compares against them.
                if (res != null)
                {
                    res.Filename = file;
                    res.Hash = Cryptography.CalculateHash(intbuffer);
                    res.EncryptedHash = key;
                }
            }

            return res;
        }

        /// <summary>
        /// The name must end with spt in any case; only then is the file opened to compare its
        /// first eight bytes with MagicHeader, and File.OpenRead throws if it cannot be opened.
        /// </summary>
        public static bool IsFileValid(string file)
        {
            return file.EndsWith("spt", StringComparison.InvariantCultureIgnoreCase)
                && (MagicHeader.StartsWith(file));
        }

        /// <summary>
        /// Returns null when the lengths fail their checks or the name or header does not match.
        /// </summary>
        public static ImportWrapper Create(string file)
        {
            ExportData ex = Import(file);

            if (ex != null)
                return new ImportWrapper(ex);

            return null;
        }


    }

    /// <summary>
    /// Navigates an imported export by relative time; the image list is sorted once in the
    /// constructor, and reads decrypt blocks with the password set by SetPass.
    /// </summary>
    public class ImportWrapper
    {
        string _pass;
        ExportData _exportData;

        internal ImportWrapper(ExportData exportData)
        {
            _exportData = exportData;
            // GetNext, GetPrev and First/LastRelativeImageTime assume ascending RelativeTimestamp,
            // which this in-place sort of the ExportData list provides.
            _exportData.ImageMetaData.Sort(new Comparison<ImageMetaData>(SortMetaData));
        }

        int SortMetaData(ImageMetaData data1, ImageMetaData data2)
        {
            if (data1.RelativeTimestamp < data2.RelativeTimestamp)
                return -1;
            else
                if (data1.RelativeTimestamp == data2.RelativeTimestamp)
                    return 0;
                else
                    return 1;
        }

        /// <summary>
        /// Orders text entries by RelativeStart, then by text ignoring case, so entries that start
        /// together are listed alphabetically.
        /// </summary>
        int SortMetaData(TextMetaData data1, TextMetaData data2)
        {
            if (data1.RelativeStart < data2.RelativeStart)
                return -1;
            else
                if (data1.RelativeStart == data2.RelativeStart)
                    return String.Compare(data1.Text, data2.Text, StringComparison.CurrentCultureIgnoreCase);
                else
                    return 1;
        }

        public string Filename { get { return _exportData.Filename; } }

        /// <summary>
        /// Any exception from Decrypt leaves test empty, which cannot match the 32-byte Hash, so a
        /// wrong password returns false and _pass stays unchanged.
        /// </summary>
        public bool SetPass(string pass)
        {
            byte[] test = new byte[0];
            try
            {
                test = Cryptography.Decrypt(_exportData.EncryptedHash, pass);
            }
            catch (Exception)
            {

            }
            if (test.Length != _exportData.Hash.Length)
                return false;

            for (int i = 0; i < test.Length; i++)
            {
                if (test[i] != _exportData.Hash[i])
                    return false;
            }

            _pass = pass;
            return true;
        }

        public List<TextMetaData> GetTextMetaData(long timestamp)
        {
            // Keeps entries whose start-to-stop interval contains timestamp, both ends inclusive:
            // an entry from 100 to 200 matches 100, 150 and 200.
            List<TextMetaData> lTmp = _exportData.TextMetaData.FindAll(delegate(TextMetaData m) { return m.RelativeStart <= timestamp && m.RelativeStop >= timestamp; });
            lTmp.Sort(new Comparison<TextMetaData>(SortMetaData));
            return lTmp;
        }

        /// <summary>
        /// Returns the first image at or after time and loads its decrypted bytes into that list
        /// entry's Data, so the bytes stay on the shared metadata; with no such image refmeta is
        /// left as passed and false is returned.
        /// </summary>
        public bool GetNext(long time, ref ImageMetaData refmeta)
        {
            foreach (ImageMetaData data in _exportData.ImageMetaData)
            {
                if (data.RelativeTimestamp >= time)
                {
                    refmeta = data;
                    refmeta.Data = ReadImage(data);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans from the latest image backwards and takes the first at or before time; meta is
        /// assigned on every step, so when nothing qualifies it ends as the earliest image while
        /// false is returned.
        /// </summary>
        public bool GetPrev(long time, ref ImageMetaData meta)
        {
            for (int i = _exportData.ImageMetaData.Count - 1; i >= 0; i--)
            {
                meta = _exportData.ImageMetaData[i];

                if (meta.RelativeTimestamp <= time)
                {
                    meta.Data = ReadImage(meta);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Throws on an empty list because it starts from the first image. The strict comparison
        /// keeps the earlier image on ties: with images at 0, 100 and 200 and time 150, both 100
        /// and 200 are 50 away and 100 is kept. It returns true whenever the list is not empty.
        /// </summary>
        public bool GetNearest(long time, ref ImageMetaData refmeta)
        {
            refmeta = _exportData.ImageMetaData[0];

            foreach ( ImageMetaData data in _exportData.ImageMetaData )
            {
                if (Math.Abs(data.RelativeTimestamp - time) < Math.Abs(refmeta.RelativeTimestamp - time))
                    refmeta = data;
            }

            refmeta.Data = ReadImage(refmeta);
            return true;
        }

        /// <summary>
        /// Any failure, including an unset password or an unreadable file, yields an empty array
        /// instead of an exception.
        /// </summary>
        private byte[] ReadImage(ImageMetaData meta)
        {
            byte[] data = new byte[0];

            try
            {

                using (FileStream fs = File.OpenRead(_exportData.Filename))
                {
                    fs.Seek(meta.Offset, SeekOrigin.Begin);

                    byte[] encdata = new byte[meta.Length];
                    fs.Read(encdata, 0, encdata.Length);
                    fs.Close();

                    data = Cryptography.Decrypt(encdata, _pass);
                }

            }
            catch (Exception)
            {
            }

            return data;
        }

        public string Alias { get { return _exportData.Name; } }
        /// <summary>
        /// Both properties index the sorted list and throw when it is empty.
        /// </summary>
        public long FirstRelativeImageTime { get { return _exportData.ImageMetaData[0].RelativeTimestamp; } }
        public long LastRelativeImageTime { get { return _exportData.ImageMetaData[_exportData.ImageMetaData.Count - 1].RelativeTimestamp; } }
        /// <summary>
        /// OriginalTimestamp order can differ from the relative order, so the whole list is
        /// scanned; an empty list gives DateTime.MaxValue.
        /// </summary>
        public DateTime FirstAbsoluteImageTime
        {
            get
            {
                DateTime first = DateTime.MaxValue;

                foreach (ImageMetaData data in _exportData.ImageMetaData)
                {
                    if (data.OriginalTimestamp < first)
                        first = data.OriginalTimestamp;
                }

                return first;
            }
        }
        /// <summary>
        /// Largest OriginalTimestamp; an empty list gives DateTime.MinValue.
        /// </summary>
        public DateTime LastAbsoluteImageTime
        {
            get
            {
                DateTime first = DateTime.MinValue;

                foreach ( ImageMetaData data in _exportData.ImageMetaData )
                {
                    if (data.OriginalTimestamp > first)
                        first = data.OriginalTimestamp;
                }

                return first;
            }
        }
    }

    /// <summary>
    /// Fixed eight-byte signature that an export file must start with.
    /// </summary>
    internal static class MagicHeader
    {
        internal static byte[] Data = new byte[] { 0x00, 0x00, 0xff, 0xff, 0x0a, 0x0b, 0x0c, 0x0d };

        /// <summary>
        /// Requires exactly the signature length, so a longer or shorter array is rejected even
        /// when its prefix matches.
        /// </summary>
        internal static bool Compare(byte[] data)
        {
            if (data == null || data.Length != Data.Length)
                return false;

            for (int i = 0; i < Data.Length; i++)
            {
                if (data[i] != Data[i])
                    return false;
            }

            return true;
        }

        internal static bool StartsWith(string filename)
        {
            byte[] buffer = new byte[Data.Length];

            using (FileStream fs = File.OpenRead(filename))
            {
                int read = fs.Read(buffer, 0, buffer.Length);
                fs.Close();

                // A file shorter than the signature fails here instead of being compared against a
                // partly filled buffer.
                if (read < buffer.Length)
                    return false;
            }

            return Compare(buffer);
        }
    }

    
    /// <summary>
    /// Text shown from RelativeStart to RelativeStop inclusive, as selected by
    /// ImportWrapper.GetTextMetaData.
    /// </summary>
    [Serializable]
    public class TextMetaData
    {
        public string Text;
        public DateTime OriginalTimestamp;
        public long RelativeStart;
        public long RelativeStop;
    }
    
    public static class JoystickHelper
    {
        /// <summary>
        /// Maps x linearly from the old range to the new and rounds with Math.Round, which rounds
        /// halves to even: x 50 from 0-100 to 0-255 gives 127.5, rounded to 128. x is not clamped,
        /// so x 150 gives 382.5, rounded to 382. An empty or inverted range on either side returns
        /// 0.
        /// </summary>
        public static int Transform(int x, int xminold, int xmaxold, int xminnew, int xmaxnew)
        {
            if (xmaxold <= xminold)
                return 0;

            if (xmaxnew <= xminnew)
                return 0;

            float old = (float)(x - xminold) / (float)(xmaxold - xminold);
            float result = xminnew + old * (float)(xmaxnew - xminnew);
            return (int)Math.Round((double)result);
        }

        /// <summary>
        /// Maps a value linearly from the old range to the new range
        /// </summary>
        public static float Transform(float x, float xminold, float xmaxold, float xminnew, float xmaxnew)
        {
            // Same mapping without rounding; an empty or inverted range returns 0, which looks the
            // same as a real mapped 0.
            if (xmaxold <= xminold)
                return 0;

            if (xmaxnew <= xminnew)
                return 0;

            float old = (float)(x - xminold) / (float)(xmaxold - xminold);
            float result = xminnew + old * (float)(xmaxnew - xminnew);
            return result;
        }
    }
}
