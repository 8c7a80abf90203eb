using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels;
using SolneDor.Media;
using ImageProcessing = SolneDor.Media.ImageProcessing;

namespace SolneDor.ClientUI.Extensions {
    /// <summary>
    /// This class provides methods to extend the CameraPositionReportObject for the use of manual comparison.
    /// </summary>
    public static class CameraPositionsReportObjectExtensions {
        /// <summary>
        /// This method appends the reference, difference and actual view to the camera position report object.
        /// </summary>
        /// <param name="reportObject">Reports object where to append the image.</param>
        /// <param name="referenceImage">Viewmodel contain the manually accepted or rejected images.</param>
        public static void AddViews(this CameraPositionReportObject reportObject, ReferenceImageComparisonViewModel referenceImage) {
            // A missing comparison leaves the report without images rather than failing.
            if (referenceImage == null) {
                return;
            }

            // Each view is converted only if present, so the report may lack the difference,
            // actual or reference image, for example when no reference image exists.
            if (referenceImage.DifferenceOnlyImage != null) {
                reportObject.DifferentialView = ImageProcessing
                    .ConvertFilterImageToImage(referenceImage.DifferenceOnlyImage);
            }

            if (referenceImage.LiveImage != null) {
                reportObject.ActualView = ImageProcessing.ConvertFilterImageToImage(referenceImage.LiveImage);
            }

            if (referenceImage.ReferenceImage != null) {
                reportObject.ReferenceView = ImageProcessing.ConvertFilterImageToImage(referenceImage.ReferenceImage);
            }
        }
    }
}
