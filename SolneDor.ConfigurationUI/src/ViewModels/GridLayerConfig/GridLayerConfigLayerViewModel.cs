/*
 * Configuration layer for grid layers, holding one general page. It turns off vertical scrolling
 * and resizing for the layer. It forwards layer select and deselect to that page's show and hide,
 * and disposes each page's grid layer view model when the layer closes.
 */
namespace SolneDor.ConfigurationUI.ViewModels.GridLayerConfig
{
    using global::System;
    using global::System.Windows.Controls;
    using Base;
    using BusinessLogic.HeavyweightEntities;
    using Controls.ViewModels.Configuration;
    using TextResources;

    public class GridLayerConfigLayerViewModel : ConfigLayerViewModel
    {
        protected GridLayerGeneralConfigPageViewModel GeneralConfigPage;

        public GridLayerConfigLayerViewModel()
            : base(null)
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameLayers;

            GeneralConfigPage = new GridLayerGeneralConfigPageViewModel();
            AddConfigPage(GeneralConfigPage);
            // The scroll and resize flags are set again after the page is added, just as in the
            // constructor.
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.ModifyGridLayer, RightType.DeleteGridLayer, RightType.AddGridLayer);
        }

        public override void LayerSelected()
        {
            base.LayerSelected();
            // GeneralConfigPage stays null until CreateConfigPages has run, so selection before
            // then only reaches the base class.
            if (GeneralConfigPage != null)
                GeneralConfigPage.PageShow();
        }

        public override void LayerDeselected()
        {
            base.LayerDeselected();
            if (GeneralConfigPage != null)
                GeneralConfigPage.PageHide();
        }

        protected override void CloseLayer()
        {
            base.CloseLayer();
            // The loop casts every entry in ConfigPages to the general grid page type, which holds
            // because CreateConfigPages adds only that page. GridLayerVM is null if
            // UpdateViewModel never ran on the page.
            foreach (GridLayerGeneralConfigPageViewModel item in ConfigPages)
            {
                if (item.GridLayerVM != null)
                    item.GridLayerVM.Dispose();
            }
        }
    }
}
