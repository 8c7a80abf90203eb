/*
 * Edits the list of ATS event triggers held as children of an ATS device. UpdateViewModel wraps
 * each ATSEventTrigger child in an ATSRuleTriggerWrapper, puts the wrappers in an observable
 * collection, and creates the Add, Add10 and Delete commands. Adding appends blank wrappers, and
 * deleting drops the wrappers whose Delete flag is set. Every wrapper property change and every
 * collection change calls OnTriggersChange, which forwards to OnPagePropertyChanged. Each wrapper
 * mirrors one trigger's fields, records whether it is new or edited, and can copy its values back
 * into an ATSEventTrigger.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System.Collections.Specialized;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class ATSRulesConfigPageViewModel : ConfigPageViewModel
    {
        #region Properties
        private ObservableCollection<ATSRuleTriggerWrapper> _triggers;
        public ObservableCollection<ATSRuleTriggerWrapper> Triggers
        {
            get
            {
                return _triggers;
            }
            private set
            {
                if (object.Equals(_triggers, value))
                    return;

                _triggers = value;
                this.RaisePropertyChanged("Triggers");
            }
        }
        /// <summary>
        /// Every wrapper receives this as its onChange callback, and the collection's
        /// CollectionChanged handler calls it too. Edits inside a row and rows being added or
        /// removed therefore both reach OnPagePropertyChanged.
        /// </summary>
        private void OnTriggersChange()
        {
            OnPagePropertyChanged(this);
        }

        private RelayCommand _add;
        public RelayCommand Add
        {
            get
            {
                return _add;
            }
            private set
            {
                if (object.Equals(_add, value))
                    return;

                _add = value;
                this.RaisePropertyChanged("Add");
            }
        }

        private RelayCommand _add10;
        public RelayCommand Add10
        {
            get
            {
                return _add10;
            }
            private set
            {
                if (object.Equals(_add10, value))
                    return;

                _add10 = value;
                this.RaisePropertyChanged("Add10");
            }
        }
        /// <summary>
        /// Each Add raises its own CollectionChanged, so Add10 calls OnTriggersChange ten times.
        /// New rows get the same callback as loaded ones. A count of 0 or less adds nothing.
        /// </summary>
        private void DoAdd(int count)
        {
            for (int i = 0; i < count; i++)
                Triggers.Add(ATSRuleTriggerWrapper.CreateNew(OnTriggersChange));
        }

        private RelayCommand _delete;
        public RelayCommand Delete
        {
            get
            {
                return _delete;
            }
            private set
            {
                if (object.Equals(_delete, value))
                    return;

                _delete = value;
                this.RaisePropertyChanged("Delete");
            }
        }
        /// <summary>
        /// Filters a copy rather than removing from Triggers directly. It then refills the same
        /// collection instance, so the CollectionChanged subscription made in UpdateViewModel stays
        /// attached. Example: rows A, B and C with only B flagged leave A and C, in that order.
        /// </summary>
        private void DoDelete()
        {
            List<ATSRuleTriggerWrapper> trigs = new List<ATSRuleTriggerWrapper>(Triggers);
            trigs.RemoveAll(t => t.Delete);
            Triggers.ClearAndAddRange(trigs);
        }
        #endregion

        #region Construction
        public ATSRulesConfigPageViewModel()
        {
            this.IgnoreModified = true;

            this.PageCaption = Resource1.Configuration_ATS_Rules;

            this.IgnoreModified = false;
        }
        #endregion

        #region ConfigPageViewModel members
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            this.IgnoreModified = true;
            
            // Keeps only the children that are ATSEventTrigger instances, in child order. Wrapping
            // them does not mark them changed, because each wrapper stores its callback only after
            // it has copied the trigger's fields.
            List<ATSRuleTriggerWrapper> initTriggers = ATSRuleTriggerWrapper.Convert(
                ((ATSDevice)base.LayerHeavyweightEntity).Children.FindAll(e => e is ATSEventTrigger).ConvertAll(e => (ATSEventTrigger)e), OnTriggersChange);
            Triggers = new ObservableCollection<ATSRuleTriggerWrapper>(initTriggers);
            // The handler is attached after the collection is filled, so the initial rows raise no
            // notification. Each load builds a new collection, so the Triggers setter always
            // raises its change.
            Triggers.CollectionChanged += (object sender, NotifyCollectionChangedEventArgs e) =>
                {
                    OnTriggersChange();
                };

            // The commands are recreated on every load, and each ignores its parameter.
            Add = new RelayCommand(obj => { DoAdd(1); });
            Add10 = new RelayCommand(obj => { DoAdd(10); });
            Delete = new RelayCommand(obj => { DoDelete(); });
            
            this.IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
        }
        #endregion
    }

    /// <summary>
    /// One editable row per trigger. Its dependency properties mirror the trigger's fields for
    /// binding, plus an EventsAll switch and a Delete mark that have no counterpart in the trigger.
    /// </summary>
    public class ATSRuleTriggerWrapper : DependencyObject
    {
        #region Dependency properties
        /// <summary>
        /// Every field property except EventsAll uses OnChange. WPF invokes the callback only when
        /// the value actually differs, so only real edits notify the page and set _changed.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register(
            "Enabled",
            typeof(bool),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }


        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            "Name",
            typeof(string),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(string.Empty, OnChange));
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }


        public static readonly DependencyProperty ZoneIDProperty = DependencyProperty.Register(
            "ZoneID",
            typeof(string),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(string.Empty, OnChange));
        public string ZoneID
        {
            get { return (string)GetValue(ZoneIDProperty); }
            set { SetValue(ZoneIDProperty, value); }
        }


        public static readonly DependencyProperty AreaIDProperty = DependencyProperty.Register(
            "AreaID",
            typeof(string),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(string.Empty, OnChange));
        public string AreaID
        {
            get { return (string)GetValue(AreaIDProperty); }
            set { SetValue(AreaIDProperty, value); }
        }


        public static readonly DependencyProperty EventsAlarmProperty = DependencyProperty.Register(
            "EventsAlarm",
            typeof(bool),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));
        public bool EventsAlarm
        {
            get { return (bool)GetValue(EventsAlarmProperty); }
            set { SetValue(EventsAlarmProperty, value); }
        }


        public static readonly DependencyProperty EventsTamperedProperty = DependencyProperty.Register(
            "EventsTampered",
            typeof(bool),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));
        public bool EventsTampered
        {
            get { return (bool)GetValue(EventsTamperedProperty); }
            set { SetValue(EventsTamperedProperty, value); }
        }


        public static readonly DependencyProperty EventsArmedProperty = DependencyProperty.Register(
            "EventsArmed",
            typeof(bool),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));
        public bool EventsArmed
        {
            get { return (bool)GetValue(EventsArmedProperty); }
            set { SetValue(EventsArmedProperty, value); }
        }


        public static readonly DependencyProperty EventsDisarmedProperty = DependencyProperty.Register(
            "EventsDisarmed",
            typeof(bool),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));
        public bool EventsDisarmed
        {
            get { return (bool)GetValue(EventsDisarmedProperty); }
            set { SetValue(EventsDisarmedProperty, value); }
        }


        public static readonly DependencyProperty EventsMaskProperty = DependencyProperty.Register(
            "EventsMask",
            typeof(bool),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));
        public bool EventsMask
        {
            get { return (bool)GetValue(EventsMaskProperty); }
            set { SetValue(EventsMaskProperty, value); }
        }


        public static readonly DependencyProperty EventsExcludedProperty = DependencyProperty.Register(
            "EventsExcluded",
            typeof(bool),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));
        public bool EventsExcluded
        {
            get { return (bool)GetValue(EventsExcludedProperty); }
            set { SetValue(EventsExcludedProperty, value); }
        }


        public static readonly DependencyProperty EventsArmForcedProperty = DependencyProperty.Register(
            "EventsArmForced",
            typeof(bool),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));
        public bool EventsArmForced
        {
            get { return (bool)GetValue(EventsArmForcedProperty); }
            set { SetValue(EventsArmForcedProperty, value); }
        }


        /// <summary>
        /// EventsAll is neither loaded from the trigger nor written back to it. It starts false on
        /// every wrapper and only drives the seven event flags.
        /// </summary>
        public static readonly DependencyProperty EventsAllProperty = DependencyProperty.Register(
            "EventsAll",
            typeof(bool),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(false, OnEventsAllChange));
        public bool EventsAll
        {
            get { return (bool)GetValue(EventsAllProperty); }
            set { SetValue(EventsAllProperty, value); }
        }
        private static void OnEventsAllChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ATSRuleTriggerWrapper trig = source as ATSRuleTriggerWrapper;
            if (trig != null)
                trig.OnEventsAllChange();
        }
        private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ATSRuleTriggerWrapper trig = source as ATSRuleTriggerWrapper;
            if (trig != null)
                trig.OnChange();
        }
        /// <summary>
        /// Copies EventsAll into all seven event flags, and each flag that actually changes fires
        /// OnChange. Example: switching EventsAll on for a row with two flags already set gives
        /// five notifications. Clearing one flag afterwards does not reset EventsAll.
        /// </summary>
        private void OnEventsAllChange()
        {
            this.EventsAlarm = this.EventsAll;
            this.EventsTampered = this.EventsAll;
            this.EventsArmed = this.EventsAll;
            this.EventsDisarmed = this.EventsAll;
            this.EventsMask = this.EventsAll;
            this.EventsExcluded = this.EventsAll;
            this.EventsArmForced = this.EventsAll;
        }


        /// <summary>
        /// This is only a mark read by DoDelete. Toggling it still goes through OnChange, so it
        /// also sets _changed.
        /// </summary>
        public static readonly DependencyProperty DeleteProperty = DependencyProperty.Register(
            "Delete",
            typeof(bool),
            typeof(ATSRuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));
        public bool Delete
        {
            get { return (bool)GetValue(DeleteProperty); }
            set { SetValue(DeleteProperty, value); }
        }
        #endregion

        #region Members
        /// <summary>
        /// _new is true for rows made by CreateNew, and _changed becomes true after the first
        /// notified edit. The Convert overload that takes onlyNewOrChanged selects rows by these
        /// two fields. _trigger stays null for a new row until ToTrigger creates it.
        /// </summary>
        private bool _new;
        private bool _changed;
        private ATSEventTrigger _trigger;
        private System.Action _onChangeCallback;
        /// <summary>
        /// The defaults are assigned before _onChangeCallback is stored. The Name assignment, which
        /// does change the value, therefore finds no callback and leaves _changed false.
        /// </summary>
        private ATSRuleTriggerWrapper(System.Action onChange)
        {
            this._trigger = null;

            this._new = true;

            this.Enabled = false;
            this.Name = Resource1.Configuration_ATS_Rule_NameNew;
            this.ZoneID = string.Empty;
            this.AreaID = string.Empty;
            this.EventsAlarm = false;
            this.EventsTampered = false;
            this.EventsArmed = false;
            this.EventsDisarmed = false;
            this.EventsMask = false;
            this.EventsExcluded = false;
            this.EventsArmForced = false;

            this._onChangeCallback = onChange;
        }

        /// <summary>
        /// Same order as the other constructor: the trigger's values are copied while there is no
        /// callback yet, so a freshly loaded row counts as unchanged. A null trigger throws here.
        /// </summary>
        private ATSRuleTriggerWrapper(ATSEventTrigger trigger, System.Action onChange)
        {
            this._trigger = trigger;

            this._new = false;

            this.Enabled = this._trigger.Enabled;
            this.Name = this._trigger.Name;
            this.ZoneID = this._trigger.ZoneID;
            this.AreaID = this._trigger.AreaID;
            this.EventsAlarm = this._trigger.EventsAlarm;
            this.EventsTampered = this._trigger.EventsTampered;
            this.EventsArmed = this._trigger.EventsArmed;
            this.EventsDisarmed = this._trigger.EventsDisarmed;
            this.EventsMask = this._trigger.EventsMask;
            this.EventsExcluded = this._trigger.EventsExcluded;
            this.EventsArmForced = this._trigger.EventsArmForced;

            this._onChangeCallback = onChange;
        }

        /// <summary>
        /// Writes the current values into the wrapped trigger in place and returns that object. A
        /// new row gets a fresh ATSEventTrigger with ID -1 on the first call, and later calls reuse
        /// the same object.
        /// </summary>
        private ATSEventTrigger ToTrigger()
        {
            if (this._trigger == null)
            {
                this._trigger = new ATSEventTrigger();
                this._trigger.ID = -1;
            }

            this._trigger.Enabled = Enabled;
            this._trigger.Name = Name;
            this._trigger.ZoneID = ZoneID;
            this._trigger.AreaID = AreaID;
            this._trigger.EventsAlarm = EventsAlarm;
            this._trigger.EventsTampered = EventsTampered;
            this._trigger.EventsArmed = EventsArmed;
            this._trigger.EventsDisarmed = EventsDisarmed;
            this._trigger.EventsMask = EventsMask;
            this._trigger.EventsExcluded = EventsExcluded;
            this._trigger.EventsArmForced = EventsArmForced;

            return this._trigger;
        }
        #endregion

        /// <summary>
        /// _changed is set only when a callback exists, so edits never mark a wrapper built with a
        /// null callback.
        /// </summary>
        private void OnChange()
        {
            if (this._onChangeCallback != null)
            {
                this._onChangeCallback();
                this._changed = true;
            }
        }

        #region Upper layer
        public static ATSRuleTriggerWrapper CreateNew(System.Action onChange)
        {
            return new ATSRuleTriggerWrapper(onChange);
        }

        /// <summary>
        /// Wraps the triggers in list order and gives every wrapper the same callback.
        /// </summary>
        public static List<ATSRuleTriggerWrapper> Convert(List<ATSEventTrigger> rts, System.Action onChange)
        {
            List<ATSRuleTriggerWrapper> ret = new List<ATSRuleTriggerWrapper>();
            foreach (ATSEventTrigger et in rts)
            {
                ret.Add(new ATSRuleTriggerWrapper(et, onChange));
            }

            return ret;
        }

        /// <summary>
        /// With onlyNewOrChanged false, every wrapper is converted; with true, only new or edited
        /// ones are. Example: one untouched loaded row, one edited loaded row and one CreateNew row
        /// give two triggers. Each conversion also updates the wrapped trigger object.
        /// </summary>
        public static List<ATSEventTrigger> Convert(List<ATSRuleTriggerWrapper> rtws, bool onlyNewOrChanged)
        {
            List<ATSEventTrigger> ret = new List<ATSEventTrigger>();
            foreach (ATSRuleTriggerWrapper rtw in rtws)
            {
                if (!onlyNewOrChanged || rtw._new || rtw._changed)
                    ret.Add(rtw.ToTrigger());
            }

            return ret;
        }
        #endregion
    }
}
