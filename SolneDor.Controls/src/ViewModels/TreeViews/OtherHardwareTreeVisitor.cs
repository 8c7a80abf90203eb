/*
 * Lists other hardware under the branch's OtherHardwareRoot as a flat list, showing LPR servers
 * through their single-side driver child. Deleting one half of a side-server/driver pair also
 * deletes the other half in a background task, and deleting an LPR camera clears its lane event
 * data the same way. Create opens the new-hardware view in the sensor category. Copy asks for a
 * unique name, copies the device and can open its configuration page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class OtherHardwareTreeVisitor : DefaultConfigurationTreeVisitor
    {
        public override bool IsFlat { get { return true; } }
        public override bool IsCreateEnabled
        {
            get { return EntityRightCombinationValid(RightType.t_AddOtherHardware) && CurrentUserHasRight(RightType.t_AddOtherHardware); }
        }
        public override bool IsDeleteEnabled
        {
            get { return EntityRightCombinationValid(RightType.t_AddOtherHardware) && CurrentUserHasRight(RightType.t_AddOtherHardware); }
        }
        public override bool IsCopyEnabled { get { return false; } }
        public override bool IsMultiEnabled { get { return false; } }
        public override bool IsDragDropEnabled
        {
            get { return EntityRightCombinationValid(RightType.t_AssignChildrenEntities_OtherHardware) && CurrentUserHasRight(RightType.t_AssignChildrenEntities_OtherHardware); }
        }

        public override bool DeleteEntity(LightweightEntity entity)
        {
            // Stays -1 unless the entity is a side server or a single-side driver.
            long entityID = -1;
            if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.LPRCameraSideServer, entity.Type))
            {
                // The partner's ID is read before base.DeleteEntity runs; a server's partner is
                // its driver child, and a driver's is its physical parent.
                entityID = entity.GetPhysicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.SingleSideLPRDriver)).ID;
            }
            else if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.SingleSideLPRDriver, entity.Type))
            {
                entityID = entity.GetPhysicalParent().ID;
            }
            // If the base deletion fails, neither the partner nor any event data is touched.
            if (!base.DeleteEntity(entity))
                return false;
            if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.LPRCameraSideServer, entity.Type) || CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.SingleSideLPRDriver, entity.Type))
            {
                DelegateUtils.SetWaitCursor();
                // The continuation is attached before Start, so DeleteEntityCallback runs with the
                // task's Error result once the partner is deleted.
                Task<Error> DeleteEntityTask = new Task<Error>(() =>
                {
                    return CurrentEntityAgent.DeleteEntity(entityID);
                });
                DeleteEntityTask.ContinueWith(t => DeleteEntityCallback(t));
                DeleteEntityTask.Start();
            }
            else if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.LPRCamera, entity.Type))
            {
                DelegateUtils.SetWaitCursor();
                Task<Error> DeleteEventDataTask = new Task<Error>(() =>
                {
                    var installation = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID);
                    return installation.RecognitionAgent.DeleteLPREventDataOnLane(entity.ID);
                });
                DeleteEventDataTask.ContinueWith(t => DeleteEntityCallback(t));
                DeleteEventDataTask.Start();
            }

            // True means only that the base deletion succeeded; the background deletes may still
            // be running or may fail later.
            return true;
        }
        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            var hwRoot = FindChildOfType(FindBranch(), EntityType.OtherHardwareRoot);
            if (hwRoot != null)
            {
                WatchEntity(hwRoot);

                // A copy is made so the shared EntityTypeLists.OtherHardware is not changed by the
                // swaps below.
                List<EntityType> types = new List<EntityType>(EntityTypeLists.OtherHardware);
                if (types.Contains(EntityType.SingleSideLPRDriver))
                {
                    // Drivers are matched through their server type, since the server is what sits
                    // among the root's logical children.
                    types.Remove(EntityType.SingleSideLPRDriver);
                    types.Add(EntityType.LPRCameraSideServer);
                }
                if (types.Contains(EntityType.DoubleSideLPRDriver))
                {
                    types.Remove(EntityType.DoubleSideLPRDriver);
                    types.Add(EntityType.LPRCameraDoubleSideServer);

                }
                foreach (var c in hwRoot.GetLogicalChildren())
                {
                    foreach (EntityType type in types)
                    {
                        if (c.IsEqualOrSubtypeOf(type))
                        {
                            if (type.Equals(EntityType.LPRCameraSideServer) || type.Equals(EntityType.LPRCameraDoubleSideServer))
                            {
                                // Double-side servers also yield their single-side driver child,
                                // and nothing when there is none.
                                var driver = c.GetPhysicalChildren().Find(child => child.IsEqualOrSubtypeOf(EntityType.SingleSideLPRDriver));
                                if (driver != null)
                                    yield return driver;
                            }
                            else
                            {
                                yield return c;
                            }
                            // Stops at the first matching type, so each child is yielded at most
                            // once.
                            break;
                        }
                    }
                }
            }
        }

        public override void CreateNewEntity()
        {
            // Ignores the create-action list and opens the hardware wizard for the current branch.
            ApplicationViewModel.ViewModel.ShowNewHardwareView(CurrentBranchID, HardwareCategory.Sensor);
        }

        public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
        {
            var newName = GetCreateNewEntityMessage();
            var copySuffix = GetCopyEntityPrefix();

            GetNameViewModel nameViewModel = new GetNameViewModel();
            nameViewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            nameViewModel.Message = newName;
            nameViewModel.Name = entity.Name + " " + copySuffix;

            bool? result;

            // The dialog repeats until it is cancelled or the entered name passes CheckName; each
            // round uses a new view bound to the same model, so the typed name is kept.
            do
            {
                GetNameView view = new GetNameView();
                view.DataContext = nameViewModel;
                // Only the first, uninitialized dialog is centred on its owner.
                if (!nameViewModel.Initialized)
                {
                    view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                result = VmsDialogs.ShowDialog(view);
                nameViewModel.UpdateConfiguration();
            }
            while (result != null && (bool)result && !CheckName(nameViewModel.Name));

            // A null or false result means the dialog was cancelled and nothing is copied.
            if (result != null && (bool)result)
            {
                string name = nameViewModel.Name;

                var heavyWeightEntity = CurrentEntityAgent.GetHeavyweightEntityByID<DeviceEntity>(entity.ID);
                if (heavyWeightEntity.Result == Error.OK)
                {
                    // The name is set on the fetched entity and also passed to CopyDevice.
                    heavyWeightEntity.ReturnValue.Name = name;

                    Error error = ApplicationViewModel.ViewModel.CopyDevice(heavyWeightEntity.ReturnValue, name);
                    if (error != Error.OK)
                        VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                    else
                    {
                        if (openConfigPage)
                        {
                            var configModel = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(InstallationManager.GetLightweightEntity((heavyWeightEntity.ReturnValue).InstallationID, (heavyWeightEntity.ReturnValue).ID));
                            // The configuration page is added only if a view model exists and its
                            // Init returns OK.
                            if (configModel != null)
                            {
                                error = configModel.Init(InstallationManager.GetLightweightEntity((heavyWeightEntity.ReturnValue).InstallationID, (heavyWeightEntity.ReturnValue).ID));
                                if (error == Error.OK)
                                    ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configModel);
                            }
                        }
                    }
                }
            }
        }
    }
}
