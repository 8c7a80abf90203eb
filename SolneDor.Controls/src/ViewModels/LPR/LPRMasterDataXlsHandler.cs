/*
 * Imports LPR master data from an Excel workbook on a background task. The sheet's used range is
 * read into a cell array, and each row is rebuilt as a semicolon-separated line. That line goes to
 * the base class's CSV parser, and the accepted records are written in batches by
 * UpdateLPRDatabase. Init must first have been called with a non-empty path; otherwise Import and
 * Export return Error.Unknown and do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.LPR
{
    public partial class LPRMasterDataXlsHandler : LPRMasterDataFileHandling
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LPRMasterDataXlsHandler));

        public LPRMasterDataXlsHandler(Guid installationID)
          : base(installationID)
        {
        }

        public override Error Export()
        {
            if (!InitDone)
            {
                return Error.Unknown;
            }
            if (ShowProgressBar)
            {
                ProgressBarViewModel.SetExport();
                ProgressBar.Show();
            }
            // OK only means the task has started. The Error the task returns is not passed back,
            // so the outcome shows up only in the log and the info dialog.
            Task<Error> pTask = new Task<Error>(ExportAsync);
            pTask.Start();
            return Error.OK;
        }

        public override Error Import()
        {
            if (!InitDone)
            {
                return Error.Unknown;
            }
            if (ShowProgressBar)
            {
                ProgressBarViewModel.SetImport();
                ProgressBar.Show();
            }

            Task<Error> pTask = new Task<Error>(ImportAsync);
            pTask.Start();
            return Error.OK;
        }

        private Error ImportAsync()
        {
            if (!new FileInfo(Filename).Exists)
            {
                Log.Warn("ImportAsync", "file '" + Filename + "' does not exist");
                DisposeProgressBar();
                return Error.Unknown;
            }

            try
            {
                //reading input file
                object[,] items = ReadExcelFile();
                // A null array means there was nothing to read; this counts as success with no
                // rows imported.
                if (items == null)
                {
                    DisposeProgressBar();
                    return Error.OK;
                }

                // Row 1 is the header, so a sheet with 101 rows gets a maximum of 100. This
                // matches the Progress calls below, which skip i == 1.
                ProgressBarViewModel.Maximum = items.GetLength(0) - 1;

                int startIndexAfterGenericFields = 14;
                var licensePlates = new List<Tuple<LPRMasterData, int>>();

                // Excel returns a 1-based array, which is why the loop is inclusive. The header
                // row still goes through the parser, which sets the number of generic fields,
                // returns null and is logged as ignored.
                for (int i = 1; i <= items.GetLength(0); i++)
                {
                    //the first line is the header line
                    string item = ParseItemToCsvLine(items, i, startIndexAfterGenericFields);
                    int modify = 0;
                    LPRMasterData res = ParseCsvLineToLprMasterDataForUser(item, ref modify);
                    if (res == null)
                    {
                        Log.Info("Import", "LPR ImportCsv: Ignored or not allowed line " + item);
                    }
                    else
                    {
                        licensePlates.Add(new Tuple<LPRMasterData, int>(res, modify));
                    }

                    if (i > 1)
                    {
                        ProgressBarViewModel.Progress();
                    }
                }
                int successfulImports = UpdateLPRDatabase(licensePlates, NUMBER_OF_UPDATE_LPR_MASTERDATA_IN_ONE_STEP);

                DisposeProgressBar();

                VmsDialogs.ShowInfo(Resource1.ImportDone,
                    string.Format(Resource1.LprMasterDataImportSuccesfullMessage, successfulImports, ProgressBarViewModel.Maximum));

                return Error.OK;
            }
            catch (Exception exc)
            {
                DisposeProgressBar();
                Log.Error("ImportAsync", "[LPRMasterDataExcel.LPRExcelImport] Error accessing Excel workbook: " + exc.Message);
                return Error.Unknown;
            }
        }

        /// <summary>
        /// Joins columns 1 to 20 with semicolons: plate, country and group, then the ten generic
        /// columns 4 to 13, then the seven columns the parser reads after the generic fields. If
        /// the used range has fewer than 20 columns, this throws and ends in ImportAsync's catch
        /// block.
        /// </summary>
        private static string ParseItemToCsvLine(object[,] items, int i, int startIndexAfterGenericFields)
        {
            string res = "";
            res += ParseItemToString(items[i, 1]);
            res += ";";
            res += ParseItemToString(items[i, 2]);
            res += ";";
            res += ParseItemToString(items[i, 3]);
            res += ";";
            for (int j = 4; j <= 13; j++)
            {
                res += ParseItemToString(items[i, j]);
                res += ";";
            }
            res += ParseItemToString(items[i, startIndexAfterGenericFields]);
            res += ";";
            res += ParseItemToString(items[i, startIndexAfterGenericFields + 1]);
            res += ";";
            res += ParseItemToString(items[i, startIndexAfterGenericFields + 2]);
            res += ";";
            res += ParseItemToString(items[i, startIndexAfterGenericFields + 3]);
            res += ";";
            res += ParseItemToString(items[i, startIndexAfterGenericFields + 4]);
            res += ";";
            res += ParseItemToString(items[i, startIndexAfterGenericFields + 5]);
            res += ";";
            res += ParseItemToString(items[i, startIndexAfterGenericFields + 6]);
            return res;
        }

        private static string ParseItemToString(object item)
        {
            if (item == null)
            {
                // An empty cell becomes an empty string, which the parser skips for the country
                // and validity fields.
                return "";
            }
            return item.ToString();
        }

        private object[,] GetItems(Worksheet worksheet)
        {
            if (worksheet != null)
            {
                Range lprMasterDataRange = worksheet.UsedRange;
                // The default data type gives a 1-based object array of the used range. The Range
                // COM object is released once its values have been copied out.
                object[,] items = (object[,])lprMasterDataRange.Value[XlRangeValueDataType.xlRangeValueDefault];
                System.Runtime.InteropServices.Marshal.ReleaseComObject(lprMasterDataRange);
                return items;
            }
            return null;
        }
    }
}
