/*
 * Finds plugin classes in DLLs under a plugin folder and creates one instance of each.
 * LoadPlugins() builds the search path and passes it to LoadPlugins(path). That method feeds every
 * DLL in each immediate subfolder to LoadPluginsFromDLL. LoadPluginsFromDLL loads the assembly,
 * picks the concrete types implementing DVRPlugin and wraps each instance, its type and its folder
 * in a DVRPluginInfo. Errors at each level are sent as text through LogEvent rather than thrown,
 * so callers get whatever was gathered before the failure.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using SolneDor.DVRPluginAPI;

namespace SolneDor.DVRPluginBase
{
    /// <summary>
    /// Class to load dvrplugins
    /// </summary>
    public class DVRPluginLoader
    {
        /// <summary>
        /// Event for logging 
        /// </summary>
        public event Action<string> LogEvent;

        /// <summary>
        /// public ctor
        /// </summary>
        public DVRPluginLoader()
        {
        }

        /// <summary>
        /// Logs the given text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void Log(String text)
        {
            // With no subscriber the message is silently dropped.
            if (this.LogEvent != null)
                this.LogEvent(text);
        }

        /// <summary>
        /// Load all plugins 
        /// </summary>
        /// <returns></returns>
        public List<DVRPluginInfo> LoadPlugins()
        {
            List<string> pluginSearchPaths = new List<string>();
            string pluginPath = @"..\..\..\..\DVRPlugins\x86";
            string curDir = Environment.CurrentDirectory;
            Path.Combine(curDir, pluginPath);
            // GetFullPath resolves the relative path against the process's current directory, so
            // the result depends on where the process was started. For example, C:\a\b\c\d\e gives
            // C:\a\DVRPlugins\x86.
            pluginPath = Path.GetFullPath(pluginPath);
            pluginSearchPaths.Add(pluginPath);

            List<DVRPluginInfo> result = new List<DVRPluginInfo>();

            try
            {
                foreach (string path in pluginSearchPaths)
                {
                    List<DVRPluginInfo> plugins = LoadPlugins(pluginPath);
                    if (plugins != null && plugins.Count > 0)
                    {
                        result.AddRange(plugins);
                    }
                }
            }
            catch (Exception e)
            {
                // This also catches the exception that LoadPlugins(path) throws when the folder
                // does not exist, so an empty list comes back instead.
                this.Log($"Exception: {e}");
            }
            return result;
        }

        private List<DVRPluginInfo> LoadPluginsFromDLL(string filename)
        {
            List<DVRPluginInfo> dvrplugins = new List<DVRPluginInfo>();
            try
            {
                Type dvrPluginType = typeof(DVRPlugin);
                Assembly assembly = null;
                try
                {
                    assembly = Assembly.LoadFrom(filename);                                   
                }
                catch (Exception)
                {
                    // Files that are not loadable .NET assemblies, such as native libraries
                    // sitting beside a plugin, end up here and yield an empty list.
                    this.Log("Skip: " + filename);
                }

                if (assembly == null)
                    return dvrplugins;

                // GetTypes can throw when some types fail to load; the outer catch then logs it
                // and returns an empty list for this file.
                Type[] types = assembly.GetTypes();
                List<Type> dvrPluginTypes = new List<Type>();

                foreach (Type type in types)
                {
                    // Interfaces and abstract classes cannot be instantiated, so only concrete
                    // implementations are kept.
                    if (type.GetInterface(dvrPluginType.FullName) != null && type.IsInterface == false && type.IsAbstract == false)//this is a plugin
                    {
                        dvrPluginTypes.Add(type);
                    }
                }

                // Returns null here rather than an empty list; LoadPlugins(path) checks for both.
                if(dvrPluginTypes.Count < 1)
                    return null;

                foreach (Type type in dvrPluginTypes)
                {
                    object instance = null;
                    try
                    {
                        instance = Activator.CreateInstance(type);
                    }
                    catch (Exception e)
                    {
                        this.Log($"Exception create instance: {e}");
                        // A failed constructor ends the scan of this assembly, keeping only the
                        // plugins created before it.
                        return dvrplugins;
                    }

                    // The as-cast gives null if the type only matched the interface by name
                    // through a different loaded copy of it, and such a type is skipped.
                    DVRPlugin newDVRPlugin = instance as DVRPlugin;
                    if (newDVRPlugin != null)
                    {
                        var plugin = new DVRPluginInfo(newDVRPlugin, type);
                        // CreateNewInstance later adds this folder to the native DLL search path.
                        plugin.PluginPath = Path.GetDirectoryName(assembly.Location);
                        dvrplugins.Add(plugin);
                    }
                }
            }
            catch (Exception e)
            {
                this.Log($"Exception load Assembly: {e}");
            }
            return dvrplugins;
        }

        /// <summary>
        /// Load all dvr plugins in the folder and its subfolders
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public List<DVRPluginInfo> LoadPlugins(string path)
        {
            // Only DLLs directly inside each immediate subfolder are scanned. Files in the given
            // folder itself and in deeper levels are not read. GetDirectories runs outside the
            // try, so a missing folder throws to the caller.
            List <DVRPluginInfo> dvrplugins = new List<DVRPluginInfo>();
            //plugins in subfolders
            string[] folders = Directory.GetDirectories(path);
            try
            {
                foreach (var folder in folders)
			    {
                    DirectoryInfo currentDirectory = new DirectoryInfo(folder);
                    FileInfo[] filenames = currentDirectory.GetFiles("*.dll");
                    foreach (FileInfo filename in filenames)
                    {
                        string assemblyPath = filename.FullName;
                        var subList = LoadPluginsFromDLL(assemblyPath);
                        if (subList != null && subList.Count > 0)
                        {
                            dvrplugins.AddRange(subList);
                        }
                    }
			    }
            }
            catch (Exception e)
            {
                this.Log($"Exception: {e}");
            }
            return dvrplugins;
        }
    }
}
