/*
 * Chooses a certificate validator. With no certificate file in the configuration directory, it
 * returns the default validator and its built-in expected hash. Otherwise the file's bytes become
 * a CustomCertificateValidator that compares against that certificate's hash.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SolneDor.Base;
using IFileSystem = System.IO.Abstractions.IFileSystem;

namespace SolneDor.DataAccess.Certificate
{
    public static class CertificateValidatorFactory
    {
        public static ICertificateValidator GetCertificateValidator(IFileSystem filesystem)
        {
            var localPublicKeyFilePath = FileUtils.CombinePath(EnvironmentUtils.GetConfigurationDirectory(),
                                                               "cayugaCore.crt");

            // A missing file is not an error and falls back to the default validator. An existing
            // file that is empty or cannot be parsed throws CryptographicException instead.
            if (!filesystem.File.Exists(localPublicKeyFilePath))
            {
                return new DefaultCertificateValidator();
            }

            var certificateBytes = filesystem.File.ReadAllBytes(localPublicKeyFilePath);

            if (certificateBytes.Length == 0)
            {
                throw new CryptographicException("Local stored public key can't be loaded, file " +
                                                 localPublicKeyFilePath + " is empty.");
            }

            // Any parse failure is rethrown as CryptographicException naming the file, keeping
            // only the inner exception's message.
            try
            {
                return new CustomCertificateValidator(new X509Certificate(certificateBytes));
            }
            catch (Exception ex)
            {
                throw new CryptographicException("Local stored public key can't be loaded, file " +
                                                 localPublicKeyFilePath + " is corrupt: " + ex.Message);
            }
        }
    }
}
