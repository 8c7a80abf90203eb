using Lanratra.Export.Advanced.Contract.Export.Enums;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Export.Advanced.Export;
using Lanratra.Export.Advanced.UI.Controller;
using Lanratra.Export.Advanced.UI.ViewModels;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Export;
using VMS.Contract.Controller;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The jobs of the archive and export views through 061's own code: what a view now reaches and nothing called before.
    /// </summary>
    public class ArchiveViewJobTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
        }

        [Test]
        public void TheDesignersExportHandsTheManagerACopyProtectedByTheHashOfTheUsersPassword()
        {
            // The export designer's button (AdvancedExportView) runs ExportCommand on the sequences loaded from the archive.
            var camera = new Mock<IVideoSourceProperties>();
            var export = new BasicExport();
            export.Sequences.Add(new Sequence { Camera = camera.Object });
            var controller = new Mock<IExportController>();
            controller.Setup(c => c.CurrentExport).Returns(export);
            controller.Setup(c => c.IsExportConfigured()).Returns(true);
            var access = new Mock<IExportAccessController>();
            access.Setup(a => a.HasAccess(camera.Object, AccessRights.View)).Returns(true);
            var manager = new Mock<IExportManagerViewModel>();
            IBasicExport queued = null;
            manager.Setup(m => m.AddExport(It.IsAny<IBasicExport>())).Callback<IBasicExport>(e => queued = e);
            bool managerShown = false;
            var designer = new CayugaAdvancedExportViewModel(null, access.Object, Mock.Of<IVideoController>(),
                Mock.Of<IExportVideoSourceViewModelFactory>(), controller.Object, manager.Object, () => managerShown = true,
                Mock.Of<Lanratra.Shared.UI.Contract.Dialogs.Interfaces.IDialogService>(), new FolderBrowserViewModel(@"C:\Videos\Export.avi"));
            designer.ProtectedExportSettingsViewModel.IsProtectedExportEnabled = true;
            designer.ProtectedExportSettingsViewModel.IsUserSpecificPassword = true;
            designer.ProtectedExportSettingsViewModel.Password = "secret";

            designer.ExportCommand.Execute(null);

            Assert.IsTrue(managerShown);
            Assert.AreEqual(ProtectionMode.UserSpecificPassword, queued.ProtectionMode);
            Assert.AreEqual(CryptUtils.CreateSha512AsString("secret"), queued.Password);
        }
    }
}
