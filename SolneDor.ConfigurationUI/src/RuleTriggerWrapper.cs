/*
 * Wraps one event trigger, or a row that has no trigger yet, behind dependency properties for
 * binding: an enabled flag, a name, the selected event group, a detector group and a delete mark.
 * Convert wraps existing triggers, and CreateNew makes empty rows. The reverse Convert writes the
 * values into the kept trigger, or into a newly created one, and returns it. Property changes made
 * after construction call the shared callback and set _changed, which the reverse Convert can
 * filter on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class RuleTriggerWrapper : DependencyObject //class needed as wrapper to keep the needed SPS-Objects alive and to provide dependencyproperties
    {
        #region fields & properties

        /// <summary>
        /// True only for wrappers built by CreateNew; it is not cleared after ToTrigger creates the
        /// trigger.
        /// </summary>
        private bool _new;
        private bool _changed;

        /// <summary>
        /// Null for new rows until the first ToTrigger call; later calls reuse the same instance.
        /// </summary>
        private SPCEventTrigger _trigger;

        #region dependencyproperties
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(RuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(String), typeof(RuleTriggerWrapper),
            new UIPropertyMetadata(String.Empty, OnChange));

        public String Name
        {
            get { return (String)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Each wrapper gets its own collection, but the collection holds the same
        /// EventGroupWrapper instances as the passed list.
        /// </summary>
        public ObservableCollection<EventGroupWrapper> EventGroups { get; private set; }

        public static readonly DependencyProperty EventGroupProperty = DependencyProperty.Register("EventGroup", typeof(EventGroupWrapper), typeof(RuleTriggerWrapper),
            new UIPropertyMetadata(null, OnChange));

        public EventGroupWrapper EventGroup
        {
            get { return (EventGroupWrapper)GetValue(EventGroupProperty); }
            set { SetValue(EventGroupProperty, value); }
        }

        public static readonly DependencyProperty DetectorGroupProperty = DependencyProperty.Register("DetectorGroup", typeof(String), typeof(RuleTriggerWrapper),
            new UIPropertyMetadata(String.Empty, OnChange));

        public String DetectorGroup
        {
            get { return (String)GetValue(DetectorGroupProperty); }
            set { SetValue(DetectorGroupProperty, value); }
        }

        /// <summary>
        /// Changing the delete mark also calls back and sets _changed;
        /// SPCRulesConfigPageViewModel.DoDelete removes rows where it is true.
        /// </summary>
        public static readonly DependencyProperty DeleteProperty = DependencyProperty.Register("Delete", typeof(bool), typeof(RuleTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));

        public bool Delete
        {
            get { return (bool)GetValue(DeleteProperty); }
            set { SetValue(DeleteProperty, value); }
        }

        private Action _onChangeCallback;

        private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as RuleTriggerWrapper).OnChange();
        }

        private void OnChange()
        {
            // The callback is assigned last in both constructors, so setting the initial values
            // does not mark the row changed.
            if (_onChangeCallback != null)
            {
                _onChangeCallback();
                _changed = true;
            }
        }
        #endregion
        #endregion

        private RuleTriggerWrapper(List<EventGroupWrapper> egws, Action onChange)
        {
            _trigger = null;

            _new = true;
            Enabled = false;
            Name = Resource1.Configuration_SPC_Rule_NameNew;
            EventGroups = new ObservableCollection<EventGroupWrapper>(egws);
            // Selects the -1 placeholder that EventGroupWrapper.Convert puts at the front of the
            // list.
            EventGroup = egws.Find(egw => egw.ID == -1);
            DetectorGroup = string.Empty;
            _onChangeCallback = onChange;
        }

        private RuleTriggerWrapper(SPCEventTrigger trigger, List<EventGroupWrapper> egws, Action onChange)
        {
            _trigger = trigger;

            _new = false;
            Enabled = _trigger.Enabled;
            Name = _trigger.Name;
            EventGroups = new ObservableCollection<EventGroupWrapper>(egws);
            // Falls back to the placeholder when the trigger's group is missing from the list. For
            // example, an EventGroupID of 7 that is not among the wrappers selects the -1 entry.
            EventGroup = (egws.Exists(egw => egw.ID == _trigger.EventGroupID)) ? egws.Find(egw => egw.ID == _trigger.EventGroupID) : egws.Find(egw => egw.ID == -1);
            DetectorGroup = _trigger.DetectorGroup;
            _onChangeCallback = onChange;
        }

        /// <summary>
        /// Creates the trigger on first use for new rows, then copies four bound values into it;
        /// Delete is not written.
        /// </summary>
        private SPCEventTrigger ToTrigger()
        {
            if (_trigger == null)
            {
                _trigger = new SPCEventTrigger();
                _trigger.ID = -1;
            }

            _trigger.Enabled = Enabled;
            _trigger.Name = Name;
            // When the placeholder is selected, this writes -1 as the group ID.
            _trigger.EventGroupID = EventGroup.ID;
            _trigger.DetectorGroup = DetectorGroup;

            return _trigger;
        }

        public static RuleTriggerWrapper CreateNew(List<EventGroupWrapper> egws, Action onChange)
        {
            return new RuleTriggerWrapper(egws, onChange);
        }

        public static List<RuleTriggerWrapper> Convert(List<SPCEventTrigger> rts, List<EventGroupWrapper> egws, Action onChange)
        {
            List<RuleTriggerWrapper> wrappers = new List<RuleTriggerWrapper>();

            foreach (SPCEventTrigger t in rts)
            {
                wrappers.Add(new RuleTriggerWrapper(t, egws, onChange));
            }

            return wrappers;
        }

        /// <summary>
        /// With onlyNewOrChanged false, every wrapper is converted; otherwise only new or changed
        /// ones are. A row that is new but untouched is still included. Rows marked Delete that are
        /// still in the list are converted as well.
        /// </summary>
        public static List<SPCEventTrigger> Convert(List<RuleTriggerWrapper> rtws, bool onlyNewOrChanged)
        {
            List<SPCEventTrigger> temp = new List<SPCEventTrigger>();

            foreach (var wrapper in rtws)
            {
                if (!onlyNewOrChanged || wrapper._new || wrapper._changed)
                {
                    temp.Add(wrapper.ToTrigger());
                }
            }

            return temp;
        }
    }

}
