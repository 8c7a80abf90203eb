/*
 * Declares a channel to an analytics server: opened with a URI and image size limit, fed raw
 * frames, then destroyed.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.SafeZone
{
    public interface IAnalyticsServerInterface
    {
        Error CreateChannel(string uri, int maxImageSize);
        Error DestroyChannel();
        string GetStreamHash();
        string GetLastErrorMessage();
        string GetUri();
        Error PutFrame(byte[] image, int width, int height);
    }
}
