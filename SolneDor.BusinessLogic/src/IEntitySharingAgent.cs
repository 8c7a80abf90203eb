namespace SolneDor.BusinessLogic
{
  using System.Collections.Generic;
  using SolneDor.Base;
  using SolneDor.DataAccess.Srpc;

  /// <summary>
  /// This agent is responsible for sharing entites with other workstations.
  /// </summary>
  public interface IEntitySharingAgent : IServiceAgent
  {
    /// <summary>
    /// Starts sharing of one or more entities.
    /// </summary>
    /// <param name="entitiesToShare">Entities to share. Null or an empty collection will stop current sharing without reinitialization.</param>
    /// <param name="receivers">Receivers of the entities.</param>
    /// <returns>The result of StartShareEntities.</returns>
    MethodResult<StartShareEntitiesResult> StartShareEntities(IEnumerable<long> entitiesToShare, IEnumerable<long> receivers, VmsTimeout timeout);

    /// <summary>
    /// Stops sharing of all entities.
    /// </summary>
    /// <returns>The result of StopShareEntities.</returns>
    Error StopShareEntities(VmsTimeout timeout);
  }
}
