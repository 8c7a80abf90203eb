/*
 * Runs the program at the given path as a child process and blocks the calling thread until it
 * exits; a failure to start is logged as an error rather than thrown.
 */
using System;
using System.Diagnostics;
using SolneDor.Base;

namespace SolneDor.ServerExtensionProcessController
{
    internal class IntermissionHandler
    {

        private readonly ILogger Log = LoggerFactory.GetLogger(typeof(IntermissionHandler));
        private string MyPath = string.Empty;

        internal IntermissionHandler(string path)
        {
            MyPath = path;
        }

        public void Execute()
        {
            Log.Info("Execute", "Executing [" + MyPath + "]");
            try
            {
                var p = new Process { EnableRaisingEvents = true, StartInfo = new ProcessStartInfo(MyPath) };
                p.Start();
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                Log.Error("Execute", ex.Message);
            }

            // Logged even after a failed start, because the catch block does not return.
            Log.Info("Execute", "DONE      [" + MyPath + "]");
        }

    }
}
