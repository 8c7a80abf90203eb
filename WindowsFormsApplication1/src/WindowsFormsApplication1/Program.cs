/*
 * Starts a Windows Forms application that reads configV+.xml, collects its Param elements into a
 * dictionary with lowercase keys, and checks that five mandatory keys are present. From the
 * companyname value it builds a provider name, loads VPlus<Name>Imp.dll and creates the first type
 * in it that implements INVRProvider. The provider is initialized and handed to MainForm together
 * with the parameters, a camera settings dictionary and a command-line parser. The form runs only
 * if its constructor did not flag failure. Afterwards every connection key the provider lists is
 * logged out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VideoPlusInterface;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Linq;
using System.IO;
using System.Runtime.CompilerServices;

namespace WindowsFormsApplication1
{
    static class Program
    {
        /// <summary>
        /// The logger is named after the declaring type, Program.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
         
        

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            log.Info("Application started.");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            

            // load params from XML
            XDocument config = null ;
            try
            {
                // The relative name is resolved against the current working directory. Any load or
                // parse failure ends Main after a message box.
                config = XDocument.Load("configV+.xml");
            }
            catch
            {
                MessageBox.Show("Failed to load configV+.xml " );
                return;
            }             

            // Load provider settings file
            Dictionary<string, string> myParams = new Dictionary<string, string>();
            Dictionary<string, string> cameraSettings = new Dictionary<string, string>();
            
            // ParseConfig already shows a message for each problem it finds, so this only adds the
            // closing notice.
            if ((config == null) || (!ParseConfig(config, myParams, cameraSettings)) )
            {
                MessageBox.Show("Application will now close");
                return;
            }
            
            // Instansiate company specific provider:
            INVRProvider provider= null;
            // The indexer cannot throw here, because ParseConfig returns true only when
            // "companyname" exists. An empty value skips everything, so Main returns without
            // showing a form.
            if (myParams["companyname"].ToString() != "")
            {
                //The CompanyName will be capitalized the first letter and lowercase the rest!
                string implementationName = myParams["companyname"].Substring(0, 1).ToUpper() + myParams["companyname"].Substring(1).ToLower();
                provider = CreateProviderInstance(implementationName);
                if (provider == null)
                {
                    MessageBox.Show("Cann't find implimentation:VPlus"+implementationName+"Imp");
                    Application.Exit();
                    return;
                }

                // The provider is initialized before MainForm is constructed with it.
                provider.Initialize();                
                CommandLineParser parser = new CommandLineParser(args);
                Form f;
                try
                {
                    f = new MainForm(provider, myParams , cameraSettings, parser);
                    // MainForm reports a failed construction through this flag instead of
                    // throwing, and the unused form is disposed.
                    if (!((MainForm)f).FailedConstructor) //no exceptions and all are well - run program
                    {
                        Application.Run(f);
                    }
                    else
                        f.Dispose();
                }
                catch (Exception e)
                {
                    // This catches exceptions from the constructor or from Application.Run. The
                    // logout loop below still runs afterwards.
                    MessageBox.Show(e.Message);
                }
                
                //Log out of every connection
                List<string> closeableKeys = new List<string>();
                foreach (var item in provider.ConnectionCameraNames)
                {
                    closeableKeys.Add(item.Key.ToString());
                }
                for (int index = 0; index < closeableKeys.Count; index++)
                {
                    provider.Logout(closeableKeys[index]);                    
                }
            }            
        }

        /// <summary>
        /// Returns the created provider, or null on any failure. Exceptions are logged and shown in
        /// a message box, but an assembly without a matching type returns null silently.
        /// </summary>
        public static INVRProvider CreateProviderInstance(string assemblyInfo)
        {
            try
            {
                string binDirPath = System.AppDomain.CurrentDomain.BaseDirectory;                
                string assemblyPath = binDirPath;

                log.Debug("CreateProviderInstance: assemblyInfo: " + assemblyInfo);
                
                // support seperate provider folder (in order to use other company libs)
                // expected folder : <assemblyPath>\<assemblyInfo>
                if (Directory.Exists(assemblyPath + "\\" + assemblyInfo))
                {
                    assemblyPath = assemblyPath + "\\" + assemblyInfo + "\\";
                    log.Debug("CreateProviderInstance: assemblyPath: " + assemblyPath);

                    // enumerate the other company's DLLs
                    var otherCompanyDlls = new DirectoryInfo(assemblyPath).GetFiles("*.*");

                    // add handler for resolving dependencies
                    AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                    {
                        string requestedName = new AssemblyName(args.Name).Name;
                        var fi = otherCompanyDlls.FirstOrDefault(i => string.Equals(Path.GetFileNameWithoutExtension(i.Name), requestedName, StringComparison.OrdinalIgnoreCase));
                        if (fi == null) return null;
                        return Assembly.LoadFrom(fi.FullName);
                    };
                }

                // This gives <base>\<Name>\VPlus<Name>Imp.dll when the subfolder exists, otherwise
                // the DLL is taken straight from the base directory.
                assemblyPath = assemblyPath + "VPlus" + assemblyInfo + "Imp.dll";
                Assembly Implementation = Assembly.LoadFrom(assemblyPath);
                Type type = null;
                if (Implementation != null) 
                {
                    //Is the provider in the dll?
                    Type interfaceType = typeof(INVRProvider);
                    // GetTypes throws ReflectionTypeLoadException when some types cannot load, for
                    // example because a dependency is missing. That case is handled by the first
                    // catch below.
                    Type[] types = Implementation.GetTypes();

                    // The first type whose interfaces include INVRProvider wins. The inner break
                    // only leaves the interface loop, so the outer check is needed to stop
                    // scanning types.
                    foreach (Type t in types)
                    {
                        Type[] iTypes = t.GetInterfaces();
                        foreach (Type iType in iTypes)
                        {
                            if (iType == interfaceType)
                            {
                                log.Debug("CreateProviderInstance: Interface found ");
                                type = t;
                                break;
                            }
                        }
                        if (type != null) 
                            break;
                    }

                    if (type != null)
                    {
                        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assemblyPath);
                        log.Debug("Assembly found version: " + fileVersionInfo.FileVersion);
                        // Activator.CreateInstance needs a public parameterless constructor. If
                        // there is none, it throws and the general catch below handles it.
                        return (INVRProvider)Activator.CreateInstance(type);    
                    }
                    else
                        return null; 
                }
                
                //the provider wasnt found
                return null;

            }
            catch (ReflectionTypeLoadException ex)
            {
                log.Debug("ReflectionTypeLoadException Exception " + ex.Message);
                // Collects each loader exception's message, plus its fusion log when it is a
                // FileNotFoundException with one. The executable's directory is appended at the
                // end.
                var sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    FileNotFoundException exFileNotFound = exSub as FileNotFoundException;
                    if (exFileNotFound != null)
                    {
                        if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFound.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }
                // CodeBase is a file URI. Its escaped path is unescaped and reduced to the
                // containing directory.
                var executable = Assembly.GetExecutingAssembly().CodeBase;
                var path = new UriBuilder(executable).Path;
                var directory = Uri.UnescapeDataString(path);
                sb.AppendLine(System.IO.Path.GetDirectoryName(directory));
                string errorMessage = sb.ToString();
                MessageBox.Show(errorMessage);
                return null;

            }
            catch (TypeInitializationException ex)
            {
                log.Debug("TypeInitializationException Exception:: " + ex.Message);
                // The inner exception of a TypeInitializationException carries the actual error
                // raised by the static initializer.
                log.Debug("Inner Exception:: " + ex.InnerException.Message);
                MessageBox.Show("Program::CreateProviderInstance:: " + ex.Message);
                return null;
            }
            catch (Exception ex)
            {
                log.Debug("General Exception::" + ex.Message);
                Exception InnerEx = ex.InnerException;
                String sInnerExMessage = "Inner Exception:: ";
                // Walks the whole inner-exception chain, and the prefix grows by one marker per
                // level of depth.
                while (InnerEx != null)
                {
                    log.Debug(sInnerExMessage + InnerEx.Message);
                    InnerEx = InnerEx.InnerException;
                    sInnerExMessage += "::Inner Exception:: ";
                }                
                MessageBox.Show("Program::CreateProviderInstance:: " + ex.Message);
                return null;
            }


        }

        /// <summary>
        /// Fills myParams from every Param element at any depth, with names lowercased so that
        /// later lookups ignore case. A missing Value becomes an empty string, and for duplicate
        /// names the first value is kept after a warning. Each Param needs a Name attribute. The
        /// method returns false only when a mandatory key is absent, and camera settings are not
        /// touched here.
        /// </summary>
        private static bool ParseConfig(XDocument config, Dictionary<string, string> myParams, Dictionary<string, string> cameraSettings)
        {
            var param = from c in config.Descendants("Param")
                        select c;

            foreach (XElement xel in param)
            {
                string attName = xel.Attribute("Name").Value.ToLower();
                string attValue;

                if (xel.Attribute("Value") == null)
                {
                    MessageBox.Show("Value for param '" + attName + "' was not defined , defaulting to empty string");
                    attValue = "";
                }
                else
                    attValue = xel.Attribute("Value").Value;
                
                if (myParams.ContainsKey(attName))
                    MessageBox.Show("Key " + attName + " already has value: " + myParams[attName]);
                else
                    myParams.Add(attName, attValue);
            }
            

            // These names are lowercased before lookup to match the stored keys. Every missing key
            // is reported before the method returns.
            string[] mandatoryFields ={"AccessControlUsername", "AccessControlPassword", "TCPAddress","CompanyName","Language"};
            bool detectedMissingParam = false;
            foreach (string realtimeKey in mandatoryFields)
            {
                if (!myParams.ContainsKey(realtimeKey.ToLower()))
                {
                    MessageBox.Show("The mandatory paramater '" + realtimeKey+"' in the XML file is mising. Please update the XML file and restart.");
                    detectedMissingParam = true;
                }
            }

            if (detectedMissingParam)
                return false;            

            return true;

        }
    }
}
