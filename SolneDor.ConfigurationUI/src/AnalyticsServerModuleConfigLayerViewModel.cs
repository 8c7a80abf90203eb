/*
 * Config layer for an analytics server module: it sets the mode caption, adds one general page,
 * and supplies the view, add and modify right types, in that order.
 */
namespace SolneDor.ConfigurationUI
{
    using Base;

    public class AnalyticsServerModuleConfigLayerViewModel : ConfigLayerViewModel
    {
        protected override void CreateConfigPages()
        {
            ConfigModeType = TextResources.Resource1.ConfigLayersView_ConfigModeNameAnalyticsServer3D;

            var config = new AnalyticsServerModuleConfigPageViewModel();
            AddConfigPage(config);
        }

        protected override System.Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new System.Tuple<RightType, RightType, RightType>(
                RightType.MANAGE_ANALYTIC_SERVER_VIEW,
                RightType.MANAGE_ANALYTIC_SERVER_ADD,
                RightType.MANAGE_ANALYTIC_SERVER_MODIFY);
        }
    }
}
