/*
 * Finds plugin classes in DLLs one folder level below a plugin root directory and wraps each
 * instance in an ACSPluginInfo. Each DLL that yields a plugin has its folder recorded, and an
 * AssemblyResolve handler searches those folders when a plugin's own dependencies cannot be found.
 * LoadPlugins() works out the root path and hands it to LoadPlugins(path), which calls
 * LoadPluginsFromDLL for every DLL. Most failures are logged through LogEvent and skipped rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using SolneDor.ACSPluginAPI;

namespace SolneDor.ACSPluginBase
{
    /// <summary>
    /// Plugin Loader. Just loads the ACSPlugins on request
    /// </summary>
    public class ACSPluginLoader
    {
        /// <summary>
        /// Short helper event to log
        /// </summary>
        public event Action<string> LogEvent;

        /// <summary>
        /// Distinct folders that held at least one plugin DLL, in discovery order; the resolve
        /// handler checks them in this order, so the first matching DLL wins.
        /// </summary>
        private List<string> PluginsFromPaths = new List<string>();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ACSPluginLoader()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            // Every new loader attaches its own handler to the current domain, and no code here
            // detaches it.
            domain.AssemblyResolve += new ResolveEventHandler(LoadFromSameFolder);
        }

        /// <summary>
        /// Log something
        /// </summary>
        /// <param name="text"></param>
        public void Log(string text)
        {
            // With no subscribers, the message is dropped silently.
            if (LogEvent != null)
            {
                LogEvent(text);
            }
        }

        /// <summary>
        /// Load all ACSPlugins
        /// </summary>
        /// <returns></returns>
        public List<ACSPluginInfo> LoadPlugins()
        {
            List<string> paths = new List<string>();

            //Where do we stand?
            string path = @"..\..\..\..\ACSPlugins\x86";

            //Build Full path
            path = Path.Combine(Environment.CurrentDirectory, path);
            // For example, a current directory of X:\w\x\y\z goes up four levels, so the root
            // becomes X:\ACSPlugins\x86.
            path = Path.GetFullPath(path);

            paths.Add(path);

            List<ACSPluginInfo> result = new List<ACSPluginInfo>();

            try
            {
                //Scan for each path
                foreach (string s in paths)
                {
                    var temp = LoadPlugins(path);
                    if (temp != null && temp.Count > 0)
                    {
                        result.AddRange(temp);
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing root makes Directory.GetDirectories throw inside LoadPlugins(path);
                // that exception lands here, and the method returns an empty list instead.
                Log("Exception: " + ex);
            }
            return result;
        }

        /// <summary>
        /// Runs only when the runtime fails to resolve an assembly; returning null passes the
        /// failure on to any other handler.
        /// </summary>
        private Assembly LoadFromSameFolder(object sender, ResolveEventArgs args)
        {
            try
            {
                foreach (string path in this.PluginsFromPaths)
                {

                    string pathDll = Path.Combine(path, new AssemblyName(args.Name).Name + ".dll");
                    if (File.Exists(pathDll))
                    {
                        Assembly ass = Assembly.LoadFrom(pathDll);
                        return ass;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        private List<ACSPluginInfo> LoadPluginsFromDLL(string filename)
        {
            var result = new List<ACSPluginInfo>();
            try
            {
                //Get Plugin type
                Type ACSPluginType = typeof(ACSPlugin);

                Assembly ass = null;
                try
                {
                    ass = Assembly.LoadFrom(filename);
                }
                catch (Exception)
                {
                    // DLLs that are not .NET assemblies fail here and are skipped instead of
                    // aborting the whole scan.
                    Log("Skip: " + filename);
                }
                if (ass == null)
                {
                    return result;
                }

                //Get all types in the assembly
                Type[] types = ass.GetTypes();

                //Find all types which are a plugin
                List<Type> pluginsInfile = new List<Type>();
                foreach (Type type in types)
                {
                    // The interface is matched by full name, so a type counts if it implements an
                    // interface with the ACSPlugin name.
                    if (type.GetInterface(ACSPluginType.FullName) != null
                        && type.IsInterface == false
                        && type.IsAbstract == false)
                    {
                        pluginsInfile.Add(type);
                    }
                }

                //No plugin found
                if (pluginsInfile.Count < 1)
                {
                    // Returns null here but an empty list elsewhere, so callers must check for
                    // both, as LoadPlugins(path) does.
                    return null;
                }

                foreach (Type type in pluginsInfile)
                {
                    //Create a new instance
                    object plugin = null;
                    try
                    {
                        plugin = Activator.CreateInstance(type);
                    }
                    catch (Exception ex)
                    {
                        Log("Exception create instance: " + ex);
                        // If one type fails to construct, this DLL's remaining plugin types are
                        // not tried, and only those already added are returned.
                        return result;
                    }

                    //is a plugin?
                    ACSPlugin p = plugin as ACSPlugin;
                    if (p != null)
                    {
                        ACSPluginInfo info = new ACSPluginInfo(p, type);
                        // CreateNewInstance later passes this folder to AddDllDirectory, so native
                        // dependencies next to the DLL can be found.
                        info.PluginPath = Path.GetDirectoryName(ass.Location);
                        result.Add(info);
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches exceptions from GetTypes, returning whatever was gathered so
                // far.
                Log("Exception load Assembly: " + ex);
            }
            return result;
        }

        /// <summary>
        /// Load Plugins from the given path
        /// </summary>
        /// <param name="path">Path to search plugins in</param>
        /// <returns>List of loaded plugins</returns>
        public List<ACSPluginInfo> LoadPlugins(string path)
        {
            List<ACSPluginInfo> result = new List<ACSPluginInfo>();

            // Only the direct subfolders of the path are scanned; DLLs placed in the path itself,
            // or nested deeper, are never found.
            string[] dirs = Directory.GetDirectories(path);

            try
            {
                foreach (string dir in dirs)
                {
                    DirectoryInfo di = new DirectoryInfo(dir);

                        //Scan dlls
                        foreach (FileInfo file in di.GetFiles("*.dll"))
                        {
                            string filename = file.FullName;
                            //Load all plugins from dll
                            var temp = LoadPluginsFromDLL(filename);
                            if (temp != null && temp.Count > 0)
                            {
                                result.AddRange(temp);
                                // The folder is recorded only once a DLL in it yields a plugin, so
                                // the resolve handler searches only folders that held plugins.
                                if (!this.PluginsFromPaths.Contains(file.DirectoryName))
                                {
                                    this.PluginsFromPaths.Add(file.DirectoryName);
                                }
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                Log("Exception: " + ex);
            }
            return result;
        }
    }
}
