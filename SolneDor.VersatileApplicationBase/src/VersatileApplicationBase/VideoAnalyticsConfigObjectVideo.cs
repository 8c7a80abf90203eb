/*
 * Configures the analytics and counting module. It exports the common base fields without any
 * queue limit and relies on base row loading, storing into the BrateRioObjectVideo table.
 */
using System.Data;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    public class VideoAnalyticsConfigObjectVideo : VersatileApplicationConfig
    {
        public override void GetAll(ref object[] ob, ref string[] str)
        {
            // Same index-paired layout as the adaptive-recognition export minus MaxQueueLoad,
            // giving eleven entries. ServerPort therefore sits at index 7, and the two arrays must
            // stay aligned.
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
            // Adds no columns of its own, so loading a row does exactly what the base does.
            base.SetAll(row);
        }
        
        public VideoAnalyticsConfigObjectVideo(IFileSystem fileSystem) : base(fileSystem)
        {
            this.Name = "Analytics & Counting";
            this.Tablename = "BrateRioObjectVideo";
        }
    }
}
