using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Extends the heavyweight entity with license plate specific settings.
    /// </summary>
    public class GlobalOcrSettings : HeavyweightEntity
    {
        /// <summary>
        /// Settings for license plates, which could not be detected correctly.
        /// </summary>
        public UnknownLicensePlate UnknownLicensePlate { get; set; }

        /// <summary>
        /// May be null; only the master data list has an initial value.
        /// </summary>
        public InvalidTicket InvalidTicket { get; set; }

        /// <summary>
        /// Starts as an empty list so callers can add without a null check.
        /// </summary>
        public List<UserDefinedMasterDataField> UserDefinedMasterDataFields { get; set; } = new List<UserDefinedMasterDataField>();
    }
}
