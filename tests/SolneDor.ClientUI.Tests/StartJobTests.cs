using System;
using System.Linq;
using System.Net;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.ClientUI.ViewModels;

namespace SolneDor.ClientUI.Tests
{
    /// <summary>
    /// The client's start as far as it runs without WPF (its login task returns through the WPF dispatcher, whose
    /// wrapper Mono can't load): the login window's entries, the login of the selected entry at the core server stand-in
    /// and what the login window keeps of it.
    /// </summary>
    public class StartJobTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            // The product whose client keeps no media image cache, which names WPF types (see WpfUnderMono.cs).
            ProductInfo.SetCurrentProduct(Product.Axis);
            WpfUnderMono.Resolve();
        }

        [TearDown]
        public void LogOut()
        {
            InstallationManager.GetInstance().GetInstallationIDs().ForEach(id => InstallationManager.GetInstance().Disconnect(id));
        }

        /// <summary>
        /// The login window offers the configured installations; a login through the entry's host, port, user and
        /// password is what its login task makes of it, and its result is kept in the configuration, so that the next
        /// start offers and selects the installation.
        /// </summary>
        [Test]
        public void TheLoginWindowKeepsTheInstallationItLoggedInToForTheNextStart()
        {
            using (var server = LicenceJobTests.Site())
            {
                ConfigurationManager.Conf = new Configuration();
                var viewModel = new LoginWindowViewmodel(ConfigurationManager.Conf);
                var entry = viewModel.SelectedEntry;
                entry.Host = IPAddress.Loopback.ToString();
                entry.Port = server.Port;
                entry.User = "admin";
                entry.Pass = "secret";

                var refused = InstallationManager.GetInstance().Init(new ClientLoginInfo { Host = entry.Host, Port = entry.Port, User = entry.User, Password = "wrong" });
                Assert.AreEqual(ErrorCode.SERVER_AUTHORIZATION_INCORRECT_INSTALLATION_CREDENTIALS, (ErrorCode)refused.Result.Code);
                var login = InstallationManager.GetInstance().Init(new ClientLoginInfo { Host = entry.Host, Port = entry.Port, User = entry.User, Password = entry.Pass });
                Assert.AreEqual(Error.OK, login.Result);
                viewModel.UpdateSelected(login.ReturnValue);

                var setting = ConfigurationManager.Conf.Installations.Single();
                Assert.AreEqual(server.InstallationID, setting.InstallationID);
                Assert.IsTrue(setting.AutoConnectOnStart);
                var nextStart = new LoginWindowViewmodel(ConfigurationManager.Conf);
                Assert.AreEqual(IPAddress.Loopback.ToString(), nextStart.SelectedEntry.Host);
                Assert.AreEqual(server.Port, nextStart.SelectedEntry.Port);
            }
        }
    }
}
