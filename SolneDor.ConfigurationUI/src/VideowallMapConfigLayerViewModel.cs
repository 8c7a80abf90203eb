/*
 * Config layer for a videowall map: it has one general page, is neither vertically scrollable nor
 * resizable, and is governed by the videowall map rights.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    public class VideowallMapConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Private Fields

        private VideowallMapGeneralConfigPageViewModel _generalConfigPage;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Scrolling and resizing are disabled at construction, and again in CreateConfigPages
        /// after the page is added.
        /// </summary>
        public VideowallMapConfigLayerViewModel()
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        #endregion Public Constructors

        #region Protected Methods
        protected override void CreateConfigPages()
        {
            // The layer is labelled with the videowall config mode name rather than the server
            // one.
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameVideowall;

            _generalConfigPage = new VideowallMapGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The rights are given in the order visibility, read, edit.
            return new Tuple<RightType, RightType, RightType>(
                RightType.VisibilityVideowallMaps,
                RightType.ReadVideowallMaps,
                RightType.EditVideowallMaps);
        }

        #endregion Protected Methods
    }
}
