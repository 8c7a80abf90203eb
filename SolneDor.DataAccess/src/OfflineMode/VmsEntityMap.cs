/*
 * A CsvHelper class map that ties eleven VMSEntity properties to CSV columns named exactly like
 * the properties. CSV headers must match these names for reading and writing.
 */
using System;
using CsvHelper.Configuration;

namespace SolneDor.DataAccess.OfflineMode
{
    internal sealed class VmsEntityMap : ClassMap<VMSEntity>
    {
        public VmsEntityMap()
        {
            Map(m => m.ID, true).Name("ID");
            Map(m => m.Name, true).Name("Name");
            Map(m => m.Type, true).Name("Type");
            Map(m => m.MediaID, true).Name("MediaID");
            Map(m => m.Enabled, true).Name("Enabled");
            Map(m => m.Status, true).Name("Status");
            Map(m => m.PhysicalParent, true).Name("PhysicalParent");
            Map(m => m.PhysicalIndex, true).Name("PhysicalIndex");
            Map(m => m.LogicalParent, true).Name("LogicalParent");
            Map(m => m.LogicalIndex, true).Name("LogicalIndex");
            Map(m => m.Configuration, true).Name("Configuration");
        }
    }
}
