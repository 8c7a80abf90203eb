/*
 * Wraps a SchneiderIntercomTrigger as a bindable object for editing in a list. The constructors
 * copy a trigger's fields into dependency properties and an event selection list, edits raise a
 * caller-supplied callback and mark the wrapper as changed, and ToTrigger copies the values back.
 * The two static Convert methods turn a trigger list into wrappers and turn wrappers back into
 * triggers, optionally keeping only the new or changed ones.
 */
namespace SolneDor.ConfigurationUI
{
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Controls;
    using SolneDor.TextResources;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public class ICXRuleTriggerWrapper : DependencyObject
    {
        /// <summary>
        /// _new marks wrappers made by CreateNew, and _changed is set by the first edit after
        /// construction; together they drive the onlyNewOrChanged filter in Convert.
        /// </summary>
        private bool _new = false;
        private bool _changed = false;

        private SchneiderIntercomTrigger _trigger = null;
        private Action _onChangeCallback = null;

        public bool Enabled { get { return (bool)GetValue(EnabledProperty); } set { SetValue(EnabledProperty, value); } }
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public string Caller { get { return (string)GetValue(CallerProperty); } set { SetValue(CallerProperty, value); } }
        public string Callee { get { return (string)GetValue(CalleeProperty); } set { SetValue(CalleeProperty, value); } }
        public bool Delete { get { return (bool)GetValue(DeleteProperty); } set { SetValue(DeleteProperty, value); } }
        public GenericListViewModel<IntercomEventType> AvailableEvents { get; private set; }

        /// <summary>
        /// Reads the Value of the selected event, or 0 when nothing is selected. The setter selects
        /// the first element whose Value matches and leaves the selection as it was when none does.
        /// </summary>
        public long SelectedEvent
        {
            get
            {
                long val = 0;
                if (AvailableEvents.SelectedItem != null)
                    val = AvailableEvents.SelectedItem.Value;
                return val;
            }
            set
            {
                foreach (var e in AvailableEvents.Elements)
                {
                    if (e.Value == value)
                    {
                        AvailableEvents.SelectedItem = e;
                        break;
                    }
                }
            }
        }

        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(ICXRuleTriggerWrapper), new UIPropertyMetadata(false, OnChange));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ICXRuleTriggerWrapper), new UIPropertyMetadata(string.Empty, OnChange));
        public static readonly DependencyProperty CallerProperty = DependencyProperty.Register("Caller", typeof(string), typeof(ICXRuleTriggerWrapper), new UIPropertyMetadata(string.Empty, OnChange));
        public static readonly DependencyProperty CalleeProperty = DependencyProperty.Register("Callee", typeof(string), typeof(ICXRuleTriggerWrapper), new UIPropertyMetadata(string.Empty, OnChange));
        public static readonly DependencyProperty DeleteProperty = DependencyProperty.Register("Delete", typeof(bool), typeof(ICXRuleTriggerWrapper), new UIPropertyMetadata(false, OnChange));

        private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as ICXRuleTriggerWrapper).OnChange();
        }

        /// <summary>
        /// _changed is set only once a callback exists, and the constructors assign the callback
        /// last, so the property and selection assignments they make do not count as edits.
        /// </summary>
        private void OnChange()
        {
            if (_onChangeCallback != null)
            {
                _onChangeCallback();
                _changed = true;
            }
        }

        /// <summary>
        /// Starts disabled, with the resource name for a new rule; this constructor chooses no
        /// event.
        /// </summary>
        private ICXRuleTriggerWrapper(Action onChange)
        {
            _trigger = null;
            _new = true;
            Enabled = false;
            Name = Resource1.Configuration_ICX_Rule_NameNew;

            this.InitAvailableEvents();
            this.AvailableEvents.SelectionChanged += obj => { this.OnChange(); };

            _onChangeCallback = onChange;
        }

        private ICXRuleTriggerWrapper(SchneiderIntercomTrigger trigger, Action onChange)
        {
            _trigger = trigger;
            _new = false;

            Enabled = _trigger.Enabled;
            Name = _trigger.Name;
            Caller = _trigger.Caller;
            Callee = _trigger.Callee;

            this.InitAvailableEvents();
            // The stored event is selected before SelectionChanged is subscribed, so loading it
            // raises no change.
            this.SelectedEvent = _trigger.EventType;
            this.AvailableEvents.SelectionChanged += obj => { this.OnChange(); };

            _onChangeCallback = onChange;
        }

        private void InitAvailableEvents()
        {
            AvailableEvents = new GenericListViewModel<IntercomEventType>();
            foreach (var val in IntercomEventType.GetAllValues())
                AvailableEvents.Elements.Add(val);
        }

        /// <summary>
        /// For a wrapper with no trigger, creates one with ID -1. Otherwise it writes into the
        /// trigger the wrapper was built from, so that object is modified in place and returned,
        /// not copied. Delete is not carried over.
        /// </summary>
        private SchneiderIntercomTrigger ToTrigger()
        {
            if (_trigger == null)
            {
                _trigger = new SchneiderIntercomTrigger();
                _trigger.ID = -1;
            }

            _trigger.Enabled = Enabled;
            _trigger.Name = Name;
            _trigger.Caller = Caller;
            _trigger.Callee = Callee;
            _trigger.EventType = SelectedEvent;

            return _trigger;
        }

        public static ICXRuleTriggerWrapper CreateNew(Action onChange)
        {
            return new ICXRuleTriggerWrapper(onChange);
        }

        public static List<ICXRuleTriggerWrapper> Convert(List<SchneiderIntercomTrigger> rts, Action onChange)
        {
            var rtws = new List<ICXRuleTriggerWrapper>();
            foreach (var rt in rts)
                rtws.Add(new ICXRuleTriggerWrapper(rt, onChange));
            return rtws;
        }

        /// <summary>
        /// With onlyNewOrChanged false, every wrapper is converted; with true, a loaded wrapper
        /// that was never edited is left out.
        /// </summary>
        public static List<SchneiderIntercomTrigger> Convert(List<ICXRuleTriggerWrapper> rtws, bool onlyNewOrChanged)
        {
            var ret = new List<SchneiderIntercomTrigger>();
            foreach (var rtw in rtws)
            {
                if (!onlyNewOrChanged || rtw._new || rtw._changed)
                    ret.Add(rtw.ToTrigger());
            }
            return ret;
        }
    }
}
