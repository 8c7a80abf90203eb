/*
 * Holds the transcoding gateway module's default name, table and ports, and GetAll returns eleven
 * column names paired by position with their values.
 */
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase.Transcoding
{
    public class VideoAnalyticsConfigTranscodingEngine : VersatileApplicationConfig
	{
		public override void GetAll(out object[] ob, out string[] str)
		{
			// x86 pairs with Force32Bit, and PeriodicRestart pairs with RestartMode.
			str = new string[11]
			{ "ConfigID", "Name", "ServiceID", "ModulIP", "ServerIP", "ModulPort", "Port", "ServerPort", "LastChanges", "x86",
				"PeriodicRestart"
			};

			ob = new object[11]
			{
                ConfigID, Name, ServiceID, ModulIP, ServerIP, ModulPort, Port, ServerPort, LastChanges, Force32Bit, RestartMode
			};
		}

		public VideoAnalyticsConfigTranscodingEngine(IFileSystem fileSystem) : base(fileSystem)
		{
			Name = "Transcoding-Gateway-Modul";
			Tablename = "SolneDorTransgateConfig";
			ModulPort = 60608;
			Port = 60728;
		}
	}
}
