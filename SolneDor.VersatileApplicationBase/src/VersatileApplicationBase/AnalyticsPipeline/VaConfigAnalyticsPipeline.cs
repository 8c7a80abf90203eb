/*
 * Configuration for the analytics pipeline service; the constructor sets its default name and
 * table name.
 */
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase.AnalyticsPipeline
{
    public class VaConfigAnalyticsPipeline : VersatileApplicationConfig
    {
        public override void GetAll(out object[] ob, out string[] str)
        {
            ob = new object[] { ConfigID, Name, ServiceID, ModulIP, ServerIP, ModulPort, Port, ServerPort, LastChanges, Force32Bit, RestartMode };

            // These names match the values in GetAll by index, so both arrays must change
            // together. Force32Bit appears as x86 and RestartMode as PeriodicRestart.
            str = new string[] { "ConfigID", "Name", "ServiceID", "ModulIP", "ServerIP", "ModulPort", "Port", "ServerPort", "LastChanges", "x86", "PeriodicRestart" };
        }

        public VaConfigAnalyticsPipeline(IFileSystem fileSystem) : base(fileSystem)
        {
            Name = "SolneDor Analytics Pipeline";
            Tablename = "SolneDorAnalyticsPipeline";
        }
    }
}
