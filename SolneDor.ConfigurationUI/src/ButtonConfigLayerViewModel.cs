/*
 * Configures buttons as a config layer. CreateConfigPages picks a mode label by OEM variant and
 * registers a general page and then an action page, in that order. GetRightTypes supplies the
 * read, write and delete rights for button configuration. Dispose releases the action page before
 * passing control to the base class.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI
{
  public class ButtonConfigLayerViewModel : ConfigLayerViewModel
  {
    private ButtonGeneralConfigPageViewModel _generalConfigPage;
    private ButtonActionConfigPageViewModel _actionConfigPage;

    protected override void CreateConfigPages()
    {
      // The SSI variant labels this layer as triggers instead of buttons; both labels come from
      // resources.
      if (OemResources.IsOnSSIVersion)
        ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameTriggers;
      else
        ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameButtons;

      _generalConfigPage = new ButtonGeneralConfigPageViewModel();
      base.AddConfigPage(_generalConfigPage);

      _actionConfigPage = new ButtonActionConfigPageViewModel();
      base.AddConfigPage(_actionConfigPage);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _actionConfigPage.Dispose();
      }
      base.Dispose(disposing);
    }

    protected override Tuple<RightType, RightType, RightType> GetRightTypes()
    {
      return Tuple.Create(RightType.ReadButtonConfiguration, RightType.WriteButtonConfiguration, RightType.DeleteButtonConfiguration);
    }
  }
}
