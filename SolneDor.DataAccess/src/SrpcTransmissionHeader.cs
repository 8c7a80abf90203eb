/*
 * Builds and parses the fixed 13-byte header that comes before an Srpc transmission: four magic
 * bytes, a three-byte version, one encryption byte, one compression byte and a four-byte message
 * size, placed by the static SrpcHeaderField offsets. Parse checks the magic and version bytes
 * against the constants and throws on a mismatch. TryParse wraps Parse and turns any exception
 * into false. ToByteArray writes the same layout back, always taking the magic and version bytes
 * from the constants.
 */
using SolneDor.Base;
using System;

namespace SolneDor.DataAccess
{
    public class SrpcTransmissionHeader
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(SrpcTransmissionHeader));
        /// <summary>
        /// Every header must start with these bytes; Parse rejects any other prefix.
        /// </summary>
        private static byte[] MagicBytes = { 0xA0, 0xB0, 0xC0, 0xD0 };
        /// <summary>
        /// Parse accepts only this exact sequence, and ToByteArray always writes it.
        /// </summary>
        private static byte[] VersionBytes = { 0x02, 0x00, 0x00 };

        internal enum CompressionType : byte
        {
            None = 0x00,
            Zip = 0x01
        };

        /// <summary>
        /// Each field starts where the previous one ends, which gives offsets 0, 4, 7, 8 and 9.
        /// Static initializers run in textual order, so each field can read the one declared above
        /// it; reordering them would read a field that is still null.
        /// </summary>
        private static SrpcHeaderField MagicBytesField = new SrpcHeaderField(0, 4);
        private static SrpcHeaderField VersionField = new SrpcHeaderField(MagicBytesField.Index + MagicBytesField.Length, 3);
        private static SrpcHeaderField EncryptionField = new SrpcHeaderField(VersionField.Index + VersionField.Length, 1);
        private static SrpcHeaderField CompressionField = new SrpcHeaderField(EncryptionField.Index + EncryptionField.Length, 1);
        private static SrpcHeaderField SizeOfMessageField = new SrpcHeaderField(CompressionField.Index + CompressionField.Length, 4);

        internal byte Compression;
        internal byte Encryption;
        internal int SizeOfMessage;
        /// <summary>
        /// The protocol version the Srpc header parser reads and writes in the version field.
        /// </summary>
        internal Version Version;

        /// <summary>
        /// Equals the sum of the field lengths, 4+3+1+1+4, so it must change together with the
        /// field table.
        /// </summary>
        internal const int Size = 13;

        internal bool IsCompressed
        {
            // Any nonzero byte counts as true, so a parsed value of 0x02 also reads as compressed.
            get { return Convert.ToBoolean(this.Compression); }
        }

        internal bool IsEncrypted
        {
            get { return Convert.ToBoolean(this.Encryption); }
        }

        /// <summary>
        /// Returns false instead of throwing for any failure in Parse, such as null or short data
        /// or bad magic or version bytes; header is null in that case.
        /// </summary>
        internal static bool TryParse(byte[] data, out SrpcTransmissionHeader header)
        {
            header = null;
            try
            {
                header = Parse(data);
            }
            catch (Exception)
            {
                header = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Needs at least Size bytes starting at index 0; shorter data makes the ArraySegment or
        /// the byte reads throw. Bytes after the header are ignored, and Version is not set.
        /// </summary>
        internal static SrpcTransmissionHeader Parse(byte[] data)
        {
            SrpcTransmissionHeader header = new SrpcTransmissionHeader();

            if (!MagicBytes.EqualsContent(new ArraySegment<byte>(data, MagicBytesField.Index, MagicBytesField.Length)))
            {
                Log.Info("Parse", String.Format("Bad magic bytes in header: {0}", data.ToHexString(Size)));
                throw new ArgumentException("Bad magic bytes in header");
            }
            if (!VersionBytes.EqualsContent(new ArraySegment<byte>(data, VersionField.Index, VersionField.Length)))
            {
                Log.Info("Parse", String.Format("Bad version in header: {0}", data.ToHexString(SrpcTransmissionHeader.Size)));

                throw new ArgumentException("Bad version in header");
            }

            header.Encryption = data[EncryptionField.Index];
            header.Compression = data[CompressionField.Index];

            // ReadInt4 advances the index by reference, so a local copy of the field offset is
            // passed.
            int dataIndex = SizeOfMessageField.Index;
            header.SizeOfMessage = ByteArraySerializer.ReadInt4(data, ref dataIndex);
            return header;
        }

        /// <summary>
        /// Encryption is stored as 0x01 or 0x00, and Version stays null in this constructor.
        /// </summary>
        internal SrpcTransmissionHeader(bool isCompressed, bool isEncrypted, int messageSize)
        {
            Compression = (isCompressed) ? (byte)CompressionType.Zip : (byte)CompressionType.None;
            Encryption = (isEncrypted) ? (byte)0x01 : (byte)0x00;
            SizeOfMessage = messageSize;
        }

        internal SrpcTransmissionHeader(Version version, bool isCompressed, bool isEncrypted, int messageSize)
            : this(isCompressed, isEncrypted, messageSize)
        {
            Version = version;
        }

        /// <summary>
        /// Gives an unencrypted, uncompressed header with size 0, which Parse then fills in.
        /// </summary>
        internal SrpcTransmissionHeader()
            : this(false, false, 0)
        {
        }

        /// <summary>
        /// Writes the fixed layout into a new array of Size bytes; the version bytes come from
        /// VersionBytes, not from the Version field.
        /// </summary>
        internal byte[] ToByteArray()
        {
            var data = new byte[Size];

            Array.Copy(MagicBytes, 0, data, MagicBytesField.Index, MagicBytesField.Length);
            Array.Copy(VersionBytes, 0, data, VersionField.Index, VersionField.Length);

            // The index is reset to each field's offset before every write, because PutIntX moves
            // it by reference.
            int dataIndex = EncryptionField.Index;
            ByteArraySerializer.PutIntX(Encryption, data, EncryptionField.Length, ref dataIndex);
            dataIndex = CompressionField.Index;
            ByteArraySerializer.PutIntX(Compression, data, CompressionField.Length, ref dataIndex);
            dataIndex = SizeOfMessageField.Index;
            ByteArraySerializer.PutIntX(SizeOfMessage, data, SizeOfMessageField.Length, ref dataIndex);

            return data;
        }
    }
}
