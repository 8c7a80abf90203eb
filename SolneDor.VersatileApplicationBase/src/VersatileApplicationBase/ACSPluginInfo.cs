/*
 * Pairs a created plugin instance with its concrete type, plus the folder of its assembly, which
 * is set after construction.
 */
using System;


using SolneDor.ACSPluginAPI;

namespace SolneDor.VersatileApplicationBase
{
  public class ACSPluginInfo
  {
    public string PluginPath {  get; set; }

    public ACSPlugin Plugin { get; }

    public Type TypeOfPlugin { get; }

    public ACSPluginInfo(ACSPlugin plugin, Type typeOfPlugin)
    {
      Plugin = plugin;
      TypeOfPlugin = typeOfPlugin;
    }
  }
}
