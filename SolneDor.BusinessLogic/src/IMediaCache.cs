/*
 * Declares a cache of byte data keyed by media ID: store with a file extension, check, read, get a
 * timestamp or file name, and delete.
 */
using SolneDor.Base;
#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface IMediaCache
    {
        string GetBasePath();
        Error Set(long mediaID, byte[] data, string fileExtension);
        bool Exists(long mediaID);
        long GetTimeStamp(long mediaID);

        string GetFullFilename(long mediaID);

        byte[] GetData(long mediaID);

        Error Delete(long mediaID);
    }
}
