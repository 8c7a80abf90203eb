/*
 * Looks up a stream by string classification, then starts that stream on an IFrameProvider.
 */
namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IMultiStreamCamera3
    {
        IMultistream GetStreamByClassification(string classID);

        void StartStream(IFrameProvider provider, IMultistream stream);
    }
}
