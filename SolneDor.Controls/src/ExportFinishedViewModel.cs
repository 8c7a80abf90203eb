/*
 * Backs the dialog shown after a data export. It keeps the folder, the file name and an extension
 * derived from the export type, shows a message naming the file and folder, and offers commands
 * that open or delete the exported file. Both commands rebuild the same path and replace the
 * message with a not-found text when the file is missing. For Excel exports, the extension comes
 * from the version reported by an Excel instance started through COM.
 */
namespace SolneDor.Controls
{
    #region Using Directive

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Win32;
    using System.Data.SqlClient;
    using System.Security.Cryptography;
    using System.Diagnostics;
    using System.IO;
    using PdfSharpCore.Pdf;
    using PdfSharpCore.Pdf.Advanced;
    using TextResources;
    using ExportType = ViewModels.DataExport.ExportType;

    #endregion

    /// <summary>
    /// ViewModel for the ExportFinished Window
    /// </summary>
    public class ExportFinishedViewModel : DependencyObject
    {
        #region Attributes

        private static ILogger Log = LoggerFactory.GetLogger(typeof(ExportDataViewModel));

        /// <summary>
        /// Defaults to empty; the constructor replaces it with the formatted export message.
        /// </summary>
        public static readonly DependencyProperty OutputMessageProperty = DependencyProperty.Register("OutputMessage", typeof(string), typeof(ExportFinishedViewModel), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to true; nothing in this class changes it.
        /// </summary>
        public static readonly DependencyProperty CanOpenFileProperty = DependencyProperty.Register("CanOpenFile", typeof(bool), typeof(ExportFinishedViewModel), new UIPropertyMetadata(true));

        private string FileName;

        private string Path;

        /// <summary>
        /// Includes the leading dot. It stays null for an export type other than CSV, Excel or PDF,
        /// and a null string concatenates as empty.
        /// </summary>
        private string Ending;

        public string OutputMessage
        {
            get { return (string)GetValue(OutputMessageProperty); }
            set { SetValue(OutputMessageProperty, value); }
        }

        public bool CanOpenFile
        {
            get { return (bool)GetValue(CanOpenFileProperty); }
            set { SetValue(CanOpenFileProperty, value); }
        }
        #endregion

        #region Commands

        public ICommand OpenDocument { get; private set; }

        public ICommand DeleteDocument { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Ending is set once here; both commands read it each time they run.
        /// </summary>
        public ExportFinishedViewModel(string fileName, string path, ExportType exportType)
        {
            FileName = fileName;
            Path = path;
            SetEnding(exportType);
            OpenDocument = new RelayCommand(param => OpenDocumentHandler());
            DeleteDocument = new RelayCommand(param => DeleteDocumentHandler());
            SetOutputMessage();
        }

        private void OpenDocumentHandler()
        {
            // Joined with a backslash: Path "out", FileName "report" and Ending ".csv" give
            // out\report.csv.
            string fileNameFull = Path + "\\" + FileName + Ending;

            if (File.Exists(fileNameFull))
            {
                try
                {
                    // A failure of Process.Start is only logged; the message shown to the user
                    // stays unchanged.
                    Process.Start(fileNameFull);
                }
                catch (Exception e)
                {
                    Log.Error("CreatePdfFile", "Error creating PDF: " + e.Message);
                }
            }
            else
            {
                OutputMessage = TextResources.Resource1.CountingExport_FileNotFound;
            }
        }

        private void DeleteDocumentHandler()
        {
            if (File.Exists(Path + "\\" + FileName + Ending))
            {
                try
                {
                    // Only IOException is caught and logged; other exceptions from File.Delete
                    // leave this method. A successful delete leaves the message as it was.
                    File.Delete(Path + "\\" + FileName + Ending);
                }
                catch (IOException e)
                {
                    Log.Error("DeleteDocument", "Error deleting file: " + e.Message);
                }
            }
            else
            {
                OutputMessage = TextResources.Resource1.CountingExport_FileNotFound;
            }
        }

        private void SetOutputMessage()
        {
            // The resource format string receives FileName and Path as its first and second
            // arguments.
            OutputMessage = string.Format(TextResources.Resource1.CountingExport_OutputMessage, FileName, Path);
        }

        private void SetEnding(ExportType exportType)
        {
            if (exportType == ExportType.CSV)
            {
                Ending = ".csv";
            }
            else if (exportType == ExportType.EXCEL)
            {
                Ending = CheckForExcelVersion();
            }
            else if (exportType == ExportType.PDF)
            {
                Ending = ".pdf";
            }
        }

        /// <summary>
        /// Starts Excel through COM, hidden, and maps its Version string: 12.0, 14.0 and 15.0 yield
        /// .xlsx, and any other version yields .xls.
        /// </summary>
        private string CheckForExcelVersion()
        {
            try
            {
                string sFileExtensionXX = string.Empty;
                Microsoft.Office.Interop.Excel.Application eLApp = (Microsoft.Office.Interop.Excel.Application)
                        Activator.CreateInstance(
                        Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                eLApp.Visible = false;
                string excelVersion = eLApp.Version.ToString();
                switch (excelVersion)
                {
                    case "12.0": sFileExtensionXX = ".xlsx"; break;  
                    case "14.0": sFileExtensionXX = ".xlsx"; break;   
                    case "15.0": sFileExtensionXX = ".xlsx"; break;   
                    default: sFileExtensionXX = ".xls"; break;   
                }
                return sFileExtensionXX;
            }
            catch (Exception)
            {
                return ".xls";
            }
        }
    }
    #endregion
}
