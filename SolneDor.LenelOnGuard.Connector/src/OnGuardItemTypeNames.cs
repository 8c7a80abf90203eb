/*
 * Holds the fixed catalogue of item type identifiers and their readable labels, exposed both as a
 * lookup from identifier to label and as a list of identifiers. The lookup is filled once by the
 * static constructor. So DisplayName and SupportedItemTypes contain only the pairs added there,
 * not every constant declared below.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.LenelOnGuard.Connector
{
    public static class OnGuardItemTypeNames
    {
        /// <summary>
        /// Keyed by type identifier, with the label as value. The dictionary uses the default
        /// string comparer, so lookups are case-sensitive: "Lnl_Reader" finds "Reader" while
        /// "lnl_reader" misses.
        /// </summary>
        public static Dictionary<string, string> DisplayName { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Builds a new list from the keys on every read. Callers get a snapshot that does not
        /// follow later changes to DisplayName, and changing the list does not affect the lookup.
        /// </summary>
        public static List<string> SupportedItemTypes => DisplayName.Keys.ToList();

        // Item types
        public const string ITEM_TYPE_TID_LNL_READER = "Lnl_Reader";
        /// <summary>
        /// Each identifier constant is paired with a label constant. A pair only shows up in the
        /// lookups once it is also added in the static constructor.
        /// </summary>
        public const string ITEM_TYPE_DISPLAYNAME_LNL_READER = "Reader";

        public const string ITEM_TYPE_TID_LNL_ALARMINPUT = "Lnl_AlarmInput";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_ALARMINPUT = "Alarm Input";

        public const string ITEM_TYPE_TID_LNL_ALARMOUTPUT = "Lnl_AlarmOutput";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_ALARMOUTPUT = "Alarm Output";

        public const string ITEM_TYPE_TID_LNL_ALARMPANEL = "Lnl_AlarmPanel";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_ALARMPANEL = "Alarm Panel";

        public const string ITEM_TYPE_TID_LNL_AREA = "Lnl_Area";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_AREA = "Area";

        public const string ITEM_TYPE_TID_LNL_ELEVATORTERMINAL = "Lnl_ElevatorTerminal";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_ELEVATORTERMINAL = "Elevator Terminal";

        public const string ITEM_TYPE_TID_LNL_INTRUSIONAREA = "Lnl_IntrusionArea";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_INTRUSIONAREA = "Intrusion Area";

        public const string ITEM_TYPE_TID_LNL_INTRUSIONDOOR = "Lnl_IntrusionDoor";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_INTRUSIONDOOR = "Intrusion Door";

        public const string ITEM_TYPE_TID_LNL_INTRUSIONOUTPUT = "Lnl_IntrusionOutput";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_INTRUSIONOUTPUT = "Intrusion Output";

        public const string ITEM_TYPE_TID_LNL_INTRUSIONZONE = "Lnl_IntrusionZone";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_INTRUSIONZONE = "Intrusion Zone";

        public const string ITEM_TYPE_TID_LNL_OFFBOARDRELAY = "Lnl_OffBoardRelay";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_OFFBOARDRELAY = "Off-Board Relay";

        public const string ITEM_TYPE_TID_LNL_ONBOARDRELAY = "Lnl_OnBoardRelay";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_ONBOARDRELAY = "On-Board Relay";

        public const string ITEM_TYPE_TID_LNL_PANEL = "Lnl_Panel";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_PANEL = "Panel";

        public const string ITEM_TYPE_TID_LNL_READERINPUT1 = "Lnl_ReaderInput1";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_READERINPUT1 = "Reader Input 1";

        public const string ITEM_TYPE_TID_LNL_READERINPUT2 = "Lnl_ReaderInput2";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_READERINPUT2 = "Reader Input 2";

        public const string ITEM_TYPE_TID_LNL_READEROUTPUT1 = "Lnl_ReaderOutput1";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_READEROUTPUT1 = "Reader Output 1";

        public const string ITEM_TYPE_TID_LNL_READEROUTPUT2 = "Lnl_ReaderOutput2";
        public const string ITEM_TYPE_DISPLAYNAME_LNL_READEROUTPUT2 = "Reader Output 2";

        // Other stuff
        public const string ITEM_TYPE_TID_LNL_ONGUARD_SYSTEM = "OnGuard_System";
        public const string ITEM_TYPE_DISPLAYNAME_ONGUARD_SYSTEM = "OnGuard System";

        /// <summary>
        /// Runs once, before the first access to DisplayName or SupportedItemTypes. Reading a const
        /// does not trigger it, because constants are inlined at compile time. Dictionary.Add
        /// throws on a repeated key, so registering the same identifier twice would make type
        /// initialisation fail and every later access throw.
        /// </summary>
        static OnGuardItemTypeNames()
        {
            // This entry goes into the same lookup as the device types, so SupportedItemTypes
            // lists OnGuard_System alongside them.
            DisplayName.Add(ITEM_TYPE_TID_LNL_ONGUARD_SYSTEM, ITEM_TYPE_DISPLAYNAME_ONGUARD_SYSTEM);

            //  Item types
            DisplayName.Add(ITEM_TYPE_TID_LNL_ALARMINPUT, ITEM_TYPE_DISPLAYNAME_LNL_ALARMINPUT);
            DisplayName.Add(ITEM_TYPE_TID_LNL_ALARMOUTPUT, ITEM_TYPE_DISPLAYNAME_LNL_ALARMOUTPUT);
            DisplayName.Add(ITEM_TYPE_TID_LNL_ALARMPANEL, ITEM_TYPE_DISPLAYNAME_LNL_ALARMPANEL);
            DisplayName.Add(ITEM_TYPE_TID_LNL_ELEVATORTERMINAL, ITEM_TYPE_DISPLAYNAME_LNL_ELEVATORTERMINAL);
            DisplayName.Add(ITEM_TYPE_TID_LNL_INTRUSIONAREA, ITEM_TYPE_DISPLAYNAME_LNL_INTRUSIONAREA);
            DisplayName.Add(ITEM_TYPE_TID_LNL_INTRUSIONDOOR, ITEM_TYPE_DISPLAYNAME_LNL_INTRUSIONDOOR);
            DisplayName.Add(ITEM_TYPE_TID_LNL_INTRUSIONOUTPUT, ITEM_TYPE_DISPLAYNAME_LNL_INTRUSIONOUTPUT);
            DisplayName.Add(ITEM_TYPE_TID_LNL_INTRUSIONZONE, ITEM_TYPE_DISPLAYNAME_LNL_INTRUSIONZONE);
            DisplayName.Add(ITEM_TYPE_TID_LNL_OFFBOARDRELAY, ITEM_TYPE_DISPLAYNAME_LNL_OFFBOARDRELAY);
            DisplayName.Add(ITEM_TYPE_TID_LNL_ONBOARDRELAY, ITEM_TYPE_DISPLAYNAME_LNL_ONBOARDRELAY);
            DisplayName.Add(ITEM_TYPE_TID_LNL_PANEL, ITEM_TYPE_DISPLAYNAME_LNL_PANEL);
            DisplayName.Add(ITEM_TYPE_TID_LNL_READER, ITEM_TYPE_DISPLAYNAME_LNL_READER);
            DisplayName.Add(ITEM_TYPE_TID_LNL_READERINPUT1, ITEM_TYPE_DISPLAYNAME_LNL_READERINPUT1);
            DisplayName.Add(ITEM_TYPE_TID_LNL_READERINPUT2, ITEM_TYPE_DISPLAYNAME_LNL_READERINPUT2);
            DisplayName.Add(ITEM_TYPE_TID_LNL_READEROUTPUT1, ITEM_TYPE_DISPLAYNAME_LNL_READEROUTPUT1);
            DisplayName.Add(ITEM_TYPE_TID_LNL_READEROUTPUT2, ITEM_TYPE_DISPLAYNAME_LNL_READEROUTPUT2);
        }
    }
}
