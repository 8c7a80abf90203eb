/*
 * Provides the server-side general page for a generic access control module: its name, failover
 * server, selected plugin and reported address, plus a delete command. Init builds the command and
 * the failover choices. UpdateViewModel loads the name, the plugins and the current selections,
 * and starts a background lookup of the module's service; the result returns through
 * LocateServiceCallback on the UI thread. When the located host differs from the one stored in the
 * entity, that callback writes the page into the entity and saves it at once. UpdateEntity copies
 * the name, last host, failover and plugin back, and DataValid checks the name.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.DataAccess;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.BusinessLogic.License;

namespace SolneDor.ConfigurationUI.ViewModels.AccessControl
{
	public class RuntimeGenericAccessControlGeneralConfigPageViewModel : HostInfoConfigPageViewModel
	{
		/// <summary>
		/// Only Name has a change callback, so an edited name raises Modified, while IpAndPort, set
		/// by the service lookup, does not.
		/// </summary>
		public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(RuntimeGenericAccessControlGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

		public static readonly DependencyProperty IpAndPortProperty = DependencyProperty.Register("IpAndPort", typeof(string), typeof(RuntimeGenericAccessControlGeneralConfigPageViewModel));

		/// <summary>
		/// Stays false unless the service lookup reports no registration; see
		/// LocateServiceCallback.
		/// </summary>
		public static readonly DependencyProperty IsDeleteButtonEnabledProperty = DependencyProperty.Register("IsDeleteButtonEnabled", typeof(bool), typeof(RuntimeGenericAccessControlGeneralConfigPageViewModel), new PropertyMetadata(false));

		/// <summary>
		/// Defaults to true until InitFailover sets it from the license.
		/// </summary>
		public static readonly DependencyProperty FailoverAvailableProperty = DependencyProperty.Register("FailoverAvailable", typeof(bool), typeof(RuntimeGenericAccessControlGeneralConfigPageViewModel), new UIPropertyMetadata(true));

		/// <summary>
		/// Host from the last successful lookup; it stays empty until one succeeds, and
		/// UpdateEntity copies it only when it is longer than one character.
		/// </summary>
		protected string LastIP = "";

		private ICommand _removeModuleCommand;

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
			get
			{
				return (string)GetValue(IpAndPortProperty);
			}
			set
			{
				SetValue(IpAndPortProperty, value);
			}
		}

		public bool IsDeleteButtonEnabled
		{
			get
			{
				return (bool)GetValue(IsDeleteButtonEnabledProperty);
			}
			set
			{
				SetValue(IsDeleteButtonEnabledProperty, value);
			}
		}

		public bool FailoverAvailable
		{
			get
			{
				return (bool)GetValue(FailoverAvailableProperty);
			}
			set
			{
				SetValue(FailoverAvailableProperty, value);
			}
		}

		public GenericListViewModel<LightweightEntity> AvailableFailoverREs
		{
			get;
		}

		public GenericListViewModel<GenericAccessControlPluginInfo> AvailablePlugins
		{
			get;
			protected set;
		}

		/// <summary>
		/// Resolved on every access from the installation that the layer entity belongs to.
		/// </summary>
		protected IEntityAgent EntAgent => InstallationManager.GetInstance().GetInstallation(base.LayerLightweightEntity.InstallationID).EntityAgent;

		public ICommand RemoveModuleCommand
		{
			get
			{
				return _removeModuleCommand;
			}
			private set
			{
				if (!object.Equals(_removeModuleCommand, value))
				{
					_removeModuleCommand = value;
					RaisePropertyChanged("RemoveModuleCommand");
				}
			}
		}

		/// <summary>
		/// Null unless the layer entity is a RuntimeVersatileApplication; LocateServiceCallback and
		/// UpdateEntity read and write its LastIP.
		/// </summary>
		protected RuntimeVersatileApplication VideoAnalysisModul => base.LayerHeavyweightEntity as RuntimeVersatileApplication;

		/// <summary>
		/// Passes the changed DependencyProperty to Modified as the sender.
		/// </summary>
		public static void OnPagePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			((RuntimeGenericAccessControlGeneralConfigPageViewModel)source).Modified(e.Property, new EventArgs());
		}

		public RuntimeGenericAccessControlGeneralConfigPageViewModel()
		{
			base.IgnoreModified = true;
			base.PageCaption = Resource1.Common;
			AvailableFailoverREs = new GenericListViewModel<LightweightEntity>();
			AvailableFailoverREs.SelectionChanged += AvailableFailoverREs_SelectionChanged;
			AvailablePlugins = new GenericListViewModel<GenericAccessControlPluginInfo>();
			AvailablePlugins.SelectionChanged += AvailablePlugins_SelectionChanged;
			base.IgnoreModified = false;
		}

		private void AvailableFailoverREs_SelectionChanged(LightweightEntity obj)
		{
			Modified(this, new EventArgs());
		}

		private void AvailablePlugins_SelectionChanged(GenericAccessControlPluginInfo obj)
		{
			Modified(this, new EventArgs());
		}

		public override Task Init(IEntityAgent entityAgent, out Error error)
		{
			base.IgnoreModified = true;
			InitCommands();
			InitFailover(EntityType.RUNTIME_GENERIC_ACCESS_CONTROL_MODULE);
			base.IgnoreModified = false;
			error = Error.OK;
			return Task.CompletedTask;
		}

		protected void InitCommands()
		{
			RemoveModuleCommand = new RelayCommand(delegate (object obj)
			{
				RemoveModuleHandler();
			});
		}

		protected void InitFailover(EntityType type)
		{
			long branchID = base.LayerLightweightEntity.GetBranchID();
			List<LightweightEntity> failoverEntities = EntityAgent.GetLightweightEntitiesByTypeInBranch(type, branchID);
			// A placeholder with ID -1 goes first for "no failover server"; then the module itself
			// is removed, so it cannot be chosen as its own failover.
			failoverEntities.Insert(0, new LightweightEntity(base.LayerLightweightEntity.InstallationID, -1L, Resource1.Configuration_DeviceManagement_NoFailoverServer, type, -1L, true, 0));
			failoverEntities.RemoveAll((LightweightEntity entity) => entity.ID == base.LayerLightweightEntity.ID);
			AvailableFailoverREs.Elements.ClearAndAddRange(failoverEntities);
			License currentLicense = InstallationManager.GetInstance().GetInstallation(base.LayerLightweightEntity.InstallationID).LicenseAgent.CurrentLicense;
			// Failover is offered only when a license is loaded and it allows redundant recording.
			FailoverAvailable = (currentLicense != null && currentLicense.EnableRedundantRecording);
		}

		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);
			base.IgnoreModified = true;
			Name = base.LayerHeavyweightEntity.Name;
			// The delete button stays off unless the lookup below reports no registration.
			UpdateDeleteButtonEnabled(enabled: false);
			Task<LocateServiceResult> task = new Task<LocateServiceResult>(LocateService);
			// The continuation is attached before Start and runs off the UI thread, which is why
			// LocateServiceCallback marshals itself.
			task.ContinueWith(delegate(Task<LocateServiceResult> t)
			{
				LocateServiceCallback(t.Result);
			});
			task.Start();
			foreach (GenericAccessControlPluginInfo availablePlugin in ((RuntimeGenericAccessControl)base.LayerHeavyweightEntity).AvailablePlugins)
			{
				AvailablePlugins.Elements.Add(availablePlugin);
			}
			// The selections are made after the plugins are added, so UpdateCurrentPlugin has
			// elements to search.
			UpdateCurrentFailoverDevice();
			UpdateCurrentPlugin();
			base.IgnoreModified = false;
		}

		protected void UpdateCurrentFailoverDevice()
		{
			// A FailoverID of -1 selects the "no failover server" placeholder added by
			// InitFailover.
			AvailableFailoverREs.SelectedItem = AvailableFailoverREs.Elements.Find((LightweightEntity entity) => entity.ID == ((RuntimeVersatileApplication)base.LayerHeavyweightEntity).FailoverID);
		}

		protected LocateServiceResult LocateService()
		{
			MethodResult<LocateServiceResult> methodResult = EntAgent.LocateService(base.LayerLightweightEntity.ID);
			// Any error result becomes null, which the callback shows as not registered.
			if (methodResult.Result == Error.OK)
			{
				return methodResult.ReturnValue;
			}
			return null;
		}

		protected void LocateServiceCallback(LocateServiceResult result)
		{
			if (!base.Dispatcher.CheckAccess())
			{
				// Re-runs this method on the UI thread with the same result and does nothing more
				// on the calling thread.
				base.Dispatcher.Invoke(new Action<LocateServiceResult>(LocateServiceCallback), result);
			}
			else if (result != null)
			{
				IpAndPort = result.ServiceHost + ":" + result.ServicePort;
				LastIP = result.ServiceHost;
				// When the stored host differs from the located one, the page values go into the
				// entity and SetEntity saves it without waiting for the user.
				if (!LastIP.Equals(VideoAnalysisModul.LastIP))
				{
					UpdateEntity(null);
					EntAgent.SetEntity(base.LayerHeavyweightEntity);
				}
			}
			else
			{
				// No registration was found, so deletion is allowed and the address field shows
				// the not-registered text.
				UpdateDeleteButtonEnabled(enabled: true);
				IpAndPort = Resource1.RE_NotRegistered;
			}
		}

		protected void RemoveModuleHandler()
		{
			// Deletes only after a Yes answer and shows an error dialog when DeleteEntity does not
			// return OK.
			if (VmsDialogs.ShowQuestion(string.Format(Resource1.RE_DeleteMessage, base.LayerLightweightEntity.Name), Resource1.RE_DeleteDescription, cancelAvailable: false) == VmsDialogResult.YES)
			{
				Error error = EntAgent.DeleteEntity(base.LayerLightweightEntity.ID);
				if (error != Error.OK)
				{
					VmsDialogs.ShowError(Resource1.RE_DeleteError, "", error);
				}
			}
		}

		protected void UpdateDeleteButtonEnabled(bool enabled)
		{
			if (!base.Dispatcher.CheckAccess())
			{
				// Like LocateServiceCallback, this re-runs on the UI thread when it is called from
				// another thread.
				base.Dispatcher.Invoke(new Action<bool>(UpdateDeleteButtonEnabled), enabled);
				return;
			}
			IsDeleteButtonEnabled = enabled;
		}

		protected void UpdateCurrentPlugin()
		{
			// Matched by PluginUUID against the entity's SelectedPlugin.
			AvailablePlugins.SelectedItem = AvailablePlugins.Elements.Find((GenericAccessControlPluginInfo entity) => entity.PluginUUID == ((RuntimeGenericAccessControl)base.LayerHeavyweightEntity).SelectedPlugin);
		}

		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			base.UpdateEntity(entityAgent);
			// Surrounding whitespace is trimmed before the name is stored.
			base.LayerHeavyweightEntity.Name = Name.Trim();
			// An empty LastIP, meaning no lookup has succeeded, leaves the stored host as it is.
			if (LastIP.Length > 1)
			{
				VideoAnalysisModul.LastIP = LastIP;
			}
			((RuntimeVersatileApplication)base.LayerHeavyweightEntity).FailoverID = AvailableFailoverREs.SelectedItem.ID;
			((RuntimeGenericAccessControl)base.LayerHeavyweightEntity).SelectedPlugin = AvailablePlugins.SelectedItem.PluginUUID;
		}

		public override DataValidResult DataValid()
		{
			DataValidResult dataValidResult = NameValid(Name);
			if (!dataValidResult.IsValid)
			{
				// The validator's own message is preferred; the not-unique text with the name is
				// used only when the validator gives none.
				string text = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
				string arg = text;
				if (!string.IsNullOrEmpty(dataValidResult.Message))
				{
					arg = dataValidResult.Message;
				}
				return new DataValidResult(isValid: false, arg);
			}
			return base.DataValid();
		}
	}
}
