/*
 * Hands the SearchIn base the IDs a button points at and tags the hits with the Button result
 * type. Parts the button lacks are skipped.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInButton : SearchIn<Button>
    {
        public SearchInButton() : base(EntityReferenceSearchResultType.Button)
        {
        }

        protected override List<long> GetIdsToSearch(Button button)
        {
            var list = new List<long>();
            // The assigned camera counts only while AssignCam is set. The resulting order is
            // camera, second action, then primary action. Null actions are left out rather than
            // throwing.
            if (button.AssignCam)
            {
                list.Add(button.AssignedCam);
            }
            if (button.SecondAction != null)
            {
                list.Add(button.SecondAction.ActionID);
            }
            if (button.Action != null)
            {
                list.Add(button.Action.ActionID);
            }
            return list;
        }
    }
}
