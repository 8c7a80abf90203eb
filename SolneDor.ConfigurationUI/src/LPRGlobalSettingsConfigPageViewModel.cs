using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// View model for the global licence-plate recognition settings page; values are loaded from
    /// the recognition agent into dependency properties, mirrored into a local settings container,
    /// and written back only by SaveConfiguration.
    /// </summary>
    public class LPRGlobalSettingsConfigPageViewModel : ConfigPageViewModel
    {
        #region Dependency Properties

        /// <summary>
        /// Changes to the colour and boolean properties go through OnMyPagePropertyChanged, so the
        /// settings container stays in step with what the user picks.
        /// </summary>
        private static readonly DependencyProperty SelectedTextColorProperty = DependencyProperty.Register(
            "SelectedTextColor",
            typeof(KeyValuePair<string, Color>),
            typeof(LPRGlobalSettingsConfigPageViewModel),
            new UIPropertyMetadata(OnMyPagePropertyChanged));
        public static readonly DependencyProperty SelectedBackgroundColorProperty = DependencyProperty.Register(
            "SelectedBackgroundColor",
            typeof(KeyValuePair<string, Color>),
            typeof(LPRGlobalSettingsConfigPageViewModel),
            new UIPropertyMetadata(OnMyPagePropertyChanged));
        private static readonly DependencyProperty ActivateAutomaticUnknownMasterDataInputProperty = DependencyProperty.Register(
            "ActivateAutomaticUnknownMasterDataInput",
            typeof(bool),
            typeof(LPRGlobalSettingsConfigPageViewModel),
            new UIPropertyMetadata(OnMyPagePropertyChanged));
        private static readonly DependencyProperty ActivateAutomaticInvalidMasterDataInputProperty = DependencyProperty.Register(
            "ActivateAutomaticInvalidMasterDataInput",
            typeof(bool),
            typeof(LPRGlobalSettingsConfigPageViewModel),
            new UIPropertyMetadata(OnMyPagePropertyChanged));
        private static readonly DependencyProperty ActivateExportForUnknownProperty = DependencyProperty.Register(
            "ActivateExportForUnknown",
            typeof(bool),
            typeof(LPRGlobalSettingsConfigPageViewModel),
            new UIPropertyMetadata(OnMyPagePropertyChanged));
        /// <summary>
        /// Registered without a change callback, so setting the server address never marks the page
        /// modified or touches the settings container.
        /// </summary>
        private static readonly DependencyProperty ServerAddressAndPortProperty =
            DependencyProperty.Register("ServerAddressAndPort", typeof(string), typeof(LPRGlobalSettingsConfigPageViewModel));
        private static readonly DependencyProperty IsInitializedProperty =
            DependencyProperty.Register("IsInitialized", typeof(bool), typeof(LPRGlobalSettingsConfigPageViewModel));

        #endregion Dependency Properties

        /// <summary>
        /// Set by any header item change and never reset here, so once set every later save stores
        /// the generic field headers again.
        /// </summary>
        private bool _isHeaderDataModified = false;
        private RecognitionDataHeader _recognitionAgentHeaderField;

        /// <summary>
        /// The page properties changed callback.
        /// </summary>
        /// <param name="source">Dependency object that gets changed.</param>
        /// <param name="e">Event class instance.</param>
        public static void OnMyPagePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Runs the base page handling first, then refreshes the local settings container so
            // SaveConfiguration sees the new value.
            OnPagePropertyChanged(source, e);

            var viewModel = source as LPRGlobalSettingsConfigPageViewModel;

            if (viewModel != null)
            {
                viewModel.UpdateLocaleSettingsContainer();
            }
        }


        #region Properties

        /// <summary>
        /// Gets the generic data field header.
        /// </summary>
        public ObservableCollection<GenericDataFieldHeaderItemViewModel> GenericDataFieldHeaders { get; }

        /// <summary>
        /// Gets the colors.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, Color>> MyColors { get; }

        /// <summary>
        /// Gets or sets the selected text color.
        /// </summary>
        /// <value>
        /// The selected text color.
        /// </value>
        public KeyValuePair<string, Color> SelectedTextColor
        {
            get { return (KeyValuePair<string, Color>)this.GetValue(SelectedTextColorProperty); }
            set { this.SetValue(SelectedTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the selected background.
        /// </summary>
        /// <value>
        /// The color of the selected background.
        /// </value>
        public KeyValuePair<string, Color> SelectedBackgroundColor
        {
            get { return (KeyValuePair<string, Color>)this.GetValue(SelectedBackgroundColorProperty); }
            set { this.SetValue(SelectedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets the color of the unknown plates background.
        /// </summary>
        /// <value>
        /// The color of the unknown plates background.
        /// </value>
        private Color UnknownPlatesBackColor
        {
            get
            {
                var backgroundColor = Colors.White;
                var resultBackgroundColor = this.RecAgent.GetUnknownPlatesBackColor();
                // Color is a struct, so this check is always true and the getter returns whatever
                // the agent reports, even on error.
                if (resultBackgroundColor.ReturnValue != null)
                {
                    backgroundColor = resultBackgroundColor.ReturnValue;
                }

                return backgroundColor;
            }
        }

        /// <summary>
        /// Gets the color of the unknown plates text.
        /// </summary>
        /// <value>
        /// The color of the unknown plates text.
        /// </value>
        private Color UnknownPlatesFontColor
        {
            get
            {
                var fontColor = Colors.Black;
                var resultFontColor = this.RecAgent.GetUnknownPlatesTextColor();
                if (resultFontColor.ReturnValue != null)
                {
                    fontColor = resultFontColor.ReturnValue;
                }

                return fontColor;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [activate automatic unknown master data input].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [activate automatic unknown master data input]; otherwise, <c>false</c>.
        /// </value>
        public bool ActivateAutomaticUnknownMasterDataInput
        {
            get { return (bool)this.GetValue(ActivateAutomaticUnknownMasterDataInputProperty); }
            set { this.SetValue(ActivateAutomaticUnknownMasterDataInputProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [activate automatic invalid master data input].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [activate automatic invalid master data input]; otherwise, <c>false</c>.
        /// </value>
        public bool ActivateAutomaticInvalidMasterDataInput
        {
            get { return (bool)this.GetValue(ActivateAutomaticInvalidMasterDataInputProperty); }
            set { this.SetValue(ActivateAutomaticInvalidMasterDataInputProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [activate export for unknown].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [activate export for unknown]; otherwise, <c>false</c>.
        /// </value>
        public bool ActivateExportForUnknown
        {
            get { return (bool)this.GetValue(ActivateExportForUnknownProperty); }
            set { this.SetValue(ActivateExportForUnknownProperty, value); }
        }

        /// <summary>
        /// Gets or sets the server address and port.
        /// </summary>
        /// <value>
        /// The server address and port.
        /// </value>
        public string ServerAddressAndPort
        {
            get { return (string)this.GetValue(ServerAddressAndPortProperty); }
            set { this.SetValue(ServerAddressAndPortProperty, value); }
        }

        public bool IsInitialized
        {
            get { return (bool)this.GetValue(IsInitializedProperty); }
            set { this.SetValue(IsInitializedProperty, value); }
        }

        /// <summary>
        /// Gets the recognition agent.
        /// </summary>
        /// <value>The recognition agent.</value>
        private IRecognitionAgent RecAgent
        {
            // Resolved on every access, so each use looks up the installation again; callers that
            // use it several times pay that cost each time.
            get { return InstallationManager.GetInstance().GetInstallation(this.EntityAgent.InstallationID).RecognitionAgent; }
        }

        private RecognitionDataHeader RecognitionAgentHeader
        {
            get { return this._recognitionAgentHeaderField; }
            set
            {
                this._recognitionAgentHeaderField = value;
                // IsInitialized follows the header: it is true only after InitDataFieldHeaders
                // found a header on the agent.
                this.IsInitialized = this._recognitionAgentHeaderField != null;
            }
        }



        #endregion

        /// <summary>
        /// Snapshot of the page's current values; SaveConfiguration reads from here rather than
        /// from the dependency properties.
        /// </summary>
        private LprGlobalSettingsContainer _settingsContainer = new LprGlobalSettingsContainer();

        /// <summary>
        /// Initializes a new instance of the <see cref="LPRGlobalSettingsConfigPageViewModel"/> class.
        /// </summary>
        public LPRGlobalSettingsConfigPageViewModel()
        {
            this.MyColors = new ObservableCollection<KeyValuePair<string, Color>>();

            this.GenericDataFieldHeaders = new ObservableCollection<GenericDataFieldHeaderItemViewModel>();

            this.PageCaption = Resource1.LPR_ConfigPage_Common;
        }

        /// <summary>
        /// Initializes the specified entity agent.
        /// </summary>
        /// <param name="entityAgent">The entity agent.</param>
        /// <param name="error">The error.</param>
        /// <returns>A System.Threading.Tasks.Task representing the initialization task.</returns>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // Filling the colour list must not raise the page's modified state, which would enable
            // saving before the user changes anything.
            this.IgnoreModified = true;

            this.InitColors();

            this.IgnoreModified = false;

            error = Error.OK;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Updates the view model.
        /// </summary>
        /// <param name="entityAgent">The entity agent.</param>
        /// <param name="ignoreModified">if set to <c>true</c> [ignore modified].</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            //don't inform page about content changes (e.g. for save button)
            this.IgnoreModified = true;

            // The three async loads run in parallel with the synchronous steps below, so their
            // callbacks usually arrive after IgnoreModified is back to false; each callback sets
            // IgnoreModified itself for that reason.
            this.InitServerInformationAsync();

            this.InitDataFieldHeaders();

            this.InitBooleanValuesAsync();
            this.InitSelectedColorsAsync();

            // Done here for the synchronous data; the async callbacks update the container again
            // through the property change callback when their values arrive.
            this.UpdateLocaleSettingsContainer();

            this.IgnoreModified = false;
        }


        /// <summary>
        /// Left empty: this page writes its settings directly through SaveConfiguration instead of
        /// into the entity.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
        }

        #region Init Methods

        /// <summary>
        /// Initializes the selected colors.
        /// Because we don't want to know if configuration for gui stopped or still running, we're waiting
        /// for a dispatcher callback to see if gui is finished.
        /// </summary>
        private void InitSelectedColorsAsync()
        {
            // Runs on a thread-pool thread because the agent calls may block; the continuation
            // does not capture the UI context, so the callback marshals itself to the dispatcher.
            Task<Tuple<Color, Color>> task = new Task<Tuple<Color, Color>>(this.InitSelectedColors);
            task.ContinueWith((result) => this.InitSelectedColorsCallback(result));
            task.Start();
        }

        /// <summary>
        /// Returns (text, background) for the page. The agent's background colour becomes the
        /// selected text colour and the font colour becomes the selected background colour, so the
        /// two are crossed twice on the way out.
        /// </summary>
        private Tuple<Color, Color> InitSelectedColors()
        {
            Color selectedTextcolor = Colors.White;
            Color selectedBackgroundColor = Colors.Black;

            Color backgroundColor = Colors.White;
            MethodResult<Color> resultBackgroundColor = this.RecAgent.GetUnknownPlatesBackColor();
            // Falls back to white background and black font when the agent call fails.
            if (resultBackgroundColor.Result == Error.OK)
            {
                backgroundColor = resultBackgroundColor.ReturnValue;
            }

            Color fontColor = Colors.Black;
            resultBackgroundColor = this.RecAgent.GetUnknownPlatesTextColor();
            if (resultBackgroundColor.Result == Error.OK)
            {
                fontColor = resultBackgroundColor.ReturnValue;
            }


            // A stored colour that equals no named Colors property is kept as it is, not replaced
            // by the default.
            selectedTextcolor = backgroundColor;
            selectedBackgroundColor = fontColor;
            foreach (var prop in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color color = (Color)prop.GetValue(null, null);
                if (color.Equals(backgroundColor))
                {
                    selectedTextcolor = color;
                }
                if (color.Equals(fontColor))
                {
                    selectedBackgroundColor = color;
                }
            }

            // Item1 is the background-derived value and Item2 the font-derived value;
            // InitSelectedColorsCallback assigns Item1 to text and Item2 to background.
            return new Tuple<Color, Color>(selectedBackgroundColor, selectedTextcolor);
        }

        /// <summary>
        /// Initializes the selected colors callback.
        /// </summary>
        /// <param name="resultColors">The result colors.</param>
        private void InitSelectedColorsCallback(Task<Tuple<Color, Color>> resultColors)
        {
            //check if we're on the dispatcher
            if (!this.Dispatcher.CheckAccess())
            {
                // Invoke blocks the worker until the UI thread has run the callback, then
                // re-enters this method on the dispatcher.
                this.Dispatcher.Invoke(new Action<Task<Tuple<Color, Color>>>(this.InitSelectedColorsCallback), resultColors);
                return;
            }

            //OK, we're on the dispatcher and no one wishes informtions about content changes
            IgnoreModified = true;

            // A colour that no MyColors entry has is keyed by its ARGB text, as on the group page.
            this.SelectedTextColor = LPRGroupConfigPageViewModel.NamedColor(this.MyColors, resultColors.Result.Item1);
            this.SelectedBackgroundColor = LPRGroupConfigPageViewModel.NamedColor(this.MyColors, resultColors.Result.Item2);

            IgnoreModified = false;
        }

        /// <summary>
        /// Initializes the server information asynchronous request.
        /// </summary>
        private void InitServerInformationAsync()
        {
            Task<string> task = new Task<string>(this.InitServerInformation);
            task.ContinueWith((result) => this.InitServerInformationCallback(result));
            task.Start();
        }

        /// <summary>
        /// Initializes the server information.
        /// </summary>
        /// <returns>Service information with address and hostname.</returns>
        private string InitServerInformation()
        {
            // LocateService can block, which is why this runs off the UI thread.
            var info = this.EntityAgent.LocateService(this.LayerLightweightEntity.ID);
            if (info.Result == Error.OK)
            {
                return info.ReturnValue.ServiceHost + ":" + info.ReturnValue.ServicePort;
            }

            // A failed lookup shows a localised "not registered" text in the address field instead
            // of an error.
            return Resource1.RE_NotRegistered;
        }

        /// <summary>
        /// Initializes the server information callback.
        /// </summary>
        /// <param name="result">The result.</param>
        private void InitServerInformationCallback(Task<string> result)
        {
            //check if we're on the dispatcher
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Task<string>>(this.InitServerInformationCallback), result);
                return;
            }

            // tell gui what's changed
            this.ServerAddressAndPort = result.Result;
        }

        /// <summary>
        /// Initializes the colors.
        /// </summary>
        private void InitColors()
        {
            // Fill colors in the dropdown boxes
            this.MyColors.Clear();
            // The list holds every public static Colors property by name; the selection lookups
            // compare against these same values.
            foreach (var prop in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color color = (Color)prop.GetValue(null, null);
                MyColors.Add(new KeyValuePair<string, Color>(prop.Name, color));
            }
        }

        /// <summary>
        /// Initializes the boolean values.
        /// Inits all boolean values here because we spare some web service calls
        /// </summary>
        private void InitBooleanValuesAsync()
        {
            System.Threading.Tasks.Task<Tuple<bool, bool, bool>> task =
                new System.Threading.Tasks.Task<Tuple<bool, bool, bool>>(this.InitBooleanValues);
            task.ContinueWith((result) => this.InitBoolValuesCallback(result));
            task.Start();
        }

        private Tuple<bool, bool, bool> InitBooleanValues()
        {
            Tuple<bool, bool, bool> item = null;
            // With no agent the result is null, and the callback then leaves all three flags
            // unchanged.
            if (RecAgent != null)
            {
                bool exportForUnknown = false;
                bool autoMasterDataInputForUnknown = false;
                bool autoMasterDataInputForOutdated = false;

                // 0 XML-Ausgabe für unbekannte Kennzeichen
                var result = this.RecAgent.GetEnableXmlExportUnknown();
                // Each flag keeps false when its agent call fails, so a failed read shows as
                // unchecked.
                if (result.Result == Error.OK)
                {
                    exportForUnknown = result.ReturnValue;
                }

                // 1 Automatisches Nachtragen unbekannter Kennzeichen
                var resultActivateAutomaticUnknownMasterDataInput = this.RecAgent.GetEnableAdHockMode();
                if (resultActivateAutomaticUnknownMasterDataInput.Result == Error.OK)
                {
                    autoMasterDataInputForUnknown = resultActivateAutomaticUnknownMasterDataInput.ReturnValue;
                }

                // 2 Automatisches Nachtragen ungültiger Kennzeichen
                var resultActivateAutomaticInvalidMasterDataInput = this.RecAgent.GetEnableOutdatedAdHockMode();
                if (resultActivateAutomaticInvalidMasterDataInput.Result == Error.OK)
                {
                    autoMasterDataInputForOutdated = resultActivateAutomaticInvalidMasterDataInput.ReturnValue;
                }

                item = new Tuple<bool, bool, bool>(exportForUnknown, autoMasterDataInputForUnknown, autoMasterDataInputForOutdated);
            }

            return item;
        }

        /// <summary>
        /// Initializes the activate export for unknown callback.
        /// </summary>
        /// <param name="boolItems">The bool items.</param>
        private void InitBoolValuesCallback(Task<Tuple<bool, bool, bool>> boolItems)
        {
            //check if we're on the dispatcher
            if (!this.Dispatcher.CheckAccess())
            {
                // Re-entered on the UI thread because the flags are dependency properties, which
                // can be set only from their owning thread.
                this.Dispatcher.Invoke(new Action<Task<Tuple<bool, bool, bool>>>(this.InitBoolValuesCallback), boolItems);
                return;
            }

            this.IgnoreModified = true;

            // Result is read after the task has run; an exception from the agent calls would
            // surface here as an AggregateException.
            if (boolItems.Result != null)
            {
                // XML Ausgabe für unbekannte Kennzeichen:
                this.ActivateExportForUnknown = boolItems.Result.Item1;

                // Automatisches Nachtragen unbekannter Kennzeichen:
                this.ActivateAutomaticUnknownMasterDataInput = boolItems.Result.Item2;

                // Automatisches Nachtragen ungültiger Kennzeichen
                this.ActivateAutomaticInvalidMasterDataInput = boolItems.Result.Item3;

            }

            this.IgnoreModified = false;
        }

        /// <summary>
        /// Initializes the recognition agent header columns.
        /// </summary>
        private void InitDataFieldHeaders()
        {
            if (this.RecAgent != null)
            {
                this.GenericDataFieldHeaders.Clear();

                // initialize columns
                var agentHeaderFromInstallation = this.RecAgent.Header;
                // A missing header clears IsInitialized through RecognitionAgentHeader, and the
                // header list stays empty.
                if (agentHeaderFromInstallation != null)
                {
                    // initialize collection with properties in the existing database order
                    foreach (var item in agentHeaderFromInstallation.GenericFieldProperties.ToList().ToList())
                    {
                        var dataitem = new GenericDataFieldHeaderItemViewModel(item);
                        // Each header item reports edits through this handler; that is the only
                        // path that sets _isHeaderDataModified.
                        dataitem.OnHeaderItemChanged += this.HeaderDataModifiedHandler;
                        this.GenericDataFieldHeaders.Add(dataitem);
                    }

                    this.RecognitionAgentHeader = agentHeaderFromInstallation;
                }
                else
                {
                    this.RecognitionAgentHeader = null;
                }
            }
        }

        /// <summary>
        /// Updates the locale settings container.
        /// </summary>
        private void UpdateLocaleSettingsContainer()
        {
            this._settingsContainer.ActivateAutomaticInvalidMasterDataInput = this.ActivateAutomaticInvalidMasterDataInput;
            this._settingsContainer.ActivateAutomaticUnknownMasterDataInput = this.ActivateAutomaticUnknownMasterDataInput;
            this._settingsContainer.ActivateExportForUnknown = this.ActivateExportForUnknown;
            // The headers are rebuilt from scratch each time, so the container never holds stale
            // or duplicate entries.
            this._settingsContainer.GenericHeaders.Clear();

            this._settingsContainer.TextColor = new KeyValuePair<string, Color>(this.SelectedTextColor.Key, this.SelectedTextColor.Value);
            this._settingsContainer.BackgroundColor = new KeyValuePair<string, Color>(this.SelectedBackgroundColor.Key, this.SelectedBackgroundColor.Value);

            int index = 0;
            foreach (var header in this.GenericDataFieldHeaders)
            {
                // Index is the header's position in the displayed list, 0-based; headers 0, 1 and
                // 2 get indexes 0, 1 and 2.
                GenericDataFieldHeader genericHeader = new GenericDataFieldHeader(index, header.Title, header.IsObligatory, header.IsSearchable);

                this._settingsContainer.GenericHeaders.Add(genericHeader);
                index++;
            }
        }

        #endregion Init Methods

        /// <summary>
        /// Saves the configuration to the configuration db.
        /// </summary>
        public Error SaveConfiguration()
        {
            // Each setting is read back from the agent and written only if it differs; the first
            // failed read or write stops the save, so settings before it remain written.
            Error res = Error.OK;

            MethodResult<bool> result = this.RecAgent.GetEnableXmlExportUnknown();
            if (result.Result == Error.OK)
            {
                bool enableXmlExportUnknown = result.ReturnValue;
                if (enableXmlExportUnknown != this._settingsContainer.ActivateExportForUnknown)
                {
                    res = this.RecAgent.SetEnableXmlExportUnknown(this._settingsContainer.ActivateExportForUnknown);

                    if (res != Error.OK)
                    {
                        return res;
                    }
                }
            }
            else
            {
                return result.Result;
            }

            result = this.RecAgent.GetEnableAdHockMode();
            if (result.Result == Error.OK)
            {
                bool enableAutoUnknown = result.ReturnValue;
                if (enableAutoUnknown != this._settingsContainer.ActivateAutomaticUnknownMasterDataInput)
                {
                    res = this.RecAgent.SetEnableAdHockMode(this._settingsContainer.ActivateAutomaticUnknownMasterDataInput);

                    if (res != Error.OK)
                    {
                        return res;
                    }
                }
            }
            else
            {
                return result.Result;
            }

            result = this.RecAgent.GetEnableOutdatedAdHockMode();
            if (result.Result == Error.OK)
            {
                bool enableAutoOutdated = result.ReturnValue;
                if (enableAutoOutdated != this._settingsContainer.ActivateAutomaticInvalidMasterDataInput)
                {
                    res = this.RecAgent.SetEnableOutdatedAdHockMode(this._settingsContainer.ActivateAutomaticInvalidMasterDataInput);

                    if (res != Error.OK)
                    {
                        return res;
                    }
                }
            }
            else
            {
                return result.Result;
            }

            MethodResult<Color> backResult = this.RecAgent.GetUnknownPlatesBackColor();
            if (backResult.Result != Error.OK)
            {
                return backResult.Result;
            }
            // Color equality compares the channel values, so setting the same colour again is
            // skipped.
            if (backResult.ReturnValue != this._settingsContainer.BackgroundColor.Value)
            {
                res = this.RecAgent.SetUnknownPlatesBackColor(this._settingsContainer.BackgroundColor.Value);
                if (res != Error.OK)
                {
                    return res;
                }
            }

            var fontResult = this.RecAgent.GetUnknownPlatesTextColor();
            if (fontResult.Result != Error.OK)
            {
                return fontResult.Result;
            }
            if (!fontResult.ReturnValue.Equals(this._settingsContainer.TextColor.Value))
            {
                res = this.RecAgent.SetUnknownPlatesTextColor(this._settingsContainer.TextColor.Value);
                if (res != Error.OK)
                {
                    return res;
                }
            }

            // Runs only when a header item changed; RecognitionAgentHeader must be non-null here,
            // which holds when the items came from InitDataFieldHeaders.
            if (this._isHeaderDataModified)
            {
                List<GenericDataFieldHeader> tmpList = new List<GenericDataFieldHeader>();

                foreach (var item in this._settingsContainer.GenericHeaders)
                {
                    tmpList.Add(item);
                }

                // The header result replaces res; it is OK here unless this store fails.
                res = this.RecognitionAgentHeader.StoreGenericFieldProperties(tmpList);
            }

            return res;
        }

        /// <summary>
        /// Headers the data modified handler.
        /// Checks if data header items have been changed
        /// </summary>
        private void HeaderDataModifiedHandler()
        {
            this._isHeaderDataModified = true;
            // Raises the page's modified event directly, so a header edit enables saving even
            // though it is no dependency property.
            this.Modified(this, new EventArgs());

            this.UpdateLocaleSettingsContainer();
        }
    }
}
