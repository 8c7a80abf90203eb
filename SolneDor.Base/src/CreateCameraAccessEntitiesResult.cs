/*
 * Collects one (entity id, receiver id, error code) tuple for each AddResult call, in call order,
 * in a list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
  public class CreateCameraAccessEntitiesResult<TEntity> where TEntity : CameraAccessEntity<TEntity>
  {
    public List<Tuple<long, long, int>> Results { get; set; } = new List<Tuple<long, long, int>>();

    public void AddResult(long entity, long receiver, int errorCode)
    {
      Results.Add(new Tuple<long, long, int>(entity, receiver, errorCode));
    }
  }
}
