/*
 * Configures the configuration tree for videowall maps: a nested tree with one branch as root,
 * where creating, deleting and copying depend on the Definition right and drag and drop on
 * MoveDefinition, and new entities are VideowallMaps whose names must be unique among that type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;
using EntityType = SolneDor.Base.EntityType;
using RightType = SolneDor.Base.RightType;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class VideowallMapConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        public override bool IsFlat => false;

        /// <summary>
        /// Each of these three requires both checks, a valid entity and right combination and the
        /// current user holding Definition, so they are always enabled or disabled together.
        /// </summary>
        public override bool IsCreateEnabled => EntityRightCombinationValid(RightType.Definition) && CurrentUserHasRight(RightType.Definition);
        public override bool IsDeleteEnabled => EntityRightCombinationValid(RightType.Definition) && CurrentUserHasRight(RightType.Definition);
        public override bool IsCopyEnabled => EntityRightCombinationValid(RightType.Definition) && CurrentUserHasRight(RightType.Definition);
        public override bool IsMultiEnabled => false;
        public override bool IsDragDropEnabled => EntityRightCombinationValid(RightType.MoveDefinition) && CurrentUserHasRight(RightType.MoveDefinition);

        /// <summary>
        /// The iterator yields exactly one element, whatever FindBranch returns, so the tree has a
        /// single root.
        /// </summary>
        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            yield return FindBranch();
        }

        protected override string GetUnformattedNotUniqueNameMessage()
        {
            return Resource1.AddEntityNameNotUniqueVideowall;
        }

        protected override bool CheckName(string proposedNewName)
        {
            return CheckUniqueNameForType(proposedNewName, EntityType.VideowallMap);
        }

        protected override string GetCreateNewEntityMessage()
        {
            return Resource1.AddEntityMessageVideowallMap;
        }

        protected override string GetNewEntityDefaulName()
        {
            return Resource1.AddEntityNameVideowallMap;
        }

        protected override EntityType GetNewEntityType()
        {
            return EntityType.VideowallMap;
        }
    }
}
