using System.Data;
using System.IO.Abstractions;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase.EventInterface
{
    /// <summary>
    /// The configuration of an event-interface module: besides the common settings, the folder of its SEI plug-in
    /// (column SEIPlugin; below EventPlugins, or a full path).
    /// </summary>
    public class EventInterfaceConfig : VersatileApplicationConfig
    {
        public string PluginPath = "";

        public EventInterfaceConfig(IFileSystem fileSystem) : base(fileSystem)
        {
            Name = "Event Interface Module";
            Tablename = ConstantsVA.TABLENAME_EVENT_INTERFACE;
        }

        public override void GetAll(out object[] ob, out string[] str)
        {
            ob = new object[] { ConfigID, Name, ServiceID, ModulIP, ServerIP, ModulPort, ServerPort, PluginPath, LastChanges, Force32Bit, RestartMode };
            str = new string[] { "ConfigID", "Name", "ServiceID", "ModulIP", "ServerIP", "ModulPort", "ServerPort", ConstantsVA.COLUMN_NAME_SEI_PLUGIN, "LastChanges", "x86", "PeriodicRestart" };
        }

        protected override void SetAll(DataRow row)
        {
            base.SetAll(row);
            PluginPath = row.Table.Columns.Contains(ConstantsVA.COLUMN_NAME_SEI_PLUGIN) ? row[ConstantsVA.COLUMN_NAME_SEI_PLUGIN].ToString() : "";
        }
    }
}
