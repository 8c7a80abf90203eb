/*
 * A test page view model that records whether UpdateViewModel, PageShow and PageHide were called
 * instead of running their base behaviour, and builds its grid layer view model directly from
 * LayerHeavyweightEntity. The flags start false in the constructor and are only ever set to true,
 * so each instance reports whether a call happened at least once.
 */
using SolneDor.Media;
using SolneDor.BusinessLogic;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    public class TestableGridLayerGeneralConfigPageViewModel : GridLayerGeneralConfigPageViewModel
    {
        public TestableGridLayerGeneralConfigPageViewModel()
        {
            UpdateViewmodelCalled = false;
            PageShowCalled = false;
            PageHideCalled = false;
        }

        protected override GridLayerViewModel CreateGridLayer()
        {
            GridLayer grid = new GridLayer(LayerHeavyweightEntity);

            return new GridLayerViewModel(grid, null, true);
        }

        public override void UpdateViewModel()
        {
            // The base implementation is not called, so no real refresh happens; only the flag
            // changes.
            UpdateViewmodelCalled = true;
        }

        public override void PageHide()
        {
            PageHideCalled = true;
        }

        public override void PageShow()
        {
            PageShowCalled = true;
        }

        public bool UpdateViewmodelCalled
        {
            get;
            private set;
        }

        public bool PageShowCalled
        {
            get;
            private set;
        }

        public bool PageHideCalled
        {
            get;
            private set;
        }
    }
}
