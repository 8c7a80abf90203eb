/*
 * Holds, for one installation id, that installation's recognition agent, fetched once from the
 * InstallationManager singleton in the constructor, together with a new drop view model that
 * derived classes may replace.
 */
using System;
using System.Windows;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.Counting
{
    public class ComplexScenarioTabViewModelMain : DependencyObject
    {

        protected Guid InstallationId;

        public IRecognitionAgent RecAgent;

        public ComplexScenarioDropViewModel DropViewModel { get; protected set; }


        public ComplexScenarioTabViewModelMain(Guid installationId)
        {
            InstallationId = installationId;

            RecAgent = InstallationManager.GetInstance().GetInstallation(InstallationId).RecognitionAgent;

            DropViewModel = new ComplexScenarioDropViewModel();
        }
    }
}
