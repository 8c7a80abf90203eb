/*
 * Extends IConfigLayerViewModel with OnAddList, which takes a parent LprVcaLane, a dialog service
 * and an entity agent and returns a LicensePlateGroupList.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ConfigurationUI.ViewModels.LPR
{
    public interface ILPRVcaConfigLayerViewModel : IConfigLayerViewModel
    {
        LicensePlateGroupList OnAddList(LprVcaLane parentLane, IDialogService dialogService, IEntityAgent entityAgent);
    }
}
