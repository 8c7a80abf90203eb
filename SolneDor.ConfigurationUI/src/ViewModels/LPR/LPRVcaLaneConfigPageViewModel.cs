/*
 * Edits one lane of an LPR VCA channel. The name and offset go straight onto the lane as they are
 * set, while the enabled flag, deletion period, role, extra cameras and layer reach it only in
 * UpdateEntity. Init builds the layer and role choices, then UpdateViewModel rebuilds the camera
 * choices from the inherited CamerasBinding, leaving out the camera selected on the layer's first
 * page. At most two of those cameras can be checked, and OnCamSelectionChanged tracks them in
 * _selectedCamsOld. New plate lists are created through the layer and leave Lane.Lists again when
 * they report removal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Analytics;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.LPR
{
    public class LPRVcaLaneConfigPageViewModel : AnalyticsGeneralPageViewModel
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LPRVcaLaneConfigPageViewModel));

        public LprVcaLane Lane { get; }

        /// <summary>
        /// Writes straight through to Lane.Name and the caption; unlike TimespanForDeletionInDays,
        /// it raises no Modified itself.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return Lane.Name;
            }
            set
            {
                if (Lane.Name != value)
                {
                    Lane.Name = value;
                    PageCaption = value;
                    OnPropertyChanged(false, nameof(DisplayName));
                }
            }
        }

        /// <summary>
        /// Holds the deletion period in days, while the lane stores it in milliseconds;
        /// UpdateViewModel and UpdateEntity convert between the two.
        /// </summary>
        private float _timespanForDeletionInDays;

        public float TimespanForDeletionInDays
        {
            get
            {
                return _timespanForDeletionInDays;
            }
            set
            {
                if (_timespanForDeletionInDays != value)
                {
                    _timespanForDeletionInDays = value;
                    Modified(this, new EventArgs());
                    OnPropertyChanged(false, nameof(TimespanForDeletionInDays));
                }
            }
        }

        public long Offset
        {
            get
            {
                return Lane.Offset;
            }
            set
            {
                if (Lane.Offset != value)
                {
                    Lane.Offset = value;
                    OnPropertyChanged(false, nameof(Offset));
                }
            }
        }

        /// <summary>
        /// Roles for binding to controll, updated with event, do not set directly
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> RolesBinding { get; }

        private QueryPanelItemViewModel _selectedRole;

        public QueryPanelItemViewModel SelectedRole
        {
            get
            {
                return _selectedRole;
            }
            set
            {
                // While nothing is selected, any value, null included, is stored and announced;
                // after that, QueryPanelItemViewModel.Equals decides whether a new value counts as
                // a change.
                if (_selectedRole == null || !_selectedRole.Equals(value))
                {
                    _selectedRole = value;
                    OnPropertyChanged(false, nameof(SelectedRole));
                }
            }
        }

        public ICommand CreateNewListCommand { get; }

        /// <summary>
        /// Cams for binding to controll, updated with event, do not set directly
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> CamsExcudingSelectedCamBinding { get; }

        /// <summary>
        /// IDs of cameras currently checked; it is refilled from the lane when the camera
        /// list is rebuilt.
        /// </summary>
        private readonly List<long> _selectedCamsOld = new List<long>();

        /// <summary>
        /// Views for binding to controll, updated with event, do not set directly
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> ViewsBinding { get; }

        private QueryPanelItemViewModel _selectedView;

        public QueryPanelItemViewModel SelectedView
        {
            get
            {
                return _selectedView;
            }
            set
            {
                if (value != _selectedView)
                {
                    _selectedView = value;
                    OnPropertyChanged(false, nameof(SelectedView));
                }
            }
        }

        /// <summary>
        /// The three collections start empty and are filled in Init; the command captures the
        /// dialog service and entity agent passed in here.
        /// </summary>
        public LPRVcaLaneConfigPageViewModel(LprVcaLane lane, IDialogService dialogService, IEntityAgent entityAgent)
        {
            Lane = lane;

            CreateNewListCommand = new RelayCommand(param => CreateNewListHandler(dialogService, entityAgent));

            CamsExcudingSelectedCamBinding = new ObservableCollection<QueryPanelItemViewModel>();

            ViewsBinding = new ObservableCollection<QueryPanelItemViewModel>();

            RolesBinding = new ObservableCollection<QueryPanelItemViewModel>();

            PageCaption = Lane.Name;
        }

        private void CreateNewListHandler(IDialogService dialogService, IEntityAgent entityAgent)
        {
            // The cast throws if the layer does not implement ILPRVcaConfigLayerViewModel, and a
            // null list leaves the lane untouched.
            LicensePlateGroupList newList = ((ILPRVcaConfigLayerViewModel) ConfigLayerViewModel).OnAddList(Lane, dialogService, entityAgent);
            if (newList != null)
            {
                // Subscribing before adding means that when the list page later reports the list
                // removed, ListRemovedHandler takes it back out of Lane.Lists.
                newList.ListRemoved += ListRemovedHandler;
                Lane.Lists.Add(newList);
            }
        }

        public void ListRemovedHandler(object sender, EventArgs e)
        {
            LicensePlateGroupList list;
            if ((list = sender as LicensePlateGroupList) != null)
            {
                Lane.Lists.Remove(list);
            }
        }

        public override EntityType RuntimeEntityType => EntityType.TYPE_LPRVCAANALYTYSISMODULE;

        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            Task initTask = base.Init(entityAgent, out error);

            // On a base error, the base task is returned at once and the page is not filled.
            if (error != Error.OK)
            {
                return initTask;
            }

            IgnoreModified = true;

            // Both choice lists must exist before UpdateViewModel runs, because it looks up the
            // lane's role in RolesBinding.
            InitViews();
            InitRoles();
            
            UpdateViewModel(EntityAgent, false);

            IgnoreModified = false;
            error = Error.OK;
            return initTask;
        }

        private void InitViews()
        {
            ViewsBinding.Clear();
            List<LightweightEntity> layers = EntityAgent.GetLightweightEntitiesByType(EntityType.TYPE_LAYER);

            if (layers != null)
            {
                foreach (LightweightEntity l in layers)
                {
                    ViewsBinding.Add(new QueryPanelItemViewModel(l.Name, false, l.ID));
                }

                // The added item with ID -1, named by LPR_ConfigPage_NoneLayer, lets a lane whose
                // LayerID is -1 find a match and keep -1 when saved.
                QueryPanelItemViewModel item = new QueryPanelItemViewModel(Resource1.LPR_ConfigPage_NoneLayer, false, -1);
                ViewsBinding.Add(item);

                // The loop does not stop at a match, so with duplicate IDs the last one is
                // selected; with no match, SelectedView is left unchanged.
                foreach (QueryPanelItemViewModel p in ViewsBinding)
                {
                    if (p.ID == Lane.LayerID)
                    {
                        SelectedView = p;
                    }
                }
            }
            else
            {
                // With no layers, ViewsBinding stays empty and SelectedView stays null, so
                // UpdateEntity keeps the lane's LayerID.
                Log.Warn("InitViews", "No views available.");
            }
        }

        private void InitRoles()
        {
            RolesBinding.Clear();

            // Adds roles 0, 1, 2 and so on up to the first integer the enum does not define, so
            // values after a gap are not listed. Each item's ID is the role's integer value, which
            // UpdateEntity stores in Lane.RoleID.
            for(int i = 0; Enum.IsDefined(typeof(LPRLaneRole), i); i ++)
            {
                RolesBinding.Add(new QueryPanelItemViewModel(LprVcaLane.LocalizedRoleName((LPRLaneRole)i), false, i));
            }
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            Lane.Enabled = IsEnabled;

            // One day is 86,400,000 ms; the product is computed in float and truncated toward zero
            // by the cast, so 1.5 days gives 129,600,000.
            Lane.EventDeletion.Cycle = (long) (1000 * 60 * 60 * 24.0f * TimespanForDeletionInDays);
            // SelectedRole must be set here; it is null when UpdateViewModel found no role whose
            // ID equals Lane.RoleID.
            Lane.RoleID = SelectedRole.ID;

            // Lane.Cams is replaced by the checked items only, so the camera selected on the first
            // page, which the binding leaves out, is dropped from the lane even if it was there
            // before.
            Lane.Cams.Clear();
            foreach (QueryPanelItemViewModel item in CamsExcudingSelectedCamBinding)
            {
                if (item.IsChecked)
                {
                    Lane.Cams.Add(item.ID);
                }
            }

            if (SelectedView != null)
            {
                Lane.LayerID = SelectedView.ID;
            }
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // IgnoreModified is raised for the whole rebuild and lowered at the end, whatever the
            // ignoreModified argument or its earlier value was.
            IgnoreModified = true;

            // The camera items are rebuilt from Lane.Cams, so checks that UpdateEntity has not yet
            // written back are lost.
            CamsExcudingSelectedCamBinding.Clear();
            _selectedCamsOld.Clear();
            foreach (QueryPanelItemViewModel queryItemCam in CamerasBinding)
            {
                // If the layer's first page is not an AnalyticsGeneralPageViewModel, every camera
                // is skipped and the list stays empty.
                if ((base.ConfigLayerViewModel.ConfigPages[0] as AnalyticsGeneralPageViewModel) == null)
                {
                    continue;
                }
                
                // With no camera selected on the first page, the ?. yields null, which no long ID
                // equals, so every camera is listed.
                if (queryItemCam.ID != (base.ConfigLayerViewModel.ConfigPages[0] as AnalyticsGeneralPageViewModel).SelectedCamera?.ID)
                {
                    bool isChecked = Lane.Cams.Contains(queryItemCam.ID);
                    if (isChecked)
                    {
                        _selectedCamsOld.Add(queryItemCam.ID);
                    }
                    QueryPanelItemViewModel item = new QueryPanelItemViewModel(queryItemCam.DisplayName, isChecked, queryItemCam.ID);
                    item.IsCheckedChanged += OnCamSelectionChanged;
                    CamsExcudingSelectedCamBinding.Add(item);
                }
            }

            IsEnabled = Lane.Enabled;
            // Reverses the conversion in UpdateEntity: 129,600,000 ms gives 1.5 days.
            TimespanForDeletionInDays = Lane.EventDeletion.Cycle / (1000 * 60 * 60 * 24.0f);
            SelectedRole = RolesBinding.Find(i => i.ID == Lane.RoleID);
            IgnoreModified = false;
        }

        public override DataValidResult DataValid()
        {
            DataValidResult nameValidResult;
            // A blank name fails with NameNotEmpty; otherwise the entity agent checks the trimmed
            // name for uniqueness, given the lane's type and ID.
            if (string.IsNullOrWhiteSpace(DisplayName))
            {
                nameValidResult = new DataValidResult(false, Resource1.NameNotEmpty);
            }
            else
            {
                nameValidResult = new DataValidResult(EntityAgent.CheckNameIsUniqueForEntityType(DisplayName.Trim(), Lane.Type, Lane.ID));
            }

            if (!nameValidResult.IsValid)
            {
                // A failing result with no message, null or empty, gets the default not-unique
                // text with the name filled in.
                bool noErrorMessage = nameValidResult.Message == null || nameValidResult.Message.Equals(string.Empty);
                string defaultMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, DisplayName);

                string message = noErrorMessage ? defaultMessage : nameValidResult.Message;

                return new DataValidResult(false, message);
            }

            // The period is passed as invariant-culture text, so 1.5 days becomes "1.5" with a
            // point whatever the user's culture is.
            DataValidResult isValid = CheckFloatInputValue(Resource1.LPR_ConfigPage_DeleteEvents, TimespanForDeletionInDays.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
            if (!isValid.IsValid)
            {
                return isValid;
            }

            return new DataValidResult(true);
        }

        private void OnCamSelectionChanged(long id, bool isChecked)
        {
            // With cameras 3 and 7 recorded, checking 8 shows the message, keeps 3 and 7 checked
            // and unchecks 8, so the record stays at two.
            if (isChecked)
            {
                // The check is on the count before adding, so a third pick is refused and two
                // cameras can be held, as the message reports.
                if (_selectedCamsOld.Count >= 2)
                {
                    VmsDialogs.ShowInfo(string.Format(Resource1.LPR_ConfigPage_TooManyCams, 2), "");
                    // Re-checks the previously picked cameras and unchecks the refused one.
                    foreach (QueryPanelItemViewModel queryItemCam in CamsExcudingSelectedCamBinding)
                    {
                        if (_selectedCamsOld.Contains(queryItemCam.ID))
                        {
                            queryItemCam.IsChecked = true;
                        }
                        else if (queryItemCam.ID == id)
                        {
                            queryItemCam.IsChecked = false;
                        }
                    }
                }
                else
                {
                    // An accepted pick is recorded so that later picks count it.
                    _selectedCamsOld.Add(id);
                    Modified(this, new EventArgs());
                }
            }
            else
            {
                // Unchecking a camera that was never recorded, such as the refused one unchecked
                // above, changes nothing and raises no Modified.
                if (_selectedCamsOld.Contains(id))
                {
                    _selectedCamsOld.Remove(id);
                    Modified(this, new EventArgs());
                }
            }
        }
    }
}
