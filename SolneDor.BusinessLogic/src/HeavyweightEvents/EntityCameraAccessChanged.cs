/*
 * Generic base for camera-access change events bound to an entity type. It forwards the event type
 * and implements IAffectedUsersOrGroups with an ID list of affected users or groups.
 */
using SolneDor.Base;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  /// <typeparam name="TEntity">The type of the entity the event concerns.</typeparam>
  public abstract class EntityCameraAccessChanged<TEntity> : HeavyweightEvent, IAffectedUsersOrGroups where TEntity : CameraAccessEntity<TEntity> {
    protected EntityCameraAccessChanged(Base.EventType eventType) : base(eventType) {}

    #region -------------------------> Interface impl <-------------------------

    /// <summary>
    /// Starts as an empty list rather than null, so callers can add to it straight away.
    /// </summary>
    public List<long> AffectedUsersOrGroups { get; set; } = new List<long>();

    #endregion
  }
}
