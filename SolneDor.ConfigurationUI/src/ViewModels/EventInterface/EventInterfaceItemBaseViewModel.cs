/*
 * Base view model for an item in the event interface tree: it holds the item's own enabled flag,
 * icon, name and error text, plus whether all its ancestors are enabled. A child receives its
 * parent in the constructor, copies the parent's effective state and then listens to the parent's
 * PropertyChanged. Changes to IsEnabled or IsParentEnabled therefore ripple down the tree one
 * level at a time. Real changes to IsEnabled and SelectedIcon call Modified and set IsModified,
 * and Dispose detaches the item from its parent.
 */
using System;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using SolneDor.ImageResources;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public class EventInterfaceItemBaseViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// Public delegate field called after an actual change of IsEnabled or SelectedIcon;
        /// changes to Name do not call it.
        /// </summary>
        public Action Modified;

        private bool _isEnabled;
        /// <summary>
        /// Starts true, so a root item, which has no parent, counts as having an enabled parent.
        /// </summary>
        private bool _isParentEnabled = true;
        private string _name;
        private ImageIdentifier _selectedIcon;
        private readonly EventInterfaceItemBaseViewModel _parentViewModel;
        private string _errorMessage;

        public bool IsParentEnabled
        {
            get => _isParentEnabled;
            set
            {
                // Without a parent the setter does nothing, so a root keeps the true default.
                if (_parentViewModel != null)
                {
                    Set(ref _isParentEnabled, value);
                }
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // Set returns false when the value is unchanged, so assigning the same value again
                // neither calls Modified nor sets IsModified.
                if (Set(ref _isEnabled, value))
                {
                    Modified?.Invoke();
                    IsModified = true;
                }
            }
        }

        public bool IsModified { get; set; }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string Type { get; set; }

        public long EntityId { get; set; }

        public int Id { get; set; }

        public long ParentEntityId { get; set; }

        public ImageIdentifier SelectedIcon
        {
            get => _selectedIcon;
            set
            {
                if (Set(ref _selectedIcon, value))
                {
                    Modified?.Invoke();
                    IsModified = true;
                }
            }
        }

        public bool IsState { get; set; }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { Set(ref _errorMessage, value); }
        }

        public EventInterfaceItemBaseViewModel(EventInterfaceItemBaseViewModel parentViewModel)
        {
            if (parentViewModel != null)
            {
                _parentViewModel = parentViewModel;
                // The effective parent state combines the parent's own flag with its
                // IsParentEnabled; for example, an enabled parent under a disabled grandparent
                // gives false.
                IsParentEnabled = _parentViewModel.IsEnabled;

                if (IsParentEnabled)
                {
                    IsParentEnabled = _parentViewModel.IsParentEnabled;
                }

                // This subscription makes the parent hold a reference to this child until Dispose
                // removes it.
                _parentViewModel.PropertyChanged += OnPropertyChanged;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsEnabled":
                    // A toggle of the parent recomputes the full condition from both of the
                    // parent's flags.
                    IsParentEnabled = _parentViewModel.IsEnabled && _parentViewModel.IsParentEnabled;
                    break;
                // A change higher up matters only while the parent itself is enabled; if the
                // parent is disabled, this item stays false whatever happens above it.
                case "IsParentEnabled" when _parentViewModel.IsEnabled:
                    IsParentEnabled = _parentViewModel.IsParentEnabled;
                    break;
            }
        }

        public virtual void Dispose()
        {
            if (_parentViewModel != null)
            {
                _parentViewModel.PropertyChanged -= OnPropertyChanged;
            }
        }

        public override string ToString()
        {
            return $"{GetType().Name} {Name}, {Type}, Enabled {IsEnabled}, Modified {Modified}";
        }
    }
}
