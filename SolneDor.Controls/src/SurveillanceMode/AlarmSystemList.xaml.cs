/*
 * Switches the shared list between alarm, system and merged views. Each button records the mode on
 * the application view model, flags the matching selection on the main window view model and sets
 * a fixed filter on the combined grid control. The constructor starts in merged mode with no fixed
 * filter and with user filtering enabled.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using SolneDor.BusinessLogic;
using SolneDor.Controls.SurveillanceMode;
using SolneDor.Controls.ViewModels;
using DevExpress.Data.Filtering;
using SolneDor.Controls.ViewModels.SurveillanceMode;
using SolneDor.Base;

namespace SolneDor.Controls.SurveillanceMode
{
    /// <summary>
    /// Interaction logic for AlarmSystemList.xaml
    /// </summary>
    public partial class AlarmSystemList : UserControl
    {
        /// <summary>
        /// Stays null when no application view model existed at construction, in which case the
        /// buttons only change the mode.
        /// </summary>
        private readonly VmsMainWindowViewModel _windowViewModel;

        public AlarmSystemList()
        {
            InitializeComponent();

            if (ApplicationViewModel.ViewModel != null)
            {
                ApplicationViewModel.ViewModel.CurrentListControlMode = ControlALARMMode.MERGED;
                _windowViewModel = ApplicationViewModel.ViewModel.MainWindow;
                _windowViewModel.MergedListSelected = true;
                MergedAlarmSystemListCtrl.CombinedListControl.FixedFilter = null;
                MergedAlarmSystemListCtrl.CombinedListControl.IsFilterEnabled = true;
            }
        }

        private void AlarmButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentListControlMode = ControlALARMMode.ALARM;
            if (_windowViewModel != null)
            {
                _windowViewModel.AlarmListSelected = true;
                // Keeps only rows whose Priority is not an empty string.
                MergedAlarmSystemListCtrl.CombinedListControl.FixedFilter =
                    new NotOperator(new BinaryOperator("Priority", "", BinaryOperatorType.Equal));
            }
        }

        private void SystemButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentListControlMode = ControlALARMMode.SYSTEM;
            if (_windowViewModel != null)
            {
                _windowViewModel.SystemListSelected = true;
                // Keeps only rows whose ErrorCode is not an empty string.
                MergedAlarmSystemListCtrl.CombinedListControl.FixedFilter =
                    new NotOperator(new BinaryOperator("ErrorCode", "", BinaryOperatorType.Equal));
            }
        }

        private void MergeButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentListControlMode = ControlALARMMode.MERGED;
            if (_windowViewModel != null)
            {
                _windowViewModel.MergedListSelected = true;
                // A null fixed filter shows every row, while the user filter enabled in the
                // constructor still applies.
                MergedAlarmSystemListCtrl.CombinedListControl.FixedFilter = null;
            }
        }
    }
}
