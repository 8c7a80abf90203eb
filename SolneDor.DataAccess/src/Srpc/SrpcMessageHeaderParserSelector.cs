using System;

namespace SolneDor.DataAccess.Srpc
{
	/// <summary>
	/// Chooses the message header parser for a protocol version.
	/// </summary>
	internal class SrpcMessageHeaderParserSelector
	{
		private readonly ISrpcMessageHeaderParser _version2Parser = new SrpcVersion2MessageHeaderParser();
		private readonly ISrpcMessageHeaderParser _version3Parser = new SrpcVersion3MessageHeaderParser();

		/// <summary>
		/// Throws NotSupportedException for a version other than 2 and 3, the ones the
		/// transmission header accepts.
		/// </summary>
		internal ISrpcMessageHeaderParser GetParser(Version version)
		{
			if (version == SrpcVersion.Version2)
				return _version2Parser;
			if (version == SrpcVersion.Version3)
				return _version3Parser;
			throw new NotSupportedException($"Unsupported Srpc version: {version}");
		}
	}
}
