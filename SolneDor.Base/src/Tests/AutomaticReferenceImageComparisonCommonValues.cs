/*
 * Shared settings for reference-image comparison tests: a relative bitmap path and a threshold.
 */
namespace SolneDor.Base.Tests
{
    public class AutomaticReferenceImageComparisonCommonValues
    {
        public static string ReferenceImageFileName = "Tests\\ReferenceImage.bmp";

        public static int ThresholdForTest = 9;
    }
}
