/*
 * Configures the configuration tree for webpages: a nested tree with one branch as root, where
 * creating, deleting and copying depend on the VideoAlert right and drag and drop on the Admin
 * right, and new entities are Webpages whose names must be unique among that type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;
using EntityType = SolneDor.Base.EntityType;
using RightType = SolneDor.Base.RightType;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class WebpageConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        public override bool IsFlat => false;

        /// <summary>
        /// Each of these three requires both checks, a valid entity and right combination and the
        /// current user holding VideoAlert, so they are always enabled or disabled together.
        /// </summary>
        public override bool IsCreateEnabled => EntityRightCombinationValid(RightType.VideoAlert) && CurrentUserHasRight(RightType.VideoAlert);
        public override bool IsDeleteEnabled => EntityRightCombinationValid(RightType.VideoAlert) && CurrentUserHasRight(RightType.VideoAlert);
        public override bool IsCopyEnabled => EntityRightCombinationValid(RightType.VideoAlert) && CurrentUserHasRight(RightType.VideoAlert);
        public override bool IsMultiEnabled => false;
        public override bool IsDragDropEnabled => EntityRightCombinationValid(RightType.Admin) && CurrentUserHasRight(RightType.Admin);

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
            return Resource1.AddEntityNameNotUniqueWebpage;
        }

        protected override bool CheckName(string proposedNewName)
        {
            return CheckUniqueNameForType(proposedNewName, EntityType.Webpage);
        }

        protected override string GetCreateNewEntityMessage()
        {
            return Resource1.AddEntityMessageWebpage;
        }

        protected override string GetNewEntityDefaulName()
        {
            return Resource1.AddEntityNameWebpage;
        }

        protected override EntityType GetNewEntityType()
        {
            return EntityType.Webpage;
        }
    }
}
