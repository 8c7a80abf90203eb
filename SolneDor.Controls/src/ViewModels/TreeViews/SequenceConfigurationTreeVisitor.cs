/*
 * Drives a flat tree of sequences rooted at the logical children of the ManagerSequence entity
 * under the current branch. Create, delete and copy depend on the CreateSequence right and drag
 * and drop on MoveSequence. In each case the right must be valid for the entity and held by the
 * current user. Texts for new entities use the patrol wording when OemResources.IsOnSSIVersion is
 * set and the sequence wording otherwise. CreateChildren adds a start action and then a stop
 * action under a newly created sequence.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class SequenceConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        public override Boolean IsFlat
        {
            get
            {
                return true;
            }
        }

        public override Boolean IsCreateEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateSequence ) && CurrentUserHasRight( RightType.CreateSequence ); }
        }

        public override Boolean IsDeleteEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateSequence ) && CurrentUserHasRight( RightType.CreateSequence ); }
        }

        public override Boolean IsCopyEnabled
        {
            get { return EntityRightCombinationValid( RightType.CreateSequence ) && CurrentUserHasRight( RightType.CreateSequence ); }
        }

        public override Boolean IsMultiEnabled
        {
            get { return false; }
        }

        public override Boolean IsDragDropEnabled
        {
            get { return EntityRightCombinationValid( RightType.MoveSequence ) && CurrentUserHasRight( RightType.MoveSequence ); }
        }

        /// <summary>
        /// This is a lazy iterator: WatchEntity runs only when enumeration starts. Nothing is
        /// yielded when the branch has no ManagerSequence child.
        /// </summary>
        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            var entity = FindChildOfType( FindBranch(), EntityType.ManagerSequence );
            if( entity != null )
            {
                WatchEntity( entity );
                foreach( var lightweightEntity in entity.GetLogicalChildren() )
                    yield return lightweightEntity;
            }
        }

        protected override String GetUnformattedNotUniqueNameMessage()
        {
            // The same flag chooses the wording in all three text overrides, so the name-clash,
            // create and default-name texts always agree with one another.
            return OemResources.IsOnSSIVersion ? Resource1.AddEntityNameNotUniquePatrol : Resource1.AddEntityNameNotUniqueSequence;
        }

        protected override Boolean CheckName(String proposedNewName)
        {
            return CheckUniqueNameForType( proposedNewName, EntityType.Sequence );
        }

        protected override String GetCreateNewEntityMessage()
        {
            return OemResources.IsOnSSIVersion ? Resource1.AddEntityMessagePatrol : Resource1.AddEntityMessageSequence;
        }

        protected override String GetNewEntityDefaulName()
        {
            return OemResources.IsOnSSIVersion ? Resource1.AddEntityNamePatrol : Resource1.AddEntityNameSequence;
        }

        protected override EntityType GetNewEntityType()
        {
            return EntityType.Sequence;
        }

        /// <summary>
        /// Both actions are added under newEntityID with no physical parent, and each takes a fresh
        /// ID from CurrentEntityAgent.NextId. The method returns at the first result that is not
        /// Error.OK, so if adding the start action fails, the stop action is never created. When
        /// both additions succeed it returns Error.OK.
        /// </summary>
        protected override Error CreateChildren( long newEntityID )
        {
            Error error;

            var startAction = new ActionEntity();
            startAction.Type = EntityType.StartAction;
            startAction.ID = CurrentEntityAgent.NextId;
            startAction.MediaID = 10038;

            error = CurrentEntityAgent.AddEntityWithoutPhysicalParent( startAction, newEntityID, -1 );
            if( error != Error.OK )
                return error;

            var endAction = new ActionEntity();
            endAction.Type = EntityType.StopAction;
            endAction.ID = CurrentEntityAgent.NextId;
            endAction.MediaID = 10039;

            error = CurrentEntityAgent.AddEntityWithoutPhysicalParent( endAction, newEntityID, -1 );
            if( error != Error.OK )
                return error;

            return Error.OK;
        }
    }
}
