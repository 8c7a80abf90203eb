/*
 * Drives a flat tree of time ranges whose roots are the logical children of the ManagerTimeRange
 * entity under the current branch, and watches that manager once it is found. Create, delete and
 * copy need the CreateTimeClass right and drag and drop needs MoveTimeClass. In each case the
 * right must be valid for the entity and held by the current user, and multi-selection is always
 * off. New entities are of type TimeClass, and their names are checked for uniqueness among
 * TimeClass entities.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class TimeRangeConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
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
            get { return EntityRightCombinationValid( RightType.CreateTimeClass ) && CurrentUserHasRight( RightType.CreateTimeClass ); }
        }

        public override Boolean IsDeleteEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateTimeClass ) && CurrentUserHasRight( RightType.CreateTimeClass ); }
        }

        public override Boolean IsCopyEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateTimeClass ) && CurrentUserHasRight( RightType.CreateTimeClass ); }
        }

        public override Boolean IsMultiEnabled
        {
            get { return false; }
        }

        public override Boolean IsDragDropEnabled
        {
            get { return EntityRightCombinationValid( RightType.MoveTimeClass ) && CurrentUserHasRight( RightType.MoveTimeClass ); }
        }

        #endregion

        #region Private Methods

        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            // This is a lazy iterator: the lookup and WatchEntity run only when enumeration
            // begins. Without a ManagerTimeRange child the sequence is empty.
            var entity = FindChildOfType( FindBranch(), EntityType.ManagerTimeRange );
            if( entity != null )
            {
                WatchEntity( entity );
                foreach( var lightweightEntity in entity.GetLogicalChildren() )
                    yield return lightweightEntity;
            }
        }

        protected override String GetUnformattedNotUniqueNameMessage()
        {
            return Resource1.AddEntityNameNotUniqueTimerange;
        }

        protected override Boolean CheckName(String proposedNewName)
        {
            // Uniqueness is checked against TimeClass, the type GetNewEntityType creates, while
            // the message texts come from the timerange resources.
            return CheckUniqueNameForType( proposedNewName, EntityType.TimeClass );
        }

        protected override String GetCreateNewEntityMessage()
        {
            return Resource1.AddEntityMessageTimerange;
        }

        protected override String GetNewEntityDefaulName()
        {
            return Resource1.AddEntityNameTimerange;
        }

        protected override EntityType GetNewEntityType()
        {
            return EntityType.TimeClass;
        }
        #endregion
    }
}
