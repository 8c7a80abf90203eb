/*
 * Serves the gateway's licence plate recognition requests: paging and fuzzy searching plate master
 * data, adding, editing and deleting it, listing groups, lanes, time ranges and counting rules,
 * reading rule counts, and registering change and recognition callbacks. Each method builds a
 * fresh response object and calls the installation's recognition or entity agent. Most of them
 * check the session's rights through GatewayServiceLogic.CheckUserRights before they return or
 * change an item. Failures come back as error codes on the response rather than as exceptions:
 * each method catches, logs and maps an exception to ErrorCode.Unknown. The callback manager is
 * the only state kept across calls, and the constructor initializes it once.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
namespace SolneDor.GatewayService
{
    /// <summary>
    /// Handles all gateway internal functions related to LPR.
    /// </summary>
    class LPRHandling : Handling
    {
        #region Members

        /// <summary>   The callback manager. </summary>
        internal CallbackManager CallbackManager = new CallbackManager();

        #endregion Members

        #region Constructors

        /// <summary>   Initializes a new instance of the LPRHandling class. </summary>
        public LPRHandling(IGatewayServiceLogic gatewayServiceLogic)
            : base(gatewayServiceLogic)
        {
            // Runs once per handler instance, after the field initializer has created the manager;
            // both Register_Callback_ methods below register through this same manager.
            this.CallbackManager.Init();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the recognition agent.
        /// </summary>
        private RecognitionAgent RecognitionAgent { get { return Installation.RecognitionAgent; } }

        #endregion

        #region Methods

        /// <summary>
        /// Requests the master data possibilities.
        /// </summary>
        public LPRMasterData Request_LPR_Master_Data_List(SessionContext context, int index, int limit)
        {
            // Created before the try so the catch can still set ErrorCode.Unknown on it. When
            // RecognitionAgent is null nothing sets an error, so the object goes back with the
            // code it was constructed with and an empty list.
            LPRMasterData LPRmasterData = new LPRMasterData();
            try
            {
                Log.Info("Request_LPR_Master_Data_List", " Session with session ID: " + context.SessionID + " requesting master data list.");

                if (RecognitionAgent != null)
                {
                    // Clamps the page size to the range 1 to 500: a limit of 0 or -3 becomes 500,
                    // a limit of 1000 becomes 500, and 200 stays 200.
                    if (limit <= 0 || limit > 500)
                    {
                        limit = 500;
                    }

                    // A negative start index such as -5 is treated as 0, so the first page is
                    // returned.
                    if (index < 0)
                    {
                        index = 0;
                    }

                    // The page of rows is fetched first, and rights filtering is applied to that
                    // page afterwards.
                    List<SolneDor.BusinessLogic.LPRMasterData> localMasterData = RecognitionAgent.GetAllLPRMasterData(false, index, limit);

                    // A null list leaves the error unset; only a non-null list, even an empty one,
                    // marks the response OK.
                    if (localMasterData != null)
                    {
                        LPRmasterData.SetError(Error.OK.Code, context.Culture);

                        // Rows whose group the session may not see are dropped after paging. A
                        // request with limit 500 can therefore return fewer than 500 entries even
                        // when more rows exist.
                        foreach (SolneDor.BusinessLogic.LPRMasterData lpr in localMasterData)
                            if (this.GatewayServiceLogic.CheckUserRights(context, lpr.GroupID, RightType.EntityVisible))
                            {
                                LPRMasterDataInfo mdInfo = new LPRMasterDataInfo(lpr);
                                LPRmasterData.MasterData.Add(mdInfo); 
                            }
                    }
                }               
            }
            catch (Exception e)
            {
                // Only the exception message is logged. Any entries added before the exception
                // stay in the list while the code becomes Unknown.
                Log.Error("Request_LPR_Master_Data_List", " Exception occured: " + e.Message);
                LPRmasterData.SetError(ErrorCode.Unknown);
            }

            // The success line is written only for a zero error code, so a failed response is
            // returned without it.
            if (LPRmasterData.ErrorCode == 0)
            {
                Log.Info("Request_LPR_Master_Data_List", " Sending master data list to session with session ID: " + context.SessionID);
            }
            return LPRmasterData;
        }

        /// <summary>
        /// Requests the master data.
        /// </summary>
        public LPRMasterData Request_LPR_Master_Data(SessionContext context, string licenseplateText, int country)
        {
            LPRMasterData LPRmasterData = new LPRMasterData();
            try
            {
                // Starts as Error.Unknown; both branches below replace it with the agent's own
                // result.
                var localMasterData = new MethodResult<List<SolneDor.BusinessLogic.LPRMasterData>>(Error.Unknown);

                if (RecognitionAgent != null)
                {
                    // The plate text goes through FormatSqlWildcards before the fuzzy lookup, so
                    // the query receives the formatted text rather than the raw client input.
                    // Delete_LPR_Master_Data does the same before deleting.
                    licenseplateText = RecognitionSqlParser.FormatSqlWildcards(licenseplateText);
                    // A country of 0 or above narrows the search to that country. A negative value
                    // such as -1 selects the overload that matches on the plate text alone.
                    if (country >= 0)
                    {
                        localMasterData = RecognitionAgent.GetLPRMasterDataFuzzy(licenseplateText, country);
                    }
                    else //fallback - search just by licenseplate without country code
                    {
                        localMasterData = RecognitionAgent.GetLPRMasterDataFuzzy(licenseplateText);
                    }

                    if (localMasterData != null)
                    {
                        // On a failed lookup the agent's error code is copied to the response and
                        // the list stays empty. On success each returned row is kept only if the
                        // session can see its group.
                        if (localMasterData.Result == Error.OK)
                        {
                            LPRmasterData.SetError(Error.OK.Code, context.Culture);

                            if (localMasterData.ReturnValue != null)
                            {
                                foreach (SolneDor.BusinessLogic.LPRMasterData lpr in localMasterData.ReturnValue)
                                    if (this.GatewayServiceLogic.CheckUserRights(context, lpr.GroupID, RightType.EntityVisible))
                                    {
                                        LPRMasterDataInfo mdInfo = new LPRMasterDataInfo(lpr);
                                        LPRmasterData.MasterData.Add(mdInfo); 
                                    }
                            }
                        }
                        else
                        {
                            LPRmasterData.SetError(localMasterData.Result.Code, context.Culture);
                        }
                    }
                }                
            }
            catch (Exception e)
            {
                Log.Error("Request_LPR_Master_Data", " Exception occured: " + e.Message);
                // The code is set without the session culture here, unlike the SetError calls in
                // the try block.
                LPRmasterData.SetError(ErrorCode.Unknown);
            }

            if (LPRmasterData.ErrorCode == 0)
            {
                Log.Info("Request_LPR_Master_Data", " Sending master data to session with session ID: " + context.SessionID);
            }
            return LPRmasterData;
        }

        /// <summary>
        /// Requests the available lpr groups.
        /// </summary>
        public LPRGroups Request_LPR_Groups_List(SessionContext context)
        {
            LPRGroups groups = new LPRGroups();
            try
            {
                // Unlike the LPR-specific methods, this does not check RecognitionAgent, so groups
                // are listed even when no recognition agent is present. Visibility is checked
                // against each group's own entity ID.
                List<LightweightEntity> lpeg = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.Groups);

                if (lpeg != null)
                {
                    groups.SetError(Error.OK.Code, context.Culture);

                    foreach (LightweightEntity lei in lpeg)
                        if (this.GatewayServiceLogic.CheckUserRights(context, lei.ID, RightType.EntityVisible))
                        {
                            LPRGroupInfo groupInfo = new LPRGroupInfo();
                            groupInfo.ID = lei.ID;
                            groupInfo.Name = lei.LocalizedName;
                            groups.Groups.Add(groupInfo);
                        }
                }
            }
            catch (Exception e)
            {
                Log.Error("Request_LPR_Groups_List", " Exception occured: " + e.Message);
                groups.SetError(ErrorCode.Unknown);
            }

            if (groups.ErrorCode == 0)
            {
                Log.Info("Request_LPR_Groups_List", " Sending LPR group list to session with session ID: " + context.SessionID);
            }
            return groups;
        }

        /// <summary>
        /// Request LPR lanes list.
        /// </summary>
        public LPRLanes Request_LPR_Lanes_List(SessionContext context)
        {
            LPRLanes lanes = new LPRLanes();

            try
            {
                // Lanes are listed only when a recognition agent exists, although the lane
                // entities themselves come from the entity agent.
                if (RecognitionAgent != null)
                {
                    List<LightweightEntity> lpel = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.LprLane);

                    if (lpel != null)
                    {
                        lanes.SetError(Error.OK.Code, context.Culture);

                        foreach (LightweightEntity lei in lpel)
                            if (this.GatewayServiceLogic.CheckUserRights(context, lei.ID, RightType.LPR_LaneView))
                            {
                                LPRLanesInfo laneInfo = new LPRLanesInfo();
                                laneInfo.ID = lei.ID;
                                laneInfo.Name = lei.LocalizedName;
                                lanes.Lanes.Add(laneInfo);
                            }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Request_LPR_Lanes_List", " Exception occured: " + e.Message);
                lanes.SetError(ErrorCode.Unknown);
            }

            if (lanes.ErrorCode == 0)
            {
                Log.Info("Request_LPR_Lanes_List", " Sending LPR lanes list to session with session ID: " + context.SessionID);
            }
            return lanes;
        }

        /// <summary>
        /// Delete master data on backups.
        /// </summary>
        public ErrorObject Delete_LPR_Master_Data(SessionContext context, string licenseplateText, int country, bool purge)
        {
            ErrorObject error = new ErrorObject();

            try
            {
                if (RecognitionAgent != null)
                {
                    var localMasterData = new MethodResult<List<SolneDor.BusinessLogic.LPRMasterData>>(Error.Unknown);

                    licenseplateText = RecognitionSqlParser.FormatSqlWildcards(licenseplateText);
                    if (country >= 0)
                    {
                        // Both lookups pass deleted: true, and the rows found are the ones the
                        // loop below trashes or deletes.
                        localMasterData = RecognitionAgent.GetLPRMasterDataFuzzy(licenseplateText, country, deleted: true);
                    }
                    else //fallback - delete just by licenseplate without country code
                    {
                        localMasterData = RecognitionAgent.GetLPRMasterDataFuzzy(licenseplateText: licenseplateText, deleted: true);
                    }

                    if (localMasterData != null)
                    {
                        // The OK branch needs both a success result and a non-null list. An OK
                        // result with a null list falls to the else branch, which copies that OK
                        // code to the response without deleting anything.
                        if (localMasterData.Result == Error.OK && localMasterData.ReturnValue != null)
                        {
                            // Each matched row is checked against its own group's
                            // LPR_MasterDataDelete right. A wildcard pattern can therefore delete
                            // some rows and skip others without reporting the skipped ones.
                            foreach (SolneDor.BusinessLogic.LPRMasterData lmd in localMasterData.ReturnValue)
                                if (this.GatewayServiceLogic.CheckUserRights(context, lmd.GroupID, RightType.LPR_MasterDataDelete))
                                {
                                    // Both paths trash the row first; purge then also removes it
                                    // by plate text and country code. The results of these agent
                                    // calls are not checked.
                                    if (purge)
                                    {
                                        RecognitionAgent.TrashMasterData(lmd.LicensePlateText, true);
                                        RecognitionAgent.DeleteLPRMasterData(lmd.LicensePlateText, lmd.CountryCode, true);
                                    }
                                    else
                                    {
                                        RecognitionAgent.TrashMasterData(lmd.LicensePlateText, true);
                                    }

                                    // Set inside the loop, so the response becomes OK as soon as
                                    // one row passes the rights check. If no row passes, the
                                    // response keeps its constructed code.
                                    error.SetError(Error.OK.Code, context.Culture);
                                }
                        }
                        else
                        {
                            error.SetError(localMasterData.Result.Code, context.Culture);
                        }
                    }
                }
                else
                {
                    // Without a recognition agent the response gets the code it already holds
                    // again, now with the session's culture.
                    error.SetError((ErrorCode)error.ErrorCode, context.Culture);
                }
            }
            catch (Exception e)
            {
                Log.Error("Delete_LPR_Master_Data", " Exception occured: " + e.Message);
                error.SetError(ErrorCode.Unknown);
            }

            if (error.ErrorCode == 0)
            {
                Log.Info("Delete_LPR_Master_Data", " Deleting master data for session with session ID: " + context.SessionID);
            }
            return error;
        }

        /// <summary>
        /// Adds or modifies master data.
        /// </summary>
        public ErrorObject AddEdit_LPR_Master_Data(SessionContext context, LPRMasterDataInfo masterData)
        {
            ErrorObject error = new ErrorObject();
            try
            {
                if (RecognitionAgent != null)
                {
                    // are we adding or modifying the master data?
                    var md = RecognitionAgent.GetLPRMasterData(masterData.LicenseplateText, masterData.CountryCode);
                    // The record stored under this plate text and country code decides the path: a
                    // non-null value means edit, null means add. If the lookup result is not OK,
                    // neither path runs and the response keeps its constructed code.
                    if (md.Result == Error.OK)
                    {
                        if (md.ReturnValue != null)
                        {
                            // modify master data
                            if (this.GatewayServiceLogic.CheckUserRights(context, md.ReturnValue.GroupID, RightType.LPR_MasterDataEdit))
                            {
                                // Editing needs LPR_MasterDataEdit on both the stored record's
                                // group and the requested group. Moving a plate from group 3 to
                                // group 7 therefore requires the right on both groups.
                                if (this.GatewayServiceLogic.CheckUserRights(context, masterData.GroupID, RightType.LPR_MasterDataEdit))
                                {
                                    // The ten free fields are passed in order, Field0 to Field9,
                                    // as one list. The add branch builds the record the same way,
                                    // so a change to the field mapping has to be made in both
                                    // places.
                                    SolneDor.BusinessLogic.LPRMasterData lmi = new SolneDor.BusinessLogic.LPRMasterData(masterData.LicenseplateText, new List<string>() { masterData.Field0, masterData.Field1, masterData.Field2, masterData.Field3, masterData.Field4, masterData.Field5, masterData.Field6, masterData.Field7, masterData.Field8, masterData.Field9 });
                                    // Client validity times arrive as long values and are
                                    // converted with TimeConversion.LongToDateTime before being
                                    // stored as ValidFrom and ValidTill.
                                    lmi.ValidFrom = TimeConversion.LongToDateTime(masterData.ValidFrom);
                                    lmi.ValidTill = TimeConversion.LongToDateTime(masterData.ValidTo);
                                    lmi.CountryCode = masterData.CountryCode;
                                    lmi.CountryName = masterData.CountryName;
                                    lmi.GroupID = masterData.GroupID;
                                    lmi.AlwaysValid = masterData.AlwaysValid;
                                    lmi.TimeID = masterData.TimeRangeID;

                                    // AddEditLPRMasterData serves both add and edit, and its
                                    // result becomes the response code.
                                    Error localErr = RecognitionAgent.AddEditLPRMasterData(lmi);
                                    // The update is announced whether or not the save succeeded,
                                    // and before the result is written to the response.
                                    RecognitionAgent.AnnounceDataUpdated();
                                    error.SetError(localErr.Code, context.Culture);

                                    if (error.ErrorCode == (int)Error.OK.Code)
                                    {
                                        Log.Info("AddEdit_LPR_Master_Data", " Session with session ID: " + context.SessionID + " updated LP " + lmi.LicensePlateText + ".");
                                    }
                                }
                                else
                                {
                                    error.SetError(ErrorCode.Unauthorized, context.Culture);
                                }
                            }
                            else
                            {
                                error.SetError(ErrorCode.Unauthorized, context.Culture);
                            }
                        }
                        else
                        {
                            // add master data
                            if (this.GatewayServiceLogic.CheckUserRights(context, masterData.GroupID, RightType.LPR_MasterDataEdit))
                            {
                                // Adding checks the edit right only on the target group, because
                                // no stored record exists yet.
                                SolneDor.BusinessLogic.LPRMasterData lmi = new SolneDor.BusinessLogic.LPRMasterData(masterData.LicenseplateText, new List<string>() { masterData.Field0, masterData.Field1, masterData.Field2, masterData.Field3, masterData.Field4, masterData.Field5, masterData.Field6, masterData.Field7, masterData.Field8, masterData.Field9 });
                                lmi.ValidFrom = TimeConversion.LongToDateTime(masterData.ValidFrom);
                                lmi.ValidTill = TimeConversion.LongToDateTime(masterData.ValidTo);
                                lmi.CountryCode = masterData.CountryCode;
                                lmi.CountryName = masterData.CountryName;
                                lmi.GroupID = masterData.GroupID;
                                lmi.AlwaysValid = masterData.AlwaysValid;
                                lmi.TimeID = masterData.TimeRangeID;

                                Error localErr = RecognitionAgent.AddEditLPRMasterData(lmi);
                                RecognitionAgent.AnnounceDataUpdated();
                                error.SetError(localErr.Code, context.Culture);

                                if (error.ErrorCode == (int)Error.OK.Code)
                                {
                                    Log.Info("AddEdit_LPR_Master_Data", " Session with session ID: " + context.SessionID + " added LP " + lmi.LicensePlateText + ".");
                                }
                            }
                            else
                            {
                                error.SetError(ErrorCode.Unauthorized, context.Culture);
                            }
                        }
                    }
                }
                else
                {
                    error.SetError((ErrorCode)error.ErrorCode, context.Culture);
                }
            }
            catch (Exception e)
            {
                Log.Error("AddEdit_LPR_Master_Data", " Exception occured: " + e.Message);
                error.SetError(ErrorCode.Unknown);
            }

            if (error.ErrorCode == 0)
            {
                Log.Info("AddEdit_LPR_Master_Data", " Update or add master data for session with session ID: " + context.SessionID);
            }
            return error;
        }

        /// <summary>
        /// Registers a callback for master data changes.
        /// </summary>
        public CallbackInfo Register_Callback_Changes_Master_Data(SessionContext context, string host, int port, string url, bool https)
        {
            CallbackInfo l = new CallbackInfo();
            try
            {
                // The final flag true registers for master data changes; the recognition-event
                // method below passes false to the same manager. The lease the manager returns is
                // passed back to the client unchanged.
                long lease = CallbackManager.RegisterCallback(context, url, host, port, https, true);
                l.SetError(Error.OK.Code, context.Culture);
                l.Lease = lease;
            }
            catch (Exception e)
            {
                Log.Error("Register_Callback_Changes_Master_Data", " Exception occured: " + e.Message);
                l.SetError(ErrorCode.Unknown);
            }

            if (l.ErrorCode == 0)
            {
                Log.Info("Register_Callback_Changes_Master_Data", " Registering callback for master data changes for session ID: " + context.SessionID);
            }
            return l;
        }

        /// <summary>
        /// Registers a callback for lpr recognition events.
        /// </summary>
        public CallbackInfo Register_Callback_Recognition_Event_LPR(SessionContext context, string host, int port, string url, bool https)
        {
            CallbackInfo l = new CallbackInfo();
            try
            {
                long lease = CallbackManager.RegisterCallback(context, url, host, port, https, false);

                l.SetError(Error.OK.Code, context.Culture);
                l.Lease = lease;
            }
            catch (Exception e)
            {
                Log.Error("Register_Callback_Recognition_Event_LPR", " Exception occured: " + e.Message);
                l.SetError(ErrorCode.Unknown);
            }

            if (l.ErrorCode == 0)
            {
                Log.Info("Register_Callback_Recognition_Event_LPR", " Registering callback for LPR recognition events for session ID: " + context.SessionID);
            }
            return l;
        }

        /// <summary>
        /// Requests the counting rule list.
        /// </summary>
        public CountingRules Request_Counting_Rules_List(SessionContext context)
        {
            CountingRules l = new CountingRules();
            try
            {
                // Counting rules are gathered from video analysis channels, and each channel is
                // checked with VideoAnalysis_Results_View.
                List<LightweightEntity> lpel = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.VideoAnalysisChannel);

                if (lpel != null)
                {
                    l.SetError(Error.OK.Code, context.Culture);

                    foreach (LightweightEntity lei in lpel)
                        if (this.GatewayServiceLogic.CheckUserRights(context, lei.ID, RightType.VideoAnalysis_Results_View))
                        {
                            CountingChannelsInfo channelInfo = new CountingChannelsInfo();
                            channelInfo.ChannelID = lei.ID;
                            channelInfo.ChannelName = lei.LocalizedName;

                            // Each visible channel is loaded in full to read its rules, which
                            // costs one extra entity fetch per channel.
                            MethodResult<SolneDor.BusinessLogic.HeavyweightEntities.VideoAnalysis_OV_Channel> va = Installation.EntityAgent.GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.VideoAnalysis_OV_Channel>(lei.ID);

                            if (va != null)
                            {
                                if (va.Result == Error.OK)
                                {
                                    foreach (SolneDor.BusinessLogic.HeavyweightEntities.VideoAnalysisRuleOV6 var in va.ReturnValue.Rules)
                                    {
                                        CountingRuleInfo ruleInfo = new CountingRuleInfo();
                                        ruleInfo.RuleID = var.UniqueID;
                                        ruleInfo.RuleName = var.RuleName;
                                        channelInfo.Rules.Add(ruleInfo);
                                    }
                                }
                            }
                            // Added outside the result checks, so a channel whose full entity
                            // cannot be loaded still appears, with an empty rule list.
                            l.Channels.Add(channelInfo);
                        } 
                }
            }
            catch (Exception e)
            {
                Log.Error("Request_Counting_Rules_List", " Exception occured: " + e.Message);
                l.SetError(ErrorCode.Unknown);
            }

            if (l.ErrorCode == 0)
            {
                Log.Info("Request_Counting_Rules_List", " Registering callback for LPR recognition events for session ID: " + context.SessionID);
            }
            return l;
        }

        /// <summary>
        /// Requests the count.
        /// </summary>
        public CountInfo Request_Number_Of_Counts(SessionContext context, long channelID, long ruleID, long startTimestamp, long endTimestamp)
        {
            CountInfo count = new CountInfo();

            try
            {
                if (RecognitionAgent != null)
                {
                    // The right is checked on the channel ID only; the rule ID goes to the agent
                    // without a check of its own.
                    if (this.GatewayServiceLogic.CheckUserRights(context, channelID, RightType.VideoAnalysis_Results_View))
                    {
                        var c = RecognitionAgent.GetActualRuleCount(channelID, ruleID, startTimestamp, endTimestamp);

                        if (c.Result == Error.OK)
                        {
                            count.SetError(c.Result.Code, context.Culture);
                            long vaCount = c.ReturnValue;
                            // On success a negative count from the agent is reported as 0. The
                            // failure paths below report -1, so a client can tell a failure from
                            // an empty count.
                            if (vaCount < 0)
                                vaCount = 0;
                            count.Count = vaCount;
                        }
                        else
                        {
                            count.SetError(c.Result.Code, context.Culture);
                            count.Count = -1;
                        }
                    }
                    else
                    {
                        count.SetError(ErrorCode.Unauthorized, context.Culture);
                        count.Count = -1;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Request_Counting_Rules_List", " Exception occured: " + e.Message);
                count.SetError(ErrorCode.Unknown);
                count.Count = -1;
            }

            if (count.ErrorCode == 0)
            {
                Log.Info("Request_Counting_Rules_List", " Sending counting data for rule with rule ID: " + ruleID + " and session ID: " + context.SessionID);
            }
            return count;
        }

        /// <summary>
        /// Requests the account time ranges.
        /// </summary>
        public Entities Request_Time_Ranges_List(SessionContext context)
        {
            Entities l = new Entities();
            try
            {
                List<LightweightEntity> lpel = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.TimeRange);

                if (lpel != null)
                {
                    l.SetError(Error.OK.Code, context.Culture);

                    foreach (LightweightEntity lei in lpel)
                        if (this.GatewayServiceLogic.CheckUserRights(context, lei.ID, RightType.ACCOUNT_TimeRangeRead))
                        {
                            EntityInfo einfo = new EntityInfo();
                            einfo.EntityID = lei.ID;
                            einfo.EntityName = lei.LocalizedName;
                            // CanPTZ is fixed to false for every time range entry.
                            einfo.CanPTZ = false;
                            l.Entity.Add(einfo);
                        }
                }
            }
            catch (Exception e)
            {
                Log.Error("Request_Time_Ranges_List", " Exception occured: " + e.Message);
                l.SetError(ErrorCode.Unknown);
            }
            if (l.ErrorCode == 0)
            {
                Log.Info("Request_Time_Ranges_List", " Registering callback for LPR recognition events for session ID: " + context.SessionID);
            }
            return l;
        }

        #endregion
    }
}
