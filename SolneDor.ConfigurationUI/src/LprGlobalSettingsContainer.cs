/*
 * Holds the LPR global settings: two colours paired with names, three switches and a list of
 * generic data field headers.
 */
using System.Collections.Generic;
using System.Windows.Media;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
  public class LprGlobalSettingsContainer
  {
    public KeyValuePair<string, Color> TextColor { get; set; }
    public KeyValuePair<string, Color> BackgroundColor { get; set; }
    public bool ActivateAutomaticUnknownMasterDataInput { get; set; }
    public bool ActivateAutomaticInvalidMasterDataInput { get; set; }
    public bool ActivateExportForUnknown { get; set; }
    public List<GenericDataFieldHeader> GenericHeaders { get; set; }

    public LprGlobalSettingsContainer()
    {
      // The list is created empty, so GenericHeaders is not null after construction.
      GenericHeaders = new List<GenericDataFieldHeader>();
    }
  }
}
