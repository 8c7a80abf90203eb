/*
 * Edits one generic access point: whether it is enabled, whether it uses default events, its main
 * camera, its extra cameras (at most two of which can be checked here) and its view. Init fills
 * the candidate camera list and the view list. UpdateViewModel copies the entity into the page and
 * rebuilds the checkable extra-camera list from the candidates, leaving out the main camera.
 * Choosing a new main camera writes the page into the entity at once and rebuilds that list.
 * UpdateEntity writes everything back and keeps the main camera inside the entity's Cams set.
 * Checkbox changes pass through OnCamSelectionChanged, which enforces the limit and raises
 * Modified.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace SolneDor.ConfigurationUI.ViewModels.AccessControl
{
	public class AccessControlAccessPointGeneralConfigPageViewModel : ConfigPageViewModelNew
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AccessControlAccessPointGeneralConfigPageViewModel));

		private bool _isActivated;

		private string _name;

		private string _deviceName;

		private bool _useDefaultEvents;

		private QueryPanelItemViewModel _selectedCam;

		private QueryPanelItemViewModel _selectedView;

		/// <summary>
		/// IDs of the checked extra cameras, those saved and those checked in this session;
		/// OnCamSelectionChanged uses its count to limit how many may be checked.
		/// </summary>
		private readonly List<long> _selectedCamsOld = new List<long>();

		/// <summary>
		/// Null when the layer entity is not a GenericAccessPoint, so every member below needs a
		/// GenericAccessPoint layer entity.
		/// </summary>
		private GenericAccessPoint AccessPoint => base.LayerHeavyweightEntity as GenericAccessPoint;

		public bool IsActivated
		{
			get
			{
				return _isActivated;
			}
			set
			{
				if (value != _isActivated)
				{
					_isActivated = value;
					OnPropertyChanged(propertyName: "IsActivated");
				}
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (value != _name)
				{
					_name = value;
					OnPropertyChanged(propertyName: "Name");
				}
			}
		}

		public string DeviceName
		{
			get
			{
				return _deviceName;
			}
			set
			{
				if (value != _deviceName)
				{
					_deviceName = value;
					OnPropertyChanged(propertyName: "DeviceName");
				}
			}
		}

		public bool UseDefaultEvents
		{
			get
			{
				return _useDefaultEvents;
			}
			set
			{
				if (value != _useDefaultEvents)
				{
					_useDefaultEvents = value;
					OnPropertyChanged(propertyName: "UseDefaultEvents");
				}
			}
		}

		/// <summary>
		/// Checkable copies of the candidate cameras without the main camera, rebuilt by each
		/// UpdateViewModel; their IsChecked values decide which IDs UpdateEntity keeps in Cams.
		/// </summary>
		public ObservableCollection<QueryPanelItemViewModel> CamsExcludingSelectedCamBinding
		{
			get;
			protected set;
		}

		/// <summary>
		/// Candidate cameras from InitCams; UpdateViewModel reads this list to pick SelectedCam and
		/// to build the checkable list.
		/// </summary>
		public ObservableCollection<QueryPanelItemViewModel> AllCamsBinding
		{
			get;
			protected set;
		}

		/// <summary>
		/// Views found by InitViews plus a final "none" entry with ID -1.
		/// </summary>
		public ObservableCollection<QueryPanelItemViewModel> ViewsBinding
		{
			get;
		}

		public QueryPanelItemViewModel SelectedCam
		{
			get
			{
				return _selectedCam;
			}
			set
			{
				if (value != _selectedCam)
				{
					_selectedCam = value;
					OnPropertyChanged(propertyName: "SelectedCam");
					// Assignments made while IgnoreModified is set, as in UpdateViewModel's loop,
					// stop here. A user's choice instead writes the page into the entity and
					// rebuilds the extra list, so the new main camera leaves it and the old one
					// returns unchecked.
					if (!base.IgnoreModified)
					{
						UpdateEntity(null);
						UpdateViewModel(EntityAgent, false);
					}
				}
			}
		}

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
					OnPropertyChanged(propertyName: "SelectedView");
				}
			}
		}

		public AccessControlAccessPointGeneralConfigPageViewModel()
		{
			base.PageCaption = Resource1.Common;
			CamsExcludingSelectedCamBinding = new ObservableCollection<QueryPanelItemViewModel>();
			AllCamsBinding = new ObservableCollection<QueryPanelItemViewModel>();
			ViewsBinding = new ObservableCollection<QueryPanelItemViewModel>();
		}

		public override Task Init(IEntityAgent entityAgent, out Error error)
		{
			base.IgnoreModified = true;
			// UpdateViewModel builds SelectedCam and the extra list only from AllCamsBinding, so
			// it finds nothing until InitCams has run.
			InitCams();
			InitViews();
			base.IgnoreModified = false;
			error = Error.OK;
			return Task.CompletedTask;
		}

		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);
			// Set after the base call so that assigning SelectedCam in the loop below does not
			// call UpdateEntity and UpdateViewModel again.
			base.IgnoreModified = true;
			IsActivated = AccessPoint.Enabled;
			Name = AccessPoint.Name;
			DeviceName = base.LayerLightweightEntity.GetPhysicalParent().Name;
			UseDefaultEvents = AccessPoint.UseDefaultEvents;
			CamsExcludingSelectedCamBinding.Clear();
			// Refilled below with checked extra IDs only; the main camera is never counted, so it
			// does not take one of the two places.
			_selectedCamsOld.Clear();
			foreach (QueryPanelItemViewModel allCam in AllCamsBinding)
			{
				// The candidate matching the main camera becomes SelectedCam and gets no checkbox
				// item.
				if (allCam.ID == AccessPoint.CameraID)
				{
					SelectedCam = allCam;
				}
				else
				{
					bool isChecked = AccessPoint.Cams.Contains(allCam.ID);
					if (isChecked)
					{
						_selectedCamsOld.Add(allCam.ID);
					}
					// A new item is made rather than reusing allCam, so the checkbox state here
					// stays apart from AllCamsBinding.
					QueryPanelItemViewModel queryPanelItemViewModel = new QueryPanelItemViewModel(allCam.DisplayName, isChecked, allCam.ID);
					queryPanelItemViewModel.IsCheckedChanged += OnCamSelectionChanged;
					CamsExcludingSelectedCamBinding.Add(queryPanelItemViewModel);
				}
			}
			base.IgnoreModified = false;
		}

		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			AccessPoint.Enabled = IsActivated;
			AccessPoint.UseDefaultEvents = UseDefaultEvents;
			// The main camera is also kept in Cams, in place of the previous one, so the
			// extra-camera set always holds it; with no selection the ID becomes -1.
			AccessPoint.Cams.Remove(AccessPoint.CameraID);
			// Example: with main camera 5 and Cams {5, 8}, picking 7 removes 5, sets CameraID to 7
			// and leaves Cams as {8, 7}.
			if (SelectedCam != null)
			{
				AccessPoint.CameraID = SelectedCam.ID;
				if (!AccessPoint.Cams.Contains(SelectedCam.ID))
				{
					AccessPoint.Cams.Add(SelectedCam.ID);
				}
			}
			else
			{
				AccessPoint.CameraID = -1L;
			}
			// Checked cameras are added once and unchecked ones removed; the main camera stays.
			foreach (QueryPanelItemViewModel item in CamsExcludingSelectedCamBinding)
			{
				// When this runs from the SelectedCam setter, the list is still the old one and
				// may hold the new main camera unchecked; skipping it keeps that ID in Cams.
				if (item.ID == AccessPoint.CameraID)
				{
					continue;
				}
				if (item.IsChecked)
				{
					if (!AccessPoint.Cams.Contains(item.ID))
					{
						AccessPoint.Cams.Add(item.ID);
					}
				}
				else
				{
					AccessPoint.Cams.Remove(item.ID);
				}
			}
			// With no view selected, the stored LayerID is left unchanged; the "none" entry writes
			// -1.
			if (SelectedView != null)
			{
				AccessPoint.LayerID = SelectedView.ID;
			}
		}

		public override DataValidResult DataValid()
		{
			// Only an enabled page requires a main camera.
			if (base.IsEnabled && SelectedCam == null)
			{
				return new DataValidResult(isValid: false, Resource1.LPR_ConfigPage_CameraMissing);
			}
			return base.DataValid();
		}

		private void InitCams()
		{
			AllCamsBinding.Clear();
			// Candidates come from the layer entity's branch, sorted with EntityComparer.
			List<LightweightEntity> lightweightEntitiesByTypeInBranch = EntityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.ACCESS_POINT_MODULE, base.LayerLightweightEntity.GetBranchID());
			EntityComparer comparer = new EntityComparer(-1L, true);
			lightweightEntitiesByTypeInBranch.Sort(comparer);
			foreach (LightweightEntity item in lightweightEntitiesByTypeInBranch)
			{
				// A candidate is kept only when it is not an AXIS_CAMERA or a subtype, has a
				// physical parent, and that parent's video server definition is missing or not in
				// the recording engine group.
				if (!item.IsEqualOrSubtypeOf(EntityType.AXIS_CAMERA))
				{
					bool isChecked = AccessPoint.Cams.Contains(item.ID);
					QueryPanelItemViewModel item2 = new QueryPanelItemViewModel(item.Name, isChecked, item.ID);
					if (item.GetPhysicalParent() == null)
					{
						// Without a parent the device definition cannot be looked up, so the
						// entity is logged and skipped.
						Log.Warn("InitCams", $"{item.Name} {item.ID.FormatAsIDWithOriginalValue()} has no physical parent. PhysicalParentID is {item.PhysicalParentID}");
						continue;
					}
					DeviceDefinition videoServerDeviceDefinition = new DeviceDefinitionHelper().GetVideoServerDeviceDefinition(item.GetPhysicalParent());
					if (videoServerDeviceDefinition == null || !videoServerDeviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.TYPE_RECORDING_ENGINE))
					{
						AllCamsBinding.Add(item2);
					}
				}
			}
		}

		private void InitViews()
		{
			ViewsBinding.Clear();
			List<LightweightEntity> lightweightEntitiesByType = EntityAgent.GetLightweightEntitiesByType(EntityType.V1_LAYER);
			// When the lookup returns null, no entries are added, not even "none", and
			// SelectedView is not assigned.
			if (lightweightEntitiesByType != null)
			{
				foreach (LightweightEntity item in lightweightEntitiesByType)
				{
					ViewsBinding.Add(new QueryPanelItemViewModel(item.Name, isChecked: false, item.ID));
				}
				// Appended after the real views; its ID -1 is what a stored LayerID of -1 matches
				// in the loop below.
				QueryPanelItemViewModel queryPanelItemViewModel = new QueryPanelItemViewModel(Resource1.LPR_ConfigPage_NoneLayer, isChecked: false, -1L);
				ViewsBinding.Add(queryPanelItemViewModel);
				foreach (QueryPanelItemViewModel viewsBinding in ViewsBinding)
				{
					if (viewsBinding.ID == AccessPoint.LayerID)
					{
						SelectedView = viewsBinding;
					}
				}
			}
			else
			{
				Log.Warn("InitViews", "No views available.");
			}
		}

		/// <summary>
		/// The limit check runs before the new ID is added, so it triggers once two IDs are already
		/// stored, the limit the message shows.
		/// </summary>
		private void OnCamSelectionChanged(long id, bool isChecked)
		{
			if (isChecked)
			{
				// Example: with {4, 9} stored, checking 6 sees a count of 2, shows the message and
				// is undone; with only {4} stored, checking 6 leaves {4, 6}.
				if (_selectedCamsOld.Count >= 2)
				{
					VmsDialogs.ShowInfo(string.Format(Resource1.LPR_ConfigPage_TooManyCams, 2));
					{
						// Re-checks the stored items and unchecks the item just checked.
						foreach (QueryPanelItemViewModel cams in CamsExcludingSelectedCamBinding)
						{
							if (_selectedCamsOld.Contains(cams.ID))
							{
								cams.IsChecked = true;
							}
							else if (cams.ID == id)
							{
								// If clearing IsChecked raises this handler again, that ID is not
								// stored, so the second call changes nothing.
								cams.IsChecked = false;
							}
						}
						// Returning here skips storing the ID and raising Modified.
						return;
					}
				}
				_selectedCamsOld.Add(id);
				Modified(this, new EventArgs());
			}
			else if (_selectedCamsOld.Contains(id))
			{
				// Unchecking an ID that was never stored, such as one just rejected above, raises
				// no Modified.
				_selectedCamsOld.Remove(id);
				Modified(this, new EventArgs());
			}
		}
	}
}
