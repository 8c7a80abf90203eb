using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls.ViewModels.Export;
using SolneDor.Controls.ViewModels.ArchiveMode;

namespace SolneDor.Controls
{
    /// <summary>
    /// Tracks all exports in one status window and starts AVI exports from a queue so that at most
    /// ExportMaxAviExports run at once; a negative limit means no limit.
    /// </summary>
    public class ExportStatusListViewModel : GenericListViewModel<ExportStatusViewModel>
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(ExportStatusListViewModel));

        int _allExportsCount;
        public int AllExportsCount { get { return _allExportsCount; } set { Set(ref _allExportsCount, value); } }

        int _runningExportsCount;
        public int RunningExportsCount { get { return _runningExportsCount; } set { Set(ref _runningExportsCount, value); } }

        /// <summary>
        /// This function creates a new Window and sets all neccessary parameters in it. It is the implementation of a factory pattern.
        /// </summary>
        public Func<Window> CreateExportStatusWindow { get; set; }

        // The application can have only one export status window at a time.
        Window _statusWindow;
        Visibility _exportCountVisible = Visibility.Collapsed;
        public Visibility ExportCountVisible { get { return _exportCountVisible; } set { Set(ref _exportCountVisible, value); } }
        Thread _dequeueExportsThread;
        Queue<AviExportViewModel> _exportQueue = new Queue<AviExportViewModel>();
        readonly object _exportQueueLock = new object();

        public ExportStatusListViewModel()
        {
            Elements.CollectionChanged += OnElementsCollectionChanged;

            // The default factory passes the first element, so it must only be called while
            // Elements is not empty.
            CreateExportStatusWindow = () =>
            {
                return new SolneDorExportStatusWindow(Elements[0]);
            };
        }

        /// <summary>
        /// Clearing the field lets the next ShowStatusWindow create a new window.
        /// </summary>
        private void OnStatusWindowClosed(object sender, EventArgs args)
        {
            _statusWindow.Closed -= OnStatusWindowClosed;
            _statusWindow = null;
        }

        /// <summary>
        /// Shows the status window that lists all elements in this ViewModel presenting their current status. If the application runs in command line mode
        /// the status window is replaced by a CommandLineWindow.</summary>
        /// <remarks>The SolneDorExportStatusWindow runs in an additional thread. Calling the statusWindow.ShowDialog() from a different thread does not work,
        /// therefore we need to move it to the ViewModel assembly and implement it here. This also makes it neccessary to check for access rights to the UI elements.</remarks>
        public virtual void ShowStatusWindow()
        {
            // Returns early with an info dialog when there is nothing to show.
            if (_statusWindow == null)
            {
                // If there are no exports running an Info window is shown.
                if (Elements.Count == 0)
                {
                    VmsDialogs.ShowInfo(TextResources.Resource1.ArchiveNoExportsRunning, string.Empty);
                    return;
                }

                // As component in the Analytics UI cannot reference any UI view classes in other assemblies we need to use a factory pattern.
       
                _statusWindow = CreateExportStatusWindow();
                _statusWindow.Closed += OnStatusWindowClosed;
                if (DelegateUtils.MainWindow != null)
                {
                    _statusWindow.Owner = SolneDor.Base.DelegateUtils.MainWindow;
                }
                _statusWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _statusWindow.Show();
            }

            // If the window is minimized it will be maximized to its last position and size.
            if (_statusWindow.WindowState != WindowState.Normal)
            {
                _statusWindow.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Hides the status window.
        /// </summary>
        public void HideStatusWindow()
        {
            if (_statusWindow != null)
            {
                _statusWindow.Close();
            }
        }

        /// <summary>
        /// Adds an element to this VievModel and shows the status window.
        /// </summary>
        /// <param name="viewModel">An element of type <see cref="AviViewModel", see cref="DataViewModel" or <see cref="VideoAndDataViewModel">.</param>
        public void AddExport(ExportStatusViewModel viewModel)
        {
            // Marked waiting before it is counted, so GetActiveAviExports does not count a queued
            // export as running.
            viewModel.IsWaiting = true;
            viewModel.StatusChanged += OnElementStatusChanged;
            Elements.Add(viewModel);
            UpdateCounts();
            if (Elements.Count >= 1)
            {
                // should always be done
                ShowStatusWindow();
            }
            viewModel.Message = TextResources.Resource1.Export_WaitingForFreeSlot;
            // Only AVI exports are queued and rate-limited; others are just listed and are not
            // started here.
            if (viewModel is AviExportViewModel)
            {
                lock (_exportQueueLock)
                {
                    _exportQueue.Enqueue((AviExportViewModel)viewModel);
                    // A single dequeue thread serves the queue; it clears this field when the queue is
                    // empty so the next AVI export starts a new one.
                    if (_dequeueExportsThread == null)
                    {
                        _dequeueExportsThread = new Thread(DequeueExports);
                        _dequeueExportsThread.IsBackground = true;
                        _dequeueExportsThread.Start();
                    }
                }
            }
        }

        private void DequeueExports()
        {
            try
            {
                while (true)
                {
                    // The active count is taken on the UI thread, outside the lock. Example: with a limit of 2
                    // and 2 active exports the head waits another second.
                    bool slotFree = ConfigurationManager.Conf.ExportMaxAviExports < 0 || GetActiveAviExports() < ConfigurationManager.Conf.ExportMaxAviExports;
                    lock (_exportQueueLock)
                    {
                        // Peek throws on an empty queue; the exception is logged, the loop ends, and
                        // the finally block clears the thread field.
                        AviExportViewModel firstExportViewModel = _exportQueue.Peek();
                        if (firstExportViewModel != null)
                        {
                            if (slotFree)
                            {
                                firstExportViewModel = _exportQueue.Dequeue();
                                firstExportViewModel.IsWaiting = false;
                                Task.Factory.StartNew(() => firstExportViewModel.StartExport());
                                if (_exportQueue.Count == 0)
                                {
                                    _dequeueExportsThread = null;
                                    break;
                                }
                            }
                        }
                    }

                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                Log.Info("DequeueExports", $"Error in {nameof(ExportStatusListViewModel)}! {nameof(DequeueExports)} canceled! Message: " + ex);
            }
            finally
            {
                lock (_exportQueueLock)
                {
                    if (_dequeueExportsThread == Thread.CurrentThread)
                    {
                        _dequeueExportsThread = null;
                    }
                }
            }
        }

        /// <summary>
        /// Removes an element from this ViewModel. When there are no elements left in this ViewModel the status window is hidden.
        /// </summary>
        public void RemoveExport(ExportStatusViewModel viewModel)
        {
            viewModel.StatusChanged -= OnElementStatusChanged;
            Elements.Remove(viewModel);
            UpdateCounts();
            if (Elements.Count == 0)
            {
                HideStatusWindow();
            }
        }

        private void OnElementStatusChanged(ExportStatusViewModel source)
        {
            UpdateCounts();
        }

        private void OnElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCounts();
        }
        /// <summary>
        /// Counts AVI exports that have been started and not finished; waiting ones are excluded.
        /// </summary>
        private int GetActiveAviExports()
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (int)DelegateUtils.Invoke(new Func<int>(GetActiveAviExports));
            }

            int counter = 0;
            foreach (ExportStatusViewModel viewModel in Elements)
            {
                if (viewModel is AviExportViewModel && !viewModel.IsFinished &&
                    !viewModel.IsWaiting)
                {
                    counter++;
                }
            }

            return counter;
        }

        /// <summary>
        /// Runs on the UI thread because it sets bound properties and raises CanExecuteChanged on
        /// the player's export command.
        /// </summary>
        private void UpdateCounts()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(UpdateCounts));
                return;
            }

            //Update counters
            int running = 0;
            foreach (ExportStatusViewModel viewModel in Elements)
            {
                if (viewModel.IsFinished == false)
                {
                    running++;
                }
            }
            RunningExportsCount = running;
            AllExportsCount = Elements.Count;

            //Visible only when counter is not zero
            if (AllExportsCount == 0)
            {
                ExportCountVisible = Visibility.Collapsed;
            }
            else
            {
                ExportCountVisible = Visibility.Visible;
            }

            //Update export buttons in player
            if (ApplicationViewModel.ViewModel != null && ApplicationViewModel.ViewModel.MainWindow.ArchivePlayerViewModel != null)
            {
                ArchivePlayerViewModel archivePlayerViewModel = ApplicationViewModel.ViewModel.MainWindow.ArchivePlayerViewModel as ArchivePlayerViewModel;
                if (archivePlayerViewModel != null)
                {
                    archivePlayerViewModel.VideoDataExportCommand.FireCanExecuteChanged();
                }
            }
        }
    }
}
