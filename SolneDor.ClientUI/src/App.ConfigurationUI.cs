using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI;
using SolneDor.ConfigurationUI.ViewModels.AlarmCopyWizard;
using SolneDor.ConfigurationUI.ViewModels.AlarmWizard;
using SolneDor.ConfigurationUI.ViewModels.Hardware;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// The configuration mode's views, which the configuration UI has: its configuration layers, the add-hardware dialog,
    /// the device finder, the alarm wizard, the alarm and hardware copy wizards and the device copy.
    /// </summary>
    public partial class App
    {
        partial void SetConfigurationViews(ApplicationViewModel applicationViewModel)
        {
            // An entity opened in the configuration mode gets the configuration layer of its type, which the main
            // window's configuration tabs show in the configuration UI's layer view (the pages' tree and the page).
            applicationViewModel.GetConfigLayerViewModel = ConfigLayerViewModelFactory.CreateViewModel;
            Resources.Add(new DataTemplateKey(typeof(ConfigLayerViewModel)),
                new DataTemplate(typeof(ConfigLayerViewModel)) { VisualTree = new FrameworkElementFactory(typeof(ConfigLayerView)) });
            applicationViewModel.ShowNewHardwareView = ShowNewHardwareView;
            applicationViewModel.ShowDeviceFinderView = ShowDeviceFinderView;
            applicationViewModel.ShowNewAlarmWizardView = ShowNewAlarmWizardView;
            applicationViewModel.ShowCopyAlarmWizardView = ShowCopyAlarmWizardView;
            applicationViewModel.ShowCopyAlarmWizardWaitView = ShowCopyAlarmWizardWaitView;
            applicationViewModel.ShowCopyAlarmWizardReportView = failedCameras =>
                VmsDialogs.ShowDialog(new AlarmCopyWizardReportView { DataContext = new AlarmCopyWizardReportViewModel(failedCameras) });
            applicationViewModel.ShowCopyHardwareWizardView = ShowCopyHardwareWizardView;
            applicationViewModel.CopyDevice = DeviceCopy.Copy;
        }

        /// <summary>
        /// The add-hardware dialog adds to the configuration mode's branch (the one its callers pass); it closes once
        /// its view model has stored the device.
        /// </summary>
        private static void ShowNewHardwareView(long branchID, HardwareCategory category)
        {
            var viewModel = new AddHardwareViewModel(category);
            var view = new AddHardwareView { DataContext = viewModel };
            EventHandler close = (sender, e) =>
            {
                if (viewModel.DialogResult == true)
                {
                    view.DialogResult = true;
                }
            };
            var dialogResult = DependencyPropertyDescriptor.FromProperty(AddHardwareViewModel.DialogResultProperty, typeof(AddHardwareViewModel));
            dialogResult.AddValueChanged(viewModel, close);
            VmsDialogs.ShowDialog(view);
            dialogResult.RemoveValueChanged(viewModel, close);
        }

        /// <summary>
        /// One device finder at a time, beside the main window; leaving the configuration mode closes it.
        /// </summary>
        private void ShowDeviceFinderView(long branchID)
        {
            if (_deviceFinderView != null)
            {
                _deviceFinderView.Activate();
                return;
            }

            var viewModel = new DeviceFinderViewModel();
            _deviceFinderView = new DeviceFinderView { DataContext = viewModel, Owner = MainWindow };
            _deviceFinderView.Closed += (sender, e) =>
            {
                viewModel.OnViewClosed();
                _deviceFinderView = null;
            };
            _deviceFinderView.Show();
        }

        /// <summary>The configured alarm, or null when the wizard was cancelled (its caller then deletes the alarm).</summary>
        private static Alarm ShowNewAlarmWizardView(Alarm alarm)
        {
            var viewModel = new AlarmWizardViewModel(alarm);
            if (VmsDialogs.ShowDialog(new AlarmWizardView { DataContext = viewModel }) != true)
            {
                return null;
            }
            viewModel.UpdateEntity();
            return viewModel.ConfiguredAlarm;
        }

        /// <summary>The alarms to create from the alarm, or null when the wizard was cancelled.</summary>
        private static CopyAlarmInfo ShowCopyAlarmWizardView(Alarm alarm)
        {
            var viewModel = new AlarmCopyWizardViewModel(alarm);
            if (VmsDialogs.ShowDialog(new AlarmCopyWizardView { DataContext = viewModel }) != true)
            {
                return null;
            }
            viewModel.UpdateEntities();
            return viewModel.ConfiguredAlarms;
        }

        /// <summary>
        /// The copy runs once its progress window shows, and closes it; the answer is what failed.
        /// </summary>
        private static List<string> ShowCopyAlarmWizardWaitView(CopyAlarmInfo info)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID);
            var viewModel = new AlarmCopyWizardWaitViewModel(info, (IEntityRepository)installation.EntityAgent, new SynchronousBackgroundWorker(), new DefaultDispatcherWrapper());
            var view = new AlarmCopyWizardWaitView { DataContext = viewModel };
            viewModel.View = view;
            view.ContentRendered += (sender, e) => viewModel.Worker.RunWorkerAsync();
            VmsDialogs.ShowDialog(view);
            return viewModel.ReportMessages;
        }

        /// <summary>
        /// The copies the wizard lists are made while the progress window shows, which closes when they are done.
        /// </summary>
        private static void ShowCopyHardwareWizardView(VideoServerEntity videoServer, string copyName)
        {
            var viewModel = new HardwareCopyWizardViewModel(videoServer, copyName);
            if (VmsDialogs.ShowDialog(new HardwareCopyWizardView { DataContext = viewModel }) != true || viewModel.CopyDeviceInfos.Count == 0)
            {
                return;
            }

            var waitViewModel = new HardwareCopyWizardWaitViewModel(viewModel.CopyDeviceInfos);
            var waitView = new HardwareCopyWizardWaitView { DataContext = waitViewModel };
            waitViewModel.View = waitView;
            waitView.ContentRendered += (sender, e) => waitViewModel.Worker.RunWorkerAsync();
            VmsDialogs.ShowDialog(waitView);
        }
    }
}
