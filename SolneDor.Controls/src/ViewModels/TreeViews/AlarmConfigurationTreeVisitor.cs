/*
 * Drives the flat alarm list in configuration mode, whose rows are the logical children of the
 * branch's motion alarm center. Creating and copying both loop a name dialog until the user
 * cancels or picks a name unique among motion alarms. Both remember in _startWizard whether the
 * dialog's wizard option was chosen. Creation runs on a background task whose continuation,
 * CreateNewEntityCallback, moves back to the dispatcher, reads that flag, optionally runs the
 * alarm wizard, waits for the new entity to load and opens its configuration page. Copying either
 * runs the copy wizard over affected cameras or adds a renamed duplicate directly.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using CopyAlarmInfo = SolneDor.BusinessLogic.CopyAlarmInfo;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    class AlarmConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        /// <summary>
        /// Set from the name dialog by CreateNewEntity and CopyEntity and read later by
        /// CreateNewEntityCallback, so it holds the choice from the most recent dialog at the
        /// moment the background creation finishes.
        /// </summary>
        private bool _startWizard;

        #region TreeBehaviourProperties

        public override bool IsFlat
        {
            get
            {
                return true;
            }
        }

        public override bool IsCreateEnabled
        {
            get
            {
                return EntityRightCombinationValid(RightUtils.RIGHT_ALARM_INIT) &&
                       CurrentUserHasRight(RightUtils.RIGHT_ALARM_INIT);
            }
        }

        public override bool IsDeleteEnabled
        {
            get
            {
                return EntityRightCombinationValid(RightUtils.RIGHT_ALARM_INIT) &&
                       CurrentUserHasRight(RightUtils.RIGHT_ALARM_INIT);
            }
        }

        public override bool IsCopyEnabled
        {
            get
            {
                return EntityRightCombinationValid(RightUtils.RIGHT_ALARM_INIT) &&
                       CurrentUserHasRight(RightUtils.RIGHT_ALARM_INIT);
            }
        }

        public override bool IsMultiEnabled
        {
            get
            {
                return false;
            }
        }

        public override bool IsDragDropEnabled
        {
            get
            {
                // Drag-and-drop uses its own right, while create, delete and copy all use the
                // alarm-init right.
                return EntityRightCombinationValid(RightUtils.RIGHT_ALARM_INIT_ACCESS) &&
                       CurrentUserHasRight(RightUtils.RIGHT_ALARM_INIT_ACCESS);
            }
        }

        #endregion

        #region Protected methods

        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            // When the branch has no motion alarm center the sequence is empty. Because this is an
            // iterator, WatchEntity runs only once the caller starts enumerating the roots.
            LightweightEntity alarmCenter = this.FindChildOfType(this.FindBranch(), EntityType.MotionAlarmCenter);
            if (alarmCenter != null)
            {
                this.WatchEntity(alarmCenter);
                foreach (var entity in alarmCenter.GetLogicalChildren())
                {
                    yield return entity;
                }
            }
        }

        public override void CreateNewEntity()
        {
            var name = GetCreateNewEntityMessage();
            var defaultName = GetNewEntityDefaulName();
            var newType = GetNewEntityType();

            var model = new GetNameViewModel();
            model.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            model.Message = name;
            model.Name = defaultName;

            bool? result;
            // Repeats while the user confirms a name that CheckName rejects; a cancelled or closed
            // dialog (false or null) ends the loop at once. The model is reused, so the last typed
            // name reappears each round.
            do
            {
                // Reset each round so a cancelled dialog cannot leave an earlier wizard choice
                // behind.
                this._startWizard = false;
                var view = new GetAlarmNameView();
                view.DataContext = model;
                if (!model.Initialized)
                {
                    view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                result = VmsDialogs.ShowDialog(view);
                // Called after every close, whether confirmed or not.
                model.UpdateConfiguration();
                this._startWizard = view.Wizard;
            }
            while (result.HasValue && result.Value && !this.CheckName(model.Name));

            if (result.HasValue && result.Value)
            {
                string uiName = model.Name;
                var branchID = this.CurrentBranchID;
                // The wait cursor set here is cleared by CreateNewEntityCallback on both the
                // success and the failure path.
                DelegateUtils.SetWaitCursor();

                // The continuation is attached before Start, so CreateNewEntityCallback runs once
                // creation finishes, possibly off the UI thread, which is why it checks the
                // dispatcher.
                var task = new Task<MethodResult<long>>(() => CurrentEntityAgent.CreateEntity(branchID, newType, uiName));
                task.ContinueWith(CreateNewEntityCallback);
                task.Start();
            }
        }

        protected override void CreateNewEntityCallback(Task<MethodResult<long>> task)
        {
            // Re-enters itself through the dispatcher when called off the UI thread and returns,
            // so the rest of the method always runs on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<MethodResult<long>>>(CreateNewEntityCallback), task);
                return;
            }

            DelegateUtils.ResetWaitCursor();
            MethodResult<long> result = task.Result;
            if (result.Result != Error.OK)
            {
                // Show error
                VmsDialogs.ShowError(Resource1.AddEntityError, string.Empty, result.Result);
                return;
            }

            Error error = result.Result;

            // entity exists !
            ThreadUtils.SleepAfterCreateNewEntity();

            // With the wizard chosen, the new alarm is loaded and passed through the new-alarm
            // wizard. A null result means the wizard was abandoned, so the created entity is
            // deleted again and nothing is opened. If the alarm cannot be loaded, the wizard is
            // skipped and error stays OK.
            if (this._startWizard)
            {
                MethodResult<Alarm> alarmResult =
                    InstallationManager.GetInstance().GetInstallation(this.CurrentInstallationID).EntityAgent
                        .GetHeavyweightEntityByID<Alarm>(result.ReturnValue);

                if (alarmResult.Result == Error.OK)
                {
                    Alarm alarm = alarmResult.ReturnValue;

                    alarm = ApplicationViewModel.ViewModel.ShowNewAlarmWizardView(alarm);


                    if (alarm == null)
                    {
                        InstallationManager.GetInstance().GetInstallation(this.CurrentInstallationID).EntityAgent
                                .DeleteEntity(result.ReturnValue);
                        return;
                    }


                    // The wizard's edited alarm is saved back, and this error decides below
                    // whether the configuration page is opened.
                    error = InstallationManager.GetInstance().GetInstallation(this.CurrentInstallationID).EntityAgent
                        .SetEntity(alarm);

                    if (error != Error.OK)
                    {
                        VmsDialogs.ShowError(Resource1.AddEntityError, string.Empty, error);
                    }
                }
            }

            if (error == Error.OK)
            {
                MethodResult<HeavyweightEntity> heavyweightResult =
                    InstallationManager.GetInstance().GetInstallation(this.CurrentInstallationID).EntityAgent
                        .GetHeavyweightEntityByID<HeavyweightEntity>(result.ReturnValue);

                // Polls until the heavyweight entity is found. Each retry sleeps first, and after
                // the eighth retry the loop logs and gives up, so at most nine lookups are made,
                // the first at once. Giving up skips opening the configuration page without
                // showing a dialog.
                int i = 0;
                bool errorShown = false;
                while (heavyweightResult.ReturnValue == null)
                {
                    ThreadUtils.SleepAfterCreateNewEntity();

                    heavyweightResult = InstallationManager.GetInstance().GetInstallation(this.CurrentInstallationID)
                                                   .EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(result.ReturnValue);
                    ++i;
                    if (i >= 8)
                    {
                        Log.Error("CreateNewEntityCallback", "Could not load HeavyweightEntity after it was created, maybe Sub Core was synchronized to late");
                        errorShown = true;
                        break;
                    }
                }

                if (!errorShown)
                {
                    // The page opens only when both the lightweight entity and a matching config
                    // layer view model exist; only an Init failure is reported to the user.
                    LightweightEntity entity = InstallationManager.GetLightweightEntity(this.CurrentInstallationID, result.ReturnValue);
                    if (entity != null)
                    {
                        ViewModels.Configuration.ConfigLayerViewModel alarmConfigModel = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(entity);

                        if (alarmConfigModel != null)
                        {
                            error = alarmConfigModel.Init(entity);
                            if (error == Error.OK)
                            {
                                ApplicationViewModel.ViewModel.AddConfigLayerViewModel(alarmConfigModel);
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
        /// Uses the same name loop as CreateNewEntity but proposes the source name, a space and the
        /// copy prefix, for example "Entrance" followed by " " and the prefix.
        /// </summary>
        public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
        {
            var message = GetCreateNewEntityMessage();
            var prefix = GetCopyEntityPrefix();

            GetNameViewModel model = new GetNameViewModel();
            model.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            model.Message = message;
            model.Name = entity.Name + " " + prefix;
            bool? result;
            do
            {
                this._startWizard = false;
                GetAlarmNameView view = new GetAlarmNameView();
                view.DataContext = model;
                if (!model.Initialized)
                {
                    view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                result = VmsDialogs.ShowDialog(view);
                model.UpdateConfiguration();
                this._startWizard = view.Wizard;
            }
            while (result.HasValue && result.Value && !this.CheckName(model.Name));

            if (result.HasValue && result.Value)
            {
                string uiName = model.Name;

                // The source alarm is reloaded as a heavyweight entity and changed in place for
                // the copy; if that load fails nothing happens and no error is shown.
                MethodResult<Alarm> alarmResult =
                    this.CurrentEntityAgent.GetHeavyweightEntityByID<Alarm>(entity.ID);

                if (alarmResult.Result == Error.OK)
                {
                    if (this._startWizard)
                    {
                        alarmResult.ReturnValue.Name = uiName;

                        CopyAlarmInfo info = ApplicationViewModel.ViewModel.ShowCopyAlarmWizardView(alarmResult.ReturnValue);

                        // A null info or an empty camera list ends the copy with nothing done.
                        if (info != null && info.AffectedCameras.Count > 0)
                        {
                            foreach (LightweightEntity cam in info.AffectedCameras)
                            {
                                // Each per-camera name is the prefix joined to the camera's
                                // localized name by " - " (prefix "Night" and camera "Lobby" give
                                // "Night - Lobby"), and all of them must be unique before anything
                                // is copied. The first clash shows an error and stops the whole
                                // copy.
                                if (!CheckName(info.Prefix + " - " + cam.LocalizedName))
                                {
                                    VmsDialogs.ShowError(Resource1.AddEntityNameNotUniqueAlarm,
                                                         string.Empty, Error.Unknown);
                                    this._startWizard = false;
                                    return;
                                }
                            }
                            // The wait view returns the names of cameras whose copy failed, and
                            // only a non-empty list brings up the report.
                            List<string> failedCams = ApplicationViewModel.ViewModel.ShowCopyAlarmWizardWaitView(info);

                            if (failedCams.Count > 0)
                            {
                                ApplicationViewModel.ViewModel.ShowCopyAlarmWizardReportView(failedCams);
                            }
                        }
                    }

                    else
                    {
                        alarmResult.ReturnValue.Name = uiName;
                        // The loaded alarm gets a fresh ID from NextId along with the chosen name.
                        // It is then added under the source's logical parent without a physical
                        // parent.
                        alarmResult.ReturnValue.ID = this.CurrentEntityAgent.NextId;

                        Error error = this.CurrentEntityAgent.AddEntityWithoutPhysicalParent(alarmResult.ReturnValue, entity.LogicalParentID);
                        if (error != Error.OK)
                        {
                            VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                            return;
                        }

                        // openConfigPage is honoured only on this non-wizard path. The new entity
                        // is looked up by installation and ID, and an Init failure here is ignored
                        // without a dialog.
                        if (openConfigPage)
                        {
                            ViewModels.Configuration.ConfigLayerViewModel control = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(InstallationManager.GetLightweightEntity(alarmResult.ReturnValue.InstallationID, alarmResult.ReturnValue.ID));
                            if (control != null)
                            {
                                error = control.Init(InstallationManager.GetLightweightEntity(alarmResult.ReturnValue.InstallationID, alarmResult.ReturnValue.ID));
                                if (error == Error.OK)
                                {
                                    ApplicationViewModel.ViewModel.AddConfigLayerViewModel(control);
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

        /// <summary>
        /// Uniqueness is checked only against motion alarms, the same type that GetNewEntityType
        /// creates.
        /// </summary>
        protected override bool CheckName(string proposedNewName)
        {
            return this.CheckUniqueNameForType(proposedNewName, EntityType.MotionAlarm);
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
            return EntityType.MotionAlarm;
        }

        #endregion
    }
}
