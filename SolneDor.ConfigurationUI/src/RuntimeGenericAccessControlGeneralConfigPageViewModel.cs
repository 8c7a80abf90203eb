/*
 * Edits the general settings of a runtime generic access control service: name, failover server
 * and plugin, plus a delete command and the service's located address. Init builds the command and
 * the failover list. UpdateViewModel fills the fields, starts a background service lookup and
 * selects the current failover entry and plugin. The lookup result is marshalled to the dispatcher
 * thread; it fills IpAndPort and LastIP and, when the host differs from the stored one, writes the
 * page into the entity and saves it. UpdateEntity copies LastIP, the name, the failover ID and the
 * plugin UUID back into the entity.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using System;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.DataAccess;
using System.ServiceProcess;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using System.Windows.Input;
using SolneDor.BusinessLogic.HeavyweightEntities;
using static System.String;

// ReSharper disable once CheckNamespace
namespace SolneDor.ConfigurationUI
{
	public class RuntimeGenericAccessControlGeneralConfigPageViewModel : HostInfoConfigPageViewModel
	{
		/// <summary>
		/// Stays empty until a lookup succeeds. UpdateEntity copies it only when it is longer than
		/// one character.
		/// </summary>
		protected string LastIP = Empty;

		#region Dependency Properties

		public static readonly DependencyProperty NameProperty =
			DependencyProperty.Register("Name", typeof(string),
				typeof(RuntimeGenericAccessControlGeneralConfigPageViewModel),
				new UIPropertyMetadata(OnPagePropertyChanged));

		/// <summary>
		/// Resolved on each access from the installation that owns the layer entity.
		/// </summary>
		protected SolneDor.BusinessLogic.IEntityAgent EntAgent
		{
			get
			{
				return InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent;
			}
		}

		/// <summary>
		/// No change callback is registered, so setting it from the lookup does not mark the page
		/// modified.
		/// </summary>
		public static readonly DependencyProperty IpAndPortProperty =
			DependencyProperty.Register("IpAndPort", typeof(string),
				typeof(RuntimeGenericAccessControlGeneralConfigPageViewModel));

		/// <summary>
		/// Starts false and is enabled only when the lookup finds no registered service.
		/// </summary>
		public static readonly DependencyProperty IsDeleteButtonEnabledProperty =
			DependencyProperty.Register("IsDeleteButtonEnabled", typeof(bool),
				typeof(RuntimeGenericAccessControlGeneralConfigPageViewModel), new PropertyMetadata(false));

		/// <summary>
		/// The default of true is overwritten by InitFailover from the current license.
		/// </summary>
		public static readonly DependencyProperty FailoverAvailableProperty =
			DependencyProperty.Register("FailoverAvailable", typeof(bool),
				typeof(RuntimeGenericAccessControlGeneralConfigPageViewModel), new UIPropertyMetadata(true));

		private ICommand _removeModuleCommand;

		#endregion Dependency Properties

		#region Properties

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

		public string IpAndPort
		{
			get { return (string)GetValue(IpAndPortProperty); }
			set { SetValue(IpAndPortProperty, value); }
		}

		public bool IsDeleteButtonEnabled
		{
			get { return (bool)GetValue(IsDeleteButtonEnabledProperty); }
			set { SetValue(IsDeleteButtonEnabledProperty, value); }
		}

		public bool FailoverAvailable
		{
			get { return (bool)GetValue(LPRModuleConfigPageViewModel.FailoverAvailableProperty); }
			set { SetValue(LPRModuleConfigPageViewModel.FailoverAvailableProperty, value); }
		}

		public GenericListViewModel<LightweightEntity> AvailableFailoverREs { get; private set; }

		public GenericListViewModel<GenericAccessControlPluginInfo> AvailablePlugins { get; protected set; }

		#endregion Properties

		/// <summary>
		/// Passes the changed dependency property as the sender to Modified.
		/// </summary>
		public static void OnPagePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var viewModel = ((RuntimeGenericAccessControlGeneralConfigPageViewModel)source);
			viewModel.Modified(e.Property, new EventArgs());
		}

		public ICommand RemoveModuleCommand
		{
			get { return _removeModuleCommand; }
			private set
			{
				if (Equals(_removeModuleCommand, value)) return;
				_removeModuleCommand = value;
				RaisePropertyChanged("RemoveModuleCommand");
			}
		}

		/// <summary>
		/// Null when the layer entity is not a RuntimeVersatileApplication.
		/// </summary>
		protected RuntimeVersatileApplication VideoAnalysisModul => LayerHeavyweightEntity as RuntimeVersatileApplication;

		private void AvailableFailoverREs_SelectionChanged(LightweightEntity obj)
		{
			Modified(this, new EventArgs());
		}

		private void AvailablePlugins_SelectionChanged(GenericAccessControlPluginInfo obj)
		{
			Modified(this, new EventArgs());
		}

		protected void InitCommands()
		{
			RemoveModuleCommand = new RelayCommand(param => RemoveModuleHandler());
		}

		protected void UpdateCurrentFailoverDevice()
		{
			// A FailoverID of -1 selects the placeholder entry added by InitFailover; an ID with
			// no match leaves the selection null.
			var failoverEntity = AvailableFailoverREs.Elements.Find(entity => entity.ID == ((RuntimeVersatileApplication)LayerHeavyweightEntity).FailoverID);
			AvailableFailoverREs.SelectedItem = failoverEntity;
		}

		protected void RemoveModuleHandler()
		{
			// Deletes only after a Yes answer; a failed delete shows the error code in a dialog.
			if (VmsDialogs.ShowQuestion(string.Format(Resource1.RE_DeleteMessage, LayerLightweightEntity.Name), Resource1.RE_DeleteDescription, false) == VmsDialogResult.Yes)
			{
				var error = EntAgent.DeleteEntity(LayerLightweightEntity.ID);
				if (error != Error.OK)
				{
					VmsDialogs.ShowError(Resource1.RE_DeleteError, "", error);
				}
			}
		}

		protected void UpdateDeleteButtonEnabled(bool enabled)
		{
			// The method is also called from the lookup path, so off-thread calls are re-invoked
			// on the dispatcher thread.
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(new Action<bool>(UpdateDeleteButtonEnabled), enabled);
				return;
			}
			IsDeleteButtonEnabled = enabled;
		}

		public RuntimeGenericAccessControlGeneralConfigPageViewModel()
		{
			IgnoreModified = true;
			PageCaption = Resource1.Common;
			AvailableFailoverREs = new GenericListViewModel<LightweightEntity>();
			// Selection changes in either list raise Modified through the handlers above.
			AvailableFailoverREs.SelectionChanged += AvailableFailoverREs_SelectionChanged;
			AvailablePlugins = new GenericListViewModel<GenericAccessControlPluginInfo>();
			AvailablePlugins.SelectionChanged += AvailablePlugins_SelectionChanged;
			IgnoreModified = false;
		}

        public override Task Init(IEntityAgent entityAgent, out Error error)
		{
			IgnoreModified = true;
			InitCommands();
			InitFailover(EntityType.RuntimeVersatileApplication);
			IgnoreModified = false;
			error = Error.OK;

			return Task.CompletedTask;
		}

		protected void InitFailover(EntityType type)
		{
			var branchId = LayerLightweightEntity.GetBranchID();
			var entities = EntityAgent.GetLightweightEntitiesByTypeInBranch(type, branchId);
			// Index 0 holds the "no failover server" placeholder with ID -1, and the layer's own
			// entity is removed so it cannot be chosen as its own failover.
			entities.Insert(0, new LightweightEntity(LayerLightweightEntity.InstallationID, -1, Resource1.Configuration_DeviceManagement_NoFailoverServer, type));
			entities.RemoveAll(entity => entity.ID == LayerLightweightEntity.ID);
			AvailableFailoverREs.Elements.ClearAndAddRange(entities);
			var inst = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID);
			var license = inst.LicenseAgent.CurrentLicense;
			// Failover is offered only when a license exists and enables redundant recording.
			FailoverAvailable = license != null && license.EnableRedundantRecording;
		}

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);
			IgnoreModified = true;
			Name = LayerHeavyweightEntity.Name;
			// Delete stays disabled until the lookup reports no registration.
			UpdateDeleteButtonEnabled(false);
			// The lookup runs on a thread-pool thread and its continuation usually finishes after
			// this method has reset IgnoreModified.
			var task = new Task<LocateServiceResult>(LocateService);
			task.ContinueWith((t) =>
			{
				LocateServiceCallback(t.Result);
			});
			task.Start();

			// Plugins are appended to whatever the list already holds.
			foreach (var plugin in (LayerHeavyweightEntity as RuntimeGenericAccessControl)?.AvailablePlugins)
			{
				AvailablePlugins.Elements.Add(plugin);
			}

			UpdateCurrentFailoverDevice();
			UpdateCurrentPlugin();
			IgnoreModified = false;
		}

		protected LocateServiceResult LocateService()
		{
			// Any result other than Error.OK is reported as null.
			var result = EntAgent.LocateService(LayerLightweightEntity.ID);
			if (result.Result == Error.OK)
			{
				return result.ReturnValue;
			}
            return null;
		}

		protected void LocateServiceCallback(LocateServiceResult result)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(new Action<LocateServiceResult>(LocateServiceCallback), result);
				return;
			}
			if (result != null)
			{
				// Example: host "srv1" and port 5000 give "srv1:5000".
				IpAndPort = $"{result.ServiceHost}:{result.ServicePort}";
				LastIP = result.ServiceHost;
				// update entity - and store it
				if (!LastIP.Equals(VideoAnalysisModul.LastIP))
				{
					// Persists immediately: UpdateEntity also writes the current name, failover
					// and plugin selections before SetEntity saves the entity.
					UpdateEntity(null);
					EntAgent.SetEntity(LayerHeavyweightEntity);
				}
			}
			else
			{
				UpdateDeleteButtonEnabled(true);
				IpAndPort = Resource1.RE_NotRegistered;
			}
		}

		protected void UpdateCurrentPlugin()
		{
			// Matches the plugin whose PluginUUID equals the entity's SelectedPlugin; without a
			// match the selection becomes null.
			var entity = AvailablePlugins.Elements
				.Find(e => e.PluginUUID
						   == ((RuntimeGenericAccessControl) LayerHeavyweightEntity).SelectedPlugin);
			AvailablePlugins.SelectedItem = entity;
		}

        /// <summary>
        /// Expects Name to be set and both the failover and plugin lists to have a selection, since
        /// all three are dereferenced.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
		{
			base.UpdateEntity(entityAgent);
			LayerHeavyweightEntity.Name = Name.Trim();

			if (LastIP.Length > 1)
			{
				VideoAnalysisModul.LastIP = LastIP;
			}

			((RuntimeVersatileApplication) LayerHeavyweightEntity).FailoverID = AvailableFailoverREs.SelectedItem.ID;

			((RuntimeGenericAccessControl)LayerHeavyweightEntity).SelectedPlugin = AvailablePlugins.SelectedItem.PluginUUID;
		}

		public override DataValidResult DataValid()
		{
			var superResult = NameValid(Name);
			if (!superResult.IsValid)
			{
				// A null or empty message from NameValid is replaced with the default not-unique
				// text, formatted with the current Name.
				bool isDefaultMessage = superResult.Message == null || superResult.Message.Equals(string.Empty);
				string defaultMessage = String.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
				string resultMessage = isDefaultMessage ? defaultMessage : superResult.Message;
				return new DataValidResult(false, resultMessage);
			}
			return base.DataValid();
		}
	}
}
