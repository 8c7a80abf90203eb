/*
 * Edits how a profile maps pop-up windows to video wall modules, plus the profile's standard
 * module. UpdateViewModel builds the standard module selection list and one row per stored
 * DisplayMapping, or four default rows for windows 0 to 3 when none are stored. The add and delete
 * commands change the rows, and both each row's IsItemChanged and the standard selection callback
 * raise Modified. UpdateEntity turns the rows back into DisplayMappings through GetMappings. Row
 * event handlers are detached whenever rows are removed or discarded.
 */
using GalaSoft.MvvmLight.Ioc;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Contains the data for a specified Page of a <see cref="ProfileConfigLayerViewModel" />
    /// </summary>
    public class ProfileVideoWallModuleMappingConfigPageViewModel : ProfileConfigPageViewModel
    {
        #region Variables

        private EntitySelectionListViewModel _standardModuleMapping;

        private ObservableCollection<ProfileVideoWallModuleMappingItem> _items;

        private RelayCommand _addCommand;

        private RelayCommand _deleteCommand;

        #endregion

        #region Properties

        /// <summary>
        ///     Current selected standard module mapping
        /// </summary>
        public EntitySelectionListViewModel StandardModuleMapping
        {
            get
            {
                return _standardModuleMapping;
            }
            private set
            {
                if (Equals(_standardModuleMapping, value))
                {
                    return;
                }

                _standardModuleMapping = value;
                RaisePropertyChanged("StandardModuleMapping");
            }
        }

        /// <summary>
        /// Items for mapping
        /// </summary>
        public ObservableCollection<ProfileVideoWallModuleMappingItem> Items
        {
            get
            {
                return _items;
            }
            set
            {
                if (Equals(_items, value))
                {
                    return;
                }

                _items = value;
                RaisePropertyChanged("Items");
            }
        }

        /// <summary>
        /// Adds a new <see cref="ProfileVideoWallModuleMappingItem"/>
        /// </summary>
        public RelayCommand AddCommand
        {
            get
            {
                return _addCommand;
            }
            set
            {
                if (Equals(_addCommand, value))
                {
                    return;
                }

                _addCommand = value;
                RaisePropertyChanged("AddCommand");
            }
        }

        /// <summary>
        /// Deletes all selected <see cref="ProfileVideoWallModuleMappingItem"/>
        /// </summary>
        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand;
            }
            set
            {
                if (Equals(_deleteCommand, value))
                {
                    return;
                }

                _deleteCommand = value;
                RaisePropertyChanged("DeleteCommand");
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public ProfileVideoWallModuleMappingConfigPageViewModel() 
        {
            // Setup runs with IgnoreModified set, and Items stays empty until UpdateViewModel
            // fills it.
            this.IgnoreModified = true;
                       
            this.PageCaption = Resource1.Configuration_Profile_VideoWallModuleMapping;

            this.Items = new ObservableCollection<ProfileVideoWallModuleMappingItem>();
            
            this.AddCommand = new RelayCommand(this.AddCommandStarted);

            this.DeleteCommand = new RelayCommand(this.DeleteCommandStarted);

            this.IgnoreModified = false;
        }
        #endregion
        #region Methods

        #region Interface ISimpleDataViewModel

        /// <summary>
        /// Updates the current active data view model of the configuration page with the given entity.
        /// </summary>
        /// <param name="entityAgent">Current entity agent.</param>
        /// <param name="ignoreModified">Should the modified flag of the viewmodel be ignored?</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            this.IgnoreModified = true;

            Profile profile = (Profile)this.LayerHeavyweightEntity;

            // Lists OutputVideoWallModule entities of the layer's branch only, with
            // OnStandardModuleMappingSelectionChanged as the selection callback.
            this.StandardModuleMapping = new EntitySelectionListViewModel(
                entityAgent,
                this.LayerLightweightEntity.GetBranchID(),
                EntitySelectionBranches.OnlyCurrentBranch,
                new List<EntityType>() { EntityType.OutputVideoWallModule },
                p => false,
                p => true,
                false,
                this.OnStandardModuleMappingSelectionChanged,
                false);
  
            // A placeholder entry with ID -1 is appended after the listed modules, so a stored
            // DisplayModuleID of -1 can be matched by the loop below.
            this.StandardModuleMapping.Elements.Add(new EntitySelectionViewModel(
                new LightweightEntity(this.LayerHeavyweightEntity.InstallationID, -1L, Resource1.LPR_ConfigPage_NoClassification, EntityType.WebLink, -1L, true, 0),                  
                false,
                true,
                false,
                this.OnStandardModuleMappingSelectionChanged));

            // Selects the first entry whose ID equals the profile's default DisplayModuleID. If
            // none matches, SelectedEntry is not set here.
            foreach (EntitySelectionViewModel item in this.StandardModuleMapping.Elements)
            {
                if (((Profile)this.LayerHeavyweightEntity).DefaultDisplayMapping.DisplayModuleID == item.ID)
                {
                    this.StandardModuleMapping.SelectedEntry = item;
                    break;
                }
            }

            // init default
            if (profile.DisplayMappings == null)
            {
                profile.DisplayMappings = new List<DisplayMapping>();
            }

            // Handlers are detached from the old rows before Clear, so rows dropped by a reload no
            // longer call IsItemChanged.
            foreach (ProfileVideoWallModuleMappingItem oldItem in this.Items)
            {
                oldItem.IsItemChanged -= IsItemChanged;
            }

            this.Items.Clear();

            // A profile with no mappings gets four rows, for windows 0 to 3.
            if (profile.DisplayMappings.Count == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Add default windows
                    ProfileVideoWallModuleMappingItem newItem = new ProfileVideoWallModuleMappingItem(
                        i,
                        this.LayerHeavyweightEntity,
                        true);

                    newItem.IsItemChanged += IsItemChanged;

                    this.Items.Add(newItem);
                }
            }
            else
            {
                // sort PopUpDisplays
                profile.DisplayMappings.Sort(
                    delegate (DisplayMapping mappingA, DisplayMapping mappingB)
                    {
                        // The result is negative, zero or positive as A's window is lower, equal
                        // or higher, giving ascending order. The sort reorders
                        // profile.DisplayMappings in place, so stored windows 2, 0, 1 become rows
                        // 0, 1, 2.
                        return mappingA.PopUpDisplay - mappingB.PopUpDisplay;
                    });

                // pre fill
                foreach (DisplayMapping mapping in profile.DisplayMappings)
                {
                    // Each row is created from the mapping's window number and the profile entity.
                    ProfileVideoWallModuleMappingItem newItem = new ProfileVideoWallModuleMappingItem(
                        mapping.PopUpDisplay,
                        this.LayerHeavyweightEntity,
                        true);

                    newItem.IsItemChanged += IsItemChanged;

                    this.Items.Add(newItem);
                }
            }

            this.IgnoreModified = false;
        }

        private void IsItemChanged()
        {
            // Passes a null sender and null arguments, as the other Modified calls on this page
            // do.
            this.Modified(null, null);
        }

        /// <summary>
        /// Start the AddCommand
        /// </summary>
        /// <param name="state">Not used</param>
        public void AddCommandStarted(object state)
        {
            // The new window number is one above the highest existing window number, so it never
            // repeats an existing number; with windows 0, 1 and 3 left, the next row becomes window 4.
            int nextWindow = this.Items.Count == 0 ? 0 : this.Items.Max(i => i.Window) + 1;
            ProfileVideoWallModuleMappingItem newItem = new ProfileVideoWallModuleMappingItem(nextWindow, this.LayerHeavyweightEntity, false);

            // The new row is hooked up like a loaded row, and adding it marks the page modified
            // right away.
            newItem.IsItemChanged += IsItemChanged;

            this.Items.Add(newItem);

            this.Modified(null, null);
        }

        /// <summary>
        /// Starts the DeleteCommand
        /// </summary>
        /// <param name="state">Not used.</param>
        public void DeleteCommandStarted(object state)
        {
            // Selected rows are collected first and removed in a second loop, because removing
            // from Items while enumerating it would throw InvalidOperationException.
            List<ProfileVideoWallModuleMappingItem> toDelete = new List<ProfileVideoWallModuleMappingItem>();

            foreach (ProfileVideoWallModuleMappingItem item in this.Items)
            {
                if (item.Selected)
                {
                    toDelete.Add(item);

                    // Detaching here keeps removed rows from reporting changes afterwards.
                    item.IsItemChanged -= IsItemChanged;
                }
            }

            foreach (ProfileVideoWallModuleMappingItem item in toDelete)
            {
                this.Items.Remove(item);
            }

            // Deleting with nothing selected leaves the page unmodified.
            if (toDelete.Count > 0)
            {
                this.Modified(null, null);
            }
        }

        /// <summary>
        /// Called when Standard module mapping changed
        /// </summary>
        public void OnStandardModuleMappingSelectionChanged()
        {
            this.Modified(null, null);
        }

        public List<DisplayMapping> GetMappings()
        {
            List<DisplayMapping> mappings = new List<DisplayMapping>();

            foreach (ProfileVideoWallModuleMappingItem item in this.Items)
            {
                // nothing selected
                if (item.VideoWallModules.SelectedEntry == null)
                {
                    // Rows without a chosen module are left out. With four rows and only window 2
                    // assigned, a single mapping for window 2 is returned.
                    continue;
                }

                DisplayMapping mapping = new DisplayMapping(item.Window, item.VideoWallModules.SelectedEntry.ID);
                mappings.Add(mapping);
            }

            return mappings;
        }

        /// <summary>
        /// Updates the Data Entity according to the Data in the ViewModel
        /// </summary>
        /// <param name="entityAgent"></param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // After the base update, the profile's DisplayMappings list is replaced by the one
            // GetMappings builds from the rows. The default module ID changes only when a standard
            // entry is selected, and choosing the placeholder stores -1.
            base.UpdateEntity(entityAgent);

            ((Profile)this.LayerHeavyweightEntity).DisplayMappings = this.GetMappings();

            // Standard Module Mapping
            if (this.StandardModuleMapping.SelectedEntry != null)
            {
                ((Profile)this.LayerHeavyweightEntity).DefaultDisplayMapping.DisplayModuleID = this.StandardModuleMapping.SelectedEntry.ID;
            }
        }
        #endregion
        #endregion
    }
}
