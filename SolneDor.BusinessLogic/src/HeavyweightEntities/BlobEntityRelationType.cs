using System.Drawing.Imaging;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Only GENERIC stores the bytes by type identifier. Every other value refers to one specific
    /// configuration.
    /// </summary>
    public enum BlobEntityRelationType
    {
        /// <summary>
        /// The default behavior of a blob entity relation where
        /// the transfered bytes are stored in a dictionary enumerated
        /// by the type identifer.
        /// </summary>
        GENERIC,

        /// <summary>
        /// A special blob relation that references the 
        /// Privacy Office configuration.
        /// </summary>
        PRIVACY_OFFICE,

        /// <summary>
        /// A special blob relation that references the
        /// interactive client preview assignment map.
        /// </summary>
        ICPA,

        /// <summary>
        /// A special blob relation that references the
        /// privacy static bitmap.
        /// </summary>
        PRIVACY_STATIC,

        /// <summary>
        /// A special blob relation that references between
        /// and entiies id and an unique guid.
        /// </summary>
        ENTITY_ID_TO_GUID,

        // Names that callers use beside the ones above take values that no member had.
        ReferenceImage,
        TamperingReferenceImage = ReferenceImage,
    }
}
