/*
 * Configuration layer for map entities. It builds one general page that gets a grid object view
 * model factory wrapping a camera grid object factory. It turns off vertical scrolling and
 * resizing for the layer. It reports the Map, MapEdit and MapDelete right types to the base layer.
 */
using System;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Media.GridObjects;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Map
{
    public class MapConfigLayerViewModel : ConfigLayerViewModel
    {
        private MapGeneralConfigPageViewModel _generalConfigPage;

        public MapConfigLayerViewModel() : base(null)
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameMaps;

            // General page
            _generalConfigPage = new MapGeneralConfigPageViewModel(this, new GridObjectViewModelFactory(new CameraGridObjectFactory()));
            AddConfigPage(_generalConfigPage);

            // Reapplies the constructor's scroll and resize settings once the page has been added.
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        /// <summary>
        /// Returns the layer's three right types in a fixed order: the plain right, then edit, then
        /// delete.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.Map, RightType.MapEdit, RightType.MapDelete);
        }
    }
}
