/*
 * Shows and edits the general settings of a profile: activation, close confirmation, inactivity
 * logoff, the PTZ lock timeout, the UI lock, selected layers and patrols, and PTZ priority.
 * UpdateViewModel runs the base load, then fills the properties from the Profile and converts
 * millisecond fields to minutes or seconds. It also rebuilds the layer and patrol selection lists.
 * UpdateEntity reverses those conversions and rebuilds the ID lists from the current selections.
 * Edits to the dependency properties, the two lists and the PTZ sub-view model all reach
 * OnPagePropertyChanged. Loading happens with IgnoreModified raised, so filling the page is not
 * counted as a change.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
	/// <summary>
	/// Viewmodel for an <see cref="ConfigPage{Profile}"/>.
	/// </summary>
	public class ProfileGeneralConfigPageViewModel : ProfileConfigPageViewModel
	{
		#region Properties
		/// <summary>
		/// Every editable property here registers OnPagePropertyChanged, so a changed value
		/// notifies the page.
		/// </summary>
		public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register(nameof(IsActivated), typeof(Boolean), typeof(ProfileGeneralConfigPageViewModel), new UIPropertyMetadata(true, OnPagePropertyChanged));
		/// <summary>
		/// Has no change callback and is never written back, so it only gates whether the
		/// activation setting can be edited.
		/// </summary>
		public static readonly DependencyProperty IsActivatedEnabledProperty = DependencyProperty.Register(nameof(IsActivatedEnabled), typeof(Boolean), typeof(ProfileGeneralConfigPageViewModel), new UIPropertyMetadata(true));
		public static readonly DependencyProperty ConfirmCloseProperty = DependencyProperty.Register(nameof(ConfirmClose), typeof(Boolean), typeof(ProfileGeneralConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
		public static readonly DependencyProperty ConfirmCloseWithPasswordProperty = DependencyProperty.Register(nameof(ConfirmCloseWithPassword), typeof(Boolean), typeof(ProfileGeneralConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
		public static readonly DependencyProperty InactivityLogoffProperty = DependencyProperty.Register(nameof(InactivityLogoff), typeof(Boolean), typeof(ProfileGeneralConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
		/// <summary>
		/// Held in minutes; UpdateViewModel divides the stored milliseconds by 60 and then by 1000.
		/// </summary>
		public static readonly DependencyProperty InactivityLogoffTimeoutProperty = DependencyProperty.Register(nameof(InactivityLogoffTimeout), typeof(Int64), typeof(ProfileGeneralConfigPageViewModel), new UIPropertyMetadata((Int64)0, OnPagePropertyChanged));
		/// <summary>
		/// Held in seconds; the stored value is divided by 1000 on load and multiplied by 1000 on
		/// save.
		/// </summary>
		public static readonly DependencyProperty PTZLockTimeoutProperty = DependencyProperty.Register(nameof(PTZLockTimeout), typeof(Int64), typeof(ProfileGeneralConfigPageViewModel), new UIPropertyMetadata((Int64)0, OnPagePropertyChanged));
		public static readonly DependencyProperty LockUserInterfaceProperty = DependencyProperty.Register(nameof(LockUserInterface), typeof(Boolean), typeof(ProfileGeneralConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
		/// <summary>
		/// Has no change callback; edits inside the sub-view model are reported through its
		/// ValueChanged delegate instead.
		/// </summary>
		public static readonly DependencyProperty PTZPriorityProperty = DependencyProperty.Register(nameof(PTZPriority), typeof(PTZPriorityViewModel), typeof(ProfileGeneralConfigPageViewModel), new UIPropertyMetadata());

		public Boolean IsActivated
		{
			get { return (Boolean)GetValue(IsActivatedProperty); }
			set { SetValue(IsActivatedProperty, value); }
		}

		public Boolean IsActivatedEnabled
		{
			get { return (Boolean)GetValue(IsActivatedEnabledProperty); }
			set { SetValue(IsActivatedEnabledProperty, value); }
		}

		public Boolean ConfirmClose
		{
			get { return (Boolean)GetValue(ConfirmCloseProperty); }
			set { SetValue(ConfirmCloseProperty, value); }
		}

		public Boolean ConfirmCloseWithPassword
		{
			get { return (Boolean)GetValue(ConfirmCloseWithPasswordProperty); }
			set { SetValue(ConfirmCloseWithPasswordProperty, value); }
		}

		public Boolean InactivityLogoff
		{
			get { return (Boolean)GetValue(InactivityLogoffProperty); }
			set { SetValue(InactivityLogoffProperty, value); }
		}

		public Int64 InactivityLogoffTimeout
		{
			get { return (Int64)GetValue(InactivityLogoffTimeoutProperty); }
			set { SetValue(InactivityLogoffTimeoutProperty, value); }
		}

		public Int64 PTZLockTimeout
		{
			get { return (Int64)GetValue(PTZLockTimeoutProperty); }
			set { SetValue(PTZLockTimeoutProperty, value); }
		}

		public Boolean LockUserInterface
		{
			get { return (Boolean)GetValue(LockUserInterfaceProperty); }
			set { SetValue(LockUserInterfaceProperty, value); }
		}

		private EntitySelectionListViewModel _layers;
		/// <summary>
		/// A plain property, because UpdateViewModel replaces the whole list on each load; the
		/// Equals check skips notification when the same instance is assigned.
		/// </summary>
		public EntitySelectionListViewModel Layers
		{
			get { return _layers; }
			private set
			{
				if (Equals(_layers, value))
					return;

				_layers = value;
				RaisePropertyChanged(nameof(Layers));
			}
		}

		/// <summary>
		/// Passed to the selection list as its change callback; it uses empty event args because no
		/// dependency property changed.
		/// </summary>
		private void LayersChange()
		{
			OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
		}

		private EntitySelectionListViewModel _patrols;
		public EntitySelectionListViewModel Patrols
		{
			get { return _patrols; }
			private set
			{
				if (Equals(_patrols, value))
					return;

				_patrols = value;
				RaisePropertyChanged(nameof(Patrols));
			}
		}

		private void PatrolsChange()
		{
			OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
		}


		public PTZPriorityViewModel PTZPriority
		{
			get { return (PTZPriorityViewModel)GetValue(PTZPriorityProperty); }
			set { SetValue(PTZPriorityProperty, value); }
		}

		#endregion

		/// <summary>
		/// The PTZ sub-view model and its callback are set up while IgnoreModified is still raised,
		/// so creating them does not mark the page modified.
		/// </summary>
		public ProfileGeneralConfigPageViewModel()
		{
			// to prevend messages for the messagebox on closing if the model wasn't touched
			IgnoreModified = true;

			PageCaption = Resource1.Common_General;

			PTZPriority = new PTZPriorityViewModel();
			PTZPriority.ValueChanged = PTZPriorityValueChanged;

			IgnoreModified = false;
		}

		/// <summary>
		/// PTZ validation runs first, and a failing result is returned unchanged; the base check is
		/// reached only when the PTZ values are valid.
		/// </summary>
		public override DataValidResult DataValid()
		{

			DataValidResult ptzValid = PTZPriority.DataValid();
			if (!ptzValid.IsValid)
				return ptzValid;

			return base.DataValid();
		}

		public override void UpdateViewModel(IEntityAgent entityAgent, Boolean ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);
			// The base UpdateViewModel ends by clearing IgnoreModified, so it has to be raised
			// again before the fields are filled.
			IgnoreModified = true;

			IsActivated = LayerHeavyweightEntity.Enabled;
			// Only the entity with ID 1000 has its activation setting locked; every other profile
			// can be toggled.
			IsActivatedEnabled = !(LayerLightweightEntity.ID == 1000L);
			ConfirmClose = ((Profile)LayerHeavyweightEntity).AskWhenClose;
			ConfirmCloseWithPassword = ((Profile)LayerHeavyweightEntity).NeedPasswordForLogoff;
			InactivityLogoff = ((Profile)LayerHeavyweightEntity).InactivityLogoff;
			// For example, 1800000 ms becomes 30 minutes. Integer division truncates, so 90000 ms
			// shows as 1. When logoff is off, 30 is shown whatever is stored.
			InactivityLogoffTimeout = ((Profile)LayerHeavyweightEntity).InactivityLogoff ? (((Profile)LayerHeavyweightEntity).InactivityTimeout / 60 / 1000) : 30;
			// Truncates sub-second parts, so 5500 ms shows as 5 and is saved back as 5000.
			PTZLockTimeout = ((Profile)LayerHeavyweightEntity).PTZLockTimeout / 1000;

			// Lists the Layer children of this entity's branch and preselects those whose IDs are
			// in the profile's LayerIDs; the patrol list below follows the same pattern with
			// PatrolIDs.
			this.Layers = new EntitySelectionListViewModel(entityAgent, LayerLightweightEntity.GetBranchID(), EntitySelectionBranches.Children, new List<EntityType>() { EntityType.Layer },
				l => ((Profile)LayerHeavyweightEntity).LayerIDs.Contains(l.ID), l => true, false, this.LayersChange, false);

			this.Patrols = new EntitySelectionListViewModel(entityAgent, LayerLightweightEntity.GetBranchID(), EntitySelectionBranches.Children, new List<EntityType>() { EntityType.Patrol },
				p => ((Profile)LayerHeavyweightEntity).PatrolIDs.Contains(p.ID), p => true, false, this.PatrolsChange, false);

			LockUserInterface = ((Profile)LayerHeavyweightEntity).BlockUIChanges;

			// PTZ
			this.PTZPriority.PTZPriorityEnabled = ((Profile)LayerHeavyweightEntity).PTZPriority > 0 && ((Profile)LayerHeavyweightEntity).PTZPriorityTimeout > 0;
			// Priority and timeout are shown as nonzero only when both stored values are positive;
			// otherwise the feature is shown as disabled with both set to 0.
			this.PTZPriority.PTZPriority = this.PTZPriority.PTZPriorityEnabled ? ((Profile)LayerHeavyweightEntity).PTZPriority : 0;
			this.PTZPriority.PTZPriorityTimeout = this.PTZPriority.PTZPriorityEnabled ? ((Profile)LayerHeavyweightEntity).PTZPriorityTimeout / 1000 : 0;

			IgnoreModified = false;
		}

		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			base.UpdateEntity(entityAgent);
			LayerHeavyweightEntity.Enabled = IsActivated;

			((Profile)LayerHeavyweightEntity).AskWhenClose = ConfirmClose;
			((Profile)LayerHeavyweightEntity).NeedPasswordForLogoff = ConfirmCloseWithPassword;
			((Profile)LayerHeavyweightEntity).InactivityLogoff = InactivityLogoff;
			((Profile)LayerHeavyweightEntity).InactivityTimeout = (InactivityLogoff) ? (InactivityLogoffTimeout * 60 * 1000) : 1800000L;
			((Profile)LayerHeavyweightEntity).PTZLockTimeout = PTZLockTimeout * 1000;
			((Profile)LayerHeavyweightEntity).BlockUIChanges = LockUserInterface;

			((Profile)LayerHeavyweightEntity).LayerIDs.Clear();
			// The ID list is cleared and refilled from the selected elements only, so deselected
			// layers drop out, and the order follows the list's elements.
			foreach (EntitySelectionViewModel layer in Layers.Elements)
			{
				if (layer.IsSelected)
				{
					((Profile)LayerHeavyweightEntity).LayerIDs.Add(layer.ID);
				}
			}

			((Profile)LayerHeavyweightEntity).PatrolIDs.Clear();
			// Patrols are rebuilt the same way. After that, PTZ priority and its timeout (seconds
			// times 1000) are stored only when enabled; otherwise both are stored as 0.
			foreach (EntitySelectionViewModel layer in Patrols.Elements)
			{
				if (layer.IsSelected)
				{
					((Profile)LayerHeavyweightEntity).PatrolIDs.Add(layer.ID);
				}
			}

			((Profile)LayerHeavyweightEntity).PTZPriority = this.PTZPriority.PTZPriorityEnabled ? this.PTZPriority.PTZPriority : 0;
			((Profile)LayerHeavyweightEntity).PTZPriorityTimeout = this.PTZPriority.PTZPriorityEnabled ? this.PTZPriority.PTZPriorityTimeout * 1000 : 0;
		}

		/// <summary>
		/// Assigned to ValueChanged in the constructor, so any PTZ priority edit notifies the page
		/// like the other properties.
		/// </summary>
		private void PTZPriorityValueChanged(PTZPriorityViewModel viewModel)
		{
			OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
		}
	}
}
