// Stand-in for SortableViewModel of Lanratra's shared UI library: a view model that sorts its own data when 061's
// SortBehavior hands it a column's sort, and that can reset the sort a list view shows under a binding name.
using System;
using System.Collections.Generic;

namespace Lanratra.Shared.UI
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }

    public abstract class SortableViewModel
    {
        private readonly Dictionary<string, Action> _removeViewSorts = new Dictionary<string, Action>();

        /// <summary>
        /// Sorts the data bound under bindingName by the property sortExpression names.
        /// </summary>
        public abstract void ViewSort(string bindingName, string sortExpression, SortDirection direction);

        /// <summary>
        /// Keeps the action that resets the view's sort of bindingName; null forgets it.
        /// </summary>
        public void RegisterRemoveViewSort(string bindingName, Action removeViewSort)
        {
            if (removeViewSort == null)
                _removeViewSorts.Remove(bindingName);
            else
                _removeViewSorts[bindingName] = removeViewSort;
        }

        protected void RemoveViewSort(string bindingName)
        {
            if (_removeViewSorts.TryGetValue(bindingName, out var removeViewSort))
                removeViewSort();
        }
    }
}
