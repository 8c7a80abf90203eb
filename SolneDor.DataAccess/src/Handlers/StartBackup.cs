/*
 * Sends a StartBackup request with path, file name and zip flag in that order, returning only the
 * send's error code.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class StartBackup
    {
        internal Error Handle(SendDelegate send, string path, string file, bool zip, VmsTimeout timeout)
        {
            var request = GObject.Object2GObject(
                "StartBackup", path, file, zip);
            var invokeResult = send(request, false, false, timeout);
            return invokeResult.Result;
        }
    }
}
