/*
 * Audit event for a deleted restriction; all its data is inherited.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents {
  sealed public class EntityRestrictionDeleted : AuditCameraAccessChanged {
    public EntityRestrictionDeleted() : base(Base.EventType.EntityRestrictionDeleted) {}
  }
}
