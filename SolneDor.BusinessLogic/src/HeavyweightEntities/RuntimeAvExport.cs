/*
 * AV export service entity serialized under the root AVExportService. Constructors chain down to
 * the three-argument form, which assigns ID, name, MediaID (-1 by default) and Type
 * AVEXPORTSERVICE directly.
 */
using SolneDor.Base;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [XmlRoot("AVExportService")]
    public class RuntimeAvExport : RuntimeVersatileApplication
    {
        public RuntimeAvExport()
            : this(-1, "unnamed")
        {

        }
        public RuntimeAvExport(long id, string name)
            : this(id, name, -1)
        {

        }
        public RuntimeAvExport(long id, string name, long mediaID)
        {
            this.ID = id;
            this.Name = name;
            this.MediaID = mediaID;
            this.Type = EntityType.AVEXPORTSERVICE;
        }
    }
}
