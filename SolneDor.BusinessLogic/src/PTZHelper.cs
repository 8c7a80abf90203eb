/*
 * Tells whether the current user may move the manager's active camera: both the PTZ move right and
 * the control-available right are needed, and a missing active or lightweight entity gives false.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
  public static class PTZHelper
  {
    public static bool IsAuthorizedForActiveCamera(PTZManager manager)
    {
      bool isAuthorized = false;
      var activeEntity = manager.ActiveEntity;
      if (activeEntity != null)
      {
        var entity = InstallationManager.GetLightweightEntity(activeEntity.InstallationID, activeEntity.ID);
        if (entity != null)
        {
          isAuthorized = entity.CurrentUserHasRight(RightType.PTZMovePTZMovementRight);
          isAuthorized &= entity.CurrentUserHasRight(RightType.PTZControlAvailableRight);
        }
      }

      return isAuthorized;
    }
  }
}
