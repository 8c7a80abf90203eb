using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using CoreServerStandIn;

namespace SolneDor.ClientUI.Tests
{
    /// <summary>
    /// The licence upload of the start and of the menu: a .key file, or the license.key a .zip holds, goes to the
    /// installation through the licence service, and a core that gives no licence refuses it.
    /// </summary>
    public class LicenceJobTests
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
        /// An installation with the administrator "admin" (password "secret") working in profile 30.
        /// </summary>
        internal static CoreServer Site()
        {
            var server = new CoreServer();
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new Profile { ID = 30, Name = "Administrators", Type = EntityType.UserGroup, Enabled = true }, 0));
            server.AddUser(Below(new User { ID = 20, Name = "admin", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.Start(0);
            return server;
        }

        private static VMSEntity Below(HeavyweightEntity entity, long logicalParent)
        {
            var vmsEntity = entity.ToVMSEntity();
            vmsEntity.LogicalParent = logicalParent;
            vmsEntity.PhysicalParent = -1;
            return vmsEntity;
        }

        [Test]
        public void AKeyFileAndTheKeyInAZipAreUploadedAndACoreWithoutLicenceRefusesThem()
        {
            using (var server = Site())
            {
                var login = InstallationManager.GetInstance().Init(new ClientLoginInfo { Host = IPAddress.Loopback.ToString(), Port = server.Port, User = "admin", Password = "secret" });
                Assert.AreEqual(Error.OK, login.Result);

                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                try
                {
                    string keyFile = Path.Combine(folder, "license.key");
                    File.WriteAllText(keyFile, "<License />");
                    string zipFile = Path.Combine(folder, "license.zip");
                    using (var zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
                    {
                        zip.CreateEntryFromFile(keyFile, "license.key");
                    }
                    string unpacked = Path.Combine(folder, "keytemp");
                    Directory.CreateDirectory(unpacked);
                    ArchiveExtractorFactory.CreateDefaultExtractor().ExtractArchive(zipFile, unpacked);

                    using (var licenseService = new LicenseService())
                    {
                        Assert.AreEqual(new Error(ErrorCode.LicenseInvalid), licenseService.UploadLicense(login.ReturnValue, File.ReadAllBytes(keyFile)));
                        Assert.AreEqual(new Error(ErrorCode.LicenseInvalid), licenseService.UploadLicense(login.ReturnValue, File.ReadAllBytes(Path.Combine(unpacked, "license.key"))));
                        Assert.AreEqual(new Error(ErrorCode.LicenseUploadFailed), licenseService.UploadLicense(Guid.NewGuid(), File.ReadAllBytes(keyFile)));
                    }
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
