/*
 * Tree node for the patrol entity tree that creates children of its own type. It shows an entity
 * only if the entity is null or matches one of a fixed set of types: organization, domain, module,
 * analog and digital video inputs and outputs, video devices, media endpoints and cameras.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.ConfigurationUI
{
  public class PatrolTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
  {
    public PatrolTreeNodeViewModel()
      : base()
    {

    }

    protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
    {
      return new PatrolTreeNodeViewModel();
    }

    /// <summary>
    /// Checks run in order and return on the first match; IsEqualOrSubtypeOf lets subtypes of a
    /// listed type pass too, and any other entity is hidden.
    /// </summary>
    protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
    {
      // A null entity counts as visible.
      if (entity == null)
      {
        return true;
      }
      if (entity.IsEqualOrSubtypeOf(Base.EntityType.Organization))
      {
        return true;
      }
      if (entity.IsEqualOrSubtypeOf(Base.EntityType.Domain))
      {
        return true;
      }
      if (entity.IsEqualOrSubtypeOf(Base.EntityType.Module))
      {
        return true;
      }

      if (entity.IsEqualOrSubtypeOf(Base.EntityType.AnalogVideoDeviceInput))
      {
        return true;
      }
      if (entity.IsEqualOrSubtypeOf(Base.EntityType.AnalogVideoDeviceOutput))
      {
        return true;
      }

      if (entity.IsEqualOrSubtypeOf(Base.EntityType.DigitalVideoDeviceInput))
      {
        return true;
      }
      if (entity.IsEqualOrSubtypeOf(Base.EntityType.DigitalVideoDeviceOutput))
      {
        return true;
      }

      if (entity.IsEqualOrSubtypeOf(Base.EntityType.VideoDevice))
      {
        return true;
      }
      if (entity.IsEqualOrSubtypeOf(Base.EntityType.MediaEndpoint))
      {
        return true;
      }
      if (entity.IsEqualOrSubtypeOf(Base.EntityType.Camera))
      {
        return true;
      }
      return false;
    }
  }
}
