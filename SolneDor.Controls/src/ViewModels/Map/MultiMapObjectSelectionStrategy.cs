/*
 * Updates a shared selection of map objects on a click. With Ctrl held and something already
 * selected, the clicked object is toggled in or out. Otherwise it replaces the whole selection and
 * moves to the top.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.Controls.Helpers;

namespace SolneDor.Controls.ViewModels.Map
{
    internal class MultiMapObjectSelectionStrategy : IMapObjectSelectionStrategy
    {
        private readonly IKeyCheck _keyCheck;
        private readonly IEnumerable<IMapObjectViewModel> _all;
        /// <summary>
        /// Owned by the caller and changed in place, so the caller sees every change.
        /// </summary>
        private readonly ICollection<IMapObjectViewModel> _selected;


        public MultiMapObjectSelectionStrategy(IKeyCheck keyCheck, IEnumerable<IMapObjectViewModel> all,
            ICollection<IMapObjectViewModel> selected)
        {
            _keyCheck = keyCheck;
            _all = all;
            _selected = selected;
        }

        public void OnObjectSelected(IMapObjectViewModel newSelected)
        {
            // Ctrl with an empty selection falls through to a plain replace.
            if (_keyCheck.IsControlKeyDown() && _selected.Count > 0)
            {
                if (_selected.Contains(newSelected))
                {
                    _selected.Remove(newSelected);
                    newSelected.HighlightIcon(false);
                }
                else
                {
                    _selected.Add(newSelected);
                    newSelected.HighlightIcon(true);
                }
            }
            else
            {
                _selected.ForEach(o => o.HighlightIcon(false));
                _selected.Clear();

                _selected.Add(newSelected);
                newSelected.HighlightIcon(true);
                // Stacks the object one above the current highest, so ZIndex values 0, 3 and 5
                // give 6. A toggle leaves ZIndex unchanged.
                newSelected.ZIndex = _all.Select(o => o.ZIndex).Max() + 1;
            }
        }
    }
}
