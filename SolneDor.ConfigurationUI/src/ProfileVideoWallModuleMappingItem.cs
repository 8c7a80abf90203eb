/*
 * Represents one row that maps a window index to a video-wall module picked from a selection list,
 * and raises IsItemChanged whenever the row is edited. Changes to the Selected and Window
 * dependency properties and to the module selection all lead to OnAnyChanged, which fires the
 * event. The constructor builds a module list limited to video-wall modules from the entity's
 * installation and branch. On request it also preselects the module that the profile already maps
 * to this window.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ListViewModels;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Base;
using System.Collections.Generic;

namespace SolneDor.ConfigurationUI
{
    public class ProfileVideoWallModuleMappingItem : DependencyObject
    {
        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        /// <summary>
        /// Both dependency properties share the static OnPropertyChanged callback, which forwards
        /// the change to the owning instance.
        /// </summary>
        private static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register("Selected", typeof(bool), typeof(ProfileVideoWallModuleMappingItem), new PropertyMetadata((OnPropertyChanged)));

        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register("Window", typeof(int), typeof(ProfileVideoWallModuleMappingItem), new PropertyMetadata((OnPropertyChanged)));

        public int Window
        {
            get { return (int)GetValue(WindowProperty); }
            set { SetValue(WindowProperty, value); }
        }

        public EntitySelectionListViewModel VideoWallModules { get; private set; }

        public static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((ProfileVideoWallModuleMappingItem)source).OnAnyChanged();
        }

        public delegate void IsItemChangedEventHandler();

        public event IsItemChangedEventHandler IsItemChanged;

        /// <summary>
        /// Window is assigned before any handler can be attached, so this first change reaches no
        /// IsItemChanged subscriber.
        /// </summary>
        public ProfileVideoWallModuleMappingItem(int index, HeavyweightEntity entity, bool selectEntry)
        {
            this.Window = index;

            long id = ((IEntityRepository)InstallationManager.GetInstance().GetInstallation(entity.InstallationID).EntityAgent).GetLightweightEntity(entity.ID).GetBranchID();

            // OnAnyChanged is also passed into the selection list, so choosing another module
            // raises IsItemChanged in the same way as editing Selected or Window.
            this.VideoWallModules = new EntitySelectionListViewModel(InstallationManager.GetInstance().GetInstallation(entity.InstallationID).EntityAgent, id, EntitySelectionBranches.Global,
                new List<EntityType>() {EntityType.ITVideoWallModule},
                p => false, p => true,
                false,
                OnAnyChanged,
                false);

            // When selectEntry is true, entity must be a Profile. The break leaves only the
            // mapping loop while the module loop continues, so if several modules map to this
            // window, the last one in Elements ends up selected.
            if (selectEntry)
            {
                foreach (EntitySelectionViewModel item in VideoWallModules.Elements)
                {
                    foreach (DisplayMapping mapping in ((Profile)entity).DisplayMappings)
	                {
                        if (item.ID == mapping.DisplayModuleID && this.Window == mapping.PopUpDisplay)
                        {
                            VideoWallModules.SelectedEntry = item;
                            break;
                        }
	                }  
                }
            }
        }

        public void OnAnyChanged()
        {
            if (IsItemChanged != null)
            {
                IsItemChanged();
            }
        }
    }
}
