using System;
using System.Collections.Concurrent;

namespace SolneDor.DataAccess.Srpc
{
	/// <summary>
	/// Request names by the identifier that the provider makes of them, so that a received
	/// identifier can be turned back into its name.
	/// </summary>
	public class SrpcRequestNameRepository : ISrpcRequestNameRepository
	{
		private readonly ISrpcRequestNameIdentifierProvider _identifierProvider;
		private readonly ConcurrentDictionary<string, string> _names = new ConcurrentDictionary<string, string>();

		public SrpcRequestNameRepository(ISrpcRequestNameIdentifierProvider identifierProvider)
		{
			_identifierProvider = identifierProvider;
		}

		public void AddRequestName(string requestName)
		{
			_names[Convert.ToBase64String(_identifierProvider.Create(requestName))] = requestName;
		}

		/// <summary>
		/// An identifier of no added name gives an empty string.
		/// </summary>
		public string GetRequestName(byte[] identifier)
		{
			return identifier != null && _names.TryGetValue(Convert.ToBase64String(identifier), out var name) ? name : string.Empty;
		}
	}
}
