/*
 * Filters rights down to those whose entity is in the same branch as a given user or group,
 * looking entities up by ID through a supplied function.
 */
namespace SolneDor.BusinessLogic.RightsManagement
{
  using System;
  using System.Collections.Generic;

  using SolneDor.BusinessLogic.HeavyweightEntities;

  internal class BranchRightsFilter
  {
    private readonly Func<long, ILightweightEntity> _getLightweightEntity;

    internal BranchRightsFilter(Func<long, ILightweightEntity> getLightweightEntity)
    {
      _getLightweightEntity = getLightweightEntity;
    }

    internal IEnumerable<Right> FilterRights(User user, IEnumerable<Right> rights)
    {
      return FilterRights(_getLightweightEntity(user.ID).GetBranchID(), rights);
    }

    internal IEnumerable<Right> FilterRights(Group group, IEnumerable<Right> rights)
    {
      return FilterRights(_getLightweightEntity(group.ID).GetBranchID(), rights);
    }

    private IEnumerable<Right> FilterRights(long branchID, IEnumerable<Right> rights)
    {
      // Are we in no branch mode?
      foreach (var right in rights)
      {
        // A branch ID of 0 lets every right through unchanged.
        if (branchID == 0)
        {
          yield return right;
          continue;
        }

        var entity = _getLightweightEntity(right.EntityID);
        // Rights whose entity cannot be found are dropped. The method is an iterator, so lookups
        // happen only as the result is enumerated.
        if (entity == null)
        {
          continue;
        }

        if (branchID == entity.GetBranchID())
        {
          yield return right;
        }
      }
    }
  }
}
