using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.VersatileApplicationBase.GatewayService;
using SolneDor.VersatileApplicationBase.GatewayService.Helper;
using Alarm = SolneDor.BusinessLogic.HeavyweightEntities.Alarm;

namespace SolneDor.GatewayService
{
    #region usings

    using System;
    using System.Threading;


    #endregion

    internal class AlarmHandling : Handling
    {
        private const long AdministratorUserID = 1001L;

        private readonly ICameraImageHandler _imageHandler;
        private readonly EntityHandling _entityHandling;
        internal CallbackManagerAlarm CallbackManager;
        private readonly AlarmInformation _alarmInformation;
        private readonly TriggeredAlarmInfoProvider _triggeredAlarmInfoProvider;
        private readonly AlarmConfirmationHandling _alarmConfirmationHandling;

        public AlarmHandling(IGatewayServiceLogic gatewayServiceLogic, ICameraImageHandler imageHandler, IInstallationFacade installationFacade)
            : base(gatewayServiceLogic, installationFacade)
        {
            _imageHandler = imageHandler;
            CallbackManager = new CallbackManagerAlarm(gatewayServiceLogic,new DefaultTimeService(),new ThreadingTimerAdapter());
            _entityHandling = new EntityHandling(gatewayServiceLogic);
            CallbackManager.Init();
            _alarmInformation = new AlarmInformation();
            _triggeredAlarmInfoProvider = new TriggeredAlarmInfoProvider(gatewayServiceLogic,Installation);
            _alarmConfirmationHandling = new AlarmConfirmationHandling(gatewayServiceLogic, CallbackManager, _alarmInformation, _triggeredAlarmInfoProvider);
        }

        internal void AlarmConfirmedThreadFunction(object args)
        {
            _alarmConfirmationHandling.AlarmConfirmedThreadFunction(args);
        }

