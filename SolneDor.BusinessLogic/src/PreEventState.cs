/*
 * Records an entity's enabled flag and its logical and physical parent IDs with CreateFromEntity.
 * Equals later reports whether all three still match the entity.
 */
namespace SolneDor.BusinessLogic
{
  internal class PreEventState
  {
    internal bool Enabled;
    internal long LogicalParent;
    internal long PhysicalParent;
    internal static PreEventState CreateFromEntity(LightweightEntity entity)
    {
      return new PreEventState() { Enabled = entity.Enabled, LogicalParent = entity.LogicalParentID, PhysicalParent = entity.PhysicalParentID };
    }

    internal bool Equals(LightweightEntity entity)
    {
      return entity.Enabled == Enabled && entity.LogicalParentID == LogicalParent &&
             entity.PhysicalParentID == PhysicalParent;
    }
  }
}
