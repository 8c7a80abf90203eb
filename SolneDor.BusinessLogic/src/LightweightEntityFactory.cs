/*
 * Builds a lightweight entity from a data-access entity. It copies identity, name, type, media,
 * enabled, status and description, and seeds the inherited enabled and status values from the
 * entity's own values.
 */
using SolneDor.Base;
using SolneDor.DataAccess;
using System;

namespace SolneDor.BusinessLogic
{
  internal class LightweightEntityFactory
  {
    internal LightweightEntity Create(Guid installationID, bool suppressTreeChangedEvents, VMSEntity vmsEntity)
    {
      var result = new LightweightEntity(installationID, vmsEntity.ID, vmsEntity.Name, (EntityType)vmsEntity.Type, vmsEntity.MediaID, vmsEntity.Enabled, vmsEntity.Status, vmsEntity.Description);
      result.SuppressTreeChangedEvents = suppressTreeChangedEvents;

      result.InheritedEnabled = vmsEntity.Enabled;
      result.InheritedStatus = vmsEntity.Status;

      // A negative parent means none, and the parent ID and index keep their defaults. Otherwise
      // the index is narrowed to int. The logical parent follows the same rule.
      if (vmsEntity.PhysicalParent >= 0)
      {
        result.PhysicalParentID = vmsEntity.PhysicalParent;
        result.PhysicalIndex = (int)vmsEntity.PhysicalIndex;
      }

      if (vmsEntity.LogicalParent >= 0)
      {
        result.LogicalParentID = vmsEntity.LogicalParent;
        result.LogicalIndex = (int)vmsEntity.LogicalIndex;
      }

      return result;
    }
  }
}
