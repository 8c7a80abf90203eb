/*
 * Lists the branch's profiles as a flat list of ProfileRoot's logical children, watching that root
 * for changes. Create, delete and copy are always off; drag and drop needs the profile
 * assign-children right.
 */
using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class ProfileConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        public override bool IsFlat { get { return true; } }
        public override bool IsCreateEnabled { get { return false; } }
        public override bool IsDeleteEnabled { get { return false; } }
        public override bool IsCopyEnabled { get { return false; } }

        public override bool IsMultiEnabled { get { return false; } }
        public override bool IsDragDropEnabled { get { return EntityRightCombinationValid(RightType.t_AssignChildrenEntities_Profiles) && CurrentUserHasRight(RightType.t_AssignChildrenEntities_Profiles); } }

        public override bool IsSystemExclusiveControl { get { return true; } }

        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            // If the branch has no ProfileRoot, the list is empty and nothing is watched.
            var profileRoot = FindChildOfType(FindBranch(), EntityType.ProfileRoot);
            if (profileRoot != null)
            {
                WatchEntity(profileRoot);
                foreach (var c in profileRoot.GetLogicalChildren())
                {
                    yield return c;
                }
            }
        }
    }
}
