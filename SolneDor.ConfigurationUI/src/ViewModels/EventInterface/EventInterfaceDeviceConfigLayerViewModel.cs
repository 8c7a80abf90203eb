/*
 * Builds and runs the configuration layer for an event interface device: a general page, an items
 * page and an unavailable-items page. CreateConfigPages adds the general page and creates the
 * repository the unavailable-items page reads from. The two item pages are added only once the
 * loaded device has children, and an event on the device itself retries them. Saving stores the
 * device settings first when IsDeviceModified is set, then writes modified items in batches of
 * 1000. Deleting unavailable items runs on a background task and removes each deleted entity from
 * the locally held device tree before the repository is refreshed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.License;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using HeavyweightEntity = SolneDor.BusinessLogic.HeavyweightEntity;
using EventInterfaceDeviceEntity = SolneDor.BusinessLogic.HeavyweightEntities.EventInterfaceDeviceEntity;

#endregion

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
   public class EventInterfaceDeviceConfigLayerViewModel : ConfigLayerViewModel
   {
      /// <summary>
      /// Used by SaveItems to warn before very large saves; the constructor rejects null with an
      /// ArgumentException.
      /// </summary>
      private readonly IDialogService _dialogService;

      /// <summary>
      /// Gates the base device save in SaveConfiguration and is cleared only after that save
      /// returns OK.
      /// </summary>
      public bool IsDeviceModified { get; set; }

      /// <summary>
      /// Set only after the items page's Init returns OK, and blocks CreateItemConfigPage from
      /// adding the page again.
      /// </summary>
      private bool _itemConfigPageCreated = false;

      /// <summary>
      /// Set once the unavailable-items page is added, so it is never added twice.
      /// </summary>
      private bool _unavailableItemsConfigPageCreated = false;

      private EventInterfaceDeviceGeneralConfigPageViewModel _generalConfigPage;

      private EventInterfaceDeviceItemsConfigPageViewModel _itemsConfigPageViewModel;

      private EventInterfaceDeviceUnavailableItemsConfigPageViewModel _unavailableItemsConfigPageViewModel;

      private UnavailableItemViewModelRepository _unavailableItemViewModelRepository;

      /// <summary>
      /// Resolves the installation by InstallationID on each read and yields null when no
      /// installation is found.
      /// </summary>
      protected virtual ILicenseAgent LicenseAgent =>
         InstallationManager.GetInstance().GetInstallation(InstallationID)?.LicenseAgent;

      //--------------------------------------------------------
      public EventInterfaceDeviceConfigLayerViewModel(IDialogService dialogService)
         : base(null)
      {
         _dialogService = dialogService ?? throw new ArgumentException($"{nameof(dialogService)} must not be null");
      }

      //--------------------------------------------------------    
      protected override void CreateConfigPages()
      {
         // The base pages are created first, so the general page and the item pages follow them in
         // the page order.
         base.CreateConfigPages();

         ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameEventInterface;

         _generalConfigPage = new EventInterfaceDeviceGeneralConfigPageViewModel(EntityAgent)
         {
            ConfigLayerViewModel = this
         };
         AddConfigPage(_generalConfigPage);

         // Created before the two item pages because the unavailable-items page takes this
         // repository in its constructor.
         _unavailableItemViewModelRepository = new UnavailableItemViewModelRepository();

         CreateItemConfigPage();
         CreateUnavailableItemsConfigPage();
      }

      //--------------------------------------------------------
      public override Error Init(LightweightEntity entity)
      {
         var error = base.Init(entity);

         if (error == Error.OK)
         {
            // The repository is refreshed from the loaded device only after a successful base
            // Init; on failure the error is returned unchanged.
            _unavailableItemViewModelRepository.Update((EventInterfaceDeviceEntity)HeavyweightEntity);
         }

         return error;
      }

      //--------------------------------------------------------
      protected override Tuple<RightType, RightType, RightType> GetRightTypes()
      {
         // The tuple order is read, write, read-write.
         return new Tuple<RightType, RightType, RightType>(RightType.EventInterfaceDeviceRead,
            RightType.EventInterfaceDeviceWrite, RightType.EventInterfaceDeviceReadWrite);
      }

      //--------------------------------------------------------
      private List<ImageIdentifier> GetAllCustomIcons()
      {
         List<ImageIdentifier> icons = new List<ImageIdentifier>();

         // Loads a custom media record by a fixed ID; when the load fails or returns null, the
         // custom entries are skipped and only the built-in IDs are returned.
         MethodResult<BusinessLogic.HeavyweightEntities.CustomMediaInfo> customMediaInfo =
            EntityAgent.GetHeavyweightEntityByID<BusinessLogic.HeavyweightEntities.CustomMediaInfo>(
               1067L, null);
         if (customMediaInfo.Result == Error.OK && customMediaInfo.ReturnValue != null)
            foreach (BusinessLogic.HeavyweightEntities.CustomMediaEntry customMedia in customMediaInfo.ReturnValue.Images)
               icons.Add(new ImageIdentifier(Entity.InstallationID, customMedia.BlobID, customMedia.Name, 16));

         // Each built-in ID gets a caption made of the resource text, a space and the ID, so an ID
         // of 5 becomes that text followed by " 5"; every icon uses size 16.
         foreach (long id in ConstantUiBlobIDs.EventInterfaceIDs)
            icons.Add(new ImageIdentifier(Entity.InstallationID, id, Resource1.Configuration_UserRights_ViewEventInterface + " " + id, 16));

         return icons;
      }
      //--------------------------------------------------------
      private void CreateUnavailableItemsConfigPage()
      {
         if (ShouldCreateUnavailableItemsConfigPage())
         {
            _unavailableItemsConfigPageViewModel =
               new EventInterfaceDeviceUnavailableItemsConfigPageViewModel(_unavailableItemViewModelRepository);
            // Deletion requests from the page are routed to BeginDeleteItems, which asks for
            // confirmation before anything is removed.
            _unavailableItemsConfigPageViewModel.DeleteItems = BeginDeleteItems;
            AddConfigPage(_unavailableItemsConfigPageViewModel);
            _unavailableItemsConfigPageCreated = true;
         }
      }

      //--------------------------------------------------------
      private bool ShouldCreateUnavailableItemsConfigPage()
      {
         if (!_unavailableItemsConfigPageCreated
             && HeavyweightEntityProperty is EventInterfaceDeviceEntity deviceEntity)
         {
            // The page is wanted when the device has any children or any unavailable items, so a
            // device with no children but one unavailable item still gets it.
            return deviceEntity.Children.Count > 0 || deviceEntity.UnavailableItems.Count > 0;
         }

         return false;
      }

      //--------------------------------------------------------
      private void CreateItemConfigPage()
      {
         if (!_itemConfigPageCreated)
         {
            EventInterfaceDeviceEntity deviceEntity = HeavyweightEntityProperty as EventInterfaceDeviceEntity;
            if (deviceEntity != null && deviceEntity.Children.Count > 0)
            {
               var availableIcons = new GenericListViewModel<ImageIdentifier>();
               // The list starts with one fixed icon that has an empty caption, followed by all
               // entries from GetAllCustomIcons.
               availableIcons.Elements.Add(new ImageIdentifier(Entity.InstallationID, 149L, String.Empty,
                  16));
               availableIcons.Elements.AddRange(GetAllCustomIcons());
               // The checker receives IsDeviceEnabled and GetCurrentLicense as delegates, so it
               // reads the activation state and the license when it runs rather than now.
               ILicenseChecker licenseChecker =
                  new LicenseChecker(Entity.ID, IsDeviceEnabled, GetCurrentLicense, EntityAgent);
               _itemsConfigPageViewModel =
                  new EventInterfaceDeviceItemsConfigPageViewModel(EntityAgent, availableIcons, licenseChecker)
                  {
                     ConfigLayerViewModel = this
                  };


               AddConfigPage(_itemsConfigPageViewModel);

               // The page is added before Init; when Init reports an error the page stays added
               // but the created flag remains false.
               _itemsConfigPageViewModel.Init(EntityAgent, out Error error);
               if (error == Error.OK)
                  _itemConfigPageCreated = true;
            }
         }
      }

      //--------------------------------------------------------
      protected override Error SaveConfiguration()
      {
         if (IsDeviceModified)
         {
            // When the base save fails, its error is returned, IsDeviceModified stays set and no
            // items are written.
            Error error = base.SaveConfiguration();

            if (error != Error.OK)
            {
               return error;
            }

            IsDeviceModified = false;
         }

         return SaveItems();
      }

      //--------------------------------------------------------
      private Error SaveItems()
      {
         List<HeavyweightEntity> modifiedItems = GetModifiedItems().ToList();

         // Items are sent in batches of 1000; 2500 modified items trigger the info dialog and go
         // out as 1000, 1000 and 500.
         if (modifiedItems.Count > 1000)
         {
            _dialogService.ShowInfo(String.Format(Resource1.EventInterface_Save_many_entities, modifiedItems.Count),
               Resource1.Do_not_close_during_operation);
         }

         while (modifiedItems.Any())
         {
            List<HeavyweightEntity> innerModifiedItems = modifiedItems.Take(1000).ToList();
            modifiedItems = modifiedItems.Skip(1000).ToList();
            MethodResult<BulkSetEntityResult> result =
               EntityAgent.SetEntities<HeavyweightEntity>(innerModifiedItems, VmsTimeout.Default);
            // A transport-level failure and an error on any single entity both stop the loop, so
            // batches after the failing one are not sent.
            if (result.Result != Error.OK)
            {
               return result.Result;
            }

            if (result.ReturnValue.ContainsError())
            {
               return result.ReturnValue.GetAnyError();
            }

            // Modified items are only non-empty when the items page exists, because
            // GetModifiedItems falls back to an empty list when it is null.
            _itemsConfigPageViewModel.ResetModifierFlag();
         }

         return Error.OK;
      }

      //--------------------------------------------------------
      protected virtual IEnumerable<HeavyweightEntity> GetModifiedItems()
      {
         return _itemsConfigPageViewModel?.GetModifiedItems() ?? new List<HeavyweightEntity>();
      }


      //--------------------------------------------------------
      private readonly List<HeavyweightEntity> _entityUpdateList = new List<HeavyweightEntity>();

      protected override void UpdateEntity()
      {
         // Called off the UI thread, the method re-runs itself synchronously through the
         // dispatcher and returns, so the list below is only touched on the UI thread.
         if (!Application.Current.Dispatcher.CheckAccess())
         {
            Application.Current.Dispatcher.Invoke(UpdateEntity);
            return;
         }

         // The list is emptied before the base update, and a SetEntities call is made only when
         // entries are present afterwards.
         _entityUpdateList.Clear();

         base.UpdateEntity();

         if (_entityUpdateList.Count > 0)
         {
            EntityAgent.SetEntities(_entityUpdateList, VmsTimeout.Default);
         }
      }

      //--------------------------------------------------------
      protected override void OnIsEditEnabledChange()
      {
         foreach (ConfigLayerNodeEntry n in ConfigLayerNodes)
         {
            // The items page itself always stays edit-enabled, while its AllowEditing flag follows
            // the layer's IsEditEnabled; every other page takes IsEditEnabled directly.
            if (n.ConfigPageViewModel is EventInterfaceDeviceItemsConfigPageViewModel p)
            {
               n.ConfigPageViewModel.IsEditEnabled = true;
               p.AllowEditing = IsEditEnabled;
            }
            else if (n.ConfigPageViewModel != null)
            {
               n.ConfigPageViewModel.IsEditEnabled = IsEditEnabled;
            }
         }

         // Apply and Save follow the edit state, and FireCanExecuteChanged makes the bound buttons
         // query their commands again.
         ButtonApplyCommandEnabled = IsEditEnabled;
         ButtonSaveCommandEnabled = IsEditEnabled;

         ((RelayCommand)ButtonApplyCommand).FireCanExecuteChanged();
         ((RelayCommand)ButtonSaveCommand).FireCanExecuteChanged();
      }

      //--------------------------------------------------------
      protected override void OnEntityEvent(BusinessLogic.HeavyweightEvent heavyweightEvent)
      {
         base.OnEntityEvent(heavyweightEvent);

         // Only a registration event whose source is this device reloads the entity; any other
         // event goes to the base handler alone.
         if (heavyweightEvent is BusinessLogic.HeavyweightEvents.EntityRegistered &&
             heavyweightEvent.SourceID == Entity.ID)
         {
            MethodResult<HeavyweightEntity> entity = LoadHeavyweightEntity();
            if (entity.Result == Error.OK)
               HeavyweightEntityProperty = entity.ReturnValue;

            // Skipped when the items page does not exist; UpdateViewModel is passed true so rebuilding does not
            // mark the page modified.
            _itemsConfigPageViewModel?.UpdateViewModel(EntityAgent, true);
            // The repository reads HeavyweightEntity after the reload, so the unavailable-items
            // page sees the newly loaded data.
            _unavailableItemViewModelRepository.Update((EventInterfaceDeviceEntity)HeavyweightEntity);
         }
      }

      private void BeginDeleteItems(IEnumerable<long> entityIds)
      {
         List<long> entityIdsList = entityIds.ToList();

         // Anything but a Yes answer leaves everything untouched; the question shows how many
         // items were selected.
         if (OnShowQuestion(String.Format(Resource1.EventInterfaceDeleteItems, entityIdsList.Count),
                Resource1.EventInterfaceDeleteItemsDescription, false) != VmsDialogResult.Yes)
         {
            return;
         }

         DelegateUtils.SetWaitCursor();

         // The ID list is copied to a List beforehand so the background task does not enumerate
         // the caller's sequence.
         Task<IEnumerable<Error>> task = new Task<IEnumerable<Error>>(() =>
         {
            return DeleteItems(entityIdsList);
         });

         // The continuation is attached before Start, so DeleteItemsCallback runs whether the task
         // succeeds or throws.
         task.ContinueWith(DeleteItemsCallback);
         task.Start();
      }

      private void DeleteItemsCallback(Task<IEnumerable<Error>> task)
      {
         // The continuation arrives on a worker thread, so the method re-invokes itself through
         // DelegateUtils before touching the cursor or showing dialogs.
         if (!DelegateUtils.CheckAccess())
         {
            DelegateUtils.Invoke(new Action<Task<IEnumerable<Error>>>(DeleteItemsCallback), task);
            return;
         }

         DelegateUtils.ResetWaitCursor();

         if (task.Exception != null)
         {
            // A thrown exception is reported with the AccessDenied code plus the exception's type
            // name and message.
            OnShowError(Resource1.EventInterfaceDeleteItemsError,
               new Error(ErrorCode.AccessDenied),
               task.Exception.GetType().Name + ": " + task.Exception.Message);

            return;
         }

         List<Error> response = task.Result.ToList();

         // Only the first non-OK result is shown, even when several deletions failed.
         if (response.Any(r => r != Error.OK))
         {
            OnShowError(Resource1.EventInterfaceDeleteItemsError, response.First(r => r != Error.OK), "");
         }
      }

      protected IEnumerable<Error> DeleteItems(IEnumerable<long> entityIds)
      {
         // ToList forces every deletion to finish, one per ID in order, before the repository is
         // refreshed; the result holds one Error per ID.
         List<Error> errors = entityIds.Select(DeleteItem).ToList();
         _unavailableItemViewModelRepository.Update((EventInterfaceDeviceEntity)HeavyweightEntity);

         return errors;
      }

      private Error DeleteItem(long entityId)
      {
         Error error = EntityAgent.DeleteEntity(entityId);
         if (error == Error.OK)
         {
            // Only a successful delete changes the local tree; a failed ID stays in both the
            // unavailable list and the children.
            UpdateHeavyweightEntityAfterDelete(entityId);
         }

         return error;
      }

      private void UpdateHeavyweightEntityAfterDelete(long entityId)
      {
         ((EventInterfaceDeviceEntity)HeavyweightEntity).UnavailableItems.RemoveAll(
            (BusinessLogic.HeavyweightEntities.EventInterfaceUnavailableItem item) => item.EntityId == entityId);
         // The predicate runs over the device and its descendants, removing the deleted child from
         // whichever parent holds it.
         HeavyweightEntity.SearchEntityAndChildren(
            entity => DeleteEntityFromParent(entity, entityId));
      }

      private bool DeleteEntityFromParent(HeavyweightEntity parent, long entityId)
      {
         // Returns true only when at least one child with that ID was removed.
         return parent.Children.RemoveAll(child => child.ID == entityId) > 0;
      }

      protected override void UpdateOnEventWithSourceAsSelf()
      {
         base.UpdateOnEventWithSourceAsSelf();

         // When the items page was not created before, for example because the device had no
         // children yet, the entity is reloaded and both item pages are tried again.
         if (!_itemConfigPageCreated)
         {
            MethodResult<HeavyweightEntity> heavyweightEntity = LoadHeavyweightEntity();
            if (heavyweightEntity.Result == Error.OK)
            {
               HeavyweightEntityProperty = heavyweightEntity.ReturnValue;
               CreateItemConfigPage();
               CreateUnavailableItemsConfigPage();
            }
         }

         // The general page is refreshed only when it is the first page in ConfigPages.
         if (ConfigPages.First() is EventInterfaceDeviceGeneralConfigPageViewModel generalConfigPage)
         {
            generalConfigPage.UpdateViewModelParameters();
         }
      }

      private bool IsDeviceEnabled()
      {
         // Read by the license checker each time it runs, so it reflects the current activation
         // state on the general page.
         return _generalConfigPage.IsActivated;
      }

      private License GetCurrentLicense()
      {
         // Resolved through LicenseAgent on each call, which looks up the installation again.
         return LicenseAgent.CurrentLicense;
      }
   }
}
