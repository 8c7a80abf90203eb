/*
 * Holds the general settings of a button entity as WPF dependency properties for the page to bind
 * to: name, sort key, icon, a hotkey with Alt and Ctrl modifiers, and an optional assigned video
 * sequence. UpdateViewModel reads these values from the loaded entity while IgnoreModified is
 * true. It also fills the icon list from a custom media entity and from a fixed set of built-in
 * button images. UpdateEntity writes the values back onto the same entity, and DataValid checks
 * the name before calling the base checks. Every dependency property here has a change callback
 * that reaches OnPagePropertyChanged, and the hotkey-enable flag also drives HotKeyTextBoxEnabled.
 */
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Controls.ViewModels;
using OemResources = SolneDor.TextResources.OemResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// UpdateViewModel and UpdateEntity cast LayerHeavyweightEntity to Button, so this page only
    /// works for entities of that type.
    /// </summary>
    public class ButtonGeneralConfigPageViewModel : ConfigPageViewModel
    {
        public static readonly System.Windows.DependencyProperty NameProperty =
           DependencyProperty.Register("Name", typeof(string), typeof(ButtonGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty SortIndexProperty =
            DependencyProperty.Register("SortIndex", typeof(int), typeof(ButtonGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Holds the custom images from the last load; its count is compared with the freshly
        /// fetched image count to decide whether custom icon entries are added again.
        /// </summary>
        private List<CustomMediaEntry> _customIconsList = new List<CustomMediaEntry>();

        /// <summary>
        /// The callback fires only when a different list instance is assigned, not when the
        /// selection inside the list changes; selection changes reach the page through the
        /// SelectionChanged subscription in the constructor.
        /// </summary>
        public static readonly DependencyProperty AvailableMediadIDsProperty =
            DependencyProperty.Register("AvailableMediadIDs", typeof(GenericListViewModel<ImageIdentifier>), typeof(ButtonGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public static readonly DependencyProperty AssignCamProperty =
            DependencyProperty.Register("AssignCam", typeof(bool), typeof(ButtonGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Defaults to false; its callback also copies the new value into HotKeyTextBoxEnabled, so
        /// the hotkey box follows this flag.
        /// </summary>
        public static readonly DependencyProperty EnableUserHotKeyProperty =
            DependencyProperty.Register("EnableUserHotKey", typeof(bool), typeof(ButtonGeneralConfigPageViewModel), new UIPropertyMetadata(false, OnEnableHotkyPropertyChanged));

        public static readonly DependencyProperty HotKeyTextBoxEnabledProperty =
            DependencyProperty.Register("HotKeyTextBoxEnabled", typeof(bool), typeof(ButtonGeneralConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));

        /// <summary>
        /// Key.None is the default, and UpdateViewModel treats a stored Key.None as "no hotkey",
        /// loading it with the enable flag off.
        /// </summary>
        public static readonly DependencyProperty HotKeyValueProperty =
           DependencyProperty.Register("HotKeyValue", typeof(Key), typeof(ButtonGeneralConfigPageViewModel), new UIPropertyMetadata(Key.None, OnPagePropertyChanged));

        public static readonly DependencyProperty HotKeyModifierAltProperty =
          DependencyProperty.Register("HotKeyModifierAlt", typeof(bool), typeof(ButtonGeneralConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));

        /// <summary>
        /// Loaded from and saved to the entity's HotKeyModifierControl.
        /// </summary>
        public static readonly DependencyProperty HotKeyModifierStrgProperty =
            DependencyProperty.Register("HotKeyModifierStrg", typeof(bool), typeof(ButtonGeneralConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));

        private static void OnHotKeyModifierChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            OnPagePropertyChanged(source, e);
        }

        private EntitySelectionListViewModel _availableVideoSources;

        /// <summary>
        /// Off the UI thread, the getter blocks on Dispatcher.Invoke, but the setter only queues
        /// the change with BeginInvoke and returns at once. A read right after an off-thread set
        /// may therefore still return the old value. HotKeyModifierStrg and HotKeyValue follow the
        /// same pattern.
        /// </summary>
        public bool HotKeyModifierAlt
        {
            get
            {
                if (!this.CheckAccess())
                {
                    return this.Dispatcher.Invoke<bool>(() => HotKeyModifierAlt);
                }

                return (bool)this.GetValue(HotKeyModifierAltProperty);
            }
            set
            {
                if (!this.CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => HotKeyModifierAlt = value));
                    return;
                }

                this.SetValue(HotKeyModifierAltProperty, value);
            }
        }


        public bool HotKeyModifierStrg
        {
            get
            {
                if (!this.CheckAccess())
                {
                    return this.Dispatcher.Invoke<bool>(() => HotKeyModifierStrg);
                }

                return (bool)this.GetValue(HotKeyModifierStrgProperty);
            }
            set
            {
                if (!this.CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => HotKeyModifierStrg = value));
                    return;
                }

                this.SetValue(HotKeyModifierStrgProperty, value);
            }
        }
        public Key HotKeyValue
        {
            get
            {
                if (!this.CheckAccess())
                {
                    return this.Dispatcher.Invoke<Key>(() => HotKeyValue);
                }

                return (Key)this.GetValue(HotKeyValueProperty);
            }
            set
            {
                if (!this.CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => HotKeyValue = value));
                    return;
                }

                this.SetValue(HotKeyValueProperty, value);
            }
        }

        /// <summary>
        /// Unlike the three hotkey properties above, this one does not marshal to the dispatcher,
        /// so it must be used on this object's own thread, where GetValue and SetValue require
        /// access.
        /// </summary>
        public bool HotKeyTextBoxEnabled
        {
            get
            {
                return (bool)this.GetValue(HotKeyTextBoxEnabledProperty);
            }
            set
            {
                this.SetValue(HotKeyTextBoxEnabledProperty, value);
            }
        }


        /// <summary>
        /// Reports the change to the page, then mirrors the new enable state into
        /// HotKeyTextBoxEnabled. Setting EnableUserHotKey in UpdateViewModel therefore also enables
        /// or disables the hotkey box.
        /// </summary>
        private static void OnEnableHotkyPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            OnPagePropertyChanged(source, e);

            ButtonGeneralConfigPageViewModel buttVM = source as ButtonGeneralConfigPageViewModel;
            if (buttVM != null)
            {
                if (e.NewValue != e.OldValue)
                    buttVM.HotKeyTextBoxEnabled = (bool)e.NewValue;
            }
        }

        public bool EnableUserHotKey
        {
            get
            {
                return (bool)this.GetValue(EnableUserHotKeyProperty);
            }
            set
            {
                this.SetValue(EnableUserHotKeyProperty, value);
            }
        }

        public string Name
        {
            get
            {
                return (string)this.GetValue(NameProperty);
            }
            set
            {
                this.SetValue(NameProperty, value);
            }
        }

        public int SortIndex
        {
            get
            {
                return (int)this.GetValue(SortIndexProperty);
            }
            set
            {
                this.SetValue(SortIndexProperty, value);
            }
        }

        public GenericListViewModel<ImageIdentifier> AvailableMediadIDs
        {
            get
            {
                return (GenericListViewModel<ImageIdentifier>)this.GetValue(AvailableMediadIDsProperty);
            }
            set
            {
                this.SetValue(AvailableMediadIDsProperty, value);
            }
        }

        public bool AssignCam
        {
            get
            {
                return (bool)this.GetValue(AssignCamProperty);
            }
            set
            {
                this.SetValue(AssignCamProperty, value);
            }
        }

        /// <summary>
        /// A plain CLR property that signals through RaisePropertyChanged rather than the
        /// dependency property system; assigning an instance equal to the current one raises
        /// nothing.
        /// </summary>
        public EntitySelectionListViewModel AvailableVideoSources
        {
            get
            {
                return _availableVideoSources;
            }
            private set
            {
                if (Equals(_availableVideoSources, value))
                {
                    return;
                }
                _availableVideoSources = value;
                this.RaisePropertyChanged("AvailableVideoSources");
            }
        }

        /// <summary>
        /// Passed as a callback into the EntitySelectionListViewModel built in UpdateViewModel; it
        /// forwards to OnPagePropertyChanged with default event args, since no dependency property
        /// of this page changed.
        /// </summary>
        private void AvailableVideoSourcesChange()
        {
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// IgnoreModified is held true only while the caption and the icon list are set up, then
        /// cleared again.
        /// </summary>
        public ButtonGeneralConfigPageViewModel() : base()
        {
            this.IgnoreModified = true;

            PageCaption = Resource1.Common_General;

            AvailableMediadIDs = new GenericListViewModel<ImageIdentifier>();

            // Forwards selection changes inside the icon list, which the dependency property
            // callback alone never sees.
            AvailableMediadIDs.SelectionChanged += item => OnPropertyChanged(AvailableMediadIDs, EventArgs.Empty);

            this.IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Raised after the base call and kept true for the whole load, then cleared on the
            // last line of this method.
            IgnoreModified = true;

            Guid instID = ApplicationViewModel.ViewModel.ConfigModeInstallationID;

            // If the fetch fails or returns no value, no custom icons are added, but the built-in
            // button icons below still are.
            MethodResult<CustomMediaInfo> result = EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>(1067L, null);
            if (result.Result == Error.OK && result.ReturnValue != null)
            {
                if (this._customIconsList == null)
                {
                    this._customIconsList = new List<CustomMediaEntry>();
                }

                // Example: if the cached list holds 3 entries and the fetch returns 3 images,
                // nothing is added. If it returns 4, the cache is replaced by those 4, and an
                // entry is appended for each of them.
                if (result.ReturnValue.Images.Count != this._customIconsList.Count)
                {
                    this._customIconsList = new List<CustomMediaEntry>(result.ReturnValue.Images);

                    foreach (CustomMediaEntry entry in this._customIconsList)
                    {
                        ImageIdentifier tmp = new ImageIdentifier(instID, entry.BlobID, entry.Name, 16);
                        AvailableMediadIDs.Elements.Add(tmp);
                    }
                }
            }

            // The built-in entries are appended after any custom ones, each captioned with a
            // resource text chosen by OemResources.IsOnSSIVersion followed by a space and the ID.
            foreach (long buttonIDIndex in ConstantUiBlobIDs.ButtonIDs)
            {
                if (OemResources.IsOnSSIVersion)
                {
                    AvailableMediadIDs.Elements.Add(new ImageIdentifier(instID, buttonIDIndex, Resource1.Configuration_UserRights_TriggerUse + " " + buttonIDIndex, 16));
                }
                else
                {
                    AvailableMediadIDs.Elements.Add(new ImageIdentifier(instID, buttonIDIndex, Resource1.Configuration_UserRights_ButtonUse + " " + buttonIDIndex, 16));
                }
            }

            Name = LayerHeavyweightEntity.Name;
            SortIndex = ((Button)LayerHeavyweightEntity).SortKey;
            // The icon is selected by matching MediaID against every entry in the list, custom and
            // built-in alike.
            AvailableMediadIDs.SelectedItem = AvailableMediadIDs.Elements.Find(t => t.MediaID == LayerHeavyweightEntity.MediaID);


            // A stored hotkey other than Key.None counts as enabled, and only then are the stored
            // modifiers loaded; otherwise the flag and both modifiers are cleared.
            HotKeyValue = ((Button)LayerHeavyweightEntity).HotKey;
            if (HotKeyValue != Key.None)
            {
                EnableUserHotKey = true;
                HotKeyModifierAlt = ((Button)LayerHeavyweightEntity).HotKeyModifierAlt;
                HotKeyModifierStrg = ((Button)LayerHeavyweightEntity).HotKeyModifierControl;
            }
            else
            {
                EnableUserHotKey = false;
                HotKeyModifierAlt = false;
                HotKeyModifierStrg = false;
            }

            // AssignedCam uses -1 for "no camera", so AssignCam only shows as set when the flag is
            // on and a camera ID is stored.
            AssignCam = ((Button)LayerHeavyweightEntity).AssignCam && ((Button)LayerHeavyweightEntity).AssignedCam > -1;

            // A new selection list is built on each load, limited to VIDEOSEQUENCE entities of the
            // Devices branch under this entity's branch.
            AvailableVideoSources = new EntitySelectionListViewModel(entityAgent, LayerLightweightEntity.GetBranchID(), EntitySelectionBranches.Devices, new List<EntityType> { EntityType.VIDEOSEQUENCE }, vs => false, vs => true, false, AvailableVideoSourcesChange, false);


            // A video sequence is preselected only under the same condition as AssignCam above;
            // otherwise the selection is null.
            AvailableVideoSources.SelectedEntry = ((Button)LayerHeavyweightEntity).AssignCam && ((Button)LayerHeavyweightEntity).AssignedCam > -1 ? AvailableVideoSources.Elements.Find(vs => vs.ID == ((Button)LayerHeavyweightEntity).AssignedCam) : null;

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Writes the page back to the entity. The camera is kept only when AssignCam is
            // checked and a video source is selected. For example, AssignCam checked with nothing
            // selected saves AssignCam as false and AssignedCam as -1.
            LayerHeavyweightEntity.Name = Name;
            ((Button)LayerHeavyweightEntity).SortKey = SortIndex;
            // If no icon is selected, the stored MediaID is kept.
            if (AvailableMediadIDs.SelectedItem != null)
                LayerHeavyweightEntity.MediaID = AvailableMediadIDs.SelectedItem.MediaID;
            ((Button)LayerHeavyweightEntity).AssignCam = AssignCam && AvailableVideoSources.SelectedEntry != null;
            ((Button)LayerHeavyweightEntity).AssignedCam = AssignCam && AvailableVideoSources.SelectedEntry != null ? AvailableVideoSources.SelectedEntry.ID : -1;

            // A disabled hotkey is stored as Key.None with both modifiers false, which
            // UpdateViewModel reads back as disabled. An enabled hotkey left at Key.None is also
            // read back as disabled on the next load.
            if (EnableUserHotKey)
            {
                ((Button)LayerHeavyweightEntity).HotKey = HotKeyValue;
                ((Button)LayerHeavyweightEntity).HotKeyModifierAlt = HotKeyModifierAlt;
                ((Button)LayerHeavyweightEntity).HotKeyModifierControl = HotKeyModifierStrg;
            }
            else
            {
                ((Button)LayerHeavyweightEntity).HotKey = System.Windows.Input.Key.None;
                ((Button)LayerHeavyweightEntity).HotKeyModifierAlt = false;
                ((Button)LayerHeavyweightEntity).HotKeyModifierControl = false;
            }
        }

        public override DataValidResult DataValid()
        {
            // When the name is rejected, NameValid's own message is used if it has one; otherwise
            // a "name not unique" text formatted with the name is returned.
            DataValidResult validName = NameValid(Name);
            if (!validName.IsValid)
            {
                bool validNameMessageIsNullOrEmpty = validName.Message == null || validName.Message.Equals(string.Empty);
                string message = string.Format(Resource1.AddEntityNameNotUniqueButton, Name);
                string finalMessage = validNameMessageIsNullOrEmpty ? message : validName.Message;
                return new DataValidResult(false, finalMessage);
            }

            // Base validation runs only once the name has passed.
            return base.DataValid();
        }
    }
}
