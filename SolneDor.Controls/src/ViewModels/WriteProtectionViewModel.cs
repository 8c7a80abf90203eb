/*
 * Lets the user pick one or several cameras, queries the write-protected time ranges of each
 * selected camera from its media source agent, lists them, and removes a single range on request.
 * Query blocks its caller while it runs the per-camera requests as tasks, in batches of at most
 * ten. It advances the progress bar after each batch and checks for cancellation only between
 * batches. Helpers that touch collections or the progress bar check dispatcher access and
 * re-invoke themselves on the dispatcher thread. Query errors go either to CumulatedErrorHandler
 * as one list or one by one to the constructor's error handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Controls.ViewModels.LPR;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels
{
    public class WriteProtectionViewModel
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (WriteProtectionViewModel));

        private readonly EntitySelectionListViewModel _cameraListModel;
        private readonly IDispatcherWrapper _dispatcherWrapper;
        /// <summary>
        /// Receives one error at a time together with a camera name, invoked through OnError on the
        /// dispatcher thread; Query bypasses it when CumulatedErrorHandler is set.
        /// </summary>
        private readonly Action<string, Error> _errorHandler;

        public ObservableCollection<EntitySelectionViewModel> Elements => _cameraListModel.Elements;

        /// <summary>
        /// Recomputed on each read by filtering Elements on IsSelected.
        /// </summary>
        public Collection<EntitySelectionViewModel> SelectedElements =>
            Elements.FindAll(e => e.IsSelected);

        public EntitySelectionViewModel SelectedEntry
        {
            get => _cameraListModel.SelectedEntry;
            set => _cameraListModel.SelectedEntry = value;
        }

        public ObservableCollection<WriteProtection> Results { get; }
        public ProgressBarViewModel Progress { get; }
        /// <summary>
        /// Set by the progress bar's cancel callback and only checked between batches in Query, so
        /// a running batch always finishes.
        /// </summary>
        private bool IsCancelled { get; set; }

        /// <summary>
        /// When set, Query hands it the full error list, even when that list is empty, instead of
        /// reporting errors one by one.
        /// </summary>
        public Action<List<Tuple<string, Error>>> CumulatedErrorHandler { get; set; } = null;

        public bool IsMultiCameraMode { get; }

        public WriteProtectionViewModel(IDispatcherWrapper dispatcherWrapper, LightweightEntity entity, Action<string, Error> errorHandler)
        {
            IsMultiCameraMode = false;
            // Single-camera mode wraps the given entity in a single-entity selection list.
            if (entity != null)
            {
                _cameraListModel = new SingleEntitySelectionListViewModel(entity);
            }
   

            Progress = new ProgressBarViewModel {Title = Resource1.WriteProtection_Title, OnCancelled = Cancelled};

            Results = new ObservableCollection<WriteProtection>();
            _dispatcherWrapper = dispatcherWrapper;
            _errorHandler = errorHandler;
        }

        /// <summary>
        /// Multikamera modus. Zeigt die angegeben Kameras (und ggf. untergeordnete Kameris) die man selektieren kann
        /// </summary>
        /// <param name="installationID"></param>
        /// <param name="branchID"></param>
        /// <param name="dispatcherWrapper"></param>
        /// <param name="errorHandler"></param>
        public WriteProtectionViewModel(IDispatcherWrapper dispatcherWrapper, Guid installationID, long branchID, Action<string, Error> errorHandler)
        {
            IsMultiCameraMode = true;
            // Lists the cameras of the branch and its sub-branches from the installation's entity
            // agent; the last predicate combines inherited enablement with the current user's
            // write protection right.
            _cameraListModel = new EntitySelectionListViewModel(
                InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent,
                branchID, 
                EntitySelectionBranches.IncludeSubBranches, 
                new List<EntityType>() {EntityType.Camera},
                e=>false, 
                e => (e.InheritedEnabled && CurrentUserHasWriteProtectionRight(e)));
            // Both events go to the same handler, so a change of authorization or license
            // re-checks the right on every listed camera.
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;

            Progress = new ProgressBarViewModel {Title = Resource1.WriteProtection_Title, OnCancelled = Cancelled};

            Results = new ObservableCollection<WriteProtection>();
            _dispatcherWrapper = dispatcherWrapper;
            _errorHandler = errorHandler;
        }


        /// <summary>
        /// Ermöglicht das Ändern von Berechtigungsrecht und Lizenz zur Laufzeit
        /// </summary>
        /// <param name="installationID"></param>
        private void InstallationChanged(Guid installationID)
        {
            // Events may arrive on any thread, so the handler re-invokes itself synchronously on
            // the dispatcher before touching the list items.
            if (!_dispatcherWrapper.CheckAccess())
            {
                _dispatcherWrapper.Invoke(new Action<Guid>(InstallationChanged), installationID);
                return;
            }

            foreach (var model in _cameraListModel.Elements)
            {
                var hasRight = CurrentUserHasWriteProtectionRight(model.Entity);
                // Right removed -> deselect
                model.IsSelected = model.IsSelected && hasRight;
                // Selection is disabled for cameras without the right and enabled again when the
                // right returns, but a camera deselected here stays deselected.
                model.IsSelectedEnabled = hasRight;
            }
        }

        private static bool CurrentUserHasWriteProtectionRight(LightweightEntity entity)
        {
            return entity.CurrentUserHasRight(RightType.WriteProtection);
        }

        /// <summary>
        /// Returns the next batch of up to numberOfTasks tasks starting at currentIndex and
        /// advances the index past them; for example, 23 tasks with a batch size of 10 yield 10, 10
        /// and then 3, leaving currentIndex at 23.
        /// </summary>
        private Task<MethodResult<List<WriteProtection>>>[] GetTaskSequence(List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>> tasks, int numberOfTasks, ref int currentIndex)
        {
            var batchSize = numberOfTasks;
            if (batchSize > tasks.Count - currentIndex)
            {
                batchSize = tasks.Count - currentIndex;
            }

            var result = new Task<MethodResult<List<WriteProtection>>>[batchSize];
            for (var i = 0; i < batchSize; i++)
            {
                result[i] = tasks[currentIndex].Item2;
                currentIndex++;
            }

            return result;
        }

        private void StartTasks(IEnumerable<Task> tasks)
        {
            foreach (var task in tasks)
            {
                // Tasks are created unstarted, so nothing runs until this call, which keeps the
                // number of concurrent requests to one batch.
                task.Start();
            }
        }

        /// <summary>
        /// Runs on the calling thread and returns only after all batches finished or cancellation
        /// stopped the loop, then reports errors.
        /// </summary>
        public void Query()
        {
            //Max 10 gleichzeitige Queries, danach ist der Recordingserver genug beschäftigt
            const int maxTasks = 10;

            var currentIndex = 0;

            DelegateUtils.SetWaitCursor();

            IsCancelled = false;
            // Results are cleared and tasks are built on the dispatcher thread: one task per
            // selected camera, paired with its display text for error messages.
            var tasks = ClearResultsAndCreateNewQueryTasks();
            while (currentIndex < tasks.Count && !IsCancelled)
            {
                var taskSequence = GetTaskSequence(tasks, maxTasks, ref currentIndex);
                StartTasks(taskSequence);
                try
                {
                    // A faulted task makes WaitAll throw once the whole batch has finished; the
                    // exception is only logged here, and the failure becomes an error entry later.
                    Task.WaitAll(taskSequence.Cast<Task>().ToArray());
                }
                catch (AggregateException ex)
                {
                    Log.Info("Query", ex.Flatten().ToString());
                }

                SetProgress(currentIndex);
            }

            // Tasks never started after a cancel contribute nothing, so a cancelled query shows
            // only the batches that ran.
            var errorTasks = SetResultsAndReturnErrors(tasks);

            DelegateUtils.ResetWaitCursor();

            if (CumulatedErrorHandler != null)
            {
                CumulatedErrorHandler.Invoke(errorTasks);
            }
            else
            {
                foreach (var errorTask in errorTasks)
                {
                    // Each failing camera is reported separately through OnError, which posts to
                    // the dispatcher asynchronously.
                    if (errorTask.Item2!=Error.OK)
                    {
                        OnError(errorTask.Item1, errorTask.Item2);
                    }
                }
            }


            // The no-results notice appears only when nothing failed and no ranges came back,
            // which includes a query with no selected cameras.
            if (errorTasks.Count == 0 && Results.Count==0)
            {
                VmsDialogs.ShowInfo(Resource1.WriteProtectionWindow_NoResults, string.Empty);
            }
        }

        private List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>> ClearResultsAndCreateNewQueryTasks()
        {
            // Marshals synchronously to the dispatcher and returns the list built there, because
            // Results and the progress bar are changed on that thread.
            if (!_dispatcherWrapper.CheckAccess())
            {
                return (List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>>) _dispatcherWrapper.Invoke(
                    new Func<List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>>>(
                        ClearResultsAndCreateNewQueryTasks));
            }

            Results.Clear();
            Progress.Reset();
            // The maximum equals the number of selected cameras, which matches the index
            // SetProgress receives after each batch.
            Progress.Maximum = _cameraListModel.Elements.FindAll(e => e.IsSelected).Count;

            var tasks = new List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>>();
            foreach (var model in _cameraListModel.Elements)
            {
                if (model.IsSelected)
                {
                    // Copying the loop variable gives each task lambda its own model reference.
                    var currentModel = model;
                    var task =
                        new Task<MethodResult<List<WriteProtection>>>(() => GetWriteProtections(currentModel));
                    tasks.Add(new Tuple<string, Task<MethodResult<List<WriteProtection>>>>(model.Text, task));
                }
            }

            return tasks;
        }

        private List<Tuple<string, Error>> SetResultsAndReturnErrors(
            List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>> tasks)
        {
            if (!_dispatcherWrapper.CheckAccess())
            {
                return (List<Tuple<string, Error>>) _dispatcherWrapper.Invoke(
                    new Func<List<Tuple<string, Task<MethodResult<List<WriteProtection>>>>>, List<Tuple<string, Error>>>
                        (SetResultsAndReturnErrors), tasks);
            }

            var result = new List<Tuple<string, Error>>();
            foreach (var task in tasks)
            {
                // Tasks never started after a cancel are skipped here, neither adding results nor
                // reporting errors; a task that threw is reported as an error, since reading its
                // Result would rethrow.
                if (task.Item2.Status == TaskStatus.RanToCompletion)
                {
                    var methodResult = task.Item2.Result;
                    if (methodResult.Result == Error.OK)
                    {
                        foreach (var writeProtection in methodResult.ReturnValue)
                        {
                            Results.Add(writeProtection);
                        }
                    }
                    else
                    {
                        result.Add(new Tuple<string, Error>(task.Item1, methodResult.Result));
                    }
                }
                else if (task.Item2.IsFaulted)
                {
                    result.Add(new Tuple<string, Error>(task.Item1, Error.Unknown));
                }
            }

            foreach (var errorTask in result)
            {
                Log.Info("SetResultsAndReturnErrors", $"{errorTask.Item1}: {errorTask.Item2}");
            }

            return result;
        }

        private void SetProgress(int progress)
        {
            if (!_dispatcherWrapper.CheckAccess())
            {
                _dispatcherWrapper.Invoke(new Action<int>(SetProgress), progress);
                return;
            }

            // Values that would move the bar backwards or past the maximum are logged and ignored;
            // valid values are reached one step at a time, so going from 10 to 20 takes ten
            // Progress calls.
            if (progress < Progress.Value || progress > Progress.Maximum)
            {
                Log.Info("SetProgress", $"Cannot set progress to {progress}, current value is {Progress.Value}, current max is {Progress.Maximum}");
                return;
            }

            while (Progress.Value < progress)
            {
                Progress.Progress();
            }
        }

        #region get write protections (in task)

        private MethodResult<List<WriteProtection>> GetWriteProtections(EntitySelectionViewModel model)
        {
            var name = string.Empty;
            // This runs inside a worker task, so the display text is read through a synchronous
            // dispatcher call before the agent request.
            _dispatcherWrapper.Invoke(() => { name = model.Text; });

            // The agent call blocks this task for up to the default timeout, and its error code is
            // passed through unchanged.
            var ranges = new MediaSourceAgent(model.InstallationID, model.ID).GetWriteProtections(VmsTimeout.Default);
            // On failure the result carries the agent's error with an empty list, which
            // SetResultsAndReturnErrors reports under the camera name.
            var methodResult = new MethodResult<List<WriteProtection>>(ranges.Result, new List<WriteProtection>());
            if (ranges.Result == Error.OK)
            {
                foreach (var rang in ranges.ReturnValue)
                {
                    methodResult.ReturnValue.Add(new WriteProtection(model.InstallationID, model.ID, name,
                        rang.Start, rang.Stop));
                }
            }

            return methodResult;
        }

        /// <summary>
        /// Runs synchronously on the caller's thread; the entry leaves Results only after the agent
        /// returns OK, otherwise the error is reported without a camera name.
        /// </summary>
        public void RemoveWriteProtection(WriteProtection writeProtection)
        {
            var result = new MediaSourceAgent(writeProtection.InstallationID, writeProtection.ID).RemoveWriteProtection(writeProtection.Start, writeProtection.Stop, VmsTimeout.Default);
            if (result != Error.OK)
            {
                OnError(string.Empty, result);
                return;
            }
            Results.Remove(writeProtection);

        }
        #endregion

        private void OnError(string text, Error error)
        {
            if (!_dispatcherWrapper.CheckAccess())
            {
                // Unlike the other helpers this posts asynchronously, so a caller on a worker
                // thread does not wait for the error handler.
                _dispatcherWrapper.BeginInvoke(new Action<string, Error>(OnError), text, error);
                return;
            }
            _errorHandler.Invoke(text, error);
        }

        private void Cancelled()
        {
            // Called by the cancel action that both constructors register on the progress bar.
            IsCancelled = true;
        }
    }
}
