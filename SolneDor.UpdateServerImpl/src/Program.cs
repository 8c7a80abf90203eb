using System;
using System.Linq;
using System.ServiceProcess;

namespace SolneDor.UpdateServerImpl
{
    internal static class Program
    {
        /// <summary>
        ///     Runs the update server as a Windows service, or in the console when started from one
        ///     (or with -console, as under Mono).
        /// </summary>
        private static void Main(string[] args)
        {
            var server = new UpdateServer();
            if (Environment.UserInteractive || args.Contains("-console"))
                server.RunInConsole(args);
            else
                ServiceBase.Run(server);
        }
    }
}
