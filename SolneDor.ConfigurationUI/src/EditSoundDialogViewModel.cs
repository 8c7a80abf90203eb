/*
 * Backs the sound editing dialog by holding the name and path, letting the user pick a new file,
 * playing and stopping it, and recording the outcome in Result. After the dialog closes, the
 * caller reads NameChanged, SoundChanged and NewSoundPath. NameChanged is raised by the dependency
 * property callback and never cleared. Because the callback runs whenever Name gets a value
 * different from the empty default, the constructor's own assignment already sets it for any other
 * name. SoundChanged is set by AddNewSound. Both the OK and Abort handlers stop playback before
 * setting Result.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

using SolneDor.Base;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Viewmodel for EditSoundDialog
    /// </summary>
    public class EditSoundDialogViewModel : DependencyObject
    {
        // Name property changed
        public bool NameChanged;

        // Sound changed
        public bool SoundChanged;

        #region DP - Name

        /// <summary>
        /// DependencyProeprty for Name
        /// </summary>
        public static readonly DependencyProperty NameProperty
            = DependencyProperty.Register("Name", typeof(string), typeof(EditSoundDialogViewModel),
                                          new UIPropertyMetadata(string.Empty, NamePropertyChanged));

        // Name of Sound
        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);

            }
        }
        /// <summary>
        /// WPF calls this only when the value actually differs. For example, a name of "Bell"
        /// passed to the constructor sets the flag, while "" does not.
        /// </summary>
        private static void NamePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var dataContext = sender as EditSoundDialogViewModel;
            if (dataContext != null)
                dataContext.NameChanged = true;
        }
        #endregion

        #region DP - SoundPath

        /// <summary>
        /// DependencyProeprty for SoundPath
        /// </summary>
        public static readonly DependencyProperty SoundPathProperty
            = DependencyProperty.Register("SoundPath", typeof(string), typeof(EditSoundDialogViewModel),
                                          new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The play command uses this path; NewSoundPath is filled only when the user picks a file.
        /// </summary>
        public string SoundPath
        {
            get
            {
                return (string)GetValue(SoundPathProperty);
            }
            set
            {
                SetValue(SoundPathProperty, value);

            }
        }
        #endregion

        #region DP - Play&Stop

        /// <summary>
        /// DependencyProeprty for PlayEnabled
        /// </summary>
        public static readonly DependencyProperty PlayEnabledProperty
            = DependencyProperty.Register("PlayEnabled", typeof(bool), typeof(EditSoundDialogViewModel),
                                          new UIPropertyMetadata(true));

        /// <summary>
        /// Property that enables playing a sound
        /// </summary>
        public bool PlayEnabled
        {
            get
            {
                return (bool)GetValue(PlayEnabledProperty);
            }
            set
            {
                SetValue(PlayEnabledProperty, value);
            }
        }
        #endregion

        #region Properties

        // Command Ok
        public ICommand OkCommand { get; set; }

        // Command Abort
        public ICommand AbortCommand { get; set; }

        // Command NewSound
        public ICommand NewSoundCommand { get; set; }

        // Command PlaySound
        public ICommand PlaySound { get; set; }

        // Command StopSound
        public ICommand StopSound { get; set; }

        // Result of Dialog
        public VmsDialogResult Result = VmsDialogResult.None;

        // Path of NewSoundPath
        public string NewSoundPath = string.Empty;
        #endregion

        #region Constructors

        /// <summary>
        /// Viewmodel for EditSoundDialog.
        /// </summary>
        /// <param name="soundPath">The current soundpath of the sound that should be edited.</param>
        /// <param name="name">The current name of the sound that should be edited.</param>
        public EditSoundDialogViewModel(string soundPath, string name)
        {
            Name = name;
            SoundPath = soundPath;
            this.OkCommand = new RelayCommand(param => this.OkHandler());
            this.AbortCommand = new RelayCommand(param => this.AbortHandler());
            this.NewSoundCommand = new RelayCommand(param => this.AddNewSound());
            this.PlaySound = new RelayCommand(param => this.PlaySoundHandler());
            this.StopSound = new RelayCommand(param => this.StopSoundHandler());

            // File.Exists returns false for a null, empty or missing path, so play starts disabled
            // in those cases even though the metadata default is true.
            if (File.Exists(SoundPath))
            {
                PlayEnabled = true;
            }
            else
            {
                PlayEnabled = false;
            }

        }
        #endregion

        #region Commands

        // New Sound Command
        private void AddNewSound()
        {
            var openFileDialog = new OpenFileDialog();
            // MP3 is listed first, so it is the filter shown when the dialog opens.
            openFileDialog.Filter = "MP3 (*.mp3)|*.mp3|" + SolneDor.TextResources.Resource1.CustomMedia_AllFiles +
                                                 " (*.*)|*.*|WAV (*.wav)|*.wav";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Reads the whole file just to measure it. A file of 500,000 bytes is accepted and
                // 500,001 is rejected.
                var soundsize = File.ReadAllBytes(openFileDialog.FileName).Count();

                if (soundsize > 500000)
                {
                    VmsDialogs.ShowInfo("Soundfile to big", "The size of the sound should not be greather than 500 kb");
                    return;
                }
                // Takes the name from the file name without its extension, so "alarm.mp3" gives
                // "alarm". This also sets NameChanged through the property callback.
                Name = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.SafeFileName);
                NewSoundPath = openFileDialog.FileName;
                SoundPath = openFileDialog.FileName;

                // PlayEnabled is computed again from the newly picked path.
                if (File.Exists(SoundPath))
                {
                    PlayEnabled = true;
                }
                else
                {
                    PlayEnabled = false;
                }
            }

            // This runs after the if, so cancelling the file dialog still marks the sound as
            // changed. A file that is too large returns earlier and does not set the flag.
            SoundChanged = true;
        }

        // Abort Command
        private void AbortHandler()
        {
            // Playback is stopped first so the sound does not outlive the dialog.
            StopSoundHandler();

            Result = VmsDialogResult.Cancel;
        }

        // Ok Command
        private void OkHandler()
        {
            StopSoundHandler();

            Result = VmsDialogResult.Ok;
        }

        //Play sound command
        private void PlaySoundHandler()
        {
            try
            {
                // If BeginPlay throws, the same path is retried with PlayNoWav.
                EnvironmentUtils.BeginPlay(SoundPath, true);
            }
            catch (Exception)
            {
                EnvironmentUtils.PlayNoWav(SoundPath, true);
            }
        }

        // Stop sound command
        private void StopSoundHandler()
        {
            // Both stop calls run because either of the two play calls may have started the sound.
            EnvironmentUtils.StopPlay();
            EnvironmentUtils.StopNoWav();
        }
        #endregion
    }

}
