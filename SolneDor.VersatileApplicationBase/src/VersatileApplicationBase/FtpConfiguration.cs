/*
 * Plain snapshot of one FTP target's connection settings, with the password in clear text.
 */
namespace SolneDor.VersatileApplicationBase
{
    public class FtpConfiguration
    {
        public bool Enabled;
        public string Host;
        public int Port;
        public string User;
        public string Pass;
        public bool FtpOverSSL;
    }
}
