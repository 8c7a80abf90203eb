/*
 * Maintains the buttons the current user may execute across installations. Global buttons are
 * always listed, while camera-bound buttons are listed only while the selected grid object's ID
 * equals their assigned camera. Installation, license, authorization and selected heavyweight
 * events all lead to UpdateButtons. It loads Button entities per installation on background tasks
 * and hands them to a dispatcher-thread callback, which rebuilds Elements from the two button
 * lists. Grid selection changes then swap only the camera-bound part through AddNonGlobalButtons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.Controls
{
    /// <summary>
    /// Viewmodel for the ButtonListView.
    /// </summary>
    public class ButtonListViewModel : AbstractEntityListViewModel<ButtonViewModel>
    {
        /// <summary>
        /// Used only for info-level messages about failed loads and failed cross-thread calls.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ButtonListViewModel));

        /// <summary>
        /// Marshals InstallationChanged, RemoveAllButtons and the load callback;
        /// AddNonGlobalButtons and IsLocalButton use DelegateUtils instead.
        /// </summary>
        private readonly IDispatcherWrapper _dispatcherWrapper;
        /// <summary>
        /// The current grid selection. Each rebuild re-adds camera-bound buttons for it, and it is
        /// cleared on a matching deselect or when its installation is removed.
        /// </summary>
        private HeavyweightEntity _selectedGridObject;

        /// <summary>
        /// Licensed buttons whose AssignCam is false. Any element whose ButtonEntity is not in this
        /// list counts as camera-bound and is dropped on every selection change.
        /// </summary>
        private readonly List<Button> _globalButtons = new List<Button>();
        /// <summary>
        /// Licensed buttons whose AssignCam is true, kept as a pool; only those whose AssignedCam
        /// matches the selected object become elements.
        /// </summary>
        private readonly List<Button> _nonGlobalButtons = new List<Button>();

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public ButtonListViewModel(IDispatcherWrapper dispatcherWrapper)
        {
            this._dispatcherWrapper = dispatcherWrapper;


            // These subscriptions add to the connection-state subscription made by the base
            // constructor, which has already run AddInstallation for each followed installation.
            InstallationManager.GetInstance().HeavyweightEventReceived += ButtonListViewModel_HeavyweightEventReceived;
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;
        }

        public override void Dispose()
        {
            // The base call drops the connection-state handler; the buttons are cleared after all
            // handlers are gone, so no reload can refill them.
            base.Dispose();
            InstallationManager.GetInstance().HeavyweightEventReceived -= ButtonListViewModel_HeavyweightEventReceived;
            InstallationManager.GetInstance().AuthorizationChanged -= InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged -= InstallationChanged;
            RemoveAllButtons();
        }

        /// <summary>
        /// Is called when a new license for the installation was recieved.
        /// </summary>
        /// <param name="installationID"></param>
        private void InstallationChanged(Guid installationID)
        {
            // License and authorization changes arrive here and are re-entered on the dispatcher
            // thread before the reload starts.
            if (!this._dispatcherWrapper.CheckAccess())
            {
                this._dispatcherWrapper.Invoke(
                    (Action<Guid>)this.InstallationChanged, installationID);

                return;
            }
            this.UpdateButtons();
        }

        /// <summary>
        /// Updates the buttons when a change to a button is recorded.
        /// </summary>
        /// <param name="obj">The event received from the heavyweightEvent.</param>
        private void ButtonListViewModel_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            bool updateNeeded = false;

            // Only Reboot, Rights and AuthChanged events are considered; any other type returns at
            // once.
            if (obj.Type != EventType.Reboot
                && obj.Type != EventType.Rights
                && obj.Type != EventType.AuthChanged)
            {
                return;
            }

            // Fire when type is rights and sourceID is a button
            if (obj.Type == EventType.Rights
                    && InstallationManager.GetEntityTypeOfEventSource(obj) == EntityType.Button
                    && InstallationManager.GetLightweightEntity(obj.InstallationID, obj.SourceID).CurrentUserHasRight(RightType.Execute))
            {
                updateNeeded = true;
            }

            // A Reboot whose source is a button the user may execute also forces a reload. An
            // AuthChanged event matches neither check and depends only on IsLocalButton.
            if (obj.Type == EventType.Reboot
                    && InstallationManager.GetEntityTypeOfEventSource(obj) == EntityType.Button
                    && InstallationManager.GetLightweightEntity(obj.InstallationID, obj.SourceID).CurrentUserHasRight(RightType.Execute))
            {
                updateNeeded = true;
            }

            // The || skips IsLocalButton, which may block on the dispatcher, once an earlier check
            // has already matched.
            updateNeeded = updateNeeded || IsLocalButton(obj.InstallationID, obj.SourceID);

            if (updateNeeded)
                UpdateButtons();
        }

        /// <summary>
        /// Adds and removes buttons when the active installation in the installation manager is changed.
        /// </summary>
        /// <param name="installationID">The ID of the new active installation.</param>
        protected override void AddInstallation(Guid installationID)
        {
            // The ID is ignored because UpdateButtons reloads buttons of every installation at
            // once.
            this.UpdateButtons();
        }

        protected override void RemoveInstallation(Guid installationID)
        {
            // The selection is dropped when its installation goes away, so the rebuild does not
            // re-add camera buttons for it.
            if (this._selectedGridObject != null && this._selectedGridObject.InstallationID.Equals(installationID))
            {
                this._selectedGridObject = null;
            }
            this.UpdateButtons();
        }

        private void UpdateButtons()
        {
            // A null result leaves the list as it is. A list with no executable button clears it;
            // for example, three buttons without the Execute right lead to RemoveAllButtons.
            List<LightweightEntity> entities = InstallationManager.GetLightweightEntitiesByType(EntityType.Button);
            if (entities != null)
            {
                List<LightweightEntity> executableEntities = entities.FindAll((LightweightEntity p) => p.CurrentUserHasRight(RightType.Execute));
                if (executableEntities.Count > 0)
                {
                    // The continuation is attached before Start and runs whether the task succeeds
                    // or faults; it runs off the dispatcher thread, so the callback marshals
                    // itself.
                    Task<List<Button>> task = new Task<List<Button>>(() => this.GetHeavyweightEntitiesWithTasks(executableEntities));
                    task.ContinueWith(new Action<Task<List<Button>>>(this.GetHeavyweightEntitiesWithTasksCallback));
                    task.Start();
                    return;
                }
                this.RemoveAllButtons();
            }
        }

        private void RemoveAllButtons()
        {
            // Re-enters on the dispatcher thread because Elements is bound to the view.
            if (!this._dispatcherWrapper.CheckAccess())
            {
                this._dispatcherWrapper.Invoke((Action)this.RemoveAllButtons);

                return;
            }
            // Clear all previous entities
            this.ClearAndDisposeElements();
            this._globalButtons.Clear();
            this._nonGlobalButtons.Clear();
        }

        /// <summary>
        /// The list is rebuilt from scratch on the dispatcher thread. On a faulted load only the
        /// exception type name is logged and the current Elements stay.
        /// </summary>
        private void GetHeavyweightEntitiesWithTasksCallback(Task<List<Button>> task)
        {
            if (!this._dispatcherWrapper.CheckAccess())
            {
                this._dispatcherWrapper.Invoke(
                    (Action<Task<List<Button>>>)this.GetHeavyweightEntitiesWithTasksCallback, task);

                return;

            }
            try
            {
                if (task.Exception != null)
                {
                    ButtonListViewModel.Log.Info("GetHeavyweightEntitiesWithTasksCallback", task.Exception.GetType().Name);

                    return;
                }
                List<Button> result = task.Result;
                // This runs inline here, because the callback is already on the dispatcher thread.
                RemoveAllButtons();

                foreach (Button b in result)
                {
                    // we need to re-check the license here because button access may have changed after the button list updated 
                    // (e. g. when a gesture button was deleted and a new license was applied)
                    if (InstallationManager.GetInstance().GetInstallation(b.InstallationID) != null && InstallationManager.GetInstance().GetInstallation(b.InstallationID).LicenseAgent.IsButtonLicensed(b))
                    {
                        // The name is prefixed with its installation before it is copied into the
                        // view model.
                        b.Name = InstallationManager.FormatNameWithInstallation(b.InstallationID, b.Name);

                        if (!b.AssignCam)
                        {
                            this._globalButtons.Add(b);
                        }
                        else
                        {
                            this._nonGlobalButtons.Add(b);
                        }
                    }
                }

                // Only this copy is sorted with ButtonComparer, so _globalButtons keeps load order
                // while Elements gets the sorted order.
                List<Button> globalButtons = new List<Button>();
                globalButtons.AddRange(this._globalButtons);

                globalButtons.Sort(new ButtonComparer());

                foreach (Button button in globalButtons)
                {
                    // Each element pairs the lightweight entity, which drives its text and image,
                    // with the heavyweight Button, which is used for actions and for the
                    // membership checks against _globalButtons.
                    ButtonViewModel buttonViewModel = new ButtonViewModel(InstallationManager.GetInstance().GetInstallation(button.InstallationID).EntityAgent.GetLightweightEntity(button.ID), ButtonHelper.GetInstance());
                    buttonViewModel.ButtonEntity = button;
                    buttonViewModel.Name = button.Name;
                    Elements.Add(buttonViewModel);
                }

                // With a selection, AddNonGlobalButtons also adds the camera-bound buttons for it;
                // without one, only global buttons are kept.
                if (this._selectedGridObject != null)
                {
                    this.AddNonGlobalButtons(this._selectedGridObject.InstallationID, this._selectedGridObject.ID);
                }
                else
                {
                    List<ButtonViewModel> buttonsToRemove = new List<ButtonViewModel>();
                    foreach (ButtonViewModel buttonViewModel in Elements)
                    {
                        if (!this._globalButtons.Contains(buttonViewModel.ButtonEntity))
                        {
                            buttonsToRemove.Add(buttonViewModel);
                        }
                    }
                    foreach (ButtonViewModel element in buttonsToRemove)
                    {
                        Elements.Remove(element);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("GetHeavyweightEntitiesWithTasksCallback", ex.Message);
            }
        }

        /// <summary>
        /// Runs on a background thread. For entities (A,1), (A,2) and (B,7), installations A and B
        /// get one task each, fetching [1,2] and [7]. An installation that is not found is logged
        /// and skipped.
        /// </summary>
        private List<Button> GetHeavyweightEntitiesWithTasks(List<LightweightEntity> entities)
        {
            List<Guid> installationIDs = new List<Guid>();
            foreach (LightweightEntity lightweightEntity in entities)
            {
                if (!installationIDs.Contains(lightweightEntity.InstallationID))
                {
                    installationIDs.Add(lightweightEntity.InstallationID);
                }
            }
            List<Task> tasks = new List<Task>();
            foreach (Guid installationID in installationIDs)
            {

                if (InstallationManager.GetInstance().GetInstallation(installationID) != null)
                {
                    IEntityAgent agent = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
                    // The foreach variable is fresh on each pass, so each lambda keeps its own
                    // installation. The ID list is built on this thread before its task starts.
                    List<long> idList = entities.FindAll((LightweightEntity ent) => ent.InstallationID == installationID).ConvertAll((LightweightEntity ent) => ent.ID);
                    // The installation ID is passed as the task state, so the log below can name
                    // it.
                    Task<MethodResult<List<HeavyweightEntity>>> task = new Task<MethodResult<List<HeavyweightEntity>>>((object obj) => ((IEntityRepository)agent).GetHeavyweightEntitiesByID(idList), installationID);
                    task.Start();
                    tasks.Add(task);
                }
                else
                {
                    ButtonListViewModel.Log.Info("GetHeavyweightEntitiesWithTasks", string.Format("Installation {0} has no EntitiyAgent", installationID));
                }
            }
            // If any task faults, WaitAll throws an AggregateException; the outer task then faults
            // and the callback keeps the old list.
            Task.WaitAll(tasks.ToArray());
            List<Button> buttons = new List<Button>();
            foreach (Task<MethodResult<List<HeavyweightEntity>>> finishedTask in tasks)
            {
                MethodResult<List<HeavyweightEntity>> result = finishedTask.Result;
                // A non-OK result is logged and skipped, so the other installations' buttons still
                // load.
                if (result.Result != Error.OK)
                {
                    ButtonListViewModel.Log.Info("GetHeavyweightEntitiesWithTasks", string.Format("Task for {0} returned: {1}", finishedTask.AsyncState, result.Result));
                }
                else
                {
                    // Each returned entity is cast to Button; an entity of another type throws and
                    // faults the whole load.
                    buttons.AddRange(result.ReturnValue.ConvertAll(delegate (HeavyweightEntity e)
                    {
                        return (Button)e;
                    }));
                }
            }
            return buttons;
        }

        /// <summary>
        /// Is called when a object in the export grid is selected.
        /// </summary>
        /// <param name="entity">The grid object that was selected.</param>
        public void GridObjectSelected(HeavyweightEntity entity)
        {
            // A null entity is ignored; any other entity replaces the selection.
            if (entity != null)
            {
                this._selectedGridObject = entity;
                AddNonGlobalButtons(entity.InstallationID, entity.ID);
            }
        }

        /// <summary>
        /// Is called when a object in the export grid is free.
        /// </summary>
        /// <param name="entity">The grid object that was deselected.</param>
        public void GridObjectDeselected(HeavyweightEntity entity)
        {
            // A deselect is honored only when both ID and installation match the current
            // selection, so a late deselect of an older object leaves a newer selection in place.
            if (entity != null && this._selectedGridObject != null && this._selectedGridObject.ID == entity.ID && this._selectedGridObject.InstallationID.Equals(entity.InstallationID))
            {
                // Passing ID -1 skips the adding step in AddNonGlobalButtons, so only the removal
                // takes effect.
                this._selectedGridObject = null;

                // Remove all local triggers when the gridobject changes.
                this.AddNonGlobalButtons(Guid.Empty, -1L);
            }
        }

        /// <summary>
        /// Elements keeps every global button, and for ID &gt; 0 it also gets the pooled buttons
        /// matching both installation and camera. With camera 42 in installation A, a button bound
        /// to 42 in A is added, while one bound to 42 in B is not.
        /// </summary>
        private void AddNonGlobalButtons(Guid installationID, long id)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(() =>
                    AddNonGlobalButtons(installationID, id)
                ));
                return;
            }

            // Remove all local non global buttons when the gridobject changes.
            // When it is deselected, we do not need to add any buttons so the list should stay empty.
            List<ButtonViewModel> buttonsToRemove = new List<ButtonViewModel>();
            foreach (ButtonViewModel buttonViewModel in Elements)
            {
                if (!this._globalButtons.Contains(buttonViewModel.ButtonEntity))
                {
                    buttonsToRemove.Add(buttonViewModel);
                }
            }
            foreach (ButtonViewModel element in buttonsToRemove)
            {
                Elements.Remove(element);
            }

            // If a camera is selected we add all buttons that have this camera selected.
            if (id > 0L)
            {
                foreach (Button button in this._nonGlobalButtons)
                {
                    if (button.InstallationID.Equals(installationID) && button.AssignedCam == id)
                    {
                        // The lightweight entity is taken through InstallationManager here, while
                        // the rebuild fetches it from the installation's EntityAgent.
                        ButtonViewModel buttonViewModel = new ButtonViewModel(InstallationManager.GetLightweightEntity(button.InstallationID, button.ID), ButtonHelper.GetInstance());
                        buttonViewModel.ButtonEntity = button;
                        buttonViewModel.Name = button.Name;
                        Elements.Add(buttonViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Called from the event thread and answered through a blocking Invoke; a null reply or a
        /// NullReferenceException counts as false.
        /// </summary>
        private bool IsLocalButton(Guid installationID, long id)
        {
            if (!DelegateUtils.CheckAccess())
            {
                try
                {
                    return (bool)(DelegateUtils.Invoke(new Func<Guid, long, bool>(this.IsLocalButton), installationID, id) ?? false);
                }
                catch (NullReferenceException ex)
                {
                    Log.Info("IsLocalButton", "NullReferenceException in Invoke: " + ex.Source);
                    return false;
                }
            }

            // Negative IDs never count as local buttons.
            if (id < 0L)
            {
                return false;
            }

            // An unknown installation yields -1. A Button type means true, and any other known
            // type means false.
            EntityType entityType = (EntityType)((InstallationManager.GetInstance().GetInstallation(installationID) != null) ? (long)InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetEntityTypeOfEventSource(id) : (-1L));
            if (entityType == EntityType.Button)
            {
                return true;
            }
            if (entityType != (EntityType)((long)(-1)))
            {
                return false;
            }
            // Only when the type is -1 does the answer come from the shown elements, matching both
            // button ID and installation.
            foreach (ButtonViewModel buttonViewModel in Elements)
            {
                if (buttonViewModel.ButtonEntity.ID == id && buttonViewModel.ButtonEntity.InstallationID == installationID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
