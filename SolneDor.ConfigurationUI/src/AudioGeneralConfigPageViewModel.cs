using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ViewModel for <see cref="AudioConfigLayerViewModel"/>.
    /// </summary>
    public class AudioGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Name"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(AudioGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="SipAddress"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty SipAddressProperty = DependencyProperty.Register("SipAddress", typeof(string), typeof(AudioGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AssignDTMFSequence"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty AssignDTMFSequenceProperty = DependencyProperty.Register("AssignDTMFSequence", typeof(bool), typeof(AudioGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AssignedDTMFSequence"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty AssignedDTMFSequenceProperty = DependencyProperty.Register("AssignedDTMFSequence", typeof(string), typeof(AudioGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AssignSolneDorButton"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty AssignSolneDorButtonProperty = DependencyProperty.Register("AssignSolneDorButton", typeof(bool), typeof(AudioGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AvailableSolneDorButtons"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty AvailableSolneDorButtonsProperty = DependencyProperty.Register("AvailableSolneDorButtons",
            typeof(GenericListViewModel<LightweightEntity>),
            typeof(AudioGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        

        /// <summary>
        /// Identifies the <see cref="AssignDTMFSequenceOnStart"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty AssignDTMFSequenceOnStartProperty = DependencyProperty.Register("AssignDTMFSequenceOnStart", typeof(bool),
            typeof(AudioGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AssignDTMFSequenceOnEnd"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty AssignDTMFSequenceOnEndProperty = DependencyProperty.Register("AssignDTMFSequenceOnEnd", typeof(bool),
            typeof(AudioGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AssignedDTMFSequenceOnStart"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty AssignedDTMFSequenceOnStartProperty = DependencyProperty.Register("AssignedDTMFSequenceOnStart", typeof(string),
            typeof(AudioGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AssignedDTMFSequenceOnEnd"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty AssignedDTMFSequenceOnEndProperty = DependencyProperty.Register("AssignedDTMFSequenceOnEnd", typeof(string),
            typeof(AudioGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        /// <summary>
        /// Identifies the <see cref="CommandEnabled"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty CommandEnabledProperty = DependencyProperty.Register("CommandEnabled", typeof(bool), typeof(AudioGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="EntityEnabled"/> dependency Property.
        /// </summary>
        public static readonly DependencyProperty EntityEnabledProperty = DependencyProperty.Register("EntityEnabled", typeof(bool), typeof(AudioGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SIP-Address.
        /// </summary>
        /// <value>
        /// The SIP-Address.
        /// </value>
        public string SipAddress
        {
            get { return (string)GetValue(SipAddressProperty); }
            set { SetValue(SipAddressProperty, value); }
        }

        /// <summary>
        /// Backing field for a plain CLR property, so changes reach the view through
        /// RaisePropertyChanged rather than dependency property metadata.
        /// </summary>
        private EntitySelectionListViewModel _deviceManagements;

        /// <summary>
        /// Gets or sets the device management.
        /// </summary>
        /// <value>
        /// The device management.
        /// </value>
        public EntitySelectionListViewModel DeviceManagements
        {
            get { return _deviceManagements; }
            private set
            {
                if (Equals(_deviceManagements, value))
                {
                    return;
                }

                _deviceManagements = value;
                RaisePropertyChanged("DeviceManagements");
            }
        }

        /// <summary>
        /// Callback handed to the device management selection list; it routes a selection change
        /// through the same handler the dependency properties use, so picking a device marks the
        /// page as modified.
        /// </summary>
        private void OnDeviceManagementsChange()
        {
            // No real property changed here, so an empty default event argument is passed; the
            // handler must not rely on its contents.
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        /// <summary>
        /// Gets or sets a value indicating whether [assign dtmf sequence].
        /// </summary>
        /// <value>
        /// <c>true</c> if [assign dtmf sequence]; otherwise, <c>false</c>.
        /// </value>
        public bool AssignDTMFSequence
        {
            get { return (bool)GetValue(AssignDTMFSequenceProperty); }
            set { SetValue(AssignDTMFSequenceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the assigned dtmf sequence.
        /// </summary>
        /// <value>
        /// The assigned dtmf sequence.
        /// </value>
        public string AssignedDTMFSequence
        {
            get { return (string)GetValue(AssignedDTMFSequenceProperty); }
            set { SetValue(AssignedDTMFSequenceProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [assign solnedor button].
        /// </summary>
        /// <value>
        /// <c>true</c> if [assign solnedor button]; otherwise, <c>false</c>.
        /// </value>
        public bool AssignSolneDorButton
        {
            get { return (bool)GetValue(AssignSolneDorButtonProperty); }
            set { SetValue(AssignSolneDorButtonProperty, value); }
        }

        /// <summary>
        /// Gets or sets the available solneDor buttons.
        /// </summary>
        /// <value>
        /// The available solneDor buttons.
        /// </value>
        public GenericListViewModel<LightweightEntity> AvailableSolneDorButtons
        {
            get { return (GenericListViewModel<LightweightEntity>)GetValue(AvailableSolneDorButtonsProperty); }
            set { SetValue(AvailableSolneDorButtonsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [assign dtmf sequence on start].
        /// </summary>
        /// <value>
        /// <c>true</c> if [assign dtmf sequence on start]; otherwise, <c>false</c>.
        /// </value>
        public bool AssignDTMFSequenceOnStart
        {
            get { return (bool)GetValue(AssignDTMFSequenceOnStartProperty); }
            set { SetValue(AssignDTMFSequenceOnStartProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [assign dtmf sequence on end].
        /// </summary>
        /// <value>
        /// <c>true</c> if [assign dtmf sequence on end]; otherwise, <c>false</c>.
        /// </value>
        public bool AssignDTMFSequenceOnEnd
        {
            get { return (bool)GetValue(AssignDTMFSequenceOnEndProperty); }
            set { SetValue(AssignDTMFSequenceOnEndProperty, value); }
        }

        /// <summary>
        /// Gets or sets the assigned dtmf sequence on start.
        /// </summary>
        /// <value>
        /// The assigned dtmf sequence on start.
        /// </value>
        public string AssignedDTMFSequenceOnStart
        {
            get { return (string)GetValue(AssignedDTMFSequenceOnStartProperty); }
            set { SetValue(AssignedDTMFSequenceOnStartProperty, value); }
        }

        /// <summary>
        /// Gets or sets the assigned dtmf sequence on end.
        /// </summary>
        /// <value>
        /// The assigned dtmf sequence on end.
        /// </value>
        public string AssignedDTMFSequenceOnEnd
        {
            get { return (string)GetValue(AssignedDTMFSequenceOnEndProperty); }
            set { SetValue(AssignedDTMFSequenceOnEndProperty, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [command enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [command enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool CommandEnabled
        {
            get { return (bool)GetValue(CommandEnabledProperty); }
            set { SetValue(CommandEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [entity enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [entity enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool EntityEnabled
        {
            get { return (bool)GetValue(EntityEnabledProperty); }
            set { SetValue(EntityEnabledProperty, value); }
        }

        #endregion
        /// <summary>
        /// Gets the audio server heavyweight entity.
        /// </summary>
        /// <value>
        /// The audio server heavyweight entity.
        /// </value>
        public HeavyweightEntity AudioServerHeavyweightEntity => (ConfigLayerViewModel as AudioConfigLayerViewModel).AudioServerHeavyweightEntity;

        /// <summary>
        /// The command whose values were loaded into the page, or null when none was loaded.
        /// </summary>
        private AudioCommandButton _loadedCommand;
        /// <summary>
        /// Initializes a new instance of the <see cref="AudioGeneralConfigPageViewModel"/> class.
        /// </summary>
        public AudioGeneralConfigPageViewModel()
        {
            // IgnoreModified stays true while the defaults are set, so building the page does not
            // count as a user edit.
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;

            AvailableSolneDorButtons = new GenericListViewModel<LightweightEntity>();
            // SelectedItem belongs to the nested list, not to this page, so it is watched through
            // a descriptor; choosing another button then raises OnPropertyChanged on the page.
            DependencyPropertyDescriptor.FromProperty(GenericListViewModel<LightweightEntity>.SelectedItemProperty, typeof(GenericListViewModel<LightweightEntity>))
                .AddValueChanged(AvailableSolneDorButtons, OnPropertyChanged);
            IgnoreModified = false;
        }

        /// <summary>
        /// Method to inherit from to update the view model entries.
        /// </summary>
        /// <param name="entityAgent">The entity agent that is used to get the entities.</param>
        /// <param name="ignoreModified">Indicator if the modified should be called.</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // Suppresses modified notifications while the properties are loaded from the entities;
            // it is reset only at the very end of the method.
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            Name = LayerHeavyweightEntity.Name;
            EntityEnabled = LayerHeavyweightEntity.Enabled;
            SipAddress = ((AudioServerEntity)AudioServerHeavyweightEntity).SIPAddress;

            // The list is cleared first, so every call to this method loads the whole set once.
            AvailableSolneDorButtons.Elements.Clear();
            foreach (LightweightEntity item in InstallationManager.GetLightweightEntitiesByType(EntityType.AUDIO_COMMAND_BUTTON))
            {
                AvailableSolneDorButtons.Elements.Add(item);
            }

            AudioServerEntity audioServer = (AudioServerEntity)AudioServerHeavyweightEntity;
            // An REID of zero or below means no device management is linked, so usedDevice stays
            // null and nothing is looked up.
            LightweightEntity usedDevice = audioServer.REID > 0
                ? InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(audioServer.REID)
                : null;

            // Replaced on each update; the two lambdas and flags configure the selection list and
            // are passed on unchanged.
            DeviceManagements = new EntitySelectionListViewModel(entityAgent, LayerLightweightEntity.GetBranchID(), EntitySelectionBranches.LocalBranch,
                new List<EntityType> { EntityType.DEVICE_MANAGEMENT }, dm => false, dm => true, false, OnDeviceManagementsChange, false);

            // With no linked device the predicate never matches, so Find returns null and no entry
            // is selected.
            DeviceManagements.SelectedEntry = DeviceManagements.Elements
                .Find(dm => usedDevice != null && dm.ID == usedDevice.ID);

            // Only the first enabled command is read, because each branch ends with break.
            // Disabled commands are skipped but still overwrite CommandEnabled, so the flag ends
            // up reflecting the last command visited.
            _loadedCommand = null;
            foreach (AudioCommandButton command in ((AudioSourceEntity)LayerHeavyweightEntity).Commands)
            {
                CommandEnabled = command.Enabled;
                if (!command.Enabled)
                {
                    continue;
                }

                _loadedCommand = command;

                // A DTMF command wins over a button assignment; the button fields are left
                // untouched in that case.
                if (command.UseDTMF)
                {
                    AssignDTMFSequence = true;
                    AssignedDTMFSequence = command.DTMFSequence;
                    break;
                }

                AssignSolneDorButton = true;
                // The selected button is resolved from the installation of the layer, not from the
                // local list, so it may not be an instance from Elements.
                AvailableSolneDorButtons.SelectedItem = InstallationManager.GetLightweightEntity(LayerHeavyweightEntity.InstallationID, command.SolneDorButtonID);

                break;
            }

            // The start and stop sequences load only when enabled; otherwise the properties keep
            // whatever values they had before.
            if (((AudioSourceEntity)LayerHeavyweightEntity).StartCommand.Enabled)
            {
                AssignDTMFSequenceOnStart = true;
                AssignedDTMFSequenceOnStart = ((AudioSourceEntity)LayerHeavyweightEntity).StartCommand.DTMFSequence;
            }

            if (((AudioSourceEntity)LayerHeavyweightEntity).StopCommand.Enabled)
            {
                AssignDTMFSequenceOnEnd = true;
                AssignedDTMFSequenceOnEnd = ((AudioSourceEntity)LayerHeavyweightEntity).StopCommand.DTMFSequence;
            }

            IgnoreModified = false;
        }

        /// <summary>
        /// Method to inherit from to update the entities from the view model.
        /// </summary>
        /// <param name="entityAgent">The entity agent that is used to set the entities.</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            ((AudioServerEntity)AudioServerHeavyweightEntity).SIPAddress = SipAddress;
            ((AudioServerEntity)AudioServerHeavyweightEntity).REID = DeviceManagements.SelectedEntry != null ? DeviceManagements.SelectedEntry.ID : -1;
            // The audio server takes the same name as the source layer, so the two always share
            // one name after saving.
            AudioServerHeavyweightEntity.Name = Name;

            // The server entity is written straight away through its installation's agent,
            // separate from the layer entity, which is written by the caller.
            InstallationManager.GetInstance().GetInstallation(AudioServerHeavyweightEntity.InstallationID).EntityAgent.SetEntity(AudioServerHeavyweightEntity);

            LayerHeavyweightEntity.Name = Name;

            ((AudioSourceEntity)LayerHeavyweightEntity).StartCommand.Enabled = AssignDTMFSequenceOnStart;
            ((AudioSourceEntity)LayerHeavyweightEntity).StartCommand.DTMFSequence = AssignedDTMFSequenceOnStart;
            ((AudioSourceEntity)LayerHeavyweightEntity).Enabled = EntityEnabled;
            ((AudioSourceEntity)LayerHeavyweightEntity).StopCommand.Enabled = AssignDTMFSequenceOnEnd;
            ((AudioSourceEntity)LayerHeavyweightEntity).StopCommand.DTMFSequence = AssignedDTMFSequenceOnEnd;

            AudioCommandButton targetCommand = _loadedCommand ?? (((AudioSourceEntity)LayerHeavyweightEntity).Commands[0] as AudioCommandButton);
            targetCommand.Enabled = CommandEnabled;
            targetCommand.UseDTMF = AssignDTMFSequence;

            targetCommand.DTMFSequence = AssignedDTMFSequence;

            // With no button selected, the previous SolneDorButtonID is kept rather than cleared.
            if (AvailableSolneDorButtons.SelectedItem != null)
            {
                targetCommand.SolneDorButtonID = AvailableSolneDorButtons.SelectedItem.ID;
            }
        }

        /// <summary>
        /// Checks if the Configuration Page has valid Data. If not, a status message is displayed.
        /// </summary>
        /// <returns>Is the data currently valid or not</returns>
        /// <remarks>Can be overwritten</remarks>
        public override DataValidResult DataValid()
        {
            DataValidResult nameValid = NameValid(Name);

            if (!nameValid.IsValid)
            {
                // A null or empty message from NameValid is replaced by the generic not-unique
                // text with the name filled in.
                bool messageEmpty = (nameValid.Message == null) || nameValid.Message.Equals(String.Empty);
                string defaultMessage = String.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                string errorMessage = messageEmpty ? defaultMessage : nameValid.Message;

                return new DataValidResult(false, errorMessage);
            }

            // Only checked once the name passes, so a name error hides any error from the base
            // class.
            return base.DataValid();
        }

    }
}
