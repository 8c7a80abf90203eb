/*
 * Builds a delete request keyed by license plate, then country code, and returns the send
 * delegate's reply and status unchanged.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class DeleteLprMasterData
    {
      internal MethodResult<GObject> Handle(SendDelegateWithToken send, byte[] token, string licensePlate, int countryCode, VmsTimeout timeout)
      {
        GObject go = new GObject(GObject.TYPE.OBJECT, "DeleteLprMasterData", false);
        go.AddChild(new GObject(licensePlate));
        go.AddChild(new GObject(countryCode));
        return send(go, false, token, timeout);
      }
    }
}
