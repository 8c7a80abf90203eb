using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using SolneDor.Base.Helpers;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector
{
    /// <summary>
    /// The HTTPS certificate of the web server (the PKCS#12 data and password of the runtime entity): kept in the
    /// machine's personal store and bound to the listening port through the HTTP server API (netsh), as HttpListener
    /// takes its certificate from that binding.
    /// </summary>
    public class CertificateHandler : ICertificateHandler
    {
        private readonly X509Certificate2 _certificate;

        public CertificateHandler(CertificateData data)
        {
            _certificate = new X509Certificate2(data.Data, data.Password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
        }

        public bool IsCertificateValid() => _certificate.NotBefore <= DateTime.Now && DateTime.Now <= _certificate.NotAfter;

        public DateTime GetCertificateValidity() => _certificate.NotAfter;

        public string GetCertificateInfo() => _certificate.ToString(true);

        public void StoreCertificate()
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(_certificate);
            }
        }

        public void BindCertificateToPort(int bindToPort, string applicationId)
        {
            UnBindCertificateFromPort(bindToPort);
            Netsh($"http add sslcert ipport=0.0.0.0:{bindToPort} certhash={_certificate.Thumbprint} appid={{{applicationId}}}");
        }

        public void UnBindCertificateFromPort(int bindToPort) => Netsh($"http delete sslcert ipport=0.0.0.0:{bindToPort}");

        public string GetBase64EncodedCertificate() => Convert.ToBase64String(_certificate.RawData);

        private static void Netsh(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("netsh", arguments) { CreateNoWindow = true, UseShellExecute = false }))
            {
                process?.WaitForExit();
            }
        }
    }
}
