using SolneDor.BusinessLogic;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// A class that allows to map an external object (like access point) to the associated entity.
    /// </summary>
    public interface IAccessControlObjectsToEntityMapping
    {
        /// <summary>
        /// Returns the entity that is the associated to the external object identified by the external Id.
        /// </summary>
        /// <param name="externalID">Identifier of the access point.</param>
        /// <returns><c>null</c> if an error occurred.</returns>
        LightweightEntity GetAccessPointEntity(long externalID);

        /// <summary>
        /// Returns the entity that is the associated to the external object identified by the external Id.
        /// </summary>
        /// <param name="externalID">Identifier of the access zone.</param>
        /// <returns><c>null</c> if an error occurred.</returns>
        LightweightEntity GetZoneEntity(long externalID);
    }
}
