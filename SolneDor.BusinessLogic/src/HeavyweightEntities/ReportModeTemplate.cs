/*
 * ReportModeTemplate is a saved report query: a name, event types, source IDs, time bounds and a
 * report type. ReportModeTemplates stores any number of them as one entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  [Serializable]
  public class ReportModeTemplate
  {
    public string Name = string.Empty;
    public List<long> EventTypes = new List<long>();
    public List<long> SourceIDs = new List<long>();
    public long ID;
    public bool IsTimestampRelative;
    public long RelativeToTime;
    public long FromTime;
    public long FromDate;
    public long TillTime;
    public long TillDate;
    public int ReportType;
  }

  [Serializable]
  public class ReportModeTemplates : HeavyweightEntity
  {
    /// <summary>
    /// Starts as an empty list, so ToString reports 0 entries on a new instance.
    /// </summary>
    public List<ReportModeTemplate> Templates = new List<ReportModeTemplate>();

    /// <summary>
    /// Gives, for example, "SolneDor...ReportModeTemplates, 3 entries".
    /// </summary>
    public override String ToString()
    {
      return String.Format("{0}, {1} entries", GetType(), Templates.Count);
    }
  }
}
