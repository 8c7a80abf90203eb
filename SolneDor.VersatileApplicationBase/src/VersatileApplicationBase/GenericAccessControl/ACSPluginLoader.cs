/*
 * Finds access-control plugins in the subfolders of a given folder and records each one as its
 * type plus its folder. Later, it builds fresh instances from those records. LoadPlugins passes
 * every .dll in each immediate subfolder to LoadPluginsFromDLL and remembers each folder that
 * yielded a plugin. The AssemblyResolve handler hooked in the constructor then searches those
 * folders for dependencies the runtime cannot find. CreateNewInstance relies on the PluginPath
 * recorded during loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using SolneDor.ACSPluginAPI;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.GenericAccessControl
{
   public class ACSPluginLoader : IACSPluginLoader
   {
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ACSPluginLoader));
    public ACSPluginLoader()
    {
      AppDomain.CurrentDomain.AssemblyResolve += LoadFromSameFolder;
    }
       
    /// <summary>
    /// Holds the folders that produced at least one plugin, without duplicates and in discovery
    /// order; the resolver searches them in this order and takes the first folder that holds the
    /// file.
    /// </summary>
    private readonly List<string> _pluginsFromPaths = new List<string>();

    /// <summary>
    /// Adds a folder to the process's native DLL search path; CreateNewInstance uses it so native
    /// libraries next to a plugin can be found.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)] 
    public static extern int AddDllDirectory(string newDirectory);
    private Assembly LoadFromSameFolder(object sender, ResolveEventArgs args)
    {
      try
      {
        foreach (var pluginPath in _pluginsFromPaths)
        {
          var assemblyName = new AssemblyName(args.Name).Name + ".dll";
          var assemblyPath = Path.Combine(pluginPath, assemblyName);
          if (File.Exists(assemblyPath))
          {
            return Assembly.LoadFrom(assemblyPath);
          }
        }
      }
      catch (Exception e)
      {
        Log.Info("LoadFromSameFolder", $"{e.GetType().Name} occured: {e.Message}");
      }

      // Null tells the runtime that this handler could not supply the assembly, which includes the
      // case where loading it threw.
      return null;
    }

    /// <summary>
    /// Returns one info per concrete plugin type in the file: an empty list when the file can't be
    /// loaded or scanning throws, and null when it holds no plugin type, which LoadPlugins treats
    /// the same as empty.
    /// </summary>
    private List<ACSPluginInfo> LoadPluginsFromDLL(string filename)
    {
      var pluginInfoList = new List<ACSPluginInfo>();
      try
      {
        Type objType = typeof(ACSPlugin);
        Assembly assembly = null;
        try
        {
          assembly = Assembly.LoadFrom(filename);
        }
        catch (Exception e)
        {
          Log.Info("LoadPluginsFromDLL", $"{e.GetType().Name} occured for {filename} at Assembly.LoadFrom: {e.Message}");
        }
        if (assembly == default(Assembly)) return pluginInfoList;
        // GetTypes can throw if a referenced assembly can't be resolved, and the outer catch then
        // yields an empty list; a folder is only registered for resolving after one of its DLLs
        // yields a plugin, so it is not searched while its first DLL is scanned.
        var allTypes = assembly.GetTypes();
        List<Type> validPlugins = new List<Type>();
        foreach (var type in allTypes)
        {
          //verify that it is a concrete implementation of the plugin interface
          if (type.GetInterface(objType.FullName) != default(Type) && !type.IsInterface && !type.IsAbstract)
          {
            validPlugins.Add(type);
          }
        }
        if (validPlugins.Count < 1) return null;
        foreach (Type acsObj in validPlugins)
        {
          object instance;
          try
          {
            // Plugin types need a parameterless constructor; the first type that fails to
            // construct ends the scan, and the infos built so far are returned.
            instance = Activator.CreateInstance(acsObj);
          }
          catch (Exception e)
          {
            Log.Info("LoadPluginsFromDLL", $"{e.GetType().Name} occured for {acsObj.Name}: {e.Message}");
            return pluginInfoList;
          }
          
          var acs = instance as SolneDor.ACSPluginAPI.ACSPlugin;
          
          if (acs != null)
          {
            var acsPluginInfo = new ACSPluginInfo(acs, acsObj);

            // Records the folder the assembly was actually loaded from, which CreateNewInstance
            // later adds to the DLL search path.
            acsPluginInfo.PluginPath = Path.GetDirectoryName(assembly.Location);
            pluginInfoList.Add(acsPluginInfo);
          }
        }
      }
      catch (Exception e)
      {
        Log.Info("LoadPluginsFromDLL", $"{e.GetType().Name} occured for {filename}: {e.Message}");

      }
     

      return pluginInfoList;
    }

    public List<ACSPluginInfo> LoadPlugins(string path)
    {
      var plugins = new List<ACSPluginInfo>();
      // Only immediate subfolders and their top-level .dll files are scanned; files directly in
      // path are ignored.
      string[] pluginDirectories = Directory.GetDirectories(path);
      try
      {
        foreach (string dir in pluginDirectories)
        {
          var d = new DirectoryInfo(dir);
          foreach (var file in d.GetFiles("*.dll"))
          {
            var filepath = file.FullName;
            List<ACSPluginInfo> pluginsFromDLL = LoadPluginsFromDLL(filepath);
            if (pluginsFromDLL != null && pluginsFromDLL.Count > 0)
            {
              plugins.AddRange(pluginsFromDLL);
              if (!_pluginsFromPaths.Contains(file.DirectoryName))
              {
                _pluginsFromPaths.Add(file.DirectoryName);
              }
            }

          }
        }
      }
      catch (Exception e)
      {
        Log.Info("LoadPlugins", $"{e.GetType().Name} occured for {path}: {e.Message}");
      }
      return plugins;
    }
    public SolneDor.ACSPluginAPI.ACSPlugin CreateNewInstance(ACSPluginInfo pluginInfo)
    {
      // Runs before construction so that a constructor loading native libraries from the plugin
      // folder can find them.
      AddDllDirectory(pluginInfo.PluginPath);

      object instance;
      try
      {
        instance = Activator.CreateInstance(pluginInfo.TypeOfPlugin);
      }
      catch (Exception)
      {
        // Swallowing the exception is intended: the caller can't handle it anyway.
        return null;
      }

      return instance as SolneDor.ACSPluginAPI.ACSPlugin;
    }
   }
}
