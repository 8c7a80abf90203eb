/*
 * Supplies the base visitor with patrol-specific answers: the rights that gate each tree action,
 * the patrol root's children as the tree's content, and fixed patrol texts, type and name check
 * for new entries. None of the overrides keeps state, so each call returns the same patrol values.
 */
using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// Flat config tree listing patrols under the branch's patrol root. Its rights use the map
    /// rights.
    /// </summary>
    internal class PatrolConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        public override bool IsFlat { get { return true; } }
        public override bool IsCreateEnabled
        {
            // Create, delete and copy share this one check, and both the rights combination and
            // the user's own right must pass.
            get { return EntityRightCombinationValid(RightType.t_CreateNewEntity_Maps) && CurrentUserHasRight(RightType.t_CreateNewEntity_Maps); }
        }
        public override bool IsDeleteEnabled
        {
            get { return EntityRightCombinationValid(RightType.t_CreateNewEntity_Maps) && CurrentUserHasRight(RightType.t_CreateNewEntity_Maps); }
        }
        public override bool IsCopyEnabled
        {
            get { return EntityRightCombinationValid(RightType.t_CreateNewEntity_Maps) && CurrentUserHasRight(RightType.t_CreateNewEntity_Maps); }
        }
        /// <summary>
        /// Multi-selection is off whatever rights the user holds.
        /// </summary>
        public override bool IsMultiEnabled { get { return false; } }
        public override bool IsDragDropEnabled
        {
            // Drag and drop is governed by the separate map assign-children right.
            get { return EntityRightCombinationValid(RightType.t_AssignChildrenEntities_Maps) && CurrentUserHasRight(RightType.t_AssignChildrenEntities_Maps); }
        }

        /// <summary>
        /// Yields nothing when the branch has no patrol root. The root is watched so that added or
        /// removed patrols refresh the list.
        /// </summary>
        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            // As an iterator, this lookup and the watch below run again on each enumeration, not
            // when the method is called.
            var patrolRoot = FindChildOfType(FindBranch(), EntityType.PatrolRoot);
            if (patrolRoot != null)
            {
                WatchEntity(patrolRoot);
                foreach (var c in patrolRoot.GetLogicalChildren())
                {
                    yield return c;
                }
            }
        }

        protected override string GetUnformattedNotUniqueNameMessage()
        {
            return Resource1.AddEntityNameNotUniquePatrol;
        }

        /// <summary>
        /// Uniqueness is checked only among patrols.
        /// </summary>
        protected override bool CheckName(string proposedNewName)
        {
            return CheckUniqueNameForType(proposedNewName, EntityType.Patrol);
        }

        protected override string GetCreateNewEntityMessage()
        {
            return Resource1.AddEntityMessagePatrol;
        }

        protected override string GetNewEntityDefaulName()
        {
            return Resource1.AddEntityNamePatrol;
        }

        /// <summary>
        /// Every entity created from this tree is a patrol, and unlike the map tree there is no
        /// choice of type.
        /// </summary>
        protected override EntityType GetNewEntityType()
        {
            return EntityType.Patrol;
        }
    }
}
