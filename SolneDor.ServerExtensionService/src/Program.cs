/*
 * Sets up logging from paths next to the executable's folder, then runs the extension service
 * either in the current console or under the Windows service control manager. The installer class
 * registers that service to start automatically under LocalSystem.
 */
using System;
using System.Configuration.Install;
using System.Linq;
using System.IO;
using System.ServiceProcess;
using System.Reflection;
using System.ComponentModel;
using SolneDor.Base;

namespace SolneDor.ServerExtensionService
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application: a Windows service, or in the console when started from one
        /// (or with -console, as under Mono).
        /// </summary>
        public static void Main(string[] args)
        {
            string currentDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // Both paths are built from the executable's folder: the log4net configuration comes
            // from the sibling conf folder, and the log file path points into the sibling log
            // folder.
            LoggerFactory.InitFromFileOrDefault(new FileInfo($"{currentDir}\\..\\conf\\va.log4net.xml").FullName, $"{currentDir}\\..\\log\\VA_Service.log");

            var service = new SolneDorExtensionService();
            // UserInteractive is true when started from a desktop or console session; the -console
            // switch forces console mode even when that flag is false.
            if (Environment.UserInteractive || args.Contains("-console"))
                service.RunInConsole();
            else
                System.ServiceProcess.ServiceBase.Run(new System.ServiceProcess.ServiceBase[] {service});
        }
    }

    [RunInstaller(true)]
    public class WinRunInstaller : System.Configuration.Install.Installer
    {
        public WinRunInstaller()
        {
            ServiceInstaller serviceInstaller = new ServiceInstaller();
            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();

            processInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            // The service control manager starts and stops the service under this installed name.
            serviceInstaller.ServiceName = "VMS_VA";
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            serviceInstaller.Description = "SolneDor Video Analytics Service";

            Installers.Add(serviceInstaller);
            Installers.Add(processInstaller);
        }
    }
}
