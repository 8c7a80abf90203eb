/*
 * View model for one SiPass doorset in the configuration UI, exposing its name, enabled flag and
 * one status icon view model per door state. Changes of IsEnabled, InternalName and any status
 * icon are forwarded as the Changed event, while ExternalName has no change callback. Commands
 * raise Deleted after a confirmation dialog, raise ApplyIconsToAllSelected, or copy ExternalName
 * into InternalName, and IsExpanded changes raise ExpandedChanged. IsChanged is set only when
 * Changed has a subscriber at the time it fires.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;
using System.Collections.ObjectModel;
using System.Windows;

using System.Windows.Input;
using SolneDor.Base;
using SiPassDoorStates = SolneDor.BusinessLogic.HeavyweightEntities.SiPassDoorStates;

namespace SolneDor.ConfigurationUI
{
	public class SiPassDoorViewModel : DependencyObject
	{
		public static readonly DependencyProperty IsEnabledProperty =
			DependencyProperty.Register("IsEnabled", typeof(bool), typeof(SiPassDoorViewModel),
			new UIPropertyMetadata(false, PropertyChanged));

		public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }

		public static readonly DependencyProperty InternalNameProperty =
			DependencyProperty.Register("InternalName", typeof(string), typeof(SiPassDoorViewModel),
			new UIPropertyMetadata("", PropertyChanged));

		public string InternalName { get { return (string)GetValue(InternalNameProperty); } set { SetValue(InternalNameProperty, value); } }

		public static readonly DependencyProperty ExternalNameProperty =
			DependencyProperty.Register("ExternalName", typeof(string), typeof(SiPassDoorViewModel),
			new UIPropertyMetadata(""));

		public string ExternalName { get { return (string)GetValue(ExternalNameProperty); } set { SetValue(ExternalNameProperty, value); } }

		public static readonly DependencyProperty IsExpandedProperty =
			DependencyProperty.Register("IsExpanded", typeof(bool), typeof(SiPassDoorViewModel),
			new UIPropertyMetadata(false, IsExpandedChanged));

		public bool IsExpanded { get { return (bool) GetValue(IsExpandedProperty); } set { SetValue(IsExpandedProperty, value); } }

		public ObservableCollection<AccessPointStatusIconViewModel> StatusItems { get; protected set; }

		public ICommand ApplyExternalNameCommand { get; protected set; }
		public ICommand ApplyIconsToAllCommand { get; protected set; }
		public ICommand DeleteCommand { get; protected set; }

		/// <summary>
		/// Set by FireChanged only when a Changed handler is attached; nothing here resets it.
		/// </summary>
		public bool IsChanged = false;
		public SiPassDoorset Door;

		#region Construction and Destruction

		public SiPassDoorViewModel(SiPassDoorset door)
		{
			Door = door;

			// These run before any handler can subscribe, so the change callbacks find Changed
			// null and IsChanged stays false.
			InternalName = door.Name;
			ExternalName = door.SiPassInternalName;
			IsEnabled = door.Enabled;

			StatusItems = new ObservableCollection<AccessPointStatusIconViewModel>();

			// One icon per state except DOORSTATE_NOTSET; the cast converts between the two
			// SiPassDoorStates enums by numeric value.
			foreach (SiPassDoorStates state in Enum.GetValues(typeof(SiPassDoorStates)))
			{
				if (state != SiPassDoorStates.DOORSTATE_NOTSET)
				{
					AccessPointStatusIconViewModel viewModel = new AccessPointStatusIconViewModel((BusinessLogic.SiPassDoorStates)state);
					viewModel.Changed += AccessPointStatusIconViewModel_Changed;
					StatusItems.Add(viewModel);
				}
			}
			InitCommands();
		}
		#endregion

		#region Event Handlers

		private void AccessPointStatusIconViewModel_Changed(object sender, EventArgs e)
		{
			FireChanged();
		}

		#endregion

		#region Event Notification

		public event EventHandler Changed;
		public event EventHandler Deleted;
		public event EventHandler ExpandedChanged;
		public event EventHandler ApplyIconsToAllSelected;

		#endregion

		#region Initialization


		private void InitCommands()
		{
			ApplyExternalNameCommand = new RelayCommand(new Action<object>((param) => { ApplyExternalNameCommandHandler(); }));
			DeleteCommand = new RelayCommand(new Action<object>((param) => { DeleteCommandHandler(); }));
			ApplyIconsToAllCommand = new RelayCommand(param => ApplyIconsToAllCommandHandler());
		}

		#endregion

		#region Commands

		private void DeleteCommandHandler()
		{
			// Only a YES answer raises Deleted; the view model itself is not removed here.
			if (VmsDialogs.ShowQuestion(Resource1.Configuration_SiPass_DeleteDoor_Msg, "", false) == VmsDialogResult.YES)
			{
				FireDeleted();
			}
		}

		private void ApplyExternalNameCommandHandler()
		{
			// If the names differ, assigning InternalName already fires Changed through its
			// callback, so Changed fires twice; if they are equal, only the explicit call fires.
			InternalName = ExternalName;
			FireChanged();
		}

		private void ApplyIconsToAllCommandHandler()
		{
			FireApplyIconsToAllSelected();
		}

		#endregion

		#region Eventhandler

		/// <summary>
		/// Shared change callback for IsEnabled and InternalName; it ignores sources of other
		/// types.
		/// </summary>
		public static void PropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
		{
			if (source is SiPassDoorViewModel)
			{
				(source as SiPassDoorViewModel).FireChanged();
			}
		}

		public static void IsExpandedChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
		{
			if (source is SiPassDoorViewModel)
			{
				(source as SiPassDoorViewModel).FireExpandedChanged();
			}
		}
		#endregion

		#region Event Firing

		private void FireChanged()
		{
			if (Changed != null)
			{
				Changed(this, null);
				// IsChanged is set after the handlers run, so they still see its previous value.
				IsChanged = true;
			}
		}

		private void FireApplyIconsToAllSelected()
		{
			if (ApplyIconsToAllSelected != null)
			{
				// default(EventArgs) is null, the same as the null passed by FireChanged and
				// FireDeleted.
				ApplyIconsToAllSelected(this, default(EventArgs));
			}
		}

		private void FireDeleted()
		{
			if (Deleted != null)
			{
				Deleted(this, null);
			}
		}

		private void FireExpandedChanged()
		{
			if (ExpandedChanged != null)
			{
				ExpandedChanged(this, System.EventArgs.Empty);
			}
		}
		#endregion
	}
}
