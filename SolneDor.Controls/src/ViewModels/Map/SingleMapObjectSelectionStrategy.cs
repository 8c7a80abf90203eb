/*
 * Replaces the shared, caller-owned selection with the clicked object on every call, highlights
 * only that object and raises its ZIndex one above the current highest.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.Map
{
    internal class SingleMapObjectSelectionStrategy : IMapObjectSelectionStrategy
    {
        private readonly IEnumerable<IMapObjectViewModel> _all;
        private readonly ICollection<IMapObjectViewModel> _selected;


        public SingleMapObjectSelectionStrategy(IEnumerable<IMapObjectViewModel> all,
            ICollection<IMapObjectViewModel> selected)
        {
            _all = all;
            _selected = selected;
        }

        public void OnObjectSelected(IMapObjectViewModel newSelected)
        {
            _selected.ForEach(o => o.HighlightIcon(false));
            _selected.Clear();

            _selected.Add(newSelected);
            newSelected.HighlightIcon(true);
            // For example, ZIndex values 0, 3 and 5 give 6.
            newSelected.ZIndex = _all.Select(o => o.ZIndex).Max() + 1;
        }
    }
}
