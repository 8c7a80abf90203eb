/*
 * Base for configuration page view models built on DependencyObject, tying each page to the
 * IConfigLayerViewModel that owns it. Property setters and dependency property callbacks raise
 * PropertyChanged, then route through Modified, which sets the layer's IsModified flag. This is
 * skipped when IgnoreModified is set or the call opts out. Validation, dialog and entity members
 * forward to the layer. The dialog helpers return defaults when no layer is attached, while the
 * validators and the Layer*Entity properties expect one. The other virtual lifecycle methods are
 * empty defaults for pages to override.
 */
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls.ViewModels.Configuration
{
    public abstract class ConfigPageViewModel : DependencyObject, IConfigPageViewModel
    {
        #region "Methods"
        private bool _isEditEnabled = true;
        /// <summary>
        /// The static initializer runs in ConfigPageViewModel's own type initializer, so the logger
        /// is keyed to this base class for every subclass.
        /// </summary>
        private static readonly Base.ILogger Log = Base.LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event PropertyChangedEventHandler PropertyChanged;

        private string _pageCaption;

        public string PageCaption
        {
            get { return _pageCaption; }
            set
            {
                if (value != _pageCaption)
                {
                    _pageCaption = value;
                    // Marks the layer modified unless IgnoreModified is set.
                    OnPropertyChanged(ignoreModified: false, propertyName: nameof(PageCaption));
                }
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    OnPropertyChanged(ignoreModified: false, propertyName: nameof(IsEnabled));
                    // Besides the Modified call inside OnPropertyChanged, the layer flag is also
                    // set here directly, so enabling or disabling a page marks the layer even when
                    // a subclass overrides Modified.
                    if (ConfigLayerViewModel != null && !IgnoreModified)
                    {
                        ConfigLayerViewModel.IsModified = true;
                    }
                }
            }
        }

        protected virtual IEntityAgent EntityAgent
        {
            get
            {
                // The installation is looked up by the layer's InstallationID on every read;
                // nothing is cached.
                if (ConfigLayerViewModel != null)
                {
                    return SolneDor.BusinessLogic.InstallationManager.GetInstance()
                        .GetInstallation(ConfigLayerViewModel.InstallationID).EntityAgent;
                }

                Log.Warn("ConfigPageViewModel.EntityAgent", "ConfigLayerViewModel == null ");
                // Callers must handle null when the page has no layer yet.
                return null;
            }
        }

        public IConfigLayerViewModel ConfigLayerViewModel { get; set; }

        public HeavyweightEntity LayerHeavyweightEntity
        {
            // Both layer entity properties dereference ConfigLayerViewModel, so a layer must be
            // attached before they are read.
            get { return ConfigLayerViewModel.HeavyweightEntity; }
        }
        public LightweightEntity LayerLightweightEntity
        {
            get { return ConfigLayerViewModel.LightweightEntity; }
        }
        public abstract void UpdateEntity(IEntityAgent entityAgent);

        /// <summary>
        /// Has the shape of a dependency property changed callback, so it can be registered for the
        /// dependency properties of pages. The source must be a ConfigPageViewModel, or the cast
        /// throws.
        /// </summary>
        public static void OnPagePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e = default)
        {
            ConfigPageViewModel vm = (ConfigPageViewModel)source;
            if (!vm.IgnoreModified)
            {
                vm.Modified(source, new EventArgs());
            }
        }

        public bool IsEditEnabled
        {
            get { return _isEditEnabled; }
            set
            {
                if (value != _isEditEnabled)
                {
                    _isEditEnabled = value;
                    // Passes ignoreModified true, so toggling edit mode raises PropertyChanged for
                    // IsEditEnabled without marking the layer modified.
                    OnPropertyChanged(ignoreModified: true);
                }
            }
        }

        /// <summary>
        /// Sets error to OK and completes at once. An out parameter rules out an async override, so
        /// pages must set error before returning their Task.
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

        /// <summary>
        /// Event-handler form that lets a page subscribe Modified to other objects' events.
        /// </summary>
        protected void OnPropertyChanged(object sender, EventArgs args)
        {
            Modified(sender, args);
        }
        public virtual DataValidResult TextFieldValid(String text, string fieldName)
        {
            return ConfigLayerViewModel.TextFieldValid(text, fieldName);
        }

        public virtual DataValidResult NameValid(String name)
        {
            return ConfigLayerViewModel.NameValid(name);
        }

        /// <summary>
        /// preventZero is passed to the layer unchanged.
        /// </summary>
        public virtual DataValidResult PortValid(String text, string fieldName, bool preventZero = false)
        {
            return ConfigLayerViewModel.PortValid(text, fieldName, preventZero);
        }

        /// <summary>
        /// Instance-wide switch checked by Modified and by every notification helper. While it is
        /// true, changes still raise PropertyChanged but never mark the layer.
        /// </summary>
        protected bool IgnoreModified { get; set; }

        protected virtual void Modified(object sender, EventArgs args)
        {
            if (ConfigLayerViewModel != null && !IgnoreModified)
            {
                ConfigLayerViewModel.IsModified = true;
            }
        }

        protected void ExecuteAndIgnoreModified(Action action)
        {
            // Restores the previous value instead of resetting it to false, so a nested call keeps
            // an outer suppression active.
            bool ignoreModifiedSave = IgnoreModified;

            IgnoreModified = true;
            action();
            IgnoreModified = ignoreModifiedSave;
        }

        public virtual DataValidResult DataValid(IEntityAgent entityAgent)
        {
            // Forwards to the parameterless overload, so a page may override either one.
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
        /// Accepts only non-empty text that parses as a long in the current culture and is zero or
        /// more. Example: "42" passes, "" gets the empty message, and "-1" or "4x" gets the
        /// not-valid message.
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
        /// Same rules for a float parsed with the current culture, so the decimal separator follows
        /// that culture. Example: "0.5" passes and "-0.5" is rejected as not valid.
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

        protected void ShowError(Base.Error err)
        {
            if (ConfigLayerViewModel != null)
            {
                ConfigLayerViewModel.CallShowErrorDelegate(err);
            }
        }

        protected void ShowError(string msg, Base.Error err, string desc)
        {
            if (ConfigLayerViewModel != null)
            {
				ConfigLayerViewModel.CallShowErrorDelegate(msg, err, desc);
            }
        }

        protected void ShowInfo(string msg, string desc)
        {
            if (ConfigLayerViewModel != null)
            {
                ConfigLayerViewModel.CallShowInfoDelegate(msg, desc);
            }
        }

        protected Base.VmsDialogResult ShowQuestion(string msg, string desc, bool cancelOption)
        {
            if (ConfigLayerViewModel != null)
            {
                return ConfigLayerViewModel.CallShowQuestionDelegate(msg, desc, cancelOption);
            }
            // Without a layer no dialog is shown and the answer is Cancel.
            return Base.VmsDialogResult.Cancel;
        }

        protected Base.InputResult GetInput(string msg1, string msg2, string def)
        {
            if (ConfigLayerViewModel != null)
            {
                return ConfigLayerViewModel.CallGetInputDelegate(msg1, msg2, def);
            }
            // Callers get null when no layer is attached to show the input dialog.
            return null;
        }

        /// <summary>
        /// Default hosting values are Disabled here and Visible for vertical scrolling; pages
        /// override them to change how they are hosted.
        /// </summary>
        public virtual ScrollBarVisibility IsResizeable => ScrollBarVisibility.Disabled;

        public virtual ScrollBarVisibility IsVerticalScrollable => ScrollBarVisibility.Visible;
        #endregion

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Unlike OnPropertyChanged there is no per-call opt-out here; only IgnoreModified
            // stops the layer from being marked.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (!IgnoreModified)
            {
                Modified(this, new EventArgs());
            }
        }

        /// <summary>
        /// The form the pages that name their property by a lambda use: the same as RaisePropertyChanged.
        /// </summary>
        protected void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            // The lambda body must be a plain member access such as () => Name; any other
            // expression fails the cast.
            RaisePropertyChanged(((System.Linq.Expressions.MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// The layer is marked modified only when neither the instance-wide IgnoreModified nor the
        /// per-call ignoreModified is set.
        /// </summary>
        /// <summary>
        /// The form the pages that name their property use: the same as RaisePropertyChanged.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(false, propertyName);
        }

        protected virtual void OnPropertyChanged(bool ignoreModified = false,[CallerMemberName] string propertyName = null)
        {
            // PropertyChanged fires first and regardless of either flag, so bindings update even
            // for changes that are not marked.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (!IgnoreModified && !ignoreModified)
            {
                Modified(this, new EventArgs());
            }
        }
    }
}
