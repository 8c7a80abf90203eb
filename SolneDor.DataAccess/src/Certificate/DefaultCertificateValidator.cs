/*
 * Checks a certificate by comparing its hash string with ExpectedHash using ordinal,
 * case-sensitive string equality. Subclasses change only ExpectedHash, never the comparison.
 */
using System.Security.Cryptography.X509Certificates;

namespace SolneDor.DataAccess.Certificate
{
    public class DefaultCertificateValidator : ICertificateValidator
    {
        protected virtual string ExpectedHash => "737B969F37158B9194885A507BE28FAD5A78F717";

        public bool ValidateCertificate(X509Certificate certificate)
        {
            var actualHash = certificate?.GetCertHashString();

            return string.Equals(ExpectedHash, actualHash);
        }
    }
}
