namespace SolneDor.BusinessLogic
{
  using System.Collections.Generic;
  using SolneDor.Base;

  /// <summary>
  /// Functionality for the ShareAccessMultimediaServerAgent
  /// </summary>
  public interface ISharedEntityRepository
  {
    /// <summary>
    /// Get the shared entities which were updated periodically with GetSharedEntitiesFromServer.
    /// </summary>
    /// <returns>The entities.</returns>
    IEnumerable<long> GetSharedEntities();

    /// <summary>
    /// Gets the shared entities from the server and updates the entity repository.
    /// </summary>
    /// <returns>The result of getting the shared entities from the server.</returns>
    Error GetSharedEntitiesFromServer();
  }
}
