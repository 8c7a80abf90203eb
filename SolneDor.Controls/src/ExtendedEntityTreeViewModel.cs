/*
 * Tree view model whose roots are ExtendedEntityTreeNodeViewModel nodes and which holds a
 * tree-wide grouping switch that is pushed down to every root.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
    public class ExtendedEntityTreeViewModel : EntityTreeViewModel
    {
        //Distinguish overall video grouping, precedes ExtendedEntityTreeNodeViewModel.HierarchicalView
        public bool HierarchicalView
        {
            get
            {
                return HierarchicalViewProperty;
            }
            set
            {
                // The value is stored and then applied to every current root; each root is cast,
                // so Roots must hold only ExtendedEntityTreeNodeViewModel instances.
                HierarchicalViewProperty = value;

                foreach (EntityTreeNodeViewModel root in Roots)
                {
                    ((ExtendedEntityTreeNodeViewModel)root).HierarchicalView = value;
                }
            }
        }

        private bool HierarchicalViewProperty = true;

        public ExtendedEntityTreeViewModel()
        {
        }

        //------------------------------------------------------------------------
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            var result = new ExtendedEntityTreeNodeViewModel();

            return result;
        }
    }
}
