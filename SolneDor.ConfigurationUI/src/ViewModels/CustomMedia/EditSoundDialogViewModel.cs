/*
 * Backs a dialog for choosing and previewing a custom sound. Name, SoundPath and PlayEnabled are
 * dependency properties. The public fields NameChanged, SoundChanged, NewSoundPath and Result
 * carry the outcome back to the caller. Picking a file through NewSoundCommand checks its size,
 * then updates the name and path and re-evaluates whether playback is possible. Play and stop go
 * through EnvironmentUtils, and both OK and Abort stop any playback before setting Result.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI.ViewModels.CustomMedia
{
    public class EditSoundDialogViewModel : DependencyObject
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(EditSoundDialogViewModel),
                new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(NamePropertyChanged)));

        public static readonly DependencyProperty SoundPathProperty =
            DependencyProperty.Register("SoundPath", typeof(string), typeof(EditSoundDialogViewModel),
                new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty PlayEnabledProperty =
            DependencyProperty.Register("PlayEnabled", typeof(bool), typeof(EditSoundDialogViewModel),
                new UIPropertyMetadata(true));

        public bool NameChanged = false;
        /// <summary>
        /// SoundChanged and NewSoundPath are written only by AddNewSound, so they stay false and
        /// empty unless a file was picked.
        /// </summary>
        public bool SoundChanged = false;

        public VmsDialogResult Result = VmsDialogResult.None;
        public string NewSoundPath = string.Empty;

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// WPF raises this callback only when Name takes a value different from the current one.
        /// Each such change sets NameChanged, and nothing here resets it to false.
        /// </summary>
        private static void NamePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as EditSoundDialogViewModel;
            if (item != null)
            {
                item.NameChanged = true;
            }
        }

        public string SoundPath
        {
            get { return (string)GetValue(SoundPathProperty); }
            set { SetValue(SoundPathProperty, value); }
        }

        public bool PlayEnabled
        {
            get { return (bool)GetValue(PlayEnabledProperty); }
            set { SetValue(PlayEnabledProperty, value); }
        }

        public ICommand OkCommand { get; set; }

        public ICommand AbortCommand { get; set; }

        public ICommand NewSoundCommand { get; set; }

        public ICommand PlaySound { get; set; }

        public ICommand StopSound { get; set; }

        public EditSoundDialogViewModel(string soundPath, string name)
        {
            this.Name = name;
            this.SoundPath = soundPath;

            this.OkCommand = new RelayCommand(param => this.OkHandler());
            this.AbortCommand = new RelayCommand(param => this.AbortHandler());
            this.NewSoundCommand = new RelayCommand(param => this.AddNewSound());
            this.PlaySound = new RelayCommand(param => this.PlaySoundHandler());
            this.StopSound = new RelayCommand(param => this.StopSoundHandler());

            // PlayEnabled starts as true from its metadata default. It is turned off here when the
            // given path does not exist, which includes a null or empty path.
            if (File.Exists(SoundPath))
            {
                PlayEnabled = true;
            }
            else
            {
                PlayEnabled = false;
            }
        }

        private void AddNewSound()
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "MP3 (*.mp3)|*.mp3|" + Resource1.CustomMedia_AllFiles + " (*.*)|*.*|WAV (*.wav)|*.wav";
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                // The limit is compared against the raw byte count. Any file larger than 500000
                // bytes is refused with a message and leaves every property unchanged.
                int maxFileSizeKb = 500000; // <500 Kb
                if (File.ReadAllBytes(dlg.FileName).Count() > maxFileSizeKb)
                {
                    VmsDialogs.ShowInfo("Soundfile to big", "The size of the sound should not be greather than 500 kb");
                    return;
                }
                this.Name = Path.GetFileNameWithoutExtension(dlg.SafeFileName);
                // NewSoundPath and SoundPath both receive the chosen file, and SoundChanged marks
                // the pick for the caller.
                this.NewSoundPath = dlg.FileName;
                this.SoundPath = dlg.FileName;
                this.SoundChanged = true;
                // Re-evaluates PlayEnabled for the new path in the same way as the constructor
                // does.
                if (File.Exists(SoundPath))
                {
                    this.PlayEnabled = true;
                }
                else
                {
                    this.PlayEnabled = false;
                }
            }
        }

        private void AbortHandler()
        {
            // Stopping first ensures that playback started in the dialog ends whether it is
            // confirmed or cancelled.
            StopSoundHandler();
            this.Result = VmsDialogResult.Abort;
        }

        private void OkHandler()
        {
            StopSoundHandler();
            this.Result = VmsDialogResult.OK;
        }

        private void PlaySoundHandler()
        {
            try
            {
                // Any exception from BeginPlay sends the same path to PlayNoWav instead, so a
                // second playback route is tried.
                EnvironmentUtils.BeginPlay(this.SoundPath, true);
            }
            catch (Exception)
            {
                EnvironmentUtils.PlayNoWav(this.SoundPath, true);
            }
        }

        private void StopSoundHandler()
        {
            // Both stop calls run because either play route in PlaySoundHandler may have started
            // the sound.
            EnvironmentUtils.StopPlay();
            EnvironmentUtils.StopNoWav();
        }
    }
}
