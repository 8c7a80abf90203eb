/*
 * Requests the definitions for a fingerprint and returns them as raw bytes.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    /// <summary>
    /// Module holds operations for requesting the definitions.
    /// </summary>
    public class GetDefinitions
    {
      public MethodResult<byte[]> Handle(SendDelegate send, string fingerprint, VmsTimeout timeout)
      {
        GObject request = GObject.Object2GObject("GetDefinitions", fingerprint);
        MethodResult<GObject> result = send(request, false, false, timeout);

        // On failure no bytes are read, so only the error reaches the caller.
        if (result.Result != Error.OK)
          return new MethodResult<byte[]>(result.Result);
        else
          return new MethodResult<byte[]>(result.ReturnValue.AsByteArray);
      }
    }
}
