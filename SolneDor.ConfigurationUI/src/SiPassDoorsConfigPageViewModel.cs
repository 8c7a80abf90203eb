/*
 * Backs the configuration page that lists the doors of one SiPass device, each with a set of
 * per-state status icons. UpdateViewModel loads the selectable images first, then rebuilds the
 * door rows from the device's children and applies each door's stored state-to-image mappings.
 * UpdateEntity later writes deletions and changed rows back through the entity agent. Door rows
 * reach the page only through four events, which the page subscribes when a row is built and
 * unsubscribes when it is deleted. Deleted rows wait in a private list between the two calls, so a
 * delete reaches the store only on save.
 */
namespace SolneDor.ConfigurationUI
{
    using SolneDor.BusinessLogic;
    using SolneDor.Base;
    using System.Collections.Generic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Controls.ViewModels.Configuration;
    using System.Reflection;
    using System.Collections.ObjectModel;
    using SolneDor.ImageResources;
    using SolneDor.TextResources;
    using System;
    using SiPassDoorStates = SolneDor.BusinessLogic.HeavyweightEntities.SiPassDoorStates;
    using static SolneDor.Controls.ViewModels.Configuration.ConfigPageViewModel;

    public class SiPassDoorsConfigPageViewModel : ConfigPageViewModel
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private SiPassDevice _siPassDevice;

        /// <summary>
        /// Holds rows removed in the UI but not yet deleted in the store. It is emptied at the end
        /// of UpdateEntity, so a second save does not delete again.
        /// </summary>
        private List<SiPassDoorViewModel> _deletedDoors = new List<SiPassDoorViewModel>();

        public ObservableCollection<SiPassDoorViewModel> Doors { get; protected set; }

        /// <summary>
        /// These are the images the status combo boxes offer. InitDoors resolves stored blob IDs
        /// against this list by MediaID, so it must be filled before InitDoors runs.
        /// </summary>
        public ObservableCollection<ImageIdentifier> StatusImages { get; protected set; }

