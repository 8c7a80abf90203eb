using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Represents the grid layer config layer model, which is responsible for managing the configuration view of a grid layer.
    /// </summary>
    public class GridLayerConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Private Members

        /// <summary>
        /// Logger is keyed to the declaring type, found by reflection at type initialization.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Config Page used to manage grids
        /// </summary>
        protected GridLayerGeneralConfigPageViewModel generalConfigPage;
        #endregion

        #region Constructor

        /// <summary>
        ///  Construct a new instance of <see cref="GridLayerConfigLayerViewModel"/>.
        /// </summary>
        public GridLayerConfigLayerViewModel()
        {
            // Set here and again in CreateConfigPages, so the layer never scrolls vertically or
            // resizes, whatever the base class does in between.
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        #endregion

        #region ConfigLayerViewModel implementation

        /// <summary>
        /// Override Method. Create the configuration pages for the grid layer model.
        /// </summary>
        protected override void CreateConfigPages()
        {
            // Selects the caption shown for layers in the config mode.
            this.ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameLayers;

            generalConfigPage = new GridLayerGeneralConfigPageViewModel();
            AddConfigPage(generalConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        /// <summary>
        /// Gets the Entity Right types.
        /// </summary>
        /// <returns>
        /// Returns a tuple with Read, Write and Feature Entity Right Types.
        /// </returns>
        protected override System.Tuple<SolneDor.Base.RightType, SolneDor.Base.RightType, SolneDor.Base.RightType> GetRightTypes()
        {
            // The order is read, write, feature; callers take the items of the tuple by position.
            return new System.Tuple<Base.RightType, Base.RightType, Base.RightType>(Base.RightType.READ_GRID, Base.RightType.WRITE_GRID, Base.RightType.FEATURE_GRID);
        }

        /// <summary>
        /// Is called when this LayerViewModel gets selected by the user in the 
        /// ConfigLayerView. Can be used to perform actions that need to be performed 
        /// on Selection
        /// </summary>
        public override void LayerSelected()
        {
            base.LayerSelected();
            // The page only exists after CreateConfigPages has run, so selecting or deselecting
            // the layer earlier is a no-op for the page.
            if (generalConfigPage != null)
            {
                generalConfigPage.PageShow();
            }
        }

        /// <summary>
        /// Is called when this LayerViewModel gets deselected by the user in the 
        /// ConfigLayerView. Can be used to perform actions that need to be performed 
        /// on Deselection
        /// </summary>
        public override void LayerDeselected()
        {
            base.LayerDeselected();
            if (generalConfigPage != null)
            {
                generalConfigPage.PageHide();
            }
        }

        /// <summary>
        /// Closes the layer, all pages are closed and Model is disposed.
        /// </summary>
        protected override void CloseLayer()
        {
            // The base class closes the layer first, and the grid views are disposed afterwards.
            base.CloseLayer();

            // The cast in foreach assumes every page is a GridLayerGeneralConfigPageViewModel; any
            // other page type would throw InvalidCastException.
            foreach (GridLayerGeneralConfigPageViewModel page in ConfigPages)
            {
                if (page.GridLayerVM != null)
                    page.GridLayerVM.Dispose();
            }
        }

        #endregion
    }
}
