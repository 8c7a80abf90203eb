using SolneDor.Base.Cryptography;

namespace SolneDor.DataAccess.Srpc
{
	/// <summary>
	/// Names a request by the first four bytes of a hash of its name, the size of the identifier
	/// field in the message header. Subclasses choose the hash.
	/// </summary>
	public abstract class HashedRequestNameIdentifierProvider : ISrpcRequestNameIdentifierProvider
	{
		private const int IDENTIFIER_SIZE = 4;

		protected abstract IHashAlgorithm CreateAlgorithm();

		public byte[] Create(string name)
		{
			var hash = CreateAlgorithm().CalculateHash(name);
			var identifier = new byte[IDENTIFIER_SIZE];
			System.Array.Copy(hash, identifier, IDENTIFIER_SIZE);
			return identifier;
		}
	}
}
