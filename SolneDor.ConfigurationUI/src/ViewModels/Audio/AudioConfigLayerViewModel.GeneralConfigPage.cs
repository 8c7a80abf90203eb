/*
 * Holds the editable state of an audio source's General page and copies it between the page and
 * two entities. One is the layer's audio source entity; the other is the audio server entity
 * reached through the parent layer view model. UpdateViewModel fills the properties from both
 * entities with IgnoreModified raised, so loading is not counted as a user edit, and UpdateEntity
 * writes the values back. DataValid checks the name before deferring to the base checks. Every
 * dependency property here, and the device-management list through its callback, reports edits
 * through OnPagePropertyChanged.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Audio;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;

#endregion

namespace SolneDor.ConfigurationUI.ViewModels.Audio
{
    /// <summary>
    /// Viewmodel of the General (config) page of an audio source.
    /// </summary>
    public class AudioGeneralConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Backing field for DeviceManagements; a new list is built and stored here on each
        /// UpdateViewModel call.
        /// </summary>
        private EntitySelectionListViewModel _deviceManagements;

        #region Name (Dependency Property)

        /// <summary>
        /// All dependency properties on this page register OnPagePropertyChanged as their change
        /// callback, so any value set from the view goes through the page's change handling.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(nameof(Name), typeof(string), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        public string Name
        {
            get => (string) GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        #endregion Name (Dependency Property)

        #region SipAddress (Dependency Property)

        /// <summary>
        /// Read from and written to the audio server entity, not to the audio source entity that
        /// holds the name and commands.
        /// </summary>
        public static readonly DependencyProperty SipAddressProperty =
            DependencyProperty.Register(nameof(SipAddress), typeof(string), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        public string SipAddress
        {
            get => (string) GetValue(SipAddressProperty);
            set => SetValue(SipAddressProperty, value);
        }

        #endregion SipAddress (Dependency Property)

        /// <summary>
        /// The <see cref="DeviceManagements"/> property's get/set for <see cref="EntitySelectionListViewModel"/>.
        /// </summary>
        public EntitySelectionListViewModel DeviceManagements
        {
            get => _deviceManagements;
            private set
            {
                // Skips the notification when the same instance is assigned again, so bindings are
                // not refreshed needlessly.
                if (Equals(_deviceManagements, value))
                    return;
                _deviceManagements = value;
                
                RaisePropertyChanged(nameof(DeviceManagements));
            }
        }

        /// <summary>
        /// Passed to the device-management list as its change callback. No dependency property is
        /// involved, so default event args are sent and the handler receives args with no Property
        /// set.
        /// </summary>
        private void OnDeviceManagementsChange()
        {
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        #region AssignDTMFSequence (Dependency Property)

        /// <summary>
        /// Set to true during load when the first enabled command button uses DTMF;
        /// AssignSolneDorButton is set instead when that button does not use DTMF.
        /// </summary>
        public static readonly DependencyProperty AssignDTMFSequenceProperty =
            DependencyProperty.Register(nameof(AssignDTMFSequence), typeof(bool), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));


        public bool AssignDTMFSequence
        {
            get => (bool)GetValue(AssignDTMFSequenceProperty);
            set => SetValue(AssignDTMFSequenceProperty, value);
        }

        #endregion AssignDTMFSequence (Dependency Property)

        #region AssignedDTMFSequence (Dependency Property)

        public static readonly DependencyProperty AssignedDTMFSequenceProperty =
            DependencyProperty.Register(nameof(AssignedDTMFSequence), typeof(string), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));


        public string AssignedDTMFSequence
        {
            get => (string)GetValue(AssignedDTMFSequenceProperty);
            set => SetValue(AssignedDTMFSequenceProperty, value);
        }

        #endregion AssignedDTMFSequence (Dependency Property)

        #region AssignSolneDorButton (Dependency Property)

        public static readonly DependencyProperty AssignSolneDorButtonProperty =
            DependencyProperty.Register(nameof(AssignSolneDorButton), typeof(bool), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));


        public bool AssignSolneDorButton
        {
            get => (bool)GetValue(AssignSolneDorButtonProperty);
            set => SetValue(AssignSolneDorButtonProperty, value);
        }

        #endregion AssignSolneDorButton (Dependency Property)

        #region AvailableSolneDorButtons (Dependency Property)

        /// <summary>
        /// Its selection changes do not pass through this dependency property, so the constructor
        /// also forwards the list's SelectionChanged event to the page's change handling.
        /// </summary>
        public static readonly DependencyProperty AvailableSolneDorButtonsProperty =
            DependencyProperty.Register(nameof(AvailableSolneDorButtons), typeof(GenericListViewModel<LightweightEntity>),
                typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));


        public GenericListViewModel<LightweightEntity> AvailableSolneDorButtons
        {
            get => (GenericListViewModel<LightweightEntity>)GetValue(AvailableSolneDorButtonsProperty);
            set => SetValue(AvailableSolneDorButtonsProperty, value);
        }

        #endregion AvailableSolneDorButtons (Dependency Property)

        #region AssignDTMFSequenceOnStart (Dependency Property)

        public static readonly DependencyProperty AssignDTMFSequenceOnStartProperty =
            DependencyProperty.Register(nameof(AssignDTMFSequenceOnStart), typeof(bool), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));


        public bool AssignDTMFSequenceOnStart
        {
            get => (bool)GetValue(AssignDTMFSequenceOnStartProperty);
            set => SetValue(AssignDTMFSequenceOnStartProperty, value);
        }

        #endregion AssignDTMFSequenceOnStart (Dependency Property)

        #region AssignDTMFSequenceOnEnd (Dependency Property)

        public static readonly DependencyProperty AssignDTMFSequenceOnEndProperty =
            DependencyProperty.Register(nameof(AssignDTMFSequenceOnEnd), typeof(bool), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));


        public bool AssignDTMFSequenceOnEnd
        {
            get => (bool)GetValue(AssignDTMFSequenceOnEndProperty);
            set => SetValue(AssignDTMFSequenceOnEndProperty, value);
        }

        #endregion AssignDTMFSequenceOnEnd (Dependency Property)

        #region AssignedDTMFSequenceOnStart (Dependency Property)

        public static readonly DependencyProperty AssignedDTMFSequenceOnStartProperty =
            DependencyProperty.Register(nameof(AssignedDTMFSequenceOnStart), typeof(string), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));


        public string AssignedDTMFSequenceOnStart
        {
            get => (string)GetValue(AssignedDTMFSequenceOnStartProperty);
            set => SetValue(AssignedDTMFSequenceOnStartProperty, value);
        }

        #endregion AssignedDTMFSequenceOnStart (Dependency Property)

        #region AssignedDTMFSequenceOnEnd (Dependency Property)

        public static readonly DependencyProperty AssignedDTMFSequenceOnEndProperty =
            DependencyProperty.Register(nameof(AssignedDTMFSequenceOnEnd), typeof(string), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));
        /// <summary>
        /// During load this takes the Enabled value of each command button visited; on save it is
        /// written only to the first command button.
        /// </summary>
        public bool CommandEnabled
        {
            get => (bool)GetValue(CommandEnabledProperty);
            set => SetValue(CommandEnabledProperty, value);
        }
        public static readonly DependencyProperty CommandEnabledProperty =
            DependencyProperty.Register(nameof(CommandEnabled), typeof(bool), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        public string AssignedDTMFSequenceOnEnd
        {
            get => (string)GetValue(AssignedDTMFSequenceOnEndProperty);
            set => SetValue(AssignedDTMFSequenceOnEndProperty, value);
        }

        #endregion AssignedDTMFSequenceOnEnd (Dependency Property)

        #region EntityEnabled (Dependency Property)

        public static readonly DependencyProperty EntityEnabledProperty =
            DependencyProperty.Register(nameof(EntityEnabled), typeof(bool), typeof(AudioGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));


        public bool EntityEnabled
        {
            get => (bool)GetValue(EntityEnabledProperty);
            set => SetValue(EntityEnabledProperty, value);
        }

        #endregion EntityEnabled (Dependency Property)

        /// <summary>
        /// Direct cast of the hosting layer view model, so an InvalidCastException follows if the
        /// page is hosted by any layer type other than AudioConfigLayerViewModel.
        /// </summary>
        public HeavyweightEntity AudioServerHeavyweightEntity
        {
            get
            {
                var viewModel = (AudioConfigLayerViewModel) ConfigLayerViewModel;
                return viewModel.AudioServerHeavyweightEntity;
            }
        }

        /// <summary>
        /// IgnoreModified is raised around the initial assignments so that setting the caption and
        /// the empty button list does not mark the page as modified.
        /// </summary>
        public AudioGeneralConfigPageViewModel()
        {
            IgnoreModified = true;

            PageCaption = Resource1.Common_General;
            AvailableSolneDorButtons = new GenericListViewModel<LightweightEntity>();
            //handle property change over the changed event of the selected item (needed for handling changed information)
            AvailableSolneDorButtons.SelectionChanged += item => OnPropertyChanged(AvailableSolneDorButtons, EventArgs.Empty);

            IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;

            // The base update runs first because LayerHeavyweightEntity and
            // LayerLightweightEntity, read below, are taken from the state it sets up.
            base.UpdateViewModel(entityAgent, ignoreModified);

            Name = LayerHeavyweightEntity.Name;
            EntityEnabled = LayerHeavyweightEntity.Enabled;
            SipAddress = ((AudioServerEntity)AudioServerHeavyweightEntity).SIPAddress;

            //add SolneDor buttons
            foreach (var lightweightEntity in InstallationManager.GetLightweightEntitiesByType(EntityType.Command))
            {
                AvailableSolneDorButtons.Elements.Add(lightweightEntity);
            }

            // A reference ID above zero is treated as a set device; zero or a negative value, such
            // as the -1 written by UpdateEntity when nothing is selected, gives null.
            LightweightEntity device = ((DeviceEntity)(AudioServerEntity)AudioServerHeavyweightEntity).REID > 0
                                           ? entityAgent.GetLightweightEntity(((DeviceEntity)(AudioServerEntity)AudioServerHeavyweightEntity).REID)
                                           : null;
            // Offers WAM entities from the config branch of this layer's branch, and wires
            // OnDeviceManagementsChange as the list's change callback.
            DeviceManagements = new EntitySelectionListViewModel(entityAgent, LayerLightweightEntity.GetBranchID(), EntitySelectionBranches.Config, new List<EntityType> { EntityType.WAM }, dm => false, dm => true, false, OnDeviceManagementsChange);
            // When device is null the predicate rejects every entry, so no entry can match;
            // otherwise the entry whose ID equals the device's ID is selected.
            DeviceManagements.SelectedEntry = DeviceManagements.Elements.Find(dm => device != null && dm.ID == device.ID);

            var commandButtons = ((AudioSourceEntity)LayerHeavyweightEntity).Commands;
            // Stops at the first enabled button. Example: buttons [disabled, enabled with UseDTMF
            // and sequence "12"] give CommandEnabled true, AssignDTMFSequence true and
            // AssignedDTMFSequence "12". If no button is enabled, CommandEnabled ends with the
            // last button's false; with no buttons at all it keeps its current value.
            foreach (AudioCommandButton commandButton in commandButtons)
            {
                CommandEnabled = commandButton.Enabled;
                if (commandButton.Enabled)
                {
                    if (commandButton.UseDTMF)
                    {
                        AssignDTMFSequence = true;
                        AssignedDTMFSequence = commandButton.DTMFSequence;
                        break;
                    }
                    else
                    {
                        AssignSolneDorButton = true;
                        // Resolves the stored button ID within the layer's installation and
                        // selects that entity in the offered list.
                        AvailableSolneDorButtons.SelectedItem = InstallationManager.GetLightweightEntity(LayerHeavyweightEntity.InstallationID, commandButton.SolneDorButtonID);
                        break;
                    }
                }
            }

            // Only a set of true values: when the start command is disabled, neither start
            // property is touched, and they keep their current values.
            if (((AudioSourceEntity)LayerHeavyweightEntity).StartCommand.Enabled)
            {
                AssignDTMFSequenceOnStart = true;
                AssignedDTMFSequenceOnStart =((AudioSourceEntity)LayerHeavyweightEntity).StartCommand.DTMFSequence;
            }

            if (((AudioSourceEntity)LayerHeavyweightEntity).StopCommand.Enabled)
            {
                AssignDTMFSequenceOnEnd = true;
                AssignedDTMFSequenceOnEnd = ((AudioSourceEntity)LayerHeavyweightEntity).StopCommand.DTMFSequence;
            }

            // Edits made after this point count as modifications.
            IgnoreModified = false;
        }

        /// <summary>
        /// Writes the server entity first and stores it through the entity agent of its own
        /// installation, not through the agent passed in; the layer entity is only changed in
        /// memory here. Requires the first entry of Commands to be an AudioCommandButton, since its
        /// fields are set through an as-cast with no null check.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {

            ((AudioServerEntity)AudioServerHeavyweightEntity).SIPAddress = SipAddress;
            ((DeviceEntity)(AudioServerEntity)AudioServerHeavyweightEntity).REID = DeviceManagements.SelectedEntry?.ID ?? -1;
            ((HeavyweightEntity)(AudioServerEntity)AudioServerHeavyweightEntity).Name = Name;

            // The installation is looked up by the server entity's InstallationID, so the store
            // goes to the installation that owns that entity.
            InstallationManager.GetInstance().GetInstallation(AudioServerHeavyweightEntity.InstallationID).EntityAgent.SetEntity(AudioServerHeavyweightEntity);

            LayerHeavyweightEntity.Name = Name;
            ((AudioSourceEntity)LayerHeavyweightEntity).StartCommand.Enabled = AssignDTMFSequenceOnStart;
            ((AudioSourceEntity)LayerHeavyweightEntity).StartCommand.DTMFSequence = AssignedDTMFSequenceOnStart;
            ((HeavyweightEntity)(AudioSourceEntity)LayerHeavyweightEntity).Enabled = EntityEnabled;

            ((AudioSourceEntity)LayerHeavyweightEntity).StopCommand.Enabled = AssignDTMFSequenceOnEnd;
            ((AudioSourceEntity)LayerHeavyweightEntity).StopCommand.DTMFSequence = AssignedDTMFSequenceOnEnd;
            
            (((AudioSourceEntity)LayerHeavyweightEntity).Commands[0] as AudioCommandButton).Enabled = CommandEnabled;
            (((AudioSourceEntity)LayerHeavyweightEntity).Commands[0] as AudioCommandButton).UseDTMF = AssignDTMFSequence;
            (((AudioSourceEntity)LayerHeavyweightEntity).Commands[0] as AudioCommandButton).DTMFSequence = AssignedDTMFSequence;
            // Without a selection, the stored button ID is left as it was rather than cleared.
            if (AvailableSolneDorButtons.SelectedItem != null)
            {
                (((AudioSourceEntity)LayerHeavyweightEntity).Commands[0] as AudioCommandButton).SolneDorButtonID = AvailableSolneDorButtons.SelectedItem.ID;
            }

            
        }

        /// <summary>
        /// The name check runs before the base checks, so a bad name is reported even when other
        /// data is also invalid.
        /// </summary>
        public override DataValidResult DataValid()
        {
            var nameValid = NameValid(Name);
            if (!nameValid.IsValid)
            {
                // A null or empty message from NameValid is replaced by the not-unique text
                // formatted with the current name; for example, Name "Lobby" with an empty message
                // yields that default text containing "Lobby".
                var emptyMessage = nameValid.Message == null || nameValid.Message.Equals(string.Empty);
                var defaultMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                var message = emptyMessage ? defaultMessage : nameValid.Message;

                return new DataValidResult(false, message);
            }

            return base.DataValid();
            
        }
    }
}
