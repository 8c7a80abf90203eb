/*
 * Holds a bindable list of map context menu entries, on top of the label behavior it inherits.
 */
using System.Collections.ObjectModel;

namespace SolneDor.Controls.ViewModels.Map
{
    public class MapContextMenuViewModel : LabelViewModel
    {
        private ObservableCollection<MapContextMenuItemViewModel> _items;

        public ObservableCollection<MapContextMenuItemViewModel> Items
        {
            get { return _items; }
            set { Set(ref _items, value); }
        }

        public MapContextMenuViewModel()
        {
            Items = new ObservableCollection<MapContextMenuItemViewModel>();
        }

        public void AddItem(MapContextMenuItemViewModel item)
        {
            // Skips an entry already in the list, judged by the item's Equals, so adding the same
            // instance twice has no effect.
            if (!Items.Contains(item))
                Items.Add(item);
        }

        public void ClearItems()
        {
            Items.Clear();
        }
    }
}
