/*
 * Configuration layer for time range entities. It adds one general page and reports the
 * TimeRanges, TimeRangesEdit and TimeRangesDelete right types. Unlike the map and profile layers,
 * it leaves the base scroll and resize settings unchanged.
 */
using System;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.TimeRange
{
    public class TimeRangeConfigLayerViewModel : ConfigLayerViewModel
    {
        private TimeRangeGeneralConfigPageViewModel _generalConfigPage;

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameTime;

            // General page
            _generalConfigPage = new TimeRangeGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
        }

        /// <summary>
        /// Returns the three time range right types in the order plain, edit, delete.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.TimeRanges, RightType.TimeRangesEdit,
                RightType.TimeRangesDelete);
        }

        public TimeRangeConfigLayerViewModel() : base(null)
        {

        }
    }
}
