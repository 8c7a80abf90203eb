using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    /// <summary>
    /// Handles the StopShareEntities GObject protocol specific call
    /// </summary>
    class StopShareEntities
    {
        public Error Handle(SendDelegate send, VmsTimeout timeout)
        {
            // The request carries no children, so it names no entities or receivers.
            GObject request = new GObject(GObject.TYPE.COMPLEX, "StopShareEntities", false);
            // Only the send error is returned; any reply payload is ignored.
            return send(request, false, true, timeout).Result;
        }
    }
}
