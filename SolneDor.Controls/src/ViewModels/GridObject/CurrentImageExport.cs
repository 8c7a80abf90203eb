/*
 * Exports the frame a camera tile is showing, either to a printer or to a JPEG file. Both public
 * entry points fetch the image through the injected delegate. They stop with an info log if it is
 * null or has no size, and take the frame time from GetTime. Printing shows a comment dialog bound
 * to a PrintCommentViewModel, then the print dialog, and lays out a PrintPage on one FixedPage.
 * Saving asks for a file name and announces an export event unless in offline mode. It then draws
 * camera name and time under the image and writes it as JPEG.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using SolneDor.BusinessLogic;
using SolneDor.Controls.GridObjects;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.TextResources;
using System.IO;
using System.Printing;
using System.Windows.Media;
using System.Windows.Documents;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.GridObject
{
    /// <summary>
    /// Keeps no mutable state between calls; the image, user and camera data are read fresh on
    /// every print or save.
    /// </summary>
    public sealed class CurrentImageExport
    {
        private static readonly ILogger Log =
            LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// May be null for printing, which checks it before reading the user name; SaveCurrentImage
        /// reads it whenever _isOfflineMode is false.
        /// </summary>
        private readonly IInstallationFacade _installation;
        /// <summary>
        /// Invoked once per print or save; a null result is treated the same as an empty image.
        /// </summary>
        private readonly Func<BitmapSource> _getCurrentImage;
        private readonly ICameraGridObject _cameraGridObject;
        /// <summary>
        /// When true, saving skips the export event announcement; printing does not read it.
        /// </summary>
        private readonly bool _isOfflineMode;

        public CurrentImageExport(IInstallationFacade installation, ICameraGridObject cameraGridObject, bool isOfflineMode, Func<BitmapSource> getCurrentImage)
        {
            _installation = installation;
            _getCurrentImage = getCurrentImage;
            _cameraGridObject = cameraGridObject;
            _isOfflineMode = isOfflineMode;
        }

        public void PrintCurrentImage()
        {
            BitmapSource currentImage = _getCurrentImage();
            // A zero width or height cannot be scaled or laid out, so such an image is rejected
            // together with null.
            if(currentImage == null || currentImage.Width <= 0 || currentImage.Height <= 0)
            {
                Log.Info(nameof(PrintCurrentImage), "Can't get the current Image from the render facade.");
                return;
            }

            // Read before any modal dialog opens, right after the image itself.
            DateTime originalFrameTime = GetTime(_cameraGridObject);

            // The same view model feeds the comment dialog and the printed page, and Print may
            // later replace CurrentImage with a scaled copy.
            PrintCommentViewModel vm = new PrintCommentViewModel();
            vm.CurrentImage = currentImage;
            if (_installation != null)
            {
                // Without an installation the user name stays unset and the page is printed
                // without it.
                vm.Username = _installation.AuthAgent.GetCurrentUserName();
            }
            vm.RecordingTime = originalFrameTime;
            vm.CameraName = _cameraGridObject.Entity.Name;
            vm.PrintTime = DateTime.Now;

            bool? comment = OpenPrintCommentView(vm);

            // A null result (dialog closed) counts as cancel; only an explicit true goes on to
            // printing.
            if (comment != true)
            {
                return;
            }

            Print(currentImage, vm);
        }

        /// <summary>
        /// Prints the BitmapSource with given comment
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <param name="vm"></param>
        private void Print(BitmapSource bitmapSource, PrintCommentViewModel vm)
        {
            PrintDialog printDlg = new PrintDialog();
            // The dialog supplies the queue, ticket and printable area used below; cancelling ends
            // without output.
            bool? printDialogResult = printDlg.ShowDialog();

            if (printDialogResult != true)
            {
                return;
            }

            PrintCapabilities capabilities = printDlg.PrintQueue.GetPrintCapabilities(printDlg.PrintTicket);

            // Without an imageable area neither the margins nor the layout extent can be computed,
            // so nothing is printed.
            if (capabilities.PageImageableArea == null)
            {
                return;
            }

            FixedDocument fixedDoc = new FixedDocument();
            fixedDoc.DocumentPaginator.PageSize = new Size(printDlg.PrintableAreaWidth, printDlg.PrintableAreaHeight);

            FixedPage fixedPage = new FixedPage();
            fixedPage.Width = fixedDoc.DocumentPaginator.PageSize.Width;
            fixedPage.Height = fixedDoc.DocumentPaginator.PageSize.Height;

            // Margins come from the imageable area origin clamped at zero; origin width is used
            // for left and right, origin height for top and bottom.
            fixedPage.Margin = new Thickness(
                Math.Max(0, capabilities.PageImageableArea.OriginWidth),
                Math.Max(0, capabilities.PageImageableArea.OriginHeight),
                Math.Max(0, capabilities.PageImageableArea.OriginWidth),
                Math.Max(0, capabilities.PageImageableArea.OriginHeight)
                );



            // Zero means no scaling; scaling happens only when the longer side exceeds the page.
            // Landscape fits the full page width, portrait or square 70% of the page height.
            // Example: 2000x1000 on an 800-wide page gives 0.4; 1000x2000 on an 1100-high page
            // gives 1100*0.7/2000 = 0.385.
            double zoomFactor = 0;

            if (bitmapSource.Width > bitmapSource.Height)
            {
                if (bitmapSource.Width > fixedPage.Width)
                {
                    zoomFactor = (fixedPage.Width / bitmapSource.Width);
                }
            }
            else
            {
                if (bitmapSource.Height > fixedPage.Height)
                {
                    zoomFactor = (fixedPage.Height * 0.7 / bitmapSource.Height);
                }
            }
            
            if (zoomFactor != 0)
            {
                var scaleTransform = new ScaleTransform(zoomFactor, zoomFactor);
                var zoomedBitmap = new TransformedBitmap(bitmapSource, scaleTransform);
                // The scaled copy goes into the view model so the page binding shows it.
                vm.CurrentImage = zoomedBitmap;
            }

            PrintPage page = new PrintPage();

            // We have to use the LayoutUpdated event to print the PrintPage
            // because the page is measured and arranged while printing.
            bool firstCallback = true;
            // LayoutUpdated can fire on later layout passes too; the flag makes sure the page is
            // added to the FixedPage and the document printed only once.
            page.LayoutUpdated += (obj, e) =>
            {
                if (!firstCallback)
                {
                    return;
                }

                firstCallback = false;

                // The page is laid out to the imageable extent, not to the full paper size.
                Size sz = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
                page.Measure(sz);
                page.Arrange(new Rect(0, 0, sz.Width, sz.Height));

                fixedPage.Children.Add(page);

                PageContent pageContent = new PageContent();
                ((IAddChild)pageContent).AddChild(fixedPage);
                fixedDoc.Pages.Add(pageContent);

                DelegateUtils.BeginInvoke(
                    () =>
                    {
                        // The document is sent with the fixed job name SolneDor.
                        printDlg.PrintDocument(fixedDoc.DocumentPaginator, "SolneDor");
                        return;
                    }
                );
            };

            // DataContext is set only after the handler is attached, and UpdateLayout forces the
            // layout pass that raises LayoutUpdated and starts printing.
            page.DataContext = vm;
            page.UpdateLayout();
        }

        private bool? OpenPrintCommentView(PrintCommentViewModel vm)
        {
            // Modal; its result decides whether PrintCurrentImage continues.
            Window dialog = new PrintCommentView { DataContext = vm };
            return VmsDialogs.ShowDialog(dialog);
        }

        public void SaveCurrentImage()
        {
            BitmapSource currentImage = _getCurrentImage();

            if (currentImage == null || currentImage.Width <= 0 || currentImage.Height <= 0)
            {
                Log.Info(nameof(SaveCurrentImage), "Can't get the current Image from the render facade.");
                return;
            }

            DateTime originalFrameTime = GetTime(_cameraGridObject);

            // JPEG is the first filter entry, so FilterIndex 1 preselects it.
            string filter = string.Concat(Resource1.FilterSaveFileDialogJPEG, "|", Resource1.FilterSaveFileDialogAll);

            // Culture-formatted date and time can contain separators such as ':' or '/', so the
            // proposed name of camera, date and time joined by underscores goes through
            // FileUtils.SanitizeFile.
            SaveFileDialog lSaveFileDialog = new SaveFileDialog
            {
                InitialDirectory = "",
                FileName = FileUtils.SanitizeFile(_cameraGridObject.Entity.Name + "_" + originalFrameTime.ToShortDateString() + "_" + originalFrameTime.ToLongTimeString()),
                Filter = filter,
                FilterIndex = 1,
                RestoreDirectory = true
            };

            // Cancelling writes no file and announces no event.
            if (lSaveFileDialog.ShowDialog() == true)
            {
                if (!_isOfflineMode)
                {
                    Guid installationId = _cameraGridObject.Entity.InstallationID;
                    // Announced before the file is written, so the event is sent even if writing
                    // fails later. MediaTime is the raw FrameTime, not the offset-adjusted time
                    // used for the name.
                    VideoSourceUserExportSingle exportEvent = new VideoSourceUserExportSingle
                    {
                        EventID = _installation.EntityAgent.NextId,
                        InstallationID = installationId,
                        CauseID = _installation.AuthAgent.CurrentUserID,
                        SolneDorUser = _installation.AuthAgent.GetUser(_installation.AuthAgent.CurrentUserID).Name,
                        SourceID = _cameraGridObject.Entity.ID,
                        VideoSourceName = _cameraGridObject.Entity.Name,
                        MediaTime = _cameraGridObject.FrameTime,
                        ExportTarget = lSaveFileDialog.FileName,
                        ActiveDirectoryUser =
                            _installation.AuthAgent.CurrentUserActiveDirectoryName
                    };

                    _installation.Announce(exportEvent);
                }

                // The caption uses spaces and is not sanitized, since it is drawn into the image
                // rather than used as a path.
                string lCameraImageNameTime = _cameraGridObject.Entity.Name + " " + originalFrameTime.ToShortDateString() + " " + originalFrameTime.ToLongTimeString();

                BitmapSource saveImageBitmapSource = ImageProcessing.PutTextBelowImage(currentImage, lCameraImageNameTime);

                JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
                jpgEncoder.Frames.Add(BitmapFrame.Create(saveImageBitmapSource));

                // FileMode.Create replaces any existing file with the chosen name.
                using (FileStream lStream = new FileStream(lSaveFileDialog.FileName, FileMode.Create))
                {
                    jpgEncoder.Save(lStream);

                    lStream.Close();
                    lStream.Dispose();
                }
            }
        }

        /// <summary>
        /// When StreamTime is zero the raw FrameTime is converted; otherwise StreamTime after
        /// AddOffsetToTime is used.
        /// </summary>
        private DateTime GetTime(ICameraGridObject cameraGridObject)
        {
            return cameraGridObject.StreamTime == 0
                ? TimeConversion.LongToDateTime(cameraGridObject.FrameTime)
                : TimeConversion.LongToDateTime(cameraGridObject.AddOffsetToTime(cameraGridObject.StreamTime));
        }
    }
}
