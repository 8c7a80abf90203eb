/*
 * Extends the base module configuration with MaxQueueLoad. GetAll exposes the values and their
 * column names as two parallel arrays, WriteToRow stores the setting in a DataRow, and SetAll
 * reads it back. Subclasses can supply a table name through GetTableName, which GetAll applies
 * before building the arrays.
 */
using System.Data;
using System.IO.Abstractions;
using SolneDor.Base;


namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    public class VideoAnalyticsConfigAdaptiveRecognitionHungary : VersatileApplicationConfig
    {
        public int MaxQueueLoad = 4;

        public VideoAnalyticsConfigAdaptiveRecognitionHungary(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        public override void GetAll(out object[] ob, out string[] str)
        {
            // The table name comes from the virtual GetTableName. The base returns empty, which keeps the current name.
            var tableName = this.GetTableName();
            if (!string.IsNullOrEmpty(tableName))
            {
                this.Tablename = tableName;
            }
            // Each ob entry lines up with the name at the same index in str. Force32Bit is stored
            // as x86 and RestartMode as PeriodicRestart, so both arrays must change together.
            ob = new object[]
                     {
                         this.ConfigID,
                         this.Name,
                         this.ServiceID,
                         this.ModulIP,
                         this.ServerIP,
                         this.ModulPort,
                         this.Port,
                         this.MaxQueueLoad,
                         this.ServerPort,
                         this.LastChanges,
                         this.Force32Bit,
                         this.RestartMode
                     };
            str = new[]
                      {
                          "ConfigID",
                          "Name",
                          "ServiceID",
                          "ModulIP",
                          "ServerIP",
                          "ModulPort",
                          "Port",
                          "MaxQueueLoad",
                          "ServerPort",
                          "LastChanges",
                          "x86",
                          "PeriodicRestart"
                      };
        }

        protected override void WriteToRow(DataRow row)
        {
            base.WriteToRow(row);

            // The value is written as a string, and only when the column exists; a table without
            // that column is left as it is.
            if (row.Table.Columns.Contains("MaxQueueLoad"))
            {
                row["MaxQueueLoad"] = this.MaxQueueLoad.ToString();
            }
        }

        protected override void SetAll(DataRow row)
        {
            base.SetAll(row);

            try
            {
                // A missing column, a DBNull value (which ToString turns into an empty string) or
                // non-numeric text all end in the catch and the default of 4.
                this.MaxQueueLoad = int.Parse(row["MaxQueueLoad"].ToString());
            }
            catch
            {
                this.Log.Error("SetAll", "Missing MaxQueueLength in Config File. Setting default of 4");
                this.MaxQueueLoad = 4;
            }
        }

        protected virtual string GetTableName()
        {
            return string.Empty;
        }
    }
}
