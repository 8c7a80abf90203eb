/*
 * Gathers camera access entities into a single list, each built by the entity type's Create
 * factory from an id and its time ranges.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
  public sealed class GetCameraAccessEntitiesResult<TEntity> where TEntity : CameraAccessEntity<TEntity>
  {
    public List<TEntity> Results { get; } = new List<TEntity>();

    /// <summary>
    /// Created with no secure id name.
    /// </summary>
    public void AddResult(long id, List<Tuple<long, long>> timeRanges)
    {      
      Results.Add(CameraAccessEntity<TEntity>.Create(id, timeRanges));
    }
  }
}
