// @cond NODOC
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Login and export rules. AllowedFailedTries applies only when DisableUsersOnFailedLogins is
    /// true.
    /// </summary>
    public class SecuritySettings : HeavyweightEntity
    {
        /// <summary>
        /// CTor
        /// </summary>
        public SecuritySettings()
        {
        }

        /// <summary>
        /// Defines whether users will be temporarily disabled after reaching the defined number of failed login tries.
        /// </summary>
        public bool DisableUsersOnFailedLogins { get; set; }

        /// <summary>
        /// Defines the number of failed login tries allowed without getting disabled. 3, by default.
        /// </summary>
        public int AllowedFailedTries { get; set; } = 3;

        /// <summary>
        /// Defines whether credentials may be saved on a client level. true, by default.
        /// </summary>
        public bool AllowSavingOfCredentials { get; set; } = true;

        /// <summary>
        /// Defines whether clients export to a server side destination or if every client uses the same destination folder. false, by default.
        /// </summary>
        public bool UseGlobalServerSideExportPath { get; set; }

        /// <summary>
        /// The server side export path. Only considered when UseGlobalServerSideExportPath is true.
        /// Empty, by default.
        /// </summary>
        public string GlobalServerSideExportPath { get; set; } = string.Empty;

        /// <summary>
        /// Whether the current user will be displayed in the title bar of the client
        /// </summary>
        public bool ShowUserNameOverlay { get; set; }
    }
}
// @endcond
