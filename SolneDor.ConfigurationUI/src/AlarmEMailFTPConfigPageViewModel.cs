/*
 * Binds an alarm's e-mail and FTP settings to a WPF configuration page. UpdateViewModel copies
 * subject, body, formats, service actions and receivers from the layer entity into dependency
 * properties and three selection lists, and UpdateEntity writes them back into the entity. One
 * derived list of video sources backs both the FTP and the e-mail selection. Selection callbacks
 * recompute whether each format choice is enabled, and disabling a choice resets its format to 1.
 * Programmatic loads are bracketed by IgnoreModified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
	public class AlarmEMailFTPConfigPageViewModel : ConfigPageViewModel
	{
		/// <summary>
		/// Subject, Message and both format properties use the base OnPagePropertyChanged as their
		/// change callback, so typed edits reach the same page-change handling that the list
		/// callbacks below call by hand.
		/// </summary>
		public static readonly DependencyProperty SubjectProperty = DependencyProperty.Register("Subject", typeof(string), typeof(AlarmEMailFTPConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
		public string Subject
		{
			get { return (string)GetValue(SubjectProperty); }
			set { SetValue(SubjectProperty, value); }
		}

		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(AlarmEMailFTPConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
		public string Message
		{
			get { return (string)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}

		/// <summary>
		/// Holds a page-side value of 1 or 2, which maps to an entity value of 0 or 1 in
		/// UpdateViewModel and UpdateEntity; for example, an entity EmailFormat of 1 shows here as
		/// 2.
		/// </summary>
		public static readonly DependencyProperty EMailFormatProperty = DependencyProperty.Register("EMailFormat", typeof(int), typeof(AlarmEMailFTPConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
		public int EMailFormat
		{
			get { return (int)GetValue(EMailFormatProperty); }
			set { SetValue(EMailFormatProperty, value); }
		}

		/// <summary>
		/// Defaults to false, and its callback forces EMailFormat back to 1 whenever this turns
		/// false.
		/// </summary>
		public static readonly DependencyProperty EMailFormatEnabledProperty = DependencyProperty.Register("EMailFormatEnabled", typeof(bool), typeof(AlarmEMailFTPConfigPageViewModel), new UIPropertyMetadata(false, OnEMailFormatEnabledChange));
		public bool EMailFormatEnabled
		{
			get { return (bool)GetValue(EMailFormatEnabledProperty); }
			set { SetValue(EMailFormatEnabledProperty, value); }
		}

		public static readonly DependencyProperty FTPFormatProperty = DependencyProperty.Register("FTPFormat", typeof(int), typeof(AlarmEMailFTPConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
		public int FTPFormat
		{
			get { return (int)GetValue(FTPFormatProperty); }
			set { SetValue(FTPFormatProperty, value); }
		}

		public static readonly DependencyProperty FTPFormatEnabledProperty = DependencyProperty.Register("FTPFormatEnabled", typeof(bool), typeof(AlarmEMailFTPConfigPageViewModel), new UIPropertyMetadata(false, OnFTPFormatEnabledChange));
		public bool FTPFormatEnabled
		{
			get { return (bool)GetValue(FTPFormatEnabledProperty); }
			set { SetValue(FTPFormatEnabledProperty, value); }
		}

		private List<LightweightEntity> _availableVideoSourcesProperty;
		private VideoSourceListViewModel _ftpUploadVideoSources;
		private VideoSourceListViewModel _eMailVideoSources;

		private EntitySelectionListViewModel _alarmEndEMails;

		private static void OnEMailFormatEnabledChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var currentConfigPage = source as AlarmEMailFTPConfigPageViewModel;
			currentConfigPage?.OnEMailFormatEnabledChange();
		}

		private static void OnFTPFormatEnabledChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var currentConfigPage = source as AlarmEMailFTPConfigPageViewModel;
			currentConfigPage?.OnFTPFormatEnabledChange();
		}

		/// <summary>
		/// Resetting to 1 means a disabled format is stored as entity value 0. If the value
		/// actually changes, EMailFormat's own metadata callback also fires.
		/// </summary>
		private void OnEMailFormatEnabledChange()
		{
			if (!EMailFormatEnabled)
				EMailFormat = 1;
		}

		private void OnFTPFormatEnabledChange()
		{
			if (!FTPFormatEnabled)
				FTPFormat = 1;
		}

		public List<LightweightEntity> AvailableVideoSources
		{
			get { return _availableVideoSourcesProperty; }
			set
			{
				// List<T> does not override Equals, so only reassigning the same instance returns
				// early.
				if (Equals(AvailableVideoSources, value)) return;
				// The flag is held only while the list is handed to both child lists, and it is
				// cleared before the change notification is raised.
				IgnoreModified = true;
				_availableVideoSourcesProperty = value;
				if (FTPUploadVideoSources != null) FTPUploadVideoSources.VideoSources = _availableVideoSourcesProperty;
				if (EMailVideoSources != null) EMailVideoSources.VideoSources = _availableVideoSourcesProperty;
				IgnoreModified = false;
				RaisePropertyChanged("AvailableVideoSources");
			}
		}

		public VideoSourceListViewModel FTPUploadVideoSources
		{
			get { return _ftpUploadVideoSources; }
			private set
			{
				if (Equals(_ftpUploadVideoSources, value)) return;
				_ftpUploadVideoSources = value;
				RaisePropertyChanged("FTPUploadVideoSources");
			}
		}

		private void FTPUploadVideoSourcesChange()
		{
			// FTP format is enabled only when at least one FTP video source is selected. The
			// default event args stand in for a property change that did not come from a
			// dependency property.
			FTPFormatEnabled = FTPUploadVideoSources != null && (FTPUploadVideoSources.Elements.FindAll(e => e.IsSelected).Count > 0);
			OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
		}

		public VideoSourceListViewModel EMailVideoSources
		{
			get { return _eMailVideoSources; }
			private set
			{
				if (Equals(_eMailVideoSources, value)) return;
				_eMailVideoSources = value;
				RaisePropertyChanged("EMailVideoSources");
			}
		}

		private void EMailVideoSourcesChange()
		{
			// E-mail format needs at least one selected video source and at least one selected end
			// receiver. For example, 2 sources with 0 end receivers gives false, which resets
			// EMailFormat to 1. EndEMailsChange applies the same rule, so a change to either list
			// recomputes it.
			EMailFormatEnabled = (EMailVideoSources != null && AlarmEndEMails != null) && (EMailVideoSources.Elements.FindAll(e => e.IsSelected).Count > 0 && AlarmEndEMails.Elements.FindAll(e => e.IsSelected).Count > 0);
			OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
		}

		public EntitySelectionListViewModel AlarmStartEMails { get; private set; }

		/// <summary>
		/// Start receivers have no effect on either format flag, so this only signals a page
		/// change.
		/// </summary>
		private void StartEMailsChange()
		{
			OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
		}

		public EntitySelectionListViewModel AlarmEndEMails
		{
			get { return _alarmEndEMails; }
			private set
			{
				if (Equals(_alarmEndEMails, value)) return;
				_alarmEndEMails = value;
				RaisePropertyChanged("AlarmEndEMails");
			}
		}

		private void EndEMailsChange()
		{
			EMailFormatEnabled = (EMailVideoSources != null && AlarmEndEMails != null) && (EMailVideoSources.Elements.FindAll(e => e.IsSelected).Count > 0 && AlarmEndEMails.Elements.FindAll(e => e.IsSelected).Count > 0);
			OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
		}

		public AlarmEMailFTPConfigPageViewModel()
		{
			IgnoreModified = true;

			PageCaption = Resource1.Configuration_Alarm_EMailFTP;
			IgnoreModified = false;
		}

		/// <summary>
		/// Every read below casts LayerHeavyweightEntity to Alarm, so a layer entity of any other
		/// type throws InvalidCastException.
		/// </summary>
		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);
			IgnoreModified = true;
			Subject = ((Alarm)LayerHeavyweightEntity).EmailSubject;
			Message = ((Alarm)LayerHeavyweightEntity).EmailBody;
			// Maps entity 0 to 1 and 1 to 2. Any other stored value falls back to 1, which
			// UpdateEntity writes back as 0.
			switch (((Alarm)LayerHeavyweightEntity).EmailFormat)
			{
				case 0:
					EMailFormat = 1;
					break;
				case 1:
					EMailFormat = 2;
					break;
				default:
					EMailFormat = 1;
					break;

			}

			switch (((Alarm)LayerHeavyweightEntity).FtpFormat)
			{
				case 0:
					FTPFormat = 1;
					break;
				case 1:
					FTPFormat = 2;
					break;
				default:
					FTPFormat = 1;
					break;

			}

			// The search root is the entity found by this layer's branch ID in the same
			// installation.
			var logicalParent = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID());
			var availableServiceActions = new List<ServiceAction>();
			availableServiceActions.AddRange(((Alarm)LayerHeavyweightEntity).StartServiceActions);
			availableServiceActions.AddRange(((Alarm)LayerHeavyweightEntity).EndServiceActions);
			// Collects entities of type 9903 under that root whose ID matches the ActionID of any
			// start or end service action, then takes each match's logical parent as a video
			// source.
			List<LightweightEntity> videoSources = logicalParent.FindAllEntitiesinLogicalTree(e => e.Type.Equals((EntityType)9903L) && availableServiceActions.Exists(sa => sa.ActionID == e.ID), true).ConvertAll(e => e.GetLogicalParent());

			// An ordinal comparison orders by character code, so a name starting with "Z" sorts
			// before one starting with "a".
			videoSources.Sort((entry1, entry2) => string.CompareOrdinal(entry1.LocalizedName, entry2.LocalizedName));

			// A source starts selected for FTP when some start action has ServiceID equal to the
			// source's ID and an ActionID that resolves to an entity of type 9905. The lookup runs
			// again for every element it tests.
			Predicate<LightweightEntity> finder = vs => ((Alarm)LayerHeavyweightEntity).StartServiceActions.Exists(sa =>
		  {
			  var serviceAction =
				  InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(sa.ActionID);
			  return sa.ServiceID == vs.ID && serviceAction != null && serviceAction.Type.Equals((EntityType)9905L);
		  });
			FTPUploadVideoSources = new VideoSourceListViewModel(videoSources, finder, FTPUploadVideoSourcesChange);

			Predicate<LightweightEntity> emailVideoSourcesSelected = vs => ((Alarm)LayerHeavyweightEntity).EmailVideoSources.Contains(vs.ID);
			// The same source list is passed to both selection lists, but each list gets its own
			// preselection rule and its own callback.
			EMailVideoSources = new VideoSourceListViewModel(videoSources, emailVideoSourcesSelected, EMailVideoSourcesChange);

			// Candidate receivers are the logical children of entity 1053 whose type is 9941 or a
			// subtype.
			var lightweightUsers = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(1053L).GetLogicalChildren().FindAll(e => e.IsEqualOrSubtypeOf((EntityType)9941L));

			AlarmStartEMails = new EntitySelectionListViewModel(lightweightUsers, true, e => ((Alarm)LayerHeavyweightEntity).StartServiceActions.Exists(sa => sa.ActionID == e.ID), e => true, false, StartEMailsChange);
			// An end receiver starts selected if it appears either as an end action or in
			// EmailReceivers. These are the two places UpdateEntity can store it, depending on
			// whether any e-mail video source is selected.
			AlarmEndEMails = new EntitySelectionListViewModel(lightweightUsers, true, e => ((Alarm)LayerHeavyweightEntity).EndServiceActions.Exists(sa => sa.ActionID == e.ID) || ((Alarm)LayerHeavyweightEntity).EmailReceivers.Contains(e.ID), e => true, false, EndEMailsChange);

			// Both flags are recomputed from the new lists using the callbacks' rules while
			// IgnoreModified is still set.
			FTPFormatEnabled = FTPUploadVideoSources.Elements.FindAll(e => e.IsSelected).Count > 0;
			EMailFormatEnabled = (EMailVideoSources.Elements.FindAll(e => e.IsSelected).Count > 0 && AlarmEndEMails.Elements.FindAll(e => e.IsSelected).Count > 0);

			IgnoreModified = false;
		}

		/// <summary>
		/// Order matters here. Formats are written first. Then the actions that CanRemove accepts,
		/// along with all receivers and e-mail sources, are removed. Finally everything is rebuilt
		/// from the current selections, so a save with nothing selected keeps only the actions
		/// CanRemove rejects.
		/// </summary>
		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			((Alarm)LayerHeavyweightEntity).EmailSubject = Subject;
			((Alarm)LayerHeavyweightEntity).EmailBody = Message;
			// When the choice is disabled, 0 is stored whatever EMailFormat holds.
			if (EMailFormatEnabled)
				switch (EMailFormat)
				{
					case 1:
						((Alarm)LayerHeavyweightEntity).EmailFormat = 0;
						break;
					case 2:
						((Alarm)LayerHeavyweightEntity).EmailFormat = 1;
						break;
					default:
						((Alarm)LayerHeavyweightEntity).EmailFormat = 0;
						break;
				}
			else
				((Alarm)LayerHeavyweightEntity).EmailFormat = 0;

			if (FTPFormatEnabled)
				switch (FTPFormat)
				{
					case 1:
						((Alarm)LayerHeavyweightEntity).FtpFormat = 0;
						break;
					case 2:
						((Alarm)LayerHeavyweightEntity).FtpFormat = 1;
						break;
					default:
						((Alarm)LayerHeavyweightEntity).FtpFormat = 0;
						break;
				}
			else
				((Alarm)LayerHeavyweightEntity).FtpFormat = 0;

			((Alarm)LayerHeavyweightEntity).StartServiceActions.RemoveAll(sa => CanRemove(sa));
			((Alarm)LayerHeavyweightEntity).EndServiceActions.RemoveAll(sa => CanRemove(sa));
			((Alarm)LayerHeavyweightEntity).EmailReceivers.Clear();
			((Alarm)LayerHeavyweightEntity).EmailVideoSources.Clear();

			// For each selected source, the last logical child of type 9905 becomes a start action
			// keyed by the source's ID. A source with no such child adds nothing.
			foreach (var availablePlcInput in FTPUploadVideoSources.Elements)
			{
				if (!availablePlcInput.IsSelected) continue;
				LightweightEntity serviceAction = null;
				foreach (LightweightEntity entry in availablePlcInput.VideoSource.GetLogicalChildren())
				{
					var type = entry.Type;
					if (type.Equals((EntityType)9905L))
						serviceAction = entry;
				}
				if (serviceAction != null)
					((Alarm)LayerHeavyweightEntity).StartServiceActions.Add(new ServiceAction(availablePlcInput.VideoSource.ID, serviceAction.ID));

			}
			// Decides below whether end receivers are stored as end actions or in EmailReceivers.
			bool anyEmailVideoSources = false;
			foreach (var eMailVideoSource in EMailVideoSources.Elements)
			{
				if (!eMailVideoSource.IsSelected) continue;
				((Alarm)LayerHeavyweightEntity).EmailVideoSources.Add(eMailVideoSource.VideoSource.ID);
				anyEmailVideoSources = true;
			}
			// Each selected start receiver becomes a start action with service ID 1053 and the
			// receiver's ID as the action.
			foreach (var startEMail in AlarmStartEMails.Elements)
			{
				if (!startEMail.IsSelected) continue;
				((Alarm)LayerHeavyweightEntity).StartServiceActions.Add(new ServiceAction(1053L, startEMail.ID));
			}
			foreach (var endEMail in AlarmEndEMails.Elements)
			{
				if (!endEMail.IsSelected) continue;

				// With at least one e-mail video source selected, end receiver 42 goes into
				// EmailReceivers. With none selected, it becomes an end action with service ID
				// 1053 and action ID 42.
				if (!anyEmailVideoSources)
					((Alarm)LayerHeavyweightEntity).EndServiceActions.Add(new ServiceAction(1053L, endEMail.ID));
				else
					((Alarm)LayerHeavyweightEntity).EmailReceivers.Add(endEMail.ID);

			}
		}

		/// <summary>
		/// True for actions the page rebuilds: those of type 9941 or a subtype, or 9905, and those whose ID no
		/// longer resolves, so dangling actions are dropped on save.
		/// </summary>
		private bool CanRemove(ServiceAction serviceaction)
		{
			// The action ID is resolved in the layer entity's installation, with one lookup for
			// each action tested.
			LightweightEntity serviceActionType = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(serviceaction.ActionID);
			if (serviceActionType == null || serviceActionType.IsEqualOrSubtypeOf((EntityType)9941L) || serviceActionType.Type.Equals((EntityType)9905L))
				return true;
			return false;
		}
	}
}
