/*
 * Configures the license-plate group branch of the configuration tree, relying on
 * DefaultConfigurationTreeVisitor for everything except the type-specific parts. These are the
 * branch node as the single root, the texts for the create dialog and the not-unique message, the
 * entity type of new items, and a name check restricted to license-plate groups. Create, delete
 * and copy require the LicensePlateCreate right, drag and drop requires LicensePlateModify, and
 * multi-selection is off.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;
using System.Collections.Generic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class LicensePlateGroupTreeVisitor : DefaultConfigurationTreeVisitor
    {
        #region Properties

        public override bool IsFlat { get { return false; } }
        public override bool IsCreateEnabled { get { return EntityRightCombinationValid(RightType.LicensePlateCreate) && CurrentUserHasRight(RightType.LicensePlateCreate); } }
        public override bool IsDeleteEnabled { get { return EntityRightCombinationValid(RightType.LicensePlateCreate) && CurrentUserHasRight(RightType.LicensePlateCreate); } }
        public override bool IsCopyEnabled { get { return EntityRightCombinationValid(RightType.LicensePlateCreate) && CurrentUserHasRight(RightType.LicensePlateCreate); } }
        public override bool IsMultiEnabled { get { return false; } }
        public override bool IsDragDropEnabled { get { return EntityRightCombinationValid(RightType.LicensePlateModify) && CurrentUserHasRight(RightType.LicensePlateModify); } }

        #endregion Properties

        #region public overrides

        /// <summary>
        /// Yields the branch node itself, so the groups are listed beneath one root node.
        /// </summary>
        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            yield return FindBranch();
        }

        #endregion public overrides

        #region private overrides

        protected override string GetUnformattedNotUniqueNameMessage()
        {
            return Resource1.AddEntityNameNotUniqueLicensePlateGroup;
        }

        protected override bool CheckName(string proposedNewName)
        {
            // Uniqueness is checked against the LicensePlateGroup type only.
            return CheckUniqueNameForType(proposedNewName, EntityType.LicensePlateGroup);
        }

        protected override string GetCreateNewEntityMessage()
        {
            return Resource1.AddEntityMessageLicensePlateGroup;
        }

        protected override string GetNewEntityDefaulName()
        {
            return Resource1.AddEntityNameLicensePlateGroup;
        }

        protected override EntityType GetNewEntityType()
        {
            return EntityType.LicensePlateGroup;
        }

        #endregion privat overrides

    }
}
