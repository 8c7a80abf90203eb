/*
 * Converts the given entity into a request under the request name the caller chooses and sends it
 * with the caller's token. It returns the send's error code without logging or reading any reply
 * value.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class SetUserSpecificEntity
    {
        public Error Handle(SendDelegateWithToken send, 
                            byte[] token,
                            VMSEntity vmsEntity,
                            VmsTimeout timeout,
                            string requestName)
        {
            var request = vmsEntity.ConvertToGObject(requestName, false);
            var invokeResult = send(request, 
                                    false /* hasToSend */,
                                    token,
                                    timeout);
            return invokeResult.Result;
        }
    }
}
