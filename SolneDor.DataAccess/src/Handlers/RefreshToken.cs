/*
 * Sends a RefreshToken request and returns the reply as a byte array. The two overloads differ
 * only in how the token is supplied: one asks the plain send delegate to use its special-purpose
 * token, the other passes a token given by the caller.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class RefreshToken
    {
        internal MethodResult<byte[]> Handle(SendDelegate send, VmsTimeout timeout)
        {
            var request = new GObject(GObject.TYPE.SREQUEST, "RefreshToken", false);

            var invokeResult = send(request,
                                    false /* hasToSend */,
                                    true /* useSpecialTokenPurpose */,
                                    timeout);

            // The result always carries the send's error code, and ReturnValue is filled from the
            // reply only on Error.OK.
            var methodResult = new MethodResult<byte[]>(invokeResult.Result);

            if (invokeResult.Result == Error.OK)
            {
                methodResult.ReturnValue = invokeResult.ReturnValue.AsByteArray;
            }

            return methodResult;
        }

        internal MethodResult<byte[]> Handle(SendDelegateWithToken send, byte[] token, VmsTimeout timeout)
        {
            var request = new GObject(GObject.TYPE.SREQUEST, "RefreshToken", false);

            var invokeResult = send(request,
                                    false /* hasToSend */,
                                    token,
                                    timeout);

            var methodResult = new MethodResult<byte[]>(invokeResult.Result);

            if (invokeResult.Result == Error.OK)
            {
                methodResult.ReturnValue = invokeResult.ReturnValue.AsByteArray;
            }

            return methodResult;
        }
    }
}
