/*
 * Tree node that admits only trigger entities. An entity is valid when it is a BaseActivityTrigger
 * or a subtype of it and, if a filter provider was given, that provider also accepts it. Each
 * child a node creates gets the same root, sub-branch setting, checked callback and filter
 * provider, so one filter applies down the whole branch. The entity-type predicate overloads wrap
 * the predicate with EntityTypePredicateFilterProvider.From and chain to the provider
 * constructors.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.EntityTree.Filters;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    public class TriggerTreeNodeViewModel : ActivityTreeNodeViewModel
    {
        /// <summary>
        /// A null provider adds no filtering beyond the trigger-type check in IsValidActivityType.
        /// </summary>
        private readonly IFilterProvider _filterProvider;

        public TriggerTreeNodeViewModel(TriggerTreeViewModel rootList, bool hideSubBranches, IFilterProvider filterProvider)
            : this(rootList, hideSubBranches, null, filterProvider)
        {

        }

        public TriggerTreeNodeViewModel(TriggerTreeViewModel rootList, bool hideSubBranches, System.Action<ActivityTreeNodeViewModel> checkedChanged, IFilterProvider filterProvider)
            : base(rootList, hideSubBranches, checkedChanged)
        {
            this._filterProvider = filterProvider;
        }

        /// <summary>
        /// The form in which the configuration pages give their trigger filter: a check of the entity type.
        /// </summary>
        public TriggerTreeNodeViewModel(TriggerTreeViewModel rootList, bool hideSubBranches, System.Func<EntityType, bool> isValidTrigger)
            : this(rootList, hideSubBranches, null, EntityTypePredicateFilterProvider.From(isValidTrigger))
        {
        }

        public TriggerTreeNodeViewModel(TriggerTreeViewModel rootList, bool hideSubBranches, System.Action<ActivityTreeNodeViewModel> checkedChanged, System.Func<EntityType, bool> isValidTrigger)
            : this(rootList, hideSubBranches, checkedChanged, EntityTypePredicateFilterProvider.From(isValidTrigger))
        {
        }

        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // The cast throws InvalidCastException at runtime if RootList is not a
            // TriggerTreeViewModel.
            return new TriggerTreeNodeViewModel((TriggerTreeViewModel)(object)this.RootList, this.HideSubBranches, CheckedChanged, _filterProvider);
        }

        protected override bool IsValidActivityType(LightweightEntity entity)
        {
            // The type check runs first. With a null provider every trigger passes; otherwise the
            // provider must also accept the entity.
            return entity.IsEqualOrSubtypeOf(EntityType.BaseActivityTrigger) && (_filterProvider == null || _filterProvider.IsValid(entity));
        }
    }
}
