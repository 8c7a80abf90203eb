/*
 * Supplies SHA-512 as the hash the base provider uses to derive request name identifiers.
 */
using SolneDor.Base.Cryptography;

namespace SolneDor.DataAccess.Srpc {
	public class SrpcVersion3RequestNameIdentifierProvider : HashedRequestNameIdentifierProvider {
		protected override IHashAlgorithm CreateAlgorithm() {
			return new Sha512Algorithm();
		}
	}
}
