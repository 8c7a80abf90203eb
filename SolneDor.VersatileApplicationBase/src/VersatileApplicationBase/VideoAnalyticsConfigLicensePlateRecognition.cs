/*
 * Configures the license-plate module, adding a count of simultaneous licenses to the inherited
 * recognition settings. The count is exported by GetAll and read and written in data rows only
 * when the table has its column. The table name SolneDorLPRConfig is set in the constructor and
 * also returned by GetTableName.
 */
using System.Data;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    public class VideoAnalyticsConfigLicensePlateRecognition : VideoAnalyticsConfigAdaptiveRecognitionHungary
    {
        public int NumberOfSimultanLicenses;

        public VideoAnalyticsConfigLicensePlateRecognition(IFileSystem fileSystem) : base(fileSystem)
        {
            this.Name = "LPR-Modul";
            this.Tablename = "SolneDorLPRConfig";
        }

        protected override string GetTableName() => "SolneDorLPRConfig";

        /// <summary>
        /// Replaces the base GetAll without calling it, so the GetTableName refresh of Tablename
        /// does not run here. The first twelve pairs match the base layout and
        /// NumberOfSimultanLicenses is appended at index 12.
        /// </summary>
        public override void GetAll(ref object[] ob, ref string[] str)
        {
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
                this.RestartMode,
                this.NumberOfSimultanLicenses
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
                "PeriodicRestart",
                "NumberOfSimultanLicenses"
            };
        }

        protected override void SetAll(DataRow row)
        {
            base.SetAll(row); 
            // Without the column, the field keeps its current value (0 unless set). With the
            // column, a non-numeric value is not caught here, unlike MaxQueueLoad in the base.
            if (row.Table.Columns.Contains("NumberOfSimultanLicenses"))
            {
                NumberOfSimultanLicenses = int.Parse(row["NumberOfSimultanLicenses"].ToString());
            }
        }

        protected override void WriteToRow(DataRow row)
        {
            base.WriteToRow(row);
            if (row.Table.Columns.Contains("NumberOfSimultanLicenses"))
            {
                // Stored as an int, whereas the base writes MaxQueueLoad as a string.
                row["NumberOfSimultanLicenses"] = NumberOfSimultanLicenses;
            }
        }
    }
}
