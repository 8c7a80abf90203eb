/*
 * Lets a user add, edit and delete custom image entries for an installation's configuration layer,
 * while staging each change until it is committed or thrown away. Adding or editing writes image
 * bytes into the installation's custom media cache at once and queues closures in two lists. Save
 * actions push blobs to the entity agent and tidy the cache files, and discard actions undo the
 * cache changes. UpdateViewModel loads the entries from the layer entity and can offer a one-time
 * import of user-generated blobs. UpdateEntity runs the save queue and writes the entry list back
 * to the entity, PageHide runs the discard queue, and both then empty both queues.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.DataAccess;
using SolneDor.TextResources;
using System.IO;
using System.Windows.Forms;

namespace SolneDor.ConfigurationUI.ViewModels.CustomMedia
{
    public class CustomIconConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// 50 * 1024 bytes; a file of exactly 51200 bytes is accepted, and only larger files are
        /// rejected.
        /// </summary>
        public const int MAXIMUM_IMAGE_FILE_SIZE_IN_BYTES = 51200; // 50 KiB

        #region bindings
        private ObservableCollection<CustomMediaEntryWrapper> _images;
        /// <summary>
        /// The setter raises PropertyChanged only when a different instance is assigned, so
        /// bindings pick up the fresh collection that UpdateViewModel builds.
        /// </summary>
        public ObservableCollection<CustomMediaEntryWrapper> Images
        {
            get { return _images; }
            set
            {
                if (object.Equals(_images, value))
                    return;

                _images = value;
                RaisePropertyChanged("Images");
            }
        }

        /// <summary>
        /// SelectedImage defaults to null, and while it is null both Edit and Delete do nothing.
        /// </summary>
        public static readonly DependencyProperty SelectedImageProperty = DependencyProperty.Register("SelectedImage", typeof(CustomMediaEntryWrapper), typeof(CustomIconConfigPageViewModel), new UIPropertyMetadata(null));
        public CustomMediaEntryWrapper SelectedImage
        {
            get { return (CustomMediaEntryWrapper)GetValue(SelectedImageProperty); }

            set { SetValue(SelectedImageProperty, value); }
        }

        public ICommand Add { get; }
        public ICommand Edit { get; }
        public ICommand Delete { get; }
        #endregion

        #region local variables
        /// <summary>
        /// Closures run in insertion order by Save(true); both lists are cleared together after
        /// either branch of Save.
        /// </summary>
        private List<Action> _saveActions = new List<Action>();
        /// <summary>
        /// Undo closures run in insertion order by Save(false), restoring the cache files changed
        /// by add, edit and import.
        /// </summary>
        private List<Action> _discardActions = new List<Action>();
        #endregion

        #region Constructor
        public CustomIconConfigPageViewModel()
        {
            PageCaption = Resource1.CustomMedia_CustomIcon;

            // The commands ignore their parameter; Edit and Delete act on SelectedImage.
            Add = new RelayCommand(param => AddImage());
            Edit = new RelayCommand(param => EditImage());
            Delete = new RelayCommand(param => DeleteImage());
        }
        #endregion

        #region Methods
        /// <summary>
        /// Decodes the whole file with BitmapCacheOption.OnLoad, and any exception, including a
        /// path that new Uri cannot parse as absolute, counts as not an image.
        /// </summary>
        private bool IsImageFormat(string name)
        {
            try
            {
                BitmapFrame.Create(new Uri(name), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            catch
            {
                return false;
            }
            return true;
        }

        private void AddImage()
        {
            //show file explorer
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = $"{Resource1.CustomMedia_AllImageFormats}(*.jpg, *.jpeg, *.bmp, *.png, *.ico) | *.jpg; *.jpeg; *.bmp; *.png; *.ico|{Resource1.CustomMedia_AllFiles}|*.*";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                byte[] fileData = File.ReadAllBytes(openFileDialog.FileName);
                // The size check runs before the decode check, so oversized files are rejected
                // without being decoded.
                if (fileData.Count() > MAXIMUM_IMAGE_FILE_SIZE_IN_BYTES)
                {
                    VmsDialogs.ShowInfo(Resource1.CustomMedia_WarningImageCaption, Resource1.CustomMedia_WarningImageText);
                    return;
                }
                if (!IsImageFormat(openFileDialog.FileName))
                {
                    VmsDialogs.ShowInfo(Resource1.CustomMedia_WarningNoImageFormatCaption, Resource1.CustomMedia_WarningNoImageFormatText);
                    return;
                }
                CustomMediaEntryWrapper cmew = new CustomMediaEntryWrapper(LayerHeavyweightEntity.InstallationID, new CustomMediaEntry());
                cmew.MediaType = BlobType.Custom;
                // The entry and its blob share this ID, which later links the list entry to the
                // stored blob and the cached file.
                cmew.BlobID = EntityAgent.NextId;
                cmew.Name = Path.GetFileNameWithoutExtension(openFileDialog.SafeFileName);
                cmew.OriginalName = openFileDialog.SafeFileName;
                cmew.ChangeTimeStamp = TimeConversion.DateTimeToLong(DateTime.Now);

                SingleDataBlob blob = new SingleDataBlob();
                blob.ID = cmew.BlobID;
                blob.InstallationID = LayerHeavyweightEntity.InstallationID;
                blob.Type = (long)BlobType.Custom;
                blob.SetData(fileData);

                InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(blob.InstallationID);
                // The extension passed keeps its dot, e.g. "C:\img\logo.png" gives ".png". Only
                // when the cache write returns OK are actions queued and the entry shown;
                // otherwise the chosen file is dropped without a message.
                if (installationFacade != null && installationFacade.CustomMediaManager.Cache.Set(blob.ID, blob.GetData(), openFileDialog.FileName.Substring(openFileDialog.FileName.LastIndexOf(".", StringComparison.Ordinal))) == Error.OK)
                {
                    _saveActions.Add(() => EntityAgent.SetBlob(blob));
                    // An unsaved addition leaves no cached file behind once the page is hidden
                    // without committing.
                    _discardActions.Add(() => installationFacade.CustomMediaManager.Cache.Delete(blob.ID));

                    Images.Add(cmew);
                    this.ConfigLayerViewModel.IsModified = true;
                }
            }
        }

        private void EditImage()
        {
            if (SelectedImage != null)
            {
                InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID);
                if (installationFacade != null)
                {
                    // The dialog gets the current name and the full path of the cached file, which
                    // is blank when nothing is cached for this ID.
                    EditImageDialogViewModel eimgdvm = new EditImageDialogViewModel(SelectedImage.Name, installationFacade.CustomMediaManager.Cache.GetFullFilename(SelectedImage.BlobID));
                    EditImageDialog eimgd = new EditImageDialog { DataContext = eimgdvm };
                    if (VmsDialogs.ShowDialog(eimgd) == true && eimgdvm.Result == VmsDialogResult.Ok)
                    {
                        if (eimgdvm.NameChanged)
                        {
                            SelectedImage.Name = eimgdvm.Name;
                        }
                        if (eimgdvm.ImageChanged)
                        {
                            long id = SelectedImage.BlobID;
                            string currentFileName = installationFacade.CustomMediaManager.Cache.GetFullFilename(id);
                            // Backup path beside the cached file, e.g. "C:\cache\42.png" gives
                            // "C:\cache\42_original.png"; a blank current name stays blank.
                            string originalFileName = string.IsNullOrWhiteSpace(currentFileName) ? currentFileName : Path.Combine(Path.GetDirectoryName(currentFileName), Path.GetFileNameWithoutExtension(currentFileName) + "_original" + Path.GetExtension(currentFileName));
                            // With no cached file there is nothing to restore, so only an upload
                            // is queued, and it reads whatever file the cache holds for the ID at
                            // save time.
                            if (string.IsNullOrWhiteSpace(currentFileName))
                            {
                                _saveActions.Add(() =>
                             {
                                 SingleDataBlob sdb = new SingleDataBlob();
                                 sdb.ID = id;
                                 sdb.InstallationID = LayerHeavyweightEntity.InstallationID;
                                 sdb.Type = (long)BlobType.Custom;
                                 sdb.SetData(File.ReadAllBytes(installationFacade.CustomMediaManager.Cache.GetFullFilename(id)));
                                 EntityAgent.SetBlob(sdb);
                             });
                            }
                            else
                            {
                                // Only the first edit since the last save or discard makes a
                                // backup and queues actions. Later edits reuse them, so a discard
                                // restores the state before the first edit.
                                if (Directory.GetFiles(installationFacade.CustomMediaManager.Cache.GetBasePath(), id + "_original.*").Length == 0)
                                {
                                    // The current file is moved aside before Cache.Set writes the
                                    // new image, keeping the old bytes for a discard.
                                    File.Move(currentFileName, originalFileName);
                                    _saveActions.Add(() =>
                                    {
                                        SingleDataBlob sdb = new SingleDataBlob();
                                        sdb.ID = id;
                                        sdb.InstallationID = LayerHeavyweightEntity.InstallationID;
                                        sdb.Type = (long)BlobType.Custom;
                                        sdb.SetData(File.ReadAllBytes(installationFacade.CustomMediaManager.Cache.GetFullFilename(id)));
                                        EntityAgent.SetBlob(sdb);
                                    });
                                    _saveActions.Add(() => File.Delete(originalFileName));
                                    // Among files matching "<id>.*", keeps only the one the cache
                                    // now resolves for the ID; "42_original.png" does not match
                                    // "42.*".
                                    _saveActions.Add(() => Directory.GetFiles(installationFacade.CustomMediaManager.Cache.GetBasePath(), id + ".*").ToList().FindAll(f => !f.Equals(installationFacade.CustomMediaManager.Cache.GetFullFilename(id))).ForEach(f => File.Delete(f)));
                                    // All "<id>.*" files are deleted before the backup is moved
                                    // back, so the move does not collide with a file of the same
                                    // name.
                                    _discardActions.Add(() => Directory.GetFiles(installationFacade.CustomMediaManager.Cache.GetBasePath(), id + ".*").ToList().ForEach(f => File.Delete(f)));
                                    _discardActions.Add(() => File.Move(originalFileName, currentFileName));
                                }
                            }
                            // This extension is passed without its dot, e.g. "D:\pics\new.bmp"
                            // gives "bmp".
                            installationFacade.CustomMediaManager.Cache.Set(id, File.ReadAllBytes(eimgdvm.Image), eimgdvm.Image.Substring(eimgdvm.Image.LastIndexOf(".", StringComparison.Ordinal) + 1));
                            // The text after the last backslash, e.g. "D:\pics\new.bmp" gives
                            // "new.bmp".
                            SelectedImage.OriginalName = eimgdvm.Image.Substring(eimgdvm.Image.LastIndexOf("\\", StringComparison.Ordinal) + 1);
                        }
                        // Timestamp and refresh follow a real change, but the page is marked
                        // modified whenever the dialog returns Ok.
                        if (eimgdvm.NameChanged || eimgdvm.ImageChanged)
                        {
                            SelectedImage.ChangeTimeStamp = TimeConversion.DateTimeToLong(DateTime.Now);
                            SelectedImage.Refresh();
                        }
                        this.ConfigLayerViewModel.IsModified = true;
                    }
                }
            }
        }

        private void DeleteImage()
        {
            if (SelectedImage != null)
            {
                InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID);
                if (installationFacade != null)
                {
                    // The ID is copied into a local so the queued closures keep it after the entry
                    // is removed and the selection changes.
                    long id = SelectedImage.BlobID;
                    // Nothing is queued for discard, because the entity's image list is only
                    // rewritten by Save(true), so the next load shows the entry again.
                    _saveActions.Add(() => EntityAgent.DeleteBlob(id));
                    _saveActions.Add(() => installationFacade.CustomMediaManager.Cache.Delete(id));

                    Images.Remove(SelectedImage);
                    this.ConfigLayerViewModel.IsModified = true;
                }
            }
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // IgnoreModified stays true while the list is rebuilt and is reset to false at the
            // end.
            IgnoreModified = ignoreModified;

            // Fresh wrappers are built from the entity on every call, so earlier unsaved list
            // changes are not carried over.
            Images = new ObservableCollection<CustomMediaEntryWrapper>();
            CustomMediaInfo cmi = LayerHeavyweightEntity as CustomMediaInfo;
            if (cmi?.Images != null)
            {
                Images.AddRange(cmi.Images.ConvertAll(cme => new CustomMediaEntryWrapper(LayerHeavyweightEntity.InstallationID, cme)));
            }

            // The import is offered only while the entity's flag is false. Once the blob fetch
            // succeeds, the flag is set and the page marked modified even if the list is empty or
            // the user answers No, so after a save the question is not asked again.
            if ((cmi != null) && !cmi.SolneDor5ImagesImported)
            {
                MethodResult<List<Blob>> mr = EntityAgent.GetUserGeneratedBlobs(VmsTimeout.Default);
                if (mr.Result == Error.OK && mr.ReturnValue != null)
                {
                    if ((mr.ReturnValue.Count > 0) && VmsDialogs.ShowQuestion(Resource1.CustomMedia_SolneDor5ImageImport_Title, Resource1.CustomMedia_SolneDor5ImageImport_Text, false) == VmsDialogResult.Yes)
                    {
                        // Every imported blob is cached as PNG, and only its first data element is
                        // used.
                        string fileExtension = ".png";
                        foreach (Blob b in mr.ReturnValue)
                        {
                            CustomMediaEntryWrapper cmew = new CustomMediaEntryWrapper(LayerHeavyweightEntity.InstallationID, new CustomMediaEntry());
                            cmew.MediaType = BlobType.Custom;
                            // The source blob's ID is reused, so the queued SetBlob stores the
                            // data under that same ID with type Custom.
                            cmew.BlobID = b.ID;
                            cmew.Name = b.ID.ToString();
                            cmew.OriginalName = b.ID.ToString() + fileExtension;
                            cmew.ChangeTimeStamp = TimeConversion.DateTimeToLong(DateTime.Now);

                            SingleDataBlob blob = new SingleDataBlob();
                            blob.ID = cmew.BlobID;
                            blob.InstallationID = LayerHeavyweightEntity.InstallationID;
                            blob.Type = (long)BlobType.Custom;
                            blob.SetData(b.Data[0]);

                            InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(blob.InstallationID);
                            if (installationFacade != null && installationFacade.CustomMediaManager.Cache.Set(blob.ID, blob.GetData(), fileExtension) == Error.OK)
                            {
                                _saveActions.Add(() => EntityAgent.SetBlob(blob));
                                _discardActions.Add(() => installationFacade.CustomMediaManager.Cache.Delete(blob.ID));
                                Images.Add(cmew);
                            }
                        }
                    }
                    cmi.SolneDor5ImagesImported = true;
                    ConfigLayerViewModel.IsModified = true;
                }
            }
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Commits the staged changes.
            Save(true);
        }

        public override void PageHide()
        {
            base.PageHide();
            // Discards whatever is still staged; right after UpdateEntity both queues are empty,
            // so this does nothing.
            Save(false);
        }

        private void Save(bool save)
        {
            if (save)
            {
                _saveActions.ForEach(a => a());
                _saveActions.Clear();
                // Discard actions are dropped too, since they must not undo changes that have just
                // been committed.
                _discardActions.Clear();

                CustomMediaInfo cmi = LayerHeavyweightEntity as CustomMediaInfo;
                if (cmi?.Images != null)
                {
                    cmi.Images.Clear();
                    // The entity's list is replaced with the wrappers' entries in their current
                    // display order before the entity is written back.
                    cmi.Images.AddRange(Images.ToList().ConvertAll(cmew => cmew.CustomMediaEntry));
                    EntityAgent.SetEntity(cmi);
                }
            }
            else
            {
                // Undo closures run and the pending save actions are dropped, so no blob writes or
                // deletions reach the entity agent.
                _discardActions.ForEach(a => a());
                _saveActions.Clear();
                _discardActions.Clear();
            }
        }
        #endregion
    }
}
