/*
 * Provides an entity tree for building sequences. Node types decide which entities are shown, and
 * the tree acts as a drag source. The tree creates one expanded root node from the given entity.
 * Its node factory returns SequenceTreeNodeViewModel, so nodes use the visibility filter below and
 * pass the type check in StartDrag. Only nodes whose entity is a visual layout actually start a
 * drag.
 */
using System;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    // ViewModel
    public class SequenceTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
    {
        public SequenceTreeNodeViewModel()
            : base()
        {
        }

        /// <summary>
        /// Returns nodes of this subclass so that they keep this visibility rule.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new SequenceTreeNodeViewModel();
        }

        /// <summary>
        /// The checks run in order and the first match wins, so an entity matching an earlier shown
        /// type stays visible even if it is also a temporary server sequence.
        /// </summary>
        protected override Boolean CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            // A node without an entity is kept visible.
            if (entity == null)
                return true;

            // Videos
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.FormatVideoClips))
                return true;

            // Photos
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.FormatPhotos))
                return true;

            // Mixed
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.FormatMixed))
                return true;

            // Timer
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.FormatTimer))
                return true;

            // Test image
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.FormatTestImage))
                return true;

            // Video Clips
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.VideoClip))
                return true;

            // Photo 
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.Photo))
                return true;

            // Temporary Server Sequence
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.ResourceCapsuleTemporaryServerSequence))
                return false;

            // CameraStream
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.Camera))
                return true;

            // Icon sequence
            if (entity.IsEqualOrSubtypeOf((EntityType)EntityTypes.IconSequence))
                return true;
            
            // Any type not listed above is hidden.
            return false;
        }
    }

    /// <summary>
    /// Builds a single expanded root from the given entity. Node creation is overridden so that
    /// every node has the sequence filter.
    /// </summary>
    public class SequenceTreeViewModel : ExtendedEntityTreeViewModel, DragSource
    {
        public SequenceTreeViewModel(LightweightEntity rootNode)
            : base()
        {
            EntityTreeNodeViewModel newNode = CreateEntityTreeNodeViewModel();
            newNode.SetModel(rootNode as LightweightEntity, TreeLoadingLogic.Node, TreeVisibilityLogic.Node);
            newNode.IsExpanded = true;
            Roots.Add(newNode);
        }

        #region IDragSource implementation
        /// <summary>
        /// Leaves dragInfo unchanged for nodes of another type and for entities that are not visual
        /// layouts, so no drag starts for them. A visual layout allows copy or move and carries the
        /// node as its data.
        /// </summary>
        public void StartDrag(DragInfo dragInfo)
        {
            SequenceTreeNodeViewModel item = dragInfo.SourceItem as SequenceTreeNodeViewModel;
            if (item == null)
                return;

            // Looks up the entity again by installation and ID; the node itself is not checked for
            // its type.
            LightweightEntity entity = InstallationManager.GetLightweightEntity(item.InstallationID, item.ID);
            if (entity.IsEqualOrSubtypeOf(EntityType.EntityType_VisualLayout))
            {
                dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                dragInfo.Data = item;
            }
        }
        #endregion

        /// <summary>
        /// Used by the constructor to create the root node.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new SequenceTreeNodeViewModel();
        }
    }
}
