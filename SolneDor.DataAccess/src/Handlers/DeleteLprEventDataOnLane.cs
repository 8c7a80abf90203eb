using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class DeleteLprEventDataOnLane
    {
      /// <summary>
      /// Asks the core to delete the recognitions recorded on the lane, as before the lane itself is deleted.
      /// </summary>
      internal MethodResult<GObject> Handle(SendDelegateWithToken send, byte[] token, long laneID, VmsTimeout timeout)
      {
        GObject go = new GObject(GObject.TYPE.OBJECT, "DeleteLprEventDataOnLane", false);
        go.AddChild(new GObject(laneID));
        return send(go, false, token, timeout);
      }
    }
}
