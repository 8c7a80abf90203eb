/*
 * Reads and writes the fixed 29-byte version 2 message header: a type byte, a 16-byte message ID,
 * a 4-byte error code, a 4-byte request identifier and a 4-byte parameter size.
 * CreateRequestIdentifier builds the identifier from the first four bytes of an MD5 hash of the
 * request name. Parse returns an empty header for null or empty input and otherwise reads fixed
 * offsets, and TryParse maps any exception to false.
 */
using System;
using SolneDor.Base;
using SolneDor.Base.Cryptography;

namespace SolneDor.DataAccess.Srpc {
	internal class SrpcVersion2MessageHeaderParser : ISrpcMessageHeaderParser {
		private readonly IHashAlgorithm _algorithm = new Md5Algorithm();
		private const int HEADER_SIZE = 29;
		private static readonly SrpcHeaderField TypeField = new SrpcHeaderField(0, 1);
		private static readonly SrpcHeaderField MessageIdField = new SrpcHeaderField(1, 16);
		private static readonly SrpcHeaderField ErrorField = new SrpcHeaderField(17, 4);
		private static readonly SrpcHeaderField HashedMessageNameField = new SrpcHeaderField(21, 4);
		private static readonly SrpcHeaderField SizeOfParametersField = new SrpcHeaderField(25, 4);

		#region ISrpcMessageHeaderParser Members
		public bool TryParse(byte[] data, out SrpcMessageHeader header) {
			header = null;

			try {
				header = Parse(data);
			}
			catch (Exception) {
				header = null;
				return false;
			}

			return true;
		}

		public SrpcMessageHeader Parse(byte[] data) {
			var messageHeader = new SrpcMessageHeader();

			// Null or empty data gives a default header with no fields set, and TryParse still
			// reports success; shorter non-empty data throws while indexing or copying.
			if (data == null || data.Length == 0)
				return messageHeader;

			messageHeader.Type = data[TypeField.Index];

			messageHeader.MessageID = new byte[MessageIdField.Length];
			Array.Copy(data, MessageIdField.Index, messageHeader.MessageID, 0, MessageIdField.Length);

			int index = ErrorField.Index;
			messageHeader.ErrorCode = (int)ByteArraySerializer.ReadIntX(data, ErrorField.Length, ref index);

			messageHeader.RequestIdentifier = new byte[HashedMessageNameField.Length];
			Array.Copy(data, HashedMessageNameField.Index, messageHeader.RequestIdentifier, 0, HashedMessageNameField.Length);

			index = SizeOfParametersField.Index;
			messageHeader.SizeOfParameters = (int)ByteArraySerializer.ReadIntX(data, SizeOfParametersField.Length, ref index);

			return messageHeader;
		}

		public byte[] ToByteArray(SrpcMessageHeader header) {
			byte[] data = new byte[HEADER_SIZE];

			data[TypeField.Index] = header.Type;

			int index = MessageIdField.Index;
			Array.Copy(header.MessageID, 0, data, index, MessageIdField.Length);

			index = ErrorField.Index;
			ByteArraySerializer.PutIntX(header.ErrorCode, data, ErrorField.Length, ref index);

			// Copies to index as PutIntX left it, not to HashedMessageNameField.Index, so it
			// relies on index having moved past the error field to offset 21.
			Array.Copy(header.RequestIdentifier, 0, data, index, 4);

			index = SizeOfParametersField.Index;
			ByteArraySerializer.PutIntX(header.SizeOfParameters, data, SizeOfParametersField.Length, ref index);

			return data;
		}

		public int GetHeaderSize(SrpcMessageHeader header) {
			return HEADER_SIZE;
		}

		public byte[] CreateRequestIdentifier(string requestName) {
			byte[] requestIdentifier = _algorithm.CalculateHash(requestName);
			return new[] { requestIdentifier[0], requestIdentifier[1], requestIdentifier[2], requestIdentifier[3] };
		}

		#endregion
	}
}
