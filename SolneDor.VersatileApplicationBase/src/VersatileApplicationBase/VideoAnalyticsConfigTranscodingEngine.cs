/*
 * Configures the transcoding gateway module. It gives the module its name, its
 * SolneDorTransgateConfig table and default module and listening ports. It exports the common base
 * fields in the same eleven-entry layout as the other plain modules.
 */
using System.Data;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    public class VideoAnalyticsConfigTranscodingEngine : VersatileApplicationConfig
    {
        public override void GetAll(ref object[] ob, ref string[] str)
        {
            // Values and names are paired by index, e.g. Force32Bit at index 9 is stored as "x86".
            // Adding a field means inserting it at the same position in both arrays.
            ob = new object[]
            {
                ConfigID,
                Name,
                ServiceID,
                ModulIP,
                ServerIP,
                ModulPort,
                Port,
                ServerPort,
                LastChanges,
                Force32Bit,
                RestartMode
            };
            str = new string[]
            {
                "ConfigID",
                "Name",
                "ServiceID",
                "ModulIP",
                "ServerIP",
                "ModulPort",
                "Port",
                "ServerPort",
                "LastChanges",
                "x86",
                "PeriodicRestart"
            };
        }
        
        protected override void SetAll(DataRow row)
        {
            // No extra columns are read, so row loading is entirely the base behaviour.
            base.SetAll(row);
        }
        
    
        public VideoAnalyticsConfigTranscodingEngine(IFileSystem fileSystem) : base(fileSystem)
        {
            this.Name = "Transcoding-Gateway-Modul";
            this.Tablename = "SolneDorTransgateConfig";
            // These port defaults are assigned after the base constructor has run, so they replace
            // whatever values it set.
            this.ModulPort = 60608;
            this.Port = 60728;
        }
    }
}
