/*
 * Sets up the configuration layer for a generic DVR server entity: one general page, plus the
 * read, write and delete rights that govern it.
 */
using System;

using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class GenericDVRConfigLayerViewModel : ConfigLayerViewModel
    {
        private GenericDVRConfigPageViewModel _generalConfigPage = null;

        protected override void CreateConfigPages()
        {

            // The layer is classed under the server configuration mode, not the other-hardware
            // mode used by the ATS and ICX layers.
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;

            _generalConfigPage = new GenericDVRConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

          


        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.ServerCanReadGenericDVR,
                       RightType.ServerCanWriteGenericDVR, RightType.ServerCanDelGenericDVR);
        }
    }
}
