/*
 * Maps entity types to localized names for report mode. Types that pass the hierarchy check
 * against VideoServerRoot are resolved first, a fixed table covers a set of other types, and
 * everything else gets the generic item name.
 */
using SolneDor.Base;
using System.Collections.Generic;
using TextResources = SolneDor.TextResources;

namespace SolneDor.BusinessLogic
{
  public class ReportModeHelper
  {
    /// <summary>
    /// Several types share one name: Map and MapPseudo both use the map text, and both profile
    /// types use the profile text. Keys must stay unique because Add throws on a duplicate.
    /// </summary>
    private readonly Dictionary<EntityType, string> _simpleMappings = new Dictionary<EntityType, string>();

    public ReportModeHelper()
    {
      _simpleMappings.Add(EntityType.EventInterface, TextResources.Resource1.ReportModeEntityTypeNamingEventInterface);
      _simpleMappings.Add(EntityType.TimeTemplate, TextResources.Resource1.ReportModeEntityTypeNamingTimeTemplate);
      _simpleMappings.Add(EntityType.CalendarCompany, TextResources.Resource1.ReportModeEntityTypeNamingCompanyCalendar);
      _simpleMappings.Add(EntityType.Alarm, TextResources.Resource1.ReportModeEntityTypeNamingAlarm);
      _simpleMappings.Add(EntityType.Layer, TextResources.Resource1.ReportModeEntityTypeNamingLayer);
      _simpleMappings.Add(EntityType.Map, TextResources.Resource1.ReportModeEntityTypeNamingMap);
      _simpleMappings.Add(EntityType.MapPseudo, TextResources.Resource1.ReportModeEntityTypeNamingMap);
      _simpleMappings.Add(EntityType.Button, TextResources.Resource1.ReportModeEntityTypeNamingButton);
      _simpleMappings.Add(EntityType.WebPage, TextResources.Resource1.ReportModeEntityTypeNamingWebPage);
      _simpleMappings.Add(EntityType.Patrol, TextResources.Resource1.ReportModeEntityTypeNamingPatrol);
      _simpleMappings.Add(EntityType.Sequence, TextResources.Resource1.ReportModeEntityTypeNamingSequence);
      _simpleMappings.Add(EntityType.VideoWall, TextResources.Resource1.ReportModeEntityTypeNamingVideoWall);
      _simpleMappings.Add(EntityType.LicensePlateGroup, TextResources.Resource1.ReportModeEntityTypeNamingLicensePlateGroup);
      _simpleMappings.Add(EntityType.ProfileStandard, TextResources.Resource1.ReportModeEntityTypeNamingProfile);
      _simpleMappings.Add(EntityType.ProfileSystem, TextResources.Resource1.ReportModeEntityTypeNamingProfile);
    }

    public string LoggableName(EntityType type)
    {
      // Checked before the table, so a type passing this hierarchy check gets the video server
      // name even if the table also maps it.
      if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.VideoServerRoot, type))
        return TextResources.Resource1.ReportModeEntityTypeNamingVideoServer;

      // Any type not in the table falls back to the generic item text.
      if (!_simpleMappings.TryGetValue(type, out var result))
        return TextResources.Resource1.ReportModeEntityTypeNamingItem;
      return result;
    }
  }
}
