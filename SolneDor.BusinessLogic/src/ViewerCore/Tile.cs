/*
 * Reads recorded media from encrypted tile files that belong to a sequence. A TileFactory subclass
 * parses a secondary index byte array into Tile objects (ID, track, first and last timestamps,
 * size) and keeps only those whose Check finds the matching .bix file. Open then has the subclass
 * (DesTile or AesTile) read, decrypt and expand the primary index stored at the end of that file,
 * and turns it into TileImageInfo entries that are checked for contiguous offsets and ascending
 * start times. GetFrame and GetNextAudio pick an entry by time and direction, decrypt its data
 * block through DecryptData and cut one frame out of it. The calls must run in the order Check,
 * Open, frame lookups, Close; Close drops the stream and the index, so Open is needed again before
 * any further lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using SolneDor.Base;
using SolneDor.Base.Cryptography;
using Org.BouncyCastle.Crypto.Parameters;

namespace SolneDor.BusinessLogic.ViewerCore
{
    /// <summary>
    /// Base tile whose reading logic is shared while subclasses supply key setup
    /// (BeforeOpen/AfterOpen), primary index decryption (DecryptTileInfo) and block decryption
    /// (DecryptData); the base versions report failure, and the protected constructor means only
    /// subclasses are created.
    /// </summary>
    public class Tile
    {
        /// <summary>
        /// The primary index has a 35-byte header followed by 26 bytes per entry: 4 media type + 4
        /// flags + 4 start + 4 end + 5 length + 5 offset = 26.
        /// </summary>
        protected const int PRIMARY_INDEX_HEADER_LENGTH = 35;
        protected const int PRIMARY_INDEX_DS_LENGTH = 26;
        /// <summary>
        /// The secondary index has a 35-byte header and 22 bytes per tile: 3 ID + 1 track + 1
        /// skipped + 5 first + 5 last + 2 skipped + 5 size = 22.
        /// </summary>
        public const int SECONDARY_INDEX_HEADER_LENGTH = 35;
        public const int SECONDARY_INDEX_DS_LENGTH = 22;
        /// <summary>
        /// Tile files are spread over subfolders of the sequence folder: ID 130 lives in folder
        /// 130/64 = "2" as file 130%64 = "2.bix".
        /// </summary>
        private const int MAX_TILES_IN_DIR = 64;

        /// <summary>
        /// Set by Check and read by the subclass DecryptTileInfo, so Check must succeed before
        /// Open.
        /// </summary>
        protected IFileInfo TileFile;
        /// <summary>
        /// Base time read from the primary index header; every entry's start and end timestamps are
        /// stored relative to it.
        /// </summary>
        private long _refTime;
        /// <summary>
        /// Null until Open succeeds and again after Close.
        /// </summary>
        private TileImageInfo[] _index;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(Tile));
        /// <summary>
        /// Opened by the subclass DecryptTileInfo and left open so DecryptData can seek to each
        /// data block; released by Close.
        /// </summary>
        protected Stream DataStream;
        private readonly ISolneDorSequence _sequence;
        /// <summary>
        /// One cache per media kind so alternating audio and video lookups do not evict each
        /// other's last decrypted block.
        /// </summary>
        private readonly CachedDecryptedData _cachedVideoData;
        private readonly CachedDecryptedData _cachedAudioData;
        public long ID { get; set; }
        internal Track Track { get; set; }
        internal long FirstTimeStamp { get; set; }
        internal long LastTimeStamp { get; set; }

        /// <summary>
        /// Only read by ToString.
        /// </summary>
        internal long Size { private get; set; }

        protected Tile(ISolneDorSequence s)
        {
            _sequence = s;
            _cachedVideoData = new CachedDecryptedData();
            _cachedAudioData = new CachedDecryptedData();
        }

        /// <summary>
        /// Reads the 6-byte value that starts at byte 3 of the given header.
        /// </summary>
        internal static long GetReferenceTime(byte[] data)
        {
            int o = 3;
            return data.ReadIntX(6, ref o);
        }

        /// <summary>
        /// Validates the metadata parsed from the secondary index and resolves the tile's file; the
        /// factory drops tiles for which this returns false.
        /// </summary>
        public bool Check()
        {
            if (Track != Track.Normal && Track != Track.Alarm)
            {
                Log.Warn("check", " Bad Track [ " + Track + " ]");
                return false;
            }

            if (FirstTimeStamp > LastTimeStamp)
            {
                Log.Warn("check", $"First [ {FirstTimeStamp.LongToDateTime()} ] > Last [ {LastTimeStamp.LongToDateTime()} ]");
                return false;
            }

            // A backslash is appended only when the sequence folder path does not already end with
            // one, so the path never contains a doubled separator.
            string dirname = _sequence.DirInfo.FullName + (_sequence.DirInfo.FullName.EndsWith("\\", StringComparison.Ordinal) ? "" : "\\") + (ID / MAX_TILES_IN_DIR).ToString() + "\\";
            string filename = dirname + (ID % MAX_TILES_IN_DIR).ToString() + ".bix";

            TileFile = _sequence.FileSystem.FileInfo.New(filename);
            if (!TileFile.Exists)
            {
                Log.Warn("check", "File does not exist : " + TileFile.FullName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inclusive at both ends: a time equal to FirstTimeStamp or LastTimeStamp is contained.
        /// </summary>
        internal bool Contains(long time)
        {
            return !(time < FirstTimeStamp) && !(LastTimeStamp < time);
        }

        /// <summary>
        /// The passwordInfo type depends on the subclass: DesTile casts it to a byte array of at
        /// least 16 bytes, AesTile to a KeyParameter. BeforeOpen runs before the index is
        /// decrypted, and AfterOpen only after the index has been read and validated.
        /// </summary>
        internal bool Open(object passwordInfo)
        {
            BeforeOpen(passwordInfo);

            try
            {

                byte[] data;

                if (!DecryptTileInfo(out data))
                    return false;

                // The 6-byte reference time starts at byte 7 of the header.
                int offset = 7;
                _refTime = data.ReadIntX(6, ref offset);

                // Entries follow the header, so an expanded index of 113 bytes gives (113 - 35) /
                // 26 = 3 entries.
                offset = PRIMARY_INDEX_HEADER_LENGTH;
                _index = new TileImageInfo[(data.Length - PRIMARY_INDEX_HEADER_LENGTH) / PRIMARY_INDEX_DS_LENGTH];

                if (_index.Length == 0)
                {
                    Log.Warn("Open", "Nothing to do");
                    return false;
                }
                for (int i = 0; i < _index.Length; i++)
                    _index[i] = new TileImageInfo();

                // The fields are stored column by column: all media types first, then all flags,
                // and so on, so each loop reads one column for every entry.
                for (int i = 0; i < _index.Length; i++)
                    _index[i].MediaType = data.ReadIntX(4, ref offset);

                // Only bit 0 of the 4-byte flags is used; when set, the entry's block holds
                // several frames, each with its own header.
                for (int i = 0; i < _index.Length; i++)
                    if ((data.ReadIntX(4, ref offset) & 0x00000001) == 0x00000001)
                        _index[i].ContentFramePacked = true;

                // Start and end stamps are 4-byte offsets added to the reference time.
                for (int i = 0; i < _index.Length; i++)
                    _index[i].StartTimeStamp = _refTime + data.ReadIntX(4, ref offset);

                for (int i = 0; i < _index.Length; i++)
                    _index[i].EndTimeStamp = _refTime + data.ReadIntX(4, ref offset);

                // Length and offset are 5-byte values narrowed to int.
                for (int i = 0; i < _index.Length; i++)
                    _index[i].Length = (int)data.ReadIntX(5, ref offset);

                for (int i = 0; i < _index.Length; i++)
                    _index[i].Offset = (int)data.ReadIntX(5, ref offset);

                // Blocks must follow each other without gaps (offset 100 and length 50 require the
                // next offset to be 150) and start times must not decrease; the lookups below rely
                // on this order.
                for (int i = 0; i < _index.Length - 1; i++)
                {
                    if ((_index[i].Offset + _index[i].Length) != _index[i + 1].Offset)
                    {
                        Log.Warn("Open", "Index [ " + i + " ] [ " + (i + 1) + " ] : " + _index[i].Offset + " + " + _index[i].Length + " != " + _index[i + 1].Offset);
                        return false;
                    }
                    if (_index[i].StartTimeStamp > _index[i + 1].StartTimeStamp)
                    {
                        Log.Warn("Open", "Index [ " + i + " ] [ " + (i + 1) + " ] : " + _index[i].StartTimeStamp + " > " + _index[i + 1].StartTimeStamp);
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Open", "Exception: " + e);
                return false;
            }

            AfterOpen(passwordInfo);
            return true;
        }

        protected virtual void BeforeOpen(object passwordInfo)
        {
            return;
        }

        protected virtual void AfterOpen(object passwordInfo)
        {
            return;
        }

        /// <summary>
        /// On success a subclass must return the expanded primary index, whose length minus 35 is a
        /// multiple of 26, and must have opened DataStream.
        /// </summary>
        protected virtual bool DecryptTileInfo(out byte[] unzipped)
        {
            unzipped = new byte[0];
            return false;
        }

        /// <summary>
        /// Closing errors are logged but disposal still happens; the caches are reset so later
        /// lookups miss them, and the index is dropped, so Open must run again before further
        /// lookups.
        /// </summary>
        internal void Close()
        {
            if (DataStream != null)
            {
                try
                {
                    DataStream.Close();
                }
                catch (Exception e)
                {
                    Log.Error("Close", e.GetType().Name + " closing datastream: " + e.Message);
                }

                DataStream.Dispose();
            }

            FreeCachedDecryptedData(_cachedVideoData);
            FreeCachedDecryptedData(_cachedAudioData);

            DataStream = null;
            _index = null;
        }

        /// <summary>
        /// Offset and length are set to -1 so that no real index entry can match the cache in
        /// AesTile.DecryptData.
        /// </summary>
        private static void FreeCachedDecryptedData(CachedDecryptedData data)
        {
            if (data == null)
            {
                return;
            }
            data.TileImageInfo.Length = -1;
            data.TileImageInfo.Offset = -1;
            data.DecryptedData = null;
        }

        /// <summary>
        /// Decrypts the entry's block and picks one frame. A packed block is walked header by
        /// header (3-byte relative timestamp, 3-byte size, payload). Forward takes the first frame
        /// at or after time. Backward takes an exact match, or else the last frame before time.
        /// With start 1000 and frames at +0, +40, +80, time 1050 gives 1080 forward and 1040
        /// backward. If no frame reaches time, the last frame visited is returned.
        /// </summary>
        private MediaFrame GetMediaFrame(TileImageInfo info, long time, bool continueFlag, GotoMode direction, CachedDecryptedData cachedData)
        {
            byte[] dataSpan;
            if (!DecryptData(info, cachedData, out dataSpan))
            {
                return MediaFrame.Invalid;
            }

            int i = 0;
            long stamp = 0;
            long size = 0;
            int offs = 0;

            if (info.ContentFramePacked)
            {
                while (offs < dataSpan.Length)
                {
                    int pos = offs;
                    long temp = dataSpan.ReadIntX(3, ref pos);
                    long st = temp + info.StartTimeStamp;
                    long si = dataSpan.ReadIntX(3, ref pos);
                    if (st >= time)
                    {
                        if (direction == GotoMode.Forward)
                        {
                            stamp = st;
                            i = pos;
                            size = si;
                            break;
                        }
                        if (direction == GotoMode.Backward)
                        {
                            if (st != time)
                                break;
                            stamp = st;
                            i = pos;
                            size = si;
                            break;
                        }
                    }
                    // Remembers the frame just visited so that, when the loop ends without a
                    // match, the last frame before time is used.
                    stamp = st;
                    i = pos;
                    size = si;
                    // Skips the 6 header bytes plus the payload to reach the next frame header.
                    offs = offs + (int)(si + 6);
                }
                // Landing past the end means the last header's size ran beyond the decrypted
                // block.
                if (offs > dataSpan.Length)
                {
                    Log.Error("GetMediaFrame", "Frame was not found in given tile");
                }
            }
            else
            {
                // An unpacked block is one frame that starts at the entry's start time and fills
                // the whole block.
                stamp = info.StartTimeStamp;
                size = dataSpan.Length;
                i = 0;
            }
            // The payload is copied out of the decrypted block, starting just after the chosen
            // header.
            byte[] data = new byte[size];
            Array.Copy(dataSpan, i, data, 0, size);


            // The entry's media type becomes the frame type; continueFlag is true for forward
            // lookups and false for backward ones.
            MediaFrame result = new MediaFrame(data, stamp, (FrameType)info.MediaType, Error.OK, continueFlag);
            return result;
        }

        /// <summary>
        /// The base version reports failure; subclasses read and decrypt the block at info.Offset
        /// of length info.Length.
        /// </summary>
        internal virtual bool DecryptData(TileImageInfo info, CachedDecryptedData cachedData, out byte[] data1)
        {
            data1 = new byte[0];
            return false;
        }

        /// <summary>
        /// Backward lookups return a video or image frame at or before time. Forward lookups that
        /// are not restricted to full frames also look for an audio entry ending at or after time;
        /// when one exists, both frames are decoded and the earlier one is returned. Otherwise only
        /// the next video or image frame is returned.
        /// </summary>
        internal MediaFrame GetFrame(long time, bool fullFramesOnly, GotoMode direction)
        {
            if (direction == GotoMode.Backward)
                return GetMediaFrame(GetPrevTileImageInfo(time, fullFramesOnly), time, false, direction, _cachedVideoData);

            if (!fullFramesOnly)
            {
                var prevAudioInfo = GetNextTileAudioInfo(time);
                if (prevAudioInfo.EndTimeStamp != -666L)
                {
                    var prevAudio = GetMediaFrame(prevAudioInfo, time, true, direction, _cachedAudioData);
                    var video = GetMediaFrame(GetNextTileImageInfo(time, false), time, true, direction, _cachedVideoData);
                    // On equal timestamps the video frame wins.
                    if (prevAudio.TimeStamp >= video.TimeStamp)
                        return video;
                    return prevAudio;
                }
            }
            return GetMediaFrame(GetNextTileImageInfo(time, fullFramesOnly), time, true, direction, _cachedVideoData);
        }

        /// <summary>
        /// When no audio entry ends at or after time, the lookup gets the no-match marker entry,
        /// whose offset and length are zero.
        /// </summary>
        internal MediaFrame GetNextAudio(long time)
        {
            return GetMediaFrame(GetNextTileAudioInfo(time), time, true, GotoMode.Forward, _cachedVideoData);
        }

        /// <summary>
        /// Scans from the last entry back to the first and returns the latest entry starting at or
        /// before time that is not audio, JPEG, JPEG sub, resolution or VSD info/delete; raw YUV420
        /// is skipped only when fullFramesOnly is set. If none qualifies, the first entry is
        /// returned even if it is one of the excluded types.
        /// </summary>
        private TileImageInfo GetPrevTileImageInfo(long time, bool fullFramesOnly)
        {
            for (int i = _index.Length; i > 0; i--)
            {
                if (_index[i - 1].MediaType != (long)FrameType.Audio
                && !(_index[i - 1].MediaType == (long)FrameType.FrameTypeRawYUV420 && fullFramesOnly)
                && _index[i - 1].MediaType != (long)FrameType.FrameTypeJPEG
                && _index[i - 1].MediaType != (long)FrameType.Resolution
                && _index[i - 1].MediaType != (long)FrameType.VsdCamDelete
                && _index[i - 1].MediaType != (long)FrameType.FrameTypeJPEGSub
                && _index[i - 1].MediaType != (long)FrameType.VsdCamInfo
                && _index[i - 1].StartTimeStamp <= time)
                    return _index[i - 1];
            }
            return _index[0];
        }

        /// <summary>
        /// Returns the first MPEG4, H264, raw YUV420, JPEG or PNG entry whose end is at or after
        /// time; raw YUV420 is skipped when fullFramesOnly is set. An EndTimeStamp of -666 marks
        /// that nothing matched, and then the last entry of the index is returned.
        /// </summary>
        private TileImageInfo GetNextTileImageInfo(long time, bool fullFramesOnly)
        {
            var ret = new TileImageInfo { EndTimeStamp = -666L };
            for (int i = 0; i < _index.Length; i++)
            {
                if (_index[i].MediaType == (long)FrameType.FrameTypeRawYUV420 && fullFramesOnly)
                {
                    continue;
                }
                if (_index[i].MediaType == (long)FrameType.FrameTypeMPEG4I ||
                    _index[i].MediaType == (long)FrameType.FrameTypeMPEG4P ||
                    _index[i].MediaType == (long)FrameType.FrameTypeMPEG4GOV ||
                    _index[i].MediaType == (long)FrameType.FrameTypeH264I ||
                    _index[i].MediaType == (long)FrameType.FrameTypeH264P ||
                    _index[i].MediaType == (long)FrameType.FrameTypeH264GOV ||
                    _index[i].MediaType == (long)FrameType.FrameTypeRawYUV420 ||
                    _index[i].MediaType == (long)FrameType.FrameTypeJPEG ||
                    _index[i].MediaType == (long)FrameType.FrameTypePNG)
                {
                    if (_index[i].EndTimeStamp >= time)
                    {
                        ret = _index[i];
                        break;
                    }
                }
            }
            if (ret.EndTimeStamp != -666L)
                return ret;
            return _index[_index.Length - 1];
        }

        /// <summary>
        /// Returns the first audio entry ending at or after time, or the -666 marker when there is
        /// none; GetFrame checks for that marker before using the result.
        /// </summary>
        private TileImageInfo GetNextTileAudioInfo(long time)
        {
            var ret = new TileImageInfo { EndTimeStamp = -666L };
            for (int i = 0; i < _index.Length; i++)
            {
                if (_index[i].MediaType == (long)FrameType.Audio)
                {
                    if (_index[i].EndTimeStamp >= time)
                    {
                        ret = _index[i];
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Orders tiles by FirstTimeStamp; DesTile and AesTile declare IComparable, and this method
        /// serves as its implementation. Anything that is not a Tile, including null, throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            var tile = obj as Tile;
            if (tile != null)
                return FirstTimeStamp.CompareTo(tile.FirstTimeStamp);
            throw new ArgumentException("object is not a tile");
        }

        /// <summary>
        /// The size is shown in whole kilobytes, so integer division turns 1500 bytes into 1kB.
        /// </summary>
        public override string ToString()
        {
            return $"Tile [ {ID} ], {Track}, size {Size / 1024}kB, Start {FirstTimeStamp.LongToDateTime()}, Stop {LastTimeStamp.LongToDateTime()}";
        }
    }

    /// <summary>
    /// Makes the factory produce AES-encrypted tiles.
    /// </summary>
    public class AesTileFactory : TileFactory
    {
        protected override Tile CreateTile(ISolneDorSequence seq)
        {
            return new AesTile(seq);
        }
    }

    /// <summary>
    /// Tile whose index is XOR-masked with a key stored in the file itself, and whose data blocks
    /// are XOR-masked and then DES-decrypted at their start.
    /// </summary>
    internal class DesTile : Tile, IComparable
    {
        private byte[] _xorBytes;
        private byte[] _desKey;
        private byte[] _desIV;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DesTile));

        internal DesTile(ISolneDorSequence s)
            : base(s)
        {
        }

        /// <summary>
        /// Splits the 16-byte password: even bytes 0, 2 … 14 form the DES key and odd bytes 1, 3 …
        /// 15 form the IV.
        /// </summary>
        protected override void AfterOpen(object passwordInfo)
        {
            var pwd = (byte[])passwordInfo;
            _desKey = new byte[8];
            _desIV = new byte[8];
            for (var i = 0; i < _desKey.Length; i++)
            {
                _desKey[i] = pwd[(2 * i)];
                _desIV[i] = pwd[(2 * i) + 1];
            }
        }

        /// <summary>
        /// Reads the block in a loop, because Stream.Read may return fewer bytes than requested; a
        /// zero-byte read before the block is complete fails.
        /// </summary>
        internal override bool DecryptData(TileImageInfo info, CachedDecryptedData cachedData, out byte[] data1)
        {
            data1 = new byte[info.Length];
            try
            {
                DataStream.Seek(info.Offset, SeekOrigin.Begin);

                var numbytes = 0;
                while (numbytes != data1.Length)
                {
                    var read = DataStream.Read(data1, numbytes, data1.Length - numbytes);
                    if (read == 0)
                    {
                        Log.Warn("GetMediaFrame", "Unexpected end of stream");
                        return false;
                    }
                    numbytes += read;
                }
            }
            catch (Exception e)
            {
                Log.Warn("GetMediaFrame", e.Message);
                return false;
            }

            // Only the first n bytes are decrypted: n is the smaller of the block length and the
            // XOR key length, rounded down to a multiple of the 8-byte DES block. A 100-byte block
            // with a 4096-byte key gives 96, and the last 4 bytes stay as read.
            var n = Math.Min(data1.Length, _xorBytes.Length);
            if (n % 8 != 0)
                n = (n >> 3) << 3;

            var temp = new byte[n];
            Array.Copy(data1, 0, temp, 0, n);
            // Applies the key byte by byte without wrapping, before DES decryption.
            Xor(temp, _xorBytes, false);
            byte[] crypt;
            CryptUtils.DecryptDES(_desKey, _desIV, temp, out crypt);
            // The decrypted bytes overwrite the start of the block, and the rest of the block is
            // left in place.
            Array.Copy(crypt, 0, data1, 0, crypt.Length);
            return true;
        }

        /// <summary>
        /// The file ends with a 12-byte trailer whose first 4 bytes hold the index length and the
        /// next 4 the XOR key length; index and key sit directly before it. With a 1000-byte file,
        /// a 300-byte index and a 100-byte key, the index starts at 1000 - 412 = 588 and the key at
        /// 888.
        /// </summary>
        protected override bool DecryptTileInfo(out byte[] unzipped)
        {
            if (TileFile.Length < 12)
            {
                unzipped = new byte[0];
                return false;
            }

            DataStream = TileFile.OpenRead();
            var s = new byte[12];
            DataStream.Position = DataStream.Length - s.Length;
            DataStream.Read(s, 0, s.Length);

            var lengthOfIndex = (int)s.ReadIntX(4, 0);
            var lengthOfXor = (int)s.ReadIntX(4, 4);

            // The sum is computed as long so large lengths cannot overflow before being compared
            // with the file length.
            if (lengthOfIndex < 0 || lengthOfXor < 0 || 12L + lengthOfXor + lengthOfIndex > DataStream.Length)
            {
                Log.Warn("Open", "Bad index or xor length in " + TileFile.FullName + ": " + lengthOfIndex + " / " + lengthOfXor);
                unzipped = new byte[0];
                return false;
            }

            DataStream.Position = (int)DataStream.Length - (12 + lengthOfXor + lengthOfIndex);
            var pack = new byte[lengthOfIndex];
            DataStream.Read(pack, 0, lengthOfIndex);

            _xorBytes = new byte[lengthOfXor];
            // The key is kept in a field because DecryptData reuses it for every block.
            DataStream.Read(_xorBytes, 0, lengthOfXor);
            // The index is XOR-masked with the key repeated cyclically, so it may be longer than
            // the key.
            Xor(pack, _xorBytes, true);

            // Expand reports success with 0; any other value fails the open.
            if (pack.Expand(out unzipped) != 0)
            {
                Log.Warn("Open", "Cannot expand zipped data");
                return false;
            }

            // Rejects an expanded index that does not consist of the 35-byte header and whole
            // 26-byte entries.
            if (((unzipped.Length - PRIMARY_INDEX_HEADER_LENGTH) % PRIMARY_INDEX_DS_LENGTH) != 0)
            {
                string warning = "Bad uncompressed data size: ( " + unzipped.Length + " - " + PRIMARY_INDEX_HEADER_LENGTH + " ) % " + PRIMARY_INDEX_DS_LENGTH + " != 0, == " + ((unzipped.Length - PRIMARY_INDEX_HEADER_LENGTH) % PRIMARY_INDEX_DS_LENGTH);
                Log.Warn("Open", warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// In repeat mode the key wraps around to cover the whole array; otherwise only the first
        /// min(array, key) bytes are changed.
        /// </summary>
        private void Xor(byte[] array, byte[] xor, bool repeat)
        {
            var n = array.Length;
            if (!repeat)
            {
                n = Math.Min(array.Length, xor.Length);
                for (var i = 0; i < n; i++)
                    array[i] ^= xor[i];
            }
            else
            {
                for (var i = 0; i < n; i++)
                    array[i] = (byte)(array[i] ^ xor[i % xor.Length]);
            }
        }
    }

    /// <summary>
    /// Tile whose trailer, index and data blocks are each decrypted with DecryptWithPrependedIv; it
    /// carries no XOR section and caches the last decrypted block per cache object.
    /// </summary>
    internal class AesTile : Tile, IComparable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AesTile));
        private AesDecryption _decryption;

        internal AesTile(ISolneDorSequence s)
            : base(s)
        {
        }

        /// <summary>
        /// The decryptor must exist before Open calls DecryptTileInfo, which is why it is built
        /// here and not in AfterOpen.
        /// </summary>
        protected override void BeforeOpen(object passwordInfo)
        {
            var pwd = (KeyParameter)passwordInfo;
            _decryption = new AesDecryption(pwd);
        }

        protected override bool DecryptTileInfo(out byte[] unzipped)
        {
            unzipped = new byte[0];
            // The trailer is 12 + 32 = 44 bytes, so a smaller file cannot hold it.
            if (TileFile.Length < 12 + 32)
            {
                Log.Debug("DecryptTileInfo", $"File {TileFile.FullName} is too small ({TileFile.Length} bytes)");
                return false;
            }

            DataStream = TileFile.OpenRead();
            var s = new byte[12 + 32];
            DataStream.Position = DataStream.Length - s.Length;
            DataStream.Read(s, 0, s.Length);

            var decrypted = _decryption.DecryptWithPrependedIv(s);

            var lengthOfIndex = (int)decrypted.ReadIntX(4, 0);
            var lengthOfXor = (int)decrypted.ReadIntX(4, 4);

            // Files with an XOR section are rejected by this tile type.
            if (lengthOfXor != 0)
            {
                Log.Debug("DecryptTileInfo", $"File {TileFile.FullName} has lenghtOfXor != 0 ({lengthOfXor} bytes)");
                return false;
            }

            if (lengthOfIndex < 0 || 12L + 32 + lengthOfIndex > DataStream.Length)
            {
                Log.Debug("DecryptTileInfo", $"File {TileFile.FullName} has bad index length ({lengthOfIndex} bytes)");
                return false;
            }

            // The encrypted index sits directly before the 44-byte trailer.
            DataStream.Position = (int)DataStream.Length - (12 + 32 + lengthOfIndex);
            var pack = new byte[lengthOfIndex];
            DataStream.Read(pack, 0, lengthOfIndex);

            var decrytedPack = _decryption.DecryptWithPrependedIv(pack);
            if (decrytedPack.Expand(out unzipped) != 0)
            {
                Log.Debug("DecryptTileInfo", "Cannot expand zipped data");
                return false;
            }

            if (((unzipped.Length - PRIMARY_INDEX_HEADER_LENGTH) % PRIMARY_INDEX_DS_LENGTH) != 0)
            {
                string warning = "Bad uncompressed data size: ( " + unzipped.Length + " - " + PRIMARY_INDEX_HEADER_LENGTH + " ) % " + PRIMARY_INDEX_DS_LENGTH + " != 0, == " + ((unzipped.Length - PRIMARY_INDEX_HEADER_LENGTH) % PRIMARY_INDEX_DS_LENGTH);
                Log.Debug("DecryptTileInfo", warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A cache hit needs the same offset and length as the last block decrypted into this
        /// cache. Because Open checked that blocks are contiguous, these two values identify a
        /// block. The cached array is returned itself, and GetMediaFrame only copies out of it.
        /// </summary>
        internal override bool DecryptData(TileImageInfo info, CachedDecryptedData cachedData, out byte[] data1)
        {
            if (cachedData.TileImageInfo.Offset == info.Offset &&
               cachedData.TileImageInfo.Length == info.Length)
            {
                data1 = cachedData.DecryptedData;
                return true;
            }

            data1 = new byte[info.Length];
            try
            {
                DataStream.Seek(info.Offset, SeekOrigin.Begin);

                var numbytes = 0;
                while (numbytes != data1.Length)
                {
                    var read = DataStream.Read(data1, numbytes, data1.Length - numbytes);
                    if (read == 0)
                    {
                        Log.Warn("GetMediaFrame", "Unexpected end of stream");
                        return false;
                    }
                    numbytes += read;
                }
            }
            catch (Exception e)
            {
                Log.Warn("GetMediaFrame", e.Message);
                return false;
            }

            var decrypted = _decryption.DecryptWithPrependedIv(data1);
            data1 = decrypted;

            // Remembers this block so repeated lookups within the same entry skip reading and
            // decryption.
            cachedData.TileImageInfo = info;
            cachedData.DecryptedData = decrypted;

            return true;
        }
    }

    /// <summary>
    /// Makes the factory produce DES-encrypted tiles.
    /// </summary>
    public class DesTileFactory : TileFactory
    {
        protected override Tile CreateTile(ISolneDorSequence seq)
        {
            return new DesTile(seq);
        }
    }

    /// <summary>
    /// Parses a secondary index into tiles, leaving the concrete tile type to CreateTile.
    /// </summary>
    public abstract class TileFactory
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (TileFactory));
        protected abstract Tile CreateTile(ISolneDorSequence seq);

        /// <summary>
        /// The data must be a 35-byte header plus whole 22-byte records, for example 35 + 2*22 = 79
        /// bytes for two tiles. Any other length, or zero records, yields an empty list. Tiles that
        /// fail Check are logged and left out.
        /// </summary>
        internal IEnumerable<Tile> CreateTiles(ISolneDorSequence seq, byte[] data)
        {
            var ret = new List<Tile>();
            if (((data.Length - 35) % Tile.SECONDARY_INDEX_DS_LENGTH) != 0)
                return ret;

            var noOfTiles = (data.Length - 35) / Tile.SECONDARY_INDEX_DS_LENGTH;
            if (noOfTiles == 0)
                return ret;

            var tiles = ParseTilesFromSequence(seq, data, noOfTiles);
            for (var i = 0; i < noOfTiles; i++)
                if (tiles[i].Check())
                    ret.Add(tiles[i]);
                else
                    Log.Warn("CreateTiles", " Bad tile : " + tiles[i]);
            return ret;
        }

        /// <summary>
        /// Columns are read in order for all tiles: IDs, tracks, one skipped byte per tile, first
        /// timestamps, last timestamps, two skipped bytes per tile, sizes.
        /// </summary>
        private Tile[] ParseTilesFromSequence(ISolneDorSequence seq, byte[] data, int noOfTiles)
        {
            var tiles = new Tile[noOfTiles];
            for (var i = 0; i < noOfTiles; i++)
                tiles[i] = CreateTile(seq);

            var offset = 35;
            for (var i = 0; i < noOfTiles; i++)
                ReadID(tiles[i], data, ref offset);
            for (var i = 0; i < noOfTiles; i++)
                ReadTrack(tiles[i], data, ref offset);
            offset += noOfTiles;
            for (var i = 0; i < noOfTiles; i++)
                ReadFirstTimeStamp(tiles[i], seq.RefTime, data, ref offset);
            for (var i = 0; i < noOfTiles; i++)
                ReadLastTimeStamp(tiles[i], seq.RefTime, data, ref offset);
            offset += noOfTiles * 2;
            for (var i = 0; i < noOfTiles; i++)
                ReadSize(tiles[i], data, ref offset);

            return tiles;
        }

        /// <summary>
        /// Each reader leaves the tile field and the offset unchanged when too few bytes remain.
        /// </summary>
        private void ReadID(Tile tile, byte[] data, ref int offset)
        {
            const int LENGTH = 3;
            if (data.Length < offset + LENGTH)
            {
                Log.Warn("ReadID", "Data.Length < offset + LENGTH / " + data.Length + " < " + offset + " + " + LENGTH);
                return;
            }
            tile.ID = data.ReadIntX(LENGTH, ref offset);
        }

        private void ReadTrack(Tile tile, byte[] data, ref int offset)
        {
            const int LENGTH = 1;
            if (data.Length < offset + LENGTH)
            {
                Log.Warn("ReadTrack", "Data.Length < offset + LENGTH / " + data.Length + " < " + offset + " + " + LENGTH);
                return;
            }
            tile.Track = (Track)data.ReadIntX(LENGTH, ref offset);
        }

        private void ReadFirstTimeStamp(Tile tile, long sequenceReferenceTime, byte[] data, ref int offset)
        {
            const int LENGTH = 5;
            if (data.Length < offset + LENGTH)
            {
                Log.Warn("ReadFirstTimeStamp", "Data.Length < offset + LENGTH / " + data.Length + " < " + offset + " + " + LENGTH);
                return;
            }
            // Timestamps are stored relative to the sequence's reference time.
            tile.FirstTimeStamp = data.ReadIntX(LENGTH, ref offset);
            tile.FirstTimeStamp += sequenceReferenceTime;
        }

        private void ReadLastTimeStamp(Tile tile, long sequenceReferenceTime, byte[] data, ref int offset)
        {
            const int LENGTH = 5;
            if (data.Length < offset + LENGTH)
            {
                Log.Warn("readLastTimeStamp", "data.Length < offset + LENGTH / " + data.Length + " < " + offset + " + " + LENGTH);
                return;
            }
            tile.LastTimeStamp = data.ReadIntX(LENGTH, ref offset);
            tile.LastTimeStamp += sequenceReferenceTime;
        }

        private void ReadSize(Tile tile, byte[] data, ref int offset)
        {
            const int LENGTH = 5;
            if (data.Length < offset + LENGTH)
            {
                Log.Warn("ReadSize", "Data.Length < offset + LENGTH / " + data.Length + " < " + offset + " + " + LENGTH);
                return;
            }
            tile.Size = data.ReadIntX(LENGTH, ref offset);
        }
    }

    /// <summary>
    /// Being a struct, every entry handed out by the lookups is a copy, so changing it does not
    /// alter the index.
    /// </summary>
    internal struct TileImageInfo
    {
        public long StartTimeStamp;
        public int Offset;
        public int Length;
        public long MediaType;
        public long EndTimeStamp;
        public bool ContentFramePacked;

        public override string ToString()
        {
            return $"{"TileImageInfo"} StartTimeStamp {StartTimeStamp.LongToDateTime()}, Data Offset{Offset}";
        }
    }
}
