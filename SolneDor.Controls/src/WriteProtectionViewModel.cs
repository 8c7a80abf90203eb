/*
 * Lets a user pick cameras, then load, add or remove the write-protected start/stop ranges of each
 * camera's archive, with progress and error reporting. Query builds one unstarted task per
 * selected camera through the dispatcher. It starts the tasks in batches of up to ten and blocks
 * its caller until each batch ends. It then copies the returned ranges into Results and collects
 * per-camera errors. IsCancelled is set by the progress bar's cancel callback and is checked only
 * between batches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Controls.ViewModels.LPR;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class WriteProtectionViewModel : DependencyObject
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(WriteProtectionViewModel));

        /// <summary>
        /// Registered with a null default; both constructors assign a ProgressBarViewModel before
        /// Query or SetProgress can use it.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
             "Progress", typeof(ProgressBarViewModel), typeof(WriteProtectionViewModel),
             new UIPropertyMetadata(null));

        private Guid _installationID = Guid.Empty;
        private Int64 _branchID = 0;

        /// <summary>
        /// Source of Elements and SelectedEntry: a single-entity list in the first constructor, a
        /// branch-wide camera list in the second, and unset when the first constructor gets a null
        /// entity.
        /// </summary>
        private EntitySelectionListViewModel _cameraListModel;
        private Action<string, Error> _errorHandler;
        /// <summary>
        /// When set, Query hands it the whole error list instead of reporting each error through
        /// the per-error handler.
        /// </summary>
        public Action<List<Tuple<string, Error>>> CumulatedErrorHandler;

        public ObservableCollection<EntitySelectionViewModel> Elements
        {
            get
            {
                return _cameraListModel.Elements;
            }
        }

        public Collection<EntitySelectionViewModel> SelectedElements
        {
            get
            {
                return Elements.FindAll(e => e.IsSelected);
            }
        }

        public EntitySelectionViewModel SelectedEntry
        {
            get
            {
                return _cameraListModel.SelectedEntry;
            }
            set
            {
                _cameraListModel.SelectedEntry = value;
            }
        }

        public ObservableCollection<WriteProtection> Results { get; private set; }

        public ProgressBarViewModel Progress
        {
            get
            {
                return (ProgressBarViewModel)GetValue(ProgressProperty);
            }
            set
            {
                SetValue(ProgressProperty, value);
            }
        }

        public bool IsCancelled { get; private set; }

        /// <summary>
        /// Constructor for the window that opens from the video player.
        /// </summary>
        public WriteProtectionViewModel(LightweightEntity entity, Action<string, Error> errorHandler)
        {
            // Unlike the other constructor, this one subscribes to no authorization or license
            // change events.
            if (entity != null)
            {
                _installationID = entity.InstallationID;
                _branchID = entity.GetBranchID();

                _cameraListModel = new SingleEntitySelectionListViewModel(entity, false);
            }

            // Cancelling the progress bar calls Cancelled, so Query stops before its next batch.
            Progress = new ProgressBarViewModel();
            Progress.Title = Resource1.WriteProtection_Title;
            Progress.OnCancelled = Cancelled;

            Results = new ObservableCollection<WriteProtection>();
            _errorHandler = errorHandler;
        }

        /// <summary>
        /// Constructor for the stand alone window and the viewer options.
        /// </summary>
        public WriteProtectionViewModel(Guid installationID, Int64 branchID, Action<string, Error> errorHandler)
        {
            _installationID = installationID;
            _branchID = branchID;

            //write protection is only available for EntityType.Camera
            //all entities that have right RightType.WriteProtection are enabled, others disabled
            _cameraListModel = new EntitySelectionListViewModel(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent, _branchID,
                EntitySelectionBranches.IncludeSubBranches, new List<EntityType> { EntityType.Camera }, e => false, e => e.InheritedEnabled && CurrentUserHasWriteProtectionRight(e));

            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;

            Progress = new ProgressBarViewModel();
            Progress.Title = Resource1.WriteProtection_Title;
            Progress.OnCancelled = Cancelled;

            Results = new ObservableCollection<WriteProtection>();
            _errorHandler = errorHandler;
        }

        private void InstallationChanged(Guid installationID)
        {
            // The events may arrive on another thread; Invoke reruns this method synchronously on
            // the dispatcher thread before the list is touched.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Guid>(InstallationChanged), installationID);
                return;
            }

            // The installationID argument is not consulted; every listed element is rechecked
            // against the current user's right.
            foreach (var model in _cameraListModel.Elements)
            {
                bool newSelected = CurrentUserHasWriteProtectionRight(model.Entity);

                // not allowed -> unselect
                model.IsSelected &= newSelected;

                // Together with the &= above, losing the right clears and disables the selection,
                // while gaining it only enables selection without selecting.
                model.IsSelectedEnabled = newSelected;
            }
        }

        private bool CurrentUserHasWriteProtectionRight(LightweightEntity entity)
        {
            return entity.CurrentUserHasRight(RightType.WriteProtection);
        }

        /// <summary>
        /// Returns the next batch of at most numberOfTasks tasks starting at currentIndex and moves
        /// currentIndex past them. With 23 tasks and batches of 10, successive calls return indices
        /// 0–9, 10–19 and then 20–22, leaving currentIndex at 10, 20 and 23.
        /// </summary>
        private Task<MethodResult<List<WriteProtection>>>[] GetTaskSequence(List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>> tasks, int numberOfTasks, ref int currentIndex)
        {
            int tasksToStart = numberOfTasks;

            if (tasksToStart > (tasks.Count - currentIndex))
            {
                tasksToStart = (tasks.Count - currentIndex);
            }

            Task<MethodResult<List<WriteProtection>>>[] sequence = new Task<MethodResult<List<WriteProtection>>>[tasksToStart];

            for (int i = 0; i < tasksToStart; i++)
            {
                sequence[i] = tasks[currentIndex].Item2;
                currentIndex++;
            }

            return sequence;
        }

        /// <summary>
        /// The tasks were built with the Task constructor and are not running yet; Start schedules
        /// each one.
        /// </summary>
        private void StartTasks(IEnumerable<Task> tasks)
        {
            foreach (var task in tasks)
            {
                task.Start();
            }
        }

        public void Query()
        {
            // At most ten camera queries run at once, and a new batch starts only after every task
            // of the previous one has finished.
            const int maxTasksInParallel = 10;

            int currentTaskIndex = 0;

            DelegateUtils.SetWaitCursor();
            IsCancelled = false;

            // The returned list keeps selection order and pairs each task with its camera's
            // display text.
            var tasks = ClearResultsAndCreateNewQueryTasks();

            Task<MethodResult<List<WriteProtection>>>[] sequence = new Task<MethodResult<List<WriteProtection>>>[maxTasksInParallel];

            // Cancellation is seen only here, so a running batch always completes. Tasks of later
            // batches are never started and end up neither in Results nor in the error list.
            while(currentTaskIndex < tasks.Count && !IsCancelled)
            {
                sequence = GetTaskSequence(tasks, maxTasksInParallel, ref currentTaskIndex);

                StartTasks(sequence);

                try
                {
                    // WaitAll waits for the whole batch and then throws an AggregateException if
                    // any task faulted. The exception is only logged; faulted tasks become
                    // Error.Unknown entries later.
                    Task.WaitAll(sequence);
                }
                catch (AggregateException ex)
                {
                    Log.Info("Query", ex.Flatten().ToString());
                }

                // Moves progress to the number of tasks finished so far, e.g. 10, 20 and then 23
                // for 23 cameras.
                SetProgress(currentTaskIndex);
            }

            var cumulatedErrors = SetResultsAndReturnErrors(tasks);

            DelegateUtils.ResetWaitCursor();

            // Without a cumulated handler, each non-OK entry goes through OnError to the per-error
            // handler.
            if (CumulatedErrorHandler != null)
            {
                CumulatedErrorHandler(cumulatedErrors);
            }
            else
            {
                foreach (Tuple<string, Error> error in cumulatedErrors)
                {
                    if (error.Item2 != Error.OK)
                    {
                        OnError(error.Item1, error.Item2);
                    }
                }
            }

            // The no-results message appears only when no camera failed and none returned any
            // range.
            if ((cumulatedErrors.Count == 0) && ((Results.Count == 0)))
            {
                VmsDialogs.ShowInfo(Resource1.WriteProtectionWindow_NoResults, string.Empty);
            }
        }

        /// <summary>
        /// By calling this on the UI thread we avoid syncing issues when we edit that data elswhere.
        /// </summary>
        private List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>> ClearResultsAndCreateNewQueryTasks()
        {
            // Invoke runs this method synchronously on the dispatcher thread and hands its list
            // back to the calling thread.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(new Func<List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>>>(ClearResultsAndCreateNewQueryTasks));
            }

            Results.Clear();
            Progress.Reset();

            // Maximum equals the number of tasks built below, because both count the selected
            // entries of the same list.
            int selectedItems = Elements.FindAll(e => e.IsSelected).Count;
           
            Progress.Maximum = selectedItems;

            List <Tuple<string, Task<MethodResult<List<WriteProtection>>>>> tasks = new List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>>();

            foreach (var model in _cameraListModel.Elements)
            {
                if (model.IsSelected)
                {
                    // A per-iteration copy, so each task's lambda captures its own model. Before
                    // C# 5 the foreach variable was shared, and every task would have seen the
                    // last camera.
                    EntitySelectionViewModel currentModel = model;

                    Task<MethodResult<List<WriteProtection>>> task = new Task<MethodResult<List<WriteProtection>>>(() => GetWriteProtections(currentModel));

                    tasks.Add(new Tuple<string, Task<MethodResult<List<WriteProtection>>>>(model.Text, task));
                }
            }

            return tasks;
        }

        private List<Tuple<string, Error>> SetResultsAndReturnErrors(List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>> tasks)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                return (List<Tuple<string, Error>>)Dispatcher.Invoke(new Func<List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>>, List<Tuple<string, Error>>> (SetResultsAndReturnErrors), tasks);
            }

            // Ranges are appended in selection order, not in completion order.
            List<Tuple<string, Error>> cumulatedErrors = new List<Tuple<string, Error>>();

            foreach (Tuple<string, Task<MethodResult<List<WriteProtection>>>> tuple in tasks)
            {
                // Only tasks that ran to completion are read; a task that threw would rethrow its
                // exception here on the UI thread when its Result is read.
                if (tuple.Item2.Status == TaskStatus.RanToCompletion)
                {
                    MethodResult<List<WriteProtection>> methodResult = tuple.Item2.Result;

                    if (methodResult.Result == Error.OK)
                    {
                        foreach (var writeProtection in methodResult.ReturnValue)
                        {
                            Results.Add(writeProtection);
                        }
                    }
                    else
                    {   
                        cumulatedErrors.Add(new Tuple<string,Error>(tuple.Item1, methodResult.Result));
                    }
                }
                else if (tuple.Item2.IsFaulted)
                {
                    // A task that threw yields Error.Unknown under its camera name. Tasks left
                    // unstarted by a cancel match neither branch and are skipped.
                    cumulatedErrors.Add(new Tuple<string, Error>(tuple.Item1, Error.Unknown));
                }
            }

            foreach(var error in cumulatedErrors)
            {
                Log.Info("SetResultsAndReturnErrors", string.Format("{0}: {1}", error.Item1, error.Item2));
            }

            return cumulatedErrors;
        }

        private void SetProgressMax(int max)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<int>(SetProgressMax), max);
                return;
            }

            Progress.Maximum = max;
        }

        private void SetProgress(int progress)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<int>(SetProgress), progress);
                return;
            }

            // Rejects targets below the current value or above Maximum, logging them instead, so
            // the bar never moves backwards or past its end.
            if(progress < Progress.Value || progress > Progress.Maximum)
            {
                Log.Info("SetProgress", string.Format("Cannot set progress to {0}, current value is {1}, current max is {2}",
                    progress, Progress.Value, Progress.Maximum));
                return;
            }

            // The bar is advanced only through repeated Progress() calls until Value reaches the
            // target.
            while (Progress.Value < progress)
            {
                Progress.Progress();
            }
        }

        /// <summary>
        /// Runs on a task thread. model.Text is read through the dispatcher, while InstallationID
        /// and ID are read directly. A new MediaSourceAgent is created for each camera.
        /// </summary>
        private MethodResult<List<WriteProtection>> GetWriteProtections(EntitySelectionViewModel model)
        {
            string name = string.Empty;
            
            Dispatcher.Invoke(new Action(delegate { name = model.Text; }));

            var listResult = ((IArchiveMediaInfo)new MediaSourceAgent(model.InstallationID, model.ID)).GetWriteProtections(VmsTimeout.Default);
            // Keeps the agent's error code. On failure the list stays empty; on success each
            // returned range is rewrapped with the camera's installation, ID and display name.
            var result = new MethodResult<List<WriteProtection>>(listResult.Result, new List<WriteProtection>());

            if (listResult.Result == Error.OK)
            {
                foreach (var wp in listResult.ReturnValue)
                {
                    result.ReturnValue.Add(new WriteProtection( model.InstallationID, model.ID, name, wp.Start, wp.Stop));
                }
            }

            return result;
        }

        /// <summary>
        /// A failure is reported with empty text; on success this method does not add the range to
        /// Results.
        /// </summary>
        public void SetWriteProtection(WriteProtection writeprotection)
        {
            var result = ((IArchiveMediaInfo)new MediaSourceAgent(writeprotection.InstallationID, writeprotection.ID)).SetWriteProtection(writeprotection.Start, writeprotection.Stop, VmsTimeout.Default);
            if (result.Result != Error.OK)
            {
                OnError(String.Empty, result.Result);
            }
        }

        /// <summary>
        /// Unlike SetWriteProtection, the agent returns the error value directly. The entry leaves
        /// Results only when removal succeeds.
        /// </summary>
        public void RemoveWriteProtection(WriteProtection writeprotection)
        {
            var result = ((IArchiveMediaInfo)new MediaSourceAgent(writeprotection.InstallationID, writeprotection.ID)).RemoveWriteProtection(writeprotection.Start, writeprotection.Stop, VmsTimeout.Default);
            if (result != Error.OK)
            {
                OnError(String.Empty, result);
            }
            else
            {
                Results.Remove(writeprotection);
            }
        }

        private void OnError(string text, Error error)
        {
            // Off the dispatcher thread, the report is posted with BeginInvoke and the caller
            // continues without waiting for the handler.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<string, Error>(OnError), text, error);
                return;
            }

            _errorHandler(text, error);
        }

        /// <summary>
        /// Progress bar cancel callback; Query resets the flag at its start.
        /// </summary>
        private void Cancelled()
        {
            IsCancelled = true;
        } 
    }
}
