/*
 * Shows only videowall map entities or their subtypes. When a node is asked about its own entity,
 * a walk up its ancestors decides whether that entity is hidden as a nested container.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.TreeViews;
using System;

namespace SolneDor.Controls
{
    public class VideowallMapTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
    {
        public VideowallMapTreeNodeViewModel()
            : base()
        {
        }

        /// <summary>
        /// Returning this type keeps the CheckVisibility filter in force for child nodes at every
        /// depth.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new VideowallMapTreeNodeViewModel();
        }

        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            if (entity == null) return true;

            // vd2 container are also in the tree. Normal VD2 are allowed.
            if(requester.InstallationID.Equals(entity.InstallationID)
                && requester.ID == entity.ID)
            {
                int count = 0;
                EntityTreeNodeViewModel node = requester;
                // Counts nodes from the requester up to the root, the requester included, whose
                // model is VIDEOWALLMAP2 or a subtype; nodes with no model are skipped.
                while(node != null)
                {
                    if(node.EntityModel == null)
                    {
                        node = node.Parent;
                        continue;
                    }
                    if(node.EntityModel.IsEqualOrSubtypeOf(Base.EntityType.VIDEOWALLMAP2))
                    {
                        count++;
                    }
                    node = node.Parent;
                }

                // For example, a VIDEOWALLMAP2 requester under a VIDEOWALLMAP2 parent gives count
                // 2, so its own entity is hidden; alone it gives 1 and falls through to the type
                // check.
                if(count >= 2)
                {
                   // requester is the container element of this vd2.
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(Base.EntityType.VIDEOWALLMAP))
            {
                return true;
            }

            return false;
        }
    }
}
