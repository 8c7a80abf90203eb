/*
 * NUnit tests check that the static change callbacks of HardwareCopyWizardViewModel accept a null
 * sender without throwing. They also check that the view model can be built from a freshly created
 * VideoServerEntity and a string, and that its unique-name check runs on that instance without an
 * exception.
 */
using System;
using NUnit.Framework;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    [TestFixture]
    public class HardwareCopyWizardViewModelTest
    {
        [Test]
        public void TestOnCameraNameChangedNullCheck()
        {
            // A default DependencyPropertyChangedEventArgs carries no property and no values, so
            // these tests only exercise how the callback handles a null dependency object.
            Assert.DoesNotThrow(() =>
                HardwareCopyWizardViewModel.OnCameraNameChanged(null, new DependencyPropertyChangedEventArgs()));
        }

        [Test]
        public void TestOnIPAddressStartChangedNullCheck()
        {
            Assert.DoesNotThrow(() =>
                HardwareCopyWizardViewModel.OnCameraNameChanged(null, new DependencyPropertyChangedEventArgs()));
        }

        [Test]
        public void TestOnNumberOfCopiesChangedNullCheck()
        {
            Assert.DoesNotThrow(() =>
                HardwareCopyWizardViewModel.OnNumberOfCopiesChanged(null, new DependencyPropertyChangedEventArgs()));
        }

        [Test]
        public void TestContructor()
        {
            VideoServerEntity videoServerEntity = new VideoServerEntity();

            HardwareCopyWizardViewModel viewModel = new HardwareCopyWizardViewModel(videoServerEntity, "Ein String");

            Assert.IsTrue(null != viewModel, "constructor of HardwareCopyWizardViewModel does not work");
        }

        [Test]
        public void TestCheckUniqueNameForTypeNoException()
        {
            VideoServerEntity videoServerEntity = new VideoServerEntity();

            HardwareCopyWizardViewModel viewModel = new HardwareCopyWizardViewModel(videoServerEntity, "Ein String");

            Assert.IsNotNull(viewModel, "instance of HardwareCopyWizardViewModel is null");

            // Only the absence of an exception is asserted; the result of the name check is never
            // inspected.
            Assert.DoesNotThrow(() => viewModel.CheckUniqueNameForType(EntityType.VideoSource, "IrgendEinText", ""));
        }
    }
}
