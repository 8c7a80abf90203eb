/*
 * Declares a yes-or-no check that decides whether an X509 certificate is accepted.
 */
using System.Security.Cryptography.X509Certificates;

namespace SolneDor.DataAccess.Certificate
{
    public interface ICertificateValidator
    {
        bool ValidateCertificate(X509Certificate certificate);
    }
}
