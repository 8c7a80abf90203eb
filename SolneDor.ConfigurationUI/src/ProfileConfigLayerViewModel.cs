/*
 * Configures profiles as a config layer with three pages registered in order: general, image
 * settings and video wall module mapping. Vertical scrolling for the layer is turned off and
 * IsResizeable is set to disabled, both in the constructor and again after the pages are added in
 * CreateConfigPages. The liveview rights govern access.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
  public class ProfileConfigLayerViewModel : Controls.ConfigLayerViewModel
  {
    private ProfileGeneralConfigPageViewModel _generalConfigPage;
    private ProfileImageSettingsConfigPageViewModel _imageSettingsConfigPage;
    private ProfileVideoWallModuleMappingConfigPageViewModel _videoWallModuleMappingConfigPage;

    public ProfileConfigLayerViewModel()
    {
      IsVerticalScrollableDisabledForLayer = true;
      IsResizeable = ScrollBarVisibility.Disabled;
    }

    protected override void CreateConfigPages()
    {
      ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameProfile;

      _generalConfigPage = new ProfileGeneralConfigPageViewModel();
      base.AddConfigPage(_generalConfigPage);

      _imageSettingsConfigPage = new ProfileImageSettingsConfigPageViewModel();
      base.AddConfigPage(_imageSettingsConfigPage);

      _videoWallModuleMappingConfigPage = new ProfileVideoWallModuleMappingConfigPageViewModel();
      base.AddConfigPage(_videoWallModuleMappingConfigPage);

      // Reapplied after the AddConfigPage calls, so whatever these settings were after adding
      // pages, they end as set here.
      IsVerticalScrollableDisabledForLayer = true;
      IsResizeable = ScrollBarVisibility.Disabled;
    }

    protected override Tuple<RightType, RightType, RightType> GetRightTypes()
    {
      return Tuple.Create(RightType.ReadLiveviewConfiguration, RightType.WriteLiveviewConfiguration, RightType.DeleteLiveviewConfiguration);
    }
  }
}
