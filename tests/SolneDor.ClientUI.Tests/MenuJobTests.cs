using System;
using System.Linq;
using System.Net;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;

namespace SolneDor.ClientUI.Tests
{
    /// <summary>
    /// The menu's change password and change profile, behind their dialogs (which Mono can't show): what the password
    /// dialog's view model and the profile choice do at the logged-in installation.
    /// </summary>
    public class MenuJobTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            ProductInfo.SetCurrentProduct(Product.Axis);
            WpfUnderMono.Resolve();
        }

        [TearDown]
        public void LogOut()
        {
            InstallationManager.GetInstance().GetInstallationIDs().ForEach(id => InstallationManager.GetInstance().Disconnect(id));
        }

        private static MethodResult<Guid> LogIn(int port, string password)
        {
            return InstallationManager.GetInstance().Init(new ClientLoginInfo { Host = IPAddress.Loopback.ToString(), Port = port, User = "admin", Password = password });
        }

        /// <summary>
        /// The password the change-password dialog takes is the one the next login needs; an empty one is refused.
        /// </summary>
        [Test]
        public void TheChangedPasswordIsTheOneTheNextLoginNeeds()
        {
            using (var server = LicenceJobTests.Site())
            {
                var login = LogIn(server.Port, "secret");
                Assert.AreEqual(Error.OK, login.Result);
                var installation = InstallationManager.GetInstance().GetInstallationFacade(login.ReturnValue);

                Assert.AreNotEqual(Error.OK, new PasswordChangeViewModel(installation, false) { Password = " " }.ChangePassword());
                Assert.AreEqual(Error.OK, new PasswordChangeViewModel(installation, false) { Password = "changed ", PasswordRepeat = "changed " }.ChangePassword());
                InstallationManager.GetInstance().Disconnect(login.ReturnValue);

                Assert.AreEqual(ErrorCode.SERVER_AUTHORIZATION_INCORRECT_INSTALLATION_CREDENTIALS, (ErrorCode)LogIn(server.Port, "secret").Result.Code);
                Assert.AreEqual(Error.OK, LogIn(server.Port, "changed").Result);
            }
        }

        /// <summary>
        /// Changing the profile offers the user's profile to the profile dialog and works in the one it gives back; a
        /// cancelled dialog changes nothing.
        /// </summary>
        [Test]
        public void TheProfileChosenInTheDialogBecomesCurrentAndACancelChangesNothing()
        {
            using (var server = LicenceJobTests.Site())
            {
                var login = LogIn(server.Port, "secret");
                Assert.AreEqual(Error.OK, login.Result);
                var installation = InstallationManager.GetInstance().GetInstallation(login.ReturnValue);
                Profile changedTo = null;
                installation.EventAgent.ProfileChanged += (newProfile, oldProfile) => changedTo = newProfile;

                Profile offered = null;
                Assert.AreEqual(Error.OK, installation.ChangeProfile(profiles => offered = profiles.Single()));
                Assert.AreEqual(30, offered.ID);
                Assert.AreSame(offered, changedTo);
                Assert.AreSame(offered, installation.EventAgent.GetCurrentUserProfile());

                Assert.AreEqual(ErrorCode.UserCancel, (ErrorCode)installation.ChangeProfile(profiles => null).Code);
                Assert.AreSame(offered, installation.EventAgent.GetCurrentUserProfile());
            }
        }
    }
}
