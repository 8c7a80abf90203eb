/*
 * Edits global LPR settings through a single page. CreateConfigPages sets the server mode label
 * and registers the page, SaveConfiguration forwards saving to that page and returns its Error
 * result, and GetRightTypes supplies the matching read, write and delete rights.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI
{
  public class LPRGlobalSettingsConfigLayerViewModel : ConfigLayerViewModel
  {
    private LPRGlobalSettingsConfigPageViewModel _pageViewModel;

    protected override Error SaveConfiguration()
    {
      return _pageViewModel.SaveConfiguration();
    }

    protected override void CreateConfigPages()
    {
      ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;

      _pageViewModel = new LPRGlobalSettingsConfigPageViewModel();
      base.AddConfigPage(_pageViewModel);
    }

    protected override Tuple<RightType, RightType, RightType> GetRightTypes()
    {
      return Tuple.Create(RightType.ReadLPRGlobalSettingsConfiguration, RightType.WriteLPRGlobalSettingsConfiguration, RightType.DeleteLPRGlobalSettingsConfiguration);
    }
  }
}
