/*
 * Reads and writes the fixed 13-byte transmission header that precedes an Srpc message: four magic
 * bytes, a three-byte version, one byte each for encryption and compression, and a four-byte
 * message size. Parse throws on bad magic or on a version outside the supported list, and TryParse
 * turns any exception into false with a null header. ToByteArray lays out the same fields at the
 * same offsets.
 */
using System;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc {
	internal class SrpcTransmissionHeaderParser {
		private readonly byte[] _magicBytes = { 0xA0, 0xB0, 0xC0, 0xD0 };
		/// <summary>
		/// Parse accepts only the two versions listed here; ToByteArray writes whatever version the
		/// header holds without checking it.
		/// </summary>
		private readonly Version[] _supportedVersions = { SrpcVersion.Version2, SrpcVersion.Version3 };
		private readonly SrpcHeaderField _magicBytesField = new SrpcHeaderField(0, 4);
		private readonly SrpcHeaderField _versionField = new SrpcHeaderField(4, 3);
		private readonly SrpcHeaderField _encryptionField = new SrpcHeaderField(7, 1);
		private readonly SrpcHeaderField _compressionField = new SrpcHeaderField(8, 1);
		private readonly SrpcHeaderField _sizeOfMessageField = new SrpcHeaderField(9, 4);

		internal bool TryParse(byte[] data, out SrpcTransmissionHeader header) {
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

		internal SrpcTransmissionHeader Parse(byte[] data) {
			var transmissionHeader = new SrpcTransmissionHeader();

			if (!_magicBytes.EqualsContent(new ArraySegment<byte>(data, _magicBytesField.Index, _magicBytesField.Length)))
				throw new ArgumentException("Bad magic bytes in header");

			// Bytes 4 to 6 become Major, Minor and Build, so bytes 3, 1, 0 give 3.1.0. Contains
			// uses Version equality, so the parsed value must equal a supported entry exactly.
			var version = new Version(data[_versionField.Index], data[_versionField.Index + 1], data[_versionField.Index + 2]);
			if (!_supportedVersions.Contains(version))
				throw new ArgumentException($"Unsupported Srpc version: {version}");

			transmissionHeader.Version = version;

			transmissionHeader.Encryption = data[_encryptionField.Index];
			transmissionHeader.Compression = data[_compressionField.Index];

			int index = _sizeOfMessageField.Index;
			transmissionHeader.SizeOfMessage = ByteArraySerializer.ReadInt4(data, ref index);

			return transmissionHeader;
		}

		internal byte[] ToByteArray(SrpcTransmissionHeader header) {
			// 13 is where the size field ends: offset 9 plus length 4.
			var data = new byte[13];
			Array.Copy(_magicBytes, 0, data, _magicBytesField.Index, _magicBytesField.Length);
			
			var currentIndex = _versionField.Index;
			data[currentIndex] = (byte) header.Version.Major;
			data[++currentIndex] = (byte) header.Version.Minor;
			data[++currentIndex] = (byte) header.Version.Build;

			currentIndex = _encryptionField.Index;
			ByteArraySerializer.PutIntX(header.Encryption, data, _encryptionField.Length, ref currentIndex);

			currentIndex = _compressionField.Index;
			ByteArraySerializer.PutIntX(header.Compression, data, _compressionField.Length, ref currentIndex);

			currentIndex = _sizeOfMessageField.Index;
			ByteArraySerializer.PutIntX(header.SizeOfMessage, data, _sizeOfMessageField.Length, ref currentIndex);

			return data;
		}
	}
}
