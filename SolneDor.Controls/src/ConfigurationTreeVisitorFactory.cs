/*
 * Builds and configures the visitors that decide what the configuration tree shows for a set of
 * entity types, and which create, copy, delete and drag-drop actions it offers. GetVisitorForTypes
 * tests the requested types against a fixed sequence of EntityTypeLists, creates the nested
 * visitor for the first list that overlaps, and stores the types on it. Each nested visitor
 * overrides the permission flags, yields its root entities from the current branch through
 * FindRootModels, and supplies naming hooks. Some also supply their own create, copy or delete
 * flows. Those flows share a pattern: a modal name dialog reopens until the user cancels or
 * CheckName accepts the name, and the change is then made through CurrentEntityAgent, often on a
 * started Task whose continuation reports back. Users and groups are kept paired with a Profile
 * entity that is created, copied and deleted alongside them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections.Specialized;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using System.Windows.Controls;
using SolneDor.BusinessLogic.HeavyweightEntities;

using SolneDor.TextResources;
using System.Diagnostics;
using System.Threading.Tasks;

namespace SolneDor.Controls
{
    /// <summary>
    /// Holds only the static factory method and its helper. Each visitor is a nested class deriving
    /// from DefaultConfigurationTreeVisitor, and the nested classes call members they do not define
    /// themselves, such as FindBranch, WatchEntity, CheckUniqueNameForType and CurrentEntityAgent.
    /// </summary>
    public class ConfigurationTreeVisitorFactory
    {
        /// <summary>
        /// Logger for the factory type. VideoConfigurationConfigurationTreeVisitor writes to it
        /// through the qualified name ConfigurationTreeVisitorFactory.Log.
        /// AlarmConfigurationTreeVisitor declares its own Log, which hides this one inside that
        /// class.
        /// </summary>
        private static readonly SolneDor.Base.Logger Log = SolneDor.Base.LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns a DefaultConfigurationTreeVisitor when the list is null, empty or contains
        /// EntityType.UNKNOWN. Otherwise it picks the visitor for the first EntityTypeLists entry,
        /// in the order tested below, that shares at least one type with the list, and it falls
        /// back to the default visitor when none does. For example, a list holding one type from
        /// EntityTypeLists.Server and one from EntityTypeLists.Video yields
        /// ServerConfigurationTreeVisitor, because Server is tested second and Video eighth.
        /// </summary>
        internal static ConfigurationTreeVisitor GetVisitorForTypes(List<EntityType> types)
        {
            // Created up front so that the if-chain below only replaces it on a match. With no
            // match, this default instance is returned with the requested types attached.
            DefaultConfigurationTreeVisitor visitor = new DefaultConfigurationTreeVisitor();

            // An UNKNOWN entry overrides everything else in the list, even entries that would
            // match a specific list. This early exit also skips adding the types to
            // CurrentEntityTypes, unlike every other path through the method.
            if (types == null || types.Count == 0 || types.Contains(EntityType.UNKNOWN))
            {
                return visitor;
            }

            // Order decides ties among the eighteen lists. A requested list spanning several
            // categories goes to the earliest match, so moving one test up or down changes which
            // visitor such mixed lists receive.
            if (ContainsAnyOf(types, EntityTypeLists.System))
                visitor = new SystemConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.Server))
                visitor = new ServerConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.LPR))
                visitor = new LicensePlateGroupTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.Group))
                visitor = new GroupConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.User))
                visitor = new UserConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.Profile))
                visitor = new ProfileConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.TimeRange))
                visitor = new TimeRangeConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.Video))
                visitor = new VideoConfigurationConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.OtherHardware))
                visitor = new OtherHardwareTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.AccessControl))
                visitor = new AccessControlConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.Button))
                visitor = new ButtonConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.Alarm))
                visitor = new AlarmConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.Patrol))
                visitor = new PatrolConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.Sequence))
                visitor = new SequenceConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.Map))
                visitor = new MapConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.Layer))
                visitor = new LayerConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.VideoWall))
                visitor = new VideowallMapConfigurationTreeVisitor();
            else if (ContainsAnyOf(types, EntityTypeLists.WebPage))
                visitor = new WebpageConfigurationTreeVisitor();

            // Stores every requested type, not only those that caused the match.
            // OtherHardwareTreeVisitor.FindRootModels reads CurrentEntityTypes as its device
            // filter, so what is added here decides which devices that visitor yields.
            visitor.CurrentEntityTypes.AddRange(types);
            return visitor;
        }

        /// <summary>
        /// True when at least one element of types also occurs in typeList. List.Exists stops at
        /// the first element for which the predicate holds, and an empty types list gives false.
        /// </summary>
        private static bool ContainsAnyOf(List<EntityType> types, IEnumerable<EntityType> typeList)
        {
            return types.Exists(t => typeList.Contains(t));
        }

        /// <summary>
        /// Shows the time ranges of the current branch as a flat list taken from its
        /// TREE_CONFIGURATION_TIMERANGES child. Create, delete and copy are all gated by
        /// TIMERANGECONFIGURCREATE, drag-drop by TIMERANGECONFIGURDRAGDROP, and multi-selection is
        /// always off. The message, name and type hooks below are the same kind that the Alarm and
        /// Group visitors read when they build their name dialogs.
        /// </summary>
        internal class TimeRangeConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return true; }
            }

            public override bool IsCreateEnabled
            {
                // Both checks must hold. Because && short-circuits, CurrentUserHasRight is
                // evaluated only when EntityRightCombinationValid accepts the right. The same
                // right gates delete and copy as well, so granting it enables all three actions
                // together.
                get { return EntityRightCombinationValid(RightType.TIMERANGECONFIGURCREATE) && CurrentUserHasRight(RightType.TIMERANGECONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.TIMERANGECONFIGURCREATE) && CurrentUserHasRight(RightType.TIMERANGECONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.TIMERANGECONFIGURCREATE) && CurrentUserHasRight(RightType.TIMERANGECONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                // Drag-drop uses a different right from create, delete and copy. A user can
                // therefore hold permission to rearrange time ranges without being able to create
                // them, or the reverse.
                get { return EntityRightCombinationValid(RightType.TIMERANGECONFIGURDRAGDROP) && CurrentUserHasRight(RightType.TIMERANGECONFIGURDRAGDROP); }
            }

            /// <summary>
            /// This is an iterator, so nothing runs until the caller enumerates the result,
            /// including FindBranch and WatchEntity. When the branch has no
            /// TREE_CONFIGURATION_TIMERANGES child, the sequence is empty and no entity is watched.
            /// Otherwise the container is watched first, and then its logical children are yielded
            /// in the order GetLogicalChildren returns them.
            /// </summary>
            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                var timerangeConfigItem = FindChildOfType(FindBranch(), EntityType.TREE_CONFIGURATION_TIMERANGES);

                if (timerangeConfigItem != null)
                {
                    WatchEntity(timerangeConfigItem);

                    foreach (var timerange in timerangeConfigItem.GetLogicalChildren())
                    {
                        yield return timerange;
                    }
                }
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                return Resource1.AddEntityNameNotUniqueTimerange;
            }

            /// <summary>
            /// Delegates to CheckUniqueNameForType with EntityType.TIMERANGE, the same type
            /// GetNewEntityType reports. A false result is what keeps the name dialogs in this file
            /// reopening.
            /// </summary>
            protected override bool CheckName(string proposedNewName)
            {
                return CheckUniqueNameForType(proposedNewName, EntityType.TIMERANGE);
            }

            protected override string GetCreateNewEntityMessage()
            {
                return Resource1.AddEntityMessageTimerange;
            }

            protected override string GetNewEntityDefaulName()
            {
                return Resource1.AddEntityNameTimerange;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.TIMERANGE;
            }
        }

        /// <summary>
        /// Same shape as the time-range visitor, but it works over the TREE_CONFIGURATION_PATROLS
        /// container. It is gated by the PATROLTOURSCONFIGURCREATE and PATROLTOURSCONFIGURDRAGDROP
        /// rights, and it uses PATROL as the type for new entities and name checks.
        /// </summary>
        internal class PatrolConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return true; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.PATROLTOURSCONFIGURCREATE) && CurrentUserHasRight(RightType.PATROLTOURSCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.PATROLTOURSCONFIGURCREATE) && CurrentUserHasRight(RightType.PATROLTOURSCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.PATROLTOURSCONFIGURCREATE) && CurrentUserHasRight(RightType.PATROLTOURSCONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.PATROLTOURSCONFIGURDRAGDROP) && CurrentUserHasRight(RightType.PATROLTOURSCONFIGURDRAGDROP); }
            }

            /// <summary>
            /// Yields the patrols directly under the branch's TREE_CONFIGURATION_PATROLS child,
            /// after registering that child with WatchEntity. A branch without that container
            /// yields nothing.
            /// </summary>
            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                var patrolConfigItem = FindChildOfType(FindBranch(), EntityType.TREE_CONFIGURATION_PATROLS);

                if (patrolConfigItem != null)
                {
                    WatchEntity(patrolConfigItem);

                    foreach (var patrol in patrolConfigItem.GetLogicalChildren())
                    {
                        yield return patrol;
                    }
                }
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                return Resource1.AddEntityNameNotUniquePatrol;
            }

            protected override bool CheckName(string proposedNewName)
            {
                // Name clashes are searched with EntityType.PATROL, which matches the type
                // returned by GetNewEntityType below.
                return CheckUniqueNameForType(proposedNewName, EntityType.PATROL);
            }

            protected override string GetCreateNewEntityMessage()
            {
                return Resource1.AddEntityMessagePatrol;
            }

            protected override string GetNewEntityDefaulName()
            {
                return Resource1.AddEntityNamePatrol;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.PATROL;
            }
        }

        /// <summary>
        /// Lists the sequences found under the branch's TREE_CONFIGURATION_ACTIONS child, gated by
        /// the ACTIONS_CONFIGURCREATE and ACTIONS_CONFIGURDRAGDROP rights. Its texts switch to the
        /// patrol resources when OemResources.IsOnSSIVersion is set, while the entity type stays
        /// SEQUENCE. A new sequence also receives two actions through CreateChildren.
        /// </summary>
        internal class SequenceConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return true; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.ACTIONS_CONFIGURCREATE) && CurrentUserHasRight(RightType.ACTIONS_CONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.ACTIONS_CONFIGURCREATE) && CurrentUserHasRight(RightType.ACTIONS_CONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.ACTIONS_CONFIGURCREATE) && CurrentUserHasRight(RightType.ACTIONS_CONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.ACTIONS_CONFIGURDRAGDROP) && CurrentUserHasRight(RightType.ACTIONS_CONFIGURDRAGDROP); }
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                // The container looked up is TREE_CONFIGURATION_ACTIONS, so the roots are whatever
                // logical children that node holds.
                var sequenceConfigItem = FindChildOfType(FindBranch(), EntityType.TREE_CONFIGURATION_ACTIONS);

                if (sequenceConfigItem != null)
                {
                    WatchEntity(sequenceConfigItem);

                    foreach (var sequence in sequenceConfigItem.GetLogicalChildren())
                    {
                        yield return sequence;
                    }
                }
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                // Only the displayed text changes with IsOnSSIVersion. CheckName and
                // GetNewEntityType ignore the flag, so the name check and the created type are
                // SEQUENCE in both cases.
                if (OemResources.IsOnSSIVersion)
                    return Resource1.AddEntityNameNotUniquePatrol;

                return Resource1.AddEntityNameNotUniqueSequence;
            }

            protected override bool CheckName(string proposedNewName)
            {
                return CheckUniqueNameForType(proposedNewName, EntityType.SEQUENCE);
            }

            protected override string GetCreateNewEntityMessage()
            {
                if (OemResources.IsOnSSIVersion)
                    return Resource1.AddEntityMessagePatrol;

                return Resource1.AddEntityMessageSequence;
            }

            protected override string GetNewEntityDefaulName()
            {
                if (OemResources.IsOnSSIVersion)
                    return Resource1.AddEntityNamePatrol;

                return Resource1.AddEntityNameSequence;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.SEQUENCE;
            }

            /// <summary>
            /// Adds a start action and then an end action, each with newEntityID as its parent
            /// argument. Each action gets a fresh ID from CurrentEntityAgent.NextId, a fixed action
            /// type and a media logo. The first Error other than OK is returned at once, so a
            /// failed start action means the end action is never attempted. A fully successful run
            /// returns Error.OK.
            /// </summary>
            protected override Error CreateChildren(long originalEntityID, long newEntityID)
            {
                Error error;

                //create start action, set entitytype to CameraSwitchOnActionEntity by default, must be changed by user
                ActionEntity actionEntityStart = new ActionEntity();
                actionEntityStart.Type = EntityType.ACTION_CAMERA_SWITCH_ON;
                actionEntityStart.ID = CurrentEntityAgent.NextId;
                actionEntityStart.MediaID = (long)Media.LogoActionCameraSwitch;
                // The ID is assigned before AddEntityWithoutPhysicalParent because the call
                // receives an already numbered entity. The last argument is -1, as in every call
                // to this method in this file.
                error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(actionEntityStart, newEntityID, -1);

                if (error != Error.OK)
                {
                    return error;
                }

                //create end action, set entitytype to CameraSwitchOffActionEntity by default, must be changed by user
                ActionEntity actionEntityEnd = new ActionEntity();
                actionEntityEnd.Type = EntityType.ACTION_CAMERA_SWITCH_OFF;
                actionEntityEnd.ID = CurrentEntityAgent.NextId;
                actionEntityEnd.MediaID = (long)Media.LogoActionCameraSwitchStop;
                // Reached only after the start action was added successfully. Its Error decides
                // the return value in the same way.
                error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(actionEntityEnd, newEntityID, -1);

                if (error != Error.OK)
                {
                    return error;
                }

                return Error.OK;
            }
        }

        /// <summary>
        /// Lists alarms from the branch's TREE_CONFIGURATION_ALARMS child. It replaces the generic
        /// create and copy flows with ones built on GetAlarmNameView, whose Wizard flag sends the
        /// user either to a plain create or copy or to the alarm wizards. Create runs CreateEntity
        /// on a background task and finishes in CreateNewEntityCallback on the UI thread. The
        /// StartWizard field carries the user's choice from the dialog to that callback.
        /// </summary>
        internal class AlarmConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            /// <summary>
            /// Declared here so that log lines from this class are attributed to the nested type.
            /// Inside the class it hides the factory's Log.
            /// </summary>
            private static SolneDor.Base.Logger Log = Base.LoggerFactory.GetLogger(typeof(ConfigurationTreeVisitorFactory.AlarmConfigurationTreeVisitor));

            public override bool IsFlat
            {
                get { return true; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.ALARMSCONFIGURCREATE) && CurrentUserHasRight(RightType.ALARMSCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.ALARMSCONFIGURCREATE) && CurrentUserHasRight(RightType.ALARMSCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.ALARMSCONFIGURCREATE) && CurrentUserHasRight(RightType.ALARMSCONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.ALARMSCONFIGURDRAGDROP) && CurrentUserHasRight(RightType.ALARMSCONFIGURDRAGDROP); }
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                var alarmConfigItem = FindChildOfType(FindBranch(), EntityType.TREE_CONFIGURATION_ALARMS);

                if (alarmConfigItem != null)
                {
                    WatchEntity(alarmConfigItem);

                    foreach (var alarm in alarmConfigItem.GetLogicalChildren())
                    {
                        yield return alarm;
                    }
                }
            }

            /// <summary>
            /// Instance state shared between the dialog loop and the later callback.
            /// CreateNewEntity and CopyEntity reset it before every dialog and store the view's
            /// Wizard flag after it. CreateNewEntityCallback reads it once the background create
            /// finishes, and sees whatever value the field holds at that moment.
            /// </summary>
            private bool StartWizard = false;
            /// <summary>
            /// Shows the alarm name dialog until it is cancelled or CheckName accepts the name,
            /// then creates an alarm of the GetNewEntityType type on a worker task. Name, branch
            /// and type are copied into locals first, so the task uses the values seen on the UI
            /// thread when OK was pressed. A cancelled dialog creates nothing.
            /// </summary>
            public override void CreateNewEntity()
            {
                string defaultMessage = GetCreateNewEntityMessage();
                string defaultName = GetNewEntityDefaulName();
                EntityType type = GetNewEntityType();

                // One view model is kept across retries, so a rejected name reappears in the next
                // dialog for editing. Init receives the stored dialog bounds from
                // ConfigurationManager.
                GetNameViewModel viewModel = new GetNameViewModel();
                viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                viewModel.Message = defaultMessage;
                viewModel.Name = defaultName;

                bool? isOk;

                // A fresh window is built on each pass because a WPF Window cannot be shown again
                // after it has closed. The loop exits when ShowDialog returns false or null,
                // meaning cancelled, or when it returns true and the name passes CheckName. A true
                // result with a duplicate name shows the dialog again.
                do
                {
                    StartWizard = false;
                    GetAlarmNameView getAlarmNameView = new GetAlarmNameView();
                    getAlarmNameView.DataContext = viewModel;
                    // A window is centred on its owner only when the view model reports it is not
                    // yet initialised. Otherwise the startup location set by the view is kept.
                    if (viewModel.Initialized == false)
                        getAlarmNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    isOk = VmsDialogs.ShowDialog(getAlarmNameView);
                    // Called after every close, whether confirmed or cancelled, so
                    // UpdateConfiguration on the shared view model runs once for each dialog
                    // shown.
                    viewModel.UpdateConfiguration();
                    // Read after each dialog. If the user retries after a name clash, the Wizard
                    // setting of the final, accepted dialog is the one that counts.
                    StartWizard = getAlarmNameView.Wizard;
                }
                while (isOk == true && CheckName(viewModel.Name) == false);

                // isOk is a bool?, so comparing it with true treats both false and null as cancel.
                if (isOk == true)
                {
                    string entityName = viewModel.Name;
                    long branchID = CurrentBranchID;
                    // The wait cursor set here is reset at the start of CreateNewEntityCallback,
                    // on the UI thread, after the task has finished.
                    DelegateUtils.SetWaitCursor();
                    // first create Alarm without wizard 
                    var createTask = new Task<MethodResult<long>>(() =>
                    {
                        return CurrentEntityAgent.CreateEntity(branchID, type, entityName);
                    });
                    // ContinueWith without a scheduler argument uses TaskScheduler.Current, which
                    // can run the callback off the UI thread. CreateNewEntityCallback handles that
                    // by dispatching itself again.
                    createTask.ContinueWith((t) => CreateNewEntityCallback(t));
                    createTask.Start();
                }
            }

            /// <summary>
            /// Finishes an alarm creation started by CreateNewEntity. After moving onto the
            /// dispatcher thread, it resets the cursor and shows an error if CreateEntity failed.
            /// It then optionally runs the new-alarm wizard, polls until the heavyweight entity can
            /// be loaded, and opens the alarm's configuration page. Each failure path shows an
            /// error dialog or writes a log entry, and none of them opens the page.
            /// </summary>
            protected override void CreateNewEntityCallback(Task<MethodResult<long>> task)
            {
                // Dispatcher.Invoke is synchronous. The calling thread blocks until this same
                // method has run on the UI thread with the same task, and the early return stops
                // the off-thread call from going further.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action<Task<MethodResult<long>>>(CreateNewEntityCallback), task);
                    return;
                }

                DelegateUtils.ResetWaitCursor();
                // The task has completed when a continuation runs, so Result returns immediately.
                // An exception thrown inside CreateEntity would surface here as an
                // AggregateException.
                MethodResult<long> ret = task.Result;

                if (ret.Result != Error.OK)
                {
                    VmsDialogs.ShowError(Resource1.AddEntityError, string.Empty, ret.Result);
                    return;
                }
                // From here, error starts as OK and changes only through the wizard's SetEntity.
                // Its value chooses between opening the page and showing the error at the end.
                Error error = ret.Result;
                // Pauses before reading the new entity back. The loop further down repeats this
                // pause while the entity is still missing.
                ThreadUtils.SleepAfterCreateNewEntity(); // Make shure that HE has been created
                // With the wizard chosen, the alarm is loaded as an Alarm and passed to
                // ShowNewAlarmWizardView. A null result means the wizard was abandoned: the
                // freshly created alarm is deleted and the method returns. A returned alarm is
                // saved with SetEntity. If loading the Alarm fails, the wizard is skipped and the
                // flow continues as if it had not been chosen.
                if (StartWizard)
                {
                    MethodResult<Alarm> createdAlarm = CurrentEntityAgent.GetHeavyweightEntityByID<Alarm>(ret.ReturnValue);

                    if (createdAlarm.Result == Error.OK)
                    {
                        Alarm newAlarm = createdAlarm.ReturnValue;
                        newAlarm = ApplicationViewModel.ViewModel.ShowNewAlarmWizardView(newAlarm);

                        if (newAlarm == null)
                        {
                            CurrentEntityAgent.DeleteEntity(ret.ReturnValue);
                            return;
                        }
                        else
                        {
                            error = CurrentEntityAgent.SetEntity(newAlarm);
                            if (error != Error.OK)
                            {
                                VmsDialogs.ShowError(Resource1.AddEntityError, string.Empty, error);
                            }
                        }
                    }
                }

                // Polls for the heavyweight entity. One read happens first, and each further read
                // follows a SleepAfterCreateNewEntity pause and increments numberOfTrials. Once
                // numberOfTrials reaches 8, the loop logs an error and stops, and
                // errorInNumberTrials keeps the page closed. For example, an entity that appears
                // on the third extra read leaves numberOfTrials at 3, and the flow goes on
                // normally.
                if (error == Error.OK)
                {
                    MethodResult<HeavyweightEntity> heRes = CurrentEntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(ret.ReturnValue);
                    int numberOfTrials = 0;
                    bool errorInNumberTrials = false;
                    while (heRes.ReturnValue == null)
                    {
                        ThreadUtils.SleepAfterCreateNewEntity(); // Make shure that HE has been created
                        heRes = CurrentEntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(ret.ReturnValue);
                        numberOfTrials++;
                        if (numberOfTrials >= 8)
                        {
                            Log.Error("CreateNewEntityCallback", "Could not load HeavyweightEntity after it was created, maybe Core Slave was synchronized to late");
                            errorInNumberTrials = true;
                            break;
                        }
                    }

                    if (!errorInNumberTrials)
                    {
                        // The page is opened for the lightweight entity that InstallationManager
                        // returns for the current installation. A missing entity or a null
                        // ConfigLayerViewModel ends the method without a message, while a failed
                        // Init shows the creation error.
                        var newLightweightEntity = InstallationManager.GetLightweightEntity(CurrentInstallationID, ret.ReturnValue);
                        if (newLightweightEntity != null)
                        {
                            ConfigLayerViewModel configLayer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(newLightweightEntity);

                            if (configLayer != null)
                            {
                                error = configLayer.Init(newLightweightEntity);
                                if (error == Error.OK)
                                {
                                    ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayer);
                                }
                                else
                                {
                                    VmsDialogs.ShowError(Resource1.AddEntityError, string.Empty, error);
                                }
                            }
                        }
                    }
                }
                else
                {
                    VmsDialogs.ShowError(Resource1.AddEntityError, string.Empty, error);
                }
            }

            /// <summary>
            /// Copies an alarm after asking for a name, which defaults to the original's name
            /// followed by a space and GetCopyEntityPrefix. Without the wizard, the original is
            /// loaded, renamed, given a new ID, added under the same logical parent and optionally
            /// opened. With the wizard, ShowCopyAlarmWizardView returns settings that name target
            /// cameras. Every derived name is checked, and ShowCopyAlarmWizardWaitView then
            /// performs the copies and returns the names it created.
            /// </summary>
            public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
            {
                string viewName = GetCreateNewEntityMessage();
                string messageCopy = GetCopyEntityPrefix();

                GetNameViewModel viewModel = new GetNameViewModel();
                viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                viewModel.Message = viewName;
                // For example, an original named "Gate" with a copy prefix P is offered "Gate P"
                // as its name.
                viewModel.Name = entity.Name + " " + messageCopy;

                bool? isOk;

                do
                {
                    StartWizard = false;
                    GetAlarmNameView getAlarmNameView = new GetAlarmNameView();
                    getAlarmNameView.DataContext = viewModel;
                    if (viewModel.Initialized == false)
                        getAlarmNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    isOk = VmsDialogs.ShowDialog(getAlarmNameView);
                    viewModel.UpdateConfiguration();
                    StartWizard = getAlarmNameView.Wizard;
                }
                while (isOk == true && CheckName(viewModel.Name) == false);

                if (isOk == true)
                {
                    string entityName = viewModel.Name;

                    long branchID = CurrentBranchID;

                    // The source alarm is read by entity.ID and then changed in memory. Its Name,
                    // and on the plain path its ID, are overwritten, so the object added as the
                    // copy is this loaded instance.
                    MethodResult<Alarm> ret = CurrentEntityAgent.GetHeavyweightEntityByID<Alarm>(entity.ID);

                    if (Error.OK == ret.Result)
                    {
                        if (StartWizard)
                        {
                            // The chosen name is set before the wizard opens, so the wizard starts
                            // from the name the user just accepted.
                            ret.ReturnValue.Name = entityName;
                            var newSettings = ApplicationViewModel.ViewModel.ShowCopyAlarmWizardView(ret.ReturnValue);

                            // A null result or an empty camera list ends the copy without any
                            // change and without a message.
                            if (newSettings != null && newSettings.AffectedCameras.Count > 0)
                            {
                                // check names are unique
                                foreach (var camera in newSettings.AffectedCameras)
                                {
                                    // Each copy is named with the prefix, a space, a hyphen, a
                                    // space and the camera's localized name. For example, prefix
                                    // "Entry" and camera "Cam 2" give "Entry - Cam 2". The first
                                    // clash shows AddEntityNameNotUniqueAlarm and returns before
                                    // any alarm is copied, so every camera is checked before the
                                    // wait view runs.
                                    if (!CheckName(newSettings.Prefix + " - " + camera.LocalizedName))
                                    {
                                        VmsDialogs.ShowError(Resource1.AddEntityNameNotUniqueAlarm, string.Empty, Error.Unknown);
                                        // StartWizard is cleared on this early exit, so the field
                                        // does not keep the wizard choice after the copy is
                                        // abandoned.
                                        StartWizard = false;
                                        return;
                                    }
                                }
                                // The wait view returns the names of the alarms it copied, and an
                                // empty list skips the report view.
                                var copiedAlarmNames = ApplicationViewModel.ViewModel.ShowCopyAlarmWizardWaitView(newSettings);

                                if (copiedAlarmNames.Count > 0)
                                {
                                    ApplicationViewModel.ViewModel.ShowCopyAlarmWizardReportView(copiedAlarmNames);
                                }

                            }
                        }
                        else
                        {
                            ret.ReturnValue.Name = entityName;
                            //create new alarm
                            ret.ReturnValue.ID = CurrentEntityAgent.NextId;
                            // Added under entity.LogicalParentID, so the copy sits beside the
                            // original. A failure shows CopyEntityError and skips opening the
                            // page.
                            Error error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(ret.ReturnValue, entity.LogicalParentID, -1);

                            if (error != Error.OK)
                            {
                                VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                                return;
                            }

                            // The page is looked up by the copy's installation and the new ID
                            // assigned above. Init is called with a second lookup of the same
                            // entity, and a failed Init shows no message.
                            if (openConfigPage)
                            {
                                var configLayer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(InstallationManager.GetLightweightEntity(ret.ReturnValue.InstallationID, ret.ReturnValue.ID));
                                if (configLayer != null)
                                {
                                    error = configLayer.Init(InstallationManager.GetLightweightEntity(ret.ReturnValue.InstallationID, ret.ReturnValue.ID));

                                    if (error == Error.OK)
                                    {
                                        ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayer);
                                    }
                                }
                            }
                        }
                    }
                }

            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                return Resource1.AddEntityNameNotUniqueAlarm;
            }

            protected override bool CheckName(string proposedNewName)
            {
                return CheckUniqueNameForType(proposedNewName, EntityType.ALARM);
            }

            protected override string GetCreateNewEntityMessage()
            {
                return Resource1.AddEntityMessageAlarm;
            }

            protected override string GetNewEntityDefaulName()
            {
                return Resource1.AddEntityNameAlarm;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.ALARM;
            }
        }

        /// <summary>
        /// Lists users under the branch's TREE_CONFIGURATION_USERS child and keeps each user paired
        /// with a Profile entity. Copying a user creates a new profile and the same group
        /// memberships for the copy, and deleting a user deletes its profile afterwards. Create,
        /// delete and copy share the USERSANDGROUPSCONFIGURUSERCRE right, and drag-drop uses
        /// USERSANDGROUPSCONFIGURUSERDD.
        /// </summary>
        internal class UserConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return true; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.USERSANDGROUPSCONFIGURUSERCRE) && CurrentUserHasRight(RightType.USERSANDGROUPSCONFIGURUSERCRE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.USERSANDGROUPSCONFIGURUSERCRE) && CurrentUserHasRight(RightType.USERSANDGROUPSCONFIGURUSERCRE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.USERSANDGROUPSCONFIGURUSERCRE) && CurrentUserHasRight(RightType.USERSANDGROUPSCONFIGURUSERCRE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.USERSANDGROUPSCONFIGURUSERDD) && CurrentUserHasRight(RightType.USERSANDGROUPSCONFIGURUSERDD); }
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                var userConfigItem = FindChildOfType(FindBranch(), EntityType.TREE_CONFIGURATION_USERS);

                if (userConfigItem != null)
                {
                    WatchEntity(userConfigItem);

                    foreach (var user in userConfigItem.GetLogicalChildren())
                    {
                        yield return user;
                    }
                }
            }

            /// <summary>
            /// Shows GetNameAndPasswordView until it is cancelled or CheckName accepts the name. It
            /// then calls CurrentEntityAgent.CreateUser with the name and password on a worker task
            /// and finishes in the inherited CreateNewEntityCallback. The message and default name
            /// come straight from Resource1, not from the hook methods.
            /// </summary>
            public override void CreateNewEntity()
            {
                GetNameAndPasswordViewModel viewModel = new GetNameAndPasswordViewModel();
                viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                viewModel.Message = Resource1.AddEntityMessageUser;
                viewModel.Name = Resource1.AddEntityNameUser;

                bool? isOk;

                do
                {
                    GetNameAndPasswordView getNameAndPasswordView = new GetNameAndPasswordView();
                    getNameAndPasswordView.DataContext = viewModel;
                    if (viewModel.Initialized == false)
                        getNameAndPasswordView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    isOk = VmsDialogs.ShowDialog(getNameAndPasswordView);
                    viewModel.UpdateConfiguration();
                }
                while (isOk == true && CheckName(viewModel.Name) == false);

                if (isOk == true)
                {
                    // Name and password are copied to locals so that the lambda captures these
                    // values instead of reading the view model from the worker thread.
                    string username = viewModel.Name;
                    string pass = viewModel.Password;
                    DelegateUtils.SetWaitCursor();

                    var createTask = new Task<MethodResult<long>>(() =>
                    {
                        // CurrentBranchID is read inside the lambda, so it is evaluated on the
                        // worker thread when the task runs, unlike the name and password captured
                        // above.
                        return CurrentEntityAgent.CreateUser(CurrentBranchID, username, pass);
                    });
                    createTask.ContinueWith((t) => CreateNewEntityCallback(t));
                    createTask.Start();
                    
                }
            }

            /// <summary>
            /// Copies a user through the plain name dialog. The original user and then its profile
            /// are loaded. When both load, the user object is renamed and renumbered, and a new
            /// enabled Profile of type TREE_CONFIGURATION_USERS_PROFILE is built with the same
            /// name. The user is added, then the profile, and the new user ID is then appended to
            /// every group the original belonged to. Each failure shows CopyEntityError and stops
            /// at that step.
            /// </summary>
            public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
            {
                // This class does not override GetCreateNewEntityMessage, so the dialog text comes
                // from the base class. The name check still uses this class's CheckName.
                string viewName = GetCreateNewEntityMessage();
                string messageCopy = GetCopyEntityPrefix();

                GetNameViewModel viewModel = new GetNameViewModel();
                viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                viewModel.Message = viewName;
                viewModel.Name = entity.Name + " " + messageCopy;

                bool? isOk;

                do
                {
                    GetNameView getNameView = new GetNameView();
                    getNameView.DataContext = viewModel;
                    if (viewModel.Initialized == false)
                        getNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    isOk = VmsDialogs.ShowDialog(getNameView);
                    viewModel.UpdateConfiguration();
                }
                while (isOk == true && CheckName(viewModel.Name) == false);

                if (isOk == true)
                {
                    string username = viewModel.Name;

                    long branchID = CurrentBranchID;

                    MethodResult<User> userRet = CurrentEntityAgent.GetHeavyweightEntityByID<User>(entity.ID);
                    MethodResult<Profile> pofileRet = userRet.Result == Error.OK
                        ? CurrentEntityAgent.GetHeavyweightEntityByID<Profile>(userRet.ReturnValue.ProfileID) //Try to get profile
                        : new MethodResult<Profile>(new Error()); //Error to trigger no new user creation

                    // The original's groups are fetched through the installation's AuthAgent
                    // before the loads are checked. The copy is added to each of them further
                    // down.
                    var groupsListRet = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.GetGroupsOfUser(entity.ID);
                    if (Error.OK == userRet.Result && Error.OK == pofileRet.Result)
                    {
                        userRet.ReturnValue.Name = username;
                        // User and profile each take their own NextId value. The profile's ID is
                        // then written into the copy's ProfileID, which links the pair before
                        // either one is stored.
                        userRet.ReturnValue.ID = CurrentEntityAgent.NextId;

                        var newProfile = new Profile();
                        newProfile.ID = CurrentEntityAgent.NextId;
                        newProfile.Type = EntityType.TREE_CONFIGURATION_USERS_PROFILE;
                        newProfile.Enabled = true;
                        newProfile.MediaID = (long)Media.LogoPerson;
                        newProfile.Name = username;

                        userRet.ReturnValue.ProfileID = newProfile.ID;

                        Error error = Error.OK;

                        error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(userRet.ReturnValue, entity.LogicalParentID, -1);
                        if (error != Error.OK)
                        {
                            VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                            return;
                        }

                        // The new profile goes under the logical parent of the original profile,
                        // found through that profile's lightweight entity, so it lands in the same
                        // container as the source profile.
                        error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(newProfile, CurrentEntityAgent.GetLightweightEntity(pofileRet.ReturnValue.ID).LogicalParentID, -1);
                        if (error != Error.OK)
                        {
                            VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                            return;
                        }

                        // Each group object from the AuthAgent gets the new ID added to its Users
                        // and is saved at once. The loop stops at the first failed SetEntity, so
                        // groups saved before it keep the new member.
                        foreach (Group g in groupsListRet)
                        {
                            g.Users.Add(userRet.ReturnValue.ID);
                            error = CurrentEntityAgent.SetEntity(g);
                            if (error != Error.OK)
                            {
                                VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                                return;
                            }
                        }

                        if (openConfigPage)
                        {
                            // The page opened belongs to the copy's profile, found through
                            // ProfileID, not to the user entity itself.
                            var configLayer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(InstallationManager.GetLightweightEntity(userRet.ReturnValue.InstallationID, userRet.ReturnValue.ProfileID));
                            if (configLayer != null)
                            {
                                error = configLayer.Init(InstallationManager.GetLightweightEntity(userRet.ReturnValue.InstallationID, userRet.ReturnValue.ProfileID));

                                if (error == Error.OK)
                                {
                                    ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayer);
                                }
                            }
                        }
                    }
                }

            }

            /// <summary>
            /// Reads the profile ID before base.DeleteEntity, while the user can still be looked up
            /// through the AuthAgent. If the base delete returns false, the profile is left alone.
            /// Otherwise the profile is deleted on a worker task whose result goes to
            /// DeleteEntityCallback, and true is returned without waiting for that task.
            /// </summary>
            public override bool DeleteEntity(LightweightEntity entity)
            {
                long profileID = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.GetUser(entity.ID).ProfileID;

                if (!base.DeleteEntity(entity))
                {
                    return false;
                }

                DelegateUtils.SetWaitCursor();

                var delTask = new Task<Error>(() =>
                {
                    return CurrentEntityAgent.DeleteEntity(profileID);
                });
                delTask.ContinueWith((t) => DeleteEntityCallback(t));
                delTask.Start();
                return true;
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                return Resource1.AddEntityNameNotUniqueUser;
            }

            protected override bool CheckName(string proposedNewName)
            {
                // Uniqueness is checked against TREE_CONFIGURATION_USERS_USER. Both name dialogs
                // in this class use this check as their loop condition.
                return CheckUniqueNameForType(proposedNewName, EntityType.TREE_CONFIGURATION_USERS_USER);
            }
        }

        /// <summary>
        /// Lists groups under the branch's TREE_CONFIGURATION_GROUPS child. Like users, every group
        /// is paired with a Profile: creation builds both objects locally and adds them through
        /// AddGroup, copying builds a fresh profile for the copy, and deleting removes the profile
        /// after the group. The name dialog's view model also offers an Active Directory group;
        /// choosing one whose name equals the entered name marks the group for Active Directory
        /// support.
        /// </summary>
        internal class GroupConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return true; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.USERSANDGROUPSCONFIGURUSERCRE) && CurrentUserHasRight(RightType.USERSANDGROUPSCONFIGURUSERCRE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.USERSANDGROUPSCONFIGURUSERCRE) && CurrentUserHasRight(RightType.USERSANDGROUPSCONFIGURUSERCRE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.USERSANDGROUPSCONFIGURUSERCRE) && CurrentUserHasRight(RightType.USERSANDGROUPSCONFIGURUSERCRE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.USERSANDGROUPSCONFIGURUSERDD) && CurrentUserHasRight(RightType.USERSANDGROUPSCONFIGURUSERDD); }
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                var groupConfigItem = FindChildOfType(FindBranch(), EntityType.TREE_CONFIGURATION_GROUPS);

                if (groupConfigItem != null)
                {
                    WatchEntity(groupConfigItem);

                    foreach (var group in groupConfigItem.GetLogicalChildren())
                    {
                        yield return group;
                    }
                }
            }

            /// <summary>
            /// Builds the Group and its Profile before any call to the agent, so both IDs are known
            /// and the group's ProfileID already points at the profile. The groups and profiles
            /// containers are then looked up among the branch's logical children. The add runs on a
            /// worker task with CreateNewEntityCallback as its continuation.
            /// </summary>
            public override void CreateNewEntity()
            {
                string defaultMessage = GetCreateNewEntityMessage();
                string defaultName = GetNewEntityDefaulName();
                EntityType type = GetNewEntityType();

                // The view model here is given CurrentInstallationID, while CopyEntity passes the
                // installation of the copied entity instead.
                var viewModel = new GetGroupNameViewModel(CurrentInstallationID);
                viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                viewModel.Message = defaultMessage;
                viewModel.Name = defaultName;

                bool? isOk;

                do
                {
                    Window getNameView = new GetGroupNameView();
                    getNameView.DataContext = viewModel;
                    if (viewModel.Initialized == false)
                        getNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    isOk = VmsDialogs.ShowDialog(getNameView);
                    viewModel.UpdateConfiguration();
                }
                while (isOk == true && CheckName(viewModel.Name) == false);

                if (isOk == true)
                {
                    string groupName = viewModel.Name;
                    
                    long branchID = CurrentBranchID;

                    Group newGroup = new Group();

                    newGroup.Name = groupName;
                    newGroup.Type = EntityType.TREE_CONFIGURATION_GROUPS_GROUP;
                    newGroup.ID = CurrentEntityAgent.NextId;
                    newGroup.Enabled = true;
                    newGroup.MediaID = (long)Media.LogoGroup;
                    // string.Equals is ordinal and case-sensitive. With an Active Directory group
                    // "Operators" selected, the name "Operators" sets the flag but "operators"
                    // does not. With no selection, the flag keeps its default.
                    if (viewModel.SelectedAdGroup != null && viewModel.SelectedAdGroup.Name.Equals(viewModel.Name))
                    {
                        newGroup.UseActiveDirectorySupport = true;
                    }

                    Profile newProfile = new Profile();
                    newProfile.ID = CurrentEntityAgent.NextId;
                    newProfile.Type = EntityType.TREE_CONFIGURATION_GROUPS_PROFILE;
                    newProfile.Enabled = true;
                    newProfile.MediaID = (long)Media.LogoGroup;
                    newProfile.Name = groupName;

                    newGroup.ProfileID = newProfile.ID;


                    LightweightEntity groupConfigItem = null;
                    LightweightEntity profileConfigItem = null;

                    // The loop has no break, so if several children share a container type, the
                    // last one found is used. The enum values are compared after casting both
                    // sides to long.
                    foreach (var child in CurrentEntityAgent.GetLightweightEntity(branchID).GetLogicalChildren())
                    {
                        if ((long)child.Type == (long)EntityType.TREE_CONFIGURATION_GROUPS)
                        {
                            groupConfigItem = child;
                        }

                        if ((long)child.Type == (long)EntityType.TREE_CONFIGURATION_PROFILES)
                        {
                            profileConfigItem = child;
                        }
                    }

                    // If either container is missing, nothing is created and no message is shown.
                    // Both containers are needed because the group and the profile are added under
                    // different parents.
                    if (groupConfigItem != null && profileConfigItem != null)
                    {
                        var createTask = new Task<MethodResult<long>>(() =>
                        {
                            // The lambda captures both container entities, but only their IDs are
                            // read on the worker thread.
                            return AddGroup(newGroup, newProfile, groupConfigItem.ID, profileConfigItem.ID);
                        });
                        createTask.ContinueWith((t) => CreateNewEntityCallback(t));
                        createTask.Start();
                    }
                }
            }

            /// <summary>
            /// Adds the group under groupPathID, then the profile under profilePathID, and returns
            /// the group's ID on success. A failure on the group add returns before the profile is
            /// touched. When the profile add fails, the group just added is deleted again before
            /// the profile's error is returned.
            /// </summary>
            private MethodResult<long> AddGroup(Group g, Profile p, long groupPathID, long profilePathID)
            {
                Error error = Error.OK;

                error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(g, groupPathID, -1);

                if (error != Error.OK)
                {
                    return new MethodResult<long>(error);
                }

                error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(p, profilePathID, -1);
                if (error != Error.OK)
                {
                    CurrentEntityAgent.DeleteEntity(g.ID);
                    return new MethodResult<long>(error);
                }

                return new MethodResult<long>(g.ID);

            }

            /// <summary>
            /// Copies a group. It loads the group and its profile, renames and renumbers the loaded
            /// group, builds a new Profile with the same name and points the group at it. The group
            /// is added beside the original, and the profile beside the original profile. As in
            /// AddGroup, a failed profile add deletes the new group again. The view model is built
            /// with entity.InstallationID.
            /// </summary>
            public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
            {
                string viewName = GetCreateNewEntityMessage();
                string messageCopy = GetCopyEntityPrefix();

                var viewModel = new GetGroupNameViewModel(entity.InstallationID);
                viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                viewModel.Message = viewName;
                viewModel.Name = entity.Name + " " + messageCopy;

                bool? isOk;

                do
                {
                    GetGroupNameView getGroupNameView = new GetGroupNameView();
                    getGroupNameView.DataContext = viewModel;
                    if (viewModel.Initialized == false)
                        getGroupNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    isOk = VmsDialogs.ShowDialog(getGroupNameView);
                    viewModel.UpdateConfiguration();
                }
                while (isOk == true && CheckName(viewModel.Name) == false);

                if (isOk == true)
                {
                    string gRoupName = viewModel.Name;

                    long branchID = CurrentBranchID;

                    MethodResult<Group> g = CurrentEntityAgent.GetHeavyweightEntityByID<Group>(entity.ID);
                    MethodResult<Profile> p = g.Result == Error.OK
                        ? CurrentEntityAgent.GetHeavyweightEntityByID<Profile>(g.ReturnValue.ProfileID) //Try to get profile
                        : new MethodResult<Profile>(new Error()); //Error to trigger no new group creation

                    if (Error.OK == g.Result && Error.OK == p.Result)
                    {
                        g.ReturnValue.Name = gRoupName;
                        g.ReturnValue.ID = CurrentEntityAgent.NextId;
                        // The flag is only ever set to true here. A source group that already had
                        // UseActiveDirectorySupport keeps it on the copy, whatever is selected.
                        if (viewModel.SelectedAdGroup != null && viewModel.SelectedAdGroup.Name.Equals(viewModel.Name))
                        {
                            g.ReturnValue.UseActiveDirectorySupport = true;
                        }
                        // no need for checking the group name
                        Profile newProfile = new Profile();
                        newProfile.ID = CurrentEntityAgent.NextId;
                        newProfile.Type = EntityType.TREE_CONFIGURATION_GROUPS_PROFILE;
                        newProfile.Enabled = true;
                        newProfile.MediaID = (long)Media.LogoGroup;
                        newProfile.Name = gRoupName;
                        g.ReturnValue.ProfileID = newProfile.ID;
                        Error error = Error.OK;

                        // Added beside the original under entity.LogicalParentID. A failure here
                        // returns before any profile exists, so nothing has to be undone.
                        error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(g.ReturnValue, entity.LogicalParentID, -1);
                        if (error != Error.OK)
                        {
                            VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                            return;
                        }

                        // The profile goes under the logical parent of the original profile, found
                        // through its lightweight entity.
                        error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(newProfile, CurrentEntityAgent.GetLightweightEntity(p.ReturnValue.ID).LogicalParentID, -1);
                        if (error != Error.OK)
                        {
                            CurrentEntityAgent.DeleteEntity(g.ReturnValue.ID);
                            VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                            return;
                        }

                        if (openConfigPage)
                        {
                            // Unlike the user copy, the page opened belongs to the group itself,
                            // not to its profile.
                            var configLayer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(InstallationManager.GetLightweightEntity(g.ReturnValue.InstallationID, g.ReturnValue.ID));
                            if (configLayer != null)
                            {
                                error = configLayer.Init(InstallationManager.GetLightweightEntity(g.ReturnValue.InstallationID, g.ReturnValue.ID));

                                if (error == Error.OK)
                                {
                                    ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayer);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Follows the same sequence as the user delete. The group's ProfileID is read through
            /// the AuthAgent first, and the base delete must succeed. The profile is then deleted
            /// on a worker task whose result goes to DeleteEntityCallback.
            /// </summary>
            public override bool DeleteEntity(LightweightEntity entity)
            {
                long profileID = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.GetGroup(entity.ID).ProfileID;

                if (!base.DeleteEntity(entity))
                {
                    return false;
                }

                DelegateUtils.SetWaitCursor();

                var delTask = new Task<Error>(() =>
                {
                    return CurrentEntityAgent.DeleteEntity(profileID);
                });
                delTask.ContinueWith((t) => DeleteEntityCallback(t));
                delTask.Start();
                return true;
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                return Resource1.AddEntityNameNotUniqueGroup;
            }

            protected override bool CheckName(string proposedNewName)
            {
                // Checked against TREE_CONFIGURATION_GROUPS_GROUP, the same type used for
                // newGroup.Type and returned by GetNewEntityType.
                return CheckUniqueNameForType(proposedNewName, EntityType.TREE_CONFIGURATION_GROUPS_GROUP);
            }

            protected override string GetCreateNewEntityMessage()
            {
                return Resource1.AddEntityMessageGroup;
            }

            protected override string GetNewEntityDefaulName()
            {
                return Resource1.AddEntityNameGroup;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.TREE_CONFIGURATION_GROUPS_GROUP;
            }
        }

        /// <summary>
        /// Lists the profiles under the branch's TREE_CONFIGURATION_PROFILES child. Create, delete,
        /// copy and multi-selection are always disabled here, and profiles come and go with the
        /// user and group flows above. Only drag-drop is offered, under
        /// USERSANDGROUPSCONFIGURUSERDD.
        /// </summary>
        internal class ProfileConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return true; }
            }

            public override bool IsCreateEnabled
            {
                get { return false; }
            }

            public override bool IsDeleteEnabled
            {
                get { return false; }
            }

            public override bool IsCopyEnabled
            {
                get { return false; }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.USERSANDGROUPSCONFIGURUSERDD) && CurrentUserHasRight(RightType.USERSANDGROUPSCONFIGURUSERDD); }
            }

            /// <summary>
            /// A constant true, unlike the system and server visitors, which derive this flag from
            /// a rights check.
            /// </summary>
            public override bool IsSystemExclusiveControl
            {
                get { return true; }
            }

            /// <summary>
            /// Watches the profiles container and yields its logical children. A branch without
            /// TREE_CONFIGURATION_PROFILES yields an empty sequence.
            /// </summary>
            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                var profileConfigItem = FindChildOfType(FindBranch(), EntityType.TREE_CONFIGURATION_PROFILES);

                if (profileConfigItem != null)
                {
                    WatchEntity(profileConfigItem);

                    foreach (var profile in profileConfigItem.GetLogicalChildren())
                    {
                        yield return profile;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the flat visitors, its single root is the branch entity itself, not the children
        /// of one container. The texts switch to the trigger resources when
        /// OemResources.IsOnSSIVersion is set, while the entity type stays BUTTON.
        /// </summary>
        internal class ButtonConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return false; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.TRIGGERINGBUTTONCONFIGURCREATE) && CurrentUserHasRight(RightType.TRIGGERINGBUTTONCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.TRIGGERINGBUTTONCONFIGURCREATE) && CurrentUserHasRight(RightType.TRIGGERINGBUTTONCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.TRIGGERINGBUTTONCONFIGURCREATE) && CurrentUserHasRight(RightType.TRIGGERINGBUTTONCONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.TRIGGERINGBUTTONCONFIGURDRAGDROP) && CurrentUserHasRight(RightType.TRIGGERINGBUTTONCONFIGURDRAGDROP); }
            }

            /// <summary>
            /// Yields exactly one element, whatever FindBranch returns, and watches no container
            /// itself.
            /// </summary>
            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                yield return FindBranch();
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                if (OemResources.IsOnSSIVersion)
                    return Resource1.AddEntityNameNotUniqueTrigger;

                return Resource1.AddEntityNameNotUniqueButton;
            }

            protected override bool CheckName(string proposedNewName)
            {
                return CheckUniqueNameForType(proposedNewName, EntityType.BUTTON);
            }

            protected override string GetCreateNewEntityMessage()
            {
                if (OemResources.IsOnSSIVersion)
                    return Resource1.AddEntityMessageTrigger;

                return Resource1.AddEntityMessageButton;
            }

            protected override string GetNewEntityDefaulName()
            {
                if (OemResources.IsOnSSIVersion)
                    return Resource1.AddEntityNameTrigger;

                return Resource1.AddEntityNameButton;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.BUTTON;
            }
        }

        /// <summary>
        /// A non-flat visitor with the branch as its only root. It is gated by
        /// WEBPAGECONFIGURCREATE and WEBPAGECONFIGURDRAGDROP, and it uses WEBPAGE for new entities
        /// and name checks.
        /// </summary>
        internal class WebpageConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return false; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.WEBPAGECONFIGURCREATE) && CurrentUserHasRight(RightType.WEBPAGECONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.WEBPAGECONFIGURCREATE) && CurrentUserHasRight(RightType.WEBPAGECONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.WEBPAGECONFIGURCREATE) && CurrentUserHasRight(RightType.WEBPAGECONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.WEBPAGECONFIGURDRAGDROP) && CurrentUserHasRight(RightType.WEBPAGECONFIGURDRAGDROP); }
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                yield return FindBranch();
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                return Resource1.AddEntityNameNotUniqueWebpage;
            }

            protected override bool CheckName(string proposedNewName)
            {
                return CheckUniqueNameForType(proposedNewName, EntityType.WEBPAGE);
            }

            protected override string GetCreateNewEntityMessage()
            {
                return Resource1.AddEntityMessageWebpage;
            }

            protected override string GetNewEntityDefaulName()
            {
                return Resource1.AddEntityNameWebpage;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.WEBPAGE;
            }
        }

        /// <summary>
        /// Same branch-rooted, non-flat pattern for maps. It uses the MAPCONFIGURCREATE and
        /// MAPCONFIGURDRAGDROP rights and EntityType.MAP for names and new entities.
        /// </summary>
        internal class MapConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return false; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.MAPCONFIGURCREATE) && CurrentUserHasRight(RightType.MAPCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.MAPCONFIGURCREATE) && CurrentUserHasRight(RightType.MAPCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.MAPCONFIGURCREATE) && CurrentUserHasRight(RightType.MAPCONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.MAPCONFIGURDRAGDROP) && CurrentUserHasRight(RightType.MAPCONFIGURDRAGDROP); }
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                yield return FindBranch();
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                return Resource1.AddEntityNameNotUniqueMap;
            }

            protected override bool CheckName(string proposedNewName)
            {
                return CheckUniqueNameForType(proposedNewName, EntityType.MAP);
            }

            protected override string GetCreateNewEntityMessage()
            {
                return Resource1.AddEntityMessageMap;
            }

            protected override string GetNewEntityDefaulName()
            {
                return Resource1.AddEntityNameMap;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.MAP;
            }
        }

        /// <summary>
        /// Branch-rooted, non-flat visitor for video-wall maps. Its rights are
        /// VIDEOWALLMAPCONFIGURCREATE and VIDEOWALLMAPCONFIGURDRAGDROP, and its name checks and
        /// creation use VIDEOWALLMAP.
        /// </summary>
        internal class VideowallMapConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return false; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.VIDEOWALLMAPCONFIGURCREATE) && CurrentUserHasRight(RightType.VIDEOWALLMAPCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.VIDEOWALLMAPCONFIGURCREATE) && CurrentUserHasRight(RightType.VIDEOWALLMAPCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.VIDEOWALLMAPCONFIGURCREATE) && CurrentUserHasRight(RightType.VIDEOWALLMAPCONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.VIDEOWALLMAPCONFIGURDRAGDROP) && CurrentUserHasRight(RightType.VIDEOWALLMAPCONFIGURDRAGDROP); }
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                yield return FindBranch();
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                return Resource1.AddEntityNameNotUniqueVideowall;
            }

            protected override bool CheckName(string proposedNewName)
            {
                return CheckUniqueNameForType(proposedNewName, EntityType.VIDEOWALLMAP);
            }

            protected override string GetCreateNewEntityMessage()
            {
                return Resource1.AddEntityMessageVideowallMap;
            }

            protected override string GetNewEntityDefaulName()
            {
                return Resource1.AddEntityNameVideowallMap;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.VIDEOWALLMAP;
            }
        }

        /// <summary>
        /// Branch-rooted visitor for grid layers, gated by the LAYOUTCONFIGURCREATE and
        /// LAYOUTCONFIGURDRAGDROP rights. It replaces the create flow with a template dialog and,
        /// for the custom template, a grid editor.
        /// </summary>
        internal class LayerConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return false; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.LAYOUTCONFIGURCREATE) && CurrentUserHasRight(RightType.LAYOUTCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.LAYOUTCONFIGURCREATE) && CurrentUserHasRight(RightType.LAYOUTCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.LAYOUTCONFIGURCREATE) && CurrentUserHasRight(RightType.LAYOUTCONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.LAYOUTCONFIGURDRAGDROP) && CurrentUserHasRight(RightType.LAYOUTCONFIGURDRAGDROP); }
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                yield return FindBranch();
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                return Resource1.AddEntityNameNotUniqueLayer;
            }

            protected override bool CheckName(string proposedNewName)
            {
                // Uniqueness is checked against GRIDLAYER, the type GetNewEntityType returns for
                // this visitor.
                return CheckUniqueNameForType(proposedNewName, EntityType.GRIDLAYER);
            }

            /// <summary>
            /// Creates a grid layer from a template picked in CreateGridLayerView. After the usual
            /// retry loop, the selected template is used as it is, unless it is the custom
            /// template; in that case GridLayerEditor is shown and its grid becomes a new template.
            /// CreateGridLayer then runs on a worker task with CreateNewEntityCallback as its
            /// continuation.
            /// </summary>
            public override void CreateNewEntity()
            {
                // use other view model and new view
                CreateGridLayerViewModel viewModel = new CreateGridLayerViewModel();
                viewModel.Message = Resource1.AddEntityMessageLayer;
                viewModel.Name = Resource1.AddEntityNameLayer;
                // Init runs after Message and Name are set, which is the reverse of the other
                // dialogs in this file.
                viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);

                bool? isOk;
                do
                {
                    CreateGridLayerView gridCreateView = new CreateGridLayerView();
                    gridCreateView.DataContext = viewModel;
                    if (viewModel.Initialized == false)
                        gridCreateView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    isOk = VmsDialogs.ShowDialog(gridCreateView);
                    viewModel.UpdateConfiguration();
                }
                while (isOk == true && CheckName(viewModel.Name) == false);

                // Anything other than an explicit OK ends the method before a template is read.
                if (isOk != true)
                    return;

                GridLayerEntity entTemplate = (GridLayerEntity)viewModel.SelectedItemGridLayer.Entity;
                // The custom entry is recognised by its ID matching GridLayerEntity.LayerIDCustom.
                // Any other template is passed on unchanged.
                if (entTemplate.ID == GridLayerEntity.LayerIDCustom)
                {
                    GridLayerEditor gridEditor = new GridLayerEditor();
                    gridEditor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    gridEditor.ShowDialog();
                    // A null GridLayerVM after the modal editor closes ends creation without
                    // creating a layer.
                    if (gridEditor.GridLayerVM == null)
                        return;
                    int rows = gridEditor.GridLayerVM.NumRows;
                    int colums = gridEditor.GridLayerVM.NumColums;
                    List<GridElement> gridElements = new List<GridElement>();
                    // Each editor view adds one GridElement, built from its
                    // EditorGridObjectViewModel data context. The column index, row index, column
                    // span and row span, cast to int, are passed after Guid.Empty and 0. For
                    // example, a view at column 1, row 0 spanning 2 columns and 1 row gives the
                    // arguments (Guid.Empty, 0, 1, 0, 2, 1).
                    foreach (EditorGridObjectView view in gridEditor.GridLayerVM.EditorGridObjectViews)
                    {
                        GridElement gridElement = new GridElement(Guid.Empty, 0, (int)((EditorGridObjectViewModel)view.DataContext).ColumIndex, (int)((EditorGridObjectViewModel)view.DataContext).RowIndex, (int)((EditorGridObjectViewModel)view.DataContext).ColumSpan, (int)((EditorGridObjectViewModel)view.DataContext).RowSpan);
                        gridElements.Add(gridElement);
                    }
                    // The custom template is a new GridLayerEntity with ID -1, a fixed name
                    // literal, the custom entry's media ID, the collected elements and the
                    // editor's row and column counts. It replaces entTemplate for the create call.
                    var entTemp = new GridLayerEntity(-1, "Benutzerdefiniert", entTemplate.MediaID, gridElements, rows, colums);
                    // The template takes the first ID from GetInstallationIDs, not
                    // CurrentInstallationID.
                    entTemp.InstallationID = InstallationManager.GetInstance().GetInstallationIDs()[0];
                    entTemplate = entTemp;
                }
                if (isOk == true)
                {
                    string name = viewModel.Name;

                    var createTask = new Task<MethodResult<long>>(() =>
                    {
                        // name and entTemplate are captured locals, while CurrentBranchID is read
                        // when the task runs.
                        return CurrentEntityAgent.CreateGridLayer(CurrentBranchID, name, entTemplate);
                    });
                    createTask.ContinueWith((t) => CreateNewEntityCallback(t));
                    createTask.Start();
                    
                }
            }

            protected override string GetCreateNewEntityMessage()
            {
                return Resource1.AddEntityMessageLayer;
            }

            protected override string GetNewEntityDefaulName()
            {
                return Resource1.AddEntityNameLayer;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.GRIDLAYER;
            }
        }

        /// <summary>
        /// Branch-rooted, non-flat visitor for licence-plate list groups. It uses the
        /// LPRLISTSCONFIGURCREATE and LPRLISTSCONFIGURDRAGDROP rights and LPRLISTGROUP for name
        /// checks and new entities.
        /// </summary>
        internal class LicensePlateGroupTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return false; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.LPRLISTSCONFIGURCREATE) && CurrentUserHasRight(RightType.LPRLISTSCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.LPRLISTSCONFIGURCREATE) && CurrentUserHasRight(RightType.LPRLISTSCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.LPRLISTSCONFIGURCREATE) && CurrentUserHasRight(RightType.LPRLISTSCONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.LPRLISTSCONFIGURDRAGDROP) && CurrentUserHasRight(RightType.LPRLISTSCONFIGURDRAGDROP); }
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                yield return FindBranch();
            }

            protected override string GetUnformattedNotUniqueNameMessage()
            {
                return Resource1.AddEntityNameNotUniqueLicensePlateGroup;
            }

            protected override bool CheckName(string proposedNewName)
            {
                return CheckUniqueNameForType(proposedNewName, EntityType.LPRLISTGROUP);
            }

            protected override string GetCreateNewEntityMessage()
            {
                return Resource1.AddEntityMessageLicensePlateGroup;
            }

            protected override string GetNewEntityDefaulName()
            {
                return Resource1.AddEntityNameLicensePlateGroup;
            }

            protected override EntityType GetNewEntityType()
            {
                return EntityType.LPRLISTGROUP;
            }
        }

        /// <summary>
        /// Branch-rooted visitor for access-control hardware. Copying is disabled, creation opens
        /// the new-hardware view, and a successful delete announces a VideoSourceDeleted event.
        /// </summary>
        internal class AccessControlConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return false; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.ACCESSCONTROLCONFIGURCREATE) && CurrentUserHasRight(RightType.ACCESSCONTROLCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.ACCESSCONTROLCONFIGURCREATE) && CurrentUserHasRight(RightType.ACCESSCONTROLCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                // Copy is always off here, and CopyEntity below has an empty body.
                get { return false; }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.ACCESSCONTROLCONFIGURDRAGDROP) && CurrentUserHasRight(RightType.ACCESSCONTROLCONFIGURDRAGDROP); }
            }

            /// <summary>
            /// Calls the base delete first. Only when it reports success is an event built and
            /// announced on the current installation. A declined or failed delete returns false and
            /// sends nothing.
            /// </summary>
            public override bool DeleteEntity(LightweightEntity entity)
            {
                if (base.DeleteEntity(entity))
                {
                    // AccessControl chosen, send event
                    var installation = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID);
                    // The event carries the deleted entity's ID and name, the current user's ID,
                    // name and Active Directory name, the local IP address and the local time. Its
                    // EventID comes from NextId.
                    var evt = new SolneDor.BusinessLogic.HeavyweightEvents.VideoSourceDeleted()
                    {
                        InstallationID = CurrentEntityAgent.InstallationID,
                        EventID = CurrentEntityAgent.NextId,
                        Time = DateTime.Now,
                        CauseID = installation.AuthAgent.CurrentUserID,
                        SolneDorUser = installation.AuthAgent.GetUser(installation.AuthAgent.CurrentUserID).Name,
                        SourceID = entity.ID,
                        VideoSourceName = entity.Name,
                        IpAddress = EnvironmentUtils.GetIPAddress(),
                        ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName
                    };
                    installation.Announce(evt);
                    return true;
                }
                return false;
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                yield return FindBranch();
            }

            public override void CreateNewEntity()
            {
                // Creation is handed to the new-hardware view for the ACCESSCONTROL category at
                // the current branch, so no name dialog or CheckName is involved here.
                ApplicationViewModel.ViewModel.ShowNewHardwareView(CurrentBranchID, HardwareCategory.ACCESSCONTROL);
            }

            public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
            {
            }
        }

        /// <summary>
        /// Lists other hardware devices from the branch's TREE_CONFIGURATION_HARWARE_OTHERDEVICES
        /// child, filtered by CurrentEntityTypes. Button devices appear through their button child.
        /// Deleting a button or its device also deletes the partner entity, and deleting a
        /// recognition lane also clears that lane's stored event data.
        /// </summary>
        internal class OtherHardwareTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return true; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.HARDWAREOTHERSCONFIGURCREATE) && CurrentUserHasRight(RightType.HARDWAREOTHERSCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.HARDWAREOTHERSCONFIGURCREATE) && CurrentUserHasRight(RightType.HARDWAREOTHERSCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                // Copy is reported as disabled, even though CopyEntity below contains a full copy
                // flow.
                get { return false; }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.HARDWAREOTHERSCONFIGURDRAGDROP) && CurrentUserHasRight(RightType.HARDWAREOTHERSCONFIGURDRAGDROP); }
            }

            public override bool DeleteEntity(LightweightEntity entity)
            {
                long entityID = -1;
                // The partner entity is resolved before base.DeleteEntity, while the relations can
                // still be read. For an entity matching HW_BUTTONDEVICE, the partner is its first
                // physical child matching HW_BUTTON. For one matching HW_BUTTON, the partner is
                // its physical parent. Other types leave entityID at -1, and that value is never
                // used.
                if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_BUTTONDEVICE, entity.Type))
                {
                    entityID = entity.GetPhysicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.HW_BUTTON)).ID;
                }
                else if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_BUTTON, entity.Type))
                {
                    entityID = entity.GetPhysicalParent().ID;
                }

                if (!base.DeleteEntity(entity))
                {
                    return false;
                }

                // Runs only after a successful base delete. The partner found above is deleted on
                // a worker task, so removing either a button or its device takes the other with
                // it.
                if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_BUTTONDEVICE, entity.Type) ||
                    CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_BUTTON, entity.Type))
                {
                    DelegateUtils.SetWaitCursor();

                    var delTask = new Task<Error>(() =>
                    {
                        return CurrentEntityAgent.DeleteEntity(entityID);
                    });
                    delTask.ContinueWith((t) => DeleteEntityCallback(t));
                    delTask.Start();
                    
                }
                else if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_LPRLANE, entity.Type))
                {
                    // Lane types delete the lane's stored recognition event data instead. The call
                    // goes through the RecognitionAgent of the installation given by
                    // ApplicationViewModel.ViewModel.ConfigModeInstallationID, not
                    // CurrentInstallationID.
                    DelegateUtils.SetWaitCursor();

                    var delTask = new Task<Error>(() =>
                    {
                        return InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).RecognitionAgent.DeleteLPREventDataOnLane(entity.ID);
                    });
                    delTask.ContinueWith((t) => DeleteEntityCallback(t));
                    delTask.Start();

                }

                else if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_CCRLANE, entity.Type))
                {
                    // Same as the LPR lane case, but it calls DeleteCCREventDataOnLane for the
                    // lane's ID.
                    DelegateUtils.SetWaitCursor();

                    var delTask = new Task<Error>(() =>
                    {
                        return InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).RecognitionAgent.DeleteCCREventDataOnLane(entity.ID);
                    });
                    delTask.ContinueWith((t) => DeleteEntityCallback(t));
                    delTask.Start();

                }
                // true means the base delete succeeded. Any follow-up task reports only through
                // DeleteEntityCallback.
                return true;
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                var hardwareConfigItem = FindChildOfType(FindBranch(),
                                                         EntityType.TREE_CONFIGURATION_HARWARE_OTHERDEVICES);

                if (hardwareConfigItem != null)
                {
                    WatchEntity(hardwareConfigItem);

                    // The filter below is applied to the container's logical children, so
                    // HW_BUTTON and HW_VIRTUALBUTTON are replaced by their device types to match
                    // those children. For example, a requested list of HW_BUTTON becomes
                    // HW_BUTTONDEVICE.
                    var types = CurrentEntityTypes;
                    if (types.Contains(EntityType.HW_BUTTON))
                    {
                        types.Remove(EntityType.HW_BUTTON);
                        types.Add(EntityType.HW_BUTTONDEVICE);
                    }
                    if (types.Contains(EntityType.HW_VIRTUALBUTTON))
                    {
                        types.Remove(EntityType.HW_VIRTUALBUTTON);
                        types.Add(EntityType.HW_VIRTUALBUTTONDEVICE);
                    }

                    // For each device, only the first matching filter type counts. The break after
                    // a match moves on to the next device, so a device matching several filter
                    // types is considered once.
                    foreach (var hardwareDevice in hardwareConfigItem.GetLogicalChildren())
                    {
                        foreach (var filterType in types)
                        {
                            if (hardwareDevice.IsEqualOrSubtypeOf(filterType))
                            {
                                // For a button device, the tree shows its HW_BUTTON physical child
                                // instead of the device itself. Deleting from the tree then starts
                                // at the button, and OtherHardwareTreeVisitor.DeleteEntity removes
                                // the parent device afterwards. If no physical child matches,
                                // nothing is yielded.
                                if (filterType.Equals(EntityType.HW_BUTTONDEVICE) || filterType.Equals(EntityType.HW_VIRTUALBUTTONDEVICE))
                                {
                                    //The button childs needs to be deleted, otherwise the camera switch action will be deleted too when a button should be deleted
                                    var button = hardwareDevice.GetPhysicalChildren().Find(c =>c.IsEqualOrSubtypeOf(EntityType.HW_BUTTON));
                                    if (button != null)
                                        yield return button;
                                    break;
                                }
                                yield return hardwareDevice;
                                break;
                            }
                        }
                    }
                }
            }

            public override void CreateNewEntity()
            {
                // Opens the new-hardware view for the OTHER category at the current branch,
                // without any name dialog.
                ApplicationViewModel.ViewModel.ShowNewHardwareView(CurrentBranchID, HardwareCategory.OTHER);
            }

            /// <summary>
            /// Copies a device under a user-chosen name through
            /// ApplicationViewModel.ViewModel.CopyDevice, after the usual name loop. The loaded
            /// DeviceEntity is renamed before the call, and a failure shows CopyEntityError. With
            /// openConfigPage set, the page is looked up by the installation and ID held in that
            /// DeviceEntity after CopyDevice returns.
            /// </summary>
            public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
            {
                string viewName = GetCreateNewEntityMessage();
                string messageCopy = GetCopyEntityPrefix();

                GetNameViewModel viewModel = new GetNameViewModel();
                viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                viewModel.Message = viewName;
                viewModel.Name = entity.Name + " " + messageCopy;

                bool? isOk;

                do
                {
                    GetNameView getNameView = new GetNameView();
                    getNameView.DataContext = viewModel;
                    if (viewModel.Initialized == false)
                        getNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    isOk = VmsDialogs.ShowDialog(getNameView);
                    viewModel.UpdateConfiguration();
                }
                while (isOk == true && CheckName(viewModel.Name) == false);

                if (isOk == true)
                {
                    string deviceName = viewModel.Name;

                    long branchID = CurrentBranchID;

                    MethodResult<DeviceEntity> deviceEntity = CurrentEntityAgent.GetHeavyweightEntityByID<DeviceEntity>(entity.ID);

                    if (Error.OK == deviceEntity.Result)
                    {
                        deviceEntity.ReturnValue.Name = deviceName;
                        Error error = ApplicationViewModel.ViewModel.CopyDevice(deviceEntity.ReturnValue, deviceName);

                        if (error != Error.OK)
                        {
                            VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                            return;
                        }

                        if (openConfigPage)
                        {
                            var configLayer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(InstallationManager.GetLightweightEntity(deviceEntity.ReturnValue.InstallationID, deviceEntity.ReturnValue.ID));
                            if (configLayer != null)
                            {
                                error = configLayer.Init(InstallationManager.GetLightweightEntity(deviceEntity.ReturnValue.InstallationID, deviceEntity.ReturnValue.ID));

                                if (error == Error.OK)
                                {
                                    ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayer);
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Manages video servers. The branch is the single, non-flat root, multi-selection is
        /// enabled, and all actions use the HARDWARESERVERCONFIGUR rights. Deleting a server may
        /// release a generic DVR plugin slot, unlinks external PTZ camera pairs among its video
        /// sources and announces a VideoSourceDeleted event. Creation opens the new-hardware view,
        /// and copying opens the copy wizard but refuses archive systems.
        /// </summary>
        internal class VideoConfigurationConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            public override bool IsFlat
            {
                get { return false; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.HARDWARESERVERCONFIGURCREATE) && CurrentUserHasRight(RightType.HARDWARESERVERCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.HARDWARESERVERCONFIGURCREATE) && CurrentUserHasRight(RightType.HARDWARESERVERCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.HARDWARESERVERCONFIGURCREATE) && CurrentUserHasRight(RightType.HARDWARESERVERCONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                // This is the only visitor in this file with multi-selection enabled.
                get { return true; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.HARDWARESERVERCONFIGURDD) && CurrentUserHasRight(RightType.HARDWARESERVERCONFIGURDD); }
            }

            /// <summary>
            /// Loads the entity as a heavyweight tree first, passing an empty list and 2, because
            /// the plugin data and the child video sources are needed after the delete. For a
            /// generic DVR, the runtime module and its selected plugin must both be found, or false
            /// is returned before anything is deleted. A failed tree load skips all of this and
            /// goes straight to the base delete.
            /// </summary>
            public override bool DeleteEntity(LightweightEntity entity)
            {
                MethodResult<RuntimeGenericDVR> returnValue = null;
                GenericDVRPluginInfo plugin = null;
                MethodResult<SolneDor.BusinessLogic.HeavyweightEntity> methodResult = CurrentEntityAgent.GetHeavyweightEntitiesAsTree(entity.ID, new List<int>(), 2);
                if (methodResult.Result == Error.OK && methodResult.ReturnValue != null)
                {
                    SolneDor.BusinessLogic.HeavyweightEntity rootHE = methodResult.ReturnValue;
                    // Only generic DVR servers hold a plugin slot that has to be released. Other
                    // server types skip straight to the delete and the unlinking of PTZ cameras.
                    if (rootHE.Type == EntityType.HW_DVR_GENERIC)
                    {

                        VideoServerEntity videoServerEntity = rootHE as VideoServerEntity;

                        if (videoServerEntity == null)
                        {
                            ConfigurationTreeVisitorFactory.Log.Info("DeleteEntity", "Can't get Heavyweight for VideoServerEntity: " + rootHE);
                            return false;
                        }

                        // The runtime module is reached through the server's AdditionalREID.
                        returnValue = CurrentEntityAgent.GetHeavyweightEntityByID<RuntimeGenericDVR>(videoServerEntity.AdditionalREID);

                        if (returnValue.Result != Error.OK || returnValue.ReturnValue == null)
                        {
                            ConfigurationTreeVisitorFactory.Log.Info("DeleteEntity", "Can't get Heavyweight for DVRModule");
                            return false;
                        }

                        // The selected plugin is the AvailablePlugins entry whose PluginUUID
                        // equals SelectedPlugin. No match aborts the delete.
                        plugin = returnValue.ReturnValue.AvailablePlugins.Find(x => x.PluginUUID == returnValue.ReturnValue.SelectedPlugin);

                        if (plugin == null)
                        {
                            ConfigurationTreeVisitorFactory.Log.Info("CreateVideoServer", "Can't find the selected plugin. Configuration error. Check if all plugins are in the right plugin folder");
                            return false;
                        }
                    }
                }

                // The plugin counter and the PTZ links are changed only once the delete is
                // confirmed, so a declined delete leaves them.
                bool deleted = base.DeleteEntity(entity);
                // Keeps NumUsedDevices from going negative: a count of 3 becomes 2, and a count of
                // 0 stays 0. The whole module entity is then saved. A failed save is only logged,
                // because the delete has already happened.
                if (deleted && plugin != null)
                {
                    if (plugin.NumUsedDevices > 0)
                    {
                        plugin.NumUsedDevices--;
                    }

                    Error error = CurrentEntityAgent.SetEntity(returnValue.ReturnValue);
                    if (error != Error.OK)
                    {
                        ConfigurationTreeVisitorFactory.Log.Info("SetEntity", "Set Module Conf Entity failed: " + error);
                    }
                }
                // Clears PTZ links between this server's video sources and other cameras. If a
                // child camera A has ExternalPTZID B, B's ExternalPTZBackReference is set to 0. If
                // a child camera C has ExternalPTZBackReference D, both D's ExternalPTZID and D's
                // ExternalPTZBackReference are set to 0. Only direct Children of the loaded root
                // are checked, and SetEntity results are not inspected.
                if (deleted && methodResult.Result == Error.OK && methodResult.ReturnValue != null)
                {
                    foreach (SolneDor.BusinessLogic.HeavyweightEntity rootChildHE in methodResult.ReturnValue.Children)
                    {
                        if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_VIDEOSOURCE, rootChildHE.Type))
                        {
                            VideoSourceEntity videoSourceEntity = rootChildHE as VideoSourceEntity;
                            if (videoSourceEntity != null)
                            {
                                if (videoSourceEntity.ExternalPTZID != 0)
                                {
                                    MethodResult<VideoSourceEntity> result = CurrentEntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(videoSourceEntity.ExternalPTZID);
                                    if (result.Result == Error.OK && result.ReturnValue != null)
                                    {
                                        VideoSourceEntity ptzCameraEntity = result.ReturnValue;
                                        ptzCameraEntity.ExternalPTZBackReference = 0;
                                        CurrentEntityAgent.SetEntity(ptzCameraEntity);
                                    }
                                }
                                if (videoSourceEntity.ExternalPTZBackReference != 0)
                                {
                                    MethodResult<VideoSourceEntity> result = CurrentEntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(videoSourceEntity.ExternalPTZBackReference);
                                    if (result.Result == Error.OK && result.ReturnValue != null)
                                    {
                                        VideoSourceEntity inputCamera = result.ReturnValue;
                                        inputCamera.ExternalPTZBackReference = 0;
                                        inputCamera.ExternalPTZID = 0;
                                        CurrentEntityAgent.SetEntity(inputCamera);
                                    }
                                }
                            }
                        }
                    }
                }

                // The event is announced only after a successful delete, and the wait cursor is
                // reset on this path. A declined delete returns false without either.
                if (deleted)
                {
                    // Camera server chosen, send event
                    var installation = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID);
                    var evt = new SolneDor.BusinessLogic.HeavyweightEvents.VideoSourceDeleted()
                    {
                        InstallationID = CurrentEntityAgent.InstallationID,
                        EventID = CurrentEntityAgent.NextId,
                        Time = DateTime.Now,
                        CauseID = installation.AuthAgent.CurrentUserID,
                        SolneDorUser = installation.AuthAgent.GetUser(installation.AuthAgent.CurrentUserID).Name,
                        SourceID = entity.ID,
                        VideoSourceName = entity.Name,
                        IpAddress = EnvironmentUtils.GetIPAddress(),
                        ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName
                    };
                    installation.Announce(evt);
                    DelegateUtils.ResetWaitCursor();
                    return true;
                }
                return false;
            }

            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                yield return FindBranch();
            }

            public override void CreateNewEntity()
            {
                ApplicationViewModel.ViewModel.ShowNewHardwareView(CurrentBranchID, HardwareCategory.VIDEOSERVER);
            }

            /// <summary>
            /// Copies a server, or the server that owns the selected entity. A video server is
            /// loaded by its own ID, and anything else by its PhysicalParentID. Archive systems get
            /// a warning naming the entity instead of a copy. Other servers are renamed to the
            /// selected entity's name, a space and the copy prefix, then passed to
            /// ShowCopyHardwareWizardView, which performs the copy. A failed load does nothing.
            /// </summary>
            public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
            {
                string viewName = GetCreateNewEntityMessage();
                string messageCopy = GetCopyEntityPrefix();
                string newServerName = entity.Name + " " + messageCopy;
                long branchID = CurrentBranchID;

                MethodResult<VideoServerEntity> serverRet = entity.IsEqualOrSubtypeOf(EntityType.HW_VIDEOSERVER)
                    ? CurrentEntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(entity.ID)
                    : CurrentEntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(entity.PhysicalParentID);

                if (Error.OK == serverRet.Result)
                {
                    if (serverRet.ReturnValue.Type.Equals(EntityType.HW_DVR_ARCHIVE))
                    {
                        //copy Action on Archive Video System is not supported
                        string warningCopyNotSupported = string.Format(Resource1.WarningCopyEntityNotSupportedMessage, entity.Name);
                        // The message is formatted with the selected entity's name, and the
                        // description is formatted with the archive type text.
                        string warningCopyExplaination = string.Format(Resource1.WarningCopyEntityNotSupportedDescription, Resource1.WarningCopyEntityNotSupportedTypeArchive);
                        VmsDialogs.ShowWarning(warningCopyNotSupported, warningCopyExplaination, null);
                    }
                    else
                    {
                        serverRet.ReturnValue.Name = newServerName;
                        ApplicationViewModel.ViewModel.ShowCopyHardwareWizardView(serverRet.ReturnValue, newServerName);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the system configuration nodes of the branch: one root for each type in
        /// EntityTypeLists.System, plus one extra fixed entity on the root branch. Enumerating the
        /// roots also runs FixEventManager, which can move an entity in the configuration tree.
        /// IsSystemExclusiveControl is true exactly when the SYSTEMSYSTEMCONFIGURCREATE right
        /// combination is invalid.
        /// </summary>
        internal class SystemConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            /// <summary>
            /// Fixed entity IDs used by FixEventManager and FindRootModels. FixEventManager checks
            /// its lookups for null, but the RootBranchSystemEntityID lookup is yielded as it comes
            /// back.
            /// </summary>
            private const long EventManagerEntityID = 4;
            private const long EventManagerParentEntityID = 105;
            private const long RootBranchID = 0;
            private const long RootBranchSystemEntityID = 112;

            public override bool IsFlat
            {
                get { return true; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.SYSTEMSYSTEMCONFIGURCREATE) && CurrentUserHasRight(RightType.SYSTEMSYSTEMCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.SYSTEMSYSTEMCONFIGURCREATE) && CurrentUserHasRight(RightType.SYSTEMSYSTEMCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.SYSTEMSYSTEMCONFIGURCREATE) && CurrentUserHasRight(RightType.SYSTEMSYSTEMCONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.SYSTEMSYSTEMCONFIGURDD) && CurrentUserHasRight(RightType.SYSTEMSYSTEMCONFIGURDD); }
            }

            public override bool IsSystemExclusiveControl
            {
                // A negated rights check: true when EntityRightCombinationValid rejects
                // SYSTEMSYSTEMCONFIGURCREATE and false when it accepts it, whatever
                // CurrentUserHasRight would say.
                get { return !EntityRightCombinationValid(RightType.SYSTEMSYSTEMCONFIGURCREATE); }
            }

            /// <summary>
            /// Roots follow the order of EntityTypeLists.System, copied into a new list, with one
            /// FindChildOfType lookup under the TREE_CONFIGURATION_SYSTEM node for each type. Each
            /// lookup result is yielded as returned. FixEventManager runs once per enumeration,
            /// before the first root is yielded.
            /// </summary>
            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                var entityTypes = new List<EntityType>(EntityTypeLists.System);

                var system = FindChildOfType(FindBranch(), EntityType.TREE_CONFIGURATION_SYSTEM);
                if (system != null)
                {
                    FixEventManager();

                    foreach (EntityType entityType in entityTypes)
                    {
                        yield return FindChildOfType(system, entityType);
                    }
                }

                // The RootBranchSystemEntityID entity is appended when the current branch is
                // RootBranchID, even if that branch has no TREE_CONFIGURATION_SYSTEM node.
                if (CurrentBranchID == RootBranchID)
                {
                    yield return CurrentEntityAgent.GetLightweightEntity(RootBranchSystemEntityID);
                }

            }

            /// <summary>
            /// Moves the entity with ID EventManagerEntityID under EventManagerParentEntityID in
            /// the configuration tree when its logical parent differs. It does nothing when either
            /// entity is missing or the parent already matches.
            /// </summary>
            private void FixEventManager()
            {
                var eventMan = CurrentEntityAgent.GetLightweightEntity(EventManagerEntityID);
                var oldParent = CurrentEntityAgent.GetLightweightEntity(EventManagerParentEntityID);

                if (eventMan != null && oldParent != null && eventMan.LogicalParentID != oldParent.ID)
                {
                    CurrentEntityAgent.SetTreeLocation(TreeType.Configuration, eventMan, oldParent.ID);
                }
            }
        }

        /// <summary>
        /// Shows the server nodes: direct children of the branch, and children of its
        /// TREE_CONFIGURATION_SERVERS node, that match a type in EntityTypeLists.Server. It
        /// attaches WatchedEntityChildrenChanged to the branch's LogicalChildrenIDs so that changes
        /// directly under the branch are seen.
        /// </summary>
        internal class ServerConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
        {
            /// <summary>
            /// The branch whose LogicalChildrenIDs currently has WatchedEntityChildrenChanged
            /// attached, or null before the first full enumeration. It lets FindRootModels detach
            /// from the old branch before attaching to the new one, so the handler is not added
            /// twice.
            /// </summary>
            private LightweightEntity WatchedBranch;

            public override bool IsFlat
            {
                get { return true; }
            }

            public override bool IsCreateEnabled
            {
                get { return EntityRightCombinationValid(RightType.SYSTEMSERVERCONFIGURCREATE) && CurrentUserHasRight(RightType.SYSTEMSERVERCONFIGURCREATE); }
            }

            public override bool IsDeleteEnabled
            {
                get { return EntityRightCombinationValid(RightType.SYSTEMSERVERCONFIGURCREATE) && CurrentUserHasRight(RightType.SYSTEMSERVERCONFIGURCREATE); }
            }

            public override bool IsCopyEnabled
            {
                get { return EntityRightCombinationValid(RightType.SYSTEMSERVERCONFIGURCREATE) && CurrentUserHasRight(RightType.SYSTEMSERVERCONFIGURCREATE); }
            }

            public override bool IsMultiEnabled
            {
                get { return false; }
            }

            public override bool IsDragDropEnabled
            {
                get { return EntityRightCombinationValid(RightType.SYSTEMSERVERCONFIGURDD) && CurrentUserHasRight(RightType.SYSTEMSERVERCONFIGURDD); }
            }

            public override bool IsSystemExclusiveControl
            {
                // Same negated rights check as the system visitor, applied to
                // SYSTEMSERVERCONFIGURCREATE.
                get { return !EntityRightCombinationValid(RightType.SYSTEMSERVERCONFIGURCREATE); }
            }

            /// <summary>
            /// As an iterator, the detach runs when enumeration starts and the new attach only
            /// after the last root has been yielded. Callers must therefore enumerate the whole
            /// sequence for the branch to be watched again.
            /// </summary>
            protected override IEnumerable<LightweightEntity> FindRootModels()
            {
                var entityTypes = new List<EntityType>(EntityTypeLists.Server);

                if (WatchedBranch != null)
                {
                    WatchedBranch.LogicalChildrenIDs.CollectionChanged -= WatchedEntityChildrenChanged;
                }

                var branch = FindBranch();
                if (branch != null)
                {
                    foreach (var child in branch.GetLogicalChildren())
                    {
                        foreach (EntityType entityType in entityTypes)
                        {
                            if (child.IsEqualOrSubtypeOf(entityType))
                            {
                                yield return child;
                            }
                        }
                    }
                }

                // Looked up after the direct children of the branch have been yielded, using the
                // same branch value.
                var serverConfigItem = FindChildOfType(branch, EntityType.TREE_CONFIGURATION_SERVERS);
                if (serverConfigItem != null)
                {
                    foreach (var server in serverConfigItem.GetLogicalChildren())
                    {
                        foreach (EntityType entityType in entityTypes)
                        {
                            if (server.IsEqualOrSubtypeOf(entityType))
                            {
                                yield return server;
                            }
                        }
                    }
                }

                // Unlike the other visitors, the container is watched after its children have been
                // yielded rather than before.
                WatchEntity(serverConfigItem);
                WatchedBranch = branch;

                if (WatchedBranch != null)
                {
                    WatchedBranch.LogicalChildrenIDs.CollectionChanged += WatchedEntityChildrenChanged;
                }
            }
        }
    }
}
