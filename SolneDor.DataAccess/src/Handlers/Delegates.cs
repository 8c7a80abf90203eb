/*
 * Delegate shapes for sending a GObject request and getting a MethodResult back, with a token flag
 * or explicit token bytes.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    public delegate MethodResult<GObject> SendDelegate(GObject req, bool fireAndForget, bool sendToken, VmsTimeout timeout);
    public delegate MethodResult<GObject> SendDelegateWithToken(GObject req, bool fireAndForget, byte[] token, VmsTimeout timeout);
}
