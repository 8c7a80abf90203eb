/*
 * Converts the LPR query dialog's filter switches into a GetEventsQueryParameters object. A filter
 * that is switched off gets its widest setting: an empty plate text, the full DateTime range, or
 * an empty id array.
 */
using System.Linq;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.LPR
{
    public class GetEventsQueryParametersFactory
    {
        public GetEventsQueryParameters Create(LprModeQueryDialogViewModel dialogViewModel)
        {
            var result = new GetEventsQueryParameters();

            result.LicensePlate = dialogViewModel.FilterLicensePlateText ? dialogViewModel.LicensePlateText : "";

            if (dialogViewModel.FilterTimeRange)
            {
                result.MinimumTime = dialogViewModel.TimeFrom;
                result.MaximumTime = dialogViewModel.TimeTill;
            }
            else
            {
                result.MinimumTime = System.DateTime.MinValue;
                result.MaximumTime = System.DateTime.MaxValue;
            }

            if (dialogViewModel.FilterGroups)
            {
                // With the group filter on but nothing selected, every group in the binding is
                // used, followed by an extra -1. For example, bound groups 5 and 7 give {5, 7,
                // -1}.
                result.GroupIds = dialogViewModel.SelectedGroups.Count != 0
                    ? dialogViewModel.SelectedGroups
                    : new System.Collections.ObjectModel.Collection<long>(dialogViewModel.GroupsBinding.ToList().ConvertAll(x => x.Entity.ID)) { -1 };
            }
            else
            {
                // A disabled filter yields an empty array. This differs from the
                // enabled-but-unselected case, whose list always contains at least the -1.
                result.GroupIds = new long[0];
            }

            if (dialogViewModel.FilterLanes)
            {
                // Lanes follow the same rule as groups. For example, bound lanes 3 and 4 with none
                // selected give {3, 4, -1}.
                result.LaneIds = dialogViewModel.SelectedLanes.Count != 0
                    ? dialogViewModel.SelectedLanes
                    : new System.Collections.ObjectModel.Collection<long>(dialogViewModel.LanesBinding.ToList().ConvertAll(x => x.Entity.ID)) { -1 };
            }
            else
            {
                result.LaneIds = new long[0];
            }

            return result;
        }
    }
}
