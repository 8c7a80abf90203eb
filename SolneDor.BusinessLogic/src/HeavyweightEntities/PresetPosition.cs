/*
 * DigitalPresetPosition stores either a dewarping position or a zoom position, compared in a
 * null-aware way. DigitalPresetPositionEntity carries one such position as a preset entity of type
 * VS_DIGITALPRESETPOSITION, with a flag that marks the home position.
 */
using System;

using SolneDor.Base;
using SolneDor.BusinessLogic.DigitalZoom;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  // DO NOT CHANGE THE STRUCT BEHAVIOR OF THIS. IT WILL DESTROY DIGITAL PRESETS
  [Serializable]
  public class DigitalPresetPosition : IEquatable<DigitalPresetPosition>
  {
    public DigitalPresetPosition()
    {
    }

    public DigitalPresetPosition(DewarpingPosition dewarpingPosition, ZoomInfo zoomPosition)
    {
      DewarpingPosition = dewarpingPosition;

      // Dewarping takes precedence: passing both a dewarping position d and a zoom position z
      // keeps d and leaves ZoomPosition null.
      if (dewarpingPosition == null)
      {
        ZoomPosition = zoomPosition;
      }
    }

    public DewarpingPosition DewarpingPosition;
    public ZoomInfo ZoomPosition;

    public bool Equals(DigitalPresetPosition other)
    {
      if (other == null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // When this dewarping position is null, the other must be null too; when it is set, its own
      // Equals decides, even if the other is null.
      if (DewarpingPosition == null && other.DewarpingPosition != null)
      {
        return false;
      }

      bool dewarpingPositionEquals = (DewarpingPosition == null && other.DewarpingPosition == null);
      if (DewarpingPosition != null)
      {
        dewarpingPositionEquals = DewarpingPosition.Equals(other.DewarpingPosition);
      }

      if (ZoomPosition == null && other.ZoomPosition != null)
      {
        return false;
      }

      bool zoomPositionEquals = (ZoomPosition == null && other.ZoomPosition == null);
      if (ZoomPosition != null)
      {
        zoomPositionEquals = ZoomPosition.Equals(other.ZoomPosition);
      }

      // The non-short-circuit & evaluates both flags, but the result is the same as with &&.
      return dewarpingPositionEquals & zoomPositionEquals;

    }

    public override bool Equals(Object obj)
    {
      if (obj == null)
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      // Requires the exact runtime type, so a subclass instance never equals a base instance.
      if (obj.GetType() != this.GetType())
      {
        return false;
      }

      return Equals((DigitalPresetPosition)obj);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }

  [Serializable]
  public class DigitalPresetPositionEntity : PresetPositionEntity
  {

    public DigitalPresetPositionEntity()
    {
      Type = EntityType.VS_DIGITALPRESETPOSITION;
    }

    /// <summary>
    /// Passes null PTZ data to the base, so PTZData keeps its one-byte default from the field
    /// initializer.
    /// </summary>
    public DigitalPresetPositionEntity(long id, string name, DigitalPresetPosition digitalPresetPosition) : base(id, name, null)
    {
      Type = EntityType.VS_DIGITALPRESETPOSITION;
      DigitalPresetPosition = digitalPresetPosition;
    }

    public DigitalPresetPosition DigitalPresetPosition;
    public bool IsHomePosition;

    public override bool IsAffectedBy(long entityID)
    {
      if (base.IsAffectedBy(entityID))
      {
        return true;
      }

      return false;
    }

  }
}
