using System;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.ReportMode;

namespace SolneDor.Controls
{
    /// <summary>
    /// ViewModel that holds information about a cameras usage.
    /// </summary>
    public class CamUsageQueryResultItemViewModel : QueryResultItemViewModel
    {
        /// <summary>
        /// Kept so both formatting steps read the same usage record.
        /// </summary>
        CameraUsageInfo _info;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="installationID">The installation from which the information is.</param>
        /// <param name="info">The usage information.</param>
        public CamUsageQueryResultItemViewModel(Guid installationID, CameraUsageInfo info)
        {
            _info = info;
            this.InstallationID = installationID;
            // Rows are timed by the start of the usage, and the description shows its start time.
            this.Time = info.Start;
            SetDescriptionPropertyInformation();
            SetSecondColumnInformation();
        }

        private void SetDescriptionPropertyInformation()
        {
            string template = Resource1.DescriptionCameraUsageLive;
            // The start time is formatted with the current culture's short date and long time
            // patterns.
            this.Description = string.Format(template, _info.UserName, _info.Start.ToShortDateString(), _info.Start.ToLongTimeString());
        }

        private void SetSecondColumnInformation()
        {
            // Needs the installation to be present; this runs after InstallationID is set in the
            // constructor.
            IEntityRepository repo = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent;
            this.SecondColumn = repo.GetLightweightEntity(_info.EntityID).LocalizedName;
        }
    }
}