        public SiPassDoorsConfigPageViewModel(SiPassDevice device)
        {
            this.IgnoreModified = true;
            _siPassDevice = device;
            this.Doors = new ObservableCollection<SiPassDoorViewModel>();
            this.PageCaption = Resource1.Configuration_SiPass_Doors;
            this.StatusImages = new ObservableCollection<ImageIdentifier>();
            this.IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // IgnoreModified stays raised for the whole reload, including InitDoors, and is
            // lowered only at the end.
            this.IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);
            // The list is cleared before refilling so that repeated updates do not duplicate
            // entries. If the fetch below fails, the list stays empty and every icon lookup in
            // InitDoors runs against an empty list.
            this.StatusImages.Clear();
            // insert preloaded media into combo boxes
            MethodResult<CustomMediaInfo> getMediaResult = this.EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>(1067, null);
            if (getMediaResult.Result == Error.OK)
            {
                // Each custom image is added with size 16, then three fixed blob IDs follow with
                // size 64. A stored mapping resolves to an entry by matching MediaID.
                foreach (CustomMediaEntry media in getMediaResult.ReturnValue.Images)
                {
                    ImageIdentifier imageID = new ImageIdentifier(this.LayerHeavyweightEntity.InstallationID, media.BlobID, 16);
                    this.StatusImages.Add(imageID);
                }
                ImageIdentifier armedMaskedImage = new ImageIdentifier(this.LayerHeavyweightEntity.InstallationID, 10060, 64);
                ImageIdentifier UnArmedImage = new ImageIdentifier(this.LayerHeavyweightEntity.InstallationID, 10061, 64);
                ImageIdentifier doorImage = new ImageIdentifier(this.LayerHeavyweightEntity.InstallationID, 10062, 64);
                this.StatusImages.Add(armedMaskedImage);
                this.StatusImages.Add(UnArmedImage);
                this.StatusImages.Add(doorImage);
            }
            else
            {
                Log.Error("UpdateViewModel", $"Failed to get media with error {getMediaResult.Result}");
            }
            this.InitDoors();
            this.IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // delete doors which were removed by user
            foreach (SiPassDoorViewModel door in _deletedDoors)
            {
                HeavyweightEntity entityToDelete = this.LayerHeavyweightEntity.Children.Find(item => item.ID == door.Door.ID);
                if (entityToDelete != null)
                {
                    this.LayerHeavyweightEntity.Children.Remove(entityToDelete);
                    EntityAgent.DeleteEntity(entityToDelete.ID);
                }
            }
            // define entities to save 
            List<HeavyweightEntity> entitiesToSave = new List<HeavyweightEntity>();
            // check all doors if they have changed
            foreach (SiPassDoorViewModel door in this.Doors.FindAll(item => item.IsChanged))
            {
                HeavyweightEntity entity = this.LayerHeavyweightEntity.Children.Find(item => item.ID == door.Door.ID);
                SiPassDoorset siPassDoor = entity as SiPassDoorset;
                if (siPassDoor != null)
                {
                    siPassDoor.Enabled = door.IsEnabled;
                    siPassDoor.Name = door.InternalName;
                    // The mappings are rebuilt from scratch, so a state whose icon was cleared to
                    // null loses its mapping instead of keeping the old one. The cast converts the
                    // row's state enum to the entity's enum by underlying value, so both enums
                    // must number their members alike.
                    siPassDoor.GenericStatusBlobIdMappings.Clear();
                    foreach (AccessPointStatusIconViewModel statusVM in door.StatusItems)
                    {
                        if (statusVM.SelectedIcon != null)
                        {
                            var statusBlobIdMapping = new BusinessLogic.HeavyweightEntities.GenericStatusBlobIdMapping<SiPassDoorStates>((SiPassDoorStates)statusVM.DoorState, statusVM.SelectedIcon.MediaID);
                            siPassDoor.GenericStatusBlobIdMappings.Add(statusBlobIdMapping);
                        }
                    }
                    entitiesToSave.Add(siPassDoor);
                }
            }
            // save entities
            EntityAgent.SetEntities(entitiesToSave);
            // everything is saved, so all doors should be cleared from deleted doors list
            _deletedDoors.Clear();
        }

        private void InitDoors()
        {
            this.Doors.Clear();
            // Children are filtered by their numeric Type value, and the foreach casts each match
            // to SiPassDoorset. Rows are rebuilt from scratch on each call, with fresh event
            // subscriptions.
            foreach (SiPassDoorset door in this._siPassDevice.Children.FindAll(item => (long)item.Type == 2361L))
            {
                SiPassDoorViewModel doorVM = new SiPassDoorViewModel(door);
                doorVM.ApplyIconsToAllSelected += Door_ApplyIconsToAllSelected;
                doorVM.Changed += Door_Changed;
                doorVM.Deleted += Door_Deleted;
                doorVM.ExpandedChanged += Door_ExpandedChanged;
                // Example: a stored mapping of LOCKED to blob 10061 finds the row whose DoorState
                // equals the stored state converted by value. It then selects the StatusImages
                // entry whose MediaID is 10061.
                foreach (var doorState in door.GenericStatusBlobIdMappings)
                {
                    AccessPointStatusIconViewModel statusIconVM = doorVM.StatusItems.Find(item => item.DoorState == (BusinessLogic.SiPassDoorStates)doorState.Status);
                    if (statusIconVM != null)
                        statusIconVM.SelectedIcon = this.StatusImages.Find(item => item.MediaID == doorState.BlobID);
                    else
                    {
                        BlobID defaultIcon;
                        switch (doorState.Status)
                        {
                            case SiPassDoorStates.ALARMED:
                                defaultIcon = (BlobID)10062L;
                                break;
                            case SiPassDoorStates.FORCED_OPEN:
                                defaultIcon = (BlobID)10062L;
                                break;
                            case SiPassDoorStates.LOCKED:
                                defaultIcon = (BlobID)10061L;
                                break;
                            case SiPassDoorStates.OPEN_TOO_LONG:
                                defaultIcon = (BlobID)10062L;
                                break;
                            case SiPassDoorStates.TAMPERED:
                                defaultIcon = (BlobID)10062L;
                                break;
                            default:
                                defaultIcon = (BlobID)10063L;
                                break;
                        }
                        // This branch runs only when statusIconVM is null, so there is no row to
                        // assign the default icon to.
                        if (statusIconVM != null)
                            statusIconVM.SelectedIcon = this.StatusImages.Find(item => item.MediaID == (long)defaultIcon);
                    }
                }
                this.Doors.Add(doorVM);
            }
        }

        /// <summary>
        /// Keeps the list accordion-like: when one row expands, every other row is collapsed.
        /// Collapsing only sets IsExpanded to false, so if that raises ExpandedChanged again, the
        /// handler fails its IsExpanded check and does not recurse.
        /// </summary>
        private void Door_ExpandedChanged(object sender, EventArgs e)
        {
            if (sender is SiPassDoorViewModel)
            {
                SiPassDoorViewModel expandedDoorVM = sender as SiPassDoorViewModel;
                if (expandedDoorVM.IsExpanded)
                {
                    // close all other
                    foreach (SiPassDoorViewModel doorVM in this.Doors)
                    {
                        if (doorVM != expandedDoorVM)
                        {
                            doorVM.IsExpanded = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the row from the visible list and parks it for UpdateEntity. Unsubscribing all
        /// four handlers stops the page from reacting to a row it no longer shows.
        /// </summary>
        private void Door_Deleted(object sender, EventArgs e)
        {
            if (sender is SiPassDoorViewModel)
            {
                SiPassDoorViewModel doorVM = sender as SiPassDoorViewModel;
                this.Doors.Remove(doorVM);
                _deletedDoors.Add(doorVM);
                doorVM.ApplyIconsToAllSelected -= Door_ApplyIconsToAllSelected;
                doorVM.Changed -= Door_Changed;
                doorVM.Deleted -= Door_Deleted;
                doorVM.ExpandedChanged -= Door_ExpandedChanged;
                this.Modified(this, null);
            }
        }

        /// <summary>
        /// Any change to a row marks the whole page as modified; the event args are not used.
        /// </summary>
        private void Door_Changed(object sender, EventArgs e)
        {
            if (sender is SiPassDoorViewModel)
            {
                this.Modified(this, null);
            }
        }

        /// <summary>
        /// Copies the sender's icon for each state onto the matching state row of every door in
        /// Doors, including the sender, and copies null icons too. Example: if the sender has
        /// LOCKED set to image A, every door's LOCKED row gets A. States a door lacks are skipped.
        /// </summary>
        private void Door_ApplyIconsToAllSelected(object sender, EventArgs e)
        {
            if (sender is SiPassDoorViewModel)
            {
                SiPassDoorViewModel referenceDoorVM = sender as SiPassDoorViewModel;
                foreach (SiPassDoorViewModel doorVM in this.Doors)
                {
                    foreach (AccessPointStatusIconViewModel referenceStatusVM in referenceDoorVM.StatusItems)
                    {
                        AccessPointStatusIconViewModel statusVM = doorVM.StatusItems.Find(item => item.DoorState == referenceStatusVM.DoorState);
                        if (statusVM != null)
                        {
                            statusVM.SelectedIcon = referenceStatusVM.SelectedIcon;
                        }
                    }
                }
                this.Modified(this, null);
            }
        }
    }
}
