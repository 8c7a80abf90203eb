/*
 * Serves as the base view model for one configuration page, bound to a parent ConfigLayerViewModel
 * that supplies entity access, validation, dialogs and modified tracking. Subclasses override the
 * virtual hooks for initialisation, GUI and model synchronisation, page show and hide, saving and
 * validation; the base versions succeed, return empty results or do nothing. Changes to IsEnabled,
 * and calls to OnPropertyChanged or Modified, set IsModified on the layer unless IgnoreModified is
 * true. Several members return null or Cancel, or do nothing, when no layer is attached, but the
 * validation forwarders and the Layer entity accessors need ConfigLayerViewModel to be set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
	public class ConfigPageViewModel
		: DependencyObject, IDisposable
	{
		/// <summary>
		/// Allgemeine Parameter
		/// </summary>
		private const string ClassName = "ConfigPage";
		/// <summary>
		/// Logger for the declaring type, found by reflection when the type is initialised;
		/// EntityAgent uses it to warn when no layer is attached.
		/// </summary>
		private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The change callback sends every change of IsEnabled into the modified tracking, and with
        /// no default in the metadata the value starts as false. PageCaption and IsEditEnabled
        /// register no callback, so changing them does not mark the layer modified.
        /// </summary>
        private static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(ConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// The cast holds because source is the object whose IsEnabled changed, which is always
        /// this type or a subclass. Modified checks IgnoreModified again and also skips when no
        /// layer is attached.
        /// </summary>
        public static void OnPagePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			ConfigPageViewModel item = (ConfigPageViewModel)source;
			if (!item.IgnoreModified)
			{
				item.Modified(source, new System.EventArgs());
			}
		}
        



        #region Destruktor

        public virtual void Dispose()
        {
        }
        #endregion

		/// <summary>
		/// Has the (sender, EventArgs) shape of a standard event handler, so subclasses can
		/// subscribe it to events that should mark the layer modified.
		/// </summary>
		protected void OnPropertyChanged(object sender, System.EventArgs args)
		{
		    this.Modified(sender, args);
		}

		#region Properties

        private static readonly DependencyProperty PageCaptionProperty =
            DependencyProperty.Register("PageCaption", typeof(string), typeof(ConfigPageViewModel));
        public string PageCaption
		{
            get { return (string)GetValue(PageCaptionProperty); }
            set { SetValue(PageCaptionProperty, value); }
		}

        public bool IsEnabled
		{
            get { return (bool) GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
		}

	    /// <summary>
	    /// Looks the agent up on every access through the InstallationManager singleton, keyed by
	    /// the layer's InstallationID. With no layer it logs a warning and returns null, so callers
	    /// must handle null.
	    /// </summary>
	    protected virtual EntityAgent EntityAgent
		{
			get
			{
                if (ConfigLayerViewModel != null)
                    return InstallationManager.GetInstance().GetInstallation(ConfigLayerViewModel.InstallationID).EntityAgent;
                else
                {
                    Log.Warn("ConfigPageViewModel.EntityAgent", "ConfigLayerViewModel == null ");
                    return null;
                }
			}
		}

        private ConfigLayerViewModel ConfigLayerViewModelProperty;
	    public ConfigLayerViewModel ConfigLayerViewModel
	    {
            get { return this.ConfigLayerViewModelProperty; }
            set { this.ConfigLayerViewModelProperty = value; }
	    }

	    /// <summary>
	    /// Unlike EntityAgent, this and LayerLightweightEntity read the backing field without a
	    /// null check, so ConfigLayerViewModel must be assigned before they are read.
	    /// </summary>
	    public HeavyweightEntity LayerHeavyweightEntity
	    {
            get { return this.ConfigLayerViewModelProperty.HeavyweightEntityProperty; }
	    }

        public LightweightEntity LayerLightweightEntity
        {
            get { return this.ConfigLayerViewModelProperty.LightweightEntity; }
        }

        public static readonly DependencyProperty IsEditEnabledProperty =
            DependencyProperty.Register("IsEditEnabled", typeof (bool), typeof (ConfigPageViewModel),
                                        new UIPropertyMetadata(true));

        public bool IsEditEnabled
        {
            get { return (bool) GetValue(IsEditEnabledProperty); }
            set { SetValue(IsEditEnabledProperty, value); }
        }        

		#endregion

		#region Constructors

		public ConfigPageViewModel()
		{
		}

		#endregion

		#region Methods

		public virtual Error Init()
		{
			return Error.OK;
		}

		/// <summary>
		/// Aktualisieren der virtuellen Entitäten anhand der GUI-Werte
		/// </summary>
		public virtual void UpdateViewModel()
		{
			return;
		}

		/// <summary>
		/// Aktualisieren der GUI anhand der virtuellen Entitäten aus dem C#-Modell
		/// </summary>
		public virtual void UpdateGUI()
		{
			return;
		}
		public virtual void UpdateEntity()
		{
			return;
		}
		/// <summary>
		/// Event, dass aufgerufen wird, wenn die Page geöffnet wird
		/// </summary>
		public virtual void PageShow()
		{ }

		/// <summary>
		/// Event, dass aufgerufen wird, wenn die Page geschlossen wird
		/// </summary>
		public virtual void PageHide()
		{ }

		/// <summary>
		/// Event, dass vor dem Speichern aufgerufen wird
		/// </summary>
		public virtual void BeforeSave()
		{ }

		#endregion

		#region Value Validation

		/// <summary>
		/// These three validators forward to the layer without a null check, so a layer must be
		/// attached before any of them is called.
		/// </summary>
		public virtual DataValidResult TextFieldValid(string text, string fieldName)
		{
            return this.ConfigLayerViewModel.TextFieldValid(text, fieldName);
		}

        public virtual DataValidResult NameValid(string name)
		{
            return this.ConfigLayerViewModelProperty.NameValid(name);
		}

        public virtual DataValidResult PortValid(string text, string fieldName, bool preventZero = false)
		{
            return this.ConfigLayerViewModelProperty.PortValid(text, fieldName, preventZero);
		}

		#endregion

		/// <summary>
		/// While true, neither the IsEnabled callback nor Modified marks the layer; set it around
		/// writes that should not count as modifications.
		/// </summary>
		protected bool IgnoreModified
		{
			get { return IgnoreModifiedProperty; }
			set { IgnoreModifiedProperty = value; }
		}
		private bool IgnoreModifiedProperty;

		#region Value Validation

		/// <summary>
		/// Only ever sets IsModified to true, never back to false.
		/// </summary>
		protected void Modified(object sender, System.EventArgs args)
		{
            if ((ConfigLayerViewModel != null) && !IgnoreModified)
                this.ConfigLayerViewModel.IsModified = true;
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
		/// Checks run in order: null or empty gives the empty-input message, text that
		/// long.TryParse rejects (including numbers outside long's range) gives the not-valid
		/// message, and a negative value gives it too. For example "-3" parses but fails the sign
		/// check, while "0" passes.
		/// </summary>
		protected virtual DataValidResult CheckForNotNegativeLong(string fieldName, string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return new DataValidResult(false, CommonStrings.GetInputEmptyMessage(fieldName));
			}
			long value;
			if (!long.TryParse(input, out value))
			{
				return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(fieldName));
			}
			if (value < 0)
			{
				return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(fieldName));
			}
			return new DataValidResult(true);
		}

		/// <summary>
		/// Same checks as the long version, but float.TryParse reads the current culture, so the
		/// accepted decimal separator depends on it; "-0.5" parses and is rejected as negative.
		/// </summary>
		protected virtual DataValidResult CheckForNotNegativeFloat(string fieldName, string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return new DataValidResult(false, CommonStrings.GetInputEmptyMessage(fieldName));
			}
			float value;
			if (!float.TryParse(input, out value))
			{
				return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(fieldName));
			}
			if (value < 0)
			{
				return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(fieldName));
			}
			return new DataValidResult(true);
		}

		// Controler-Methoden
		protected void ShowError(Error err)
		{
			// The dialog helpers forward to the layer's delegates and are skipped silently when no
			// layer is attached.
			if (this.ConfigLayerViewModel != null)
                this.ConfigLayerViewModel.CallShowErrorDelegate(err);
		}

		protected void ShowError(string msg, Error err, string desc)
		{
			if (this.ConfigLayerViewModel != null)
                this.ConfigLayerViewModel.CallShowErrorDelegate(msg, err, desc);
		}

		protected void ShowInfo(string msg, string desc)
		{
			if (this.ConfigLayerViewModel != null)
                this.ConfigLayerViewModel.CallShowInfoDelegate(msg, desc);
		}

		/// <summary>
		/// Without a layer the question counts as cancelled.
		/// </summary>
		protected VmsDialogResult ShowQuestion(string msg, string desc, bool cancelOption)
		{
			if (this.ConfigLayerViewModel != null)
                return this.ConfigLayerViewModel.CallShowQuestionDelegate(msg, desc, cancelOption);
			else
				return VmsDialogResult.Cancel;
		}

		/// <summary>
		/// Returns null when no layer is attached, so callers must check the result.
		/// </summary>
		protected InputResult GetInput(string msg1, string msg2, string def)
		{
			if (this.ConfigLayerViewModel != null)
                return this.ConfigLayerViewModel.CallGetInputDelegate(msg1, msg2, def);
			else
				return null;
		}

		#endregion

		#region IsScrollable

        /// <summary>
        /// The base page returns Disabled here and Visible for vertical scrolling; subclasses
        /// override either value.
        /// </summary>
        public virtual ScrollBarVisibility IsResizeable
        {
            get { return ScrollBarVisibility.Disabled; }
        }

        public virtual ScrollBarVisibility IsVerticalScrollable
		{
			get { return ScrollBarVisibility.Visible; }
		}

		#endregion
    }
}
