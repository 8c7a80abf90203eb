/*
 * Holds the persons page of an alarm: the popup message, sound choice, external program, custom
 * sound and the profiles to notify. UpdateViewModel copies an Alarm entity into dependency
 * properties while IgnoreModified is set, and UpdateEntity writes them back. Most properties, and
 * the profile list through ProfilesChange, report edits through OnPagePropertyChanged. Priority is
 * the exception: the alarm layer sets it from the general page and reads it during its own checks.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using TR = SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class AlarmPersonsConfigPageViewModel : ConfigPageViewModel
    {
        #region DependencyProperties

        /// <summary>
        /// Like most properties here, this one is registered with OnPagePropertyChanged as its
        /// change callback, so a user edit reaches the base page's change handling.
        /// </summary>
        public static readonly DependencyProperty UseCustomSoundProperty = DependencyProperty.Register(
            nameof(UseCustomSound), typeof(bool), typeof(AlarmPersonsConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public bool UseCustomSound
        {
            get => (bool)GetValue(UseCustomSoundProperty);
            set => SetValue(UseCustomSoundProperty, value);
        }

        public static readonly DependencyProperty LoopSoundProperty = DependencyProperty.Register(
            nameof(LoopSound), typeof(bool), typeof(AlarmPersonsConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public bool LoopSound
        {
            get => (bool)GetValue(LoopSoundProperty);
            set => SetValue(LoopSoundProperty, value);
        }

        public static readonly DependencyProperty SelectedCustomAlarmSoundProperty = DependencyProperty.Register(
            nameof(SelectedCustomAlarmSound), typeof(CustomMediaEntry), typeof(AlarmPersonsConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public CustomMediaEntry SelectedCustomAlarmSound
        {
            get => (CustomMediaEntry)GetValue(SelectedCustomAlarmSoundProperty);
            set => SetValue(SelectedCustomAlarmSoundProperty, value);
        }

        /// <summary>
        /// Priority has no change callback, so setting it from the general page triggers nothing on
        /// this page.
        /// </summary>
        public static readonly DependencyProperty PriorityProperty = DependencyProperty.Register(
            nameof(Priority), typeof(int), typeof(AlarmPersonsConfigPageViewModel));

        public int Priority
        {
             get => (int)GetValue(PriorityProperty);
             set => SetValue(PriorityProperty, value);
        }

        public static readonly DependencyProperty PopupMessageProperty = DependencyProperty.Register(
            nameof(PopupMessage), typeof(string), typeof(AlarmPersonsConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));
                
        public string PopupMessage
        {
             get => (string)GetValue(PopupMessageProperty);
             set => SetValue(PopupMessageProperty, value);
        }

        public static readonly DependencyProperty UseSoundProperty = DependencyProperty.Register(
            nameof(UseSound), typeof(bool), typeof(AlarmPersonsConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));
        
        public bool UseSound
        {
            get => (bool) GetValue(UseSoundProperty);
            set => SetValue(UseSoundProperty, value);
        }

        public static readonly DependencyProperty SoundTypeProperty = DependencyProperty.Register(
            nameof(SoundType), typeof(int), typeof(AlarmPersonsConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));        
        
        public int SoundType
        {
            get => (int) GetValue(SoundTypeProperty);
            set => SetValue(SoundTypeProperty, value);
        }

        public static readonly DependencyProperty UseProgramProperty = DependencyProperty.Register(
            nameof(UseProgram), typeof(bool), typeof(AlarmPersonsConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));
        
        public bool UseProgram
        {
            get => (bool) GetValue(UseProgramProperty);
            set => SetValue(UseProgramProperty, value);
        }

        public static readonly DependencyProperty ProgramNameProperty = DependencyProperty.Register(
            nameof(ProgramName), typeof(string), typeof(AlarmPersonsConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));
        
        public string ProgramName
        {
            get => (string) GetValue(ProgramNameProperty);
            set => SetValue(ProgramNameProperty, value);
        }

        public static readonly DependencyProperty ProgramArgsProperty = DependencyProperty.Register(
            nameof(ProgramArgs), typeof(string), typeof(AlarmPersonsConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));
        
        public string ProgramArgs
        {
            get => (string) GetValue(ProgramArgsProperty);
            set => SetValue(ProgramArgsProperty, value);
        }

        #endregion // DependencyProperties

        #region Profiles
       
        private EntitySelectionListViewModel _profiles;
        /// <summary>
        /// The private setter raises PropertyChanged only when the new list is not Equals to the
        /// current one, and it is replaced on each UpdateViewModel.
        /// </summary>
        public EntitySelectionListViewModel Profiles
        {
            get => _profiles;
            private set
            {
                if (Equals(_profiles, value))
                {
                    return;
                }

                _profiles = value;
                RaisePropertyChanged(nameof(Profiles));
            }
        }

        /// <summary>
        /// This is passed to the profile list as its change callback and sends it through the same
        /// handler as the dependency properties, using default event args because no single
        /// property changed.
        /// </summary>
        private void ProfilesChange()
        {
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        private ObservableCollection<CustomMediaEntry> _customAlarmSounds;

        public ObservableCollection<CustomMediaEntry> CustomAlarmSounds
        {
            get => _customAlarmSounds;
            set
            {
                if (Equals(_customAlarmSounds, value))
                {
                    return;
                }

                _customAlarmSounds = value;
                RaisePropertyChanged(nameof(CustomAlarmSounds));
            }
        }

        #endregion // Profiles

        #region Constructors

        /// <summary>
        /// The caption is assigned while IgnoreModified is true, the same bracketing that
        /// UpdateViewModel uses when it loads values.
        /// </summary>
        public AlarmPersonsConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = TR.Resource1.Configuration_Alarm_Persons;
            IgnoreModified = false;
        }

        #endregion // Constructors

        #region Methods

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base call runs first; every line below casts LayerHeavyweightEntity to Alarm and
            // reads LayerLightweightEntity.
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;
            PopupMessage     = ((Alarm)LayerHeavyweightEntity).PopupMessage;
            // The two entity flags are folded into one switch plus a type. Activate alone gives
            // UseSound true and SoundType 1, and trigger alone gives true and 2. If both are set,
            // UseSound is false and SoundType is 2 because the trigger check runs last. If neither
            // is set, both are false and 0.
            UseSound         = ((Alarm)LayerHeavyweightEntity).SoundOnActivate ^ ((Alarm)LayerHeavyweightEntity).SoundOnTrigger;
            SoundType        = 0;
            SoundType        = ((Alarm)LayerHeavyweightEntity).SoundOnActivate ? 1 : SoundType;
            SoundType        = ((Alarm)LayerHeavyweightEntity).SoundOnTrigger ? 2 : SoundType;
            // Without an ExternalProgram, the program is off and the name and arguments load as
            // empty strings.
            UseProgram       = ((Alarm)LayerHeavyweightEntity).ExternalProgram != null && ((Alarm)LayerHeavyweightEntity).ExternalProgram.DoExecute;
            ProgramName      = ((Alarm)LayerHeavyweightEntity).ExternalProgram != null ? ((Alarm)LayerHeavyweightEntity).ExternalProgram.Cmd : string.Empty;
            ProgramArgs      = ((Alarm)LayerHeavyweightEntity).ExternalProgram != null ? ((Alarm)LayerHeavyweightEntity).ExternalProgram.Args : string.Empty;
            // Profiles from the layer group branch are offered without filtering, those listed in
            // the alarm's ProfileIDs start out selected, and selection changes call
            // ProfilesChange.
            Profiles         = new EntitySelectionListViewModel(
                                    entityAgent, 
                                    LayerLightweightEntity.GetBranchID(), 
                                    EntitySelectionBranches.LayerGroup,
                                    new List<EntityType>(EntityTypeLists.Profile),
                                    p => ((Alarm)LayerHeavyweightEntity).ProfileIDs.Contains(p.ID),
                                    p => true,
                                    false,
                                    ProfilesChange,
                                    false);


            // The list of custom sounds comes from the CustomMediaInfo entity with the fixed ID
            // 1067 and is read through the EntityAgent property, not the entityAgent parameter. An
            // error or a null entity leaves the list empty.
            var customAlarmSoundResult = EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>(1067L);
            if (customAlarmSoundResult.Result == Error.OK && customAlarmSoundResult.ReturnValue != null)
            {
                CustomAlarmSounds = new ObservableCollection<CustomMediaEntry>(customAlarmSoundResult.ReturnValue.Sounds);
            }
            else
            {
                CustomAlarmSounds = new ObservableCollection<CustomMediaEntry>();
            }

            // A stored CustomSoundId of 0 means no sound is set, so the first entry is preselected
            // instead. With an empty list and an ID of 0, the selection keeps its previous value.
            if (((Alarm)LayerHeavyweightEntity).CustomSoundId != 0)
            {
                SelectedCustomAlarmSound = CustomAlarmSounds.Find(
                    s => s.BlobID == ((Alarm)LayerHeavyweightEntity).CustomSoundId);
            }
            else if (CustomAlarmSounds.Count > 0)
            {
                SelectedCustomAlarmSound = CustomAlarmSounds[0];
            }

            UseCustomSound = ((Alarm)LayerHeavyweightEntity).UseCustomSound;
            LoopSound      = ((Alarm)LayerHeavyweightEntity).LoopSound;
            IgnoreModified = false;
        }

        /// <summary>
        /// Sound flags are rebuilt so that at most one is true; for example, UseSound true with
        /// SoundType 2 sets SoundOnTrigger and clears SoundOnActivate. ExternalProgram is always
        /// replaced, with an empty ExternalProgram when the program is off.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            ((Alarm)LayerHeavyweightEntity).PopupMessage     = PopupMessage;
            ((Alarm)LayerHeavyweightEntity).SoundOnActivate  = UseSound && SoundType == 1;
            ((Alarm)LayerHeavyweightEntity).SoundOnTrigger   = UseSound && SoundType == 2;
            ((Alarm)LayerHeavyweightEntity).ExternalProgram  = UseProgram ? new ExternalProgram(ProgramName, ProgramArgs) : new ExternalProgram();
            ((Alarm)LayerHeavyweightEntity).ProfileIDs.Clear();
            // ProfileIDs was cleared just before, so it ends up holding exactly the IDs selected
            // in the list, in list order.
            foreach (var p in Profiles.Elements)
            {
                if (p.IsSelected)
                {
                    ((Alarm)LayerHeavyweightEntity).ProfileIDs.Add(p.ID);
                }
            }

            // With no sound selected, the entity keeps the CustomSoundId it had, while
            // UseCustomSound and LoopSound are written in every case.
            if (SelectedCustomAlarmSound != null)
            {
                ((Alarm)LayerHeavyweightEntity).CustomSoundId = SelectedCustomAlarmSound.BlobID;
            }
            ((Alarm)LayerHeavyweightEntity).UseCustomSound = UseCustomSound;
            ((Alarm)LayerHeavyweightEntity).LoopSound = LoopSound;
        }

        #endregion // Methods
    }
}
