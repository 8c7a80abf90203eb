/*
 * Root of a trigger tree. It keeps the filter provider given at construction and passes it, with
 * its sub-branch setting and checked callback, to each node it creates, so every node applies the
 * same trigger filter. The entity-type predicate overloads wrap the predicate with
 * EntityTypePredicateFilterProvider.From and reuse the provider constructors.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.EntityTree.Filters;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    public class TriggerTreeViewModel : ActivityTreeViewModel
    {
        /// <summary>
        /// Only passed on to created nodes; this class never evaluates it itself.
        /// </summary>
        private readonly IFilterProvider _filterProvider;

        public TriggerTreeViewModel(bool allowMultiCheck, bool hideSubBranches, IFilterProvider filterProvider)
            : this(allowMultiCheck, hideSubBranches, null, filterProvider)
        {
        }

        public TriggerTreeViewModel(bool allowMultiCheck, bool hideSubBranches, System.Action<ActivityTreeNodeViewModel> checkedChanged, IFilterProvider filterProvider)
            : base(allowMultiCheck, hideSubBranches, checkedChanged)
        {
            this._filterProvider = filterProvider;
        }

        /// <summary>
        /// The form in which the configuration pages give their trigger filter: a check of the entity type.
        /// </summary>
        public TriggerTreeViewModel(bool allowMultiCheck, bool hideSubBranches, System.Func<EntityType, bool> isValidTrigger)
            : this(allowMultiCheck, hideSubBranches, null, EntityTypePredicateFilterProvider.From(isValidTrigger))
        {
        }

        public TriggerTreeViewModel(bool allowMultiCheck, bool hideSubBranches, System.Action<ActivityTreeNodeViewModel> checkedChanged, System.Func<EntityType, bool> isValidTrigger)
            : this(allowMultiCheck, hideSubBranches, checkedChanged, EntityTypePredicateFilterProvider.From(isValidTrigger))
        {
        }

        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            // Passing this root lets each created node build its own children against the same
            // tree.
            return new TriggerTreeNodeViewModel(this, base.HideSubBranches, CheckedChanged, _filterProvider);
        }
    }
}
