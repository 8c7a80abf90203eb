/*
 * Finds plugins by scanning each immediate subfolder of a root path for DLLs, loading every
 * assembly and creating one instance of each concrete type that implements ACSPlugin. Folders that
 * produced at least one plugin are remembered, so the AssemblyResolve handler registered in the
 * constructor can resolve a missing dependency from a same-named DLL in one of those folders.
 * CreateNewInstance later builds fresh instances from the recorded type, after adding the plugin's
 * folder to the native DLL search path. Most load failures are logged at info level and skipped
 * instead of thrown.
 */
using SolneDor.ACSPluginAPI;
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SolneDor.VersatileApplicationBase
{
  public class ACSPluginLoader : IACSPluginLoader
  {
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    public static extern int AddDllDirectory(string newDirectory);

    /// <summary>
    /// Folders that yielded plugins, without duplicates, probed in insertion order by
    /// LoadFromSameFolder.
    /// </summary>
    readonly List<string> PluginsFromPaths = new List<string>();

    public ACSPluginLoader()
    {
      // Registered on the whole AppDomain, so each constructed loader adds its own resolve
      // handler.
      AppDomain.CurrentDomain.AssemblyResolve += LoadFromSameFolder;
    }

    private Assembly LoadFromSameFolder(object sender, ResolveEventArgs args)
    {
      try
      {
        foreach (string fromPath in PluginsFromPaths)
        {
          string assemblyPath = Path.Combine(fromPath, new AssemblyName(args.Name).Name + ".dll");
          if (File.Exists(assemblyPath))
          {
            return Assembly.LoadFrom(assemblyPath);
          }
        }
      }
      catch (Exception exc)
      {
        Log.Info("LoadFromSameFolder", $"{exc.GetType().Name} occured: {exc.Message}");
      }
      // Null tells the runtime that this handler could not resolve the assembly.
      return null;
    }

    private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private List<ACSPluginInfo> LoadPluginsFromDLL(string filename)
    {
      List<ACSPluginInfo> plugins = new List<ACSPluginInfo>();
      try
      {
        Type typeOfPlugin = typeof(ACSPlugin);
        Assembly usbAssembly = null;
        try
        {
          usbAssembly = Assembly.LoadFrom(filename);
        }
        catch (Exception exc)
        {
          Log.Info("LoadPluginsFromDLL", $"{exc.GetType().Name} occured for {filename} at Assembly.LoadFrom: {exc.Message}");
        }

        // A file that cannot be loaded as an assembly gives an empty list.
        if (usbAssembly == null)
        {
          return plugins;
        }

        
        Type[] typesOfLoadedPlugins = usbAssembly.GetTypes();


        List<Type> foundPlugins = new List<Type>();
        foreach (var type in typesOfLoadedPlugins)
        {
          // Keeps only types that can be instantiated and implement ACSPlugin, either directly or
          // through a base type.
          if (type.GetInterface(typeOfPlugin.FullName) != null && !type.IsInterface && !type.IsAbstract)
          {
            foundPlugins.Add(type);
          }
        }

        // An assembly with no plugin types gives null, not an empty list, so LoadPlugins checks
        // for both.
        if (foundPlugins.Count < 1)
        {
          return null;
        }

        foreach (Type foundPlugin in foundPlugins)
        {
          object loadedPlugin;
          try
          {
            loadedPlugin = Activator.CreateInstance(foundPlugin);
          }
          catch (Exception exc)
          {
            Log.Info("LoadPluginsFromDLL", $"{exc.GetType().Name} occured for {foundPlugin.Name}: {exc.Message}");
            // One constructor failure ends the scan of this assembly and returns only the plugins
            // created before it.
            return plugins;
          }

          if (loadedPlugin is ACSPlugin)
          {
            ACSPluginInfo inf = new ACSPluginInfo(loadedPlugin as ACSPlugin, foundPlugin);
            // This folder is passed to AddDllDirectory later by CreateNewInstance.
            inf.PluginPath = Path.GetDirectoryName(usbAssembly.Location);
            plugins.Add(inf);
          }
        }
      }
      catch (Exception exc)
      {
        Log.Info("LoadPluginsFromDLL", $"{exc.GetType().Name} occured for {filename}: {exc.Message}");
      }
      return plugins;
    }

    public List<ACSPluginInfo> LoadPlugins(string path)
    {
      List<ACSPluginInfo> loadedPlugins = new List<ACSPluginInfo>();

      // This call is outside the try, so a missing or unreadable root path throws to the caller.
      // DLLs placed directly in the root are never scanned, only those one subfolder level down.
      string[] subDirs = Directory.GetDirectories(path);

      try
      {
        foreach (string dir in subDirs)
        {
          DirectoryInfo di = new DirectoryInfo(dir);
          FileInfo[] dlls = di.GetFiles("*.dll");
          foreach (FileInfo dll in dlls)
          {
            string dllFile = dll.FullName;
            List<ACSPluginInfo> acsPlugins = LoadPluginsFromDLL(dllFile);
            if (acsPlugins != null && acsPlugins.Count > 0)
            {
              loadedPlugins.AddRange(acsPlugins);
              // Only folders whose DLLs produced plugins become resolve locations for
              // dependencies.
              if (!PluginsFromPaths.Contains(dll.DirectoryName))
              {
                PluginsFromPaths.Add(dll.DirectoryName);
              }
            }
          }
        }
      }
      catch (Exception exc)
      {
        Log.Info("LoadPlugins", $"{exc.GetType().Name} occured for {path}: {exc.Message}");
      }
      return loadedPlugins;
    }

    public ACSPlugin CreateNewInstance(ACSPluginInfo pluginInfo)
    {
		// Lets native dependencies in the plugin folder be found while the instance is created.
		// The return value is ignored.
		AddDllDirectory(pluginInfo.PluginPath);
      object newInstance;
      try
      {
        newInstance = Activator.CreateInstance(pluginInfo.TypeOfPlugin);
      }
      catch (Exception)
      {
        // A construction failure gives null without logging.
        return null;
      }
      return newInstance as ACSPlugin;
    }
  }
}
