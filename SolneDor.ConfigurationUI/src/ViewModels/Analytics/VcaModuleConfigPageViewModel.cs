/*
 * Backs a configuration page for an entity held as a RuntimeVersatileApplication: the user edits
 * its name, picks a failover entity of the same type and branch, sees where its service is
 * reachable, and may delete it. UpdateViewModel selects the current failover from the list that
 * Init fills, so Init must have run for a match to be found. UpdateViewModel also loads the name,
 * disables delete and starts a background service lookup. LocateServiceCallback brings the result
 * back to the UI thread, shows host and port, saves a changed host, or enables delete when nothing
 * is found.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using System.Threading.Tasks;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.DataAccess;
using SolneDor.ConfigurationUI.ViewModels.LPR;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
	public class VcaModuleConfigPageViewModel : ConfigPageViewModel
	{
		/// <summary>
		/// Host from the last successful lookup; empty until one succeeds.
		/// </summary>
		protected string LastIP = "";

		public VcaModuleConfigPageViewModel()
		{
			IgnoreModified = true;
			PageCaption = Resource1.Common_General;
			AvailableFailoverREs = new GenericListViewModel<LightweightEntity>();
			AvailableFailoverREs.SelectionChanged += AvailableFailoverREs_SelectionChanged;
			IgnoreModified = false;
		}

		/// <summary>
		/// Any change of the chosen failover entity calls Modified, with the page itself as sender.
		/// </summary>
		private void AvailableFailoverREs_SelectionChanged(LightweightEntity obj)
		{
			Modified(this, new EventArgs());
		}

		public static readonly DependencyProperty NameProperty =
			DependencyProperty.Register("Name", typeof(string), typeof(VcaModuleConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}


		public static readonly DependencyProperty IpAndPortProperty =
			DependencyProperty.Register("IpAndPort", typeof(string), typeof(VcaModuleConfigPageViewModel));

		public string IpAndPort
		{
			get { return (string)GetValue(IpAndPortProperty); }
			set { SetValue(IpAndPortProperty, value); }
		}

		public static readonly DependencyProperty IsDeleteButtonEnabledProperty =
			DependencyProperty.Register("IsDeleteButtonEnabled", typeof(bool), typeof(VcaModuleConfigPageViewModel), new PropertyMetadata(false));

		public bool IsDeleteButtonEnabled
		{
			get { return (bool)GetValue(IsDeleteButtonEnabledProperty); }
			set { SetValue(IsDeleteButtonEnabledProperty, value); }
		}

		public static readonly DependencyProperty FailoverAvailableProperty =
			DependencyProperty.Register("FailoverAvailable", typeof(bool), typeof(VcaModuleConfigPageViewModel), new UIPropertyMetadata(true));

		public bool FailoverAvailable
		{
			get { return (bool)GetValue(FailoverAvailableProperty); }
			set { SetValue(FailoverAvailableProperty, value); }
		}

		public GenericListViewModel<LightweightEntity> AvailableFailoverREs { get; }

		/// <summary>
		/// Runs when Name changes and passes the changed property as sender to Modified.
		/// </summary>
		public static void OnPagePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var page = (VcaModuleConfigPageViewModel)source;

			page.Modified(e.Property, new EventArgs());
		}

		protected IEntityAgent EntAgent => InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent;

		private ICommand _removeModuleCommand;
		public ICommand RemoveModuleCommand
		{
			get { return _removeModuleCommand; }
			private set
			{
				if (Equals(_removeModuleCommand, value)) return;
				_removeModuleCommand = value;
				RaisePropertyChanged(nameof(RemoveModuleCommand));
			}
		}

		/// <summary>
		/// Hides the base member; the as cast yields null when the entity is not a
		/// RuntimeVersatileApplication.
		/// </summary>
		protected new RuntimeVersatileApplication VideoAnalysisModul
		{
			get { return LayerHeavyweightEntity as RuntimeVersatileApplication; }
		}

		/// <summary>
		/// Name is trimmed, so " Cam " is stored as "Cam". With no backup entry selected the stored
		/// one is kept; the "no failover" entry with ID -1 counts as selected.
		/// </summary>
		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			LayerHeavyweightEntity.Name = Name.Trim();

			// Skips the empty initial value, so the stored host is kept until a lookup has filled
			// LastIP.
			if (LastIP.Length > 1)
				VideoAnalysisModul.LastIP = LastIP;

			if (AvailableFailoverREs.SelectedItem != null)
				((RuntimeVersatileApplication)LayerHeavyweightEntity).FailoverID = AvailableFailoverREs.SelectedItem.ID;
		}

		/// <summary>
		/// Runs on a worker task. Any error code other than OK becomes null, which the callback
		/// treats as not registered.
		/// </summary>
		protected LocateServiceResult LocateService()
		{
			MethodResult<LocateServiceResult> locateServiceResult = EntAgent.LocateService(LayerLightweightEntity.ID);
			if (locateServiceResult.Result != Error.OK) return null;
			return locateServiceResult.ReturnValue;
		}
		protected void LocateServiceCallback(LocateServiceResult result)
		{
			// The callback arrives from the task's continuation, so it re-enters itself on the UI
			// thread before touching dependency properties.
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke((Action<LocateServiceResult>)LocateServiceCallback, result);
				return;
			}

			if (result != null)
			{
				IpAndPort = result.ServiceHost + ":" + result.ServicePort;
				LastIP = result.ServiceHost;

				// When the host differs from the stored one, the entity is written back and saved
				// at once. UpdateEntity also writes the current Name and failover selection, so
				// those go into the same save.
				if (!LastIP.Equals(VideoAnalysisModul.LastIP))
				{
					UpdateEntity(null);
					EntAgent.SetEntity(LayerHeavyweightEntity);
				}
			}
			else
			{
				// Deletion is offered only when no service was located; UpdateViewModel disables
				// it again before each lookup.
				UpdateDeleteButtonEnabled(true);

				IpAndPort = Resource1.RE_NotRegistered;
			}
		}

		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);

			IgnoreModified = true;
			Name = LayerHeavyweightEntity.Name;

			UpdateDeleteButtonEnabled(false);

			// Locate service might take a while, we do it asynchronously because we don't want to block the UI
			var task = new Task<LocateServiceResult>(LocateService);
			// The continuation is attached before Start, so it always runs after the lookup
			// finishes. It may run off the UI thread, which is why the callback dispatches.
			task.ContinueWith(t => LocateServiceCallback(t.Result));
			task.Start();

			// Failover init
			UpdateCurrentFailoverDevice();

			IgnoreModified = false;
		}

		protected void InitCommands()
		{
			RemoveModuleCommand = new RelayCommand((param) => RemoveModuleHandler());
		}

		protected void UpdateCurrentFailoverDevice()
		{
			// A FailoverID of -1 matches the placeholder inserted by InitFailover, so "no
			// failover" shows as selected.
			LightweightEntity item = AvailableFailoverREs.Elements.Find(entity => entity.ID == ((RuntimeVersatileApplication)LayerHeavyweightEntity).FailoverID);
			AvailableFailoverREs.SelectedItem = item;
		}

		protected void RemoveModuleHandler()
		{
			// Deletion goes ahead only on an explicit Yes; any other answer returns with nothing
			// changed, and a failed delete shows its error code.
			if (VmsDialogs.ShowQuestion(String.Format(Resource1.RE_DeleteMessage, LayerLightweightEntity.Name), Resource1.RE_DeleteDescription) !=
				VmsDialogResult.Yes) return;

			var result = EntAgent.DeleteEntity(LayerLightweightEntity.ID);

			if (result != Error.OK)
				VmsDialogs.ShowError(Resource1.RE_DeleteError, "", result);
		}

		/// <summary>
		/// Callable from any thread; off the UI thread it re-invokes itself through
		/// Dispatcher.Invoke and waits for that call to finish.
		/// </summary>
		protected void UpdateDeleteButtonEnabled(bool enabled)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke((Action<bool>)UpdateDeleteButtonEnabled, enabled);
				return;
			}
			IsDeleteButtonEnabled = enabled;
		}

		public override DataValidResult DataValid()
		{
			DataValidResult validNameResult = NameValid(Name);

			if (!validNameResult.IsValid)
			{
				// A null or empty message from NameValid is replaced by
				// AddEntityNameNotUniqueDefault formatted with Name; for example, an invalid name
				// reported with message "" gets that default text.
				var defaultMessage = validNameResult.Message == null || validNameResult.Message.Equals(String.Empty);
				var messageDefault = String.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
				var finalMessage = defaultMessage ? 
									messageDefault : 
									validNameResult.Message;

				return new DataValidResult(false, finalMessage);
			}

			return base.DataValid();
		}

		protected void InitFailover(EntityType type)
		{
			var entitiesInSameBranch = EntityAgent.GetLightweightEntitiesByTypeInBranch(type, LayerLightweightEntity.GetBranchID());
			// Puts a placeholder with ID -1 at the top of the list to stand for no failover.
			entitiesInSameBranch.Insert(0, new LightweightEntity(LayerLightweightEntity.InstallationID, -1, Resource1.Configuration_DeviceManagement_NoFailoverServer, type, -1, true, 0));

			// Drops the entity itself so it cannot be chosen as its own failover.
			entitiesInSameBranch.RemoveAll(entity => entity.ID == LayerLightweightEntity.ID);

			AvailableFailoverREs.Elements.ClearAndAddRange(entitiesInSameBranch);

			var license = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).LicenseAgent.CurrentLicense;

			// Failover is offered only when a license is loaded and it enables redundant
			// recording; a null license turns it off.
			FailoverAvailable = license != null && license.EnableRedundantRecording;
		}

		public override Task Init(IEntityAgent entityAgent, out Error error)
		{
			IgnoreModified = true;
			InitCommands();
			InitFailover(LayerHeavyweightEntity.Type);
			IgnoreModified = false;

			error = Error.OK;
			return Task.CompletedTask;
		}
	}
}
