/*
 * Shows a sequence tree from one expanded root entity and lets sequence tours be dragged out of
 * it. Its nodes are SequenceTreeNodeViewModel instances, so their visibility filter applies.
 */
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.ConfigurationUI.ViewModels.Sequence
{
    public class SequenceTreeViewModel : Controls.ExtendedEntityTreeViewModel, DragSource
    {
        public SequenceTreeViewModel(LightweightEntity rootNode)
        {
            var viewModel = CreateEntityTreeNodeViewModel();
            viewModel.SetModel(rootNode, TreeLoadingLogic.LoadingLogicLoadAlsoForLocalOnly, TreeVisibilityLogic.AlsoUserIsLocal);
            viewModel.IsExpanded = true;
            Roots.Add(viewModel);
        }

        /// <summary>
        /// Only nodes of this tree's node type may be dragged, and only when their entity, looked
        /// up by installation and ID, is a sequence tour or a subtype. The node itself becomes the
        /// drag data. For any other item, dragInfo is left unchanged.
        /// </summary>
        public void StartDrag(DragInfo dragInfo)
        {
            var node = dragInfo.SourceItem as SequenceTreeNodeViewModel;
            if (node == null)
            {
                return;
            }

            if (InstallationManager.GetLightweightEntity(node.InstallationID, node.ID).IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_SEQUENCETOUR))
            {
                dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                dragInfo.Data = node;
            }
        }

        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new SequenceTreeNodeViewModel();
        }

    }
}
