using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Interface for packages, that do a analog PTZ
    /// </summary>
    internal interface IPTZEngine
    {
        /// <summary>
        /// Packages that perform analog PTZ through this interface report their result as a bool.
        /// </summary>
        bool DoAnalogPTZ();
    }
}
