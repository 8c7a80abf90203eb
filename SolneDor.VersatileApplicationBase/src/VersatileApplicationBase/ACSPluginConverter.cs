/*
 * Turns any ACSPlugin into an ACSPluginVersion02: a plugin that already implements it is returned
 * unchanged, and any other plugin is wrapped in ACSPluginWrapper.
 */
using SolneDor.ACSPluginAPI;

namespace SolneDor.VersatileApplicationBase
{
  public class ACSPluginConverter : IACSPluginConverter
  {
    public ACSPluginVersion02 Convert(ACSPlugin plugin)
    {
      ACSPluginVersion02 converted = plugin as ACSPluginVersion02;
      if (converted == null)
      {
        converted = new ACSPluginWrapper(plugin);
      }
      return converted;
    }
  }
}
