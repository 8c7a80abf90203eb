/*
 * Contract for telling whether a camera's reference image exists or has changed.
 */
namespace SolneDor.Media.ServerBasedMotionDetection
{
    public interface IReferenceImageCheck
    {
        bool ReferenceImageChanged(FilterImage referenceImage, SolneDor.Base.MediaFrame mediaFrame);
        bool HasReferenceImage();
    }
}
