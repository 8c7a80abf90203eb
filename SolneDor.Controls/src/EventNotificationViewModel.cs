/*
 * Wraps one EventNotificationDetail as a bindable row, resolving its event type text and its
 * action and service entities once in the constructor. ReportOnly, SNMP, Action, DeadTimeEnabled
 * and DeadTime are dependency properties that use OnChange as their change callback, and adding or
 * removing entries in EMailIDs or ProfileIDs calls the same handler. OnChange() rebuilds the
 * Features summary from the current settings and then invokes the callback passed to the
 * constructor.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
	public class EventNotificationViewModel : AbstractViewModel
	{
		#region Variables

		/// <summary>
		/// Assigned as the last step of the constructor, so it is still null, and not invoked,
		/// while the initial values are filled in.
		/// </summary>
		private System.Action OnChangeCallback;

		#endregion

		#region Properties

		public EventNotificationDetail EventNotificationDetail { get; private set; }
		/// <summary>
		/// These read through to the wrapped detail on every access instead of copying values.
		/// </summary>
		public string NotificationLevel { get { return EventNotificationDetail.NotificationLevel; } }
		public long EventType { get { return EventNotificationDetail.EventType; } }

		#region ReportOnly

		public static readonly DependencyProperty ReportOnlyProperty
			= DependencyProperty.Register("ReportOnly", typeof(bool), typeof(EventNotificationViewModel), new UIPropertyMetadata(false, OnChange));
		public bool ReportOnly
		{
			get { return (bool)GetValue(ReportOnlyProperty); }
			set { SetValue(ReportOnlyProperty, value); }
		}

		#endregion

		#region SNMP

		public static readonly DependencyProperty SNMPProperty
			= DependencyProperty.Register("SNMP", typeof(bool), typeof(EventNotificationViewModel), new UIPropertyMetadata(false, OnChange));
		public bool SNMP
		{
			get { return (bool)GetValue(SNMPProperty); }
			set { SetValue(SNMPProperty, value); }
		}

		#endregion

		#region Action

		/// <summary>
		/// Item1 holds the action entity and Item2 the service entity. The default tuple holds two
		/// nulls, which OnChange() treats as no action.
		/// </summary>
		public static readonly DependencyProperty ActionProperty
			= DependencyProperty.Register("Action", typeof(System.Tuple<LightweightEntity,LightweightEntity>),
			typeof(EventNotificationViewModel), new UIPropertyMetadata(new System.Tuple<LightweightEntity, LightweightEntity>(null,null), OnChange));
		public System.Tuple<LightweightEntity, LightweightEntity> Action
		{
			get { return (System.Tuple<LightweightEntity, LightweightEntity>)GetValue(ActionProperty); }
			set { SetValue(ActionProperty, value); }
		}

		#endregion

		#region DeadTime

		public static readonly DependencyProperty DeadTimeEnabledProperty
			= DependencyProperty.Register("DeadTimeEnabled", typeof(bool), typeof(EventNotificationViewModel), new UIPropertyMetadata(true, OnChange));
		public bool DeadTimeEnabled
		{
			get { return (bool)GetValue(DeadTimeEnabledProperty); }
			set { SetValue(DeadTimeEnabledProperty, value); }
		}

		public static readonly DependencyProperty DeadTimeProperty
			= DependencyProperty.Register("DeadTime", typeof(long), typeof(EventNotificationViewModel), new UIPropertyMetadata(0L, OnChange));
		public long DeadTime
		{
			get { return (long)GetValue(DeadTimeProperty); }
			set { SetValue(DeadTimeProperty, value); }
		}

		#endregion

		#region OnEMail

		public ObservableCollection<long> EMailIDs { get; private set; }

		/// <summary>
		/// Calls the same two-argument OnChange that the dependency properties register as their
		/// change callback, passing default event args.
		/// </summary>
		private void EMailIDsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnChange(this, default(DependencyPropertyChangedEventArgs));
		}

		#endregion

		#region AccountID

		public ObservableCollection<long> ProfileIDs { get; private set; }

		private void ProfileIDsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnChange(this, default(DependencyPropertyChangedEventArgs));
		}

		#endregion

		#region Feature

		/// <summary>
		/// Registered without a change callback, so writing it from OnChange() does not trigger
		/// OnChange() again.
		/// </summary>
		public static readonly DependencyProperty FeaturesProperty
			= DependencyProperty.Register("Features", typeof(string), typeof(EventNotificationViewModel), new UIPropertyMetadata(string.Empty));
		public string Features
		{
			get { return (string)GetValue(FeaturesProperty); }
			set { SetValue(FeaturesProperty, value); }
		} 

		#endregion

		#endregion

		#region Constructors

		public EventNotificationViewModel(System.Guid installationID, EventNotificationDetail eventnotificationdetail, System.Action onChange)
		{
			EventNotificationDetail = eventnotificationdetail;

			// If no text resource matches the event type, the number itself is used; for example,
			// EventType 42 with no matching entry gives "42".
			string text = string.Empty;
			TextResourceHelper.TryGetValueForPrefixWithNumber(
				"SystemNotification_EventType_",
				eventnotificationdetail.EventType,
				out text);
			if (text == null || text.Equals(string.Empty))
				text = System.String.Format("{0}", eventnotificationdetail.EventType);
			Text = text;
			ReportOnly = eventnotificationdetail.EmailAccumulation;
			SNMP = eventnotificationdetail.SNMP;
			// Both IDs from the detail's Action are resolved through the installation's
			// EntityAgent and stored together as one tuple.
			LightweightEntity action = InstallationManager.GetInstance().GetInstallation(installationID)
				.EntityAgent.GetLightweightEntity(eventnotificationdetail.Action.ActionID);
			LightweightEntity service = InstallationManager.GetInstance().GetInstallation(installationID)
				.EntityAgent.GetLightweightEntity(eventnotificationdetail.Action.ServiceID);
			Action = new System.Tuple<LightweightEntity, LightweightEntity>(action, service);
			DeadTime = eventnotificationdetail.DeadTime;
			// The handlers are attached before the initial IDs are added, so filling the
			// collections already runs the change handler.
			EMailIDs = new ObservableCollection<long>();
			EMailIDs.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(EMailIDsChanged);
			EMailIDs.AddRange(eventnotificationdetail.EmailListIDs);
			ProfileIDs = new ObservableCollection<long>();
			ProfileIDs.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ProfileIDsChanged);
			ProfileIDs.AddRange(eventnotificationdetail.UserIDsForClientNotificationPanel);

			// Event type 707 always gets DeadTime 3600000 and DeadTimeEnabled false, which
			// overrides the detail's value, so OnChange() leaves DeadTime out of Features.
			if (eventnotificationdetail.EventType == 707)
			{
				DeadTime = 3600000;
				DeadTimeEnabled = false;
			}

			IsSelected = false;

			OnChangeCallback = onChange;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Appends feature labels in the fixed order Action, DeadTime, EMail, Profile, with ", "
		/// only before labels after the first. Example: no action, DeadTime 500 enabled, two e-mail
		/// IDs and no profiles gives the DeadTime and EMail labels joined by ", ". The null checks
		/// on the collections cover calls made before the constructor creates them.
		/// </summary>
		protected override void OnChange()
		{
			string features = string.Empty;
			string SPL = ", ";

			if(null != this.Action && null != this.Action.Item1 && null != this.Action.Item2)
			{
				features += features.Equals(string.Empty) ? "" : SPL;
				features += Resource1.Configuration_EventManager_Feature_Action;
			}
			if (DeadTime > 0 && DeadTimeEnabled)
			{
				features += features.Equals(string.Empty) ? "" : SPL;
				features += Resource1.Configuration_EventManager_Feature_DeadTime;
			}
			if (null != this.EMailIDs && this.EMailIDs.Count > 0)
			{
				features += features.Equals(string.Empty) ? "" : SPL;
				features += Resource1.Configuration_EventManager_Feature_EMail;
			}
			if (null != this.ProfileIDs && this.ProfileIDs.Count > 0)
			{
				features += features.Equals(string.Empty) ? "" : SPL;
				features += Resource1.Configuration_EventManager_Feature_Profile;
			}
			this.Features = features;

			if (null != OnChangeCallback)
				OnChangeCallback.Invoke();
		}


		#endregion
	}
}
