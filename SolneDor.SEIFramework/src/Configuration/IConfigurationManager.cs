/*
 * Declares lookups over plugin configuration: mapping item type IDs to and from third-party IDs,
 * finding action and event types, and building int-keyed type-info lists for states, events, item
 * types and actions.
 */
using System.Collections.Generic;
using SolneDor.EventInterface;
using SolneDor.SEIFramework.SeiPlugin;
using SolneDor.SEIPluginConfiguration;

namespace SolneDor.SEIFramework.Configuration
{
    public interface IConfigurationManager
    {
        List<SeiActionType> GetActionsForItemType(int itemTypeId);

        List<SeiTypeInfo> GetStateTypeInfos();

        int GetItemTypeId(string lnlItemType);

        string GetItemTypeThirdPartyId(int cayugaId);

        IEnumerable<SeiItemType> GetActiveItemTypes();

        List<SeiTypeInfo> GetEventTypeInfos();

        /// <summary>
        /// When considerChildren is true, child event types are included recursively after their
        /// parent.
        /// </summary>
        List<SeiTypeInfo> GetEventTypeInfos(IList<SeiEventType> eventTypeList, bool considerChildren);

        List<SeiItemTypeInfo> GetItemTypeInfos();

        List<SeiTypeInfo> GetActionTypeInfos();

        SeiActionType FindActionById(int itemTypeID, int actionTypeId);

        SeiActionType FindActionByTid(int itemTypeID, string actionTid);

        SeiEventType FindEventTypeByTID(string tid);
    }
}
