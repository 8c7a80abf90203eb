/*
 * Configuration for the analytics server. It exposes its settings as two index-aligned arrays of
 * values and column names, and the constructor sets the default name and table name.
 */
using System.IO.Abstractions;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
   public class VideoAnalyticsConfigDigitalBarriers : VersatileApplicationConfig
   {
      public override void GetAll(out object[] ob, out string[] str)
      {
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

         // Each name must stay at the same index as its value in ob. Force32Bit is stored under
         // "x86" and RestartMode under "PeriodicRestart".
         str = new[]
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

      public VideoAnalyticsConfigDigitalBarriers(IFileSystem fileSystem) : base(fileSystem)
      {
         // The constructor overwrites any Name or Tablename set by the base constructor.
         Name = "Analytics Server";
         Tablename = "BrateRioAnalyticsServer";
      }
   }
}
