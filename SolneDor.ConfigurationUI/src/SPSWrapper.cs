/*
 * Wraps pairs of SPS on and off trigger entities as WPF dependency objects so configuration
 * screens can bind to them, in two matching classes for inputs and outputs. One Convert overload
 * in each class pairs stored on and off triggers by number into wrappers. The other overload
 * writes wrappers back as parallel on and off lists. Wrappers hold times in seconds and entities
 * hold them in milliseconds. Once a wrapper's callback is attached, every property change runs it
 * and marks the wrapper changed, which lets the write-back skip untouched wrappers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using SolneDor.BusinessLogic.HeavyweightEntities;

using SolneDor.Base;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using SolneDor.Controls;
using System.Linq;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// One editable input with its number, enabled flag, on and off names and icons, dead time and
    /// delete mark, mapped onto an SPSInputOn and SPSInputOff pair.
    /// </summary>
    public class SPSInputWrapper : DependencyObject
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SPSInputWrapper));

        /// <summary>
        /// Every property registers the same OnChange handler, so any edit reaches the callback;
        /// WPF raises it only when the new value differs from the old one, so re-setting an equal
        /// value does not mark the wrapper changed.
        /// </summary>
        public static readonly DependencyProperty InputNumberProperty = DependencyProperty.Register("InputNumber", typeof(int), typeof(SPSInputWrapper), new UIPropertyMetadata(0, OnChange));
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(SPSInputWrapper), new UIPropertyMetadata(false, OnChange));
        public static readonly DependencyProperty NameOnProperty = DependencyProperty.Register("NameOn", typeof(string), typeof(SPSInputWrapper), new UIPropertyMetadata(string.Empty, OnChange));
        public static readonly DependencyProperty SymbolOnProperty = DependencyProperty.Register("SymbolOn", typeof(ImageIdentifier), typeof(SPSInputWrapper), new UIPropertyMetadata(ImageIdentifier.Empty, OnChange));
        public static readonly DependencyProperty NameOffProperty = DependencyProperty.Register("NameOff", typeof(string), typeof(SPSInputWrapper), new UIPropertyMetadata(string.Empty, OnChange));
        public static readonly DependencyProperty SymbolOffProperty = DependencyProperty.Register("SymbolOff", typeof(ImageIdentifier), typeof(SPSInputWrapper), new UIPropertyMetadata(ImageIdentifier.Empty, OnChange));
        public static readonly DependencyProperty DeadTimeProperty = DependencyProperty.Register("DeadTime", typeof(long), typeof(SPSInputWrapper), new UIPropertyMetadata(0L, OnChange));
        public static readonly DependencyProperty DeleteProperty = DependencyProperty.Register("Delete", typeof(bool), typeof(SPSInputWrapper), new UIPropertyMetadata(false, OnChange));

        /// <summary>
        /// Built on first access: first the images listed by the CustomMediaInfo entity with ID
        /// 1067 in the configuration installation, then the compiled button blobs, all at size 16;
        /// the list belongs to each instance, and both constructors reach it when they pick the
        /// symbols, so every wrapper loads its own copy.
        /// </summary>
        public ObservableCollection<ImageIdentifier> CustomIcons
        {
            get
            {
                if (_customIconsProperty == null)
                {
                    _customIconsProperty = new ObservableCollection<ImageIdentifier>();
                    var result = ((BusinessLogic.IEntityRepository)BusinessLogic.InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent).GetHeavyweightEntityByID<BusinessLogic.HeavyweightEntities.CustomMediaInfo>(1067L, null);
                    // If the lookup fails or finds no entity, the list holds only the compiled
                    // symbols.
                    if (result.Result == SolneDor.Base.Error.OK && result.ReturnValue != null)
                    {
                        var cml = new List<BusinessLogic.HeavyweightEntities.CustomMediaEntry>(result.ReturnValue.Images);
                        _customIconsProperty.AddRange(cml.ConvertAll(i => { return new ImageIdentifier(ApplicationViewModel.ViewModel.ConfigModeInstallationID, i.BlobID, i.Name, 16); }));
                    }

                    // add compiled symbols after loading defined from the server
                    _customIconsProperty.AddRange(ConstantUiBlobIDs.ButtonIDs.ConvertAll(i => { return new ImageIdentifier(ApplicationViewModel.ViewModel.ConfigModeInstallationID, i, string.Empty, 16); }));
                }
                return _customIconsProperty;
            }
        }
        /// <summary>
        /// Stays null until the getter first runs.
        /// </summary>
        private ObservableCollection<ImageIdentifier> _customIconsProperty = null;

        public int InputNumber
        {
            get { return (int)GetValue(InputNumberProperty); }
            set
            {
                SetValue(InputNumberProperty, value);
            }
        }

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set
            {
                SetValue(EnabledProperty, value);
            }
        }

        public string NameOn
        {
            get { return (string)GetValue(NameOnProperty); }
            set
            {
                SetValue(NameOnProperty, value);
            }
        }

        public ImageIdentifier SymbolOn
        {
            get { return (ImageIdentifier)GetValue(SymbolOnProperty); }
            set
            {
                SetValue(SymbolOnProperty, value);
            }
        }

        public string NameOff
        {
            get { return (string)GetValue(NameOffProperty); }
            set
            {
                SetValue(NameOffProperty, value);
            }
        }

        public ImageIdentifier SymbolOff
        {
            get { return (ImageIdentifier)GetValue(SymbolOffProperty); }
            set
            {
                SetValue(SymbolOffProperty, value);
            }
        }

        public long DeadTime
        {
            get { return (long)GetValue(DeadTimeProperty); }
            set
            {
                SetValue(DeadTimeProperty, value);
            }
        }

        public bool Delete
        {
            get { return (bool)GetValue(DeleteProperty); }
            set
            {
                SetValue(DeleteProperty, value);
            }
        }

        /// <summary>
        /// Fixed by the constructor; unlike the dependency properties it raises no change and does
        /// not mark the wrapper changed.
        /// </summary>
        public bool DeleteEnabled { get; private set; }

        /// <summary>
        /// True only for wrappers made by CreateNew, so write-back with onlyNewOrChanged still
        /// includes them.
        /// </summary>
        private bool _new = true;

        /// <summary>
        /// Set only by OnChange after the callback is attached and never cleared in this class, so
        /// once edited a wrapper stays in every later filtered write-back.
        /// </summary>
        private bool _changed = false;

        /// <summary>
        /// Holds the entity the wrapper was loaded from, or the one ToTrigger creates; ToTrigger
        /// updates this same object in place.
        /// </summary>
        private BusinessLogic.HeavyweightEntities.SPSInputOn _triggerOn = null;

        private BusinessLogic.HeavyweightEntities.SPSInputOff _triggerOff = null;

        private Action _onChangeCallback;

        /// <summary>
        /// Static bridge from the dependency property system to the instance handler.
        /// </summary>
        private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as SPSInputWrapper).OnChange();
        }

        /// <summary>
        /// The null check matters during construction: both constructors assign the callback last,
        /// so their initial property values neither call it nor set _changed; a loaded wrapper
        /// therefore starts unchanged.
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
        /// Defaults for a new input: it starts disabled, the on and off names both get the
        /// new-input text, the icons come from media IDs 81 and 82, and the dead time is 1 second;
        /// the trigger fields stay null so ToTrigger creates the entities.
        /// </summary>
        private SPSInputWrapper(int inputNumber, bool deleteEnabled, Action onChange)
        {
            _triggerOn = null;
            _triggerOff = null;

            _new = true;

            this.InputNumber = inputNumber;
            this.Enabled = false;
            this.NameOn = Resource1.Configuration_SPS_Input_NameNew;
            this.SymbolOn = CustomIcons.Find(i => i.MediaID == 81);
            this.NameOff = Resource1.Configuration_SPS_Input_NameNew;
            this.SymbolOff = CustomIcons.Find(i => i.MediaID == 82);
            this.DeadTime = 1;

            this.DeleteEnabled = deleteEnabled;

            _onChangeCallback = onChange;
        }

        /// <summary>
        /// Number, enabled flag and dead time come from the on trigger only; the off trigger
        /// supplies just its name and icon.
        /// </summary>
        private SPSInputWrapper(SPSInputOn triggerOn, SPSInputOff triggerOff, bool deleteEnabled, Action onChange)
        {
            _triggerOn = triggerOn;
            _triggerOff = triggerOff;

            _new = false;

            this.InputNumber = _triggerOn.InputNumber;
            this.Enabled = _triggerOn.Enabled;
            this.NameOn = _triggerOn.Name;
            this.SymbolOn = CustomIcons.Find(i => i.MediaID == _triggerOn.MediaID);
            this.NameOff = _triggerOff.Name;
            this.SymbolOff = CustomIcons.Find(i => i.MediaID == _triggerOff.MediaID);
            // Milliseconds to whole seconds by integer division; a stored 2500 shows as 2 and is
            // written back by ToTrigger as 2000.
            this.DeadTime = _triggerOn.DeadTime / 1000;

            this.DeleteEnabled = deleteEnabled;

            _onChangeCallback = onChange;
        }

        /// <summary>
        /// On first call for a new wrapper it creates both entities with ID -1, then copies the
        /// current values onto both; later calls return the same objects, so lists from an earlier
        /// write-back see the newer values.
        /// </summary>
        private Tuple<SPSInputOn, SPSInputOff> ToTrigger()
        {
            if (_triggerOn == null)
            {
                _triggerOn = new SPSInputOn() { ID = -1 };
            }
            if (_triggerOff == null)
            {
                _triggerOff = new SPSInputOff() { ID = -1 };
            }

            _triggerOn.InputNumber = this.InputNumber;
            _triggerOn.Enabled = this.Enabled;
            _triggerOn.Name = this.NameOn;
            // Seconds back to milliseconds, e.g. 3 becomes 3000; both triggers get the same dead
            // time.
            _triggerOn.DeadTime = this.DeadTime * 1000;
            // With no symbol chosen the entity keeps whatever MediaID it already had.
            if (this.SymbolOn != null)
            {
                _triggerOn.MediaID = this.SymbolOn.MediaID;
            }

            _triggerOff.InputNumber = this.InputNumber;
            _triggerOff.Enabled = this.Enabled;
            _triggerOff.Name = this.NameOff;
            _triggerOff.DeadTime = this.DeadTime * 1000;
            if (this.SymbolOff != null)
            {
                _triggerOff.MediaID = this.SymbolOff.MediaID;
            }

            return new Tuple<SPSInputOn, SPSInputOff>(_triggerOn, _triggerOff);
        }

        /// <summary>
        /// The only public way to build a wrapper for an input not yet stored; the constructors
        /// stay private.
        /// </summary>
        public static SPSInputWrapper CreateNew(int inputNumber, bool deleteEnabled, Action onChange)
        {
            return new SPSInputWrapper(inputNumber, deleteEnabled, onChange);
        }

        /// <summary>
        /// Scans every number from 1 to the highest input number found in either list, so empty
        /// lists give max 0 and an empty result, and numbers of 0 or below are never visited.
        /// </summary>
        public static List<SPSInputWrapper> Convert(List<SPSInputOn> spsions, List<SPSInputOff> spsioffs, bool deleteEnabled, Action onChange)
        {
            var spsiws = new List<SPSInputWrapper>();

            var max = 0;
            max = spsions.Count > 0 ? Math.Max(max, spsions.Max(t => t.InputNumber)) : max;
            max = spsioffs.Count > 0 ? Math.Max(max, spsioffs.Max(t => t.InputNumber)) : max;

            // Input numbers are taken to run from 1 to the highest stored input number. Example:
            // three on triggers numbered 1, 2 and 5 give max 5, so input 5 is looked at too.
            for (int i = 1; i <= max; i++)
            {
                // Find returns the first match, so with duplicate numbers only the first trigger
                // of each kind is used.
                var triggerOn = spsions.Find(t => t.InputNumber == i);
                var triggerOff = spsioffs.Find(t => t.InputNumber == i);

                // A number becomes a wrapper only when both kinds exist: with on triggers 1, 2, 5
                // and off triggers 1, 2, wrappers are made for 1 and 2, and 3, 4 and 5 are logged.
                if (triggerOn != null && triggerOff != null)
                {
                    spsiws.Add(new SPSInputWrapper(triggerOn, triggerOff, deleteEnabled, onChange));
                }
                else
                {
                    Log.Info("Convert", "Inconsistent data, not all triggers for output " + i + " exist");
                }
            }

            return spsiws;
        }

        /// <summary>
        /// The result holds two parallel lists in which index k of each belongs to the same
        /// wrapper, in the order of the input list.
        /// </summary>
        public static Tuple<List<SPSInputOn>, List<SPSInputOff>> Convert(List<SPSInputWrapper> spsiws, bool onlyNewOrChanged)
        {
            var spsions = new List<SPSInputOn>();
            var spsioffs = new List<SPSInputOff>();

            foreach (var spsiw in spsiws)
            {
                // With onlyNewOrChanged false every wrapper is written; with true, loaded wrappers
                // that were never edited are left out.
                if (!onlyNewOrChanged || spsiw._new || spsiw._changed)
                {
                    var triggers = spsiw.ToTrigger();
                    var on = triggers.Item1;
                    var off = triggers.Item2;

                    spsions.Add(on);
                    spsioffs.Add(off);
                }
            }

            return new Tuple<List<SPSInputOn>, List<SPSInputOff>>(spsions, spsioffs);
        }
    }

    /// <summary>
    /// Same pattern as the input wrapper for one output, with a hold time and no icons.
    /// </summary>
    public class SPSOutputWrapper : DependencyObject
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SPSOutputWrapper));

        public static readonly DependencyProperty OutputNumberProperty = DependencyProperty.Register("OutputNumber", typeof(int), typeof(SPSOutputWrapper), new UIPropertyMetadata(0, OnChange));
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(SPSOutputWrapper), new UIPropertyMetadata(false, OnChange));
        public static readonly DependencyProperty NameOnProperty = DependencyProperty.Register("NameOn", typeof(string), typeof(SPSOutputWrapper), new UIPropertyMetadata(string.Empty, OnChange));
        public static readonly DependencyProperty NameOffProperty = DependencyProperty.Register("NameOff", typeof(string), typeof(SPSOutputWrapper), new UIPropertyMetadata(string.Empty, OnChange));
        /// <summary>
        /// Shown in seconds; the entities store it in milliseconds.
        /// </summary>
        public static readonly DependencyProperty HoldTimeProperty = DependencyProperty.Register("HoldTime", typeof(long), typeof(SPSOutputWrapper), new UIPropertyMetadata(0L, OnChange));
        public static readonly DependencyProperty DeleteProperty = DependencyProperty.Register("Delete", typeof(bool), typeof(SPSOutputWrapper), new UIPropertyMetadata(false, OnChange));

        public int OutputNumber
        {
            get { return (int)GetValue(OutputNumberProperty); }
            set
            {
                SetValue(OutputNumberProperty, value);
            }
        }

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set
            {
                SetValue(EnabledProperty, value);
            }
        }

        public string NameOn
        {
            get { return (string)GetValue(NameOnProperty); }
            set
            {
                SetValue(NameOnProperty, value);
            }
        }

        public string NameOff
        {
            get { return (string)GetValue(NameOffProperty); }
            set
            {
                SetValue(NameOffProperty, value);
            }
        }

        public long HoldTime
        {
            get { return (long)GetValue(HoldTimeProperty); }
            set
            {
                SetValue(HoldTimeProperty, value);
            }
        }

        public bool Delete
        {
            get { return (bool)GetValue(DeleteProperty); }
            set
            {
                SetValue(DeleteProperty, value);
            }
        }

        public bool DeleteEnabled { get; private set; }

        private bool _new = true;

        private bool _changed = false;

        private BusinessLogic.HeavyweightEntities.SPSOutputOn _triggerOn = null;

        private BusinessLogic.HeavyweightEntities.SPSOutputOff _triggerOff = null;

        private Action _onChangeCallback;

        private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as SPSOutputWrapper).OnChange();
        }

        private void OnChange()
        {
            if (_onChangeCallback != null)
            {
                _onChangeCallback();
                _changed = true;
            }
        }

        /// <summary>
        /// Defaults for a new output: it starts disabled, the on and off names both get the
        /// new-output text and the hold time is 0; the entities are created later by ToTrigger.
        /// </summary>
        private SPSOutputWrapper(int outputNumber, bool deleteEnabled, Action onChange)
        {
            _triggerOn = null;
            _triggerOff = null;

            _new = true;

            this.OutputNumber = outputNumber;
            this.Enabled = false;
            this.NameOn = Resource1.Configuration_SPS_Output_NameNew;
            this.NameOff = Resource1.Configuration_SPS_Output_NameNew;
            this.HoldTime = 0;

            this.DeleteEnabled = deleteEnabled;

            _onChangeCallback = onChange;
        }

        /// <summary>
        /// As with inputs, number, enabled flag and hold time come from the on trigger and the off
        /// trigger supplies only its name.
        /// </summary>
        private SPSOutputWrapper(SPSOutputOn triggerOn, SPSOutputOff triggerOff, bool deleteEnabled, Action onChange)
        {
            _triggerOn = triggerOn;
            _triggerOff = triggerOff;

            _new = false;

            this.OutputNumber = _triggerOn.OutputNumber;
            this.Enabled = _triggerOn.Enabled;
            this.NameOn = _triggerOn.Name;
            this.NameOff = _triggerOff.Name;
            // Integer division, so 1500 milliseconds shows as 1 second.
            this.HoldTime = _triggerOn.HoldTime / 1000;

            this.DeleteEnabled = deleteEnabled;

            _onChangeCallback = onChange;
        }

        /// <summary>
        /// Creates entities with ID -1 on first use and then overwrites both with the same values;
        /// repeated calls return the same two objects.
        /// </summary>
        private Tuple<SPSOutputOn, SPSOutputOff> ToTrigger()
        {
            if (_triggerOn == null)
            {
                _triggerOn = new SPSOutputOn() { ID = -1 };
            }
            if (_triggerOff == null)
            {
                _triggerOff = new SPSOutputOff() { ID = -1 };
            }

            _triggerOn.OutputNumber = this.OutputNumber;
            _triggerOff.OutputNumber = this.OutputNumber;

            _triggerOn.Enabled = this.Enabled;
            _triggerOff.Enabled = this.Enabled;

            _triggerOn.Name = this.NameOn;
            _triggerOff.Name = this.NameOff;

            // Seconds to milliseconds, e.g. 2 becomes 2000, written to both triggers.
            _triggerOn.HoldTime = this.HoldTime * 1000;
            _triggerOff.HoldTime = this.HoldTime * 1000;

            return new Tuple<SPSOutputOn, SPSOutputOff>(_triggerOn, _triggerOff);
        }

        /// <summary>
        /// Public entry for an output not yet stored, bypassing the private constructors.
        /// </summary>
        public static SPSOutputWrapper CreateNew(int outputNumber, bool deleteEnabled, Action onChange)
        {
            return new SPSOutputWrapper(outputNumber, deleteEnabled, onChange);
        }

        /// <summary>
        /// Pairs outputs exactly as the input Convert does: numbers from 1 to the highest found in
        /// either list, one wrapper only where both kinds exist.
        /// </summary>
        public static List<SPSOutputWrapper> Convert(List<SPSOutputOn> spsoons, List<SPSOutputOff> spsooffs, bool deleteEnabled, Action onChange)
        {
            var spsows = new List<SPSOutputWrapper>();

            var max = 0;
            max = spsoons.Count > 0 ? Math.Max(max, spsoons.Max(t => t.OutputNumber)) : max;
            max = spsooffs.Count > 0 ? Math.Max(max, spsooffs.Max(t => t.OutputNumber)) : max;

            // Output numbers are taken to run from 1 to the highest stored output number.
            for (int i = 1; i <= max; i++)
            {
                var triggerOn = spsoons.Find(t => t.OutputNumber == i);
                var triggerOff = spsooffs.Find(t => t.OutputNumber == i);

                // A number missing either its on or its off trigger gets no wrapper, so it
                // vanishes from the edited list.
                if (triggerOn != null && triggerOff != null)
                {
                    spsows.Add(new SPSOutputWrapper(triggerOn, triggerOff, deleteEnabled, onChange));
                }
                else
                {
                    Log.Info("Convert", "Inconsistent data, not all triggers for output " + i + " exist");
                }
            }

            return spsows;
        }

        /// <summary>
        /// Returns parallel on and off lists whose entries at the same index come from the same
        /// wrapper.
        /// </summary>
        public static Tuple<List<SPSOutputOn>, List<SPSOutputOff>> Convert(List<SPSOutputWrapper> spsows, bool onlyNewOrChanged)
        {
            var spsoons = new List<SPSOutputOn>();
            var spsooffs = new List<SPSOutputOff>();

            foreach (var spsow in spsows)
            {
                // New wrappers are always written; loaded ones only if an edit marked them
                // changed, unless the filter is off.
                if (!onlyNewOrChanged || spsow._new || spsow._changed)
                {
                    var triggers = spsow.ToTrigger();
                    var on = triggers.Item1;
                    var off = triggers.Item2;

                    spsoons.Add(on);
                    spsooffs.Add(off);
                }
            }

            return new Tuple<List<SPSOutputOn>, List<SPSOutputOff>>(spsoons, spsooffs);
        }
    }
}
