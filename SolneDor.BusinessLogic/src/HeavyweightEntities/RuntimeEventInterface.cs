/*
 * Runtime application record for an event interface plug-in, with manufacturer, type, version and
 * path, all empty by default.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class RuntimeEventInterface : RuntimeVersatileApplication
  {
    public string PluginManufacturer = "";
    public string PluginType = "";
    public string PluginVersion = "";
    public string PluginPath = "";
  }
}
