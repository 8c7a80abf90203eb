/*
 * Builds the backup configuration layer: CreateConfigPages places it under the system
 * configuration mode and registers its one general page, and GetRightTypes gives the base layer
 * the same three alert-manager rights as the alarm watchdog layer.
 */
using System;

using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.System
{
    public class BackupConfigLayerViewModel : ConfigLayerViewModel
    {
        /// <summary>
        /// Holds the only page, created and added in CreateConfigPages.
        /// </summary>
        private BackupGeneralConfigPageViewModel _generalConfigPage;

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

            _generalConfigPage = new BackupGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.CONFIG_System_AlertManagerSettings_IntegrateUserFolder,
                RightType.CONFIG_System_AlertManagerSettings_ErrorAvoidance,
                RightType.CONFIG_System_AlertManagerSettings_SndMemAndPersAlertAlarm);
        }

        /// <summary>
        /// Takes no arguments of its own and passes null to the base constructor.
        /// </summary>
        public BackupConfigLayerViewModel() : base(null) { }
    }
}
