/*
 * Wraps the active and inactive trigger of one area behind WPF dependency properties, so a page
 * can bind an enabled flag and two names to them. The first Convert pairs triggers by area number
 * and keeps the original objects inside each wrapper. The second Convert writes the bound values
 * back into those same objects and returns them. Each property change made after construction
 * calls the shared callback and marks the wrapper as changed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class AreaTriggerWrapper : DependencyObject //class needed as wrapper to keep the needed SPS-Objects alive and to provide dependencyproperties
    {
        #region fields & properties

        /// <summary>
        /// Set in OnChange only when a callback exists, and never reset here; read by
        /// Convert(List&lt;AreaTriggerWrapper&gt;, bool) to choose which wrappers to write back.
        /// </summary>
        private bool _changed;

        public int AreaNumber { get; private set; }

        /// <summary>
        /// Kept so that ToTrigger changes and returns these same instances instead of building new
        /// triggers.
        /// </summary>
        private SPCAreaActiveTrigger _active;
        private SPCAreaInactiveTrigger _inactive;

        #region dependencyproperties
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(AreaTriggerWrapper),
            new UIPropertyMetadata(false, OnChange));

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public static readonly DependencyProperty NameActivatedProperty = DependencyProperty.Register("NameActivated", typeof(String), typeof(AreaTriggerWrapper),
            new UIPropertyMetadata(String.Empty, OnChange));

        public String NameActivated
        {
            get { return (String)GetValue(NameActivatedProperty); }
            set { SetValue(NameActivatedProperty, value); }
        }

        public static readonly DependencyProperty NameDeactivatedProperty = DependencyProperty.Register("NameDeactivated", typeof(String), typeof(AreaTriggerWrapper),
            new UIPropertyMetadata(String.Empty, OnChange));

        public String NameDeactivated
        {
            get { return (String)GetValue(NameDeactivatedProperty); }
            set { SetValue(NameDeactivatedProperty, value); }
        }

        private Action _onChangeCallback;

        /// <summary>
        /// Static change handler shared by all three properties; it forwards to the instance method
        /// when the source is an AreaTriggerWrapper.
        /// </summary>
        private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            AreaTriggerWrapper obj;
            if ((obj = source as AreaTriggerWrapper) != null)
            {
                obj.OnChange();
            }
        }

        private void OnChange()
        {
            // The callback is still null while the constructor sets the initial values, so loading
            // a trigger does not mark the wrapper changed.
            if (_onChangeCallback != null)
            {
                _onChangeCallback();
                _changed = true;
            }
        }
        #endregion
        #endregion

        private AreaTriggerWrapper(SPCAreaActiveTrigger active, SPCAreaInactiveTrigger inactive, Action onChange)
        {
            _active = active;
            _inactive = inactive;

            // AreaNumber and Enabled are read from the active trigger only; the inactive trigger
            // supplies just its name.
            AreaNumber = _active.AreaNumber;
            Enabled = _active.Enabled;
            NameActivated = _active.Name;
            NameDeactivated = _inactive.Name;

            // Assigned last on purpose, so the four assignments above neither call back nor set
            // _changed.
            _onChangeCallback = onChange;
        }

        private Tuple<SPCAreaActiveTrigger, SPCAreaInactiveTrigger> ToTrigger()
        {
            // Both triggers receive the same Enabled value, so one checkbox drives the pair; the
            // names stay separate.
            _active.Enabled = Enabled;
            _active.Name = NameActivated;

            _inactive.Enabled = Enabled;
            _inactive.Name = NameDeactivated;

            return new Tuple<SPCAreaActiveTrigger, SPCAreaInactiveTrigger>(_active, _inactive);
        }

        /// <summary>
        /// Scans area numbers 1 through 64 and uses Find to take the first trigger with that area
        /// number and each of the two type codes. A wrapper is created only when both triggers
        /// exist. For example, if area 5 has only its active trigger, no wrapper is made for area
        /// 5. Areas outside 1 to 64 and duplicate triggers are never picked up.
        /// </summary>
        public static List<AreaTriggerWrapper> Convert(List<SPCAreaTrigger> ats, Action onChange)
        {
            List<AreaTriggerWrapper> atws = new List<AreaTriggerWrapper>();

            for (int i = 1; i <= 64; i++)
            {
                SPCAreaActiveTrigger activeTriggerTemp = (SPCAreaActiveTrigger)ats.Find(t => t.AreaNumber == i && (long)t.Type == 9815L);
                SPCAreaInactiveTrigger inactiveTriggerTemp = (SPCAreaInactiveTrigger)ats.Find(t => t.AreaNumber == i && (long)t.Type == 9816L);

                if (activeTriggerTemp != null && inactiveTriggerTemp != null)
                {
                    atws.Add(new AreaTriggerWrapper(activeTriggerTemp, inactiveTriggerTemp, onChange));
                }
            }

            return atws;
        }

        /// <summary>
        /// With onlyChanged false, every wrapper is written back; with true, only the marked ones
        /// are. Each selected wrapper adds two entries, active then inactive, so three changed
        /// wrappers yield six triggers.
        /// </summary>
        public static List<SPCAreaTrigger> Convert(List<AreaTriggerWrapper> atws, bool onlyChanged)
        {
            List<SPCAreaTrigger> temp = new List<SPCAreaTrigger>();

            foreach (var wrapper in atws)
            {
                if (!onlyChanged || wrapper._changed)
                {
                    var pair = wrapper.ToTrigger();

                    var active = pair.Item1;
                    var inactive = pair.Item2;

                    temp.Add(active);
                    temp.Add(inactive);
                }
            }

            return temp;
        }
    }
}
