/*
 * Configures the VCA API with its display name and table. It extends the base settings with a
 * plugin path, which is written through GetAll and read back through SetAll.
 */
using System.Data;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Configuration for VCA API
    /// </summary>
    public class VaConfigVcaGeneric : VersatileApplicationConfig
    {
        /// <summary>
        /// Stays empty until SetAll reads a row, and is stored in the VcaPlugin column.
        /// </summary>
        public string PluginPath = "";

        public VaConfigVcaGeneric(IFileSystem fileSystem) : base(fileSystem)
        {
            Name = "SolneDor VCA API";
            Tablename = ConstantsVA.TablenameVcaApi;
        }

        public override void GetAll(ref object[] ob, ref string[] str)
        {
            // Same pairing as the column array below. PluginPath sits at index 8, matching
            // ColumnNameVcaPlugin, so both arrays must shift together when an entry is added.
            ob = new object[] {
                ConfigID,
                Name,
                ServiceID,
                ModulIP,
                ServerIP,
                ModulPort,
                Port,
                ServerPort,
                PluginPath,
                LastChanges,
                Force32Bit,
                RestartMode
            };

            str = new string[] {
                ConstantsVA.ColumnNameConfigID,
                ConstantsVA.ColumnNameName,
                ConstantsVA.ColumnNameServiceID,
                ConstantsVA.ColumnNameModulIP,
                ConstantsVA.ColumnNameServerIP,
                ConstantsVA.ColumnNameModulPort,
                ConstantsVA.ColumnNameUDPPort,
                ConstantsVA.ColumnNameServerPort,
                ConstantsVA.ColumnNameVcaPlugin,
                ConstantsVA.ColumnNameLastChanges,
                ConstantsVA.ColumnNameForce32,
                ConstantsVA.ColumnNameRestartMode
            };
        }

        protected override void SetAll(DataRow row)
        {
            base.SetAll(row);
            // Read after the base fields. The row must have a VcaPlugin column, or the DataRow
            // indexer throws. A DBNull value becomes an empty string.
            PluginPath = row[ConstantsVA.ColumnNameVcaPlugin].ToString();
            Log.Info("SetAll", "  Plugin Path: " + PluginPath);
        }
    }
}
