/*
 * Edits LPR groups as a config layer with one group page, registered under the LPR group mode
 * label. GetRightTypes returns the read, write and delete rights for LPR group configuration, in
 * that order.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI
{
  public class LPRGroupConfigLayerViewModel : ConfigLayerViewModel
  {
    private LPRGroupConfigPageViewModel _groupPage;

    protected override void CreateConfigPages()
    {
      ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameLPRGroup;

      _groupPage = new LPRGroupConfigPageViewModel();

      base.AddConfigPage(_groupPage);
    }

    protected override Tuple<RightType, RightType, RightType> GetRightTypes()
    {
      return Tuple.Create(RightType.ReadLPRGroupConfiguration, RightType.WriteLPRGroupConfiguration, RightType.DeleteLPRGroupConfiguration);
    }
  }
}
