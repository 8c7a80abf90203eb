/*
 * Reads and writes the version 3 message header, which extends the version 2 layout with a
 * length-prefixed token after the request identifier, so its size varies. The fixed part is 33
 * bytes: type, 16-byte message ID, error code, request identifier, token length and parameter
 * size, with the token bytes placed between the last two. Request identifiers are the first four
 * bytes of a SHA-512 hash of the request name.
 */
using System;
using SolneDor.Base;
using SolneDor.Base.Cryptography;

namespace SolneDor.DataAccess.Srpc {
	internal class SrpcVersion3MessageHeaderParser : ISrpcMessageHeaderParser {
		private readonly IHashAlgorithm _algorithm = new Sha512Algorithm();
		private const int BASE_HEADER_SIZE = 33;
		private static readonly SrpcHeaderField TypeField = new SrpcHeaderField(0, 1);
		private static readonly SrpcHeaderField MessageIdField = new SrpcHeaderField(1, 16);
		private static readonly SrpcHeaderField ErrorField = new SrpcHeaderField(17, 4);
		private static readonly SrpcHeaderField HashedMessageNameField = new SrpcHeaderField(21, 4);
		private static readonly SrpcHeaderField SizeOfTokenField = new SrpcHeaderField(25, 4);
		/// <summary>
		/// Index -1 means this field has no fixed offset because it follows the token; Parse and
		/// ToByteArray use only its Length together with the running index.
		/// </summary>
		private static readonly SrpcHeaderField SizeOfParametersField = new SrpcHeaderField(-1, 4);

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

			if (data == null || data.Length == 0)
				return messageHeader;

			messageHeader.Type = data[TypeField.Index];

			messageHeader.MessageID = new byte[MessageIdField.Length];
			Array.Copy(data, MessageIdField.Index, messageHeader.MessageID, 0, MessageIdField.Length);

			int index = ErrorField.Index;
			messageHeader.ErrorCode = (int)ByteArraySerializer.ReadIntX(data, ErrorField.Length, ref index);

			messageHeader.RequestIdentifier = new byte[HashedMessageNameField.Length];
			Array.Copy(data, HashedMessageNameField.Index, messageHeader.RequestIdentifier, 0,
				HashedMessageNameField.Length);

			index = SizeOfTokenField.Index;
			// The token is read starting at offset 25, and the parameter size is then read from
			// wherever ReadByteArray leaves index, directly after the token.
			messageHeader.Token = ByteArraySerializer.ReadByteArray(data, ref index);
			messageHeader.SizeOfParameters = (int)ByteArraySerializer.ReadIntX(data, SizeOfParametersField.Length, ref index);

			return messageHeader;
		}

		public byte[] ToByteArray(SrpcMessageHeader header) {
			var data = new byte[GetHeaderSize(header)];

			data[TypeField.Index] = header.Type;

			var index = MessageIdField.Index;
			Array.Copy(header.MessageID, 0, data, index, MessageIdField.Length);

			index = ErrorField.Index;
			ByteArraySerializer.PutIntX(header.ErrorCode, data, ErrorField.Length, ref index);

			Array.Copy(header.RequestIdentifier, 0, data, index, 4);

			index = SizeOfTokenField.Index;
			ByteArraySerializer.PutInt4(ref data, ref index, header.Token.Length);
			ByteArraySerializer.PutByteArray(ref data, ref index, header.Token);
			ByteArraySerializer.PutIntX(header.SizeOfParameters, data, SizeOfParametersField.Length, ref index);

			return data;
		}

		public int GetHeaderSize(SrpcMessageHeader header) {
			// For example, a 16-byte token gives 33 + 16 = 49 bytes. Token must not be null,
			// because ToByteArray calls this method first to size its buffer.
			return BASE_HEADER_SIZE + header.Token.Length;
		}

		public byte[] CreateRequestIdentifier(string requestName) {
			byte[] requestIdentifier = _algorithm.CalculateHash(requestName);
			var requestNameIdentifier = new byte[4];
			Array.Copy(requestIdentifier, requestNameIdentifier, 4);

			return requestNameIdentifier;
		}

		#endregion
	}
}
