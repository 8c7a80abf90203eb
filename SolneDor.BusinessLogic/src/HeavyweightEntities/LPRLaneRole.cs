/*
 * Whether a license plate lane is an entrance, an exit, or unspecified.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public enum LPRLaneRole
    {
        Unspecified,
        Entrance,
        Exit
    }
}
