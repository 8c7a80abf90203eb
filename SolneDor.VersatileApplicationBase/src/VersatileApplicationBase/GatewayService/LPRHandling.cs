/*
 * Serves gateway requests about licence plate recognition: reading, adding, editing and deleting
 * plate master data, listing recognition groups, lanes and time ranges, registering callbacks for
 * master data changes and recognition events, and reading video analysis counting rules and
 * counts. Each request method builds a fresh result object and queries the installation's
 * recognition agent or entity agent. It keeps only the rows, groups, lanes, time ranges or
 * channels for which GatewayServiceLogic.CheckUserRights grants the session the matching right.
 * Each method catches its own exceptions and turns them into an error code on the result, and
 * writes a closing info log only when the final ErrorCode is 0. The two callback managers are
 * created and initialised once in the constructor and are shared by every later registration on
 * this handler.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.GatewayService;
using SolneDor.Base;
using LPRMasterData = SolneDor.GatewayService.LPRMasterData;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    internal class LPRHandling : Handling
    {
        /// <summary>
        /// Holds registrations for recognition event callbacks; created and initialised in the
        /// constructor and used only by Register_Callback_Recognition_Event_LPR.
        /// </summary>
        internal CallbackManagerRecognition CallbackManagerRecognition;
        /// <summary>
        /// Holds registrations for master data change callbacks; created and initialised in the
        /// constructor and used only by Register_Callback_Changes_Master_Data.
        /// </summary>
        internal CallbackManagerMasterData CallbackManagerMasterData;

        public LPRHandling(IGatewayServiceLogic gatewayServiceLogic)
            : base(gatewayServiceLogic)
        {
            // The installation is looked up by gatewayServiceLogic.InstallationID, and its
            // EntityAgent backs the entity repository adapter, which only the recognition callback
            // manager receives.
            var entityAgent = InstallationManager.GetInstance().GetInstallationFacade(gatewayServiceLogic.InstallationID).EntityAgent;

            // Each manager gets its own DefaultTimeService and ThreadingTimerAdapter instance, so
            // the two share no timer.
            CallbackManagerRecognition = new CallbackManagerRecognition(gatewayServiceLogic, new DefaultTimeService(),
                new ThreadingTimerAdapter(), new LightweightEntityRepositoryByIdAdapter(entityAgent));
            // Init runs right after construction and before the constructor returns, so both
            // managers are initialised before any Register_ method can reach them.
            CallbackManagerRecognition.Init();

            CallbackManagerMasterData = new CallbackManagerMasterData(gatewayServiceLogic, new DefaultTimeService(),
                new ThreadingTimerAdapter());
            CallbackManagerMasterData.Init();
        }

        /// <summary>
        /// Read again from Installation on every access rather than cached. When it is null, the
        /// list, lookup, lanes and count methods return their result without setting an error,
        /// while delete and add/edit re-apply the result's current code with the session culture.
        /// </summary>
        private IRecognitionAgent RecognitionAgent
        {
            get { return Installation.RecognitionAgent; }
        }

        public LPRMasterData Request_LPR_Master_Data_List(SessionContext context, int index, int limit)
        {
            var ret = new LPRMasterData();

            try
            {
                Log.Info("Request_LPR_Master_Data_List",
                    " Session with session ID: " + context.SessionID + " requesting master data list.");

                if (RecognitionAgent != null)
                {
                    // Keeps the page size within 1 to 500: a limit of 0 or 1000 both become 500,
                    // while 200 is kept as is.
                    if (limit <= 0 || limit > 500)
                    {
                        limit = 500;
                    }

                    // A negative start index such as -3 becomes 0; no upper bound is applied to
                    // index here.
                    if (index < 0)
                    {
                        index = 0;
                    }

                    var sdkMethodResult = RecognitionAgent.GetAllLprMasterData(context.Token, index, limit);
                    // OK is set only when the agent reports Error.OK and also returns rows; a
                    // non-OK result or null rows leaves ret in the state it was created with.
                    if (sdkMethodResult.Result == Error.OK && sdkMethodResult.ReturnValue != null)
                    {
                        ret.SetError(ErrorCode.OK, context.Culture);

                        foreach (var row in sdkMethodResult.ReturnValue)
                        {
                            // Rows are filtered one by one by the READ right on each row's own
                            // group. A page can therefore hold fewer than limit entries even when
                            // more data exists beyond it.
                            if (GatewayServiceLogic.CheckUserRights(context, row.GroupID, RightType.GROUP_RECOGNITION_PLATE_READ))
                            {
                                ret.MasterData.Add(new LPRMasterDataInfo(row));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged, and rows added before the exception are
                // not removed from ret.
                Log.Error("Request_LPR_Master_Data_List", " Exception occured: " + e.Message);
                ret.SetError(ErrorCode.FAILED);
            }

            // Only a result whose ErrorCode is 0 gets the "sending" log, so a request ending in
            // FAILED is not logged as sent.
            if (ret.ErrorCode == 0)
            {
                Log.Info("Request_LPR_Master_Data_List",
                    " Sending master data list to session with session ID: " + context.SessionID);
            }

            return ret;
        }

        public LPRMasterData Request_LPR_Master_Data(SessionContext context, string licenseplateText, int country)
        {
            var ret = new LPRMasterData();

            try
            {
                if (RecognitionAgent != null)
                {
                    // A negative country is normalised to -1 (for example -5 becomes -1), while 0
                    // and positive codes pass through unchanged. The call returns a list, so one
                    // text can yield several rows.
                    var sdkMethodResult = RecognitionAgent.GetLprMasterDataFuzzyList(context.Token, licenseplateText,
                        country >= 0 ? country : -1);

                    if (sdkMethodResult != null)
                    {
                        // Unlike the list request, an OK result with null rows still yields OK
                        // with an empty list. A non-OK result copies the agent's own error code
                        // into ret.
                        if (sdkMethodResult.Result == Error.OK)
                        {
                            ret.SetError(ErrorCode.OK, context.Culture);
                            if (sdkMethodResult.ReturnValue != null)
                            {
                                foreach (var row in sdkMethodResult.ReturnValue)
                                {
                                    // The same per-row READ check on the row's group as in the
                                    // list request, so rows from groups the session cannot read
                                    // are dropped silently.
                                    if (GatewayServiceLogic.CheckUserRights(context, row.GroupID, RightType.GROUP_RECOGNITION_PLATE_READ))
                                    {
                                        var masterDataInfo = new LPRMasterDataInfo(row);
                                        ret.MasterData.Add(masterDataInfo);
                                    }
                                }
                            }
                        }
                        else
                        {
                            ret.SetError(sdkMethodResult.Result.Code, context.Culture);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Request_LPR_Master_Data", " Exception occured: " + e.Message);
                ret.SetError(ErrorCode.FAILED);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("Request_LPR_Master_Data",
                    " Sending master data to session with session ID: " + context.SessionID);
            }

            return ret;
        }

        public LPRGroups Request_LPR_Groups_List(SessionContext context)
        {
            var ret = new LPRGroups();

            try
            {
                // Groups come from the entity agent, so unlike the lanes request this one does not
                // depend on RecognitionAgent being present.
                var entities = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.RECOGNITION_GROUP);
                if (entities != null)
                {
                    // A non-null entity list is enough for OK, even if the rights filter below
                    // then removes every group.
                    ret.SetError(ErrorCode.OK, context.Culture);
                    foreach (var entity in entities)
                    {
                        // The plate READ right is checked against the group entity's own ID, the
                        // same right that filters master data rows by their GroupID.
                        if (GatewayServiceLogic.CheckUserRights(context, entity.ID, RightType.GROUP_RECOGNITION_PLATE_READ))
                        {
                            {
                                var e = new LPRGroupInfo
                                {
                                    ID = entity.ID,
                                    Name = entity.LocalizedName
                                };

                                ret.Groups.Add(e);
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error("Request_LPR_Groups_List", " Exception occured: " + e.Message);
                ret.SetError(ErrorCode.FAILED);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("Request_LPR_Groups_List",
                    " Sending LPR group list to session with session ID: " + context.SessionID);
            }

            return ret;
        }

        public LPRLanes Request_LPR_Lanes_List(SessionContext context)
        {
            var ret = new LPRLanes();

            try
            {
                // Lanes are read from the entity agent, yet the whole request is skipped when
                // RecognitionAgent is null.
                if (RecognitionAgent != null)
                {

                    var entities = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.RECOGNITION_LANE);
                    if (entities != null)
                    {
                        ret.SetError(ErrorCode.OK, context.Culture);
                        foreach (var entity in entities)
                        {
                            // Lanes use the lane-specific READ right, checked against each lane's
                            // entity ID rather than a group.
                            if (GatewayServiceLogic.CheckUserRights(context, entity.ID, RightType.LANE_RECOGNITION_PLATE_READ))
                            {
                                var e = new LPRLanesInfo
                                {
                                    ID = entity.ID,
                                    Name = entity.LocalizedName
                                };

                                ret.Lanes.Add(e);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Log.Error("Request_LPR_Lanes_List", " Exception occured: " + e.Message);
                ret.SetError(ErrorCode.FAILED);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("Request_LPR_Lanes_List",
                    " Sending LPR lanes list to session with session ID: " + context.SessionID);
            }

            return ret;
        }

        public ErrorObject Delete_LPR_Master_Data(SessionContext context, string licenseplateText, int country)
        {
            var ret = new ErrorObject();

            try
            {
                if (RecognitionAgent != null)
                {
                    // Deletion acts on every row the agent returns for the text and country, not
                    // on one chosen record. A negative country becomes -1, as in
                    // Request_LPR_Master_Data.
                    var sdkMethodResult = RecognitionAgent.GetLprMasterDataFuzzyList(context.Token, licenseplateText,
                        country >= 0 ? country : -1);

                    if (sdkMethodResult != null)
                    {
                        if (sdkMethodResult.Result == Error.OK && sdkMethodResult.ReturnValue != null)
                        {
                            foreach (var row in sdkMethodResult.ReturnValue)
                            {
                                // Each row needs the EDIT right on its own group; rows without it
                                // are skipped without any error being recorded.
                                if (GatewayServiceLogic.CheckUserRights(context, row.GroupID, RightType.GROUP_RECOGNITION_PLATE_EDIT))
                                {
                                    RecognitionAgent.DeleteLprMasterData(context.Token, row.LicensePlateText,
                                        row.CountryCode);
                                    // OK is set after each permitted delete, so one permitted row
                                    // is enough for an OK result. If no row qualifies, ret keeps
                                    // its initial state.
                                    ret.SetError(ErrorCode.OK, context.Culture);
                                }
                            }
                        }
                        else
                        {
                            // Reached both for a non-OK agent result and for OK with null rows; in
                            // the second case the copied code is the OK code itself.
                            ret.SetError(sdkMethodResult.Result.Code, context.Culture);
                        }
                    }
                }
                else
                {
                    // Re-applies ret's current code, so when the agent is missing the result only
                    // gains the session culture and no new error.
                    ret.SetError((ErrorCode)ret.ErrorCode, context.Culture);
                }
            }
            catch (Exception e)
            {
                Log.Error("Delete_LPR_Master_Data", " Exception occured: " + e.Message);
                // Sets FAILED with a null culture instead of the session culture used elsewhere in
                // this method.
                ret.SetError(ErrorCode.FAILED, null);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("Delete_LPR_Master_Data",
                    " Deleting master data for session with session ID: " + context.SessionID);
            }

            return ret;
        }

        public ErrorObject AddEdit_LPR_Master_Data(SessionContext context, LPRMasterDataInfo masterData)
        {
            var ret = new ErrorObject();

            try
            {
                if (RecognitionAgent != null)
                {
                    // An exact lookup by plate text and country decides between editing and
                    // adding: a returned row means the plate already exists.
                    var sdkMethodResult = RecognitionAgent.GetLprMasterData(context.Token, masterData.LicenseplateText,
                        masterData.CountryCode);

                    // When the lookup result is not OK, neither branch runs and ret keeps the
                    // state it was created with.
                    if (sdkMethodResult.Result == Error.OK)
                    {
                        if (sdkMethodResult.ReturnValue != null)
                        {

                            // Editing needs the WRITE right on the stored row's group and again on
                            // the requested group. Moving a plate from group A to group B
                            // therefore requires write access to both A and B.
                            if (GatewayServiceLogic.CheckUserRights(context, sdkMethodResult.ReturnValue.GroupID, RightType.GROUP_RECOGNITION_PLATE_WRITE))
                            {
                                if (GatewayServiceLogic.CheckUserRights(context, masterData.GroupID, RightType.GROUP_RECOGNITION_PLATE_WRITE))
                                {
                                    // The ten text fields are passed in order, Field0 to Field9,
                                    // as the data list. ValidFrom and ValidTo are converted with
                                    // TimeConversion.LongToDateTime, and TimeRangeID is stored as
                                    // TimeID.
                                    var lprMasterData = new LprMasterData(masterData.LicenseplateText,
                                        new List<string>
                                        {
                                            masterData.Field0,
                                            masterData.Field1,
                                            masterData.Field2,
                                            masterData.Field3,
                                            masterData.Field4,
                                            masterData.Field5,
                                            masterData.Field6,
                                            masterData.Field7,
                                            masterData.Field8,
                                            masterData.Field9
                                        })
                                    {
                                        ValidFrom = TimeConversion.LongToDateTime(masterData.ValidFrom),
                                        ValidTill = TimeConversion.LongToDateTime(masterData.ValidTo),
                                        CountryCode = masterData.CountryCode,
                                        CountryName = masterData.CountryName,
                                        GroupID = masterData.GroupID,
                                        AlwaysValid = masterData.AlwaysValid,
                                        TimeID = masterData.TimeRangeID
                                    };

                                    var error = RecognitionAgent.AddOrEditLprMasterData(context.Token, lprMasterData);
                                    // The agent's returned error becomes the result, and the
                                    // "updated" log is written only when it equals Error.OK.Code.
                                    ret.SetError(error.Code, context.Culture);
                                    if (ret.ErrorCode == (int)Error.OK.Code)
                                    {
                                        Log.Info("AddEdit_LPR_Master_Data",
                                            " Session with session ID: " + context.SessionID + " updated LP " +
                                            lprMasterData.LicensePlateText + ".");
                                    }
                                }
                                else
                                {
                                    ret.SetError(ErrorCode.BRIDGE___PERMISSION_DENIED, context.Culture);
                                }
                            }
                            else
                            {
                                ret.SetError(ErrorCode.BRIDGE___PERMISSION_DENIED, context.Culture);
                            }
                        }
                        else
                        {
                            // For a new plate only the WRITE right on the target group is checked,
                            // since no stored group exists yet.
                            if (GatewayServiceLogic.CheckUserRights(context, masterData.GroupID, RightType.GROUP_RECOGNITION_PLATE_WRITE))
                            {
                                // Built exactly as in the edit branch, so any change to the field
                                // mapping must be made in both places.
                                var lprMasterData = new LprMasterData(masterData.LicenseplateText,
                                    new List<string>
                                    {
                                        masterData.Field0,
                                        masterData.Field1,
                                        masterData.Field2,
                                        masterData.Field3,
                                        masterData.Field4,
                                        masterData.Field5,
                                        masterData.Field6,
                                        masterData.Field7,
                                        masterData.Field8,
                                        masterData.Field9
                                    })
                                {
                                    ValidFrom = TimeConversion.LongToDateTime(masterData.ValidFrom),
                                    ValidTill = TimeConversion.LongToDateTime(masterData.ValidTo),
                                    CountryCode = masterData.CountryCode,
                                    CountryName = masterData.CountryName,
                                    GroupID = masterData.GroupID,
                                    AlwaysValid = masterData.AlwaysValid,
                                    TimeID = masterData.TimeRangeID
                                };

                                var error = RecognitionAgent.AddOrEditLprMasterData(context.Token, lprMasterData);
                                // As in the edit branch, the agent's code is the result, and
                                // "added" is logged only on Error.OK.Code.
                                ret.SetError(error.Code, context.Culture);
                                if (ret.ErrorCode == (int)Error.OK.Code)
                                {
                                    Log.Info("AddEdit_LPR_Master_Data",
                                        " Session with session ID: " + context.SessionID + " added LP " +
                                        lprMasterData.LicensePlateText + ".");
                                }
                            }
                            else
                            {
                                ret.SetError(ErrorCode.BRIDGE___PERMISSION_DENIED, context.Culture);
                            }
                        }
                    }
                }
                else
                {
                    ret.SetError((ErrorCode)ret.ErrorCode, context.Culture);
                }
            }
            catch (Exception e)
            {
                Log.Error("AddEdit_LPR_Master_Data", " Exception occured: " + e.Message);
                ret.SetError(ErrorCode.FAILED, null);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("AddEdit_LPR_Master_Data",
                    " Update or add master data for session with session ID: " + context.SessionID);
            }

            return ret;
        }

        public CallbackInfo Register_Callback_Changes_Master_Data(SessionContext context, string host, int port, string url, bool https)
        {
            var ret = new CallbackInfo();
            try
            {
                // The manager takes url before host and port, which differs from this method's
                // parameter order. The returned lease reaches the result only when no exception is
                // thrown.
                long lease = CallbackManagerMasterData.RegisterCallback(context, url, host, port, https);
                ret.SetError(ErrorCode.OK, context.Culture);
                ret.Lease = lease;
            }
            catch (Exception e)
            {
                Log.Error("Register_Callback_Changes_Master_Data", " Exception occured: " + e.Message);
                ret.SetError(ErrorCode.FAILED);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("Register_Callback_Changes_Master_Data",
                    " Registering callback for master data changes for session ID: " + context.SessionID);
            }

            return ret;
        }

        public CallbackInfo Register_Callback_Recognition_Event_LPR(SessionContext context, string host, int port, string url, bool https)
        {
            var ret = new CallbackInfo();
            try
            {
                // Same registration path as for master data changes, but on the recognition
                // manager; the lease it returns is handed back to the caller in ret.
                long lease = CallbackManagerRecognition.RegisterCallback(context, url, host, port, https);
                ret.SetError(ErrorCode.OK, context.Culture);
                ret.Lease = lease;
            }
            catch (Exception e)
            {
                Log.Error("Register_Callback_Recognition_Event_LPR", " Exception occured: " + e.Message);
                ret.SetError(ErrorCode.FAILED);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("Register_Callback_Recognition_Event_LPR",
                    " Registering callback for LPR recognition events for session ID: " + context.SessionID);
            }

            return ret;
        }

        public Entities Request_Time_Ranges_List(SessionContext context)
        {
            var ret = new Entities();
            try
            {
                // Time ranges come from the entity agent, and no RecognitionAgent check is made.
                var entities = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.TIME_RANGE);
                if (entities != null)
                {
                    ret.SetError(ErrorCode.OK, context.Culture);
                    foreach (var entity in entities)
                    {
                        // Each time range is kept only if the session holds the time range READ
                        // right on that entity's ID.
                        if (GatewayServiceLogic.CheckUserRights(context, entity.ID,
                          RightType.TIME_RANGE_RECOGNITION_PLATE_READ))
                        {
                            {
                                // CanPTZ is set to false for every time range entry.
                                var e = new EntityInfo
                                {
                                    EntityID = entity.ID,
                                    EntityName = entity.LocalizedName,
                                    CanPTZ = false
                                };

                                ret.Entity.Add(e);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Request_Time_Ranges_List", " Exception occured: " + e.Message);
                ret.SetError(ErrorCode.FAILED);
            }

            if (ret.ErrorCode == 0)

            {
                Log.Info("Request_Time_Ranges_List",
                    " Registering callback for LPR recognition events for session ID: " + context.SessionID);

            }
            return ret;
        }

        /// <summary>
        /// Requests the counting rule list.
        /// </summary>
        public CountingRules Request_Counting_Rules_List(SessionContext context)
        {
            CountingRules l = new CountingRules();
            try
            {
                // Video analysis channels are listed from the entity agent; each channel the
                // session may view results for becomes one entry.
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

                            // The full channel entity is loaded once per permitted channel, only
                            // to read its rule list.
                            MethodResult<SolneDor.BusinessLogic.HeavyweightEntities.VideoAnalysis_OV_Channel> va = Installation.EntityAgent.GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.VideoAnalysis_OV_Channel>(lei.ID);

                            // If this lookup is null or not OK, the channel is still added below,
                            // with no rules.
                            if (va != null)
                            {
                                if (va.Result == Error.OK)
                                {
                                    foreach (SolneDor.BusinessLogic.HeavyweightEntities.VideoAnalysisRuleOV6 var in va.ReturnValue.Rules)
                                    {
                                        CountingRuleInfo ruleInfo = new CountingRuleInfo();
                                        // Each rule contributes its UniqueID and RuleName; the
                                        // rules themselves get no separate rights check.
                                        ruleInfo.RuleID = var.UniqueID;
                                        ruleInfo.RuleName = var.RuleName;
                                        channelInfo.Rules.Add(ruleInfo);
                                    }
                                }
                            }
                            l.Channels.Add(channelInfo);
                        } 
                }
            }
            catch (Exception e)
            {
                Log.Error("Request_Counting_Rules_List", " Exception occured: " + e.Message);
                // This method reports exceptions as ErrorCode.Unknown rather than FAILED.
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
                    // The results VIEW right is checked on channelID only; ruleID is passed to the
                    // agent without its own check.
                    if (this.GatewayServiceLogic.CheckUserRights(context, channelID, RightType.VideoAnalysis_Results_View))
                    {
                        var c = RecognitionAgent.GetActualRuleCount(channelID, ruleID, startTimestamp, endTimestamp);

                        if (c.Result == Error.OK)
                        {
                            count.SetError(c.Result.Code, context.Culture);
                            long vaCount = c.ReturnValue;
                            // Negative counts from the agent are clamped to 0 (for example -3
                            // becomes 0), so a -1 set by this method always signals an error,
                            // never a real count.
                            if (vaCount < 0)
                                vaCount = 0;
                            count.Count = vaCount;
                        }
                        else
                        {
                            // A failed agent call passes on the agent's own code and sets Count to
                            // -1.
                            count.SetError(c.Result.Code, context.Culture);
                            count.Count = -1;
                        }
                    }
                    else
                    {
                        // Without the right, the result is Unauthorized with Count -1, and the
                        // agent is never called.
                        count.SetError(ErrorCode.Unauthorized, context.Culture);
                        count.Count = -1;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Request_Counting_Rules_List", " Exception occured: " + e.Message);
                // Any exception gives Unknown and Count -1, the same marker used for agent
                // failures.
                count.SetError(ErrorCode.Unknown);
                count.Count = -1;
            }

            if (count.ErrorCode == 0)
            {
                Log.Info("Request_Counting_Rules_List", " Sending counting data for rule with rule ID: " + ruleID + " and session ID: " + context.SessionID);
            }
            return count;
        }
    }
}
