/*
 * Gives timed access to an exported image set already parsed by Importer. Image entries are sorted
 * by relative timestamp once, and each time lookup picks an entry, then reads and decrypts its
 * bytes from the export file. SetPass must succeed first, because it checks the password against
 * the stored encrypted hash and keeps it for every image decryption. Failed reads or decryptions
 * give empty arrays, not exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SolneDor.DataAccess.ImageExport
{
    public class ImportWrapper
    {
        private ExportData _exportData;
        private string _pass;

        internal ImportWrapper(ExportData exportData)
        {
            _exportData = exportData;
            // GetNext, GetPrev and the first/last relative time properties all depend on this
            // ascending relative-timestamp order.
            _exportData.ImageMetaData.Sort(SortMetaData);

            foreach (var md in _exportData.ImageMetaData)
            {

            }
        }

        /// <summary>
        /// Ties compare as 0, and List.Sort is unstable, so images with equal timestamps may swap
        /// places.
        /// </summary>
        static private int SortMetaData(ImageMetaData data1, ImageMetaData data2)
        {
            if (data1.RelativeTimestamp < data2.RelativeTimestamp)
            {
                return -1;
            }
            else if (data1.RelativeTimestamp > data2.RelativeTimestamp)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Orders captions by RelativeStart and breaks ties by text under the current culture,
        /// ignoring case; two captions at 100 give "alpha" before "Beta".
        /// </summary>
        static private int SortMetaData(TextMetaData data1, TextMetaData data2)
        {
            if (data1.RelativeStart < data2.RelativeStart)
            {
                return -1;
            }
            else if (data1.RelativeStart > data2.RelativeStart)
            {
                return 1;
            }
            else
            {
                return string.Compare(data1.Text, data2.Text, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        public string Filename { get => _exportData.Filename; }
        /// <summary>
        /// Accepts the password only if decrypting the stored encrypted hash yields exactly the
        /// hash computed from the metadata. A decryption exception leaves an empty array, which
        /// then fails the length check.
        /// </summary>
        public bool SetPass(string pass)
        {
            var decrypted = Array.Empty<byte>();
            try
            {
                decrypted = Cryptography.Decrypt(_exportData.EncryptedHash, pass);
            }
            catch (Exception)
            {
            }

            if (decrypted.Length != _exportData.Hash.Length)
            {
                return false;
            }

            for (int i = 0; i < decrypted.Length; i++)
            {
                if (decrypted[i] != _exportData.Hash[i])
                {
                    return false;
                }
            }

            // Stored only on success. ReadImage decrypts every image with this value.
            _pass = pass;

            return true;
        }

        public List<TextMetaData> GetTextMetaData(long timestamp)
        {
            // Both bounds are inclusive: a caption with start 100 and stop 200 matches every
            // timestamp from 100 through 200.
            var textList = _exportData.TextMetaData.FindAll(m => { return m.RelativeStart <= timestamp && m.RelativeStop >= timestamp; });
            textList.Sort(SortMetaData);

            return textList;
        }
        /// <summary>
        /// Returns the first image at or after time. With timestamps 0, 40 and 80, time 50 gives
        /// 80; it returns false if time is past the last image.
        /// </summary>
        public bool GetNext(long time, ref ImageMetaData refmeta)
        {
            foreach (var meta in _exportData.ImageMetaData)
            {
                if (meta.RelativeTimestamp >= time)
                {
                    refmeta = meta;
                    refmeta.Data = ReadImage(meta);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Scans backward for the last image at or before time; with timestamps 0, 40 and 80, time
        /// 50 returns 40.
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
        /// Needs at least one image. The strict comparison keeps the earlier entry on ties, so time
        /// 60 between 40 and 80 returns 40.
        /// </summary>
        public bool GetNearest(long time, ref ImageMetaData refmeta)
        {
            refmeta = _exportData.ImageMetaData[0];
            foreach (var meta in _exportData.ImageMetaData)
            {
                if (Math.Abs(meta.RelativeTimestamp - time)
                    < Math.Abs(refmeta.RelativeTimestamp - time))
                {
                    refmeta = meta;
                }
            }
            refmeta.Data = ReadImage(refmeta);
            return true;
        }

        /// <summary>
        /// Reopens the export file on each call, reads Length bytes at Offset and decrypts them
        /// with the stored password. Any exception yields an empty array.
        /// </summary>
        private byte[] ReadImage(ImageMetaData meta)
        {
            var result = Array.Empty<byte>();

            try
            {

                using (var readStream = File.OpenRead(_exportData.Filename))
                {
                    readStream.Seek(meta.Offset, SeekOrigin.Begin);
                    var readBytes = new byte[meta.Length];
                    readStream.Read(readBytes, 0, readBytes.Length);
                    readStream.Close();

                    result = Cryptography.Decrypt(readBytes, _pass);
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /*
         * Aktiver Alias
         */
        public string Alias { get => _exportData.Name; }

        /*
         * First and last image entry relative
         */
        public long FirstRelativeImageTime
        {
            // Valid only because the constructor sorted the list, and it needs at least one entry.
            get => _exportData.ImageMetaData[0].RelativeTimestamp;
        }
        public long LastRelativeImageTime
        {
            get => _exportData.ImageMetaData[_exportData.ImageMetaData.Count - 1].RelativeTimestamp;
        }
        /*
         * First and last image entry absolute (original timestamp)
         */
        public DateTime FirstAbsoluteImageTime
        {
            get
            {
                // Scans OriginalTimestamp values because the list is sorted by relative time, not
                // original time. An empty list returns MaxValue, and the matching scan below
                // returns MinValue.
                DateTime result = System.DateTime.MaxValue;
                foreach (var md in _exportData.ImageMetaData)
                {
                    if (md.OriginalTimestamp < result)
                    {
                        result = md.OriginalTimestamp;
                    }
                }
                return result;
            }
        }
        public DateTime LastAbsoluteImageTime
        {
            get
            {
                DateTime result = System.DateTime.MinValue;
                foreach (var md in _exportData.ImageMetaData)
                {
                    if (md.OriginalTimestamp > result)
                    {
                        result = md.OriginalTimestamp;
                    }
                }
                return result;
            }
        }
    }
}
