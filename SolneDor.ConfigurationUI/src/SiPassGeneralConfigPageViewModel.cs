/*
 * Backs the general configuration page of a SiPass device: activation flag, name, user credentials
 * and a linked device-management entity. Each editable value is a dependency property whose change
 * callback is ConfigPageViewModel.OnPagePropertyChanged, and the selection list reports through
 * OnDeviceManagementsChange into the same callback. UpdateViewModel copies the entity into these
 * properties with IgnoreModified set, UpdateEntity writes them back, DataValid checks the name
 * before the base checks, and the Connect command passes the current credentials to the owning
 * SiPassConfigLayerViewModel.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
	using TextResources = SolneDor.TextResources.Resource1;

	internal class SiPassGeneralConfigPageViewModel : ConfigPageViewModel
	{
		/// <summary>
		/// Defaults to true until UpdateViewModel copies the entity's Enabled flag.
		/// </summary>
		public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register(
			"IsActivated",
			typeof(bool),
			typeof(SiPassGeneralConfigPageViewModel),
			new UIPropertyMetadata(true, ConfigPageViewModel.OnPagePropertyChanged));
		public bool IsActivated
		{
			get { return (bool)this.GetValue(IsActivatedProperty); }
			set { this.SetValue(IsActivatedProperty, value); }
		}

		public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
			"Name",
			typeof(string),
			typeof(SiPassGeneralConfigPageViewModel),
			new UIPropertyMetadata(string.Empty, ConfigPageViewModel.OnPagePropertyChanged));
		public string Name
		{
			get { return (string)this.GetValue(NameProperty); }
			set { this.SetValue(NameProperty, value); }
		}

		public static readonly DependencyProperty UsernameProperty = DependencyProperty.Register(
			"Username",
			typeof(string),
			typeof(SiPassGeneralConfigPageViewModel),
			new UIPropertyMetadata(string.Empty, ConfigPageViewModel.OnPagePropertyChanged));
		public string Username
		{
			get { return (string)this.GetValue(UsernameProperty); }
			set { this.SetValue(UsernameProperty, value); }
		}

		public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(
			"Password",
			typeof(string),
			typeof(SiPassGeneralConfigPageViewModel),
			new UIPropertyMetadata(string.Empty, ConfigPageViewModel.OnPagePropertyChanged));
		public string Password
		{
			get { return (string)this.GetValue(PasswordProperty); }
			set { this.SetValue(PasswordProperty, value); }
		}

		private EntitySelectionListViewModel _deviceManagements;
		public EntitySelectionListViewModel DeviceManagements
		{
			get
			{
				return this._deviceManagements;
			}
			private set
			{
				// Assigning an equal object raises no PropertyChanged.
				if (object.Equals(this._deviceManagements, value))
				{
					return;
				}

				this._deviceManagements = value;
				this.RaisePropertyChanged("DeviceManagements");
			}
		}

		public RelayCommand ConnectCommand { get; }

		/// <summary>
		/// No dependency property is involved here, so default event args are passed to the shared
		/// page callback.
		/// </summary>
		private void OnDeviceManagementsChange()
		{
			ConfigPageViewModel.OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
		}

		public SiPassGeneralConfigPageViewModel()
		{
			this.IgnoreModified = true;

			base.PageCaption = TextResources.Common_General;

			this.ConnectCommand = new RelayCommand(this.Connect);

			this.IgnoreModified = false;
		}

		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, false);

			this.IgnoreModified = true;

			this.IsActivated = base.LayerHeavyweightEntity.Enabled;
			this.Name = base.LayerHeavyweightEntity.Name;

			SiPassDevice siPassDevice = (SiPassDevice)base.LayerHeavyweightEntity;

			this.Username = siPassDevice.User;
			this.Password = siPassDevice.Pass;

			// Only a positive REID counts as a link; 0 or a negative value, such as the -1 that
			// UpdateEntity writes, leaves no selection.
			LightweightEntity selectedEntry = siPassDevice.REID > 0L ? EntityAgent.GetLightweightEntity(siPassDevice.REID) : null;

			// The list offers DEVICE entities from the page entity's own and child branches, and
			// reports selection changes to OnDeviceManagementsChange.
			this.DeviceManagements = new EntitySelectionListViewModel(
				entityAgent,
				this.LayerLightweightEntity.GetBranchID(),
  				   EntitySelectionBranches.MY_BRANCHES | EntitySelectionBranches.CHILD_BRANCHES,
				new List<EntityType> { EntityType.DEVICE },
				dm => false,
				dm => true,
				false,
				this.OnDeviceManagementsChange,
				false);

			// When selectedEntry is null the predicate is false for every element, so Find returns
			// null and nothing is selected; the same happens when the linked entity is not in the
			// list.
			this.DeviceManagements.SelectedEntry = this.DeviceManagements.Elements.Find(dm => selectedEntry != null && dm.ID == selectedEntry.ID);

			this.IgnoreModified = false;
		}

		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			base.LayerHeavyweightEntity.Enabled = this.IsActivated;
			base.LayerHeavyweightEntity.Name = this.Name;

			SiPassDevice siPassDevice = (SiPassDevice)base.LayerHeavyweightEntity;

			siPassDevice.User = Username;
			siPassDevice.Pass = Password;

			// No selection stores REID -1, which UpdateViewModel reads back as no link because it
			// is not greater than 0.
			LightweightEntity selectedEntry = this.DeviceManagements.SelectedEntry != null ? this.DeviceManagements.SelectedEntry.Entity : null;

			((SiPassDevice)base.LayerHeavyweightEntity).REID = selectedEntry != null ? selectedEntry.ID : -1L;
		}

		public override DataValidResult DataValid()
		{
			DataValidResult nameValid = this.NameValid(this.Name);

			if (!nameValid.IsValid)
			{
				// True when the name check returned no message (null or empty); then the
				// not-unique default text is used, e.g. Name "Gate" is formatted into its
				// placeholder.
				bool customMessageIsNotEmptyOrNullOrEmptyString = nameValid.Message == null || nameValid.Message.Equals(string.Empty);
				string defaultMessage = string.Format(TextResources.AddEntityNameNotUniqueDefault, this.Name);
				string messageToUse = customMessageIsNotEmptyOrNullOrEmptyString ? defaultMessage : nameValid.Message;

				return new DataValidResult(false, messageToUse);
			}

			// Base validation runs only after the name passed.
			return base.DataValid();
		}

		private void Connect(object obj)
		{
			// Assumes the page belongs to a SiPassConfigLayerViewModel; any other layer type makes
			// this cast throw.
			SiPassConfigLayerViewModel configLayerViewModel = (SiPassConfigLayerViewModel)base.ConfigLayerViewModel;

			configLayerViewModel.ConnectAsync(this.Username, this.Password);
		}
	}
}
