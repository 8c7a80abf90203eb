/*
 * Drives a flat tree of servers under the current branch. FindRootModels first yields the branch's
 * logical children whose type equals or derives from a type in EntityTypeLists.Server. It then
 * yields the matching children of the branch's ManagerEvent child. It also moves the
 * WatchedEntityChildrenChanged subscription, held through _watchedBranch, to the branch just
 * found. Create, delete and copy use the CreateServer right, drag and drop uses MoveServer, and
 * IsSystemExclusiveControl is true whenever CreateServer is not a valid right combination.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class ServerConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        #region Members

        /// <summary>
        /// Branch whose LogicalChildrenIDs currently carry the WatchedEntityChildrenChanged
        /// handler. It is null until FindRootModels has been enumerated to the end once.
        /// </summary>
        private LightweightEntity _watchedBranch;

        #endregion

        #region Properties

        public override Boolean IsFlat
        {
            get
            {
                return true;
            }
        }

        public override Boolean IsCreateEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateServer ) && CurrentUserHasRight( RightType.CreateServer ); }
        }

        public override Boolean IsDeleteEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateServer ) && CurrentUserHasRight( RightType.CreateServer ); }
        }

        public override Boolean IsCopyEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateServer ) && CurrentUserHasRight( RightType.CreateServer ); }
        }

        public override Boolean IsMultiEnabled
        {
            get { return false; }
        }

        public override Boolean IsDragDropEnabled
        {
            get { return EntityRightCombinationValid( RightType.MoveServer ) && CurrentUserHasRight( RightType.MoveServer ); }
        }

        public override Boolean IsSystemExclusiveControl
        {
            get { return !EntityRightCombinationValid( RightType.CreateServer ); }
        }

        #endregion

        #region Private Methods

        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            var branches = new List<EntityType>( EntityTypeLists.Server );

            // The handler is detached from the previous branch before it is attached to the new
            // one, so repeated root loads do not stack handlers on one branch.
            if( _watchedBranch != null )
                _watchedBranch.LogicalChildrenIDs.CollectionChanged -= WatchedEntityChildrenChanged;

            var watchedBranch = FindBranch();

            if( watchedBranch != null )
            {
                // A child that matches more than one type in the list is yielded once per match.
                foreach( var lightweightEntity in watchedBranch.GetLogicalChildren() )
                    foreach( var branchType in branches )
                        if( lightweightEntity.IsEqualOrSubtypeOf( branchType ) )
                            yield return lightweightEntity;
            }

            // try to load event manager from second level for legacy compatibility
            var entityManager = FindChildOfType( watchedBranch, EntityType.ManagerEvent );
            if( entityManager != null )
            {
                foreach( var lightweightEntity in entityManager.GetLogicalChildren() )
                    foreach( var branchType in branches )
                        if( lightweightEntity.IsEqualOrSubtypeOf( branchType ) )
                            yield return lightweightEntity;
            }

            // These steps run only after the caller has enumerated every yielded root. Stopping
            // early leaves the old handler detached and _watchedBranch unchanged.
            WatchEntity( entityManager );
            _watchedBranch = watchedBranch;

            if( _watchedBranch != null )
                _watchedBranch.LogicalChildrenIDs.CollectionChanged += WatchedEntityChildrenChanged;
        }

        #endregion
    }
}
