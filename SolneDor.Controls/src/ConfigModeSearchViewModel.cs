/*
 * Drives a configuration-mode search view. Typing into SearchText starts a one-shot 500 ms timer,
 * and when it elapses Search fills SummaryResults from ConfigModeEntitySearcher for the
 * application's config-mode installation. Any change to SummaryResults empties ReferenceResults,
 * so references from an earlier list disappear when the summary changes. The references command
 * runs SearchForReferences, which gathers entity IDs and queries EntityReferenceSearch on a
 * background task; the continuation then fills ReferenceResults. Search and the callback both hop
 * back through DelegateUtils when called from another thread, because the timer and the task
 * continuation run off the calling thread.
 */
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;

namespace SolneDor.Controls
{
    public class ConfigModeSearchViewModel : ObservableObject
    {
        /// <summary>
        /// One-shot timer, since AutoReset is set false in the constructor. A SearchText change
        /// starts it, and 500 ms later Search runs once. Its Elapsed event is raised on a
        /// thread-pool thread.
        /// </summary>
        private readonly System.Timers.Timer _searchTextChangedTimer = new System.Timers.Timer(500);

        private readonly ConfigModeEntitySearcher _configModeEntitySearcher;
        private readonly EntityReferenceSearch _referenceSearch;


        private string _searchText;

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Set returns false when the value is unchanged, so assigning the same text again
                // schedules no search.
                if (Set(ref _searchText, value))
                {
                    OnSearchTextChanged();
                }
            }
        }

        /// <summary>
        /// Getter-only with an initializer, so it stays true for the lifetime of the instance.
        /// </summary>
        public bool ShowFilteredSearchResultsOnly { get; } = true;

        #region Commands

        public ICommand ShowReferencesCommand { get; set; }
        public ICommand ShowConfigPageCommand { get; set; }
        public ICommand ShowSettingsCommand { get; set; }

        #endregion

        public ObservableCollection<ConfigModeSearchSummeryEntryViewModel> SummaryResults { get; set; }

        public ObservableCollection<ConfigModeSearchReferencesEntryViewModel> ReferenceResults { get; set; }


        public ConfigModeSearchViewModel()
        {
            _referenceSearch = new EntityReferenceSearch();

            // Runs Search at once and bypasses the 500 ms timer.
            SearchCommand = new Base.RelayCommand(x => Search());

            ShowReferencesCommand = new Base.RelayCommand(ShowReferences);
            ShowConfigPageCommand = new Base.RelayCommand(ShowConfigPage);
            ShowSettingsCommand = new Base.RelayCommand(ShowSettings);

            SummaryResults = new ObservableCollection<ConfigModeSearchSummeryEntryViewModel>();
            // Subscribed once here. Every add, remove or clear on SummaryResults, including the
            // refill done by Search, empties ReferenceResults.
            SummaryResults.CollectionChanged += SummaryResultsOnCollectionChanged;

            ReferenceResults = new ObservableCollection<ConfigModeSearchReferencesEntryViewModel>();

            _configModeEntitySearcher =
                new ConfigModeEntitySearcher(InstallationManager.GetInstance());


            // Without AutoReset false the timer would keep firing every 500 ms and run Search
            // again and again.
            _searchTextChangedTimer.AutoReset = false;
            _searchTextChangedTimer.Elapsed += SearchTextChangedTimer_Elapsed;
        }

        private void SummaryResultsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ReferenceResults.Clear();
        }

        /// <summary>
        /// Acts only on reference rows and ignores any other row type. The layer is added only when
        /// a view model exists and its Init returns Base.Error.OK; a null view model makes the ?.
        /// comparison false.
        /// </summary>
        private void ShowSettings(object row)
        {
            if (row is ConfigModeSearchReferencesEntryViewModel entry)
            {
                ConfigLayerViewModel viewModel =
                    ApplicationViewModel.ViewModel.GetConfigLayerViewModel(entry.ReferenceLightweightEntity);

                if (viewModel?.Init(entry.ReferenceLightweightEntity) == Base.Error.OK)
                {
                    ApplicationViewModel.ViewModel.AddConfigLayerViewModel(viewModel);
                }

            }
        }

        /// <summary>
        /// Summary rows carry only an installation ID and an entity ID, so the entity is resolved
        /// through InstallationManager before the layer view model is created and initialised.
        /// </summary>
        private void ShowConfigPage(object row)
        {
            if (row is ConfigModeSearchSummeryEntryViewModel where)
            {
                LightweightEntity entity =
                    InstallationManager.GetLightweightEntity(where.InstallationID, where.ID);

                ConfigLayerViewModel viewModel = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(entity);

                if (viewModel?.Init(entity) == Base.Error.OK)
                {
                    ApplicationViewModel.ViewModel.AddConfigLayerViewModel(viewModel);
                }
            }
        }

        private void ShowReferences(object row)
        {
            if (row is ConfigModeSearchSummeryEntryViewModel entry)
            {
                SearchForReferences(entry.InstallationID, entry.ID);
            }
        }

        public ICommand SearchCommand { get; }

        /// <summary>
        /// Raised on a thread-pool thread; Search marshals itself back.
        /// </summary>
        private void SearchTextChangedTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Search();
        }

        private void OnSearchTextChanged()
        {
            _searchTextChangedTimer.Start();
        }

        /// <summary>
        /// Re-enters itself through DelegateUtils.Invoke when CheckAccess fails, for example when
        /// called from the timer thread, so SummaryResults is touched only after that hop. An
        /// ArgumentException from the searcher leaves the summary empty instead of propagating.
        /// </summary>
        public void Search()
        {
            if (!Base.DelegateUtils.CheckAccess())
            {
                Base.DelegateUtils.Invoke(new Action(Search));
                return;
            }

            try
            {
                // ToList runs the whole search before the collection is touched, so an
                // ArgumentException raised while enumerating still lands in the catch below.
                var result = _configModeEntitySearcher.Search(ApplicationViewModel.ViewModel.ConfigModeInstallationID,
                    SearchText).ToList();
                Base.ObservableCollectionExtensions.ClearAndAddRange<ConfigModeSearchSummeryEntryViewModel>(SummaryResults, result);
            }
            catch (ArgumentException)
            {
                SummaryResults.Clear();
            }
        }

        /// <summary>
        /// Clears old references at once, then gathers the IDs to query and starts the lookup on a
        /// background task; the results arrive in GetReferences_Callback. A missing installation
        /// ends the call with an empty list and no wait cursor.
        /// </summary>
        public void SearchForReferences(Guid installationID, long entityID)
        {
            ReferenceResults.Clear();

            var installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation == null)
            {
                return;
            }

            LightweightEntity entity = installation.EntityAgent.GetLightweightEntity(entityID);
            // if an archiveEntity should be searched, look for the ArchiveGroup instead
            if (entity.IsEqualOrSubtypeOf(Base.EntityType.ArchiveEntity))
            {
                entity = entity.GetPhysicalParent();
            }

            var entityIDs = new List<long>();
            // The requested entity's own ID is added unconditionally, even when entity was
            // replaced by its physical parent above.
            entityIDs.Add(entityID);

            // if the chosen entity is an ArchiveGroup, we need to find all IDs of its children
            if (entity.IsEqualOrSubtypeOf(Base.EntityType.ArchiveGroup))
            {
                // Depth-first walk with an explicit stack. The group's physical children seed the
                // stack, then each popped entity adds its ID and pushes its logical children. Last
                // pushed is visited first: physical children A, B give B's subtree before A's.
                Stack<LightweightEntity> entityStack = new Stack<LightweightEntity>();

                foreach (var child in entity.GetPhysicalChildren())
                {
                    entityStack.Push(child);
                }
                while (entityStack.Count > 0)
                {
                    var parent = entityStack.Pop();
                    entityIDs.Add(parent.ID);

                    foreach (var child in parent.GetLogicalChildren())
                    {
                        entityStack.Push(child);
                    }
                }
            }

            // Set here and reset at the start of the callback on every outcome, so it stays on
            // while the task runs.
            Base.DelegateUtils.SetWaitCursor();

            // The resolved entity, which may be the parent group, is passed as the task's state
            // and comes back as task.AsyncState in the callback, where it is paired with each
            // result.
            Task<Base.MethodResult<List<EntityReferenceSearchResult>>> task =
                new Task<Base.MethodResult<List<EntityReferenceSearchResult>>>(
                    obj => _referenceSearch.GetReferences(installationID, 0, entityIDs.ToArray()), entity);

            // ContinueWith without an explicit scheduler uses TaskScheduler.Current rather than
            // the UI thread, so the callback checks access itself.
            task.ContinueWith(GetReferences_Callback);

            task.Start();
        }

        /// <summary>
        /// The cast gives Invoke a delegate of this method's own signature, so the call re-enters
        /// with the same task on the accepted thread. On error it only logs and returns, leaving
        /// ReferenceResults as SearchForReferences cleared it.
        /// </summary>
        private void GetReferences_Callback(Task<Base.MethodResult<List<EntityReferenceSearchResult>>> task)
        {
            if (!Base.DelegateUtils.CheckAccess())
            {
                Base.DelegateUtils.Invoke(
                    (Action<Task<Base.MethodResult<List<EntityReferenceSearchResult>>>>)GetReferences_Callback, task);
                return;
            }

            Base.DelegateUtils.ResetWaitCursor();

            // Checked before task.Result, because reading Result on a faulted task would throw
            // again.
            if (task.Exception != null)
            {
                Log.Info(nameof(GetReferences_Callback),
                    "Exception in ReferenceSearch.GetReferences: " + task.Exception.GetType().Name);
                return;
            }

            if (task.Result.Result != Base.Error.OK)
            {
                Log.Info(nameof(GetReferences_Callback),
                    "Error in ReferenceSearch.GetReferences: " + task.Result.Result.ToString());
                return;
            }

            // The as cast yields null if the state is not a LightweightEntity; each result row is
            // built from the searched entity together with the hit.
            LightweightEntity searchedEntity = task.AsyncState as LightweightEntity;

            foreach (var result in task.Result.ReturnValue)
            {
                ReferenceResults.Add(new ConfigModeSearchReferencesEntryViewModel(searchedEntity, result));
            }
        }

        private static readonly Base.ILogger Log = Base.LoggerFactory.GetLogger(typeof(EventAgentImpl));
    }
}
