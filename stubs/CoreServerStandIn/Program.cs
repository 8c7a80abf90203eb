// Console start of the VMS core server stand-in (CoreServer.cs). The port comes from the setting
// Port, else the client's default server port. With the setting CertificateFile it speaks TLS
// with a certificate made at start, whose public part it writes to that file for the client to
// trust (as cayugaCore.crt in the client's configuration directory). The settings User and
// Password give it a user to log in with.
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using SolneDor.Base;

namespace CoreServerStandIn
{
    public static class Program
    {
        public static void Main()
        {
            var settings = ConfigurationManager.AppSettings;
            var port = int.TryParse(settings["Port"], out var configured) ? configured : new ServerAddress().Port;
            X509Certificate2 certificate = null;
            if (!string.IsNullOrEmpty(settings["CertificateFile"]))
            {
                certificate = SelfSignedCertificate.Create("localhost");
                File.WriteAllBytes(settings["CertificateFile"], certificate.Export(X509ContentType.Cert));
            }
            using (var server = new CoreServer(certificate))
            {
                if (!string.IsNullOrEmpty(settings["User"]))
                {
                    server.AddUser(1000, settings["User"], settings["Password"] ?? string.Empty, -1);
                }
                server.Start(port);
                Console.WriteLine($"Core server stand-in on 127.0.0.1:{server.Port}; Enter ends it.");
                Console.ReadLine();
            }
        }
    }
}