        internal void AlarmWorkerThreadFunction(object args)
        {
            try
            {
                var param = args as HeavyweightEvent;
                if (param != null)
                {
                    var sourceID = param.SourceID;
                    var getAlarmResult = Installation.EntityAgent.GetHeavyweightEntityByID<Alarm>(sourceID, null);
                    if (getAlarmResult != null && getAlarmResult.Result == Error.OK)
                    {
                        var name = getAlarmResult.ReturnValue.Name;
                        var currentAlarm = new TriggeredAlarmImpl(args as AlarmTriggered, getAlarmResult.ReturnValue);
                        var alarmObject = new AlarmObject(param.EventID, sourceID, currentAlarm, name, param.Time, param.TimeAsLong, getAlarmResult.ReturnValue.EndWithServer)
                        {
                            Priority = getAlarmResult.ReturnValue.Priority,
                        };
                        foreach (var profileID in getAlarmResult.ReturnValue.ProfileIDs)
                        {
                            alarmObject.ProfileIDs.Add(profileID);
                        }
                        foreach (var clientAction in getAlarmResult.ReturnValue.ClientActions)
                        {
                            if (clientAction.Mark)
                            {
                                string cameraname = string.Empty;
                                var camEntity = InstallationManager.GetLightweightEntity(getAlarmResult.ReturnValue.InstallationID, clientAction.Cam);
                                if (camEntity != null && camEntity.PhysicalParentID >= 0)
                                {
                                    cameraname = camEntity.Name;
                                }
                                alarmObject.AddCamera(clientAction.Cam, cameraname, string.Empty);
                            }
                        }
                        lock (GatewayServiceLogic.AlarmEventsHashTableLock)
                        {
                            if (!GatewayServiceLogic.AlarmEvents.ContainsKey(param.EventID))
                            {
                                GatewayServiceLogic.AlarmEvents.Add(param.EventID, alarmObject);
                            }
                        }

                        CallbackManager.SendAlarmEvent(currentAlarm, param.Type, _triggeredAlarmInfoProvider.GetTriggeredAlarmInfoWithState);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error("AlarmWorkerThreadFunction", " Exception occured: " + exc.Message + exc.StackTrace);
            }
            GC.Collect();
        }

        private void AlarmsRefuseThreadFunction(object args)
        {
            try
            {
                var param = args as AlarmsToBeConfirmedOrRefused;
                if (param != null)
                {
                    foreach (long alarmID in param.Alarms)
                    {
                        try
                        {
                            var alarmDeferred = new AlarmDeferred
                            {
                                CauseID = param.Session.GetUserID(),
                                EventID = alarmID
                            };
                            lock (GatewayServiceLogic.AlarmEventsHashTableLock)
                            {
                                var tmpAlarm = GatewayServiceLogic.AlarmEvents[alarmID];
                                if (tmpAlarm != null)
                                {
                                    alarmDeferred.SourceID = tmpAlarm.GetAlarmScenarioID();
                                    if (!_alarmInformation.IsLowPriority(tmpAlarm.Priority))
                                    {
                                        this.Installation.EventAgent.Announce(alarmDeferred);
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log.Warn("AlarmsRefuseThreadFunction", exc.GetBaseException().Message);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                Log.Error("AlarmsRefuseThreadFunction", " Exception occured: " + exc.Message);
            }
        }

        public AlarmObject Request_Alarm(SessionContext context)
        {
            AlarmObject finalAlarmObject = null;
            try
            {
                try
                {
                    lock (GatewayServiceLogic.AlarmEventsHashTableLock)
                    {
                        finalAlarmObject = GetNewerAlarmObject(context);
                        if (finalAlarmObject != null)
                        {
                            finalAlarmObject.SessionInformed(context.SessionID);
                        }
                    }

                    if (finalAlarmObject != null)
                    {
                        var returnObject = new AlarmObject(finalAlarmObject.ID, finalAlarmObject.AlarmScenarioID, finalAlarmObject.TriggeredAlarm,
                            finalAlarmObject.Description, finalAlarmObject.RealTime, finalAlarmObject.Timestamp, finalAlarmObject.EndWithServer);
                        foreach (var camera in finalAlarmObject.InvolvedCameras)
                        {
                            if (GatewayServiceLogic.CheckUserRights(context, camera.EntityID, new[] { RightType.ARCHIVE, RightType.LIVE }))
                            {
                                var thumbnail = GetThumbnailFromArchiveImage(context, camera, returnObject);
                                returnObject.AddCamera(camera.EntityID, camera.Name, thumbnail);
                            }
                        }
                        returnObject.SetError(ErrorCode.OK, context.Culture);
                        Log.Debug("Request_Alarm", " Sending next alarm to session with session ID: " + context.SessionID);
                        return returnObject;
                    }

                    finalAlarmObject = new AlarmObject(-1, -1, default(TriggeredAlarmImpl), "", DateTime.Now, -1, false);
                    finalAlarmObject.SetError(ErrorCode.OK, context.Culture);
                    Log.Debug("Request_Alarm", " No more alarms for session with session ID: " + context.SessionID);
                }
                catch (Exception exc)
                {
                    Log.Error("Request_Alarm", " Exception occurred: " + exc.Message);
                    finalAlarmObject = new AlarmObject(-1, -1, default(TriggeredAlarmImpl), "", DateTime.Now, -1, false);
                    finalAlarmObject.SetError(ErrorCode.COR_ERR_UNKNOWN, context.Culture);
                }
            }
            catch (Exception exc)
            {
                Log.Error("Request_Alarm", " Exception occurred: " + exc.Message);
            }
            return finalAlarmObject;
        }

        private AlarmObject GetNewerAlarmObject(SessionContext context)
        {
            AlarmObject finalAlarmObject = null;
            foreach (var alarmObject in GatewayServiceLogic.AlarmEvents.Values)
            {
                if (!alarmObject.IsSessionInformed(context.SessionID) && EntityHandling.CanUserOrGroupReceiveAlarm(context, alarmObject))
                {
                    if (finalAlarmObject == null)
                    {
                        finalAlarmObject = alarmObject;
                    }
                    else if ((finalAlarmObject).GetAlarmTime().CompareTo(alarmObject.GetAlarmTime()) > 0)
                    {
                        finalAlarmObject = alarmObject;
                    }
                }
            }
            return finalAlarmObject;
        }

        private string GetThumbnailFromArchiveImage(SessionContext context, Camera camera, AlarmObject alarmObject)
        {
            var ret = string.Empty;
            try
            {
                var image = new MediaFrame(new Error(ErrorCode.GS_AS_UNSUPPORTED_MODE));
                if (_imageHandler != null)
                {
                    image = _imageHandler.GetArchiveImage(context, camera.EntityID, 240, alarmObject.Timestamp);
                }
                using (var theMemStream = new MemoryStream())
                {
                    theMemStream.Write((byte[])image.FrameData, 0, ((byte[])image.FrameData).Length);
                    ret = GatewayServiceLogic.GetMemoryAsBase64(theMemStream);
                }
            }
            catch (Exception exc)
            {
                Log.Error("GetThumbnailFromArchiveImage", " Exception occurred: " + exc.Message);
            }
            return ret;
        }

        public ErrorObject Trigger_Alarm(SessionContext context, long alarmScenarioID)
        {
            var returnValue = new ErrorObject();
            try
            {
                Log.Info("Trigger_Alarm", " Session with session ID: " + context.SessionID + " trigger alarm with alarm ID: " + alarmScenarioID);
                if (context.GetUserID() != AdministratorUserID)
                {
                    var profileID = context.UserProfile.ID;
                    var scenario = this.Installation.AlarmAgent.GetAllAlarmScenarios().Find(alarm => alarm.ID == alarmScenarioID);
                    if (scenario == null || scenario.ProfileIDs == null || !scenario.ProfileIDs.Contains(profileID))
                    {
                        returnValue.SetError(ErrorCode.GS_INVALID_ARGUMENT, context.Culture);
                        Log.Warn("Trigger_Alarm", " Alarm with alarm ID: " + alarmScenarioID + " is not available for session with session ID: " + context.SessionID + ". Ignoring request.");
                        return returnValue;
                    }
                }
                try
                {
                    var thirdPartyEvent = new ThirdParty(InstallationManager.GetNextId(this.Installation.InstallationID), this.GatewayServiceLogic.ServiceID, context.GetUserID(), DateTime.Now)
                    {
                        AlarmScenarioID = alarmScenarioID
                    };
                    this.Installation.EventAgent.Announce(thirdPartyEvent);

                    Log.Info("Trigger_Alarm", " Alarm with alarm ID: " + alarmScenarioID + " started.");
                    returnValue.SetError(ErrorCode.OK, context.Culture);
                }
                catch (NullReferenceException)
                {
                    returnValue.SetError(ErrorCode.OK, context.Culture);
                }
                catch (Exception exc)
                {
                    Log.Error("Trigger_Alarm", " Exception occured: " + exc.Message);
                }
            }
            catch (Exception exc)
            {
                Log.Error("Trigger_Alarm", " Exception occured: " + exc.Message);
            }
            return returnValue;
        }

        public ErrorObject Confirm_Alarm(SessionContext context, long alarmID)
        {
            return _alarmConfirmationHandling.Confirm_Alarm(context, alarmID);
        }

        public ErrorObject Confirm_Alarms(SessionContext context, List<long> alarmIDs)
        {
            return _alarmConfirmationHandling.Confirm_Alarms(context, alarmIDs);
        }

        public ErrorObject Refuse_Alarm(SessionContext context, long alarmID)
        {
            var returnValue = new ErrorObject();
            try
            {
                if (alarmID > 0)
                {
                    Log.Info("Refuse_Alarm", " Session with session ID: " + context.SessionID + " defer alarm with alarm ID: " + alarmID);
                    try
                    {
                        var alarmDeferred = new AlarmDeferred
                        {
                            CauseID = context.GetUserID(),
                            EventID = alarmID
                        };
                        lock (GatewayServiceLogic.AlarmEventsHashTableLock)
                        {
                            var tmpAlarm = GatewayServiceLogic.AlarmEvents[alarmID];
                            alarmDeferred.SourceID = tmpAlarm.GetAlarmScenarioID();
                        }
                        Installation.EventAgent.Announce(alarmDeferred);

                        Log.Info("Refuse_Alarm", " Alarm with alarm ID: " + alarmID + " deferred.");
                        returnValue.SetError(ErrorCode.OK, context.Culture);
                    }
                    catch (NullReferenceException)
                    {
                        returnValue.SetError(ErrorCode.OK, context.Culture);
                    }
                    catch (Exception exc)
                    {
                        Log.Error("Refuse_Alarm", " Exception occured: " + exc.Message);
                    }
                }
                else
                {
                    returnValue.SetError(ErrorCode.GS_SESSION_NOT_EXISTING, null);
                    Log.Info("Refuse_Alarm", " Session with session ID: " + context.SessionID + " doesn't exist. Ignoring request.");
                }
            }
            catch (Exception exc)
            {
                Log.Error("Refuse_Alarm", " Exception occured: " + exc.Message);
            }
            return returnValue;
        }

        public ErrorObject Refuse_Alarms(SessionContext context, List<long> alarmIDs)
        {
            ErrorObject returnValue = new ErrorObject();
            try
            {
                if (alarmIDs != null && alarmIDs.Count > 0)
                {
                    try
                    {
                        var args = new AlarmsToBeConfirmedOrRefused(alarmIDs, context);
                        var worker = new Thread(AlarmsRefuseThreadFunction) { Name = "Alarm worker thread confirmed user for " + alarmIDs, IsBackground = true };
                        worker.Start(args);
                        Log.Info("Refuse_Alarms", " Worker thread for refusing alarms started for session " + context.SessionID);
                    }
                    catch (Exception exc)
                    {
                        Log.Error("Refuse_Alarms", " Exception occured: " + exc.Message);
                    }
                    returnValue.SetError(ErrorCode.OK, context.Culture);
                }
                else
                {
                    returnValue.SetError(ErrorCode.GS_SESSION_NOT_EXISTING, null);
                    Log.Info("Refuse_Alarms", " Session with session ID: " + context.SessionID + " doesn't exist. Ignoring request.");
                }
            }
            catch (Exception exc)
            {
                Log.Error("Refuse_Alarms", " Exception occured: " + exc.Message);
            }
            return returnValue;
        }

        public AlarmScenarios Request_Alarm_Scenario_List(SessionContext context)
        {
            var alarmScenarios = new AlarmScenarios();
            try
            {
                var agent = this.Installation.AlarmAgent;
                var profileID = context.UserProfile.ID;
                var alarmList = agent.GetAllAlarmScenarios();
                if (context.GetUserID() != AdministratorUserID)
                {
                    alarmList = alarmList.FindAll(alarm => alarm.ProfileIDs != null && alarm.ProfileIDs.Contains(profileID));
                }
                var scenarios = new List<AlarmScenarioInfo>();
                foreach (var alarm in alarmList)
                {
                    scenarios.Add(new AlarmScenarioInfo(alarm.Name, alarm.ID, alarm.Priority));
                }
                alarmScenarios.SetError(ErrorCode.OK, context.Culture);
                alarmScenarios.AlarmScenarioInfos = scenarios;
            }
            catch (Exception exc)
            {
                Log.Error("Request_Alarm_Scenario_List", " Exception occured: " + exc.Message);
                alarmScenarios.SetError(ErrorCode.COR_ERR_UNKNOWN);
                alarmScenarios.AlarmScenarioInfos = null;
                return alarmScenarios;
            }
            Log.Info("Request_Alarm_Scenario_List", " Sent alarm scenario list to session with session ID: " + context.SessionID);
            return alarmScenarios;
        }

        public TriggeredAlarms Search_Triggered_Alarms(SessionContext context, long startTime, long endTime, int startPriority, int endPriority,
            List<long> alarmScenarioIDs)
        {
            var response = new TriggeredAlarms();
            try
            {
                if (startTime <= 0 || endTime <= 0)
                {
                    response.SetError(ErrorCode.GS_INVALID_ARGUMENT, context.Culture);
                    response.TriggeredAlarmInfos = null;
                    Log.Warn("Search_Triggered_Alarms", " Star or stop time was not set, ignoring this request for session ID: " + context.SessionID);
                    return response;
                }

                if (startTime > endTime)
                {
                    response.SetError(ErrorCode.GS_INVALID_ARGUMENT, context.Culture);
                    response.TriggeredAlarmInfos = null;
                    Log.Warn("Search_Triggered_Alarms", " Star time was greater than stop time, ignoring this request for session ID: " + context.SessionID);
                    return response;
                }
                if (startPriority >= 0 && endPriority >= 0)
                {
                    var alarmScenarios = Installation.AlarmAgent.GetAllAlarmScenarios();
                    var profileId = context.UserProfile.ID;
                    if (context.GetUserID() != AdministratorUserID)
                    {
                        alarmScenarios = alarmScenarios.FindAll(alarm => alarm.ProfileIDs != null && alarm.ProfileIDs.Contains(profileId));
                    }
                    alarmScenarioIDs.Clear();
                    foreach (var alarm in alarmScenarios)
                    {
                        var priority = alarm.Priority;
                        if (priority >= startPriority && priority <= endPriority)
                        {
                            alarmScenarioIDs.Add(alarm.ID);
                        }
                    }
                    Log.Info("Search_Triggered_Alarms", " Start and end priority was set for this request for session ID: " + context.SessionID + ". Taking the alarm scenraio according to the specified priority.");
                }

                var alarms = GetAlarms(start: startTime, stop: endTime, alarmscenarioIDs: alarmScenarioIDs, maxAlarmCount: 100, eventTypes: new List<EventType> { EventType.ALARM_TRIGGERED });
                var result = new MethodResult<List<ITriggeredAlarm>>(Error.OK);
                var tempAlarmEvents = new List<HeavyweightEvent>();
                if (alarms.Result == Error.OK)
                    tempAlarmEvents.AddRange(alarms.ReturnValue);
                else
                    result.Result = alarms.Result;

                if (result.Result.Code == ErrorCode.SS_INCOMPLETE_SEARCHRESULT)
                {
                    response.SetError(ErrorCode.SS_INCOMPLETE_SEARCHRESULT, context.Culture);
                    response.TriggeredAlarmInfos = null;
                    return response;
                }
                result.ReturnValue = ParseAlarms(tempAlarmEvents);
                var triggeredAlarmInfos = new List<TriggeredAlarmInfo>();
                if (result.ReturnValue.Count > 0)
                {
                    foreach (var currentAlarm in result.ReturnValue)
                    {
                        var alarm = _triggeredAlarmInfoProvider.GetTriggeredAlarmInfo(currentAlarm, context);
                        triggeredAlarmInfos.Add(alarm);
                    }
                }
                response.SetError(ErrorCode.OK, context.Culture);
                response.TriggeredAlarmInfos = triggeredAlarmInfos;
            }
            catch (Exception exc)
            {
                Log.Error("Search_Triggered_Alarms", " Exception occurred: " + exc.Message);
                response.SetError(ErrorCode.COR_ERR_UNKNOWN);
                response.TriggeredAlarmInfos = null;
                return response;
            }
            Log.Info("Search_Triggered_Alarms", " Sent triggered alarms list to session with session ID: " + context.SessionID);
            return response;
        }

        public TriggeredAlarmsWithState Search_Triggered_Alarms_With_State(SessionContext context, long startTime, long endTime, int startPriority, int endPriority, 
            List<long> alarmScenarioIDs)
        {
            var response = new TriggeredAlarmsWithState();
            try
            {
                if (startTime <= 0 || endTime <= 0 || startTime > endTime)
                {
                    var message = " Start/stop time was not set or Start time was greater than stop time, ignoring this request for session ID: " + context.SessionID;
                    SetTriggeredAlarmError(context, ref response, ErrorCode.GS_INVALID_ARGUMENT, message);
                    return response;
                }

                if (startPriority >= 0 && endPriority >= 0)
                {
                    alarmScenarioIDs = _entityHandling.GetAlarmFromCache(context, startPriority, endPriority, alarmScenarioIDs);
                }

                var alarms = GetAlarms(startTime, endTime, alarmScenarioIDs, 100,
                    new List<EventType> { EventType.ALARM_TRIGGERED, EventType.ALARM_FINISHED, EventType.ALARM_ACS_CONFIRMED });
                var result = new MethodResult<List<ITriggeredAlarm>>(Error.OK);
                var tempAlarmEvents = GetTempAlarmEvents(alarms, ref result);
                if (result.Result.Code == ErrorCode.SS_INCOMPLETE_SEARCHRESULT)
                {
                    SetTriggeredAlarmError(context, ref response, ErrorCode.SS_INCOMPLETE_SEARCHRESULT, "");
                    return response;
                }
                result.ReturnValue = ParseAlarms(tempAlarmEvents);
                var triggeredAlarmInfoWithStates = new List<TriggeredAlarmInfoWithState>();
                if (result.ReturnValue.Count > 0)
                {
                    triggeredAlarmInfoWithStates.AddRange(result.ReturnValue.Select(triggeredAlarm => _triggeredAlarmInfoProvider.GetTriggeredAlarmInfoWithState(triggeredAlarm, context, triggeredAlarm.Event.Type)));
                }
                response.SetError(ErrorCode.OK, context.Culture);
                response.TriggeredAlarmInfos = triggeredAlarmInfoWithStates;
            }
            catch (Exception exc)
            {
                SetTriggeredAlarmError(context, ref response, ErrorCode.COR_ERR_UNKNOWN, " Exception occurred: " + exc.Message);
                return response;
            }
            Log.Info("Search_Triggered_Alarms_With_State", " Sent triggered alarms list to session with session ID: " + context.SessionID);
            return response;
        }

        private static List<HeavyweightEvent> GetTempAlarmEvents(MethodResult<List<HeavyweightEvent>> alarms, ref MethodResult<List<ITriggeredAlarm>> result)
        {
            var tempAlarmEvents = new List<HeavyweightEvent>();
            if (alarms.Result == Error.OK)
            {
                tempAlarmEvents.AddRange(alarms.ReturnValue);
            }
            else
            {
                result.Result = alarms.Result;
            }

            return tempAlarmEvents;
        }

        private void SetTriggeredAlarmError(SessionContext context, ref TriggeredAlarmsWithState ret, ErrorCode errorCode, string errorMgs)
        {
            ret.SetError(errorCode, context.Culture);
            ret.TriggeredAlarmInfos = null;
            if (errorCode == ErrorCode.COR_ERR_UNKNOWN)
            {
                this.Log.Error(nameof(SetTriggeredAlarmError), errorMgs);
            }
            else
            {
                this.Log.Warn(nameof(SetTriggeredAlarmError), errorMgs);
            }
        }

        protected virtual MethodResult<List<HeavyweightEvent>> GetAlarms(long start, long stop, List<long> alarmscenarioIDs, int maxAlarmCount, List<EventType> eventTypes)
        {
            var sources = new List<LightweightEntity>();
            foreach (var alarmScenarioID in alarmscenarioIDs)
            {
                var entity = InstallationManager.GetLightweightEntity(this.Installation.InstallationID, alarmScenarioID);
                if (entity != null)
                    sources.Add(entity);
            }

            return GetEvents(start, stop, eventTypes, sources, maxAlarmCount);
        }

        private MethodResult<List<HeavyweightEvent>> GetEvents(long start, long stop, List<EventType> eventTypes, List<LightweightEntity> sources, int maxEventCount)
        {
            var taskList = new List<Task<MethodResult<List<HeavyweightEvent>>>>();
            foreach (var installationID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                {
                    var sourceIDsForInstallation = sources.FindAll(e => installationID.Equals(e.InstallationID)).ConvertAll<long>(e => e.ID);

                    if (sourceIDsForInstallation.Count != 0)
                    {
                        taskList.Add(Task.Factory.StartNew(
                            () => Installation.EventAgent.GetEvents((long[])null, eventTypes.ToArray(), sourceIDsForInstallation.ToArray(),
                                (long[])null, new long[0], string.Empty, start, stop, maxEventCount)));
                    }
                }            
            }

            var tasks = taskList.ToArray();
            Task.WaitAll(tasks);
            var result = new MethodResult<List<HeavyweightEvent>>(new List<HeavyweightEvent>());
            foreach (var task in taskList)
            {
                var tmpResult = task.Result;
                if (tmpResult.Result == Error.OK)
                    result.ReturnValue.AddRange(tmpResult.ReturnValue);
                else
                    result.Result = tmpResult.Result;
            }
            return result;
        }

        private List<ITriggeredAlarm> ParseAlarms(List<HeavyweightEvent> events)
        {
            var idToAlarm = new Dictionary<long, DefaultTriggeredAlarm>();
            this.ParseAlarm(events, EventType.ALARM_TRIGGERED, ref idToAlarm, this.Installation);
            this.ParseAlarm(events, EventType.ALARM_DEFERRED, ref idToAlarm);
            this.ParseAlarm(events, EventType.ALARM_CONFIRMED, ref idToAlarm);
            this.ParseAlarm(events, EventType.ALARM_AUTO_CONFIRMED, ref idToAlarm);
            this.ParseAlarm(events, EventType.ALARM_FINISHED, ref idToAlarm);
            this.ParseAlarm(events, EventType.ALARM_ACS_CONFIRMED, ref idToAlarm);

            var clientAlarmRecordingFilter = new Predicate<HeavyweightEvent>((HeavyweightEvent args) =>
            {
                return args.Type == EventType.CLIENT_ALARM_RECORDING || args.Type == EventType.CLIENT_MANUAL_ALARM_RECORDING;
            });


            foreach (var clientAlarm in events.FindAll(clientAlarmRecordingFilter))
            {
                switch (clientAlarm.Type)
                {
                    case EventType.CLIENT_ALARM_RECORDING:
                        var alarmRecording = (ClientAlarmRecording)clientAlarm;
                        if (alarmRecording.StartedRecording)
                        {
                            if (!idToAlarm.ContainsKey(alarmRecording.EventID))
                                idToAlarm[alarmRecording.EventID] = new ManualAlarmRecording(alarmRecording);
                        }
                        break;
                    case EventType.CLIENT_MANUAL_ALARM_RECORDING:
                        idToAlarm[clientAlarm.EventID] = new ManualAlarmRecording(clientAlarm);
                        break;
                }
            }

            var values = new List<DefaultTriggeredAlarm>(idToAlarm.Values);
            return values.ConvertAll(alarm => (ITriggeredAlarm)alarm);
        }

        private void ParseAlarm(List<HeavyweightEvent> events, EventType eventType, ref Dictionary<long, DefaultTriggeredAlarm> idToAlarm, IInstallationFacade installationFacade = null)
        {
            var alarmTriggeredFilter = new Predicate<HeavyweightEvent>((HeavyweightEvent args) => { return args.Type == eventType; });

            foreach (var currentAlarm in events.FindAll(alarmTriggeredFilter))
            {
                {
                    if (installationFacade != null && currentAlarm is AlarmTriggered alarmTriggered)
                    {
                        // when the event was created because of an alarm from the alarm service, the event does not contain the alarm itself
                        // in this case we've to get that details from the installation
                        var alarmAgent = installationFacade.AlarmAgent;
                        ITriggeredAlarm triggeredAlarm = new TriggeredAlarmImpl(alarmTriggered, alarmAgent.GetAlarmScenario(currentAlarm.SourceID));

                        idToAlarm[currentAlarm.EventID] = (DefaultTriggeredAlarm)triggeredAlarm;
                        continue;
                    }
                }
                if (idToAlarm.ContainsKey(currentAlarm.EventID))
                {
                    idToAlarm[currentAlarm.EventID].Status = EntityHandling.GetState(currentAlarm.Type);
                }
                if (idToAlarm.ContainsKey(currentAlarm.EventID) && idToAlarm[currentAlarm.EventID].Status == AlarmStatus.FINISHED)
                {
                    idToAlarm[currentAlarm.EventID].Processed = true;
                }
            }
        }

        public void ReadTriggeredAlarms(object sessionContext)
        {
            var context = sessionContext as SessionContext;
            if (context == null)
            {
                return;
            }

            try
            {
                foreach (var group in context.GroupEntities)
                {
                    var getAlarmsResult = GetTriggeredAlarms(group.ID);
                    var error = getAlarmsResult.Result;
                    var triggeredAlarms = getAlarmsResult.ReturnValue;
                    try
                    {
                        AddTriggeredAlarms(context, error, triggeredAlarms);
                    }
                    catch (Exception exc)
                    {
                        Log.Error("ReadTriggeredAlarms", "Exception occurred: " + exc.Message);
                    }
                }

                var getAlarmsResult2 = GetTriggeredAlarms(context.GetUserID());
                var error2 = getAlarmsResult2.Result;
                var triggeredAlarms2 = getAlarmsResult2.ReturnValue;
                try
                {
                    AddTriggeredAlarms(context, error2, triggeredAlarms2);
                }
                catch (Exception exc)
                {
                    Log.Error("ReadTriggeredAlarms", "Exception occurred: " + exc.Message);
                }

                var getAlarmsResult3 = GetTriggeredAlarms(context.UserProfile.ID);
                var error3 = getAlarmsResult3.Result;
                var triggeredAlarms3 = getAlarmsResult3.ReturnValue;
                try
                {
                    AddTriggeredAlarms(context, error3, triggeredAlarms3);
                }
                catch (Exception exc)
                {
                    Log.Error("ReadTriggeredAlarms", "Exception occurred: " + exc.Message);
                }
            }
            catch (Exception exc)
            {
                Log.Error("ReadTriggeredAlarms", " This can happen, if the session is already disconnected. Exception occurred: " + exc.Message);
            }
        }

        private void AddTriggeredAlarms(SessionContext context, Error error, List<ITriggeredAlarm> triggeredAlarms)
        {
            if (error != Error.OK) { return; }
            if (triggeredAlarms != null)
            {
                foreach (var currentAlarm in triggeredAlarms)
                {
                    if (currentAlarm is TriggeredAlarmImpl triggeredAlarm)
                    {
                        var alarmObject = CreateAlarmObject(currentAlarm, triggeredAlarm);
                        var alarmScenario =
                            InstallationManager.GetInstance().AlarmManager.GetAlarmScenario(Installation.InstallationID,
                                currentAlarm.Event.SourceID);
                        foreach (var profileID in alarmScenario.ProfileIDs)
                        {
                            alarmObject.ProfileIDs.Add(profileID);
                        }
                        alarmObject = AddCameraToAlarmObject(context, currentAlarm, alarmObject);
                        lock (GatewayServiceLogic.AlarmEventsHashTableLock)
                        {
                            if (!GatewayServiceLogic.AlarmEvents.ContainsKey(currentAlarm.Event.EventID))
                            {
                                GatewayServiceLogic.AlarmEvents.Add(currentAlarm.Event.EventID, alarmObject);
                                Log.Info("AddTriggeredAlarms", " Alarm generated and stored in alarmObject list. Alarm ID: " + currentAlarm.Event.EventID);
                            }
                        }
                    }
                }
            }
        }

        private MethodResult<List<ITriggeredAlarm>> GetTriggeredAlarms(long entityID)
        {
            return SolneDor.BusinessLogic.InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarmsForInstallation(Installation.InstallationID, entityID, new SolneDor.Base.VmsTimeout(10000));
        }
        private static AlarmObject CreateAlarmObject(ITriggeredAlarm currentAlarm, TriggeredAlarmImpl triggeredAlarm)
        {
            var sourceID = currentAlarm.Event.SourceID;
            var name = currentAlarm.Alarm.Name;
            return new AlarmObject(currentAlarm.Event.EventID, sourceID, triggeredAlarm, name, currentAlarm.Event.Time, currentAlarm.Event.TimeAsLong, currentAlarm.Alarm.EndWithServer);
        }
        private AlarmObject AddCameraToAlarmObject(SessionContext context, ITriggeredAlarm currentAlarm, AlarmObject alarmObject)
        {
            foreach (var clientAction in currentAlarm.Alarm.ClientActions.Where(ca => ca.Mark))
            {
                var camEntity = InstallationManager.GetLightweightEntity(Installation.InstallationID, clientAction.Cam);
                var thumbnail = GetThumbnailFromAlarmImage(context, clientAction);
                alarmObject.AddCamera(clientAction.Cam, camEntity.Name, thumbnail);
            }
            return alarmObject;
        }
        private string GetThumbnailFromAlarmImage(SessionContext context, ClientAction clientAction)
        {
            var ret = "";
            try
            {
                if (_imageHandler != null)
                {
                    var image = _imageHandler.GetAlarmImage(context, clientAction.Cam);
                    using (var theMemStream = new MemoryStream())
                    {
                        theMemStream.Write((byte[])image.FrameData, 0, ((byte[])image.FrameData).Length);
                        ret = GatewayServiceLogic.GetMemoryAsBase64(theMemStream);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error("GetThumbnailFromAlarmImage", "Exception occurred: " + exc.Message);
            }
            return ret;
        }

        public CallbackInfo Register_Callback_Event_Alarm(SessionContext context, string host, int port, string url, bool https)
        {
            var returnValue = new CallbackInfo();
            try
            {
                long lease = CallbackManager.RegisterCallback(context, url, host, port, https);
                returnValue.SetError(ErrorCode.OK, context.Culture);
                returnValue.Lease = lease;
            }
            catch (Exception exc)
            {
                Log.Error("Register_Callback_Event_Alarm", " Exception occurred: " + exc.Message);
                returnValue.SetError(ErrorCode.COR_ERR_UNKNOWN);
            }
            if (returnValue.ErrorCode == 0)
            {
                Log.Info("Register_Callback_Event_Alarm", " Registering callback for Alarm events for session ID: " + context.SessionID);
            }

            return returnValue;
        }
    }
}
