using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    /// <summary>
    /// Names the sources of system events for the event lists and reports.
    /// </summary>
    public static class EventViewModelHelper
    {
        /// <summary>
        /// A multimedia database's events name the recorder it belongs to, with its installation.
        /// </summary>
        public static string GetEventSourceNameForMDB(LightweightEntity entity)
        {
            var recorder = entity.GetPhysicalParent() ?? entity;
            return InstallationManager.FormatNameWithInstallation(recorder.InstallationID, recorder.LocalizedName);
        }
    }
}
