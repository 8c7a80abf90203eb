using System.Web;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Role of a lane, where 0 means no role has been given and 1 and 2 stand for entrance and
    /// exit.
    /// </summary>
    public enum CCRLaneRole
    {
        /// <summary>
        /// The lane role is not specified
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// The lane role is defined as entrance
        /// </summary>
        Entrance = 1,

        /// <summary>
        /// The lane role is defined as exit
        /// </summary>
        Exit = 2
    }
}
