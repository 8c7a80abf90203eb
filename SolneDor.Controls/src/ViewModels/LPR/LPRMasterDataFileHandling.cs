using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.LPR;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.LPR
{
    public abstract class LPRMasterDataFileHandling
    {
        protected const int NUMBER_OF_UPDATE_LPR_MASTERDATA_IN_ONE_STEP = 250;
        private static readonly ILogger Log = LoggerFactory.GetCumulatedLogger(typeof(LPRMasterDataFileHandling));

        private const int MODIFY_FLAG_DELETE = -1;

        private static readonly string[,] Escapecharacters = new string[,]
        {
            { "+", "###backslash*++", "++" },
            { ",", "###comma###", "+," },
            { "\"", "###quote###", "+\"" },
            { Environment.NewLine, "*###linebreak***", "+n" },
            { ";", "###semikolon###", "+§" }
        };

        protected string Filename;
        protected bool InitDone = false;
        protected StreamReader ImportFileStreamReader;
        public const long DEFAULT_GROUP_ID = -1L;
        protected FileHandlingMode Mode;

        protected readonly IRecognitionAgent RecognitionAgent;
        protected readonly IEntityAgent EntityAgent;
        protected readonly IAuthorizationAgent AuthAgent;

        protected bool ShowProgressBar = false;
        protected ProgressBar ProgressBar;

        protected ProgressBarViewModel ProgressBarViewModel;
        protected Dictionary<long, string> GroupIDtoString = new Dictionary<long, string>();

        private Dictionary<string, long> _groupNameToID = new Dictionary<string, long>();

        protected int MasterDataMarkedAsDeletedCount;

        private int _numberOfGenericFieldsInFile = 0;
        protected bool Append = false;

        public abstract Error Import();

        public abstract Error Export();

        protected LPRMasterDataFileHandling(Guid installationID)
          : this(InstallationManager.GetInstance().GetInstallation(installationID),
                 InstallationManager.GetInstance().GetInstallation(installationID).RecognitionAgent)
        { }

        protected LPRMasterDataFileHandling(IInstallationFacade facade, IRecognitionAgent recognitionAgent)
        {
            this.EntityAgent = facade.EntityAgent;
            this.AuthAgent = facade.AuthAgent;
            this.RecognitionAgent = recognitionAgent;
        }

        public void Init(string path)
        {
            if (path != string.Empty)
            {
                Filename = path;
                GroupIDtoString = new Dictionary<long, string>();
                _groupNameToID = new Dictionary<string, long>();
                foreach (var entity in this.EntityAgent.GetLightweightEntitiesByType(EntityType.LPRGroup))
                {
                    GroupIDtoString.Add(entity.ID, entity.Name);
                    _groupNameToID.Add(entity.Name, entity.ID);
                }
                this.InitDone = true;
            }

            ProgressBar = new ProgressBar();
            ProgressBarViewModel = new ProgressBarViewModel();
            ProgressBar.SetViewModel(ProgressBarViewModel);
        }

        public void SetShowProgressBar(bool show)
        {
            ShowProgressBar = show;
        }

        protected void DisposeProgressBar()
        {
            if (!ProgressBar.Dispatcher.CheckAccess())
            {
                ProgressBar.Dispatcher.Invoke(DisposeProgressBar);
                return;
            }

            System.Threading.Thread.Sleep(1000);
            ProgressBar.Close();
        }

        /// <summary>
        /// Only returns those LPR Masterdata that this user has the right to see/import/export.
        /// </summary>
        /// <param name="includeDeleted">To include Masterdata in the trash or not.</param>
        /// <returns></returns>
        protected MethodResult<List<LPRMasterData>> GetLPRMasterDataUserIsAllowedToUse(bool includeDeleted)
        {
            MethodResult<IEnumerable<LPRMasterData>> licensePlates = RecognitionAgent.GetAllLPRMasterData(includeDeleted);

            List<long> usersLprGroupIds = GetLprGroupIdsForUser(true);
            List<LPRMasterData> licensePlatesUserIsAllowedToExport =
                licensePlates.ReturnValue.ToList().FindAll(x => usersLprGroupIds.Contains(x.GroupID));

            return new MethodResult<List<LPRMasterData>>(licensePlates.Result, licensePlatesUserIsAllowedToExport);
        }

        /// <summary>
        /// Only returns the LPR groups that the current user is allowed to use.
        /// </summary>
        /// <param name="export">Only if exporting we need the visibility right. Only lprgrouprights need to be delivered if we are importing.</param>
        /// <returns></returns>
        private List<long> GetLprGroupIdsForUser(bool export)
        {
            List<long> permittedGroups = new List<long> { DEFAULT_GROUP_ID };

            foreach (LightweightEntity entity in EntityAgent.GetLightweightEntitiesByType(EntityType.LPRGroup))
            {
                if (export && entity.CurrentUserHasRight(RightType.Visible) || entity.CurrentUserHasRight(RightType.LPRGroupRight))
                {
                    permittedGroups.Add(entity.ID);
                }
            }
            return permittedGroups;
        }

        /// <summary>
        /// Parses one line of the masterdata csv file into an masterdata object.
        /// Only returns the Masterdata of the LPR Groups that the current user is allowed to import.
        /// </summary>
        protected LPRMasterData ParseCsvLineToLprMasterDataForUser(string csvLine, ref int modify)
        {
            string[] elements = csvLine.Split(';');

            if (elements.Length == 1)
            {
                elements = csvLine.Split('\t');
            }

            if (elements.Length < 4)
            {
                return null;
            }

            if (IsItAHeaderLine(elements))
            {
                return null;
            }

            LPRMasterData res;
            try
            {
                res = ParseCsvLineToLPRMasterData(elements, ref modify);
            }
            catch (Exception)
            {
                //this means there are some characters that we cannot handle in this particular line -> will skip it
                return null;
            }
            // Skip masterdata, user is not allowed to use the group.
            if (!GetLprGroupIdsForUser(false).Contains(res.GroupID))
            {
                return null;
            }
            return res;
        }

        private LPRMasterData ParseCsvLineToLPRMasterData(string[] elements, ref int modify)
        {
            LPRMasterData res = new LPRMasterData { CreatedBy = AuthAgent.CurrentUserID };
            ParseBasicFields(elements, res);

            for (int i = 0; i < res.GenericFields.Count; i++)
            {
                ParseGenericFields(elements, i, res);
            }

            modify = int.Parse(UnescapeString(elements[_numberOfGenericFieldsInFile + 9]));
            return res;
        }

        private void ParseBasicFields(string[] elements, LPRMasterData res)
        {
            res.LicensePlateText = UnescapeString(elements[0]);
            if (elements[1] != "")
            {
                res.CountryCode = Convert.ToInt32(elements[1]);
            }
            res.GroupID = ConvertGroupNameToGroupId(elements[2]);
            if (elements[_numberOfGenericFieldsInFile + 3] != "")
            {
                res.AlwaysValid = Convert.ToInt64(elements[_numberOfGenericFieldsInFile + 3]) != 0 ? true : false;
            }
            if (elements[_numberOfGenericFieldsInFile + 4] != "")
            {
                res.ValidFromAsLong = ParseValidField(elements[_numberOfGenericFieldsInFile + 4]);
            }
            if (elements[_numberOfGenericFieldsInFile + 5] != "")
            {
                res.ValidTillAsLong = ParseValidField(elements[_numberOfGenericFieldsInFile + 5]);
            }
            res.EmailAction = UnescapeString(elements[_numberOfGenericFieldsInFile + 6]);
            res.EmailText = UnescapeString(elements[_numberOfGenericFieldsInFile + 7]);
            res.TimeID = long.Parse(UnescapeString(elements[_numberOfGenericFieldsInFile + 8]));
        }

        /// <summary>
        /// Converts a group name to the group id.
        /// </summary>
        /// <param name="groupName">The group name to convert to a groupid.</param>
        /// <returns>The group id. Returns "default" as fallback for groups which don't exist.</returns>
        private long ConvertGroupNameToGroupId(string groupName)
        {
            if (_groupNameToID.ContainsKey(groupName))
            {
                return _groupNameToID[groupName];
            }
            if (_groupNameToID.ContainsKey("default"))
            {
                return _groupNameToID["default"];
            }
            if (_groupNameToID.ContainsKey("Default"))
            {
                return _groupNameToID["Default"];
            }
            return DEFAULT_GROUP_ID;
        }

        private void ParseGenericFields(string[] elements, int i, LPRMasterData res)
        {
            if (i < _numberOfGenericFieldsInFile)
            {
                res.GenericFields[i] = UnescapeString(elements[i + 3]);
            }
        }

        private bool IsItAHeaderLine(string[] elements)
        {
            if (elements[0] == "LicencePlate")
            {
                for (int i = 0; i < elements.Length; i++)
                {
                    if (elements[i] == "AlwaysValid")
                    {
                        _numberOfGenericFieldsInFile = i - 3; //from 0..i-1 there are fields, one for license plate, on for group and one for mail
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        internal static long ParseValidField(string elementToParse)
        {
            long value;
            bool conversionFinishedSuccessfullyFlag = long.TryParse(elementToParse, out value);
            if (!conversionFinishedSuccessfullyFlag)
            {
                return TimeConversion.DateTimeToLong(DateTime.Parse(elementToParse));
            }
            return value;
        }

        /// <summary>
        /// Replaces unescaped characters in string by escaped characters using the helper field Escapecharacters.
        /// </summary>
        /// <param name="s">string which, when not null, will be escaped</param>
        /// <returns></returns>
        protected string EscapeString(string s)
        {
            if (s == null)
            {
                return null;
            }
            for (int i = 0; i <= Escapecharacters.Length / 3 - 1; i++)
            {
                string old = Escapecharacters[i, 0];
                string escaped = Escapecharacters[i, 2];
                s = s.Replace(old, escaped);
            }
            return s;
        }

        /// <summary>
        /// Replaces escaped characters in string by unescaped characters using the helper field Escapecharacters.
        /// </summary>
        /// <param name="s">if s is not null, it will be transformed to an unescaped string</param>
        /// <returns></returns>
        private string UnescapeString(string s)
        {
            if (s == null)
            {
                return null;
            }
            // The string is split at each escaped "+" first, so the "+" it stands for is not read again as the start of another escape.
            string[] parts = s.Split(new[] { Escapecharacters[0, 2] }, StringSplitOptions.None);
            for (int p = 0; p < parts.Length; p++)
            {
                for (int i = 1; i <= Escapecharacters.Length / 3 - 1; i++)
                {
                    parts[p] = parts[p].Replace(Escapecharacters[i, 2], Escapecharacters[i, 0]);
                }
            }
            return string.Join(Escapecharacters[0, 0], parts);
        }

        /// <summary>
        /// Writes all license plates to the database
        /// </summary>
        /// <param name="licensePlates"></param>
        /// <param name="maxNumberOfPlatesInUpdate"></param>
        /// <returns></returns>
        protected int UpdateLPRDatabase(List<Tuple<LPRMasterData, int>> licensePlates, int maxNumberOfPlatesInUpdate)
        {
            int count = 0;
            int start = 0;
            bool finishedSomeInsert = false;
            MasterDataMarkedAsDeletedCount = 0;
            while (start < licensePlates.Count)
            {
                int amount = Math.Min(maxNumberOfPlatesInUpdate, licensePlates.Count - start); //its filling up to 250 each update
                List<Tuple<LPRMasterData, int>> subMatrix = licensePlates.GetRange(start, amount);
                var newEntriesList = new List<LPRMasterData>();
                var toDeleteEntriesList = new List<LPRMasterData>();

                foreach (Tuple<LPRMasterData, int> licensePlate in subMatrix.ToList())
                {
                    if (licensePlate.Item2 == MODIFY_FLAG_DELETE) //delete flag specified
                    {
                        toDeleteEntriesList.Add(licensePlate.Item1);
                    }

                    var dataToImport = licensePlate.Item1;
                    MethodResult<LPRMasterData> currentEntryMethodResult = RecognitionAgent.GetLPRMasterData(dataToImport.LicensePlateText, dataToImport.CountryCode);
                    if (currentEntryMethodResult.Result != Error.OK)
                    {
                        Log.Warn("UpdateLPRDatabase", string.Format("Can't insert license plate {0}: {1}", dataToImport.LicensePlateText, currentEntryMethodResult.Result));
                        continue;
                    }
                    if (currentEntryMethodResult.ReturnValue != null)
                    {
                        //material already exists
                        if (GetLprGroupIdsForUser(false).Contains(currentEntryMethodResult.ReturnValue.GroupID))
                        {
                            newEntriesList.Add(licensePlate.Item1); //I can overwrite it since user has the right in this group
                        }
                        continue;
                    }
                    //new entry
                    newEntriesList.Add(licensePlate.Item1);
                }

                RecognitionAgent.UpdateMasterDataHistory(newEntriesList);
                foreach (LPRMasterData license in newEntriesList)
                {
                    count++;
                    RecognitionAgent.InsertNewMasterData(license);
                }

                if (toDeleteEntriesList.Count > 0)
                {
                    MasterDataMarkedAsDeletedCount += MarkMasterDataAsDeleted(toDeleteEntriesList);
                }

                start = start + subMatrix.Count;

                //finished with ok
                finishedSomeInsert = true;
            }

            if (finishedSomeInsert)
            {
                RecognitionAgent.AnnounceDataUpdated();
            }

            return count;
        }

        private int MarkMasterDataAsDeleted(List<LPRMasterData> toDeleteDataList)
        {
            return toDeleteDataList.Count(lprMasterData => RecognitionAgent.TrashMasterData(lprMasterData.LicensePlateText, true) == Error.OK);
        }
    }
}
