/*
 * A WPF view model for a configuration page that keeps the custom icon images of one
 * installation's config layer. Adding, editing or deleting an image changes the installation's
 * local media cache and the Images list at once, and queues closures in two lists: SaveActions
 * write blobs through the entity agent, while DiscardActions undo the cache changes. UpdateEntity
 * runs the save actions and then writes the entries back into the layer entity. PageHide runs the
 * discard actions. Both clear both lists, so a PageHide after a save undoes nothing.
 * UpdateViewModel rebuilds Images from the layer entity and offers a one-time import of
 * user-generated blobs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
  public class CustomIconConfigPageViewModel : ConfigPageViewModel
  {
    /// <summary>
    /// 50 * 1024 = 51200 bytes, so AddImage accepts a file of exactly 51200 bytes and rejects one
    /// of 51201.
    /// </summary>
    public const int MaximumImageFileSizeInBytes = 50 * 1024; // 50 kB
    /// <summary>
    /// UpdateViewModel replaces this list each time it runs, and Save(true) copies its entries back
    /// into the layer entity, so it is the working copy between the two.
    /// </summary>
    public ObservableCollection<CustomMediaEntryWrapper> Images { get; set; }
    /// <summary>
    /// Backed by a dependency property so the view can bind the current selection; EditImage and
    /// DeleteImage do nothing while it is null.
    /// </summary>
    public CustomMediaEntryWrapper SelectedImage
    {
      get { return (CustomMediaEntryWrapper)GetValue(SelectedImageProperty); }
      set { SetValue(SelectedImageProperty, value); }
    }
    public ICommand Add { get; private set; }
    public ICommand Edit { get; private set; }
    public ICommand Delete { get; private set; }
    /// <summary>
    /// Closures run in the order they were added, only on Save(true); EditImage depends on that
    /// order.
    /// </summary>
    List<Action> SaveActions = new List<Action>();
    /// <summary>
    /// Closures run only on Save(false), to undo cache changes that were already made for images
    /// that were never saved.
    /// </summary>
    List<Action> DiscardActions = new List<Action>();
    public static readonly DependencyProperty SelectedImageProperty = DependencyProperty.Register("SelectedImage", typeof(CustomMediaEntryWrapper), typeof(CustomIconConfigPageViewModel), new UIPropertyMetadata(null));

    public CustomIconConfigPageViewModel() : base()
    {
      PageCaption = Resource1.CustomMedia_CustomIcon;
      Add = new RelayCommand(param => AddImage());
      Edit = new RelayCommand(param => EditImage());
      Delete = new RelayCommand(param => DeleteImage());
    }

    bool IsImageFormat(string name)
    {
      try
      {
        // The OnLoad cache option decodes the image now rather than lazily, so a file that cannot
        // be decoded throws here; the frame itself is discarded and only the success counts.
        BitmapFrame.Create(new Uri(name), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
      }
      catch
      {
        return false;
      }
      return true;
    }

    void AddImage()
    {
      System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
      // The filter is pairs of description and pattern split by '|', giving two choices: the
      // listed image types and all files.
      ofd.Filter = string.Format("{0}(*.jpg, *.jpeg, *.bmp, *.png, *.ico) | *.jpg; *.jpeg; *.bmp; *.png; *.ico|{1}|*.*", Resource1.CustomMedia_AllImageFormats, Resource1.CustomMedia_AllFiles);
      if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        // The size check comes before the format check, so an oversized file is never decoded.
        int length = File.ReadAllBytes(ofd.FileName).Count();
        if (length > MaximumImageFileSizeInBytes)
        {
          VmsDialogs.ShowInfo(Resource1.CustomMedia_WarningImageCaption, Resource1.CustomMedia_WarningImageText);
          return;
        }

        if (!IsImageFormat(ofd.FileName))
        {
          VmsDialogs.ShowInfo(Resource1.CustomMedia_WarningNoImageFormatCaption, Resource1.CustomMedia_WarningNoImageFormatText);
          return;
        }

        // The wrapper and the blob share one new id from EntityAgent.NextId; for "logo.png" Name
        // becomes "logo" and OriginalName "logo.png".
        CustomMediaEntryWrapper customMediaEntryWrapper = new CustomMediaEntryWrapper(LayerHeavyweightEntity.InstallationID, new CustomMediaEntry())
        {
          MediaType = BlobType.CustomMediaIcon,
          BlobID = EntityAgent.NextId,
          Name = Path.GetFileNameWithoutExtension(ofd.SafeFileName),
          OriginalName = ofd.SafeFileName,
          ChangeTimeStamp = TimeConversion.DateTimeToLong(DateTime.Now)
        };
        SingleDataBlob newImage = new SingleDataBlob()
        {
          ID = customMediaEntryWrapper.BlobID,
          InstallationID = LayerHeavyweightEntity.InstallationID,
          Type = (long)BlobType.CustomMediaIcon
        };
        newImage.SetData(File.ReadAllBytes(ofd.FileName));
        InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(newImage.InstallationID);
        if (installation != null)
        {
          Error error = installation.CustomMediaManager.Cache.Set(newImage.ID, newImage.GetData(), ofd.FileName.Substring(ofd.FileName.LastIndexOf(".")));
          // If the cache refuses the data, nothing is queued, the list is unchanged and the layer
          // is not marked modified.
          if (error == Error.OK)
          {
            // The blob reaches the entity agent only on save; on discard the cached file is
            // removed, so an abandoned add leaves no trace.
            SaveActions.Add(() => { EntityAgent.SetBlob(newImage); });
            DiscardActions.Add(() => { installation.CustomMediaManager.Cache.Delete(newImage.ID); });
            Images.Add(customMediaEntryWrapper);
            // config layer was changed
            ConfigLayerViewModel.IsModified = true;
          }
        }
      }
    }
    void EditImage()
    {
      if (SelectedImage == null)
      {
        // no image selected
        return;
      }
      InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID);
      if (installation == null)
      {
        // the installation is not available anymore
        return;
      }
      EditImageDialogViewModel viewModel = new EditImageDialogViewModel(SelectedImage.Name, installation.CustomMediaManager.Cache.GetFullFilename(SelectedImage.BlobID));
      // ShowDialog returns a nullable bool, so comparing with true treats null as cancel.
      if (VmsDialogs.ShowDialog(new EditImageDialog { DataContext = viewModel }) == true
        && viewModel.Result == VmsDialogResult.OK)
      {
        if (viewModel.NameChanged)
        {
          // set the new name
          SelectedImage.Name = viewModel.Name;
        }
        // For a new image at "C:\pics\new.jpg", the cache is given the extension "jpg" (no dot),
        // and OriginalName becomes "new.jpg", the text after the last backslash.
        if (viewModel.ImageChanged)
        {
          // save the original image if the original image does not
          // already exist
          long id = SelectedImage.BlobID;
          string filename = installation.CustomMediaManager.Cache.GetFullFilename(id);
          // Example: for id 17, ".../17.png" becomes ".../17_original.png". Only the file name part
          // of the path is changed.
          string originalFilename = string.IsNullOrWhiteSpace(filename) ? filename : Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + "_original" + Path.GetExtension(filename));
          // When the cache reports no file for this id, nothing is backed up and no discard action
          // is queued; the single save action reads whatever file the cache reports for the id at
          // save time.
          if (string.IsNullOrWhiteSpace(filename))
          {
            // the original image does not exist anymore
            // do not touch the resized file, the original file is lost
            SaveActions.Add(() =>
            {
              SingleDataBlob newImage = new SingleDataBlob()
              {
                ID = id,
                InstallationID = LayerHeavyweightEntity.InstallationID,
                Type = (long)BlobType.CustomMediaIcon
              };
              newImage.SetData(File.ReadAllBytes(installation.CustomMediaManager.Cache.GetFullFilename(id)));
              EntityAgent.SetBlob(newImage);
            });
          }
          else if (Directory.GetFiles(installation.CustomMediaManager.Cache.GetBasePath(), id.ToString() + "_original.*").Length == 0)
          {
            // The current cached file is renamed to the backup name, which keeps the old image on
            // disk for the discard path while the new image is written under the id.
            File.Move(filename, originalFilename);
            // On save these three closures run in this order: write the blob from the file the
            // cache now reports, delete the backup, then delete every "<id>.*" file except the one
            // the cache reports.
            SaveActions.Add(() =>
            {
              // save original image
              SingleDataBlob newImage = new SingleDataBlob()
              {
                ID = id,
                InstallationID = LayerHeavyweightEntity.InstallationID,
                Type = (long)BlobType.CustomMediaIcon
              };
              newImage.SetData(File.ReadAllBytes(installation.CustomMediaManager.Cache.GetFullFilename(id)));
              EntityAgent.SetBlob(newImage);
            });
            SaveActions.Add(() =>
            {
              // delete old file
              File.Delete(originalFilename);
            });
            SaveActions.Add(() =>
            {
              // save changed image
              // first remove all existing images
              Directory.GetFiles(installation.CustomMediaManager.Cache.GetBasePath(), id + ".*").ToList().FindAll(f => !f.Equals(installation.CustomMediaManager.Cache.GetFullFilename(id))).ForEach(f => File.Delete(f));
            });
            // On discard every "<id>.*" file is removed first, so that the move that follows does
            // not fail because a file with the restored name already exists.
            DiscardActions.Add(() =>
            {
              // first remove all existing images
              Directory.GetFiles(installation.CustomMediaManager.Cache.GetBasePath(), id + ".*").ToList().ForEach(f => File.Delete(f));
            });
            DiscardActions.Add(() =>
            {
              // put the original back in place
              File.Move(originalFilename, filename);
            });
          }
          // set the new image
          installation.CustomMediaManager.Cache.Set(id, File.ReadAllBytes(viewModel.Image), viewModel.Image.Substring(viewModel.Image.LastIndexOf(".") + 1));
          // set the new filename
          SelectedImage.OriginalName = viewModel.Image.Substring(viewModel.Image.LastIndexOf(@"\") + 1);
        }
        // The timestamp and refresh happen only if something changed, but the layer is still
        // marked modified after any confirmed dialog.
        if (viewModel.NameChanged || viewModel.ImageChanged)
        {
          // either the name or the image was changed
          SelectedImage.ChangeTimeStamp = TimeConversion.DateTimeToLong(DateTime.Now);
          SelectedImage.Refresh();
        }
        // config layer was changed
        ConfigLayerViewModel.IsModified = true;
      }
    }

    void DeleteImage()
    {
      if (SelectedImage == null)
      {
        // no image selected
        return;
      }
      InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID);
      if (installation == null)
      {
        // the installation is not available anymore
        return;
      }
      // function should delete the blob from system and remove it from viewpage
      long id = SelectedImage.BlobID;
      // Deletion is deferred: the blob and the cached file are removed only on save, and no
      // discard action is queued because nothing on disk has changed yet.
      SaveActions.Add(() => { EntityAgent.DeleteBlob(id); });
      SaveActions.Add(() =>
      {
        installation.CustomMediaManager.Cache.Delete(id);
      });
      // The entry leaves the visible list at once; Save(true) writes the list back without it.
      Images.Remove(SelectedImage);
      // config layer was changed
      ConfigLayerViewModel.IsModified = true;
    }

    static Logger Log = LoggerFactory.GetLogger(typeof(CustomIconConfigPageViewModel));
    public override void UpdateViewModel()
    {
      base.UpdateViewModel();
      // Each entry from the layer entity is wrapped with the layer's installation id; if the
      // entity is not a CustomMediaInfo or has no images, the list stays empty.
      Images = new ObservableCollection<CustomMediaEntryWrapper>();
      CustomMediaInfo customMediaInfo = LayerHeavyweightEntity as CustomMediaInfo;
      if (customMediaInfo != null && customMediaInfo.Images != null)
      {
        Images.AddRange(customMediaInfo.Images.ConvertAll(cme => new CustomMediaEntryWrapper(LayerHeavyweightEntity.InstallationID, cme)));
      }
      // Import all SolneDor 5 images if not yet imported
      if (customMediaInfo != null && !customMediaInfo.SolneDor5ImagesImported)
      {
        // The import step runs only while the layer's imported flag is false and only when the
        // call returns OK with a non-null list.
        MethodResult<List<Blob>> ret = EntityAgent.GetUserGeneratedBlobs(VmsTimeout.Default);
        if ((ret.Result == Error.OK) && (ret.ReturnValue != null))
        {
          // The question is asked only if at least one blob exists; an empty list or a "No" still
          // sets the flag below, so the import is offered once.
          if ((ret.ReturnValue.Count() > 0) && (VmsDialogs.ShowQuestion(Resource1.CustomMedia_SolneDor5ImageImport_Title, Resource1.CustomMedia_SolneDor5ImageImport_Text, showDoNotAskAgain: false) == VmsDialogResult.Yes))
          {
            // Every imported blob is cached as ".png" and keeps its own id; blob 42 gets Name "42"
            // and OriginalName "42.png".
            string fileExtension = ".png";
            foreach (Blob blob in ret.ReturnValue)
            {
              // create new image entity
              CustomMediaEntryWrapper customMediaEntryWrapper = new CustomMediaEntryWrapper(LayerHeavyweightEntity.InstallationID, new CustomMediaEntry())
              {
                MediaType = BlobType.CustomMediaIcon,
                BlobID = blob.ID,
                Name = blob.ID.ToString(),
                OriginalName = blob.ID.ToString() + fileExtension,
                ChangeTimeStamp = TimeConversion.DateTimeToLong(DateTime.Now)
              };
              // create data blob entity
              SingleDataBlob newImage = new SingleDataBlob()
              {
                ID = customMediaEntryWrapper.BlobID,
                InstallationID = LayerHeavyweightEntity.InstallationID,
                Type = (long)BlobType.CustomMediaIcon
              };
              // Only the first element of the blob's data is copied into the new blob.
              newImage.SetData(blob.Data[0]);
              // save blob in installation
              InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(newImage.InstallationID);
              if (installation != null)
              {
                Error error = installation.CustomMediaManager.Cache.Set(newImage.ID, newImage.GetData(), fileExtension);
                if (error == Error.OK)
                {
                  SaveActions.Add(() => { EntityAgent.SetBlob(newImage); });
                  DiscardActions.Add(() => { installation.CustomMediaManager.Cache.Delete(newImage.ID); });
                  Images.Add(customMediaEntryWrapper);
                }
              }
            }
          }
          // Set SolneDor5ImagesImported to "true" in any case, so you are not asked again next time
          customMediaInfo.SolneDor5ImagesImported = true;
          // config layer was changed
          ConfigLayerViewModel.IsModified = true;
        }
      }
    }
    /// <summary>
    /// Base handling runs first, then the queued save actions.
    /// </summary>
    public override void UpdateEntity()
    {
      base.UpdateEntity();
      Save(save: true);
    }
    /// <summary>
    /// Runs the discard actions; after UpdateEntity both lists are already empty, so this undoes
    /// nothing.
    /// </summary>
    public override void PageHide()
    {
      base.PageHide();
      Save(save: false);
    }
    void Save(bool save)
    {
      // Blob actions run before the entity update, so the blobs are written before the entity that
      // lists them.
      if (save)
      {
        // save all sxisting images
        SaveActions.ForEach(a => a.Invoke());
        SaveActions.Clear();
        DiscardActions.Clear();
        // save all images entities
        CustomMediaInfo layerHeavyweightEntity = LayerHeavyweightEntity as CustomMediaInfo;
        if (layerHeavyweightEntity != null && layerHeavyweightEntity.Images != null)
        {
          // The entity's list is replaced, not merged, so deleted entries drop out and edited
          // wrappers are written as they are now.
          layerHeavyweightEntity.Images.Clear();
          layerHeavyweightEntity.Images.AddRange(Images.ToList().ConvertAll(cmew => cmew.CustomMediaEntry));
          EntityAgent.SetEntity(layerHeavyweightEntity);
        }
      } else
      {
        // undo all changes made
        DiscardActions.ForEach(a => a.Invoke());
        SaveActions.Clear();
        DiscardActions.Clear();
      }
    }
    public override DataValidResult DataValid()
    {
      return base.DataValid();
    }
  }
}
