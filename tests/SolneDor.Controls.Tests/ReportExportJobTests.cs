using System.IO;
using NUnit.Framework;
using SolneDor.Controls.ViewModels.DataExport;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The export of a report's data (UniversalExportData) to the file the user chose.
    /// </summary>
    public class ReportExportJobTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
        }

        /// <summary>
        /// A table without a section title: the CSV file holds its column captions and then each row's cells.
        /// </summary>
        [Test]
        public void ACsvExportOfATableWithoutASectionWritesItsCaptionsAndRows()
        {
            var report = new UniversalReportDataModel();
            report.AddTableColumn("Camera");
            report.AddTableColumn("Events");
            report.AddRow("Yard", 3);
            report.AddRow("Gate", 5);
            var file = Path.Combine(Path.GetTempPath(), "ReportExportJobTests.csv");

            new UniversalExportData().Export(report, file, true).Wait();

            CollectionAssert.AreEqual(new[] { "Camera;Events;", "Yard;3;", "Gate;5;" }, File.ReadAllLines(file));
            File.Delete(file);
        }
    }
}
