using GalaSoft.MvvmLight;

namespace SolneDor.Controls
{
    /// <summary>
    /// A value with a check box state, for lists in which entries are ticked.
    /// </summary>
    public class CheckableEntryViewModel<T> : ObservableObject
    {
        private bool _isChecked;
        private T _value;

        public bool IsChecked
        {
            get { return _isChecked; }
            set { Set(ref _isChecked, value); }
        }

        public T Value
        {
            get { return _value; }
            set { Set(ref _value, value); }
        }
    }
}
