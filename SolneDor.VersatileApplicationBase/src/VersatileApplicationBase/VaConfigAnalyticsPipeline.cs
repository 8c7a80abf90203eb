/*
 * Gives the Analytics Pipeline configuration its display name and table, and maps its settings to
 * table columns. GetAll supplies the values and column names for writing a row. SetAll reads a row
 * back using only the base class's handling.
 */
using System.Data;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Configuration for the Analytics Pipeline
    /// </summary>
    public class VaConfigAnalyticsPipeline : VersatileApplicationConfig
    {
        public VaConfigAnalyticsPipeline(IFileSystem fileSystem) : base(fileSystem)
        {
            Name = "SolneDor Analytics Pipeline";
            Tablename = ConstantsVA.TablenameAnalyticsPipeline;
        }

        public override void GetAll(ref object[] ob, ref string[] str)
        {
            // Both arrays are parallel, so each value ob[i] is stored under column name str[i],
            // and their orders must match. For example, ModulPort at index 5 pairs with
            // "ModulPort", and Port at index 6 pairs with "Port". Adding a setting means inserting
            // its value and its column name at the same index.
            ob = new object[] {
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

            str = new string[] {
                ConstantsVA.ColumnNameConfigID,
                ConstantsVA.ColumnNameName,
                ConstantsVA.ColumnNameServiceID,
                ConstantsVA.ColumnNameModulIP,
                ConstantsVA.ColumnNameServerIP,
                ConstantsVA.ColumnNameModulPort,
                ConstantsVA.ColumnNameUDPPort,
                ConstantsVA.ColumnNameServerPort,
                ConstantsVA.ColumnNameLastChanges,
                ConstantsVA.ColumnNameForce32,
                ConstantsVA.ColumnNameRestartMode
            };
        }

        protected override void SetAll(DataRow row)
        {
            // Nothing beyond the base fields is read, because this configuration has no extra
            // columns.
            base.SetAll(row);
        }
    }
}
