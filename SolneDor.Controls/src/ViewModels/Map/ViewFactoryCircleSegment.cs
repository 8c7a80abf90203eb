/*
 * Supplies the circle-segment icon views, creating a new config-mode or user-mode control on each
 * call.
 */
using SolneDor.Controls.Map;
using System.Windows.Controls;

namespace SolneDor.Controls.ViewModels.Map
{
    class ViewFactoryCircleSegment : IViewFactory
    {
        public Control CreateConfigModeView()
        {
            return new IconViewCircleSegmentConfigMode();

        }

        public Control CreateUserModeView()
        {
            return new IconViewCircleSegment();
        }
    }
}
