/*
 * Prints a report of camera position comparisons through a WinForms PrintDocument. PrintReport
 * resets the paging state, lets the user pick a printer and starts printing, after which the
 * document raises PrintPage once per page until HasMorePages is false. Each page gets a small
 * timestamp header. The first page also gets a title, user and comment block, and then every page
 * takes one block per camera (title, optional difference percentage, side-by-side images,
 * separator line) for as long as it fits. The index and firstpage fields carry the position from
 * one page event to the next, and the dependency properties choose what each camera block
 * contains.
 */
namespace SolneDor.ClientUI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows;
    using System.Windows.Forms;
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.Controls;
    using SolneDor.Controls.ViewModels.TreeViews;
    using SolneDor.TextResources;

    /// <summary>
    /// This function is for printing the ICPA reports
    /// </summary>
    public class ICPAPrintReportViewModel : DependencyObject
    {
        #region Dependency Properties

        /// <summary>
        /// These five dependency properties hold the report options and texts so they can be bound;
        /// the three switches default to false and both texts default to an empty string.
        /// </summary>
        public static readonly DependencyProperty ShowDiffImagesProperty = DependencyProperty.Register("ShowDiffImages", typeof(bool), typeof(ICPAPrintReportViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ShowDifferenceAsPercentProperty = DependencyProperty.Register("ShowDifferenceAsPercent", typeof(bool), typeof(ICPAPrintReportViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ShowObjectedCamsOnlyProperty = DependencyProperty.Register("ShowObjectedCamsOnly", typeof(bool), typeof(ICPAPrintReportViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(ICPAPrintReportViewModel), new UIPropertyMetadata(String.Empty));
        public static readonly DependencyProperty CommentTextProperty = DependencyProperty.Register("CommentText", typeof(string), typeof(ICPAPrintReportViewModel), new UIPropertyMetadata(String.Empty));

        /// <summary>
        /// true if difference image will be printed. else false.
        /// </summary>
        public bool ShowDiffImages
        {
            get { return (bool)GetValue(ShowDiffImagesProperty); }
            set { SetValue(ShowDiffImagesProperty, value); }
        }

        /// <summary>
        /// true if difference will be prited as percentage. else false.
        /// </summary>
        public bool ShowDifferenceAsPercent
        {
            get { return (bool)GetValue(ShowDifferenceAsPercentProperty); }
            set { SetValue(ShowDifferenceAsPercentProperty, value); }
        }

        /// <summary>
        /// true if only cameras with objections will be shoed. else false.
        /// </summary>
        public bool ShowObjectedCamsOnly
        {
            get { return (bool)GetValue(ShowObjectedCamsOnlyProperty); }
            set { SetValue(ShowObjectedCamsOnlyProperty, value); }
        }

        /// <summary>
        /// Name of the user
        /// </summary>
        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        /// <summary>
        /// operator comment
        /// </summary>
        public string CommentText
        {
            get { return (string)GetValue(CommentTextProperty); }
            set { SetValue(CommentTextProperty, value); }
        }
        #endregion Dependency Properties
        #region Constructors

        /// <summary>
        /// builds a new object of ICPAPrintReportViewModel
        /// </summary>
        /// <param name="listOfCameraObjects">list of CameraPositionReportObjects, which should be printed</param>
        public ICPAPrintReportViewModel(List<ManualReferenceImageComparisonTreeNodeViewModel> listOfCameraObjects)
        {
            // The list is stored as the same reference, so changes made to it before printing show
            // up in the report; index walks through it across pages.
            this.listOfCameraObjects = listOfCameraObjects;

            printDocumentReport = new PrintDocument();
            // The handler is attached once here and detached in Dispose; every page of every print
            // run is drawn by it.
            printDocumentReport.PrintPage += PrintDocumentReport_PrintPage;
        }

        #endregion Constructors
        #region Methods

        public void Dispose()
        {
            // Calls after the first do nothing. Dispose sets the print document to null, so
            // PrintReport only prints before it; afterwards the resulting exception is caught
            // there and false is returned.
            if (isDisposed) return;

            if (printDocumentReport != null)
            {
                // Unsubscribing first drops the document's reference to this instance through its
                // event.
                printDocumentReport.PrintPage -= PrintDocumentReport_PrintPage;
                printDocumentReport.Dispose();
                printDocumentReport = null;
            }
            isDisposed = true;
        }

        /// <summary>
        /// prints the report
        /// </summary>
        /// <returns>successful printed?</returns>
        public bool PrintReport()
        {
            // Printing always restarts from the first camera and the first-page block, so a
            // second PrintReport on the same instance prints the whole report again.
            this.index = 0;
            this.firstpage = true;
            try
            {
                // The dialog decides the outcome: cancelling returns false without printing, OK
                // copies the chosen printer settings into the document, and an exception from the
                // dialog or from printing is logged as a warning and also returns false.
                PrintDialog pd = new PrintDialog();
                pd.UseEXDialog = true;

                if (pd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    printDocumentReport.PrinterSettings = pd.PrinterSettings;

                    //Customize the name for windows spooler
                    printDocumentReport.DocumentName = "SolneDor " + Resource1.ICPAStringInteractiveCameraPositionAuthentification;
                    // The spooler name is the product prefix and the resource title, then an
                    // underscore and a 14-digit local timestamp, with every space turned into an
                    // underscore afterwards.
                    printDocumentReport.DocumentName += DateTime.Now.ToString("_yyyyMMddHHmmss");
                    printDocumentReport.DocumentName = printDocumentReport.DocumentName.Replace(' ', '_');

                    // Print raises PrintPage for each page until a handler sets HasMorePages to
                    // false, and only after it returns is true reported.
                    printDocumentReport.Print();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Warn("PrintReport", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Prints all 
        /// </summary>
        private void PrintDocumentReport_PrintPage(Object sender, PrintPageEventArgs e)
        {
            // currentY counts how much of the page height is used; it starts at 0 on every page.
            float currentY = 0;
            float width;

            width = e.Graphics.VisibleClipBounds.Width;

            // The header text starts 105 units left of the right edge at the top; its returned
            // height is ignored, so currentY does not move for it.
            PrintHeader(e, width - SPACING_REPORT - 100, SPACING_REPORT, width - SPACING_REPORT);

            if (firstpage)
            {
                // PrintFirstPage returns the y of its separator line, and the cameras start there;
                // with its fixed sizes that is 50 + 90 + 15 = 155.
                currentY += PrintFirstPage(e, SPACING_REPORT, SPACING_REPORT, width);
            }

            float currentHeight = 0;
            // The loop check uses the previous camera's height as an estimate for the next one.
            // Each camera is then measured before drawing and moved to the next page if it does
            // not fit, unless nothing has been drawn on the page yet.
            for (; e.Graphics.VisibleClipBounds.Height - currentY > currentHeight && index < listOfCameraObjects.Count; index++)
            {
                // A camera that is skipped by continue leaves currentHeight at 0, so the next loop
                // check only tests the remaining space against 0.
                currentHeight = 0;

                CameraPositionReportObject currentCamPosReportObject = listOfCameraObjects[index].CameraPositionReportObject;
                // Cameras without an actual view are always skipped, and with ShowObjectedCamsOnly
                // so is every camera not marked Rejected; continue still runs index++.
                if (currentCamPosReportObject.ActualView == null)
                    continue;
                if (!currentCamPosReportObject.Rejected && ShowObjectedCamsOnly)
                    continue;
                // break leaves the loop before index++ runs, so this camera stays current and is
                // the first one tried on the next page. Example: on a page 1100 tall with currentY
                // 900, a block needing 360 does not fit into the remaining 200 and moves on.
                if (currentY > 0 && e.Graphics.VisibleClipBounds.Height - currentY < GetCameraHeight(currentCamPosReportObject, width))
                    break;

                //heading
                currentHeight += PADDING_REPORT;
                // A block is laid out top to bottom as 15 padding, a 15 high title, optionally a
                // 7.5 gap and a 16 high percentage line, then the images with their labels;
                // GetCameraHeight predicts this same sum.
                currentHeight += PrintTitle(currentCamPosReportObject, e, SPACING_REPORT, currentY + currentHeight, width);

                //differencePercentage
                if (ShowDifferenceAsPercent && currentCamPosReportObject.DifferentialView != null)
                {
                    currentHeight += 15f / 2;
                    currentHeight += PrintDifferenceAsPercent(currentCamPosReportObject, e, SPACING_REPORT, currentY + currentHeight, width);
                }
                currentHeight += PrintCameraImages(currentCamPosReportObject, e, currentY + currentHeight, width, SPACING_REPORT);
                
                currentY += currentHeight;
            }

            // Another page is requested while index has not passed the last camera, which includes
            // a camera that was moved on because it did not fit.
            if (index >= listOfCameraObjects.Count)
                e.HasMorePages = false;
            else
                e.HasMorePages = true;
        }

        /// <summary>
        /// prints the header
        /// </summary>
        /// <param name="e">the eventargs, which are used for the printig the page</param>
        /// <param name="posX">left position</param>
        /// <param name="posY">top position</param>
        /// <param name="width">width of the object</param>
        /// <returns>height of the printed object</returns>
        private float PrintHeader(PrintPageEventArgs e, float posX, float posY, float width)
        {
            const float fontEmSize = 12;

            RectangleF rectangleF = new RectangleF(posX, posY, width, fontEmSize);
            // The timestamp is taken anew for each page, so pages of one run can show different
            // times.
            string headingText = String.Format("ICPA{0}", DateTime.Now.ToString("yyyyMMddHHmmss"));

            e.Graphics.DrawString(headingText, new Font(FontFamily.GenericSansSerif, 6), Brushes.Black, rectangleF);

            // The returned 12 is the rectangle height, not a measured text height.
            return fontEmSize;
        }

        private float PrintTitle(CameraPositionReportObject currentCamPosReportObject, PrintPageEventArgs e, float posX, float posY, float width)
        {
            const float fontEmSize = PADDING_REPORT;

            RectangleF rectangleF = new RectangleF(posX, posY, width, fontEmSize);
            string cameraName = currentCamPosReportObject.Cam.Name;
            // Each status flag that is set adds its resource word; unset flags give empty strings,
            // which leave extra spaces in the joined title.
            string accepted = currentCamPosReportObject.Accepted ? Resource1.ICPAStringAccepted : String.Empty;
            string rejected = currentCamPosReportObject.Rejected ? Resource1.ICPAStringRejected : String.Empty;
            string skipped = currentCamPosReportObject.Skipped ? Resource1.ICPAStringSkipped : String.Empty; 
            string noSignal = "";
            // Markers are added only when NoSignal is set, then one for each missing view.
            if (currentCamPosReportObject.NoSignal)
            {
                if (currentCamPosReportObject.ActualView == null)
                    noSignal += Resource1.ICPAStringNoSignal + " ";
                if (currentCamPosReportObject.ReferenceView == null)
                    noSignal += Resource1.ICPAStringNoReference + " ";
            }

            string headingText = String.Format("{0} {1} {2} {3} {4}", cameraName, accepted, rejected, skipped, noSignal);

            // The title always takes 15 units (PADDING_REPORT) whatever the text length, which is
            // the share GetCameraHeight counts for it.
            e.Graphics.DrawString(headingText, new Font(FontFamily.GenericSansSerif, 8), Brushes.Black, rectangleF);

            // return how much height required

            return fontEmSize;
        }

        private float PrintCameraImages(CameraPositionReportObject currentCamPosReportObject, PrintPageEventArgs e, float posY, float width, float spacing)
        {
            float currentHeight;
            // Each image gets a third of the page width when difference images are shown, which
            // gives three columns, and half otherwise, which gives two; every image's height
            // follows from its own height/width ratio.
            float pageWidthFactor = ShowDiffImages ? 0.333f : 0.5f;
            float referenceHeightFactor = 0;
            float actualHeigthFactor = 0;
            const float fontEmSize = PADDING_REPORT;

            // Reference Image
            if (currentCamPosReportObject.ReferenceView != null)
            {
                RectangleF rectangleFReference = new RectangleF(0 + spacing, posY, width * pageWidthFactor, fontEmSize);
                // The label stays empty when the time equals DateTime.MinValue, so a default time
                // prints nothing.
                e.Graphics.DrawString(currentCamPosReportObject.TimeStampReference > DateTime.MinValue ? currentCamPosReportObject.TimeStampReference.ToString() : String.Empty, 
                                            new Font(FontFamily.GenericSansSerif, 8), Brushes.Black, rectangleFReference);

                referenceHeightFactor = ((float)currentCamPosReportObject.ReferenceView.Height) / ((float)currentCamPosReportObject.ReferenceView.Width);
                // Images start at x 0 and at multiples of the column width, one label height (15)
                // below posY; their labels are shifted right by spacing.
                e.Graphics.DrawImage(currentCamPosReportObject.ReferenceView, new RectangleF(0, posY + fontEmSize, width * pageWidthFactor, width * pageWidthFactor * referenceHeightFactor));
            }

            // Actual Image
            if (currentCamPosReportObject.ActualView != null)
            {
                RectangleF rectangleFActual = new RectangleF(pageWidthFactor * width + spacing, posY, width * pageWidthFactor, fontEmSize);
                e.Graphics.DrawString(currentCamPosReportObject.TimeStampRightHandView > DateTime.MinValue ? currentCamPosReportObject.TimeStampRightHandView.ToString() : String.Empty,
                                            new Font(FontFamily.GenericSansSerif, 8), Brushes.Black, rectangleFActual);

                actualHeigthFactor = ((float)currentCamPosReportObject.ActualView.Height) / ((float)currentCamPosReportObject.ActualView.Width);
                e.Graphics.DrawImage(currentCamPosReportObject.ActualView, new RectangleF(pageWidthFactor * width, posY + fontEmSize, width * pageWidthFactor, width * pageWidthFactor * actualHeigthFactor));
            }

            // Difference Image
            if (ShowDiffImages && currentCamPosReportObject.DifferentialView != null)
            {
                float differenceHeigthFactor = ((float)currentCamPosReportObject.DifferentialView.Height) / ((float)currentCamPosReportObject.DifferentialView.Width);
                // The difference image fills the third column, starting at 2 × 0.333 of the width.
                e.Graphics.DrawImage(currentCamPosReportObject.DifferentialView, new RectangleF(2 * pageWidthFactor * width, posY + fontEmSize, width * pageWidthFactor, width * pageWidthFactor * differenceHeigthFactor));
            }

            // The block height uses the taller of the reference and actual images. Example: width
            // 800, no difference images, actual 640×480 gives 800 × 0.5 × 0.75 = 300, plus 15 for
            // the label and 15 padding makes 330, where the separator line is drawn.
            if (currentCamPosReportObject.ActualView != null)
            {
                if (currentCamPosReportObject.ReferenceView != null)
                    currentHeight = width * pageWidthFactor * Math.Max(actualHeigthFactor, referenceHeightFactor); //a bit too high
                else
                    currentHeight = width * pageWidthFactor * actualHeigthFactor;
            }
            else
            {
                if (currentCamPosReportObject.ReferenceView != null)
                    currentHeight = width * pageWidthFactor * referenceHeightFactor;
                else
                    currentHeight = 300; // there are no pictures
            }
            currentHeight += fontEmSize;
            currentHeight += PADDING_REPORT;

            // The separator runs from 50 units in from the left to 50 units in from the right.
            PrintHorizontalLine(e, LINE_DISTANCE_TO_BORDER, posY + currentHeight, width - 2 * LINE_DISTANCE_TO_BORDER);

            return currentHeight;
        }

        private float GetCameraHeight(CameraPositionReportObject currentCamPosReportObject, float width)
        {
            float pageWidthFactor = ShowDiffImages ? 0.333f : 0.5f;
            float heightFactor = 0;
            // With neither view only the fixed part remains; PrintPage calls this only for cameras
            // that have an actual view.
            if (currentCamPosReportObject.ReferenceView != null)
                heightFactor = ((float)currentCamPosReportObject.ReferenceView.Height) / ((float)currentCamPosReportObject.ReferenceView.Width);
            if (currentCamPosReportObject.ActualView != null)
                heightFactor = Math.Max(heightFactor, ((float)currentCamPosReportObject.ActualView.Height) / ((float)currentCamPosReportObject.ActualView.Width));
            // 4 × 15 covers the block padding, title, image label and trailing padding that
            // PrintPage and PrintCameraImages add, and the image part uses the larger aspect
            // ratio. For the 800-wide 640×480 example this is 60 + 300 = 360, and 7.5 + 16 more
            // when the percentage line is shown.
            float height = 4 * PADDING_REPORT + width * pageWidthFactor * heightFactor;
            if (ShowDifferenceAsPercent && currentCamPosReportObject.DifferentialView != null)
                height += 15f / 2 + 16;
            return height;
        }

        private void PrintHorizontalLine(PrintPageEventArgs e, float posX, float posY, float width)
        {
            const float lineWidth = 1;
            
            e.Graphics.DrawLine(new Pen(Color.Black, lineWidth), new PointF(posX, posY), new PointF(posX + width, posY));
        }

        private float PrintDifferenceAsPercent(CameraPositionReportObject currentCamPosReportObject, PrintPageEventArgs e, float posX, float posY, float width)
        {
            const float fontEmSize = 16;

            RectangleF rectangleF = new RectangleF(posX, posY, width, fontEmSize);
            string differenceText; 
            if (currentCamPosReportObject.DifferentialView != null)
            {
                // Difference is written with its default ToString and a literal % appended; no
                // scaling or rounding is done here.
                differenceText = String.Format("{0}: {1}%", Resource1.ICPAStringDifferencePercentage, currentCamPosReportObject.Difference.ToString());
            }
            else
            {
                differenceText = Resource1.ManualRefImgComp_UnableToCompare;
            }
            e.Graphics.DrawString(differenceText, new Font(FontFamily.GenericSansSerif, 8), Brushes.Black, rectangleF);

            // Returns 16, the same amount that GetCameraHeight adds for this line.
            return fontEmSize;
        }

        /// <summary>
        /// prints the first page.
        /// </summary>
        /// <param name="posY">top position</param>
        /// <returns>top position</returns>
        private float PrintFirstPage(PrintPageEventArgs e, float posX, float posY, float width)
        {
            // Title
            string headingText = String.Format("{0} {1}", Resource1.ICPAStringInteractiveCameraPositionAuthentification, DateTime.Now.ToString("yyyyMMddHHmmss"));
            // The title row uses LINE_DISTANCE_TO_BORDER (50) as its height, and the next block is
            // placed at y 50 from the page top, not from posY.
            float titleHeight = LINE_DISTANCE_TO_BORDER;
            RectangleF rectangleFTitle = new RectangleF(posX, posY, width, titleHeight);
            e.Graphics.DrawString(headingText, new Font(FontFamily.GenericSansSerif, 10), Brushes.Black, rectangleFTitle);

            float currentY = titleHeight;

            //Username, date and time
            string headingTextProcessedBy = String.Format("{0}: {1}\n{2}: {3}\n{4}: {5}",
                                                            Resource1.ICPAStringProcessedBy, UserName,
                                                            Resource1.ICPAStringProcessedOn, DateTime.Now.ToShortDateString(),
                                                            Resource1.ICPAStringProcessedAt, DateTime.Now.ToShortTimeString());
            float processedByHeight = 90;
            // The width is split in two halves: the processed-by lines on the left and the
            // operator comment on the right, each 90 high and 5 narrower than half the width.
            RectangleF rectangleFProcessedBy = new RectangleF(posX, currentY, width / 2 - SPACING_REPORT, processedByHeight); 
            e.Graphics.DrawString(headingTextProcessedBy, new Font(FontFamily.GenericSansSerif, 8), Brushes.Black, rectangleFProcessedBy);


            //Comment for this report
            string commentText = String.Format("{0}: {1}", Resource1.ICPAStringComment, CommentText);
            RectangleF rectangleFCommentText = new RectangleF(posX + width / 2, currentY, width / 2 - SPACING_REPORT, processedByHeight);
            e.Graphics.DrawString(commentText, new Font(FontFamily.GenericSansSerif, 8), Brushes.Black, rectangleFCommentText);

            // After these two additions currentY is 50 + 90 + 15 = 155; the separator is drawn at
            // that y, and the same value is returned as the used height.
            currentY += processedByHeight;

            currentY += PADDING_REPORT;


            PrintHorizontalLine(e, LINE_DISTANCE_TO_BORDER, currentY, width - 2 * LINE_DISTANCE_TO_BORDER);

            // Clearing firstpage makes every later PrintPage call skip this block until
            // PrintReport sets it again.
            firstpage = false;
            return currentY;
        }

        /// <summary>
        /// Logger for this type, used by PrintReport to record print failures.
        /// </summary>
        private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const float PADDING_REPORT = 15; //to have more space below a block (each camera)
        private const float SPACING_REPORT = 5; //to have more space to the left and right

        private const float LINE_DISTANCE_TO_BORDER = 50;

        /// <summary>
        /// Both are set in the constructor; Dispose replaces the document with null.
        /// </summary>
        List<ManualReferenceImageComparisonTreeNodeViewModel> listOfCameraObjects;
        PrintDocument printDocumentReport;

        /// <summary>
        /// is Dispose() called
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// current index of the PrintPage method.
        /// </summary>
        private Int32 index = 0;

        /// <summary>
        /// Set by PrintReport and cleared by PrintFirstPage, so only the first page of a run prints
        /// the title block.
        /// </summary>
        private bool firstpage = true;
        #endregion Methods
    }
}
