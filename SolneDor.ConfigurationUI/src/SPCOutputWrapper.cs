/*
 * Adapts a pair of trigger entities, one DigitalOutputHigh and one DigitalOutputLow sharing an
 * output number, into a single bindable row whose values are WPF dependency properties. The list
 * overload of Convert builds rows from two entity lists. The tuple overload maps rows back through
 * ToTrigger into parallel entity lists, optionally keeping only rows flagged new or changed. Every
 * property change runs the static OnChange handler, which forwards to the row's callback and marks
 * the row changed. The callback is assigned last in each constructor, so the initial property
 * assignments neither notify nor mark the row.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class SPCOutputWrapper : DependencyObject
    {
        /// <summary>
        /// Each registered property uses OnChange as its change handler, so WPF calls it only when
        /// a set actually alters the value; the metadata default is the value seen before the first
        /// set.
        /// </summary>
        public static readonly DependencyProperty OutputNumberProperty =
            DependencyProperty.Register("OutputNumber", typeof(int), typeof(SPCOutputWrapper),
            new UIPropertyMetadata(0, OnChange));

        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(SPCOutputWrapper),
            new UIPropertyMetadata(false, OnChange));

        public static readonly DependencyProperty NameOnProperty =
            DependencyProperty.Register("NameOn", typeof(string), typeof(SPCOutputWrapper),
            new UIPropertyMetadata(string.Empty, OnChange));

        public static readonly DependencyProperty NameOffProperty =
            DependencyProperty.Register("NameOff", typeof(string), typeof(SPCOutputWrapper),
            new UIPropertyMetadata(string.Empty, OnChange));


        /// <summary>
        /// HoldTime here is a thousandth of the entities' HoldTime: the trigger constructor divides
        /// by 1000 and ToTrigger multiplies by 1000.
        /// </summary>
        public static readonly DependencyProperty HoldTimeProperty =
            DependencyProperty.Register("HoldTime", typeof(long), typeof(SPCOutputWrapper),
            new UIPropertyMetadata(0L, OnChange));

        /// <summary>
        /// _new is set when a row was created without both stored triggers; _changed is set by
        /// OnChange. Either flag lets the row pass the onlyNewOrChanged filter in the tuple
        /// Convert.
        /// </summary>
        private bool _new;
        private bool _changed;

        /// <summary>
        /// Entities this row writes into; null until loaded or until ToTrigger creates them, after
        /// which the same instances are reused.
        /// </summary>
        private DigitalOutputHigh _triggerOn;
        private DigitalOutputLow _triggerOff;
        private Action _onChangeCallback;

        #region Properties
        public int OutputNumber
        {
            get
            {
                return (int)GetValue(OutputNumberProperty);
            }
            set
            {
                SetValue(OutputNumberProperty, value);
            }
        }
        public bool Enabled
        {
            get
            {
                return (bool)GetValue(EnabledProperty);
            }
            set
            {
                SetValue(EnabledProperty, value);
            }
        }
        public string NameOn
        {
            get
            {
                return (string)GetValue(NameOnProperty);
            }
            set
            {
                SetValue(NameOnProperty, value);
            }
        }
        public string NameOff
        {
            get
            {
                return (string)GetValue(NameOffProperty);
            }
            set
            {
                SetValue(NameOffProperty, value);
            }
        }

        public long HoldTime
        {
            get
            {
                return (long)GetValue(HoldTimeProperty);
            }
            set
            {
                SetValue(HoldTimeProperty, value);
            }
        }
        #endregion
        #region Events
        #region Dependency Events

        /// <summary>
        /// The properties are registered only for SPCOutputWrapper, so the as cast yields this type
        /// for every source this handler receives.
        /// </summary>
        private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as SPCOutputWrapper).OnChange();
        }
        private void OnChange()
        {
            // Without a callback nothing is notified and the row is not marked changed, which is
            // what keeps the constructor assignments from flagging the row.
            if (this._onChangeCallback != null)
            {
                this._onChangeCallback();
                this._changed = true;
            }
        }
        #endregion
        #endregion
        #region Constructors
        /// <summary>
        /// Builds a blank row with no stored triggers, so _new is true and ToTrigger will create
        /// both entities on write-back.
        /// </summary>
        private SPCOutputWrapper(int outputNumber, Action onChange)
        {
            this._triggerOn = null;
            this._triggerOff = null;
            this._new = true;

            this.OutputNumber = outputNumber;
            this.Enabled = false;
            this.NameOn = Resource1.Configuration_SPS_Output_NameNew;
            this.NameOff = Resource1.Configuration_SPS_Output_NameNew;
            this.HoldTime = 0L;

            this._onChangeCallback = onChange;
        }

        /// <summary>
        /// Enabled and HoldTime are taken from the switch-on trigger when present, else from the
        /// switch-off trigger; a row lacking either trigger is marked new so it is written back.
        /// </summary>
        private SPCOutputWrapper(DigitalOutputHigh triggerOn, DigitalOutputLow triggerOff, Action onChange)
        {
            this._triggerOn = triggerOn;
            this._triggerOff = triggerOff;
            this._new = (triggerOn == null || triggerOff == null);

            // Convert only builds rows for numbers with at least one trigger; with both null these
            // fallback reads would throw.
            this.OutputNumber = (this._triggerOn != null) ? this._triggerOn.OutputNumber : this._triggerOff.OutputNumber;
            this.Enabled = (this._triggerOn != null) ? this._triggerOn.Enabled : this._triggerOff.Enabled;
            this.NameOn = (this._triggerOn != null) ? this._triggerOn.Name : Resource1.Configuration_SPS_Output_NameNew;
            this.NameOff = (this._triggerOff != null) ? this._triggerOff.Name : Resource1.Configuration_SPS_Output_NameNew;
            // Integer division drops the remainder: a stored 2500 shows as 2 and is written back
            // by ToTrigger as 2000.
            this.HoldTime = ((this._triggerOn != null) ? this._triggerOn.HoldTime : this._triggerOff.HoldTime) / 1000L;

            // Assigned after the property sets above so that loading values raises no callback and
            // leaves _changed false.
            this._onChangeCallback = onChange;
        }
        #endregion
        #region Methodn

        public static SPCOutputWrapper CreateNew(int outputNumber, Action onChange)
        {
            return new SPCOutputWrapper(outputNumber, onChange);
        }

        /// <summary>
        /// Produces rows for output numbers 1 through the larger list count, e.g. 3 on-triggers and
        /// 2 off-triggers give rows 1..3. Numbers above that count are never shown, and a number
        /// lacking both triggers yields no row.
        /// </summary>
        public static List<SPCOutputWrapper> Convert(List<DigitalOutputHigh> spsoons, List<DigitalOutputLow> spsooffs, Action onChange)
        {
            List<SPCOutputWrapper> spows = new List<SPCOutputWrapper>();

            // max starts at 0, so two empty lists give an empty result.
            int max = 0;
            max = (spsoons.Count > max) ? spsoons.Count : max;
            max = (spsooffs.Count > max) ? spsooffs.Count : max;

            for (int i = 1; i <= max; i++)
            {
                // Find returns the first match, so if a list holds two triggers with the same
                // number only the first is wrapped.
                DigitalOutputHigh triggerOn = spsoons.Find(delegate (DigitalOutputHigh t) { return t.OutputNumber == i; });
                DigitalOutputLow triggerOff = spsooffs.Find(delegate (DigitalOutputLow t) { return t.OutputNumber == i; });

                if (triggerOn == null && triggerOff == null)
                {
                    continue;
                }

                spows.Add(new SPCOutputWrapper(triggerOn, triggerOff, onChange));
            }

            return spows;
        }

        /// <summary>
        /// Returns two lists of equal length whose entries at the same index come from one row;
        /// with onlyNewOrChanged false every row is included.
        /// </summary>
        public static Tuple<List<DigitalOutputHigh>, List<DigitalOutputLow>> Convert(List<SPCOutputWrapper> spsows, bool onlyNewOrChanged)
        {
            List<DigitalOutputHigh> spoons = new List<DigitalOutputHigh>();
            List<DigitalOutputLow> spoffs = new List<DigitalOutputLow>();

            foreach (SPCOutputWrapper spscow in spsows)
            {
                if (!onlyNewOrChanged || (spscow._new || spscow._changed))
                {
                    // ToTrigger writes the row's current values into its own entities and returns
                    // those same instances.
                    Tuple<DigitalOutputHigh, DigitalOutputLow> cur = spscow.ToTrigger();

                    DigitalOutputHigh triggerOn = cur.Item1;
                    DigitalOutputLow triggerOff = cur.Item2;

                    spoons.Add(triggerOn);
                    spoffs.Add(triggerOff);
                }
            }
            return new Tuple<List<DigitalOutputHigh>, List<DigitalOutputLow>>(spoons, spoffs);
        }

        private Tuple<DigitalOutputHigh, DigitalOutputLow> ToTrigger()
        {
            // Missing entities are created with ID -1L and kept in the fields, so later calls
            // update them instead of creating more.
            if (this._triggerOn == null)
            {
                this._triggerOn = new DigitalOutputHigh();
                this._triggerOn.ID = -1L;
            }

            if (this._triggerOff == null)
            {
                this._triggerOff = new DigitalOutputLow();
                this._triggerOff.ID = -1L;
            }

            this._triggerOn.OutputNumber = this.OutputNumber;
            this._triggerOff.OutputNumber = this.OutputNumber;

            // Both entities receive the same OutputNumber, Enabled and HoldTime; only the names
            // differ between them.
            this._triggerOn.Enabled = this.Enabled;
            this._triggerOff.Enabled = this.Enabled;

            this._triggerOn.Name = this.NameOn;
            this._triggerOff.Name = this.NameOff;

            // For example, a row HoldTime of 3 is written to both entities as 3000.
            this._triggerOn.HoldTime = this.HoldTime * 1000L;
            this._triggerOff.HoldTime = this.HoldTime * 1000L;

            return new Tuple<DigitalOutputHigh, DigitalOutputLow>(this._triggerOn, this._triggerOff);
        }
        #endregion
    }
}
