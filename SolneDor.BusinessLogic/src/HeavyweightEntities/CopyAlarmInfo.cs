using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  /// <summary>
  /// This class Contains information required to copy an Alarm
  /// </summary>
  public class CopyAlarmInfo
  {
    /// <summary>
    /// Says which alarm to copy, which cameras and users or groups to apply it to, and a name
    /// prefix.
    /// </summary>
    public Alarm AlarmToCopy;
    public List<LightweightEntity> AffectedCameras = new List<LightweightEntity>();
    public List<LightweightEntity> AffectedUsersOrGroups = new List<LightweightEntity>();
    public string Prefix = string.Empty;
  }
}
