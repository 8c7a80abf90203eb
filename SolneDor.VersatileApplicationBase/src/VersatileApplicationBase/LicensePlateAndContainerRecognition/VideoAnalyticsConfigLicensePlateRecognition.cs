/*
 * Configures the LPR module: it fixes the name and table name and adds NumberOfSimultanLicenses as
 * a thirteenth value after the inherited ones.
 */
using System.Data;
using SolneDor.Base;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    public class VideoAnalyticsConfigLicensePlateRecognition : VideoAnalyticsConfigAdaptiveRecognitionHungary
    {
        public int NumberOfSimultanLicenses;

        public VideoAnalyticsConfigLicensePlateRecognition(IFileSystem fileSystem) : base(fileSystem)
        {
            this.Name = "LPR-Modul";
            this.Tablename = "SolneDorLPRConfig";
        }

        /// <summary>
        /// Returns the same name the constructor sets. GetAll here does not call the base, so the
        /// base's table-name step does not run through this class's GetAll.
        /// </summary>
        protected override string GetTableName()
        {
            return "SolneDorLPRConfig";
        }

        public override void GetAll(out object[] ob, out string[] str)
        {
            // Indexes 0 to 11 must follow the base class order and names, because the arrays are
            // built here instead of by the base; index 12 holds the added setting.
            ob = new object[13];
            ob[0] = this.ConfigID;
            ob[1] = this.Name;
            ob[2] = this.ServiceID;
            ob[3] = this.ModulIP;
            ob[4] = this.ServerIP;
            ob[5] = this.ModulPort;
            ob[6] = this.Port;
            ob[7] = this.MaxQueueLoad;
            ob[8] = this.ServerPort;
            ob[9] = this.LastChanges;
            ob[10] = this.Force32Bit;
            ob[11] = this.RestartMode;
            ob[12] = this.NumberOfSimultanLicenses;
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
                          "PeriodicRestart",
                          "NumberOfSimultanLicenses"
                      };
        }

        protected override void SetAll(DataRow row)
        {
            base.SetAll(row);

            if (row.Table.Columns.Contains("NumberOfSimultanLicenses"))
            {
                // Read only when the column exists. Unlike MaxQueueLoad there is no fallback, so
                // an empty or non-numeric value throws out of SetAll.
                this.NumberOfSimultanLicenses = int.Parse(row["NumberOfSimultanLicenses"].ToString());
            }
        }

        protected override void WriteToRow(DataRow row)
        {
            base.WriteToRow(row);

            if (row.Table.Columns.Contains("NumberOfSimultanLicenses"))
            {
                // Written as an int, while the base writes MaxQueueLoad as a string.
                row["NumberOfSimultanLicenses"] = this.NumberOfSimultanLicenses;
            }
        }
    }
}
