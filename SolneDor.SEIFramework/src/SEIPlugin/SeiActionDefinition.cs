namespace SolneDor.SEIFramework.SeiPlugin
{
    /// <summary>
    /// Definition of SeiAction with additional information to ease the handling.
    /// </summary>
    public class SeiActionDefinition
    {
        /// <summary>
        /// The ItemId for Cayuga.
        /// </summary>
        public int CayugaId { get; private set; }

        /// <summary>
        /// The Action ID
        /// </summary>
        public string ActionID { get; private set; }

        /// <summary>
        /// The Item type id from the ThirdParties
        /// </summary>
        public string ThirdPartyItemTypeID { get; private set; }

        /// <summary>
        /// Gets the Description
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the ThirdParty Command
        /// </summary>
        public string ThirdPartyCommand { get; private set; }

        /// <summary>
        /// Definition of SeiAction with additional information to ease the handling.
        /// </summary>
        /// <param name="cayugaId">The Cayuga Item Id</param>
        /// <param name="actionId">The (third party) Action ID</param>
        /// <param name="description">Description of what is done</param>
        /// <param name="itemTypeId">The Item type id from the ThirdParties</param>
        /// <param name="command">The system command executed by this action within the ThirdParty</param>
        public SeiActionDefinition(int cayugaId, string actionId, string description, string itemTypeId, string command)
        {
            // Every value is stored as given, with no null or empty check, so callers must pass
            // the third party action ID and item type ID they later look up by.
            this.CayugaId = cayugaId;
            this.ActionID = actionId;
            this.ThirdPartyItemTypeID = itemTypeId;
            this.Description = description;
            // All properties have private setters, so a definition cannot change after
            // construction and can be shared between items.
            this.ThirdPartyCommand = command;
        }
    }
}
