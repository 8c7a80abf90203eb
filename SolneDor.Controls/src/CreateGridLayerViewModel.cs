/*
 * Offers the grid layer definitions as a selectable list for a naming dialog. Each GridLayerEntity
 * definition is wrapped in a HeavyweightEntityViewModel, and the first one is preselected.
 */
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    public class CreateGridLayerViewModel : GetNameViewModel
    {
        /// <summary>
        /// Backed by a dependency property, so the inherited type must be a DependencyObject, and
        /// bindings see changes without extra notification code.
        /// </summary>
        public static readonly DependencyProperty SelectedItemGridLayerProperty =
    DependencyProperty.Register(nameof(SelectedItemGridLayer), typeof(HeavyweightEntityViewModel), typeof(CreateGridLayerViewModel));
        public HeavyweightEntityViewModel SelectedItemGridLayer
        {
            get { return (HeavyweightEntityViewModel) GetValue(SelectedItemGridLayerProperty); }
            set { SetValue(SelectedItemGridLayerProperty, value); }
        }

        public ObservableCollection<HeavyweightEntityViewModel> GridLayerItems { get; private set; }

        public CreateGridLayerViewModel()
        {
            GridLayerItems = new ObservableCollection<HeavyweightEntityViewModel>();
            foreach (GridLayerEntity item in GridLayerEntity.GetGridLayerDefinitions())
            {
                GridLayerItems.Add(new HeavyweightEntityViewModel(item));
            }

            // With no definitions the selection keeps its default value, null.
            if (GridLayerItems.Count > 0)
            {
                SelectedItemGridLayer = GridLayerItems[0];
            }
        }

    }
}
