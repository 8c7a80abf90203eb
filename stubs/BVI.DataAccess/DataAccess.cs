// Stand-in for the data-access contract of the analytics (object detection) server that the export designer's
// automatic masking logs in to: the data service with its connect and login settings, and its factory.
using System.Threading.Tasks;
using BVI.DataAccess.Config;

namespace BVI.DataAccess.Config
{
    public class ConnectConfig
    {
        public ConnectConfig(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public string Host { get; }
        public int Port { get; }
    }

    /// <summary>
    /// Single sign-on logs in as the Windows user, so its user name and passwords are not sent.
    /// </summary>
    public class LoginConfig
    {
        public LoginConfig(string user, string password, string password2, bool useActiveDirectory,
            bool useSingleSignOn, string domain)
        {
            User = user;
            Password = password;
            Password2 = password2;
            UseActiveDirectory = useActiveDirectory;
            UseSingleSignOn = useSingleSignOn;
            Domain = domain;
        }

        public string User { get; }
        public string Password { get; }
        public string Password2 { get; }
        public bool UseActiveDirectory { get; }
        public bool UseSingleSignOn { get; }
        public string Domain { get; }
    }
}

namespace BVI.DataAccess.Interfaces.DataServices
{
    public interface IDataService
    {
        /// <summary>
        /// True when the server answers at the given address.
        /// </summary>
        Task<bool> Connect(ConnectConfig config);

        /// <summary>
        /// True when the connected server accepts the login.
        /// </summary>
        Task<bool> Login(LoginConfig config);
    }
}

namespace BVI.DataAccess.Interfaces
{
    public interface IDataServiceFactory
    {
        DataServices.IDataService Create();
    }
}
