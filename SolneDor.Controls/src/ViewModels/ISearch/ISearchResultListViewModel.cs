/*
 * Holds the results of an image search as a WPF view model. SetResults replaces the items on the
 * UI thread and builds one item per media frame, with a thumbnail only when the last frame has a
 * non-zero size. It wires each item's selection change to refresh the export command. Setting
 * SelectedItem moves the archive to that item's time through JumpToTimeInArchive and leaves only
 * that item selected. Export fetches JPEG frames for the selected items on a background task and
 * reports back on the UI thread, and deletion clears the list after a confirmation that two
 * one-shot flags can skip or block.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Media = SolneDor.Media;

namespace SolneDor.Controls.ViewModels.ISearch
{
    public class ISearchResultListViewModel : DependencyObject, IISearchResultListViewModel
    {
        /// <summary>
        /// One-shot flag read by AskUserForResultDeletion: when true, a non-empty list is deleted
        /// without a question. It is reset after the next check unless a question dialog is already
        /// open.
        /// </summary>
        public bool SuppressAskForDeletionOnce { set; get; }
        /// <summary>
        /// One-shot flag that makes the next deletion check return false, so nothing is deleted. It
        /// is reset together with SuppressAskForDeletionOnce.
        /// </summary>
        public bool SuppressAskForDeletionAndNoResultDeletionOnce { get; set; }

        public ObservableCollection<ISearchResultItemViewModel> Items { private set; get; }
        public RelayCommand ExportSingleFramesCommand { private set; get; }
        public RelayCommand DeleteResultsCommand { private set; get; }
        /// <summary>
        /// Receives the selected item's time as converted by TimeConversion.DateTimeToLong; when it
        /// is null, a selection does not move the archive.
        /// </summary>
        public Action<long> JumpToTimeInArchive { get; set; }
        public LightweightEntity Entity { set; get; }

        public ISearchResultItemViewModel SelectedItem
        {
            get
            {
                return (ISearchResultItemViewModel)this.GetValue(SelectedItemProperty);
            }
            set
            {
                this.SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// A dependency property lets the view bind the selection. Its change callback jumps in the
        /// archive and syncs IsSelected on every item.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(ISearchResultItemViewModel), typeof(ISearchResultListViewModel),
        new UIPropertyMetadata(OnSelectedItemChanged));

        /// <summary>
        /// Set while the deletion question is open, so a second deletion request during the dialog
        /// returns false and leaves both suppression flags untouched.
        /// </summary>
        private bool _askUserForResultDeletionAlreadyOpen;

        /// <summary>
        /// Both properties dereference Entity, so CreateItemViewModel and ExportSingleFrames need
        /// Entity to have been assigned first.
        /// </summary>
        private Guid InstallationID { get { return this.Entity.InstallationID; } }
        private long EntityID { get { return this.Entity.ID; } }

        /// <summary>
        /// True when any item has IsSelected set; this is independent of SelectedItem.
        /// </summary>
        private bool IsSelectedItemAvailable
        {
            get
            {
                if (Items == null || Items.Count == 0) return false;
                return Items.Exists(item => item.IsSelected);
            }
        }

        public ISearchResultListViewModel()
        {
            Items = new ObservableCollection<ISearchResultItemViewModel>();
            // Both CanExecute checks depend on state that changes elsewhere, so the code raises
            // FireCanExecuteChanged after items or selection change.
            ExportSingleFramesCommand = new RelayCommand(param => ExportSingleFramesAsync(),
                                                         param => IsExportSingleFramesAvailable());
            DeleteResultsCommand = new RelayCommand(param => AskAndDeleteResults(), param => IsDeleteResultsAvailable());
        }

        /// <summary>
        /// Marshals itself onto the UI thread first because Items is bound to the view. Handlers
        /// are detached from the old items before clearing, so discarded items no longer trigger
        /// command updates. A null list just empties the view.
        /// </summary>
        public void SetResults(List<MediaFrame> results)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<List<MediaFrame>>(SetResults), results);
                return;
            }

            foreach (var viewModel in this.Items)
            {
                viewModel.IsSelectedChanged -= OnIsSelectedChanged;
            }

            this.Items.Clear();
            if (results != null)
            {
                // Decided once for the whole list from the last frame only, so either every frame
                // gets an image attempt or none does.
                bool areResultsWithImages = AreResultsWithImages(results);
                foreach (var frame in results)
                {
                    var itemViewModel = CreateItemViewModel(frame, areResultsWithImages);
                    itemViewModel.IsSelectedChanged += OnIsSelectedChanged;
                    this.Items.Add(itemViewModel);
                }
            }

            ExportSingleFramesCommand.FireCanExecuteChanged();
            DeleteResultsCommand.FireCanExecuteChanged();
        }

        /// <summary>
        /// Runs on every change of SelectedItem, including the null set in DeleteResults. In that
        /// case no jump happens and every item is deselected.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var sender = source as ISearchResultListViewModel;
            if (sender != null)
            {
                sender.JumpToSelectedResultInArchive();
                sender.SetSelectionState();
            }
        }

        public void JumpToSelectedResultInArchive()
        {
            if (JumpToTimeInArchive != null && SelectedItem != null)
            {
                JumpToTimeInArchive(TimeConversion.DateTimeToLong(SelectedItem.TimeOfOccurence));
            }
        }

        private void SetSelectionState()
        {
            foreach (var item in Items)
            {
                if (item == null) continue;

                // Reference comparison: after the loop only SelectedItem can remain selected, so
                // selections made on individual items are reset on each selection change.
                var shouldBeSelected = item == SelectedItem;
                if (item.IsSelected != shouldBeSelected)
                {
                    item.IsSelected = shouldBeSelected;
                }
            }
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ISearchResultListViewModel));

        /// <summary>
        /// A Png frame already carries a BitmapSource in FrameData. Other frames are decoded from
        /// DataArray using the frame's width and height, and a frame without data gets no image.
        /// </summary>
        private ISearchResultItemViewModel CreateItemViewModel(MediaFrame frame, bool showImages)
        {
            BitmapSource image = null;
            if (showImages)
            {
                if (frame.FrameType == FrameType.Png)
                {
                    image = (BitmapSource)frame.FrameData;
                }
                else
                {
                    if (frame.DataArray != null)
                    {
                        image = ImageProcessing.ConvertByteArrayToBitmapSource(frame.DataArray, false, frame.Width, frame.Height);
                    }
                }
            }

            var result = new ISearchResultItemViewModel(TimeConversion.LongToDateTime(frame.TimeStamp), image, EntityID, InstallationID);
            return result;
        }

        /// <summary>
        /// Example: with three frames where the last is 0 x 480, the method returns false and no
        /// images are built, even if earlier frames have a size.
        /// </summary>
        private bool AreResultsWithImages(List<MediaFrame> results)
        {
            if (results == null || results.Count == 0) return false;

            var lastResult = results[results.Count - 1];
            return (lastResult.Width != 0) && (lastResult.Height != 0);
        }

        /// <summary>
        /// Only the export command depends on item selection; the delete command depends on the
        /// item count alone.
        /// </summary>
        private void OnIsSelectedChanged(bool obj)
        {
            ExportSingleFramesCommand.FireCanExecuteChanged();
        }

        /// <summary>
        /// Enabled when any item is selected and, if Entity is set, the user holds either the
        /// single-export right or the search right. With no Entity, only the selection counts.
        /// </summary>
        private bool IsExportSingleFramesAvailable()
        {
            bool isExportSingleFramesAvailable = IsSelectedItemAvailable;
            if (Entity != null)
            {
                if (!Entity.CurrentUserHasRight(RightType.Right_Archive_Export_Single) &&
                    !Entity.CurrentUserHasRight(RightType.Right_Archive_ISearch))
                {
                    isExportSingleFramesAvailable = false;
                }
            }
            return isExportSingleFramesAvailable;
        }

        private void ExportSingleFramesAsync()
        {
            // The background task works on this separate list of copies without images, so later
            // changes to Items do not affect a running export.
            List<ISearchResultItemViewModel> selectedItems = new List<ISearchResultItemViewModel>();
            foreach (var item in this.Items)
            {
                if (item.IsSelected)
                {
                    selectedItems.Add(new ISearchResultItemViewModel(item.TimeOfOccurence, null, item.SourceID, item.InstallationID));
                }
            }
            if (selectedItems.Count > 0)
            {
                // Cancelling the folder dialog ends the export without any message.
                var fbd = new FolderBrowserDialog { ShowNewFolderButton = true, RootFolder = Environment.SpecialFolder.MyComputer };

                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    //Create new path copy via string.Copy. Different asynchroneous tasks try to access fbd.SelectedPath and run into errors if not copied and used instead of fbd.SelectedPath
                    string pathToFolder = string.Copy(fbd.SelectedPath);
                    // The continuation is attached before the task starts. It runs for faulted
                    // tasks as well, so ExportSingleFramesCallback sees every outcome.
                    var task = new Task<bool>(() => ExportSingleFrames(selectedItems, pathToFolder));
                    task.ContinueWith(t => ExportSingleFramesCallback(t));
                    task.Start();
                }
            }
            else
            {
                VmsDialogs.ShowInfo(Resource1.ISearch_Mode_Export_NoItemsSelectedMsg, Resource1.ISearch_Mode_Export_NoItemsSelectedDesc);
            }
        }

        /// <summary>
        /// Runs on a worker thread. For each item it loads the source entity and opens a temporary
        /// archive camera object. It then requests the JPEG frame at the item's exact time, writes
        /// it to a file and announces an export event. A missing entity or frame makes the result
        /// false, but the remaining items are still processed.
        /// </summary>
        private bool ExportSingleFrames(List<ISearchResultItemViewModel> timeStamps, string path)
        {
            var entityAgent = InstallationManager.GetInstance().GetInstallation(this.InstallationID).EntityAgent;
            bool ret = true;
            int counter = 0;

            foreach (var item in timeStamps)
            {
                MethodResult<HeavyweightEntity> resultEntity = entityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(item.SourceID);
                if (resultEntity.Result == Error.OK && resultEntity.ReturnValue != null)
                {
                    //Create new Cameragridobject because this is necessary to use GetArchiveFrame.
                    ICameraGridObject camera = new CameraGridObjectImpl(resultEntity.ReturnValue, StreamMode.Archive, null);
                    camera.Init();

                    MediaFrame frame = camera.RequestArchiveFrame(GotoMode.ExactTime, TimeConversion.DateTimeToLong(item.TimeOfOccurence), MediaFrameTargetFormat.JpegTargetFormat);
                    if (frame.Result == Error.OK)
                    {
                        // The counter also advances for failed items, so file numbers can have
                        // gaps. Example: with path C:\out and only items 0 and 2 succeeding, the
                        // files are C:\out\isearch_0.jpg and C:\out\isearch_2.jpg.
                        string filename = @"\isearch_" + counter.ToString() + ".jpg";
                        string exportFilename = path + filename;

                        var fs = new System.IO.FileStream(exportFilename, System.IO.FileMode.Create);
                        fs.Write((byte[])frame.FrameData, 0, ((byte[])frame.FrameData).Length);
                        fs.Close();

                        InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(this.InstallationID);
                        VideoSourceUserExportSingle clientEvent = new VideoSourceUserExportSingle()
                        {
                            EventID = installation.EntityAgent.NextId,
                            InstallationID = this.InstallationID,
                            CauseID = installation.AuthAgent.CurrentUserID,
                            SolneDorUser = installation.AuthAgent.GetUser(installation.AuthAgent.CurrentUserID).Name,
                            SourceID = camera.Entity.ID,
                            VideoSourceName = camera.Entity.Name,
                            MediaTime = camera.FrameTime,
                            ExportTarget = exportFilename,
                            ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName
                        };
                        // One user-export event is announced per written file, carrying the full
                        // target path and the camera's frame time.
                        installation.Announce(clientEvent);
                    }
                    else
                    {
                        Log.Warn("ExportSingleFrames", "Failed to get frame from server (Error: " + frame.Result);
                        ret = false;
                    }
                    camera.Dispose();
                }
                else
                {
                    ret = false;
                }

                counter++;
            }
            return ret;
        }

        /// <summary>
        /// Marshals onto the UI thread before showing dialogs. A faulted task, meaning an exception
        /// in ExportSingleFrames, and a false result both show the partial-failure warning; only
        /// true shows success.
        /// </summary>
        private void ExportSingleFramesCallback(Task<bool> succeeded)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<bool>>(ExportSingleFramesCallback), succeeded);
                return;
            }

            if (succeeded.IsFaulted)
            {
                Log.Error("ExportSingleFramesCallback", "Failed to export images! Error in thread occured!");
                VmsDialogs.ShowWarning(Resource1.ISearch_Mode_Export_ErrorPartiallyNotPossibleMsg, Resource1.ISearch_Mode_Export_ErrorPartiallyNotPossibleDesc, Error.Unknown);
            }
            else
            {
                if (succeeded.Result == true)
                {
                    VmsDialogs.ShowInfo(Resource1.AviExportErrorOKMsg, "");
                }
                else
                {
                    VmsDialogs.ShowWarning(Resource1.ISearch_Mode_Export_ErrorPartiallyNotPossibleMsg, Resource1.ISearch_Mode_Export_ErrorPartiallyNotPossibleDesc, Error.Unknown);
                }
            }
        }

        private bool IsDeleteResultsAvailable()
        {
            return Items != null && Items.Count > 0;
        }

        /// <summary>
        /// Entry point of the delete command. DeleteResults can be called directly to skip both the
        /// question and the suppression flags.
        /// </summary>
        public void AskAndDeleteResults()
        {
            if (AskUserForResultDeletion())
            {
                DeleteResults();
            }
        }

        /// <summary>
        /// Setting SelectedItem to null triggers OnSelectedItemChanged, and both commands then
        /// re-evaluate against the empty list.
        /// </summary>
        public void DeleteResults()
        {
            Items.Clear();
            SelectedItem = null;
            DeleteResultsCommand.FireCanExecuteChanged();
            ExportSingleFramesCommand.FireCanExecuteChanged();

            GC.Collect(0, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Returns true when the list is not empty and the no-delete flag is off, asking first only
        /// if SuppressAskForDeletionOnce is off. Both flags are reset after any call not blocked by
        /// an open dialog, including one on an empty list. Example: with SuppressAskForDeletionOnce
        /// true and three items, it returns true without a dialog and clears the flag.
        /// </summary>
        private bool AskUserForResultDeletion()
        {
            var result = false;

            if (!_askUserForResultDeletionAlreadyOpen)
            {
                if (!SuppressAskForDeletionAndNoResultDeletionOnce && (Items.Count > 0))
                {
                    result = true;

                    if (!SuppressAskForDeletionOnce)
                    {
                        // Held around the modal question, so a nested call made while the dialog
                        // pumps messages returns false instead of opening a second question.
                        _askUserForResultDeletionAlreadyOpen = true;

                        result = VmsDialogs.ShowQuestion(Resource1.ISearch_Mode_DeleteResults, "", false) == VmsDialogResult.Yes;

                        _askUserForResultDeletionAlreadyOpen = false;
                    }
                }

                SuppressAskForDeletionOnce = false;
                SuppressAskForDeletionAndNoResultDeletionOnce = false;
            }
            return result;
        }
    }
}
