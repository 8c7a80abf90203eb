/*
 * Configuration for a generic DVR module that reports its settings as index-paired value and name
 * arrays, and sets its table name and default name when constructed.
 */
namespace SolneDor.VersatileApplicationBase.GenericDVR
{
    public class GenericDVRConfig : VersatileApplicationConfig
    {
        public override void GetAll(out object[] ob, out string[] str)
        {
            ob = new object[] { this.ConfigID, this.Name, this.ServiceID, this.ModulIP, this.ServerIP, this.ModulPort, this.Port, this.ServerPort, this.LastChanges, this.Force32Bit, this.RestartMode };
            // Names pair with the values above by position, so Force32Bit is reported as "x86" and
            // RestartMode as "PeriodicRestart"; reordering either array breaks the pairing.
            str = new string[] { "ConfigID", "Name", "ServiceID", "ModulIP", "ServerIP", "ModulPort", "Port", "ServerPort", "LastChanges", "x86", "PeriodicRestart" };
        }

        protected override void SetAll(System.Data.DataRow row)
        {
            base.SetAll(row);
        }

        public GenericDVRConfig(System.IO.Abstractions.IFileSystem fileSystem)
            : base(fileSystem)
        {
            // Uses whatever ConfigID holds once the base constructor has run.
            this.Name = "Generic DVR " + this.ConfigID;
            this.Tablename = "GenericDVRConfig";
        }
    }
}
