using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Door states with fixed numeric values, which are kept as given when values are exchanged as
    /// numbers. UNKOWN is -1 so that it cannot match any valid state.
    /// </summary>
    public enum SiPassDoorStates
    {
        UNKOWN = -1,
        UNKNOWN = UNKOWN,
        LOCKED = 1,
        UNLOCKED = 2,
        /// <summary>
        /// The values from here on are distinct powers of two, apart from LOCKED and UNLOCKED.
        /// </summary>
        FORCED_OPEN = 128,
        OPEN_TOO_LONG = 256,
        ALARMED = 512,
        TAMPERED = 1024,
        // Names that callers use beside the ones above.
        Unknown = UNKNOWN,
        Locked = LOCKED,
        Unlocked = UNLOCKED,
    }
}
