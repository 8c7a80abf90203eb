/*
 * Gives configuration pages the IConfigPageViewModel contract as a plain class that does not
 * derive from DependencyObject. Backing fields are updated through Set<T>, which raises
 * PropertyChanged only on a real change and then calls Modified. Modified sets the owning layer's
 * IsModified flag unless IgnoreModified is set or the caller passes ignoreModified. Lifecycle and
 * validation members are virtual defaults. NameValid and the Layer*Entity properties read
 * ConfigLayerViewModel, so it must be set before they are used.
 */
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace SolneDor.Controls.ViewModels.Configuration
{
	public abstract class ConfigPageViewModelNew : IConfigPageViewModel
	{
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isEditEnabled = true;
        /// <summary>
        /// The logger is keyed to this class through typeof.
        /// </summary>
        private static readonly Base.ILogger Log = Base.LoggerFactory.GetLogger(typeof(ConfigPageViewModelNew));

        private string _pageCaption;
        public string PageCaption
        {
            get { return _pageCaption; }
            // Set raises PropertyChanged for PageCaption and marks the layer only when the caption
            // actually changes.
            set { Set(ref _pageCaption, value); }
        }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Set returns true only on a real change; the layer flag is then also set here
                // directly, in addition to the Modified call inside Set.
                if (Set(ref _isEnabled, value) && ConfigLayerViewModel != null && !IgnoreModified)
                {
                    ConfigLayerViewModel.IsModified = true;
                }
            }
        }

        protected virtual IEntityAgent EntityAgent
        {
            get
            {
                if (ConfigLayerViewModel != null)
                {
                    // Resolved from the layer's InstallationID on each read; a warning is logged
                    // and null returned when no layer is attached.
                    return SolneDor.BusinessLogic.InstallationManager.GetInstance()
                        .GetInstallation(ConfigLayerViewModel.InstallationID).EntityAgent;
                }

                Log.Warn("ConfigPageViewModel.EntityAgent", "ConfigLayerViewModel == null ");
                return null;
            }
        }

        public IConfigLayerViewModel ConfigLayerViewModel { get; set; }

        public HeavyweightEntity LayerHeavyweightEntity
        {
            get { return ConfigLayerViewModel.HeavyweightEntity; }
        }
        public LightweightEntity LayerLightweightEntity
        {
            get { return ConfigLayerViewModel.LightweightEntity; }
        }
        public abstract void UpdateEntity(IEntityAgent entityAgent);

        public bool IsEditEnabled
        {
            get { return _isEditEnabled; }
            set
            {
                if (value != _isEditEnabled)
                {
                    _isEditEnabled = value;
                    // Toggling edit mode notifies but never marks the layer modified.
                    OnPropertyChanged(ignoreModified: true);
                }
            }
        }

        #region "Methods"
        /// <summary>
        /// The default completes at once with error set to OK; because of the out parameter, an
        /// override cannot be async.
        /// </summary>
        public virtual Task Init(IEntityAgent entityAgent, out Base.Error error)
        {
            error = Base.Error.OK;
            return Task.CompletedTask;
        }
        public virtual void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
        }
        public virtual void UpdateGUI()
        {
        }
        public virtual void PageShow()
        {
        }
        public virtual void PageHide()
        {
        }

        public virtual void BeforeSave()
        {

        }

        public virtual void Dispose()
        {
        }

        public virtual DataValidResult NameValid(string name)
        {
            return ConfigLayerViewModel.NameValid(name);
        }

        /// <summary>
        /// Shared suppression flag: while it is true, Set and RaisePropertyChanged still notify but
        /// Modified leaves the layer untouched.
        /// </summary>
        protected bool IgnoreModified { get; set; }

        protected void Modified()
        {
            // Modified is not virtual here, so every notification path ends in this same check.
            if (ConfigLayerViewModel != null && !IgnoreModified)
            {
                ConfigLayerViewModel.IsModified = true;
            }
        }

        /// <summary>
        /// The event-handler form the pages call and subscribe to the editors' Modified events with.
        /// </summary>
        protected void Modified(object sender, EventArgs args)
        {
            Modified();
        }

        public virtual DataValidResult DataValid(IEntityAgent entityAgent)
        {
            return DataValid();
        }

        public virtual DataValidResult DataValid()
        {
            return new DataValidResult(true);
        }

        public virtual List<DataValidResult> DataReasonable()
        {
            return new List<DataValidResult>();
        }

        /// <summary>
        /// Empty text, unparsable text or a negative value fails, and zero passes. Example: "7"
        /// passes and "-7" does not.
        /// </summary>
        protected virtual DataValidResult CheckLongInputValue(string fieldName, string input)
        {
            if(string.IsNullOrEmpty(input))
            {
                return new DataValidResult(false,
                    Base.CommonStrings.GetInputEmptyMessage(fieldName));
            }
            if (Int64.TryParse(input, out long longValue))
            {
                if(longValue < 0)
                {
                    return new DataValidResult(false,
                        Base.CommonStrings.GetInputNotValidMessage(fieldName));
                }     
            }        
            else
            {
                return new DataValidResult(false,
                    Base.CommonStrings.GetInputNotValidMessage(fieldName));
            }
            return new DataValidResult(true);
        }

        /// <summary>
        /// Same rules for a float parsed with the current culture.
        /// </summary>
        protected virtual DataValidResult CheckFloatInputValue(string fieldName, string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return new DataValidResult(false,
                    Base.CommonStrings.GetInputEmptyMessage(fieldName));
            }
            if (Single.TryParse(input, out float longValue))
            {
                if (longValue < 0)
                {
                    return new DataValidResult(false,
                        Base.CommonStrings.GetInputNotValidMessage(fieldName));
                }
            }
            else
            {
                return new DataValidResult(false,
                    Base.CommonStrings.GetInputNotValidMessage(fieldName));
            }
            return new DataValidResult(true);
        }

        public virtual ScrollBarVisibility IsResizeable => ScrollBarVisibility.Disabled;

        public virtual ScrollBarVisibility IsVerticalScrollable => ScrollBarVisibility.Visible;
        #endregion

        /// <summary>
        /// Takes the property name explicitly and has no per-call opt-out from marking the layer
        /// modified.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (!IgnoreModified)
            {
                Modified();
            }
        }

        protected virtual void OnPropertyChanged(bool ignoreModified = false,[CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (!IgnoreModified && !ignoreModified)
            {
                Modified();
            }
        }

        /// <summary>
        /// Compares with EqualityComparer&lt;T&gt;.Default and returns false without notifying when
        /// the values are equal. Example: setting PageCaption from "A" to "A" returns false and
        /// raises nothing. Setting it to "B" stores the value, raises
        /// PropertyChanged("PageCaption") through CallerMemberName, marks the layer unless ignored,
        /// and returns true.
        /// </summary>
        protected bool Set<T>(ref T field, T newValue, bool ignoreModified = false, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            OnPropertyChanged(ignoreModified, propertyName);
            return true;
        }
    }
}
