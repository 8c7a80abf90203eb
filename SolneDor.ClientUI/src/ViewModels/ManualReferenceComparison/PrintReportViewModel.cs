/*
 * Prints a report of camera position checks from a caller-supplied list of
 * CameraPositionReportObject. PrintReport lets the user pick a printer, names the document and
 * starts printing. PrintDocument then raises PrintPage once per page. Each page handler draws a
 * small timestamp header and, on the first page only, a summary block with user name and comment.
 * It then lays out camera blocks (title, optional difference line, image row) from the shared
 * _index until the page is full. _index and _firstpage carry layout state from one page event to
 * the next and are reset at the start of each PrintReport. Dispose detaches the page handler and
 * releases the PrintDocument.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;
using Font = System.Drawing.Font;

namespace SolneDor.ClientUI.ViewModels.ManualReferenceComparison
{
    /// <summary>
    /// ViewModel for printing a report.
    /// </summary>
    public class PrintReportViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Vertical padding between block parts, also used as the height of title and timestamp
        /// text rows.
        /// </summary>
        private const float PADDING_REPORT = 15f;
        /// <summary>
        /// Left and top margin for the header, the first-page summary and the camera titles.
        /// </summary>
        private const float SPACING_REPORT = 5f;
        /// <summary>
        /// Left offset of the separator lines, also the height of the first-page heading.
        /// </summary>
        private const float LINE_DISTANCE_TO_BORDER = 50f;

        /// <summary>
        /// Class logger.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Kept as the caller's list instance and read by position across page events.
        /// </summary>
        private readonly List<CameraPositionReportObject> _markedCameras;

        private string _commentTextProperty;

        /// <summary>
        /// Index of the next camera to consider. It advances across PrintPage calls, so each page
        /// continues where the previous one stopped.
        /// </summary>
        private int _index;

        private bool _isDisposed;

        private PrintDocument _printDocumentReport;

        private bool _showDifferenceAsPercentProperty;

        private bool _showDiffImagesProperty;

        private bool _showObjectedCamsOnlyProperty;

        private string _userNameProperty;

        public bool ShowDiffImages
        {
            get => _showDiffImagesProperty;
            set => SetProperty(ref _showDiffImagesProperty, value);
        }

        public bool ShowDifferenceAsPercent
        {
            get => _showDifferenceAsPercentProperty;
            set => SetProperty(ref _showDifferenceAsPercentProperty, value);
        }

        /// <summary>
        /// When true, only cameras marked Rejected are printed. The other cameras are stepped over
        /// without taking any page space.
        /// </summary>
        public bool ShowObjectedCamsOnly
        {
            get => _showObjectedCamsOnlyProperty;
            set => SetProperty(ref _showObjectedCamsOnlyProperty, value);
        }

        public string UserName
        {
            get => _userNameProperty;
            set => SetProperty(ref _userNameProperty, value);
        }

        public string CommentText
        {
            get => _commentTextProperty;
            set => SetProperty(ref _commentTextProperty, value);
        }


        public PrintReportViewModel(List<CameraPositionReportObject> markedCameras)
            : base()
        {
            _markedCameras = markedCameras;
            _printDocumentReport = new PrintDocument();
            _printDocumentReport.PrintPage += PrintDocumentReportPrintPage;
        }

        /// <summary>
        /// Repeated calls do nothing once _isDisposed is set.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            if (_printDocumentReport != null)
            {
                _printDocumentReport.PrintPage -= PrintDocumentReportPrintPage;
                _printDocumentReport.Dispose();
                _printDocumentReport = null;
            }

            _isDisposed = true;
        }

        /// <summary>
        /// Resets the page state before printing so every run starts at the first camera and prints
        /// the summary again. Returns true only when the dialog was confirmed and Print did not
        /// throw. Any exception is logged as a warning and turned into false. The document name is
        /// the localized title followed by "_" and a fourteen-digit timestamp (year through
        /// second), with every space then replaced by an underscore.
        /// </summary>
        public bool PrintReport()
        {
            _index = 0;
            _firstpage = true;
            try
            {
                var printDialog = new System.Windows.Forms.PrintDialog {UseEXDialog = true};
                if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _printDocumentReport.PrinterSettings = printDialog.PrinterSettings;
                    _printDocumentReport.DocumentName = ($"SolneDor {Resource1.ICPAStringInteractiveCameraPositionAuthentification}");
                    _printDocumentReport.DocumentName += DateTime.Now.ToString("_yyyyMMddHHmmss");
                    _printDocumentReport.DocumentName = _printDocumentReport.DocumentName.Replace(' ', '_');
                    _printDocumentReport.Print();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Warn(MethodBase.GetCurrentMethod().Name, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True until PrintFirstPage has drawn the summary, so the summary appears only on the
        /// first page of a print run.
        /// </summary>
        private bool _firstpage = true;

        /// <summary>
        /// Lays out one page. posY tracks the next free vertical position, and spacing holds the
        /// height of the block just processed. Setting HasMorePages makes PrintDocument raise this
        /// event again for the remaining cameras.
        /// </summary>
        private void PrintDocumentReportPrintPage(object sender, PrintPageEventArgs e)
        {
            float posY = 0;
            float spacing = 0;
            float width = e.Graphics.VisibleClipBounds.Width;
            // The stamp starts 105 units left of the right edge of the printable area.
            PrintHeader(e, width - SPACING_REPORT - 100, SPACING_REPORT, width - SPACING_REPORT);
            if (_firstpage)
            {
                posY += PrintFirstPage(e, SPACING_REPORT, SPACING_REPORT, width);
            }
            spacing = 0;
            // Marks where camera blocks begin on this page. The first block is drawn even if it is
            // taller than the remaining space, so a block that can never fit still prints and does
            // not yield endless empty pages.
            float pageTop = posY;
            // Keeps adding cameras while the remaining height exceeds the height of the last block
            // printed; a block that does not fit goes to the next page, unless it is the first on
            // this page.
            while (e.Graphics.VisibleClipBounds.Height - posY > spacing && _index < _markedCameras.Count)
            {
                spacing = 0;
                CameraPositionReportObject curCamPosReportObject = _markedCameras[_index];
                // A camera that is filtered out leaves spacing at 0 but still advances _index.
                if (curCamPosReportObject.Rejected || !ShowObjectedCamsOnly)
                {
                    // Example on a page 1000 high: with posY at 700, a block measured at 341.25
                    // would end at 1041.25, so the loop stops and this camera becomes the first
                    // one on the next page.
                    if (posY > pageTop && posY + MeasureCameraBlock(curCamPosReportObject, width) > e.Graphics.VisibleClipBounds.Height)
                    {
                        break;
                    }
                    spacing += PADDING_REPORT;
                    spacing += PrintTitle(curCamPosReportObject, e, SPACING_REPORT, posY + spacing, width);
                    if (ShowDifferenceAsPercent && curCamPosReportObject.DifferentialView != null)
                    {
                        // The 7.5 gap here and the 16-high percent line are the same values
                        // MeasureCameraBlock adds, keeping measurement and drawing in step.
                        spacing += 7.5f;
                        spacing += PrintDifferenceAsPercent(curCamPosReportObject, e, SPACING_REPORT, posY + spacing,
                            width);
                    }
                    spacing += PrintCameraImages(curCamPosReportObject, e, posY + spacing, width, SPACING_REPORT);
                }
                posY += spacing;
                _index++;
            }
            // There are more pages exactly when cameras remain past _index, including ones that
            // the filter would skip.
            e.HasMorePages = _index < _markedCameras.Count;
        }

        private void PrintHeader(PrintPageEventArgs e, float posX, float posY, float width)
        {
            float height = 12;
            var rectangle = new RectangleF(posX, posY, width, height);
            string text = string.Format($"ICPA{DateTime.Now.ToString("yyyyMMddHHmmss")}");
            e.Graphics.DrawString(text, new Font(FontFamily.GenericSansSerif, 6), System.Drawing.Brushes.Black, rectangle);
        }

        /// <summary>
        /// Builds the title from the camera name plus the localized labels for whichever of
        /// Accepted, Rejected and Skipped are set. When NoSignal is set, it adds a no-signal label
        /// for a missing live image and a no-reference label for a missing reference. The returned
        /// height is always PADDING_REPORT, whatever the text length.
        /// </summary>
        private float PrintTitle(CameraPositionReportObject currentCamPosReportObject, PrintPageEventArgs e, float posX, float posY, float width)
        {
            float height = PADDING_REPORT;
            var rectangle = new RectangleF(posX, posY, width, height);
            string camName = currentCamPosReportObject.Cam.Name;
            string accepted = currentCamPosReportObject.Accepted ? Resource1.ICPAStringAccepted : string.Empty;
            string rejected = currentCamPosReportObject.Rejected ? Resource1.ICPAStringRejected : string.Empty;
            string skipped = currentCamPosReportObject.Skipped ? Resource1.ICPAStringSkipped : string.Empty;
            string noSignal = "";
            if (currentCamPosReportObject.NoSignal)
            {
                if (currentCamPosReportObject.ActualView == null)
                {
                    noSignal += Resource1.ICPAStringNoSignal + " ";
                }

                if (currentCamPosReportObject.ReferenceView == null)
                {
                    noSignal += Resource1.ICPAStringNoReference + " ";
                }
            }
            string text = string.Format("{0} {1} {2} {3} {4}", camName, accepted, rejected, skipped, noSignal);
            e.Graphics.DrawString(text, new Font(FontFamily.GenericSansSerif, 8), System.Drawing.Brushes.Black, rectangle);
            return height;
        }

        /// <summary>
        /// The ratio parameter holds the available column width. Wider images are capped to it, and
        /// narrower ones keep their own width. With a column of 250, an 800-wide image gives 250
        /// and a 200-wide image gives 200.
        /// </summary>
        private float GetWidth(Image referenceImage, float ratio)
        {
            if (referenceImage.Width >= ratio)
            {
                return ratio;
            }
            else
            {
                return referenceImage.Width;
            }
        }

        /// <summary>
        /// Keeps the aspect ratio for capped images. With a column of 250, an 800x600 image gives
        /// 250 × 600/800 = 187.5, and a 200x150 image keeps its height of 150.
        /// </summary>
        private float GetHeight(Image referenceImage, float ratio)
        {
            if (referenceImage.Width >= ratio)
            {
                return ratio * ((float)referenceImage.Height / (float)referenceImage.Width);
            }
            else
            {
                return referenceImage.Height;
            }
        }

        /// <summary>
        /// Predicts a block's height before drawing it, from the same terms PrintPage, PrintTitle
        /// and PrintCameraImages use. The image row is the column width times the tallest
        /// height/width ratio of the live and reference images. Example: page width 750, two
        /// columns, 4:3 images: row = 750 × 0.5 × 0.75 = 281.25, so the block is 60 + 281.25 =
        /// 341.25, or 364.75 with the percent line.
        /// </summary>
        private float MeasureCameraBlock(CameraPositionReportObject reportObject, float width)
        {
            // Fraction of the page width per column: three columns when difference images are
            // shown, otherwise two.
            float width1 = ShowDiffImages ? 0.333f : 0.5f;
            float ratio = 0;
            if (reportObject.ActualView != null)
            {
                ratio = (float)reportObject.ActualView.Height / reportObject.ActualView.Width;
            }
            if (reportObject.ReferenceView != null)
            {
                ratio = Math.Max(ratio, (float)reportObject.ReferenceView.Height / reportObject.ReferenceView.Width);
            }
            // Padding and title, the image row (300 high without either image), then its timestamp
            // line and padding.
            float row = reportObject.ActualView == null && reportObject.ReferenceView == null ? 300 : width * width1 * ratio;
            float height = PADDING_REPORT + PADDING_REPORT + row + PADDING_REPORT + PADDING_REPORT;
            if (ShowDifferenceAsPercent && reportObject.DifferentialView != null)
            {
                height += 7.5f + 16;
            }
            return height;
        }

        /// <summary>
        /// Draws the reference image in the first column, the live image in the second and, if
        /// enabled, the difference image in the third. Timestamp labels go above the first two.
        /// Returns the row height plus label and padding, and draws a separator line under the
        /// block.
        /// </summary>
        private float PrintCameraImages(CameraPositionReportObject currentCamPosReportObject, PrintPageEventArgs e, float posY, float width, float spacing)
        {
            float width1 = ShowDiffImages ? 0.333f : 0.5f;
            float refImgHeightRatio = 0;
            float imgHeightRatio = 0;
            float height = 0;
            float widthIm;
            float heightIm;
            float textHeight = PADDING_REPORT;
            //Print Reference Image first
            if (currentCamPosReportObject.ReferenceView != null)
            {
                var drawingStringRectangle = new RectangleF(0 + spacing, posY, width * width1, textHeight);
                // A timestamp equal to DateTime.MinValue counts as absent and prints an empty
                // label.
                e.Graphics.DrawString(currentCamPosReportObject.TimeStampReference > DateTime.MinValue ? currentCamPosReportObject.TimeStampReference.ToString(CultureInfo.CurrentCulture) : "", new Font(FontFamily.GenericSansSerif, 8), System.Drawing.Brushes.Black, drawingStringRectangle);
                refImgHeightRatio = (float)currentCamPosReportObject.ReferenceView.Height / currentCamPosReportObject.ReferenceView.Width;
                widthIm = GetWidth(currentCamPosReportObject.ReferenceView, width * width1);
                heightIm = GetHeight(currentCamPosReportObject.ReferenceView, width * width1);
                e.Graphics.DrawImage(currentCamPosReportObject.ReferenceView, new RectangleF(0, posY + textHeight, widthIm, heightIm));
            }

            //Print Right handed Image after Reference Image
            if (currentCamPosReportObject.ActualView != null)
            {
                var drawingStringRectangle = new RectangleF(width1 * width + spacing, posY, width * width1, textHeight);
                e.Graphics.DrawString(currentCamPosReportObject.TimeStampRightHandView > DateTime.MinValue ? currentCamPosReportObject.TimeStampRightHandView.ToString(CultureInfo.CurrentCulture) : "", new Font(FontFamily.GenericSansSerif, 8), System.Drawing.Brushes.Black, drawingStringRectangle);
                imgHeightRatio = (float)currentCamPosReportObject.ActualView.Height / currentCamPosReportObject.ActualView.Width;
                widthIm = GetWidth(currentCamPosReportObject.ActualView, width * width1);
                heightIm = GetHeight(currentCamPosReportObject.ActualView, width * width1);
                e.Graphics.DrawImage(currentCamPosReportObject.ActualView, new RectangleF(width1 * width, posY + textHeight, widthIm, heightIm));
            }

            //Print Difference Image after Right handed Image
            if (ShowDiffImages && currentCamPosReportObject.DifferentialView != null)
            {
                widthIm = GetWidth(currentCamPosReportObject.DifferentialView, width * width1);
                heightIm = GetHeight(currentCamPosReportObject.DifferentialView, width * width1);
                e.Graphics.DrawImage(currentCamPosReportObject.DifferentialView, new RectangleF((2 * width1) * width, posY + textHeight, widthIm, heightIm));
            }

            //Calculate the Height of the next object to print
            if (currentCamPosReportObject.ActualView != null)
            {
                if (currentCamPosReportObject.ReferenceView != null)
                {
                    height = width * width1 * Math.Max(imgHeightRatio, refImgHeightRatio);
                }
                else
                {
                    height = width * width1 * imgHeightRatio;
                }
            }
            else if (currentCamPosReportObject.ReferenceView != null)
            {
                height = width * width1 * refImgHeightRatio;
            }
            else
            {
                // A fixed 300 when neither image exists, the same value MeasureCameraBlock
                // assumes.
                height = 300;
            }

            height += textHeight;
            height += PADDING_REPORT;
            // The line starts 50 in from the left and spans the page width minus 100.
            PrintHorizontalLine(e, LINE_DISTANCE_TO_BORDER, posY + height, width - 100);
            return height;
        }

        private void PrintHorizontalLine(PrintPageEventArgs e, float posX, float posY, float width)
        {
            float height = 1;
            e.Graphics.DrawLine(new Pen(Color.Black, height), new PointF(posX, posY), new PointF(posX + width, posY));
        }

        /// <summary>
        /// Returns a fixed height of 16, the value MeasureCameraBlock reserves for this line. The
        /// percentage is written with the default ToString of Difference.
        /// </summary>
        private float PrintDifferenceAsPercent(CameraPositionReportObject currentCamPosReportObject, PrintPageEventArgs e, float posX, float posY, float width)
        {
            float height = 16;
            var rectangle = new RectangleF(posX, posY, width, height);
            string text;
            if (currentCamPosReportObject.DifferentialView != null)
            {
                text = string.Format("{0}: {1}%", Resource1.ICPAStringDifferencePercentage, currentCamPosReportObject.Difference.ToString());
            }
            else
            {
                text = Resource1.ManualRefImgComp_UnableToCompare;
            }
            e.Graphics.DrawString(text, new Font(FontFamily.GenericSansSerif, 8), System.Drawing.Brushes.Black, rectangle);
            return height;
        }

        /// <summary>
        /// Draws the heading in a 50-high band. Below it come two 90-high columns: processed-by,
        /// date and time on the left, the comment on the right. The separator line sits at 50 + 90
        /// + 15 = 155, which is returned as the space used. It also clears _firstpage so later
        /// pages skip this block.
        /// </summary>
        private float PrintFirstPage(PrintPageEventArgs e, float posX, float posY, float width)
        {
            string headText = string.Format("{0} {1}", Resource1.ICPAStringInteractiveCameraPositionAuthentification, DateTime.Now.ToString("yyyyMMddHHmmss"));
            float headHeight = LINE_DISTANCE_TO_BORDER;
            var rectangle = new RectangleF(posX, posY, width, headHeight);
            e.Graphics.DrawString(headText, new Font(FontFamily.GenericSansSerif, 10), System.Drawing.Brushes.Black, rectangle);
            float secStart = headHeight;
            string footText = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}", Resource1.ICPAStringProcessedBy, UserName, Resource1.ICPAStringProcessedOn, DateTime.Now.ToShortDateString(), Resource1.ICPAStringProcessedAt, DateTime.Now.ToShortTimeString());
            float footHeight = 90;
            var footRectangle = new RectangleF(posX, secStart, width / 2 - SPACING_REPORT, footHeight);
            e.Graphics.DrawString(footText, new Font(FontFamily.GenericSansSerif, 8), System.Drawing.Brushes.Black, footRectangle);
            string commentText = string.Format("{0}: {1}", Resource1.ICPAStringComment, CommentText);
            var commentRectangle = new RectangleF(posX + width / 2, secStart, width / 2 - SPACING_REPORT, footHeight);
            e.Graphics.DrawString(commentText, new Font(FontFamily.GenericSansSerif, 8), System.Drawing.Brushes.Black, commentRectangle);
            secStart += footHeight;
            secStart += PADDING_REPORT;
            PrintHorizontalLine(e, LINE_DISTANCE_TO_BORDER, secStart, width - 100);
            _firstpage = false;
            return secStart;
        }

    }
}
