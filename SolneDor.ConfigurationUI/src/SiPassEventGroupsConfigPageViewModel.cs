/*
 * Backs a configuration page that edits the event groups of a SiPass device as a list of
 * SiPassEventGroupViewModel items. UpdateViewModel wraps each group of the loaded device in a view
 * model and subscribes to its PropertyChanged, and UpdateEntity rebuilds the device's groups from
 * that list. Add, Delete and any group property change call Modified and raise GroupsChanged, so
 * consumers of the SiPassEventGroupSupplier interface can fetch a fresh list through GetGroups.
 * IgnoreModified is held true while the constructor and UpdateViewModel fill the page.
 */
namespace SolneDor.ConfigurationUI
{
	using System;
	using System.ComponentModel;

	using SolneDor.BusinessLogic;
	using SolneDor.BusinessLogic.HeavyweightEntities;
	using SolneDor.Controls;
	using SolneDor.Controls.ViewModels.Configuration;

	using SolneDorBase = SolneDor.Base;

	using TextResources = SolneDor.TextResources.Resource1;

	internal class SiPassEventGroupsConfigPageViewModel : ConfigPageViewModel, SiPassEventGroupSupplier
	{
		public GenericListViewModel<SiPassEventGroupViewModel> EventGroups { get; private set; }

		public SolneDorBase.RelayCommand AddCommand { get; private set; }

		public SolneDorBase.RelayCommand DeleteCommand { get; private set; }

		public SiPassEventGroupsConfigPageViewModel()
		{
			this.IgnoreModified = true;

			this.PageCaption = TextResources.Configuration_SiPass_EventGroups;

			this.EventGroups = new GenericListViewModel<SiPassEventGroupViewModel>();

			this.AddCommand = new SolneDorBase.RelayCommand(this.Add);
			this.DeleteCommand = new SolneDorBase.RelayCommand(this.Delete);

			this.IgnoreModified = false;
		}

		#region ConfigPageViewModel

		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			// The base is always called with false, whatever ignoreModified the caller passed.
			base.UpdateViewModel(entityAgent, false);

			this.IgnoreModified = true;

			// Assumes the layer entity is a SiPassDevice; for any other type the as-cast yields
			// null and the loop throws.
			foreach (var eventGroup in (this.LayerHeavyweightEntity as SiPassDevice).EventGroups)
			{
				var eventGroupViewModel = new SiPassEventGroupViewModel();

				eventGroupViewModel.Init(eventGroup);

				eventGroupViewModel.PropertyChanged += this.OnGroupPropertyChanged;

				this.EventGroups.Elements.Add(eventGroupViewModel);
			}

			this.IgnoreModified = false;
		}

		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			var siPassDevice = this.LayerHeavyweightEntity as SiPassDevice;

			// Clearing first makes the list the single source: deleted rows disappear and the
			// device's groups take the list's order.
			siPassDevice.EventGroups.Clear();

			foreach (var eventGroupViewModel in this.EventGroups.Elements)
			{
				siPassDevice.EventGroups.Add(eventGroupViewModel.CreateModel());
			}
		}
		#endregion

		private void Add(object obj)
		{
			var newEventGroup = new SiPassEventGroupViewModel();

			// The new group's ID is taken from the entity agent's NextId.
			newEventGroup.ID = this.EntityAgent.NextId;
			newEventGroup.Name = TextResources.SiPass_EventGroupDefaultName;

			newEventGroup.PropertyChanged += this.OnGroupPropertyChanged;

			this.EventGroups.Elements.Add(newEventGroup);

			// Selecting the new group makes it the target of a following Delete.
			this.EventGroups.SelectedItem = newEventGroup;

			this.Modified(this, System.EventArgs.Empty);

			this.RaiseGroupsChanged();
		}

		private void Delete(object obj)
		{
			// With nothing selected, Delete does nothing and raises no events.
			if (this.EventGroups.SelectedItem != null)
			{
				this.EventGroups.Elements.Remove(this.EventGroups.SelectedItem);
				this.Modified(this, System.EventArgs.Empty);
				this.RaiseGroupsChanged();
			}
		}

		private void OnGroupPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			this.Modified(this, System.EventArgs.Empty);

			this.RaiseGroupsChanged();
		}

		private void RaiseGroupsChanged()
		{
			// The null check covers the case where no consumer has subscribed yet.
			if (this.GroupsChanged != null)
				this.GroupsChanged();
		}

		#region SiPassEventGroupSupplier

		public event System.Action GroupsChanged;

		public System.Collections.Generic.IEnumerable<SiPassEventGroupViewModel> GetGroups()
		{
			// Returns a new list, so later Add or Delete calls do not change a sequence a caller
			// is iterating.
			return new System.Collections.Generic.List<SiPassEventGroupViewModel>(this.EventGroups.Elements);
		}


		#endregion
	}
}
