/*
 * Builds entities and blobs that belong to a named item. Each path helper takes one new id from
 * agent.NextId and appends a fixed suffix to the name, so "Site1" gives "Site1_devices" or
 * "Site1_users". It also sets the matching path entity type and a media id; the groups and
 * profiles paths share media id 18. CreateSingleImageBlob builds a blob holding the default
 * background image, stores it through the agent, and returns it together with the store result.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    static class CreateEntityHelper
    {
        internal static HeavyweightEntity CreatePathDevicesEntity(IEntityAgent agent, string name)
        {
            return new HeavyweightEntity(agent.NextId, name + "_devices", EntityType.DevicesPath, 101);
        }

        internal static HeavyweightEntity CreatePathTimeEntity(IEntityAgent agent, string name)
        {
            return new HeavyweightEntity(agent.NextId, name + "_timepatterns", EntityType.TimeRangesPath, 19);
        }

        internal static HeavyweightEntity CreatePathCalendarsEntity(IEntityAgent agent, string name)
        {
            return new HeavyweightEntity(agent.NextId, name + "_companycalendars", EntityType.CalendarRangesPath, 1051);
        }

        internal static HeavyweightEntity CreatePathUsersEntity(IEntityAgent agent, string name)
        {
            return new HeavyweightEntity(agent.NextId, name + "_users", EntityType.UsersPath, 17);
        }

        internal static HeavyweightEntity CreatePathGroupsEntity(IEntityAgent agent, string name)
        {
            return new HeavyweightEntity(agent.NextId, name + "_groups", EntityType.GroupsPath, 18);
        }

        internal static HeavyweightEntity CreatePathProfilesEntity(IEntityAgent agent, string name)
        {
            return new HeavyweightEntity(agent.NextId, name + "_profiles", EntityType.ProfilesPath, 18);
        }

        internal static HeavyweightEntity CreatePathPatrolsEntity(IEntityAgent agent, string name)
        {
            return new HeavyweightEntity(agent.NextId, name + "_patrols", EntityType.PatrolsPath, 31);
        }

        internal static HeavyweightEntity CreatePathAlarmsEntity(IEntityAgent agent, string name)
        {
            return new HeavyweightEntity(agent.NextId, name + "_alarms", EntityType.AlarmsPath, 5);
        }

        internal static HeavyweightEntity CreatePathSequencesEntity(IEntityAgent agent, string name)
        {
            return new HeavyweightEntity(agent.NextId, name + "_sequences", EntityType.SequencesPath, 10037);
        }

        internal static HeavyweightEntity CreatePathSystemEntity(IEntityAgent agent, string name)
        {
            // This is the only path helper that passes media id 0.
            return new HeavyweightEntity(agent.NextId, name + "_system", EntityType.SystemPath, 0);
        }

        internal static HeavyweightEntity CreatePathRuntimeEnvironmentsEntity(IEntityAgent agent, string name)
        {
            return new HeavyweightEntity(agent.NextId, name + "_res", EntityType.RuntimeEnvironmentsPath, 108);
        }

        internal static MethodResult<SingleImageBlob> CreateSingleImageBlob(IEntityAgent agent)
        {
            var newBlob = new SingleImageBlob
            {
                InstallationID = agent.InstallationID,
                ID = agent.NextId,
                Type = 100
            };

            // The new blob holds a single data entry, the default background image.
            newBlob.Data.Add(newBlob.GetBytesOfDefaultBackgroundImage());

            var result = agent.SetBlob(newBlob);

            // The blob is returned even when SetBlob fails, so callers must check the result.
            return new MethodResult<SingleImageBlob>(result, newBlob);
        }
    }
}
