/*
 * Replaces the default expected hash with the hash string of the certificate passed to the
 * constructor, leaving the comparison itself to the base class.
 */
using System.Security.Cryptography.X509Certificates;

namespace SolneDor.DataAccess.Certificate
{
    public class CustomCertificateValidator : DefaultCertificateValidator
    {
        private readonly X509Certificate _localCertificate;

        public CustomCertificateValidator(X509Certificate certificate)
        {
            _localCertificate = certificate;
        }

        protected override string ExpectedHash => _localCertificate?.GetCertHashString();
    }
}
