using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.LPR;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The jobs of the counting and LPR screens through 061's own code.
    /// </summary>
    public class CountingJobTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            // The CSV handler opens its progress window (see WpfUnderMono.cs) while it writes.
            ProductInfo.SetCurrentProduct(Product.Axis);
            SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
        }

        /// <summary>
        /// An export whose master data can't be loaded still leaves a closed file that holds the header line.
        /// </summary>
        [Test]
        public void AnExportWhoseMasterDataCanNotBeLoadedClosesItsFileWithTheHeader()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            try
            {
                var agent = new Mock<IRecognitionAgent>();
                agent.Setup(a => a.LoadGenericFieldTitles()).Returns(new MethodResult<List<GenericDataFieldHeader>>(
                    Enumerable.Range(1, 10).Select(i => new GenericDataFieldHeader(i - 1, "Field" + i, false, false)).ToList()));
                agent.Setup(a => a.GetAllLprMasterData()).Returns(new MethodResult<List<LprMasterData>>(Error.Unknown));
                var facade = new Mock<IInstallationFacade>();
                facade.Setup(f => f.EntityAgent).Returns(new Mock<IEntityAgent>().Object);
                facade.Setup(f => f.AuthAgent).Returns(new Mock<IAuthorizationAgent>().Object);
                var writer = (LPRMasterDataCsvHandler)Activator.CreateInstance(typeof(LPRMasterDataCsvHandler), BindingFlags.Instance | BindingFlags.NonPublic,
                    null, new object[] { facade.Object, agent.Object }, null);

                writer.Init(path);
                Assert.AreEqual(Error.OK, writer.Export());
                string text = null;
                for (int i = 0; i < 50 && string.IsNullOrEmpty(text); i++)
                {
                    Thread.Sleep(100);
                    text = File.ReadAllText(path, Encoding.Unicode);
                }
                StringAssert.StartsWith("LicencePlate;reserved;Group;Field1;", text);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
