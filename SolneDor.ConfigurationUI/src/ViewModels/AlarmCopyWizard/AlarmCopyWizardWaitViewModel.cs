/*
 * Copies one alarm onto a list of cameras in the background, building and saving one retargeted
 * alarm per camera while a wait window shows progress. The constructor wires the worker's DoWork,
 * ProgressChanged and RunWorkerCompleted handlers to this class. For each camera, DoWork loads the
 * tree of the camera's physical parent and deep-copies the source alarm through XML. It then
 * rewrites profiles, client actions, triggers, e-mail sources and start/end service actions to
 * point at that camera and its video server before saving. Save errors and source-versus-copy
 * count differences are collected as text lines in ReportMessages, progress reports bump a counter
 * on the UI thread, and completion closes View there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.AlarmCopyWizard
{
    public class AlarmCopyWizardWaitViewModel : ObservableObject
    {
        /// <summary>
        /// Filled only by the worker thread during DoWork and cleared at the start of each run: a
        /// header line with the alarm name, indented detail lines, and a trailing blank line for
        /// each alarm whose copy differs.
        /// </summary>
        public readonly List<string> ReportMessages = new List<string>();
        public readonly IBackgroundWorker Worker;
        private readonly CopyAlarmInfo _copyAlarmInfo;
        private readonly IEntityRepository _entityRepository;
        private readonly IDispatcherWrapper _dispatcherWrapper;

        private int _numberOfCopiedAlarms;
        private int _actualNumberOfCopiedAlarms;

        /// <summary>
        /// Closed on the UI thread when the worker completes; it may stay null, because the close
        /// call uses a null-conditional.
        /// </summary>
        public Window View;

        /// <summary>
        /// Target total for the progress display, set once in the constructor to the number of
        /// affected cameras, so three cameras give 3.
        /// </summary>
        public int NumberOfCopiedAlarms
        {
            get { return _numberOfCopiedAlarms; }
            set { Set(ref _numberOfCopiedAlarms, value); }
        }

        /// <summary>
        /// Counts progress reports, not saved alarms: it is incremented before each camera's copy
        /// is built, so a camera whose save fails still counts.
        /// </summary>
        public int ActualNumberOfCopiedAlarms
        {
            get { return _actualNumberOfCopiedAlarms; }
            set { Set(ref _actualNumberOfCopiedAlarms, value); }
        }

        public ICommand CancelCommand { get; }

        #region Initialization

        /// <summary>
        /// Takes the copy request, the repository used for every lookup and save, the worker that
        /// runs the copy, and the dispatcher that moves UI updates back to the UI thread.
        /// </summary>
        public AlarmCopyWizardWaitViewModel(CopyAlarmInfo info, IEntityRepository entityRepository,
            IBackgroundWorker worker, IDispatcherWrapper dispatcherWrapper)
        {
            Worker = worker;

            // Handlers are attached here once, so calling the worker's run method later starts
            // WorkerDoWork, and its reports and completion reach the two handlers below.
            Worker.ProgressChanged += WorkerProgressChanged;
            Worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
            Worker.DoWork += WorkerDoWork;
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            _copyAlarmInfo = info;
            _entityRepository = entityRepository;
            _dispatcherWrapper = dispatcherWrapper;
            NumberOfCopiedAlarms = info.AffectedCameras.Count;
            ActualNumberOfCopiedAlarms = 0;
            // Cancellation only asks the worker to stop; WorkerDoWork polls CancellationPending
            // once per camera, so alarms already saved stay saved.
            CancelCommand = new RelayCommand(_ => { Worker.CancelAsync(); });
        }

        #endregion Initialization

        #region Worker methods

        /// <summary>
        /// Processes cameras in list order and stops the whole run on the first failed tree load,
        /// cancellation, or failed save; cameras after that point get no alarm, and only a failed
        /// save adds a report line.
        /// </summary>
        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Clearing here means a second run on the same instance does not mix in messages from
            // the first.
            ReportMessages.Clear();
            var counter = 0;
            foreach (var lwCamera in _copyAlarmInfo.AffectedCameras)
            {
                // Loads the camera's physical parent (the video server) as a tree; the camera and
                // its inputs and outputs are found among its children.
                var videoserver = _entityRepository.GetHeavyweightEntitiesAsTree(lwCamera.PhysicalParentID, new List<int>(), 2);
                if (videoserver.Result != Error.OK)
                {
                    return;
                }

                // Checked after the tree load and before any copy is built, so cancelling never
                // leaves a half-built alarm for the current camera.
                if (Worker.CancellationPending)
                {
                    return;
                }

                var affectedVideoserver = videoserver.ReturnValue;
                // First throws if the camera is not among the loaded server's children, which ends
                // DoWork with an error instead of skipping the camera.
                var affectedCamera = affectedVideoserver.Children.First(child => child.ID == lwCamera.ID);
                // The counter value is ignored by WorkerProgressChanged; each report only adds one
                // to ActualNumberOfCopiedAlarms.
                Worker.ReportProgress(counter);
                counter++;
                var newAlarm = CreateAlarmCopy(_copyAlarmInfo.AlarmToCopy);
                // The XML copy keeps the source alarm's ID, so a fresh ID from the repository must
                // be set before saving; otherwise the copy would carry the original's ID. Names
                // follow "Prefix - CameraName", for example "Copy - Gate 1".
                newAlarm.ID = _entityRepository.NextId;
                newAlarm.Name = _copyAlarmInfo.Prefix + " - " + affectedCamera.Name;
                UpdateProfiles(newAlarm, _copyAlarmInfo.AffectedUsersOrGroups);
                UpdateClientActions(newAlarm, _copyAlarmInfo.AlarmToCopy, affectedCamera);
                UpdateClientLayerActions(newAlarm, _copyAlarmInfo.AlarmToCopy, affectedCamera);
                UpdateComplexTriggers(newAlarm);
                UpdateStartTriggers(newAlarm, _copyAlarmInfo.AlarmToCopy, affectedCamera, affectedVideoserver);
                UpdateEndTriggers(newAlarm, _copyAlarmInfo.AlarmToCopy, affectedCamera, affectedVideoserver);
                UpdateEmailVideoSources(newAlarm, _copyAlarmInfo.AlarmToCopy, affectedCamera);
                UpdateStartActions(newAlarm, _copyAlarmInfo.AlarmToCopy, affectedCamera, affectedVideoserver);
                UpdateEndActions(newAlarm, _copyAlarmInfo.AlarmToCopy, affectedCamera, affectedVideoserver);
                // On a failed save SaveAlarm has already added the error lines, and the loop ends
                // here.
                if (!SaveAlarm(newAlarm, _copyAlarmInfo.AlarmToCopy))
                {
                    return;
                }

                // Runs only after a successful save, comparing list sizes between the source and
                // the rewritten copy.
                UpdateReportMessages(newAlarm, _copyAlarmInfo.AlarmToCopy);
            }
        }

        /// <summary>
        /// Builds a deep copy by serializing the alarm to XML in memory and reading it back, so the
        /// lists on the copy are new objects and clearing them does not touch the source;
        /// XmlSerializer carries only public read/write members.
        /// </summary>
        private Alarm CreateAlarmCopy(Alarm alarmToCopy)
        {
            Alarm returnAlarm;
            var xmlSerializer = new XmlSerializer(typeof(Alarm));

            using (MemoryStream memoryStreamOriginal = new MemoryStream())
            {
                xmlSerializer.Serialize(memoryStreamOriginal, alarmToCopy);
                // The copy stream is filled from the bytes of the first stream, so it is read from
                // position zero rather than from the end of the written data.
                using (MemoryStream memoryStreamCopy = new MemoryStream(memoryStreamOriginal.ToArray()))
                {
                    returnAlarm = xmlSerializer.Deserialize(memoryStreamCopy) as Alarm;
                    memoryStreamCopy.Close();
                }
                memoryStreamOriginal.Close();
            }
            return returnAlarm;
        }

        /// <summary>
        /// Replaces the copied profile IDs with the IDs of the users or groups chosen in the
        /// wizard; an empty selection leaves the copy with no profiles.
        /// </summary>
        private void UpdateProfiles(Alarm newAlarm, List<LightweightEntity> affectedProfiles)
        {
            newAlarm.ProfileIDs.Clear();
            newAlarm.ProfileIDs.AddRange(
                affectedProfiles.ConvertAll(p => p.ID));
        }

        /// <summary>
        /// Keeps at most one client action: the first source action whose camera still exists in
        /// the repository, retargeted to the affected camera with its mark and popup flags.
        /// </summary>
        private void UpdateClientActions(Alarm newAlarm, Alarm sourceAlarm, HeavyweightEntity affectedCamera)
        {
            newAlarm.ClientActions.Clear();
            if (sourceAlarm.ClientActions.Count > 0)
            {
                foreach (var action in sourceAlarm.ClientActions)
                {
                    // Example: if the first action's camera was deleted and the second's exists,
                    // the second action's mark and popup settings are the ones used.
                    if (_entityRepository.GetLightweightEntity(action.Cam) != null)
                    {
                        var newClientAction = new ClientAction(affectedCamera.ID, action.Mark, action.Popup);
                        newAlarm.ClientActions.Add(newClientAction);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only camera-bound actions (positive camera ID, negative layer ID) are carried over, and
        /// at most one of them; layer-bound actions are dropped from the copy.
        /// </summary>
        private void UpdateClientLayerActions(Alarm newAlarm, Alarm sourceAlarm, HeavyweightEntity affectedCamera)
        {
            newAlarm.ClientLayerActions.Clear();
            if (sourceAlarm.ClientLayerActions.Count > 0)
            {
                foreach (var action in sourceAlarm.ClientLayerActions)
                {
                    //Create only camera-action if the alarm has not an layer but a camera
                    if (action.CameraID > 0 && action.LayerID < 0
                        && _entityRepository.GetLightweightEntity(action.CameraID) != null)
                    {
                        // The negative layer ID is passed on unchanged, so the new action stays
                        // camera-bound and now points at the affected camera.
                        var newClientLayerAction = new ClientLayerAction(action.LayerID, affectedCamera.ID, action.PopupDisplay, action.Fullscreen, action.DetailedAlarmView);
                        newAlarm.ClientLayerActions.Add(newClientLayerAction);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Complex triggers are not carried over: the copy always has them switched off and holds
        /// an empty ComplexTrigger.
        /// </summary>
        private void UpdateComplexTriggers(Alarm newAlarm)
        {
            newAlarm.UseComplexTriggers = false;
            newAlarm.ComplexTriggerInfo = new ComplexTrigger();
        }

        /// <summary>
        /// Any number of source e-mail video sources becomes exactly one, the affected camera; a
        /// source with three sources gives a copy with one, and a source with none gives none.
        /// </summary>
        private void UpdateEmailVideoSources(Alarm newAlarm, Alarm sourceAlarm, HeavyweightEntity affectedCamera)
        {
            newAlarm.EmailVideoSources.Clear();
            if (sourceAlarm.EmailVideoSources.Count > 0)
            {
                newAlarm.EmailVideoSources.Add(affectedCamera.ID);
            }
        }

        private void UpdateStartTriggers(Alarm newAlarm, Alarm sourceAlarm, HeavyweightEntity affectedCamera, HeavyweightEntity affectedVideoserver)
        {
            UpdateTriggers(affectedCamera, affectedVideoserver, sourceAlarm.StartTriggerIDs, newAlarm.StartTriggerIDs);
        }

        private void UpdateEndTriggers(Alarm newAlarm, Alarm sourceAlarm, HeavyweightEntity affectedCamera, HeavyweightEntity affectedVideoserver)
        {
            UpdateTriggers(affectedCamera, affectedVideoserver, sourceAlarm.EndTriggerIDs, newAlarm.EndTriggerIDs);
        }

        /// <summary>
        /// Rebuilds a trigger list by mapping each source trigger to matching inputs on the target
        /// camera or server; triggers missing from the repository or with no match are dropped, and
        /// one source trigger can map to several targets, so the counts may differ afterwards.
        /// </summary>
        private void UpdateTriggers(HeavyweightEntity affectedCamera, HeavyweightEntity affectedVideoserver,
            List<long> originalTriggers, List<long> newTriggers)
        {
            // The output list starts as the XML copy of the source list, so it is emptied before
            // the mapped IDs are added.
            newTriggers.Clear();
            foreach (var triggerID in originalTriggers)
            {
                var trigger = _entityRepository.GetLightweightEntity(triggerID);
                if (trigger == null)
                {
                    continue;
                }

                // Type 9813 triggers are matched by name on the target server: a trigger named
                // "Door" maps to every server child of that type whose name contains "Door", for
                // example "Door 2" and "Front Door".
                if ((long)trigger.Type == 9813)
                {
                    // The server tree is reloaded here for each such trigger; a failed load skips
                    // only this trigger.
                    var videoserver = _entityRepository.GetHeavyweightEntitiesAsTree(affectedVideoserver.ID, new List<int>(), 2);
                    if (videoserver.Result != Error.OK)
                    {
                        continue;
                    }
                    var userInputList = videoserver.ReturnValue.Children.FindAll(p => (long)p.Type == 9813);

                    if (userInputList.Count > 0)
                    {
                        newTriggers.AddRange(userInputList.FindAll(p => p.Name.Contains(trigger.Name)).
                        ConvertAll(p => p.ID));
                    }
                }
                // Type 9809 triggers map to all children of that type on the target camera, no
                // matter how many the source alarm referenced.
                if ((long)trigger.Type == 9809)
                {
                    var sensorInputList = affectedCamera.Children.FindAll(p => (long)p.Type == 9809);
                    if (sensorInputList.Count > 0)
                    {
                        newTriggers.AddRange(sensorInputList.ConvertAll(p => p.ID));
                    }
                }
                // Type 9808 triggers map to the first camera child of that type whose InputNumber
                // equals that of the source input; a failed load of the source input skips this
                // trigger.
                if ((long)trigger.Type == 9808)
                {
                    var triggerResult = _entityRepository.GetHeavyweightEntityByID<HWMotionDetectionInput>(trigger.ID);
                    if ((triggerResult != null) && triggerResult.Result == Error.OK)
                    {
                        var motion = triggerResult.ReturnValue;
                        var motionList = affectedCamera.Children.FindAll(p => (long)p.Type == 9808);
                        if (motionList.Count > 0)
                        {
                            foreach (var child in motionList)
                            {
                                var c1 = child as HWMotionDetectionInput;
                                if (c1 != null && c1.InputNumber == motion.InputNumber)
                                {
                                    newTriggers.Add(c1.ID);
                                    break;
                                }
                            }
                        }
                    }
                }


                // Digital input high and low triggers are matched by input number against the
                // target server's children; each call adds nothing unless the trigger has that
                // exact type.
                UpdateOneVideoServerTrigger<DigitalInputHigh>(affectedVideoserver, trigger, EntityType.TypeVS_DigitalInputHigh, a => a.InputNumber, newTriggers.Add);
                UpdateOneVideoServerTrigger<DigitalInputLow>(affectedVideoserver, trigger, EntityType.TypeVS_DigitalInputLow, a => a.InputNumber, newTriggers.Add);
            }
        }

        /// <summary>
        /// Loads the source trigger as T, then adds every server child of the same type whose
        /// number (read through entityToNumber) is equal; two children with input number 3 would
        /// both be added.
        /// </summary>
        private void UpdateOneVideoServerTrigger<T>(HeavyweightEntity affectedVideoserver, LightweightEntity trigger, EntityType type, Func<T, int> entityToNumber, Action<long> addAction)
            where T : HeavyweightEntity
        {
            //type: digital input high/low
            if (trigger.Type == type)
            {
                // ReturnValue is used without checking Result, unlike the 9808 branch above.
                var digitalInput = (T)_entityRepository.GetHeavyweightEntityByID<T>(trigger.ID).ReturnValue;
                var digitalInputList = affectedVideoserver.Children.FindAll(p => p.Type == type);
                foreach (var child in digitalInputList)
                {
                    if (entityToNumber(digitalInput) == entityToNumber((T)child))
                    {
                        addAction(child.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each source start action whose service still exists; the three helpers each add
        /// only for the action or service types they handle, so an action of none of those types is
        /// dropped.
        /// </summary>
        private void UpdateStartActions(Alarm newAlarm, Alarm sourceAlarm, HeavyweightEntity affectedCamera, HeavyweightEntity affectedVideoserver)
        {
            newAlarm.StartServiceActions.Clear();
            foreach (var item in sourceAlarm.StartServiceActions)
            {
                var service = _entityRepository.GetLightweightEntity(item.ServiceID);
                if (service == null)
                {
                    continue;
                }

                // The action entity is looked up separately for the video source and video server
                // helpers; either one returns at once if the action no longer exists.
                UpdateVideoSourceStartActions(newAlarm, affectedCamera, _entityRepository.GetLightweightEntity(item.ActionID));
                UpdateVideoServerStartActions(newAlarm, affectedVideoserver, affectedCamera, item,
                    _entityRepository.GetLightweightEntity(item.ActionID));
                // Actions whose service has type 791 or 762 are copied unchanged, keeping their
                // original service and action IDs.
                UpdateMiscActions(item, service, newAlarm.StartServiceActions.Add);
            }
        }

        /// <summary>
        /// Video source output actions, including the pulse and inverse pulse kinds, map to the
        /// first child of the same type on the target camera, with the camera as the service.
        /// </summary>
        private void UpdateVideoSourceStartActions(Alarm newAlarm, HeavyweightEntity affectedCamera,
            LightweightEntity action)
        {
            if (action == null)
            {
                return;
            }

            var supportedTypes = new List<EntityType>
            {
                EntityType.TypeVideosource_OutputHigh,
                EntityType.TypeVideosource_OutputLow,
                EntityType.TypeVideosource_OutputHighPulse,
                EntityType.TypeVideosource_OutputLowPulse,
                EntityType.TypeVideosource_Inverspulse
            };

            if (supportedTypes.Contains(action.Type))
            {
                var camActionList = affectedCamera.Children.FindAll(p => p.Type == action.Type);
                if (camActionList.Count > 0)
                {
                    // Only the first matching output is used, even when the camera has several of
                    // that type.
                    newAlarm.StartServiceActions.Add(new ServiceAction(affectedCamera.ID, camActionList[0].ID));
                }
            }
        }

        /// <summary>
        /// Maps digital output high and low actions to outputs with the same number on the target
        /// server.
        /// </summary>
        private void UpdateVideoServerStartActions(Alarm newAlarm, HeavyweightEntity affectedVideoserver, HeavyweightEntity affectedCamera,
            ServiceAction item, LightweightEntity action)
        {
            if (action == null)
            {
                return;
            }

            UpdateOneVideoServerAction<DigitalOutputHigh>(affectedVideoserver, affectedCamera, item, action,
                EntityType.TypeVS_DigitalOutputHigh, a => a.OutputNumber, newAlarm.StartServiceActions.Add);
            UpdateOneVideoServerAction<DigitalOutputLow>(affectedVideoserver, affectedCamera, item, action,
                EntityType.TypeVS_DigitalOutputLow, a => a.OutputNumber, newAlarm.StartServiceActions.Add);
        }

        /// <summary>
        /// Same mapping as UpdateStartActions, but end actions use a narrower set of video source
        /// types.
        /// </summary>
        private void UpdateEndActions(Alarm newAlarm, Alarm sourceAlarm,
            HeavyweightEntity affectedCamera, HeavyweightEntity affectedVideoserver)
        {
            newAlarm.EndServiceActions.Clear();
            foreach (var item in sourceAlarm.EndServiceActions)
            {
                var service = _entityRepository.GetLightweightEntity(item.ServiceID);
                if (service == null)
                {
                    continue;
                }

                UpdateVideoSourceEndActions(newAlarm, affectedCamera, _entityRepository.GetLightweightEntity(item.ActionID));
                UpdateVideoServerEndActions(newAlarm, affectedVideoserver, affectedCamera, item,
                    _entityRepository.GetLightweightEntity(item.ActionID));
                UpdateMiscActions(item, service, newAlarm.EndServiceActions.Add);
            }
        }

        /// <summary>
        /// The two checks are on different values, so an item is added at most once here.
        /// </summary>
        private void UpdateMiscActions(ServiceAction item, LightweightEntity service, Action<ServiceAction> add)
        {
            if ((long)service.Type == 791)
            {
                add(item);
            }
            if ((long)service.Type == 762)
            {
                add(item);
            }
        }

        /// <summary>
        /// Only plain output high and low are mapped for end actions; pulse kinds are dropped from
        /// the copy's end actions.
        /// </summary>
        private void UpdateVideoSourceEndActions(Alarm newAlarm, HeavyweightEntity affectedCamera, LightweightEntity action)
        {
            if (action == null)
            {
                return;
            }

            var supportedTypes = new List<EntityType>
            {
                EntityType.TypeVideosource_OutputHigh,
                EntityType.TypeVideosource_OutputLow
            };

            if (supportedTypes.Contains(action.Type))
            {
                var camActionList = affectedCamera.Children.FindAll(p => p.Type == action.Type);
                if (camActionList.Count > 0)
                {
                    newAlarm.EndServiceActions.Add(new ServiceAction(affectedCamera.ID, camActionList[0].ID));
                }
            }
        }

        /// <summary>
        /// The action ID is read from item inside the helper, so action is only used here for the
        /// null check and the type test.
        /// </summary>
        private void UpdateVideoServerEndActions(Alarm newAlarm, HeavyweightEntity affectedVideoserver,
            HeavyweightEntity affectedCamera, ServiceAction item, LightweightEntity action)
        {
            if (action == null)
            {
                return;
            }
            UpdateOneVideoServerAction<DigitalOutputHigh>(affectedVideoserver, affectedCamera, item, action,
                    EntityType.TypeVS_DigitalOutputHigh, a => a.OutputNumber, newAlarm.EndServiceActions.Add);
            UpdateOneVideoServerAction<DigitalOutputLow>(affectedVideoserver, affectedCamera, item, action,
                    EntityType.TypeVS_DigitalOutputLow, a => a.OutputNumber, newAlarm.EndServiceActions.Add);
        }

        /// <summary>
        /// Each matching output on the target server becomes a new ServiceAction with the video
        /// server that holds the output as its service.
        /// </summary>
        private void UpdateOneVideoServerAction<T>(HeavyweightEntity affectedVideoserver, HeavyweightEntity affectedCamera,
            ServiceAction item, LightweightEntity action, EntityType type, Func<T, int> entityToNumber,
            Action<ServiceAction> addAction) where T : HeavyweightEntity
        {
            if (action.Type == type)
            {
                // The source output is loaded by the action's ID and compared by its output number
                // with each server child of the same type.
                var digitalInput = (T)_entityRepository.GetHeavyweightEntityByID<T>(item.ActionID).ReturnValue;
                var digitalInputList = affectedVideoserver.Children.FindAll(p => p.Type == type);
                foreach (var child in digitalInputList)
                {
                    if (entityToNumber(digitalInput) == entityToNumber((T)child))
                    {
                        addAction(new ServiceAction(affectedVideoserver.ID, child.ID));
                    }
                }
            }
        }

        private bool SaveAlarm(Alarm newAlarm, Alarm sourceAlarm)
        {
            // The source alarm's own lightweight entry supplies the logical parent, so the copy is
            // saved under the same logical parent as the original.
            var lwCameraOriginal = _entityRepository.GetLightweightEntity(sourceAlarm.ID);
            Error res = _entityRepository.AddEntityWithoutPhysicalParent(newAlarm, lwCameraOriginal.LogicalParentID);
            if (res != Error.OK)
            {
                var errorList = new List<string>
                {
                    newAlarm.Name + @": ",
                    $@"   - {res}"
                };
                // Error lines follow the report layout: the alarm name, then an indented line with
                // the returned error value.
                ReportMessages.AddRange(errorList);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares list sizes only; a copy with the same number of triggers but different ones
        /// produces no message.
        /// </summary>
        private void UpdateReportMessages(Alarm newAlarm, Alarm sourceAlarm)
        {
            var messages = new List<string>
            {
                newAlarm.Name + ": "
            };
            // Example: a source with three start triggers whose copy found two matches adds the
            // start trigger line.
            if (sourceAlarm.StartTriggerIDs.Count != newAlarm.StartTriggerIDs.Count)
            {
                messages.Add(@"   - " + Resource1.AlarmWizardDifferentStartTriggers);
            }
            if (sourceAlarm.EndTriggerIDs.Count != newAlarm.EndTriggerIDs.Count)
            {
                messages.Add(@"   - " + Resource1.AlarmWizardDifferentEndTriggers);
            }
            if (sourceAlarm.StartServiceActions.Count != newAlarm.StartServiceActions.Count)
            {
                messages.Add(@"   - " + Resource1.AlarmWizardDifferentStartServiceTriggers);
            }
            if (sourceAlarm.EndServiceActions.Count != newAlarm.EndServiceActions.Count)
            {
                messages.Add(@"   - " + Resource1.AlarmWizardDifferentEndServiceTriggers);
            }

            // The list always holds the name line, so more than one entry means at least one
            // difference; the blank line separates this alarm from the next in the report.
            if (messages.Count > 1)
            {
                messages.Add(" ");
                ReportMessages.AddRange(messages);
            }
        }

        /// <summary>
        /// Runs after DoWork ends for any reason (finished, cancelled, stopped early or thrown) and
        /// closes the wait window on the UI thread.
        /// </summary>
        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _dispatcherWrapper.ExecuteOnUiThread(() => View?.Close());
        }

        /// <summary>
        /// Marshals the increment to the UI thread, so the bound count changes there and not on the
        /// worker thread.
        /// </summary>
        private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            _dispatcherWrapper.ExecuteOnUiThread(() => { ActualNumberOfCopiedAlarms++; });
        }

        #endregion Worker methods
    }
}
