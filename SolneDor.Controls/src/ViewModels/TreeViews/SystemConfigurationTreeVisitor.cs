/*
 * Drives a flat tree of system-level entities. When the current branch has a ManagerSystem child,
 * FindRootModels calls FixEventManager first. It then yields that child's child of each type in
 * EntityTypeLists.System, in list order. When CurrentBranchID is 0 it also yields entity 112,
 * whether or not a ManagerSystem child exists. Rights follow the same pattern as the sibling
 * visitors, using CreateSystem and MoveSystem.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class SystemConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        #region Properties

        public override bool IsFlat
        {
            get
            {
                return true;
            }
        }

        public override bool IsCreateEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateSystem ) && CurrentUserHasRight( RightType.CreateSystem ); }
        }

        public override bool IsDeleteEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateSystem ) && CurrentUserHasRight( RightType.CreateSystem ); }
        }

        public override bool IsCopyEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateSystem ) && CurrentUserHasRight( RightType.CreateSystem ); }
        }

        public override bool IsMultiEnabled
        {
            get { return false; }
        }

        public override bool IsDragDropEnabled
        {
            get { return EntityRightCombinationValid( RightType.MoveSystem ) && CurrentUserHasRight( RightType.MoveSystem ); }
        }

        public override bool IsSystemExclusiveControl
        {
            // True whenever CreateSystem is not a valid right combination, regardless of the
            // current user's rights.
            get { return !EntityRightCombinationValid( RightType.CreateSystem ); }
        }

        #endregion

        #region Private Methods

        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            var branches = new List<EntityType>( EntityTypeLists.System );

            // The whole method is an iterator, so FixEventManager and every lookup run only as the
            // caller enumerates.
            var system = FindChildOfType( FindBranch(), EntityType.ManagerSystem );

            if( system != null )
            {
                //Correct EventManager 2nd tier position
                FixEventManager();

                foreach( var branchType in branches )
                    yield return FindChildOfType( system, branchType );
            }

            if( CurrentBranchID == 0 )
            {
                yield return CurrentEntityAgent.GetLightweightEntity( 112 );
            }
        }

        private void FixEventManager()
        {
            var events = CurrentEntityAgent.GetLightweightEntity( 4 );
            var proxy = CurrentEntityAgent.GetLightweightEntity( 105 );

            // Moves entity 4 under entity 105 in TreeType.Tree only when both exist and it is not
            // already there, so repeated calls change nothing once it is in place.
            if( events != null && proxy != null && events.LogicalParentID != proxy.ID )
                CurrentEntityAgent.SetTreeLocation( TreeType.Tree, events, proxy.ID );
        }

        #endregion
    }
}
