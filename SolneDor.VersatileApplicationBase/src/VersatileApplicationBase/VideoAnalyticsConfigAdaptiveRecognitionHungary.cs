/*
 * Holds the settings shared by the adaptive-recognition modules, chiefly the recognition queue
 * limit MaxQueueLoad, and maps them to and from data rows. GetAll exports a fixed list of base
 * fields plus MaxQueueLoad for the module table. WriteToRow and SetAll extend the base row
 * handling with the MaxQueueLoad column. Subclasses supply their table name through GetTableName.
 */
using SolneDor.Base;
using System.Data;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    public class VideoAnalyticsConfigAdaptiveRecognitionHungary : VersatileApplicationConfig
    {
        public bool Hiddenstart;

        public bool SQL;

        public bool SQLSync;

        public bool AutoRun = true;

        public bool AutoReload = true;

        public bool AutoSave = true;

        public string SQLServer = "";

        public string SQLUsername = "";

        public string SQLPassword = "";

        public string SQLDataBase = "";

        public string SQLTable = "";

        public int DeleteAfterDays = 7;

        /// <summary>
        /// Caps the recognition job queue; a container-code service copies it into its
        /// JobQueue.Size when it is constructed.
        /// </summary>
        public int MaxQueueLoad = 4;

        public VideoAnalyticsConfigAdaptiveRecognitionHungary(IFileSystem fileSystem) : base(fileSystem) { }

        public override void GetAll(ref object[] ob, ref string[] str)
        {
            // The table name is refreshed from the subclass override before export, so a
            // subclass's GetTableName decides which table is named; the base's empty one keeps the current name.
            var tableName = this.GetTableName();
            if (!string.IsNullOrEmpty(tableName))
            {
                this.Tablename = tableName;
            }
            // The ob and str arrays are paired by index: the value at position i is stored under
            // the name at i. For example, Force32Bit at index 10 goes under "x86" and RestartMode
            // at 11 under "PeriodicRestart", so both arrays must change together.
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
            str = new string[]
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
            // Rows from a table without this column are left untouched instead of throwing; the
            // value is written as text, e.g. "4".
            if (row.Table.Columns.Contains("MaxQueueLoad"))
            {
                row["MaxQueueLoad"] = this.MaxQueueLoad.ToString();
            }
        }

        protected override void SetAll(DataRow row)
        {
            base.SetAll(row);
            // A missing column, a DBNull (its ToString is empty) or a non-numeric value all make
            // the parse throw, so each of these cases logs and resets to 4.
            try
            {
                this.MaxQueueLoad = int.Parse(row["MaxQueueLoad"].ToString());
            }
            catch 
            {
                Log.Error("SetAll", "Missing MaxQueueLength in Config File. Setting default of 4");
                this.MaxQueueLoad = 4;
            }
        }

        protected virtual string GetTableName() => "";
    }
}
