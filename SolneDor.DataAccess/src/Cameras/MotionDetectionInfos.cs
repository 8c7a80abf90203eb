/*
 * Wraps one byte array of motion detection data; the reference is fixed at construction.
 */
namespace SolneDor.DataAccess.Cameras
{
    public class MotionDetectionInfos
    {
        public byte[] MotionDetectionInfo { get; }

        public MotionDetectionInfos(byte[] motionDetectionInfo)
        {
            MotionDetectionInfo = motionDetectionInfo;
        }
    }
}
