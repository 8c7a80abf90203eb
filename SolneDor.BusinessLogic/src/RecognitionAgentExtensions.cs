using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The plate list as the client's master data editor and file import/export use it: entries as LPRMasterData, over
    /// the agent's LprMasterData calls to the core. The core keeps the current entries only, with no trash and no
    /// history, so a plate put in the trash is deleted, and the list with or without deleted entries is the same.
    /// And the recognitions and their statistics of the LPR mode, and the counting templates and data of the counting
    /// screens, over SQL on the core's recognition database (the agent's LprExecuteQuery and LprExecuteUpdate).
    /// </summary>
    public static class RecognitionAgentExtensions
    {
        public static MethodResult<IEnumerable<LPRMasterData>> GetAllLPRMasterData(this IRecognitionAgent agent, bool includeDeleted)
        {
            var result = agent.GetAllLprMasterData();
            return result.Result == Error.OK
                ? new MethodResult<IEnumerable<LPRMasterData>>(result.ReturnValue.Select(ToLPRMasterData).ToList())
                : new MethodResult<IEnumerable<LPRMasterData>>(result.Result);
        }

        /// <summary>The number of entries; -1 when the core can't be asked.</summary>
        public static long GetAllMasterDataCount(this IRecognitionAgent agent, bool includeDeleted)
        {
            var result = agent.GetAllLprMasterData();
            return result.Result == Error.OK ? result.ReturnValue.Count : -1;
        }

        /// <summary>The entry of the plate, null when there is none.</summary>
        public static MethodResult<LPRMasterData> GetLPRMasterData(this IRecognitionAgent agent, string licensePlate, int countryCode = -1)
        {
            var result = agent.GetLprMasterData(null, licensePlate, countryCode);
            return result.Result == Error.OK
                ? new MethodResult<LPRMasterData>(result.ReturnValue == null ? null : ToLPRMasterData(result.ReturnValue))
                : new MethodResult<LPRMasterData>(result.Result);
        }

        public static MethodResult<bool> LPRMasterDataLpExists(this IRecognitionAgent agent, string licensePlate)
        {
            return agent.LprMasterDataLpExists(licensePlate);
        }

        public static Error InsertLPRMasterDataWithoutCheck(this IRecognitionAgent agent, LPRMasterData data)
        {
            return agent.InsertLprMasterData(new[] { ToLprMasterData(data) }).Result;
        }

        public static Error UpdateLPRMasterDataWithoutCheck(this IRecognitionAgent agent, LPRMasterData data)
        {
            return agent.UpdateLprMasterData(new[] { ToLprMasterData(data) }).Result;
        }

        /// <summary>Adds the entry, or replaces the plate's entry if it has one.</summary>
        public static Error InsertNewMasterData(this IRecognitionAgent agent, LPRMasterData data)
        {
            return agent.AddOrEditLprMasterData(null, ToLprMasterData(data));
        }

        /// <summary>The core keeps no history of changed entries.</summary>
        public static Error UpdateMasterDataHistory(this IRecognitionAgent agent, List<LPRMasterData> changedEntries)
        {
            return Error.STD_ERR_METH_NOT_IMPL;
        }

        /// <summary>The earlier states of the plate's entry: none, as the core keeps no history of changed entries.</summary>
        public static List<LPRMasterData> GetMasterDataHistory(this IRecognitionAgent agent, LPRMasterData entry)
        {
            return new List<LPRMasterData>();
        }

        /// <summary>Putting a plate in the trash deletes it; the core keeps no trash to take it back from.</summary>
        public static Error TrashMasterData(this IRecognitionAgent agent, string licensePlate, bool trash)
        {
            return trash ? agent.DeleteLprMasterData(licensePlate) : Error.STD_ERR_METH_NOT_IMPL;
        }

        /// <summary>Nothing to do: the core announces the changes made through it to the other clients itself.</summary>
        public static void AnnounceDataUpdated(this IRecognitionAgent agent)
        {
        }

        /// <summary>The titles of the first <paramref name="count"/> user-defined fields.</summary>
        public static MethodResult<List<GenericDataFieldHeader>> LoadGenericFieldTitles(this IRecognitionAgent agent, int count)
        {
            var result = agent.LoadGenericFieldTitles();
            return result.Result == Error.OK
                ? new MethodResult<List<GenericDataFieldHeader>>(result.ReturnValue.Take(count).ToList())
                : result;
        }

        /// <summary>The recognitions the query finds, as the client's LPR mode lists them.</summary>
        public static MethodResult<IEnumerable<LPREventData>> GetLprEvents(this IRecognitionAgent agent, GetEventsQueryParameters parameters)
        {
            var result = agent.GetLprEventData(null, parameters);
            return result.Result == Error.OK
                ? new MethodResult<IEnumerable<LPREventData>>(result.ReturnValue.Select(ToLPREventData).ToList())
                : new MethodResult<IEnumerable<LPREventData>>(result.Result);
        }

        /// <summary>
        /// The number of recognitions in the time range (ms since 1970) per plate text, group, lane or country (the
        /// column named in <paramref name="groupBy"/>: LP_TEXT, GROUP_ID, LANE_ID, COUNTRY_CODE), each as a row of
        /// the key and the count. The core's statistics take no filter on the user-defined fields, so
        /// <paramref name="masterData"/> does not narrow them.
        /// </summary>
        public static MethodResult<List<List<string>>> GetLprStatistics(this IRecognitionAgent agent, string licensePlate, IEnumerable<long> groups,
            IEnumerable<long> lanes, IDictionary<int, string> masterData, long startTime, long stopTime, string groupBy)
        {
            var parameters = new GetEventsQueryParameters
            {
                LicensePlate = licensePlate ?? string.Empty, GroupIds = groups ?? new long[0], LaneIds = lanes ?? new long[0],
                MinimumTime = TimeConversion.LongToDateTime(startTime), MaximumTime = TimeConversion.LongToDateTime(stopTime)
            };
            var mode = groupBy == "GROUP_ID" ? LprFilterMode.BY_GROUP
                : groupBy == "LANE_ID" ? LprFilterMode.BY_LANE
                : groupBy == "COUNTRY_CODE" ? LprFilterMode.BY_COUNTRY_CODE
                : LprFilterMode.BY_LICENSE_PLATE_TEXT;
            var result = agent.GetLprStatistics(null, parameters, mode);
            return result.Result == Error.OK
                ? new MethodResult<List<List<string>>>(result.ReturnValue.Select(row => new List<string> { row.Key, row.Value.ToString() }).ToList())
                : new MethodResult<List<List<string>>>(result.Result);
        }

        /// <summary>The columns of COUNTING_TEMPLATES in the order CountingTemplates.FromGObject reads a row.</summary>
        private const string TemplateColumns = "NAME, CHANNELID, RULEID, PERIOD, NUMBER, TIMEINTERVALL, RESTRICTIONSIGN, RESTRICTIONNUMBER, "
            + "RESTRICTIONNUMBERBETWEEN, AVERAGE, INTERVALL, COMBSIGN, ALARM, ISENABLED, ISREPORTINGORVA, RESETTIME, RESETINTERVAL, "
            + "ALARMCONDITION, ALARMVALUE";

        /// <summary>
        /// The counting scenarios and templates of the recognition database, the rows of one name together in the
        /// order they were added; none when the core can't be asked.
        /// </summary>
        public static List<CountingTemplates> GetAllTemplateData(this IRecognitionAgent agent)
        {
            var result = agent.LprExecuteQuery("SELECT " + TemplateColumns + " FROM COUNTING_TEMPLATES ORDER BY NAME, ID");
            return result.Result == Error.OK ? result.ReturnValue.Select(CountingTemplates.FromGObject).ToList() : new List<CountingTemplates>();
        }

        public static Error AddTemplateData(this IRecognitionAgent agent, CountingTemplates template)
        {
            return agent.LprExecuteUpdate("INSERT INTO COUNTING_TEMPLATES (" + TemplateColumns + ") VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                template.Name ?? string.Empty, template.ChannelID, template.RuleID, template.Period ?? string.Empty, template.Number,
                template.TimeIntervall ?? string.Empty, template.RestrictionSign ?? string.Empty, template.RestrictionNumber ?? string.Empty,
                template.RestrictionNumberBetween ?? string.Empty, template.Average, template.Intervall, template.CombSign ?? string.Empty,
                template.Alarm, template.IsEnabled, template.IsReportingOrCounting, template.ResetTime, template.ResetInterval,
                template.AlarmCondition, template.AlarmValue);
        }

        public static Error UpdateTemplateData(this IRecognitionAgent agent, string query)
        {
            return agent.LprExecuteUpdate(query);
        }

        public static Error DeleteCountingTemplates(this IRecognitionAgent agent, string query)
        {
            return agent.LprExecuteUpdate(query);
        }

        public static MethodResult<IEnumerable<CountingEventData>> GetCountingQueryData(this IRecognitionAgent agent, string query)
        {
            var result = agent.LprExecuteQuery(query);
            return result.Result == Error.OK
                ? new MethodResult<IEnumerable<CountingEventData>>(result.ReturnValue.Select(CountingEventData.FromGObject).ToList())
                : new MethodResult<IEnumerable<CountingEventData>>(result.Result);
        }

        /// <summary>
        /// The sum of a rule's counts on a channel whose time ranges end in the given one (ms since 1970, as the
        /// analytics rule sums them); 0 for none.
        /// </summary>
        public static MethodResult<long> GetActualRuleCount(this IRecognitionAgent agent, long channelID, long ruleID, long startTime, long endTime)
        {
            var result = agent.LprExecuteQuery("SELECT COALESCE(SUM(DELTA), 0) FROM COUNTING_EVENT_DATA WHERE CHANNEL_ID = ? AND RULE_ID = ? AND END_TIME BETWEEN ? AND ?",
                channelID, ruleID, startTime, endTime);
            return result.Result == Error.OK
                ? new MethodResult<long>(CountingEventData.FromGObject(result.ReturnValue[0]).Delta)
                : new MethodResult<long>(result.Result);
        }

        /// <summary>A count of a rule on a channel in a time range (ms since 1970).</summary>
        public static Error AddCountEventData(this IRecognitionAgent agent, CountingEventData data)
        {
            return agent.LprExecuteUpdate("INSERT INTO COUNTING_EVENT_DATA (DELTA, START_TIME, END_TIME, RULE_ID, CHANNEL_ID) VALUES (?, ?, ?, ?, ?)",
                data.Delta, data.StartTime, data.EndTime, data.RuleId, data.ChannelId);
        }

        /// <summary>Deletes the counts of the rule, or of all rules for -1.</summary>
        public static Error DeleteCountingData(this IRecognitionAgent agent, long ruleUniqueID)
        {
            return ruleUniqueID == -1
                ? agent.LprExecuteUpdate("DELETE FROM COUNTING_EVENT_DATA")
                : agent.LprExecuteUpdate("DELETE FROM COUNTING_EVENT_DATA WHERE RULE_ID = ?", ruleUniqueID);
        }

        private static LPREventData ToLPREventData(LprEventData data)
        {
            return new LPREventData(data.GroupNames.FirstOrDefault() ?? string.Empty, data.GroupIds.DefaultIfEmpty(LprConstants.NO_GROUP_ID).First(),
                data.LaneName, data.LaneId, -1, data.TriggerId, data.LP, string.Empty, data.CameraId, data.TimeAsLong, string.Empty,
                data.CameraName, data.Confidence, data.Unknown, 0, data.CountryCode);
        }

        private static LPRMasterData ToLPRMasterData(LprMasterData data)
        {
            return new LPRMasterData(data.LicensePlateText, data.GenericFields)
            {
                InstallationID = data.InstallationID, Enabled = data.Enabled, AlwaysValid = data.AlwaysValid, TimeID = data.TimeID,
                GroupID = data.GroupID, GroupName = data.GroupName, CountryName = data.CountryName, CountryCode = data.CountryCode,
                EmailAction = data.EmailAction, EmailText = data.EmailText, ValidFrom = data.ValidFrom, ValidTill = data.ValidTill
            };
        }

        private static LprMasterData ToLprMasterData(LPRMasterData data)
        {
            return new LprMasterData(data.LicensePlateText, data.GenericFields)
            {
                InstallationID = data.InstallationID, Enabled = data.Enabled, AlwaysValid = data.AlwaysValid, TimeID = data.TimeID,
                GroupID = data.GroupID, GroupName = data.GroupName, CountryName = data.CountryName, CountryCode = data.CountryCode,
                EmailAction = data.EmailAction, EmailText = data.EmailText, ValidFrom = data.ValidFrom, ValidTill = data.ValidTill
            };
        }
    }
}
