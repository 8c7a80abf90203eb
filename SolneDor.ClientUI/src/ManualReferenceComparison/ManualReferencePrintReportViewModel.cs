/*
 * Prints a report for a list of camera position report objects through a PrintDocument whose
 * PrintPage handler lays out each page. PrintReport resets the paging state, lets the user choose
 * a printer and starts printing. The framework then calls the handler once per page until
 * HasMorePages is false. Each page gets a small time stamp header and, on the first page only, a
 * block with user, date, time and comment. After that comes one block per camera: title, optional
 * difference percentage, images side by side and a separator line. The index and firstpage fields
 * carry the position across page events, and MeasureCameraBlock predicts a block's height so that
 * a block is moved to the next page rather than cut off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;

namespace SolneDor.ClientUI.ManualReferenceComparison
{
		public class ManualReferencePrintReportViewModel : BaseViewModel, IDisposable
	{
	     private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#region Fields

		private string commentTextProperty;

	    private bool showDifferenceAsPercentProperty;
	    private bool showDiffImagesProperty;
	    private bool showObjectedCamsOnlyProperty;
	    private string userNameProperty;
		/// <summary>
		/// Layout distances in printer units: padding before each camera block, the gap between
		/// elements, and the left inset of separator lines, which also serves as the first page
		/// header height.
		/// </summary>
		private const float PADDING_REPORT = 15;
		private const float SPACING_REPORT = 5;
		private const float LINE_DISTANCE_TO_BORDER = 50;
		/// <summary>
		/// Cameras in report order. The list is stored as given, not copied.
		/// </summary>
		private readonly List<CameraPositionReportObject> markedCameras;
		/// <summary>
		/// Stays set until the first page block has been printed, so that block appears only once
		/// per print run.
		/// </summary>
		bool firstpage = true;
		/// <summary>
		/// Position of the next camera to print. It survives between PrintPage calls, so each page
		/// continues where the previous one stopped.
		/// </summary>
		private int index = 0;
		private bool isDisposed;
		private PrintDocument printDocumentReport;

		#endregion

		#region Properties

		public bool ShowDiffImages
		{
			get => this.showDiffImagesProperty;
            set
			{
				this.SetProperty(ref this.showDiffImagesProperty, value, nameof(this.ShowDiffImages));
			}
		}

		public bool ShowDifferenceAsPercent
		{
			get => this.showDifferenceAsPercentProperty;
            set
			{
				this.SetProperty(ref this.showDifferenceAsPercentProperty, value, nameof(this.ShowDifferenceAsPercent));
			}
		}

		/// <summary>
		/// When set, cameras whose report object is not Rejected are left out of the printout.
		/// </summary>
		public bool ShowObjectedCamsOnly
		{
			get => this.showObjectedCamsOnlyProperty;
            set
			{
				this.SetProperty(ref this.showObjectedCamsOnlyProperty, value, nameof(this.ShowObjectedCamsOnly));
			}
		}

		public string UserName
		{
			get => this.userNameProperty;
            set
			{
				this.SetProperty(ref this.userNameProperty, value, nameof(this.UserName));
			}
		}

		public string CommentText
		{
			get => this.commentTextProperty;
            set
			{
				this.SetProperty(ref this.commentTextProperty, value, nameof(this.CommentText));
			}
		}

		#endregion

		#region Constructors

		public ManualReferencePrintReportViewModel(List<CameraPositionReportObject> markedCameras)
	    {
	        // Hand over of the list
	        this.markedCameras = markedCameras;

	        this.printDocumentReport = new PrintDocument();
	        // The PrintPage handler is attached here and detached in Dispose.
	        this.printDocumentReport.PrintPage += this.PrintDocumentReportPrintPage;
	    }

		#endregion

		#region Methods

		/// <summary>
		/// Repeated calls return at once. Only the first call detaches the handler and releases the
		/// print document.
		/// </summary>
		public void Dispose()
		{
			if (this.isDisposed == true)
			{
				return;
			}

			if (this.printDocumentReport != null)
			{
				this.printDocumentReport.PrintPage -= this.PrintDocumentReportPrintPage;

				this.printDocumentReport.Dispose();
				this.printDocumentReport = null;
			}

			this.isDisposed = true;
		}

		/// <summary>
		/// Returns true once printing has started after the dialog was confirmed. Returns false
		/// when the dialog is cancelled or when any exception occurs; exceptions are logged as a
		/// warning.
		/// </summary>
		public bool PrintReport()
		{
			// The paging state is reset so that every print run starts at the first camera and
			// with the first page block.
			this.index = 0;
			this.firstpage = true;

			try
			{
				PrintDialog dialog = new PrintDialog();
				dialog.UseEXDialog = true;

				if(dialog.ShowDialog() == DialogResult.OK)
				{
					this.printDocumentReport.PrinterSettings = dialog.PrinterSettings;
					this.printDocumentReport.DocumentName = "SolneDor " + Resource1.ICPAStringInteractiveCameraPositionAuthentification;
					// The current time in yyyyMMddHHmmss form is appended, which gives each print
					// run its own document name.
					this.printDocumentReport.DocumentName += DateTime.Now.ToString("_yyyyMMddHHmmss");
					// Spaces are turned into underscores so the document name is a single token,
					// for example "SolneDor_<title>_20240101120000".
					this.printDocumentReport.DocumentName = this.printDocumentReport.DocumentName.Replace(' ', '_');
					this.printDocumentReport.Print();

					return true;
				}

				return false;
			}
			catch(Exception ex)
			{
                Log.Warn(nameof(this.PrintReport), ex.Message);
				return false;
			}
		}

		private void PrintDocumentReportPrintPage(object sender, PrintPageEventArgs e)
		{
			float page = 0;
			// Measure available size
			RectangleF clipRectangle = e.Graphics.VisibleClipBounds;
			float width = clipRectangle.Width;

			// Print header on every page
			this.PrintHeader(e, width - SPACING_REPORT - 100, SPACING_REPORT, width - SPACING_REPORT);

			// Print first page with additional information
			if(this.firstpage)
			{
				// On the first page, camera blocks start below the returned 155 units: 50 for the
				// header, 90 for the info block and 15 for padding.
				page += this.PrintFirstPage(e, SPACING_REPORT, SPACING_REPORT, width);
			}

			// Print any marked camera (and all reference images)
		    float height;
		    // pageTop remembers where camera blocks begin on this page. The fit check uses it to
		    // let the first block through even when that block is taller than the page, so every
		    // page prints at least one camera.
		    float pageTop = page;

            // height holds the height of the last printed block. The loop stops once that height
            // no longer fits into the space left below page, or once all cameras have been
            // handled.
            for (height = 0; height < clipRectangle.Height - page 
				&& this.index < this.markedCameras.Count; this.index++)
		    {
				height = 0;

				CameraPositionReportObject currentCamPosReportObject = this.markedCameras[this.index];

				// Skip accepted cameras if not all cameras are shown
                if (!currentCamPosReportObject.Rejected && this.ShowObjectedCamsOnly)
                {
                    // continue still advances index, so a skipped camera is passed over for good.
                    continue;
                }

                // A block that does not fit goes to the next page, unless it is the first on this page.
                if (page > pageTop && page + this.MeasureCameraBlock(currentCamPosReportObject, width) > clipRectangle.Height)
                {
                    // break leaves index on this camera, so the next PrintPage call starts with
                    // it.
                    break;
                }

                height += PADDING_REPORT;
                height += this.PrintTitle(currentCamPosReportObject, e, SPACING_REPORT, page + height, width);

                if (this.ShowDifferenceAsPercent && currentCamPosReportObject.DifferentialView != null)
                {
                    height += SPACING_REPORT * 1.5f;
                    height += this.PrintDifferenceAsPercent(currentCamPosReportObject, e, SPACING_REPORT, page + height, width);
                }

				height += this.PrintCameraImages(currentCamPosReportObject, e, page + height, width, SPACING_REPORT);

				page += height;
			}

			// The framework raises PrintPage again as long as cameras remain.
			e.HasMorePages = this.index < this.markedCameras.Count;
		}

		/// <summary>
		/// Draws a 12-unit-high stamp made of ICPA and the current time, in a 6-point font. The
		/// caller places it near the right edge.
		/// </summary>
		private float PrintHeader(PrintPageEventArgs e, float posX, float posY, float width)
		{
			float reportHeaderHeight = 12;
			RectangleF headerRectangle = new RectangleF(posX, posY, width, reportHeaderHeight);

			// Print ReportHeaderPageNumber
			string headerString = string.Format("ICPA{0}", DateTime.Now.ToString("yyyyMMddHHmmss"));
			e.Graphics.DrawString(headerString, new Font(FontFamily.GenericSansSerif, 6), Brushes.Black, headerRectangle);


			return reportHeaderHeight;
		}

		/// <summary>
		/// Joins the camera name with its status labels; flags that are not set contribute empty
		/// strings. With NoSignal set, a label is added for each view that is missing, actual or
		/// reference. The returned height is always 15.
		/// </summary>
		private float PrintTitle(CameraPositionReportObject currentCamPosReportObject, PrintPageEventArgs e, float posX, float posY, float width)
		{
			float titleHeight = 15;
			RectangleF titleRectangle = new RectangleF(posX, posY, width, titleHeight);

			string cameraName = currentCamPosReportObject.Cam.Name;
			string accept = currentCamPosReportObject.Accepted ? Resource1.ICPAStringAccepted : string.Empty;
		    string reject = currentCamPosReportObject.Rejected ? Resource1.ICPAStringRejected : string.Empty;
			string skip = currentCamPosReportObject.Skipped ? Resource1.ICPAStringSkipped : string.Empty;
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

			// Print Title
			string reportTitle = string.Format("{0} {1} {2} {3} {4}", cameraName, accept, reject, skip, noSignal);

			// Print Header
			e.Graphics.DrawString(reportTitle, new Font(FontFamily.GenericSansSerif, 8), Brushes.Black, titleRectangle);

			return titleHeight;
		}

		/// <summary>
		/// Returns the smaller of the image width and the column width passed as ratio, so images
		/// are shrunk to fit the column but never enlarged.
		/// </summary>
		float GetWidth (Image referenceImage, float ratio)
		{
			if (referenceImage.Width >= ratio) {
				return ratio;
			} else {
				return referenceImage.Width;
			}

		}

		/// <summary>
		/// Returns the height that matches GetWidth while keeping the aspect. A 1280x720 image in a
		/// 400 column gets 225; a 320x240 image keeps its 240.
		/// </summary>
		float GetHeight (Image referenceImage, float ratio)
		{
			if (referenceImage.Width >= ratio) {
				return ratio * (float)referenceImage.Height / (float)referenceImage.Width;
			} else {
				return referenceImage.Height;
			}

		}

		/// <summary>
		/// Predicts, without drawing, the height that the title, the optional difference line and
		/// PrintCameraImages will take. Example: width 800 without diff images (ratio 0.5) and a
		/// 640x480 reference gives 800*0.5*0.75 = 300. Adding 60 for padding, title, timestamp line
		/// and padding gives 360, or 383.5 with the difference line.
		/// </summary>
		private float MeasureCameraBlock(CameraPositionReportObject reportObject, float width)
		{
			float ratio = this.ShowDiffImages ? 0.333f : 0.5f;
			float aspect = 0;
			if (reportObject.ReferenceView != null)
			{
				aspect = (float)reportObject.ReferenceView.Height / (float)reportObject.ReferenceView.Width;
			}
			if (reportObject.ActualView != null)
			{
				aspect = Math.Max(aspect, (float)reportObject.ActualView.Height / (float)reportObject.ActualView.Width);
			}
			// The taller aspect of the two views decides, as in PrintCameraImages. With neither
			// view present, a fixed 300 is used.
			float block = (reportObject.ReferenceView == null && reportObject.ActualView == null) ? 300 : width * ratio * aspect;
			// Padding, title, timestamp line and padding before the separator line.
			block += PADDING_REPORT + 15 + 15 + PADDING_REPORT;
			if (this.ShowDifferenceAsPercent && reportObject.DifferentialView != null)
			{
				block += SPACING_REPORT * 1.5f + 16;
			}
			return block;
		}

		/// <summary>
		/// Draws up to three columns, each ratio*width wide: the reference at x 0, the actual view
		/// at ratio*width, and the difference image at 2*ratio*width when diff images are enabled.
		/// The reference and actual columns have a 15-unit timestamp line above the image; the
		/// difference column has none.
		/// </summary>
		private float PrintCameraImages(CameraPositionReportObject currentCamPosReportObject, PrintPageEventArgs e, float posY, float width, float spacing)
		{
			float ratio = 0.5f;

			float maximumHeight;

			if(this.ShowDiffImages == true)
			{
				ratio = 0.333f;
			}

			float referenceImageLength = 0;
			float actualImageLength = 0;
			float titleHeight = 15;

			if (currentCamPosReportObject.ReferenceView != null)
			{
				RectangleF timeBoundingBox = new RectangleF (0 + spacing, posY, width * ratio, titleHeight);
				// A timestamp equal to DateTime.MinValue counts as unset and prints as an empty
				// line.
				e.Graphics.DrawString (currentCamPosReportObject.TimeStampReference > DateTime.MinValue ? currentCamPosReportObject.TimeStampReference.ToString () : "",
					new Font (FontFamily.GenericSansSerif, 8), Brushes.Black, timeBoundingBox);

				referenceImageLength = ((float)currentCamPosReportObject.ReferenceView.Height / (float)currentCamPosReportObject.ReferenceView.Width);

				var imageWidth = this.GetWidth (currentCamPosReportObject.ReferenceView, width * ratio);
				var imageHeight = this.GetHeight (currentCamPosReportObject.ReferenceView, width * ratio);
				e.Graphics.DrawImage (currentCamPosReportObject.ReferenceView, new RectangleF (0, posY + titleHeight, imageWidth, imageHeight));
			}

			if (currentCamPosReportObject.ActualView != null)
			{
				RectangleF timeBoundingBox = new RectangleF (ratio * width + spacing, posY, width * ratio, titleHeight);
				e.Graphics.DrawString (currentCamPosReportObject.TimeStampRightHandView > DateTime.MinValue ? currentCamPosReportObject.TimeStampRightHandView.ToString () : "", 
					new Font (FontFamily.GenericSansSerif, 8), Brushes.Black, timeBoundingBox);

				actualImageLength = ((float)currentCamPosReportObject.ActualView.Height / (float)currentCamPosReportObject.ActualView.Width);

				var imageWidth = this.GetWidth (currentCamPosReportObject.ActualView, width * ratio);
				var imageHeight = this.GetHeight (currentCamPosReportObject.ActualView, width * ratio);
				e.Graphics.DrawImage (currentCamPosReportObject.ActualView, new RectangleF (ratio * width, posY + titleHeight, imageWidth, imageHeight));

			}


			if (this.ShowDiffImages == true && currentCamPosReportObject.DifferentialView != null)
			{
				var imageWidth = this.GetWidth (currentCamPosReportObject.DifferentialView, width * ratio);
				var imageHeight = this.GetHeight (currentCamPosReportObject.DifferentialView, width * ratio);
				e.Graphics.DrawImage(currentCamPosReportObject.DifferentialView, new RectangleF(2 * ratio * width, posY + titleHeight, imageWidth, imageHeight));
			}

			// The block height comes from the column width and the aspect, not from the drawn
			// size. This keeps it equal to MeasureCameraBlock even for small images that GetHeight
			// leaves at their own size.
			if (currentCamPosReportObject.ActualView != null)
			{
				if (currentCamPosReportObject.ReferenceView != null)
				{
					// Both ratios ... use the larger one
					maximumHeight = width * ratio * Math.Max (actualImageLength, referenceImageLength);
				}
				else
				{
					// Only actual ratio available ...
					maximumHeight = width * ratio * actualImageLength;
				}
			}
			else
			{
				if (currentCamPosReportObject.ReferenceView != null)
				{
					// Only reference ratio available ...
					maximumHeight = width * ratio * referenceImageLength;
				}
				else
				{
					// No image available ...
					maximumHeight = 300;
				}
			}

			// The timestamp line and the trailing padding complete the block; the separator line
			// is drawn at its bottom.
			maximumHeight += titleHeight;
			maximumHeight += PADDING_REPORT;
		
			// Print a little page bottom guideline
			this.PrintHorizontalLine(e, LINE_DISTANCE_TO_BORDER, posY + maximumHeight, width - 100);

			return maximumHeight;
		}

        /// <summary>
        /// Callers start the line at 50 with a length of width-100, which leaves 50 units free on
        /// each side.
        /// </summary>
        private void PrintHorizontalLine(PrintPageEventArgs e, float posX, float posY, float width)
		{
			float lineWidth = 1f;
			e.Graphics.DrawLine(new Pen(Color.Black, lineWidth), new PointF(posX, posY), new PointF(posX + width, posY));
		}

		/// <summary>
		/// Prints a 16-unit line showing the Difference value followed by a percent sign. Without a
		/// differential view, a cannot-compare text is printed instead.
		/// </summary>
		private float PrintDifferenceAsPercent(CameraPositionReportObject currentCamPosReportObject, PrintPageEventArgs e, float posX, float posY, float width)
		{
			float titleHeight = 16;
			RectangleF titleRectangle = new RectangleF(posX, posY, width, titleHeight);

			string difference;

			if (currentCamPosReportObject.DifferentialView != null)
			{
				// Image comparison possible
                difference = string.Format("{0}: {1}%", Resource1.ICPAStringDifferencePercentage, currentCamPosReportObject.Difference);
			}
			else
			{
                difference = Resource1.ManualRefImgComp_UnableToCompare;
			}

			// Print Header
			e.Graphics.DrawString(difference, new Font(FontFamily.GenericSansSerif, 8), Brushes.Black, titleRectangle);

			return titleHeight;
		}

		/// <summary>
		/// The left half holds the user, date and time the report was processed, and the right half
		/// holds the comment; both boxes are 90 units high. Clearing firstpage makes later pages
		/// skip this block.
		/// </summary>
		private float PrintFirstPage(PrintPageEventArgs e, float posX, float posY, float width)
		{
			// Print a little page header
			string headerString = string.Format("{0} {1}", Resource1.ICPAStringInteractiveCameraPositionAuthentification, DateTime.Now.ToString("yyyyMMddHHmmss"));
			float firstPageHeaderHeight = LINE_DISTANCE_TO_BORDER;
			RectangleF headerRect = new RectangleF(posX, posY, width, firstPageHeaderHeight);
			e.Graphics.DrawString(headerString, new Font(FontFamily.GenericSansSerif, 10), Brushes.Black, headerRect);

			// Print ProcessedBy information block
			float afterHeaderPosition = firstPageHeaderHeight;
			string infoBlock = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}", 
				Resource1.ICPAStringProcessedBy, this.UserName, 
				Resource1.ICPAStringProcessedOn, DateTime.Now.ToShortDateString(), 
				Resource1.ICPAStringProcessedAt, DateTime.Now.ToShortTimeString());
			float infoBlockHeight = 90;
			RectangleF infoBlockrect = new RectangleF(posX, afterHeaderPosition, width / 2 - SPACING_REPORT, infoBlockHeight);
			e.Graphics.DrawString(infoBlock, new Font(FontFamily.GenericSansSerif, 8), Brushes.Black, infoBlockrect);

			// Print Comment information block
			string commentblock = string.Format("{0}: {1}", Resource1.ICPAStringComment, this.CommentText);
			RectangleF commentBlockrect = new RectangleF(posX + width / 2, afterHeaderPosition, width / 2 - SPACING_REPORT, infoBlockHeight);
			e.Graphics.DrawString(commentblock, new Font(FontFamily.GenericSansSerif, 8), Brushes.Black, commentBlockrect);
			afterHeaderPosition += infoBlockHeight;
			
			afterHeaderPosition += PADDING_REPORT;
			this.PrintHorizontalLine(e, LINE_DISTANCE_TO_BORDER, afterHeaderPosition, width - 100);


			this.firstpage = false;

			return afterHeaderPosition;
		}

		#endregion
	}
}
