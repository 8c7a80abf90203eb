/*
 * Code-behind for the report grid. Once its data context is a report window view model, it
 * subscribes to that model's export and toggle-all events. Toggle-all flips every visible master
 * row between expanded and collapsed using one flag for the whole grid. Export asks for a file
 * name, then writes the grid's view as CSV or PDF depending on the chosen extension, and reports
 * the outcome in info dialogs.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using DevExpress.Export;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using SolneDor.Controls.GridControl;
using SolneDor.Controls.ViewModels.ReportMode;
using SolneDor.TextResources;

namespace SolneDor.Controls.ReportMode
{
   
    /// <summary>
    /// Interaction logic for ReportModeTable.xaml
    /// </summary>
    public partial class ReportModeTable
    {
        public static readonly DependencyProperty BoundDataContextProperty = DependencyProperty.Register(
            "BoundDataContext", typeof (object), typeof (ReportModeTable),
            new PropertyMetadata(default(object), OnBoundDataContextChanged));

        public ReportModeTable()
        {
            this.InitializeComponent();
            // A binding with no path targets the DataContext itself, so BoundDataContext follows
            // the DataContext and its change callback runs each time the context is set or
            // replaced; that callback is what attaches the export and toggle handlers.
            this.SetBinding(BoundDataContextProperty, new System.Windows.Data.Binding());
        }

        private static void OnBoundDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var reportModeTable = d as ReportModeTable;
            if (reportModeTable != null) reportModeTable.RegisterExportCallback();
        }

        private void RegisterExportCallback()
        {
            // Any other DataContext type is ignored and no handlers are attached.
            var viewModel = DataContext as ReportModeWindowViewModel;
            if (viewModel != null)
            {
                viewModel.ExportClicked += ViewModelOnExportClicked;
                viewModel.ToggleAllClicked += ViewModelOnToggleAllClicked;
            }
        }

        /// <summary>
        /// Remembers the last toggle direction for the whole grid, not per row; it starts false, so
        /// the first toggle expands.
        /// </summary>
        private bool _allExpanded = false;

        private void ViewModelOnToggleAllClicked()
        {
            if (_allExpanded)
            {
                _allExpanded = false;
                // Walks visible row handles 0 to VisibleRowCount-1; with no rows nothing is
                // collapsed, but the flag still flips.
                for (int i = 0; i < ReportTable.VisibleRowCount; i++)
                {
                    ReportTable.CollapseMasterRow(i);
                }
            }
            else
            {
                _allExpanded = true;
                for (int i = 0; i < ReportTable.VisibleRowCount; i++)
                {
                    ReportTable.ExpandMasterRow(i);
                }
            }
        }


        private void ViewModelOnExportClicked()
        {
           
            //You cannot export to Excel a GridControl with an empty Data Source. http://apireference.realtimesoft.net/GridControl/M_DevExpress_Xpf_Grid_GridControl_ExportToXlsx_3_6f9bad425c578330d3e03fe57a69a083
            if (ReportTable.VisibleRowCount == 0)
            {
                VmsDialogs.ShowInfo(Resource1.Common_Caption_Warn, Resource1.ReportMode_Data_Empty);
                return;
            }

            VmsDialogs.ShowInfo(Resource1.Export_Info_Message, "");

            var save = new SaveFileDialog()
            {
                FileName = "Export",
                DefaultExt = ".csv",
                Filter =
                    $"{Resource1.DeviceManagementInformation_CSVExport_SaveDialogFilterDescription}|*.csv|{Resource1.ExportData_PDF}|*.pdf"
            };
            // Cancelling the save dialog ends the export without any further message.
            if (save.ShowDialog() != DialogResult.OK) return;
            var ext = Path.GetExtension(save.FileName);
            try
            {
                // The extension comes from the chosen path and is compared in lowercase, so
                // "Report.PDF" takes the PDF branch; any other extension falls to the default
                // case.
                switch (ext?.ToLower())
                {
                    case ".csv":
                        // WYSIWYG export writes the grid as it is displayed, dropping empty rows
                        // and columns.
                        ReportTable.View.ExportToCsv(save.FileName, new CsvExportOptionsEx()
                        {
                            ExportType = ExportType.WYSIWYG,
                            SkipEmptyRows = true,
                            SkipEmptyColumns = true
                        });
                        break;
                    case ".pdf":
                        ReportTable.View.ExportToPdf(save.FileName);
                        break;
                    default:
                        VmsDialogs.ShowInfo(ApplicationViewModel.ViewModel.MainWindow.Window, Resource1.Export_Error ,Resource1.InvalidFileExtension);
                        break;
                }
                VmsDialogs.ShowInfo(ApplicationViewModel.ViewModel.MainWindow.Window, Resource1.Export_Error_OK, "");
            }
            catch (Exception ex)
            {
                // Any exception from the export is shown using the message of its innermost
                // exception.
                VmsDialogs.ShowInfo(ApplicationViewModel.ViewModel.MainWindow.Window, Resource1.Export_Error,
                    ex.GetBaseException().Message);
            }
        }
    }
}
