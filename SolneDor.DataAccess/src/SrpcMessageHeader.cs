/*
 * Reads and writes the fixed header placed in front of each SRPC message: a type byte at 0, a
 * 16-byte message id at 1, a 4-byte error code at 17, the 4-byte request identifier at 21 and the
 * 4-byte parameter size at 25. Parse fills a header from received bytes, TryParse turns its
 * exceptions into false, and ToByteArray writes the same layout back.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class SrpcMessageHeader
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public enum SrpcType : byte
        {
            Request = 0x00,
            Response = 0x01
        }

        /// <summary>
        /// Each field starts where the previous one ends, so 1+16+4+4+4 gives the 29 held in Size;
        /// a changed field length must keep Size in step.
        /// </summary>
        private static SrpcHeaderField TypeField = new SrpcHeaderField(0, 1);
        private static SrpcHeaderField MessageIdField = new SrpcHeaderField(1, 16);
        private static SrpcHeaderField ErrorField = new SrpcHeaderField(17, 4);
        private static SrpcHeaderField HashedMessageNameField = new SrpcHeaderField(21, 4);
        private static SrpcHeaderField SizeOfParametersField = new SrpcHeaderField(25, 4);

        internal const int Size = 29;
        internal byte Type;
        internal byte[] MessageID = new byte[MessageIdField.Length];
        internal int ErrorCode;
        internal byte[] RequestIdentifier = new byte[HashedMessageNameField.Length];
        /// <summary>
        /// Version 3 headers carry this token; it is empty when no token is sent.
        /// </summary>
        internal byte[] Token = new byte[0];
        internal int SizeOfParameters;

        internal static bool TryParse(byte[] data, out SrpcMessageHeader header)
        {
            header = null;
            try
            {
                // Data too short for the fields makes an Array.Copy in Parse throw, which ends
                // here as false with a null header.
                header = Parse(data);
            }
            catch (Exception e)
            {
                Log.Info("TryParse", "Exception: " + e);
                header = null;
                return false;
            }
            return true;
        }

        internal static SrpcMessageHeader Parse(byte[] data)
        {
            SrpcMessageHeader header = new SrpcMessageHeader();

            // Null or empty data yields a header with all defaults instead of failing: type 0
            // reads as a request, and the error and size are 0.
            if (data == null || data.Length == 0)
                return header;

            int pos;

            // The type byte is taken as it is, so any value other than 0 or 1 leaves both
            // IsRequest and IsResponse false.
            header.Type = data[TypeField.Index];

            Array.Copy(data, MessageIdField.Index, header.MessageID, 0, MessageIdField.Length);

            pos = ErrorField.Index;
            header.ErrorCode = (int)ByteArraySerializer.ReadIntX(data, ErrorField.Length, ref pos);

            Array.Copy(data, HashedMessageNameField.Index, header.RequestIdentifier, 0, HashedMessageNameField.Length);

            pos = SizeOfParametersField.Index;
            header.SizeOfParameters = (int)ByteArraySerializer.ReadIntX(data, SizeOfParametersField.Length, ref pos);

            return header;
        }

        internal SrpcMessageHeader(SrpcType type, Guid id, int errorCode, string messageName, int parameterSize)
        {
            this.Type = (byte)type;
            // The identifier is the first 4 bytes of the MD5 of the name, so a receiver must look
            // the name up again from this hash.
            this.RequestIdentifier = SrpcHashedRequestNames.CreateHash(messageName);
            // Guid.ToByteArray yields 16 bytes, the length of the message id field.
            this.MessageID = id.ToByteArray();
            this.SizeOfParameters = parameterSize;
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// The identifier comes from the header parser of the connection's version.
        /// </summary>
        internal SrpcMessageHeader(Srpc.SrpcType type, Guid id, int errorCode, byte[] requestIdentifier, int parameterSize)
        {
            Type = (byte)type;
            // Stored as given; ToByteArray copies 4 bytes from it, so a shorter array makes that
            // copy throw.
            RequestIdentifier = requestIdentifier;
            MessageID = id.ToByteArray();
            SizeOfParameters = parameterSize;
            ErrorCode = errorCode;
        }

        internal SrpcMessageHeader()
        {
            //Do nothing
        }

        internal byte[] ToByteArray()
        {
            byte[] data = new byte[SrpcMessageHeader.Size];

            data[TypeField.Index] = Type;

            int pos = MessageIdField.Index;
            Array.Copy(MessageID, 0, data, pos, MessageIdField.Length);

            pos = ErrorField.Index;
            ByteArraySerializer.PutIntX(ErrorCode, data, ErrorField.Length, ref pos);

            // The copy starts at the position PutIntX leaves in pos.
            Array.Copy(RequestIdentifier, 0, data, pos, 4);

            pos = SizeOfParametersField.Index;
            ByteArraySerializer.PutIntX(SizeOfParameters, data, SizeOfParametersField.Length, ref pos);

            return data;
        }

        internal bool IsError
        {
            // Only negative codes count as errors, the same rule as SrpcResult.IsSuccess.
            get { return ErrorCode < 0; }
        }

        internal bool IsRequest
        {
            get { return Type == (byte)SrpcType.Request; }
        }

        internal bool IsResponse
        {
            get { return Type == (byte)SrpcType.Response; }
        }
    }
}
