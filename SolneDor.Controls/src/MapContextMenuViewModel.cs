/*
 * Holds the entries of a map object's context menu; AddItem skips an entry already in the list,
 * and ClearItems empties it.
 */
namespace SolneDor.Controls
{
    #region Using Directive

    using SolneDor.BusinessLogic;
    using System.Collections.ObjectModel;
    using System;
    using SolneDor.Base;
    #endregion

    #region Nested Class : MapContextMenuViewModel

    public class MapContextMenuViewModel : LabelViewModel
    {
        public ObservableCollection<MapContextMenuItemViewModel> Items
        {
            get;
            set;
        }

        public MapContextMenuViewModel(MapObjectViewModel mapVM) : base(mapVM)
        {
            Items = new ObservableCollection<MapContextMenuItemViewModel>();
        }

        public void AddItem(MapContextMenuItemViewModel item)
        {
            // DependencyObject compares by reference, so only the same instance counts as present;
            // two distinct items with the same label are both added.
            if (!Items.Contains(item))
            {
                Items.Add(item);
            }
        }

        public void ClearItems()
        {
            Items.Clear();
        }
    }
    #endregion
}
