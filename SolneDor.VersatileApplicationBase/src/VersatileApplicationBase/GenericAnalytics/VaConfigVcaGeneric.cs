/*
 * Holds settings for a VCA analytics module and maps them to and from a DataRow. SetAll reads the
 * plugin path and two capability flags after the base fields, and WriteToRow stores the flags,
 * adding any missing column first.
 */
using System;
using System.Data;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase.GenericAnalytics;

public class VaConfigVcaGeneric : VersatileApplicationConfig
{
    public string PluginPath = "";
    public bool CanObjectTracking = true;
    public bool CanLpr;

    public VaConfigVcaGeneric(IFileSystem fileSystem) : base(fileSystem)
    {
        Name = "SolneDor VCA API";
        Tablename = "SolneDorVcaApi";
    }

    public override void GetAll(out object[] ob, out string[] str)
    {
        ob = new object[] { ConfigID, Name, ServiceID, ModulIP, ServerIP, ModulPort, Port, ServerPort, PluginPath, LastChanges, Force32Bit, RestartMode };
        // Names match ob by position, so PluginPath is stored under VcaPlugin and Force32Bit under
        // x86.
        str = new string[] { "ConfigID", "Name", "ServiceID", "ModulIP", "ServerIP", "ModulPort", "Port", "ServerPort", "VcaPlugin", "LastChanges", "x86", "PeriodicRestart" };
    }

    protected override void SetAll(DataRow row)
    {
        base.SetAll(row);
        PluginPath = row["VcaPlugin"].ToString();
        // A missing column or unparsable text resets both flags to tracking on and LPR off, even
        // if the first flag parsed.
        try
        {
            CanObjectTracking = bool.Parse(row["VcaPluginOT"].ToString());
            CanLpr = bool.Parse(row["VcaPluginLPR"].ToString());
        }
        catch
        {
            CanObjectTracking = true;
            CanLpr = false;
        }
        Log.Info("SetAll", "  Plugin Path: " + PluginPath);
    }

    protected override void WriteToRow(DataRow row)
    {
        base.WriteToRow(row);
        // Flags are written as True or False text, which bool.Parse in SetAll reads back.
        if (row.Table.Columns.Contains("VcaPluginOT"))
            row["VcaPluginOT"] = CanObjectTracking.ToString();
        else
        {
            row.Table.Columns.Add("VcaPluginOT");
            row["VcaPluginOT"] = CanObjectTracking.ToString();
        }
        if (row.Table.Columns.Contains("VcaPluginLPR"))
            row["VcaPluginLPR"] = CanLpr.ToString();
        else
        {
            row.Table.Columns.Add("VcaPluginLPR");
            row["VcaPluginLPR"] = CanLpr.ToString();
        }
    }
}
