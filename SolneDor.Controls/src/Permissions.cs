/*
 * Holds a fixed set of process-wide boolean flags, one per permission name. Each flag is a private
 * static bool initialized to true and wrapped by a public static property whose getter and setter
 * pass the value straight through, with no checks, events or locking. Because the state is static,
 * every caller in the process shares one copy. A flag stays true until some code sets it to false,
 * and it returns to true only when code sets it back.
 */
namespace SolneDor.Controls
{
    /// <summary>
    /// Only static members are declared, so creating an instance gives no separate set of flags;
    /// reads and writes through any route reach the same shared fields.
    /// </summary>
    public class Permissions
    {
        /// <summary>
        /// Every flag follows this pattern: a private field whose name ends in "s" backs a public
        /// property named without it. The initializer of true means the flag starts granted before
        /// any code has run.
        /// </summary>
        private static bool PermissionAdministrations = true;
        public static bool PermissionAdministration
        {
            get { return PermissionAdministrations; }
            // The setter stores the value and raises no notification, so anything that read the
            // flag earlier keeps the old value until it reads the property again.
            set { PermissionAdministrations = value; }
        }
        private static bool PermissionAlarmlists = true;
        public static bool PermissionAlarmlist
        {
            get { return PermissionAlarmlists; }
            set { PermissionAlarmlists = value; }
        }
        private static bool PermissionAlarmSystemlists = true;
        public static bool PermissionAlarmSystemlist
        {
            get { return PermissionAlarmSystemlists; }
            set { PermissionAlarmSystemlists = value; }
        }
        private static bool PermissionAlarmsearchs = true;
        public static bool PermissionAlarmsearch
        {
            get { return PermissionAlarmsearchs; }
            set { PermissionAlarmsearchs = value; }
        }
        private static bool PermissionArchivePlayers = true;
        public static bool PermissionArchivePlayer
        {
            get { return PermissionArchivePlayers; }
            set { PermissionArchivePlayers = value; }
        }
        private static bool PermissionArchiveModes = true;
        public static bool PermissionArchiveMode
        {
            get { return PermissionArchiveModes; }
            set { PermissionArchiveModes = value; }
        }
        private static bool PermissionAudioControls = true;
        public static bool PermissionAudioControl
        {
            get { return PermissionAudioControls; }
            set { PermissionAudioControls = value; }
        }
        /// <summary>
        /// This flag and PermissionCameraSecondControl below use separate fields, so setting one
        /// never changes the other.
        /// </summary>
        private static bool PermissionCameraFullControls = true;
        public static bool PermissionCameraFullControl
        {
            get { return PermissionCameraFullControls; }
            set { PermissionCameraFullControls = value; }
        }
        private static bool PermissionCameraSecondControls = true;
        public static bool PermissionCameraSecondControl
        {
            get { return PermissionCameraSecondControls; }
            set { PermissionCameraSecondControls = value; }
        }
        private static bool PermissionChangeableListViews = true;
        public static bool PermissionChangeableListView
        {
            get { return PermissionChangeableListViews; }
            set { PermissionChangeableListViews = value; }
        }
        private static bool PermissionConfigOptions = true;
        public static bool PermissionConfigOption
        {
            get { return PermissionConfigOptions; }
            set { PermissionConfigOptions = value; }
        }
        private static bool PermissionCompanys = true;
        public static bool PermissionCompany
        {
            get { return PermissionCompanys; }
            set { PermissionCompanys = value; }
        }
        private static bool PermissionConfigWizards = true;
        public static bool PermissionConfigWizard
        {
            get { return PermissionConfigWizards; }
            set { PermissionConfigWizards = value; }
        }
        private static bool PermissionConfigModes = true;
        public static bool PermissionConfigMode
        {
            get { return PermissionConfigModes; }
            set { PermissionConfigModes = value; }
        }
        private static bool PermissionFirstTreeViews = true;
        public static bool PermissionFirstTreeView
        {
            get { return PermissionFirstTreeViews; }
            set { PermissionFirstTreeViews = value; }
        }
        private static bool PermissionISearchs = true;
        public static bool PermissionISearch
        {
            get { return PermissionISearchs; }
            set { PermissionISearchs = value; }
        }
        /// <summary>
        /// PermissionISearch, PermissionISearchResult and PermissionISearchResultControl are three
        /// independent flags; turning off the search flag leaves both result flags as they were.
        /// </summary>
        private static bool PermissionISearchResults = true;
        public static bool PermissionISearchResult
        {
            get { return PermissionISearchResults; }
            set { PermissionISearchResults = value; }
        }
        private static bool PermissionISearchResultControls = true;
        public static bool PermissionISearchResultControl
        {
            get { return PermissionISearchResultControls; }
            set { PermissionISearchResultControls = value; }
        }
        private static bool PermissionReportModes = true;
        public static bool PermissionReportMode
        {
            get { return PermissionReportModes; }
            set { PermissionReportModes = value; }
        }
        private static bool PermissionSearchs = true;
        public static bool PermissionSearch
        {
            get { return PermissionSearchs; }
            set { PermissionSearchs = value; }
        }
        private static bool PermissionSecondTreeViews = true;
        public static bool PermissionSecondTreeView
        {
            get { return PermissionSecondTreeViews; }
            set { PermissionSecondTreeViews = value; }
        }
        private static bool PermissionSurveillanceModes = true;
        public static bool PermissionSurveillanceMode
        {
            get { return PermissionSurveillanceModes; }
            set { PermissionSurveillanceModes = value; }
        }
        private static bool PermissionSystemLists = true;
        public static bool PermissionSystemList
        {
            get { return PermissionSystemLists; }
            set { PermissionSystemLists = value; }
        }
        private static bool PermissionTreeViews = true;
        /// <summary>
        /// PermissionTreeView has its own field, separate from the first, second, archive and
        /// surveillance tree view flags, and no property here derives one flag from another.
        /// </summary>
        public static bool PermissionTreeView
        {
            get { return PermissionTreeViews; }
            set { PermissionTreeViews = value; }
        }
        private static bool PermissionArchiveTreeViews = true;
        public static bool PermissionArchiveTreeView
        {
            get { return PermissionArchiveTreeViews; }
            set { PermissionArchiveTreeViews = value; }
        }
        private static bool PermissionArchivesearchbars = true;
        /// <summary>
        /// Callers reach this flag through the property name PermissionArchiveseachbar, whose
        /// spelling is not just the field name without its trailing "s", so a search for the field
        /// name will not find the property's uses.
        /// </summary>
        public static bool PermissionArchiveseachbar
        {
            get { return PermissionArchivesearchbars; }
            set { PermissionArchivesearchbars = value; }
        }
        private static bool PermissionSurveillanceTreeViews = true;
        /// <summary>
        /// Adding a flag means adding both a field and a property in this same pattern. The class
        /// offers no collection or lookup by name, so each flag is addressed only through its own
        /// property.
        /// </summary>
        public static bool PermissionSurveillanceTreeView
        {
            get { return PermissionSurveillanceTreeViews; }
            set { PermissionSurveillanceTreeViews = value; }
        }
    }
}
