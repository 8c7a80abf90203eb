using System;
using System.Windows.Forms;

namespace SolneDor.VcaApiPluginTest
{
    public static class Program
    {
        /// <summary>
        /// Starts the tester with the plug-in DLL named as the first argument.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Length > 0 ? args[0] : string.Empty));
        }
    }
}
