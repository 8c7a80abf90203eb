/*
 * Lists automatic export errors for the CASEODBC entities of added installations, with one
 * AutomaticExportErrorViewModel per entity in Elements. Query starts one task per selected element
 * and waits for all of them. It then merges their errors into Results and reports failed elements
 * by their Text. Steps that touch Results or enumerate Elements run on the Dispatcher's thread
 * when a Dispatcher exists. Retry and discard requests go to the first selected element whose
 * container matches the error's installation and device manager IDs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.DataAccess;
using System.Windows;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// Main ViewModel which lists all Automatic Export Errors
    /// </summary>
    public class AutomaticExportErrorListViewModel : AbstractEntityListViewModel<AutomaticExportErrorViewModel>
    {
        #region Properties

        /// <summary>
        /// Cleared at the start of each Query and refilled only after every query task has
        /// finished.
        /// </summary>
        public ObservableCollection<AutomaticExportError> Results { get; private set; }

        #endregion

        public AutomaticExportErrorListViewModel()
            : base()
        {
            Results = new ObservableCollection<AutomaticExportError>();
        }


        /// <summary>
        /// No check for existing elements is made, so adding the same installation twice gives
        /// duplicate elements.
        /// </summary>
        protected override void AddInstallation(Guid installationID)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationID);
            foreach (LightweightEntity light in installation.EntityAgent.GetLightweightEntitiesByType(EntityType.CASEODBC))
            {
                base.Elements.Add(new AutomaticExportErrorViewModel(light));
            }
        }

        public List<System.Tuple<string, SolneDor.Base.Error>> Query()
        {
            var tasks = ClearResultsAndStartNewQueryTasks();
            var waitTasks = new Task[tasks.Count];
            for (int i = 0; i < tasks.Count; i++)
                waitTasks[i] = tasks[i].Item2;

            // Blocks the caller until all tasks end. A task that throws surfaces here as an
            // AggregateException before Results is filled. With nothing selected, the wait returns
            // at once and Results stays empty.
            Task.WaitAll(waitTasks);
            return SetResultsAndReturnErrors(tasks);
        }

        private List<Tuple<string, Task<MethodResult<List<AutomaticExportError>>>>> ClearResultsAndStartNewQueryTasks()
        {
            // Off the Dispatcher's thread, the method re-runs itself through Dispatcher.Invoke and
            // returns that call's list, so Results is cleared and Elements is read only on that
            // thread.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
                return Dispatcher.Invoke(ClearResultsAndStartNewQueryTasks);

            Results.Clear();
            var tasks = new List<Tuple<string, Task<MethodResult<List<AutomaticExportError>>>>>();
            foreach (var model in Elements)
            {
                if (model.IsSelected)
                {
                    // Each foreach iteration has its own model variable, so every task queries its
                    // own element.
                    var task = new Task<MethodResult<List<AutomaticExportError>>>(() => model.GetAutomaticExportErrors());
                    task.Start();
                    tasks.Add(new Tuple<string, Task<MethodResult<List<AutomaticExportError>>>>(model.Text, task));
                }
            }

            return tasks;
        }

        private List<Tuple<string, SolneDor.Base.Error>> SetResultsAndReturnErrors(List<Tuple<string, Task<MethodResult<List<AutomaticExportError>>>>> tasks)
        {
            // Repeats the call on the Dispatcher's thread and casts its result back, because
            // Results must be filled there.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
                return (List<Tuple<string, SolneDor.Base.Error>>)Dispatcher.Invoke((Func<List<Tuple<string, Task<MethodResult<List<AutomaticExportError>>>>>, List<Tuple<string, SolneDor.Base.Error>>>)SetResultsAndReturnErrors, tasks);

            List<Tuple<string, SolneDor.Base.Error>> errors = new List<Tuple<string, Base.Error>>();
            foreach (var task in tasks)
            {
                // Result does not block, since Query has already waited. Example: two elements
                // returning 2 and 3 errors and one failing element give five Results entries and
                // one tuple with the failing element's Text.
                var methodResult = task.Item2.Result;
                if (methodResult.Result == Base.Error.OK)
                {
                    foreach (var automaticexporterror in methodResult.ReturnValue)
                        Results.Add(automaticexporterror);
                }
                else
                    errors.Add(new Tuple<string, SolneDor.Base.Error>(task.Item1, methodResult.Result));
            }
            return errors;
        }

        public SolneDor.Base.Error RetryAutomaticExportError(AutomaticExportError automaticexporterror)
        {
            foreach (var model in Elements)
            {
                if (model.IsSelected)
                {
                    // Follows the same CASE-then-container path the element uses to address its
                    // agent. A selected element lacking either child ends the search with a
                    // general failure, even if a later element would match. If no selected element
                    // matches, OK is returned and nothing is sent.
                    var find = model.LightweightEntity.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.CASE));
                    if (find == null)
                        return new SolneDor.Base.Error(ErrorCode.ALoose_GeneralFailure);
                    find = find.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.CASEMULTIMEDIADATABASECONTAINER));
                    if (find == null)
                        return new SolneDor.Base.Error(ErrorCode.ALoose_GeneralFailure);
                    if (find.InstallationID.Equals(automaticexporterror.InstallationID))
                    {
                        if(find.ID.Equals(automaticexporterror.DeviceManagerID)) 
                        {
                            return model.RetryAutomaticExportError(automaticexporterror);
                        }
                    }
                }
            }

            return SolneDor.Base.Error.OK;
        }

        public SolneDor.Base.Error DiscardAutomaticExportError(AutomaticExportError automaticexporterror)
        {
            foreach (var model in Elements)
            {
                if (model.IsSelected)
                {
                    // Matches the error to an element exactly as RetryAutomaticExportError does.
                    var find = model.LightweightEntity.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.CASE));
                    if (find == null)
                        return new SolneDor.Base.Error(ErrorCode.ALoose_GeneralFailure);
                    find = find.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.CASEMULTIMEDIADATABASECONTAINER));
                    if (find == null)
                        return new SolneDor.Base.Error(ErrorCode.ALoose_GeneralFailure);
                    if (find.InstallationID.Equals(automaticexporterror.InstallationID))
                    {
                        if (find.ID.Equals(automaticexporterror.DeviceManagerID))
                        {
                            return model.DiscardAutomaticExportError(automaticexporterror);
                        }
                    }
                }
            }

            return SolneDor.Base.Error.OK;
        }
    }
}
