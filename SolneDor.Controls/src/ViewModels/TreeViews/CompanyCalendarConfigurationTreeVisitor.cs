/*
 * Drives a flat tree of company calendars whose roots are the logical children of the
 * ManagerCalendar entity under the current branch. If the branch has no such child, the tree has
 * no roots. Create, delete and copy all test the CreateCalendar right, drag and drop tests
 * MoveCalendar, and multi-selection is always off. The remaining overrides supply the texts,
 * default name, entity type and name check for new company calendars, and change the delete
 * warning for one entity.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class CompanyCalendarConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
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
            // Both checks must pass: the right has to be a valid combination for the entity and
            // held by the current user. Delete and copy below test the same CreateCalendar right.
            get { return EntityRightCombinationValid( RightType.CreateCalendar ) && CurrentUserHasRight( RightType.CreateCalendar ); }
        }

        public override Boolean IsDeleteEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateCalendar ) && CurrentUserHasRight( RightType.CreateCalendar ); }
        }

        public override Boolean IsCopyEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateCalendar ) && CurrentUserHasRight( RightType.CreateCalendar ); }
        }

        public override Boolean IsMultiEnabled
        {
            get { return false; }
        }

        public override Boolean IsDragDropEnabled
        {
            get { return EntityRightCombinationValid( RightType.MoveCalendar ) && CurrentUserHasRight( RightType.MoveCalendar ); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs lazily as an iterator, so the branch lookup and WatchEntity happen only once the
        /// caller starts enumerating the result.
        /// </summary>
        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            var entity = FindChildOfType( FindBranch(), EntityType.ManagerCalendar );
            if( entity != null )
            {
                WatchEntity( entity );
                foreach( var lightweightEntity in entity.GetLogicalChildren() )
                    yield return lightweightEntity;
            }
        }

        protected override String GetUnformattedNotUniqueNameMessage()
        {
            return Resource1.AddEntityNameNotUniqueCompanyCalendar;
        }

        protected override Boolean CheckName(String proposedNewName)
        {
            // Uniqueness is checked only among CompanyCalendar entities, the same type that
            // GetNewEntityType creates.
            return CheckUniqueNameForType( proposedNewName, EntityType.CompanyCalendar );
        }

        protected override String GetCreateNewEntityMessage()
        {
            return Resource1.AddEntityMessageCompanyCalendar;
        }

        protected override String GetNewEntityDefaulName()
        {
            return Resource1.AddEntityNameCompanyCalendar;
        }

        protected override EntityType GetNewEntityType()
        {
            return EntityType.CompanyCalendar;
        }

        protected override VmsDialogResult ShowDeleteWarning(LightweightEntity entity)
        {
            // An entity with ID 1051 gets a warning built from the system-entity delete text and
            // its localized name. Every other entity gets the base warning.
            if( entity.ID == 1051 )
            {
                return VmsDialogs.ShowWarning( String.Format(Resource1.WarningDeleteSystemEntityMsg, entity.LocalizedName ) );
            }
            return base.ShowDeleteWarning(entity);
        }
        #endregion
    }
}
