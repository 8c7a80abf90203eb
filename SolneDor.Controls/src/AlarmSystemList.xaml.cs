/*
 * Code-behind for the host of the alarm, system event and merged lists. Three buttons set the
 * application view model's CurrentListControlMode to the matching mode, and three menu buttons
 * open their submenus. When a list's menu closes, that list moves its hidden columns to the right.
 */
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Controls.ViewModels;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmSystemList.xaml
    /// </summary>
    public partial class AlarmSystemList : UserControl
    {
        public AlarmSystemList()
        {
            InitializeComponent();

            // init current mode
            if (ApplicationViewModel.ViewModel != null)
            {
                ApplicationViewModel.ViewModel.CurrentListControlMode = ControlALARMMode.AlarmMode;
            }
        }

        /// <summary>
        /// After the alarm menu closes, hidden columns of the alarm list are pushed behind its
        /// visible ones.
        /// </summary>
        void OnAlarmMenueClose(object sender, RoutedEventArgs e)
        {
            this.AlarmList.MoveHideColumnsToRight();
        }
        void OnSystemEventMenueClose(object sender, RoutedEventArgs e)
        {
            this.SystemList.MoveHideColumnsToRight();
        }
        void OnMergedListMenueClose(object sender, RoutedEventArgs e)
        {
            this.MergedAlarmSystemList.MoveHideColumnsToRight();
        }
        private void AlarmButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentListControlMode = ControlALARMMode.AlarmMode;
        }

        private void SystemButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentListControlMode = ControlALARMMode.SystemMode;
        }

        private void MergeButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel.ViewModel.CurrentListControlMode = ControlALARMMode.MergeMode;
        }



        /// <summary>
        /// Opens the submenu from code when its button is clicked.
        /// </summary>
        private void OnMenueSystemEventButtonClick(object sender, RoutedEventArgs e)
        {
            this.SystemEventMenuRoot.IsSubmenuOpen = true;
        }

        private void OnMenueAlarmButtonClick(object sender, RoutedEventArgs e)
        {
            this.AlarmMenuRoot.IsSubmenuOpen = true;
        }
        private void OnMenueMergedListButtonClick(object sender, RoutedEventArgs e)
        {
            this.MergedListMenuRoot.IsSubmenuOpen = true;
        }
    }
}
