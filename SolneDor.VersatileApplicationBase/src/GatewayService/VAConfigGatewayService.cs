using System;
using System.Data;
using System.IO.Abstractions;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Config entry for GatewayService!
    /// </summary>
    public class VAConfigGatewayService : SolneDor.VersatileApplicationBase.VersatileApplicationConfig
    {
        /// <summary>
        /// To save the SOAPIP 
        /// </summary>
        public string SoapIP = "127.0.0.1";

        /// <summary>
        /// To save the SOAPPort 
        /// </summary>
        public int SoapPort = 62000;

        /// <summary>
        /// To save the RTSPPort
        /// </summary>
        public int RtspPort = 9100;

        /// <summary>
        /// To save the ComPort
        /// </summary>
        public int ComPort = 4;
        
        /// <summary>
        /// To save the WorkstationNumber
        /// </summary>
        public int WorkstationNumber = -1;

        /// <summary>
        /// Constructor!
        /// </summary>
        public VAConfigGatewayService(IFileSystem fileSystem)
            : base(fileSystem)
        {
            // Name and Tablename choose the database table whose row this config reads and writes.
            this.Name = "Gateway Service";
            this.Tablename = "SolneDorSGSConfig";
        }

        /// <summary>
        /// Get a 'dump' of all gateway config values!
        /// </summary>
        /// <param name="ob">Value array</param>
        /// <param name="str">Key array</param>
        public override void GetAll(out object[] ob, out string[] str)
        {
            // Both arrays are parallel and must keep the same order; Force32Bit is written under
            // the key "x86" and RestartMode under "PeriodicRestart".
            ob = new object[]{ConfigID, Name, ServiceID, ServerIP, ServerPort, SoapIP, SoapPort, RtspPort, ModulIP, ModulPort, Port, LastChanges, Force32Bit, ComPort, WorkstationNumber, RestartMode};
            str = new string[] { "ConfigID", "Name", "ServiceID", "ServerIP", "ServerPort", "SoapIP", "SoapPort", "RtspPort", "ModulIP", "ModulPort", "Port", "LastChanges", "x86", "ComPort", "WorkstationNumber", "PeriodicRestart" };
        }

        /// <summary>
        /// Write parameters to row
        /// </summary>
        /// <param name="row">Row to save parameters in!</param>
        protected override void WriteToRow(DataRow row)
        {
            // Each column is written only if the table has it, so an older table layout does not
            // fail on save.
            base.WriteToRow(row);
            if(row.Table.Columns.Contains("SoapIP"))
                row["SoapIP"] = SoapIP;

            if (row.Table.Columns.Contains("SoapPort"))
                row["SoapPort"] = SoapPort.ToString();

            if(row.Table.Columns.Contains("RtspPort"))
                row["RtspPort"] = RtspPort.ToString();
        }

        /// <summary>
        /// Read paramters from row!
        /// </summary>
        /// <param name="row">Row to read from</param>
        protected override void SetAll(DataRow row)
        {
            base.SetAll(row);
            // Write new values ...
            SoapIP = row["SoapIP"].ToString();
            // SoapPort and RtspPort are required, and a missing or non-numeric value throws;
            // ComPort and WorkstationNumber below keep their defaults when unreadable.
            SoapPort = Int32.Parse(row["SoapPort"].ToString());
            RtspPort = Int32.Parse(row["RtspPort"].ToString());
            try
            {
                ComPort = Int32.Parse(row["ComPort"].ToString());
            }
            catch { }
            try
            {
                WorkstationNumber = Int32.Parse(row["WorkstationNumber"].ToString());
            }
            catch { }
            Log.Info("SetAll", "  SOAP IP: " + SoapIP);
            Log.Info("SetAll", "  SOAP Port: " + SoapPort);
            Log.Info("SetAll", "  RTSP Port: " + RtspPort);
        }

    }
}
