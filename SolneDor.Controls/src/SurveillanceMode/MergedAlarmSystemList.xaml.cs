/*
 * Hosts the merged alarm and system tree list. Double-clicking a row takes the first selected item
 * from the main window view model and, if it wraps an alarm, selects that alarm's ACTIVATED
 * action.
 */
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Alarms;
using SolneDor.Controls.ViewModels.SurveillanceMode;
using SolneDor.Base;

namespace SolneDor.Controls.SurveillanceMode
{
    /// <summary>
    /// Interaction logic for MergedAlarmSystemList.xaml
    /// </summary>
    public partial class MergedAlarmSystemList : UserControl
    {
        public MergedAlarmSystemList()
        {
            InitializeComponent();
        }

        private void TreeListView_OnRowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Requires the DataContext to be the main window view model and at least one item to
            // be selected, since First throws on an empty selection.
            var alarmOrSystem = ((VmsMainWindowViewModel)DataContext).MergedAlarmSystemList.SelectedItems.First();
            if (alarmOrSystem?.Alarm != null)
            {
                ActivateAlarm(alarmOrSystem.Alarm);
            }
        }

        private static void ActivateAlarm(AlarmViewModel alarmViewModel)
        {
            var alarmStatusViewModel = alarmViewModel.Actions.Elements.Find(
                a => (a.ActionType == AlarmActionType.ACTIVATED)
            );
            alarmViewModel.Actions.SelectedItem = alarmStatusViewModel;
        }
    }
}
