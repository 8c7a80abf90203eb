using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Simple holder for the serialized ExportPreparation
    /// </summary>
    public class ExportPreparation : HeavyweightEntity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExportPreparation() : this(-1, "unnamed")
        {
        }

        /// <summary>
        /// The content of the file with the ExportPreparation
        /// </summary>
        public string SerializedExportPreparation { get; set; } = string.Empty;

        /// <inheritdoc />
        public ExportPreparation(long id, string name) : base(id, name, EntityType.ExportPreparation, -1)
        {
        }
    }
}
