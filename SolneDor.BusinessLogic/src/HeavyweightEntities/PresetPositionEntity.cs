/*
 * Holds a PTZ preset position as a VS_PRESETPOSITION entity with the raw PTZ bytes, the owning
 * user ID and a user-defined flag.
 */
using System;

using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  [Serializable]
  public class PresetPositionEntity : HeavyweightEntity
  {
    public PresetPositionEntity()
    {
      Type = EntityType.VS_PRESETPOSITION;
    }

    public PresetPositionEntity(long id, string ptzName, byte[] ptzData) : base(id, ptzName, EntityType.VS_PRESETPOSITION, 26)
    {
      if (ptzData != null)
      {
        // Copies the array, so later changes to the caller's buffer do not reach the entity. Null
        // keeps the one-byte default.
        PTZData = new byte[ptzData.Length];
        Array.Copy(ptzData, 0, PTZData, 0, ptzData.Length);
      }
    }

    public long UserID = 1001;
    public byte[] PTZData = new byte[1];

    public bool IsUserDefined = false;

    public override bool IsAffectedBy(long entityID)
    {
      if (base.IsAffectedBy(entityID))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Only a DigitalPresetPositionEntity with IsHomePosition set counts as a home preset; plain
    /// PTZ presets always give false.
    /// </summary>
    public bool IsDigitalPresetHome()
    {
      // ReSharper disable once UsePatternMatching
      var digitalPosition = this as DigitalPresetPositionEntity;
      if (digitalPosition == null)
      {
        return false;
      }

      return digitalPosition.IsHomePosition;
    }
  }
}
