using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.ListViewModels
{
    /// <summary>
    /// A list of entities to choose from, either by checking several (IsSelected of the elements) or by picking one
    /// (SelectedEntry), with a search over it. Every change of the selection is passed to onChange.
    /// </summary>
    public class EntitySelectionListViewModel : AbstractListViewModel<EntitySelectionViewModel>
    {
        private readonly Action _onChange;

        /// <summary>
        /// Whether the view shows the elements with a check box, for choosing several.
        /// </summary>
        public bool IsCheckable { get; }

        public EntityListSearchViewModel SearchViewModel { get; }

        public EntitySelectionListViewModel(List<LightweightEntity> entities, bool isCheckable,
            Func<LightweightEntity, bool> isSelected, Func<LightweightEntity, bool> isSelectedEnabled,
            bool loadAdditionalInformations, Action onChange)
        {
            IsCheckable = isCheckable;
            foreach (LightweightEntity entity in entities)
            {
                Elements.Add(new EntitySelectionViewModel(entity, isSelected(entity), isSelectedEnabled(entity), loadAdditionalInformations, OnChange));
            }
            // Set last, so that filling the list reports no change.
            _onChange = onChange;
            SearchViewModel = new EntityListSearchViewModel(this);
        }

        /// <summary>
        /// The entities of the given types (and their subtypes) in the branches that branches names, seen from
        /// branchID, in the order of the configuration lists.
        /// </summary>
        public EntitySelectionListViewModel(IEntityAgent entityAgent, long branchID, EntitySelectionBranches branches,
            List<EntityType> types, Func<LightweightEntity, bool> isSelected, Func<LightweightEntity, bool> isSelectedEnabled,
            bool showSite = false, Action dataChangedAction = null, bool isCheckable = true)
            : this(GetEntities(entityAgent, branchID, branches, types), isCheckable, isSelected, isSelectedEnabled, showSite, dataChangedAction)
        {
        }

        private static List<LightweightEntity> GetEntities(IEntityAgent entityAgent, long branchID, EntitySelectionBranches branches, List<EntityType> types)
        {
            List<LightweightEntity> entities = types.SelectMany(type => entityAgent.GetLightweightEntitiesByType(type))
                .Distinct()
                .Where(entity => IsInBranches(entity, branchID, branches))
                .ToList();
            entities.Sort((entity1, entity2) => EntityComparer.Compare(entity1, entity2, -1, true));
            return entities;
        }

        private static bool IsInBranches(LightweightEntity entity, long branchID, EntitySelectionBranches branches)
        {
            if (branches == EntitySelectionBranches.AllBranches)
            {
                return true;
            }
            // Up the branches that hold the entity: its own, and with sub-branches every branch above it.
            for (LightweightEntity branch = entity.GetBranch(); branch != null; branch = branch.GetLogicalParent().GetBranch())
            {
                if (branch.ID == branchID)
                {
                    return true;
                }
                if (branches != EntitySelectionBranches.IncludeSubBranches)
                {
                    return false;
                }
            }
            return false;
        }

        protected override void OnChange()
        {
            _onChange?.Invoke();
        }
    }
}
