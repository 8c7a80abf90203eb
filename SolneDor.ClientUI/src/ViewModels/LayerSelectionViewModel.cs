using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ListViewModels;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// The choice of the preferred layer (the Preferred layer menu command): the grid layers of the user's branch and its
    /// sub-branches, one of them selected.
    /// </summary>
    public class LayerSelectionViewModel
    {
        public LayerSelectionViewModel(Guid installationID, long branchID)
        {
            AvailableGridLayers = new EntitySelectionListViewModel(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent,
                branchID, EntitySelectionBranches.IncludeSubBranches, new List<EntityType> { EntityType.GridLayer },
                entity => false, entity => entity.InheritedEnabled, false, null, false);
        }

        public EntitySelectionListViewModel AvailableGridLayers { get; }

        /// <summary>Selects the layer of the installation, where the list holds it.</summary>
        public void SelectLayer(long entityID, Guid installationID)
        {
            AvailableGridLayers.SelectedEntry = AvailableGridLayers.Elements.FirstOrDefault(element => element.ID == entityID && element.InstallationID == installationID);
        }
    }
}
