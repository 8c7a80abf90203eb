/*
 * Exports the LPR master data the user may use to a semicolon-separated UTF-16 text file, and
 * imports such a file back into the database. Export and Import show the progress bar if it is
 * enabled, start a background task and return at once. ExportAsync and ImportAsync do the file
 * work, advance the progress bar and dispose of it. Both task methods set Mode before calling
 * GetNumberOfElements, because that method counts file lines in import mode and database records
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.LPR
{
    /// <summary>
    /// Class for handling access to the csv files used to configure the LPR Add-On
    /// </summary>
    public class LPRMasterDataCsvHandler : LPRMasterDataFileHandling
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LPRMasterDataCsvHandler));

        /// <summary>
        /// Constructor of LPRMasterDataCsvHandler with parameter
        /// </summary>
        /// <param name="installationID">ID of used <see cref="IInstallation"/></param>
        public LPRMasterDataCsvHandler(Guid installationID) : base(installationID)
        {
        }

        /// <summary>
        /// Takes the facade and recognition agent directly instead of resolving them from an
        /// installation ID.
        /// </summary>
        protected LPRMasterDataCsvHandler(IInstallationFacade facade, IRecognitionAgent recognitionAgent) : base(facade, recognitionAgent)
        {
        }

        public override Error Export()
        {
            if (ShowProgressBar)
            {
                ProgressBarViewModel.SetExport();
                ProgressBar.Show();
            }
            // The caller gets Error.OK as soon as the task starts; the Error returned by
            // ExportAsync is not read here.
            var newTask = new Task<Error>(ExportAsync);
            newTask.Start();

            return Error.OK;
        }

        private Error ExportAsync()
        {
            if (InitDone == false)
            {
                DisposeProgressBar();
                return Error.Unknown;
            }

            // Append, inherited from the base class, decides whether an existing file is extended
            // or overwritten.
            var writer = new StreamWriter(Filename, Append, System.Text.Encoding.Unicode);

            try
            {
                Mode = FileHandlingMode.EXPORT;
                // Mode must be EXPORT at this point so the count comes from the database rather
                // than from the file.
                ProgressBarViewModel.Maximum = GetNumberOfElements(false) - 1;

                // If the generic field titles cannot be loaded, CreateCsvHeader returns an empty
                // string and an empty header line is written.
                writer.WriteLine(CreateCsvHeader());
                MethodResult<List<LPRMasterData>> result = GetLPRMasterDataUserIsAllowedToUse(false);
                Error err = result.Result;
                if (err != Error.OK)
                {
                    writer.Close();
                    DisposeProgressBar();
                    return err;
                }
                List<LPRMasterData> masterDataList = result.ReturnValue;

                if (masterDataList != null)
                {
                    // Replaces the database-wide count with the number of entries actually
                    // written, so the progress bar reaches its end after the last row.
                    ProgressBarViewModel.Maximum = masterDataList.Count;
                    foreach (LPRMasterData entry in masterDataList)
                    {
                        writer.WriteLine(LprMasterDataToCsvString(entry));

                        if (ShowProgressBar)
                            ProgressBarViewModel.Progress();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while writing closes the file and reports Unknown, keeping the rows
                // already written.
                Log.Error("Export", "Exception occurred during writing to file");
                writer.Close();
                Error err = new Error(ErrorCode.Unknown);
                DisposeProgressBar();
                return err;
            }

            writer.Flush();
            writer.Close();

            DisposeProgressBar();
            return Error.OK;
        }

        /// <summary>
        /// Builds the header row, whose column order must match the rows produced by
        /// LprMasterDataToCsvString: plate, reserved, group, one column per generic field title,
        /// validity, email, time pattern and modify.
        /// </summary>
        private string CreateCsvHeader()
        {
            string result = "";
            String generic;

            result += "LicencePlate";
            result += ";";

            result += "reserved";
            result += ";";

            result += "Group";
            result += ";";

            MethodResult<List<GenericDataFieldHeader>> fieldTitles = RecognitionAgent.LoadGenericFieldTitles(10); // get names for the generic data
            if (fieldTitles.Result != Error.OK)
            {
                return string.Empty;
            }

            foreach (GenericDataFieldHeader fieldTitle in fieldTitles.ReturnValue)
            {
                generic = fieldTitle.Title;
                result += generic;
                result += ";";
            }

            result += "AlwaysValid";
            result += ";";
            result += "ValidFrom";
            result += ";";
            result += "ValidTill";
            result += ";";

            result += "Email";
            result += ";";
            result += "EmailText";
            result += ";";

            result += "TimePattern";
            result += ";";
            // The last column has no trailing separator, just as each data row ends with "0".
            result += "modify";

            return result;
        }

        /// <summary>
        /// Escapes each text value and uses ";" as separator. For example, a plate in an unknown
        /// group with two generic fields yields
        /// plate;;unknown;f1;f2;1;from;till;action;text;timeId;0.
        /// </summary>
        public string LprMasterDataToCsvString(LPRMasterData lp)
        {
            string result = "";

            result += EscapeString(lp.LicensePlateText) + ";";
            // Leaves the reserved column empty.
            result += ";";

            // Group IDs missing from GroupIDtoString are written as "unknown" instead of failing.
            if (GroupIDtoString.ContainsKey(lp.GroupID))
                result += EscapeString(GroupIDtoString[lp.GroupID]) + ";";
            else
                result += EscapeString("unknown") + ";";

            foreach (string field in lp.GenericFields)
            {
                result += EscapeString(field) + ";";
            }

            result += lp.AlwaysValid ? "1;" : "0;";
            // ValidFrom and ValidTill are written through their default string conversion without
            // escaping.
            result += lp.ValidFrom + ";";
            result += lp.ValidTill + ";";

            result += EscapeString(lp.EmailAction) + ";";
            result += EscapeString(lp.EmailText) + ";";

            result += EscapeString(lp.TimeID.ToString()) + ";";
            result += "0";
            return result;
        }

        /// <summary>
        /// Returns the line count of Filename in IMPORT mode, the database master data count in any
        /// other mode, and -1 if InitDone is false or the file cannot be read.
        /// </summary>
        private int GetNumberOfElements(bool includeDeleted)
        {
            if (InitDone == true)
            {
                if (Mode == FileHandlingMode.IMPORT)
                {
                    try
                    {
                        StreamReader reader = new System.IO.StreamReader(Filename, System.Text.Encoding.Unicode);

                        int counter = 0;
                        while (reader.ReadLine() != null)
                        {
                            counter++;
                        }

                        reader.Close();
                        return counter;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("GetNumberOfElements", "Importing CSV failed because of " + ex.Message);
                        return -1;
                    }
                }
                else
                    return (int)RecognitionAgent.GetAllMasterDataCount(includeDeleted);
            }
            return -1;
        }

        /// <summary>
        /// Refuses to start and returns Unknown if initialisation is not done; otherwise it starts
        /// ImportAsync and returns OK without waiting for it.
        /// </summary>
        public override Error Import()
        {
            if (InitDone == false)
            {
                return Error.Unknown;
            }

            if (ShowProgressBar)
            {
                ProgressBarViewModel.SetImport();
                ProgressBar.Show();
            }

            var newTask = new Task<Error>(ImportAsync);
            newTask.Start();

            return Error.OK;
        }

        private Error ImportAsync()
        {
            // An empty file name ends the import with OK and reads nothing.
            if (Filename.Length == 0)
            {
                return Error.OK;
            }

            int counter;

            try
            {
                Mode = FileHandlingMode.IMPORT;
                // The first line is taken to be the header, so Maximum is one less than the line
                // count: a header plus three data lines gives 4 - 1 = 3.
                ProgressBarViewModel.Maximum = GetNumberOfElements(false) - 1;
                ImportFileStreamReader = new StreamReader(Filename, System.Text.Encoding.Unicode);
                Boolean progress = false;

                List<Tuple<LPRMasterData, int>> lprMasterDataList = new List<Tuple<LPRMasterData, int>>();
                // Peek returns -1 at end of stream, which ends the loop.
                while (ImportFileStreamReader.Peek() > 0)
                {
                    // Progress is advanced before each line except the first, so the header is not
                    // counted; with four lines it advances three times, matching the Maximum of 3.
                    if (progress)
                        ProgressBarViewModel.Progress();

                    int importedTime = 0;
                    var importLine = ImportFileStreamReader.ReadLine();
                    progress = true;

                    // Returns null for lines that cannot be parsed or that the user may not
                    // change; importedTime receives a time value parsed from the line.
                    LPRMasterData lprMasterData = ParseCsvLineToLprMasterDataForUser(importLine, ref importedTime);
                    if (lprMasterData == null)
                    {
                        Log.Info("Import", "LPR ImportCsv: Ignored line or not allowed to change " + importLine);
                        continue;
                    }

                    // When a license plate appears more than once, only its first occurrence is
                    // kept.
                    if (!lprMasterDataList.Exists(lpr => lpr.Item1.LicensePlateText == lprMasterData.LicensePlateText))
                    {
                        lprMasterDataList.Add(new Tuple<LPRMasterData, int>(lprMasterData, importedTime));
                    }
                }

                // Writes the collected entries through UpdateLPRDatabase and keeps the count it
                // returns for the completion message.
                counter = UpdateLPRDatabase(lprMasterDataList, 250);

            }
            catch (Exception e)
            {
                // On any failure the reader is closed and cleared, so later use of
                // ImportFileStreamReader does not see a stale stream.
                DisposeProgressBar();
                if (ImportFileStreamReader != null)
                {
                    ImportFileStreamReader.Close();
                    ImportFileStreamReader = null;
                }
                Log.Error("Import", e.Message);
                return new Error(ErrorCode.Unknown);
            }

            DisposeProgressBar();
            ImportFileStreamReader.Close();
            ImportFileStreamReader = null;
            // Reports the count returned by UpdateLPRDatabase against
            // ProgressBarViewModel.Maximum, the number of lines after the header.
            VmsDialogs.ShowInfo(Resource1.ImportDone, string.Format(Resource1.LprMasterDataImportSuccesfullMessage, counter, ProgressBarViewModel.Maximum));
            return Error.OK;
        }
    }
}
