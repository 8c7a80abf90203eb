/*
 * Edits the general settings of an access point entity (activation, default events, main camera,
 * up to two extra cameras and a layer) through WPF dependency properties. Init fills the camera
 * and layer lists; UpdateViewModel needs those lists, because it builds the extra-camera list from
 * AllCamsBinding. UpdateEntity writes the page state back into the access point's Cams, CameraID
 * and LayerID. Picking a different main camera immediately writes back and rebuilds, so that
 * camera leaves the extra list. _selectedCamsOld is shared between UpdateViewModel and the check
 * handler to enforce the limit, and IgnoreModified is held true while lists and properties are
 * filled.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using SolneDor.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.TextResources;

// ReSharper disable once CheckNamespace
namespace SolneDor.ConfigurationUI
{
	public class AccessControlAccessPointGeneralConfigPageViewModel : ConfigPageViewModel
	{
		public static readonly DependencyProperty IsActivatedProperty =
			   DependencyProperty.Register("IsActivated", typeof(bool),
				   typeof(AccessControlAccessPointGeneralConfigPageViewModel),
				   new UIPropertyMetadata(OnPagePropertyChanged));
		public static readonly DependencyProperty NameProperty =
			DependencyProperty.Register("Name", typeof(string),
				typeof(AccessControlAccessPointGeneralConfigPageViewModel),
				new UIPropertyMetadata(OnPagePropertyChanged));
		public static readonly DependencyProperty DeviceNameProperty =
		   DependencyProperty.Register("DeviceName", typeof(string),
			   typeof(AccessControlAccessPointGeneralConfigPageViewModel),
			   new UIPropertyMetadata(OnPagePropertyChanged));
		/// <summary>
		/// SelectedCam and SelectedView go through the local OnPropertyChanged rather than
		/// OnPagePropertyChanged, so a main-camera change can rebuild the extra list.
		/// </summary>
		public static readonly DependencyProperty SelectedCamProperty =
	   DependencyProperty.Register("SelectedCam", typeof(QueryPanelItemViewModel),
		   typeof(AccessControlAccessPointGeneralConfigPageViewModel),
		   new UIPropertyMetadata(OnPropertyChanged));
		public static readonly DependencyProperty SelectedViewProperty =
			DependencyProperty.Register("SelectedView", typeof(QueryPanelItemViewModel),
				typeof(AccessControlAccessPointGeneralConfigPageViewModel),
				new UIPropertyMetadata(OnPropertyChanged));
		public static readonly DependencyProperty UseDefaultEventsProperty = DependencyProperty.Register("UseDefaultEvents", typeof(bool),
				   typeof(AccessControlAccessPointGeneralConfigPageViewModel),
				   new UIPropertyMetadata(OnPagePropertyChanged));
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AccessControlAccessPointGeneralConfigPageViewModel));
		/// <summary>
		/// Holds the IDs of the checked extra cameras, those saved and those checked on this page
		/// through OnCamSelectionChanged. It is used to count them against the limit and to restore
		/// their checks.
		/// </summary>
		private List<long> _selectedCamsOld = new List<long>();

		#region Properties

		/// <summary>
		/// Null when the layer entity is not a GenericAccessPoint; every member below dereferences
		/// it and assumes it is one.
		/// </summary>
		private GenericAccessPoint AccessPoint
		{
			get { return LayerHeavyweightEntity as GenericAccessPoint; }
		}

		#endregion Properties
		/// <summary>
		/// Example: the main camera changes from 5 to 7. UpdateEntity removes 5 from Cams, sets
		/// CameraID to 7 and skips the extra entry 7. The rebuild then drops 7 from the extras and
		/// lists 5 as unchecked. Modified is called for both properties.
		/// </summary>
		private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
		{
			var viewModel = (AccessControlAccessPointGeneralConfigPageViewModel)source;
			if (args.Property == SelectedCamProperty)
			{
				// UpdateViewModel assigns SelectedCam while IgnoreModified is true, which keeps
				// that assignment from recursing into UpdateEntity and UpdateViewModel.
				if (!viewModel.IgnoreModified)
				{
					viewModel.UpdateEntity(null);
					viewModel.UpdateViewModel(viewModel.EntityAgent, false);
				}
			}
			viewModel.Modified(viewModel, new EventArgs());
		}
		#region Instance Properties

		public bool IsActivated
		{
			get { return (bool)GetValue(IsActivatedProperty); }
			set { SetValue(IsActivatedProperty, value); }
		}

		public string Name
		{
			get
			{
				return (string)GetValue(NameProperty);
			}
			set
			{
				SetValue(NameProperty, value);
			}
		}

		public string DeviceName
		{
			get
			{
				return (string)GetValue(DeviceNameProperty);
			}
			set
			{
				SetValue(DeviceNameProperty, value);
			}
		}

		public bool UseDefaultEvents
		{
			get
			{
				return (bool)GetValue(UseDefaultEventsProperty);
			}
			set
			{
				SetValue(UseDefaultEventsProperty, value);
			}
		}
        #endregion Instance Properties

        #region Bindings

        /// <summary>
        /// Holds new item view models on each rebuild, separate from the AllCamsBinding entries, so
        /// checks here leave AllCamsBinding untouched.
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> CamsExcludingSelectedCamBinding { get; protected set; }
		public ObservableCollection<QueryPanelItemViewModel> AllCamsBinding { get; protected set; }
		public ObservableCollection<QueryPanelItemViewModel> ViewsBinding { get; private set; }

		public QueryPanelItemViewModel SelectedCam
		{
			get { return (QueryPanelItemViewModel)GetValue(SelectedCamProperty); }
			set { SetValue(SelectedCamProperty, value); }
		}

		public QueryPanelItemViewModel SelectedView
		{
			get { return (QueryPanelItemViewModel)GetValue(SelectedViewProperty); }
			set { SetValue(SelectedViewProperty, value); }
		}

        #endregion Bindings

        #region Constructors

        public AccessControlAccessPointGeneralConfigPageViewModel()
        {
	        PageCaption = Resource1.Common;
	        CamsExcludingSelectedCamBinding = new ObservableCollection<QueryPanelItemViewModel>();
	        AllCamsBinding = new ObservableCollection<QueryPanelItemViewModel>();
	        ViewsBinding = new ObservableCollection<QueryPanelItemViewModel>();
        }

		#endregion Constructors

		/// <summary>
		/// Lists are filled before any UpdateViewModel call, and IgnoreModified is set for the
		/// duration of the fill.
		/// </summary>
		public override Task Init(IEntityAgent entityAgent, out Error error)
		{
			IgnoreModified = true;
			InitCams();
			InitViews();
			IgnoreModified = false;
			error = Error.OK;
			return Task.CompletedTask;
		}

		/// <summary>
		/// Example: AllCamsBinding IDs 3, 5, 7 with CameraID 5 and Cams {5, 7}. SelectedCam becomes
		/// 5, the extras are 3 unchecked and 7 checked, and _selectedCamsOld becomes [7].
		/// </summary>
		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);
			IgnoreModified = true;
			IsActivated = AccessPoint.Enabled;
			Name = AccessPoint.Name;
			DeviceName = LayerLightweightEntity.GetPhysicalParent().Name;
			UseDefaultEvents = AccessPoint.UseDefaultEvents;
			CamsExcludingSelectedCamBinding.Clear();
			_selectedCamsOld.Clear();
			for (int i = 0; i < AllCamsBinding.Count; i++)
			{
				var cam = AllCamsBinding[i];
				if (cam.ID == AccessPoint.CameraID)
				{
					SelectedCam = cam;
					continue;
				}
				bool isChecked = false;
				if (AccessPoint.Cams.Contains(cam.ID))
				{
					isChecked = true;
					_selectedCamsOld.Add(cam.ID);
				}
				var camVM = new QueryPanelItemViewModel(cam.DisplayName, isChecked, cam.ID);
				// Each rebuild creates new items, so the handler is attached only to the items
				// currently shown.
				camVM.IsCheckedChanged += OnCamSelectionChanged;
				CamsExcludingSelectedCamBinding.Add(camVM);
			}
			IgnoreModified = false;
		}

		/// <summary>
		/// AccessPoint.Cams gets the main camera's ID and the checked extra cameras' IDs, each once;
		/// the previous main camera and unchecked extra cameras are taken out.
		/// </summary>
		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			AccessPoint.Enabled = IsActivated;
			AccessPoint.UseDefaultEvents = UseDefaultEvents;
			// Drops the previous main camera first, so after a switch it does not stay in Cams
			// unless it is checked again as an extra.
			AccessPoint.Cams.Remove(AccessPoint.CameraID);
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
				// -1 stands for "no main camera", matching the -1 that InitViews gives its "none"
				// layer entry.
				AccessPoint.CameraID = -1;
			}
			for (int i = 0; i < CamsExcludingSelectedCamBinding.Count; i++)
			{
				var extraCam = CamsExcludingSelectedCamBinding[i];
				// Skips the new main camera if it is still listed as an extra, so an unchecked
				// entry cannot remove it from Cams.
				if (extraCam.ID == AccessPoint.CameraID)
				{
					continue;
				}
				if (extraCam.IsChecked)
				{
					if (!AccessPoint.Cams.Contains(extraCam.ID))
					{
						AccessPoint.Cams.Add(extraCam.ID);
					}
				}
				else
				{
					AccessPoint.Cams.Remove(extraCam.ID);
				}
			}
			// A null SelectedView leaves LayerID unchanged. Choosing the "none" entry stores -1.
			if (SelectedView != null)
			{
				AccessPoint.LayerID = SelectedView.ID;
			}
		}

		public override DataValidResult DataValid()
		{
			// The page is invalid only when IsEnabled is true and no main camera is chosen.
			if (IsEnabled && SelectedCam == null)
			{
				return new DataValidResult(false, Resource1.LPR_ConfigPage_CameraMissing);
			}
			return base.DataValid();
		}

		/// <summary>
		/// Takes the assigned cameras in the layer's branch, sorted by EntityComparer. Live-subtype
		/// cameras, cameras without a physical parent (with a warning) and cameras on devices in
		/// the VideoServerCloud group are skipped.
		/// </summary>
		private void InitCams()
		{
			AllCamsBinding.Clear();
			var camsList = EntityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.VS_AssignedCamera, LayerLightweightEntity.GetBranchID());
			var comparer = new EntityComparer();
			camsList.Sort(comparer);
			foreach (var cam in camsList)
			{
				if (cam.IsEqualOrSubtypeOf(EntityType.VS_AssignedCameraLive)) continue;
				bool isChecked = false;
				if (AccessPoint.Cams.Contains(cam.ID))
				{
					isChecked = true;
				}
				var camVM = new QueryPanelItemViewModel(cam.Name, isChecked, cam.ID);
				var parent = cam.GetPhysicalParent();
				if (parent == null)
				{
					Log.Warn("InitCams", $"{cam.Name} {cam.ID.FormatAsIDWithOriginalValue()} has no physical parent. PhysicalParentID is {cam.PhysicalParentID}");
					continue;
				}
				var deviceDefinition = DeviceDefinitionHelper.GetVideoServerDeviceDefinition(parent);
				if (deviceDefinition != null && deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.VideoServerCloud))
				{
					continue;
				}
				AllCamsBinding.Add(camVM);
			}
		}

		/// <summary>
		/// Lists every assigned layer followed by a trailing "none" entry with ID -1, then selects
		/// the entry whose ID equals LayerID (the last match wins). A null layer list leaves
		/// ViewsBinding empty, logs a warning and does not set SelectedView.
		/// </summary>
		private void InitViews()
		{
			ViewsBinding.Clear();
			var layers = EntityAgent.GetLightweightEntitiesByType(EntityType.LayerAssigned);
			if (layers != null)
			{
				for (int i = 0; i < layers.Count; i++)
				{
					var layer = layers[i];
					var layerVM = new QueryPanelItemViewModel(layer.Name, false, layer.ID);
					ViewsBinding.Add(layerVM);
				}
				var nonLayer = new QueryPanelItemViewModel(Resource1.LPR_ConfigPage_NoneLayer, false, -1);
				ViewsBinding.Add(nonLayer);
				for (int i = 0; i < ViewsBinding.Count; i++)
				{
					var viewVM = ViewsBinding[i];
					if (viewVM.ID == AccessPoint.LayerID)
					{
						SelectedView = viewVM;
					}
				}
                return;
			}
			Log.Warn("InitViews", "No views available.");
        }
		/// <summary>
		/// Example: _selectedCamsOld is [3, 7] and the user checks 9. The count is already 2, so an
		/// info box appears, 3 and 7 are re-checked and 9 is unchecked. The main camera is not
		/// counted, so Cams can hold three IDs.
		/// </summary>
		private void OnCamSelectionChanged(long id, bool isChecked)
		{
			if (isChecked)
			{
				if (_selectedCamsOld.Count >= 2)
				{
					VmsDialogs.ShowInfo(string.Format(Resource1.LPR_ConfigPage_TooManyCams, "2"), "");
					for (int i = 0; i < CamsExcludingSelectedCamBinding.Count; i++)
					{
						var cam = CamsExcludingSelectedCamBinding[i];
						if (_selectedCamsOld.Contains(cam.ID))
						{
							cam.IsChecked = true;
						}
						else if (cam.ID == id)
						{
							cam.IsChecked = false;
						}
					}
					return;
				}
				_selectedCamsOld.Add(id);
				Modified(this, new EventArgs());
				return;
			}
			// Unchecking an ID that is not tracked, such as one just rejected above, changes
			// nothing and raises no Modified.
			if (_selectedCamsOld.Contains(id))
			{
				_selectedCamsOld.Remove(id);
				Modified(this, new EventArgs());
			}
		}
	}
}
