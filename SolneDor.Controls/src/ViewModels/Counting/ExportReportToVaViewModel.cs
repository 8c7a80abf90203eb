using System;
using System.Collections.ObjectModel;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.Counting
{
    /// <summary>
    /// The alarm settings a report scenario gets when it is exported to video analysis: the alarm it raises, when
    /// the count resets, and the condition and value that raise it.
    /// </summary>
    public class ExportReportToVaViewModel : SettingsExtendedAlarmManagerViewModel
    {
        public ExportReportToVaViewModel(Guid installationID)
            : base(installationID)
        {
            Alarms = new ObservableCollection<LightweightEntity>(EntAgent.GetLightweightEntitiesByType(EntityType.Alarm));
            SelectedAlarm = Alarms.FirstOrDefault();
        }

        public ObservableCollection<LightweightEntity> Alarms { get; }

        public LightweightEntity SelectedAlarm { get; set; }
    }
}
