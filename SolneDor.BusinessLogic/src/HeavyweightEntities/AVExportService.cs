using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Entity that represents an AV-Export Service
    /// </summary>
    public class AVExportService : HeavyweightEntity
    {
        #region Constructor/Destructor

        /// <summary>
        /// The default constructor for AVExportService
        /// </summary>
        public AVExportService()
            : this(-1, "unnamed")
        {
        }

        /// <summary>
        /// Initializes an instance of the AVExportService class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        public AVExportService(long id, string name)
            : this(id, name, -1)
        {
        }

        /// <summary>
        /// Initializes an instance of the AVExportService class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="mediaID">The media id of the icon.</param>
        public AVExportService(long id, string name, long mediaID)
            : base(id, name, EntityType.AVEXPORTSERVICE, mediaID)
        {
        }
        #endregion

        #region Function

        /// <summary>
        /// Override method of HeavyweightEntity
        /// </summary>
        /// <returns>The copy of the current HeavyweightEntity</returns>
        protected override HeavyweightEntity CreateCopy()
        {
            // Returns only a blank instance; the base class is expected to copy the field values
            // into it.
            return new AVExportService();
        }
        #endregion
    }
}
