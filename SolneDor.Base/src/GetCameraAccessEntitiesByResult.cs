/*
 * Accumulates CameraAccessEntityBy entries. Each AddResult call wraps its single time range in a
 * new one-element list, so each entry is created with exactly one range.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
  public sealed class GetCameraAccessEntitiesByResult<TEntity> where TEntity : CameraAccessEntity<TEntity>
  {
    public List<CameraAccessEntityBy<TEntity>> Results { get; } = new List<CameraAccessEntityBy<TEntity>>();

    public void AddResult(long id, long @for, long entity, Tuple<long, long> timeRange, long by, string bySecureId, string nameOfSecureId)
    {
      Results.Add(new CameraAccessEntityBy<TEntity>(id, @for, entity, new List<Tuple<long, long>>() { timeRange }, by, bySecureId, nameOfSecureId));
    }
  }
}
