/*
 * Drives the configuration layer for an LPR VCA channel: it loads the channel entity and builds a
 * page tree with a common page, then one page per lane with a child page for each of that lane's
 * lists. Init can start from a lane, in which case it works on the lane's logical parent. Storing
 * runs the base store, then reconciles each lane's list triggers against the loaded entity's
 * children, saves all lanes in one batch and reloads the entity. The apply and save callbacks then
 * weigh both the returned error and the per-lane save errors to decide whether to show
 * notifications or finish. OnAddList prompts for a name and adds a new list page under the
 * matching lane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ImageResources;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.LPR {
    public class LPRVcaConfigLayerViewModel : ConfigLayerViewModel, ILPRVcaConfigLayerViewModel {
        private ConfigLayerNodeEntry _channelConfigurationNode;
        private ConfigLayerNodeEntry _laneConfigurationNode;
        /// <summary>
        /// Per-lane failures from the last StoreLanes, cleared when it starts. The callbacks treat
        /// any entry as a failed store even when the overall error is OK.
        /// </summary>
        private List<Error> _errorsDuringSaveLanes = new List<Error>();
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LPRVcaConfigLayerViewModel));

        /// <summary>
        /// Rebuilt on every access by filtering the channel's children by lane type and casting
        /// them, so repeated reads produce new lists.
        /// </summary>
        private List<LprVcaLane> Lanes
        {
            get
            {
                return Channel.Children.FindAll(a => a.Type == LprVcaLane.TYPE).ConvertAll(t => (LprVcaLane)t);
            }
        }
        /// <summary>
        /// The cast throws InvalidCastException if the loaded entity is not an LprVcaChannel.
        /// </summary>
        private LprVcaChannel Channel
        {
            get
            {
                return (LprVcaChannel)HeavyweightEntity;
            }
        }

        public LPRVcaConfigLayerViewModel()
            : base(null)
        {
        }

        public override Error Init(LightweightEntity callingEntity)
        {
            var lightweightEntity = callingEntity;
            // A lane is not edited on its own here; the layer resolves to the lane's logical
            // parent so that the whole channel and all its lanes are configured together.
            if (callingEntity.IsEqualOrSubtypeOf(LprVcaLane.TYPE))
            {
                lightweightEntity = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent?.GetLightweightEntity(callingEntity.LogicalParentID);
            }
            LightweightEntity = lightweightEntity;
            InitCommands();

            // The entity must load before CreateConfigPages, because the Lanes property reads the
            // children of HeavyweightEntity.
            var heavyweightResult = LoadHeavyweightEntity();
            if (heavyweightResult.Result != Error.OK)
            {
                Log.Info("Init", "Entity=" + lightweightEntity, "Could not load HeavyweightEntity: " + heavyweightResult.Result);
                return heavyweightResult.Result;
            }
            HeavyweightEntityProperty = heavyweightResult.ReturnValue;

            DisplayName = LightweightEntity.LocalizedName;
            DisplayImage = new ImageIdentifier(LightweightEntity.InstallationID, LightweightEntity.MediaID, 16);

            // A fresh root on each Init means a re-init from Apply_Callback rebuilds the tree
            // instead of appending to the old one.
            ConfigPagesTreeRoot = new ConfigLayerNodeEntry(LightweightEntity.LocalizedName)
            {
                Level = 1
            };

            CreateConfigPages();

            if (EventAgent != null)
            {
                // Removing before adding keeps exactly one handler registered when Init runs more
                // than once.
                EventAgent.HeavyweightEventReceived -= OnEntityEvent;
                EventAgent.HeavyweightEventReceived += OnEntityEvent;
            }

            var result = Error.OK;
            // Pages keep initializing after a failure, but only the first non-OK result is kept
            // and returned. An exception from any page aborts Init with UNKNOWN_EXCEPTION.
            foreach (var configViewModel in ConfigPages)
            {
                try
                {
                    if (result == Error.OK)
                    {
                        configViewModel.ConfigLayerViewModel = this;
                        configViewModel.Init(EntityAgent, out result);
                    }
                    else
                    {
                        configViewModel.Init(EntityAgent, out var internalResult);
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Init", "Exception occurred. " + e.Message);
                    Log.Error("Init", e.StackTrace);
                    return new Error(ErrorCode.UNKNOWN_EXCEPTION);
                }
            }


            try
            {
                UpdateViewModelsInPages(true);
            }
            catch (Exception ex)
            {
                Log.Error("Init", "Exception occured. " + ex.Message);
                Log.Error("Init", ex.StackTrace);
                return new Error(ErrorCode.UNKNOWN_EXCEPTION);
            }

            // Selecting the first node makes a page visible as soon as the layer opens.
            if (ConfigLayerNodes.Count > 0)
            {
                ConfigLayerNodes[0].IsSelected = true;
            }

            UpdateRights();

            // Authorization and license changes are both routed to InstallationChanged.
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;

            return result;
        }

        /// <summary>
        /// The common node goes first. The lane heading is added only when the channel has at least
        /// one lane. Each lane page is appended at the end (index -1) with its lists as child
        /// pages. ListRemoved is wired only for list pages whose insertion returned a node.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            var generalConfigPageViewModel = new LPRVcaGeneralConfigPageViewModel();
            _channelConfigurationNode = new ConfigLayerNodeEntry(Resource1.Common)
            {
                ConfigPageViewModel = generalConfigPageViewModel
            };
            ConfigPagesTreeRoot.AddChild(_channelConfigurationNode);

            _laneConfigurationNode = new ConfigLayerNodeEntry(Resource1.LPR_ConfigLayer_HeadingLaneConfiguration);

            if (Lanes.Count > 0)
            {
                ConfigPagesTreeRoot.AddChild(_laneConfigurationNode);
                foreach (var vcalane in Lanes)
                {
                    var vcaLane = vcalane;
                    var lprVcaLaneConfigPageViewModel = new LPRVcaLaneConfigPageViewModel(vcaLane, new DefaultDialogService(), EntityAgent);
                    var node = InsertConfigPage(_laneConfigurationNode, -1, lprVcaLaneConfigPageViewModel);
                    if (node != null)
                    {
                        foreach (var list in lprVcaLaneConfigPageViewModel.Lane.Lists)
                        {
                            var addList = new LPRLaneConfigPageListViewModel(list) { ConfigLayerViewModel = this };
                            if (InsertConfigPage(node, -1, addList) != null)
                            {
                                list.ListRemoved += lprVcaLaneConfigPageViewModel.ListRemovedHandler;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The tuple is ordered read, write, all.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.LPRChannel_Read, RightType.LPRChannel_Write, RightType.LPRChannel_All);
        }

        #region Buttons

        /// <summary>
        /// Pages are updated on the UI thread. Invoke blocks the caller until every page has pushed
        /// its edits into the entity.
        /// </summary>
        protected override void UpdateEntity()
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(UpdateEntity);
                return;
            }

            foreach (var conPage in ConfigPages)
            {
                conPage.UpdateEntity(null);
            }
        }

        /// <summary>
        /// The order matters. Trigger reconciliation compares against the children of the currently
        /// loaded entity, so it has to run before UpdateHeavyweightEntiy replaces that entity. Only
        /// ErrorException is turned into a returned error; other exceptions propagate.
        /// </summary>
        protected override Error StoreConfiguration()
        {
            var error = base.StoreConfiguration();
            if (error != Error.OK)
            {
                return error;
            }

            try
            {
                UpdateLaneListTriggers();
                StoreLanes();
                UpdateHeavyweightEntiy();
            }
            catch (ErrorException errorException)
            {
                Log.Error("StoreConfiguration", $"Failed to update lane triggers or store lanes with error: {errorException.Error}");
                error = errorException.Error;
            }

            return error;
        }

        /// <summary>
        /// Lanes come from the lane pages, not from the channel. With no lane pages the entity
        /// agent is never called. If the whole call fails, an exception is thrown. Otherwise each
        /// non-OK per-entity code is collected: with three lanes where one fails, the list holds
        /// one entry and StoreConfiguration still returns OK.
        /// </summary>
        private void StoreLanes()
        {
            _errorsDuringSaveLanes.Clear();
            var lanes = ConfigPages.OfType<LPRVcaLaneConfigPageViewModel>().Select(page => page.Lane).ToList();
            if (!lanes.Any())
            {
                return;
            }

            var setEntitiesResult = EntityAgent.SetEntities(lanes);
            if (setEntitiesResult.Result != Error.OK)
            {
                throw new ErrorException(setEntitiesResult.Result);
            }
            foreach (var setEntitiesResultTuple in setEntitiesResult.ReturnValue.Results)
            {
                var result = new Error(setEntitiesResultTuple.Item2);
                if (result != Error.OK)
                {
                    _errorsDuringSaveLanes.Add(result);
                }
            }
        }

        /// <summary>
        /// Diffs each lane's lists against its stored trigger children. Example: the page holds
        /// triggers {5, 7} and the store holds {7, 9}, so 5 is added, 7 is renamed only if its name
        /// differs, and 9 is deleted.
        /// </summary>
        private void UpdateLaneListTriggers()
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(UpdateLaneListTriggers);
                return;
            }

            foreach (var viewModel in ConfigPages)
            {
                if (!(viewModel is LPRVcaLaneConfigPageViewModel laneViewModel))
                {
                    continue;
                }

                var laneId = laneViewModel.Lane.ID;

                // Keyed by TriggerID; a duplicate ID makes ToDictionary throw ArgumentException.
                var laneTriggers = laneViewModel.Lane.Lists.ToDictionary(entity => entity.TriggerID);
                // Only TriggerEntity children of the list type take part, so other children of the
                // lane are never deleted. If the lane child has null Children, the empty fallback
                // turns every page list into an addition.
                var originalLaneTriggers = HeavyweightEntity.Children.First(entity => entity.ID == laneId)?.Children
                    .Where(entity => entity is TriggerEntity && entity.Type == LicensePlateGroupList.TYPE).ToDictionary(entity => entity.ID) ?? new Dictionary<long, HeavyweightEntity>();

                var triggersToAdd = new List<LicensePlateGroupList>();
                var triggersToUpdate = new List<LicensePlateGroupList>();
                var triggersToDelete = new List<long>();

                foreach (var triggerId in laneTriggers.Keys)
                {
                    if (originalLaneTriggers.ContainsKey(triggerId))
                    {
                        triggersToUpdate.Add(laneTriggers[triggerId]);
                    }
                    else
                    {
                        triggersToAdd.Add(laneTriggers[triggerId]);
                    }
                }

                foreach (var triggerId in originalLaneTriggers.Keys)
                {
                    if (!laneTriggers.ContainsKey(triggerId))
                    {
                        triggersToDelete.Add(triggerId);
                    }
                }

                // The order is add, rename, delete. The first failure throws and leaves the
                // remaining lanes untouched.
                CreateNewLicensePlateInListTriggers(triggersToAdd, laneId);
                UpdateLicensePlateInListTriggerWithUnmatchingNames(triggersToUpdate, laneTriggers, originalLaneTriggers);
                DeleteUnusedLicensePlateInListTriggers(triggersToDelete);
            }
        }

        /// <summary>
        /// Reloads after storing so that later diffs and callbacks see the stored state.
        /// </summary>
        private void UpdateHeavyweightEntiy()
        {
            var heavyweightResult = LoadHeavyweightEntity();
            if (heavyweightResult.Result != Error.OK)
            {
                throw new ErrorException(heavyweightResult.Result);
            }
            HeavyweightEntityProperty = heavyweightResult.ReturnValue;
        }

        /// <summary>
        /// Deletes one at a time. A failure throws immediately, and deletions already made stay in
        /// effect.
        /// </summary>
        private void DeleteUnusedLicensePlateInListTriggers(List<long> triggersToDelete)
        {
            foreach (var triggerId in triggersToDelete)
            {
                var error = EntityAgent.DeleteEntity(triggerId);
                if (error != Error.OK)
                {
                    throw new ErrorException(error);
                }
            }
        }

        /// <summary>
        /// Only triggers whose page name differs from the stored name are sent, as (id, new name)
        /// pairs in a single SetNames call. With no differences, nothing is sent.
        /// </summary>
        private void UpdateLicensePlateInListTriggerWithUnmatchingNames(List<LicensePlateGroupList> triggersToUpdate, Dictionary<long, LicensePlateGroupList> laneTriggers, Dictionary<long, HeavyweightEntity> originalLaneTriggers)
        {
            var unmatchingItems = triggersToUpdate.Where(list => laneTriggers[list.TriggerID].Name != originalLaneTriggers[list.TriggerID].Name).Select(list => Tuple.Create(list.TriggerID, list.Name)).ToList();

            if (!unmatchingItems.Any())
            {
                return;
            }

            var changeNameResult = (Error)EntityAgent.SetNames(unmatchingItems);
            if (changeNameResult != Error.OK)
            {
                throw new ErrorException(changeNameResult);
            }
        }

        /// <summary>
        /// Each new list becomes a TriggerEntity of the list type with TriggerHandler as its
        /// handler type, placed under laneId. All of them go in one AddEntities call, which is
        /// skipped when the list is empty.
        /// </summary>
        private void CreateNewLicensePlateInListTriggers(List<LicensePlateGroupList> triggersToAdd, long laneId)
        {
            var addList = new List<Tuple<HeavyweightEntity, long, long, long, long>>(triggersToAdd.Select(list => new Tuple<HeavyweightEntity, long, long, long, long>(new TriggerEntity(list.TriggerID, list.Name, LicensePlateGroupList.TYPE, TriggerHandler.TYPE), laneId, -1, laneId, -1)).ToList());
            if (!addList.Any())
            {
                return;
            }

            var addListResult = (Error)EntityAgent.AddEntities(addList);
            if (addListResult != Error.OK)
            {
                throw new ErrorException(addListResult);
            }
        }

        /// <summary>
        /// A failure is either a non-OK error or any collected lane error. In that case IsModified
        /// stays true so the user can apply again. On success, a pending re-init runs once and its
        /// flag is then cleared.
        /// </summary>
        protected override void Apply_Callback(Error error)
        {
            var methodInfo = $"[{GetName()}.apply_Callback]";
            Log.Debug(methodInfo, " " + error);

            EnableButtons();
            if (error != Error.OK || _errorsDuringSaveLanes.Any())
            {
                DelegateUtils.ResetWaitCursor();
                ShowNotifications(error);
                IsModified = true;
            }
            else
            {
                Log.Debug(methodInfo, " else");
                EntityUpdated();
                DelegateUtils.ResetWaitCursor();

                if (ReInitOnApply)
                {
                    Init(LightweightEntity);
                    ReInitOnApply = false;
                }
            }
        }

        /// <summary>
        /// The callback is re-posted to the UI thread with Invoke. When the error is
        /// APPLY_CONFIGURATION_FAILED, no notification is shown and IsModified is left as it is. If
        /// the error is OK but lanes failed, the code is not that value, so notifications are
        /// shown. On success the layer is closed.
        /// </summary>
        protected override void Save_Callback(Error error)
        {
            var methodInfo = $"[{GetName()}.ok_Callback]";
            Log.Debug(methodInfo, " " + error);

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action<Error>(Save_Callback), error);
                return;
            }

            EnableButtons();
            if (error != Error.OK || _errorsDuringSaveLanes.Any())
            {
                DelegateUtils.ResetWaitCursor();
                if (error.Code != ErrorCode.APPLY_CONFIGURATION_FAILED)
                {
                    ShowNotifications(error);
                    IsModified = true;
                }
            }
            else
            {
                Log.Debug(methodInfo, " else");
                DelegateUtils.ResetWaitCursor();
                CloseLayer();
            }
        }

        /// <summary>
        /// If the overall error is OK, the first lane error stands in for it. Example: OK with two
        /// lane errors produces the multiple-errors dialog listing both, and then a single-error
        /// dialog for the first one, because tempError is no longer OK. OK with one lane error
        /// produces only the single-error dialog.
        /// </summary>
        private void ShowNotifications(Error error)
        {
            var tempError = error;
            if (error == Error.OK && _errorsDuringSaveLanes.Any())
            {
                tempError = _errorsDuringSaveLanes.First();
            }

            if (_errorsDuringSaveLanes.Count > 1)
            {
                // Error message in case of multiple errors

                var additionalErrorInfo = new global::System.Text.StringBuilder("");
                foreach (var error2 in _errorsDuringSaveLanes.Where(e => e != Error.OK).ToList())
                {
                    additionalErrorInfo.Append(Environment.NewLine + error2);
                }
                CallShowErrorDelegate(Resource1.ErrorDialog_MultipleErrorsDuringSave_Title, tempError, additionalErrorInfo.ToString());
            }

            if (tempError != Error.OK || _errorsDuringSaveLanes.Count == 1)
            {
                CallShowErrorDelegate(tempError);
            }
        }

        /// <summary>
        /// Cancelling the prompt returns null. The new list takes entityAgent.NextId as its
        /// TriggerID, which no stored child has, so the next store adds it as a new trigger.
        /// </summary>
        public LicensePlateGroupList OnAddList(LprVcaLane parentLane, IDialogService dialogService, IEntityAgent entityAgent)
        {
            var newNamePopupResult = dialogService.ShowInput(Resource1.LPR_ConfigPage_NewListMessage, string.Empty, string.Empty);

            if (newNamePopupResult.Result == SolneDor.Base.VmsDialogResult.Ok)
            {
                var addViewModel = new LPRLaneConfigPageListViewModel(new LicensePlateGroupList
                {
                    Name = newNamePopupResult.Input,
                    Enabled = true,
                    TriggerID = entityAgent.NextId
                })
                {
                    ConfigLayerViewModel = this
                };
                addViewModel.Init(entityAgent, out _);

                // Also returns null if no lane node matches parentLane.ID or if the page insertion
                // fails. IsModified is set as soon as the lane node is found, before the insertion
                // result is known.
                if (_laneConfigurationNode.ChildNodes.Count > 0)
                {
                    var node = _laneConfigurationNode.ChildNodes.FirstOrDefault(n => n.ConfigPageViewModel is LPRVcaLaneConfigPageViewModel && ((LPRVcaLaneConfigPageViewModel)n.ConfigPageViewModel).Lane.ID == parentLane.ID);
                    if (node != null)
                    {
                        IsModified = true;

                        if (InsertConfigPage(node, -1, addViewModel) != null)
                        {
                            return addViewModel.LPRGroupList;
                        }
                    }
                }
            }
            return null;
        }
    }
        #endregion

    /// <summary>
    /// Exposes OnAddList in addition to the members of IConfigLayerViewModel.
    /// </summary>
    public interface ILPRVcaConfigLayerViewModel : IConfigLayerViewModel
    {
        LicensePlateGroupList OnAddList(LprVcaLane parentLane, IDialogService dialogService, IEntityAgent entityAgent);
    }
}
