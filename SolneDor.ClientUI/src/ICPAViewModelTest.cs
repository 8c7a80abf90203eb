/*
 * NUnit fixture checking that HardwareCopyWizardViewModel can be built from a new
 * VideoServerEntity and a plain string. NUnit runs SetUp before and TearDown after each test.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI;
using SolneDor.TextResources;
using SolneDor.ImageResources;
using SolneDor.Base.VisualElements.Dialogs;
using NUnit.Framework;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// TestClass of the class SolneDor.ConfigurationUI.HardwareCopyWizardViewModel
    /// </summary>
    [TestFixture]
    public class ICPAViewModelTest
    {
        #region Global Fields

        #endregion

        #region Contructor / Destructor
        #endregion

        #region Internal Methods
        /// <summary>
        /// Nothing is prepared here, so each test creates its own objects.
        /// </summary>
        [SetUp]
        public void SetUp()
        {
             
        }

        [TearDown]
        public void TearDown()
        {
             
        }

        /// <summary>
        /// A finished constructor call never yields null, so this passes whenever construction does
        /// not throw. An exception fails the test before the assertion message is used.
        /// </summary>
        [Test]
        public void TestContructor()
        {
            //Arrange
            VideoServerEntity toCopy = new VideoServerEntity();

            //Act
            HardwareCopyWizardViewModel hcmVM = new HardwareCopyWizardViewModel(toCopy, "Ein String");

            //Assert
            Assert.IsTrue(hcmVM != null, "constructor of HardwareCopyWizardViewModel does not work");
        } 
        #endregion
    }
}
