/*
 * Configures a nested tree of button configuration categories whose single root comes from
 * FindBranch. Create, copy and drag-and-drop each require two things: the entity-right combination
 * must be valid, and the current user must hold the matching right. Multi-selection is turned off.
 * The base visitor calls the overridden hooks to get its user-facing texts and the type of entity
 * to create. Those texts use trigger or button wording depending on OemResources.IsOnSSIVersion,
 * and a proposed name must be unique among ButtonConfigurationCategory entities.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using OemResources = SolneDor.TextResources.OemResources;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class ButtonConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        #region Configuration

        public override bool IsFlat
        {
            get { return false; }
        }

        public override bool IsCreateEnabled
        {
            get { return EntityRightCombinationValid(RightType.Create) && CurrentUserHasRight(RightType.Create); }
        }

        public override bool IsDeleteEnabled
        {
            get { return EntityRightCombinationValid(RightType.Create) && CurrentUserHasRight(RightType.Create); }
        }

        public override bool IsCopyEnabled
        {
            get { return EntityRightCombinationValid(RightType.Create) && CurrentUserHasRight(RightType.Create); }
        }

        public override bool IsMultiEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Create, delete and copy test the Create right, but drag and drop tests the Edit right,
        /// both for the entity combination and for the current user.
        /// </summary>
        public override bool IsDragDropEnabled
        {
            get { return EntityRightCombinationValid(RightType.Edit) && CurrentUserHasRight(RightType.Edit); }
        }

        #endregion

        #region Abstract Members
        /// <summary>
        /// The tree has exactly one root, whatever FindBranch returns; because this is an iterator,
        /// FindBranch runs only when the sequence is enumerated.
        /// </summary>
        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            yield return FindBranch();
        }

        protected override string GetUnformattedNotUniqueNameMessage()
        {
            if(OemResources.IsOnSSIVersion)
                return Resource1.AddEntityNameNotUniqueTrigger;
            return Resource1.AddEntityNameNotUniqueButton;
        }

        protected override bool CheckName(string proposedNewName)
        {
            return CheckUniqueNameForType(proposedNewName, EntityType.ButtonConfigurationCategory);
        }

        protected override string GetCreateNewEntityMessage()
        {
            if (OemResources.IsOnSSIVersion)
                return Resource1.AddEntityMessageTrigger;
            return Resource1.AddEntityMessageButton;
        }

        protected override string GetNewEntityDefaulName()
        {
            if (OemResources.IsOnSSIVersion)
                return Resource1.AddEntityNameTrigger;
            return Resource1.AddEntityNameButton;
        }

        protected override EntityType GetNewEntityType()
        {
            return EntityType.ButtonConfigurationCategory;
        }

        #endregion
    }
}
