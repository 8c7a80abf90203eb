/*
 * Edits a configuration layer's list of custom sound entries and keeps the sound file data as
 * blobs in memory until the page writes its changes back. UpdateViewModel copies the layer's sound
 * list into an observable collection and clears both pending blob lists. The Add, Edit and Delete
 * commands then change that collection and record which blobs to store or remove. UpdateEntity
 * deletes the recorded blob IDs, stores the pending blobs and replaces the layer's sound list with
 * the collection.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using SolneDor.DataAccess;
using SolneDor.TextResources;
using Window = System.Windows.Window;
using RelayCommand = SolneDor.Base.RelayCommand;

namespace SolneDor.ConfigurationUI.ViewModels.CustomMedia
{
    public class CustomSoundConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Holds the entry that the Delete and Edit commands act on, and defaults to null, so both
        /// commands do nothing until an entry is selected.
        /// </summary>
        public static readonly DependencyProperty SelectedSoundProperty = DependencyProperty.Register(
            "SelectedSound", typeof(CustomMediaEntry), typeof(CustomSoundConfigPageViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// AddSound compares the chosen file's length to this byte limit with a strict
        /// greater-than. A file of 512000 bytes is accepted and one of 512001 bytes is rejected.
        /// </summary>
        public const int MAXIMUM_IMAGE_FILE_SIZE_IN_BYTES = 512000;

        /// <summary>
        /// The same number is used as the entry's MediaType and as the stored blob's Type, so the
        /// entry and its data carry matching types.
        /// </summary>
        private const int CustomSoundBlobType = 110;

        public CustomMediaEntry SelectedSound
        {
            get { return (CustomMediaEntry) GetValue(SelectedSoundProperty); }
            set { SetValue(SelectedSoundProperty, value); }
        }

        private ObservableCollection<CustomMediaEntry> _sounds;
        /// <summary>
        /// Holds blobs read from disk that have not been written yet, while _removeBlobList holds
        /// blob IDs to delete. Both are emptied on every UpdateViewModel.
        /// </summary>
        private List<SingleDataBlob> _newBlobList = new List<SingleDataBlob>();
        private List<long> _removeBlobList = new List<long>();
        public ICommand Delete { get; }
        public ICommand Edit { get; }
        public ICommand Add { get; }

        public ObservableCollection<CustomMediaEntry> Sounds
        {
            get { return _sounds; }
            set
            {
                if (Equals(_sounds, value))
                {
                    return;
                }
                _sounds = value;
                RaisePropertyChanged("Sounds");
            }
        }

        /// <summary>
        /// Each command ignores its parameter and acts on SelectedSound or on a newly picked file.
        /// </summary>
        public CustomSoundConfigPageViewModel() : base()
        {
            PageCaption = Resource1.CustomMedia_CustomSound;
            Delete = new RelayCommand(param => DeleteSound());
            Edit = new RelayCommand(param => EditSound());
            Add = new RelayCommand(param => AddSound());
        }

        private void DeleteSound()
        {
            if (SelectedSound != null)
            {
                // The ID is queued for deletion, and any blob staged under the same ID is dropped,
                // so a sound added and then deleted in the same session is never written.
                _removeBlobList.Add(SelectedSound.BlobID);
                var item = _newBlobList.Find(b => b.ID == SelectedSound.BlobID);
                if (item != null)
                {
                    _newBlobList.Remove(item);
                }
                Sounds.Remove(SelectedSound);
            }
            ConfigLayerViewModel.IsModified = true;
        }

        private void EditSound()
        {
            if (SelectedSound != null)
            {
                var dialog = new EditSoundDialog();
                string path;

                // Without an installation there is no path to the existing file, so the edit ends
                // before the dialog opens.
                var installationFacade = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID);
                if (installationFacade != null)
                {
                    path = installationFacade.CustomMediaManager.GetMediaFile(SelectedSound.BlobID);
                }
                else
                    return;
                var editViewModel = new EditSoundDialogViewModel(path, SelectedSound.Name);
                dialog.DataContext = editViewModel;
                if (VmsDialogs.ShowDialog(dialog) == true && editViewModel.Result == VmsDialogResult.Ok)
                {
                    var entry = SelectedSound;
                    // The entry is removed here and added back at the end, which raises collection
                    // change notifications and moves it to the bottom of the list.
                    Sounds.Remove(entry);

                    if (editViewModel.NameChanged)
                    {
                        entry.Name = editViewModel.Name;
                    }

                    if (editViewModel.SoundChanged)
                    {
                        entry.OriginalName = Path.GetFileName(editViewModel.NewSoundPath);
                        // The new data is staged under the entry's existing blob ID, so the entry
                        // keeps pointing at the same blob.
                        SaveBlob(editViewModel.NewSoundPath, entry.BlobID);
                        VmsDialogs.ShowInfo(Resource1.CustomMedia_InfoSaveCaptionSound, Resource1.CustomMedia_InfoSaveTextSound);
                    }

                    if (editViewModel.SoundChanged || editViewModel.NameChanged)
                    {
                        entry.ChangeTimeStamp = TimeConversion.DateTimeToLong(DateTime.Now);
                        ConfigLayerViewModel.IsModified = true;
                    }

                    Sounds.Add(entry);
                }
            }
        }

        private void AddSound()
        {
            // Ok do not wonder, this is a OpenFileDialog!
            var dialog = new OpenFileDialog();
            dialog.Filter = @"MP3 (*.mp3)|*.mp3|" + Resource1.CustomMedia_AllFiles + @" (*.*)|*.*|WAV (*.wav)|*.wav";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The whole file is read just to measure its length. A file that is too large
                // shows a warning and adds nothing.
                if (File.ReadAllBytes(dialog.FileName).Count() > MAXIMUM_IMAGE_FILE_SIZE_IN_BYTES)
                {
                    VmsDialogs.ShowInfo(Resource1.CustomMedia_WarningSoundCaption, Resource1.CustomMedia_WarningSoundText);
                    return;
                }
                var entry = new CustomMediaEntry();
                entry.ChangeTimeStamp = TimeConversion.DateTimeToLong(DateTime.Now);

                entry.MediaType = (BlobType) CustomSoundBlobType;
                entry.Name = Path.GetFileNameWithoutExtension(dialog.SafeFileName);
                // The new ID is stored in the entry and also passed to SaveBlob, which links the
                // entry to its staged data.
                entry.BlobID = EntityAgent.NextId;
                entry.OriginalName = dialog.SafeFileName;
                SaveBlob(dialog.FileName, entry.BlobID);
                Sounds.Add(entry);
                ConfigLayerViewModel.IsModified = true;
            }
        }

        private void SaveBlob(string path, long id)
        {
            var blob = new SingleDataBlob();
            blob.ID = id;
            blob.InstallationID = LayerHeavyweightEntity.InstallationID;
            blob.Type = CustomSoundBlobType;
            blob.SetData(File.ReadAllBytes(path));
            _newBlobList.Add(blob);
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Deletions run before the pending blobs are stored.
            foreach (long l in _removeBlobList)
            {
                EntityAgent.DeleteBlob(l);
            }
            foreach (var blob in _newBlobList)
            {
                EntityAgent.SetBlob(blob);
            }
            // The layer's sound list is replaced only when the layer entity is a CustomMediaInfo.
            // Otherwise the blobs are still written and the list stays as it was.
            var info = LayerHeavyweightEntity as CustomMediaInfo;
            info?.Sounds.Clear();
            if (info == null)
            {
                return;
            }
            info.Sounds.AddRange(Sounds);
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // IgnoreModified carries the caller's flag while the collection is rebuilt and is
            // reset to false afterwards.
            IgnoreModified = ignoreModified;
            _newBlobList.Clear();
            _removeBlobList.Clear();
            // The collection is a copy, so the commands leave the entity's own list untouched
            // until UpdateEntity. A missing list, or a layer that isn't a CustomMediaInfo, gives
            // an empty collection.
            Sounds = (LayerHeavyweightEntity as CustomMediaInfo)?.Sounds != null
                ? new ObservableCollection<CustomMediaEntry>((LayerHeavyweightEntity as CustomMediaInfo).Sounds)
                : new ObservableCollection<CustomMediaEntry>();
            IgnoreModified = false;
        }
    }
}
