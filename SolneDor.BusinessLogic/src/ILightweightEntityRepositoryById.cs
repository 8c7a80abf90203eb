/*
 * Declares lookup of a single lightweight entity by its numeric ID.
 */
#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface ILightweightEntityRepositoryById
    {
        ILightweightEntity Get(long id);
    }
}
