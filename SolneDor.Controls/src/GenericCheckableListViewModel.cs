using System.Collections.Generic;

namespace SolneDor.Controls
{
    /// <summary>
    /// List of entries that each wrap a value with a checkbox state.
    /// </summary>
    public class GenericCheckableListViewModel<T> : GenericListViewModel<CheckableEntryViewModel<T>>
    {
        /// <summary>
        /// Sets a list of elements wrapped in a CheckableEntryViewModel as ItemsSource for this list. All elements are set not checked.
        /// </summary>
        public void SetElements(IEnumerable<T> elements)
        {
            // Replaces any existing entries, so checked states from before are lost.
            Elements.Clear();
            foreach (T element in elements)
            {
                CheckableEntryViewModel<T> kvm = new CheckableEntryViewModel<T>();
                kvm.IsChecked = false;
                kvm.Value = element;
                Elements.Add(kvm);
            }
        }

        /// <summary>
        /// Returns each checked entry in this list ViewModel.
        /// </summary>
        public IEnumerable<T> GetCheckedElements()
        {
            // Deferred: the checked states are read when the result is enumerated, not when this
            // method is called.
            foreach (CheckableEntryViewModel<T> kvm in Elements)
            {
                if (kvm.IsChecked)
                    yield return kvm.Value;
            }
        }
    }
}
