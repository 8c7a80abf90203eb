using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The rows of the tile numbers page: one per entity of the page's type, with its tile number range and grid layer.
    /// A change of any row is passed on through PropertyChanged, with the row as the sender.
    /// </summary>
    public class TileNumbersViewModel : DependencyObject
    {
        public ObservableCollection<TileNumberEntryViewModel> Entries { get; } = new ObservableCollection<TileNumberEntryViewModel>();

        public event PropertyChangedCallback PropertyChanged;

        /// <summary>
        /// Adds one row for each entity of the given type in the installation, with its stored range and grid layer.
        /// </summary>
        public void AddEntries(Guid installationID, List<TileNumberEntry> numbers, EntityType type)
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            foreach (LightweightEntity entity in installation.EntityAgent.GetLightweightEntitiesByType(type))
            {
                TileNumberEntryViewModel entry = new TileNumberEntryViewModel(entity);
                TileNumberEntry numberEntry = numbers.Find(tne => tne.VideowallModuleEntityID == entity.ID);
                if (numberEntry != null)
                {
                    entry.NumberFrom = numberEntry.NumberFrom;
                    entry.NumberTo = numberEntry.NumberTo;
                    entry.AvailableGridLayers.SelectedItem = Base.ObservableCollectionExtensions.Find(entry.AvailableGridLayers.Elements,
                        gridLayer => gridLayer.Entity.ID == numberEntry.GridLayerID);
                }
                entry.PropertyChanged += (d, e) => PropertyChanged?.Invoke(d, e);
                Entries.Add(entry);
            }
        }
    }
}
