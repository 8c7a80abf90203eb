/*
 * Shows the items a device reports as unavailable as a list page whose caption carries the item
 * count. The constructor subscribes to the repository's Updated event and loads the list right
 * away. Each update rebuilds Items from GetAll and reformats the caption, and Dispose
 * unsubscribes. Nothing is deleted here: both commands pass entity IDs, from the current selection
 * or from every listed item, to the DeleteItems delegate, which the owner must assign first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public class EventInterfaceDeviceUnavailableItemsConfigPageViewModel : ConfigPageViewModel
    {
        #region MEMBERS

        /// <summary>
        /// Source of the list; its Updated event drives every refresh of Items and of the caption.
        /// </summary>
        private readonly IUnavailableItemViewModelRepository _repository;
        private IEnumerable<UnavailableItemViewModel> _items;

        #endregion MEMBERS

        #region PROPERTIES

        public ICommand DeleteCommand { get; }

        public ICommand DeleteAllCommand { get; }

        public IEnumerable<UnavailableItemViewModel> Items
        {
            get => _items;
            private set
            {
                _items = value;
                OnPropertyChanged(true, nameof(Items));
            }
        }

        /// <summary>
        /// Bound from the view and read only when DeleteSelected runs, so an empty selection passes
        /// an empty ID sequence to DeleteItems.
        /// </summary>
        public List<UnavailableItemViewModel> SelectedItems
        {
            get => _selectedItems;
            set
            {
                _selectedItems = value;
                OnPropertyChanged(true, nameof(SelectedItems));
            }
        }

        /// <summary>
        /// Must be set by the owner before either command executes, since both commands call it
        /// directly.
        /// </summary>
        public Action<IEnumerable<long>> DeleteItems { get; set; }

        #endregion PROPERTIES

        #region FIELDS

        private List<UnavailableItemViewModel> _selectedItems = new List<UnavailableItemViewModel>();
        
        #endregion FIELDS

        #region CONSTRUCTORS

        public EventInterfaceDeviceUnavailableItemsConfigPageViewModel(IUnavailableItemViewModelRepository repository)
        {
            // Suppresses modification tracking while the first list and caption are loaded, so
            // opening the page does not mark it modified.
            IgnoreModified = true;

            _repository = repository;
            _repository.Updated += OnRepositoryUpdated;
            // Loads the list immediately instead of waiting for the first Updated event.
            OnRepositoryUpdated();

            DeleteCommand = new RelayCommand(DeleteSelected);
            DeleteAllCommand = new RelayCommand(DeleteAll);

            IgnoreModified = false;
        }

        private void DeleteSelected(object obj)
        { 
            DeleteItems(SelectedItems.Select(vm => vm.EntityId));
        }

        private void DeleteAll(object obj)
        {
            DeleteItems(Items.Select(vm => vm.EntityId));
        }

        #endregion CONSTRUCTORS

        #region METHODS

        public override void Dispose()
        {
            base.Dispose();

            _repository.Updated -= OnRepositoryUpdated;
        }

        private void OnRepositoryUpdated()
        {
            // ToList takes a snapshot, so the count below and the bound list agree until the next
            // update.
            Items = _repository.GetAll().ToList();
            // Only the caption change is wrapped to ignore modification; for example, three items
            // format the resource string with 3.
            ExecuteAndIgnoreModified(() =>
            {
                PageCaption = string.Format(Resource1.EventInterfaceUnavailableItems, Items.Count());
            });
        }

        #endregion METHODS

        /// <summary>
        /// The page edits nothing, so there is nothing to write back into the entity.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Intentionally empty
        }
    }
}
