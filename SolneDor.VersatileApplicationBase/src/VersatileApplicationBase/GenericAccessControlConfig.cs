/*
 * Configuration for the generic access control service. GetAll returns field values and column
 * names as parallel arrays, and the constructor sets the default name and the table name.
 */
using System.Data;

namespace SolneDor.VersatileApplicationBase
{
	public class GenericAccessControlConfig : VersatileApplicationConfig
	{
		public override void GetAll( out object[] ob, out string[] str )
		{
			ob = new object[] { ConfigID, Name, ServiceID, ModulIP, ServerIP, ModulPort, Port, ServerPort, LastChanges, Force32Bit, RestartMode };
			// Two names differ from their fields: Force32Bit is stored as x86 and RestartMode as
			// PeriodicRestart.
			str = new string[] { "ConfigID", "Name", "ServiceID", "ModulIP", "ServerIP", "ModulPort", "Port", "ServerPort", "LastChanges", "x86", "PeriodicRestart" };
		}

		protected override void SetAll( DataRow row )
		{
			base.SetAll( row );
		}

		public GenericAccessControlConfig( System.IO.Abstractions.IFileSystem fileSystem ) : base (fileSystem)
		{
			Name = "Generic Access Control " + ConfigID;
			Tablename = "GenericAccessControlConfig";
		}
	}
}
