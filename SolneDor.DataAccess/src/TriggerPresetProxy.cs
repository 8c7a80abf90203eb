namespace SolneDor.DataAccess
{
    using SolneDor.Base;
    using SolneDor.DataAccess.Srpc;

    public class TriggerPresetProxy : Proxy
    {
        public Error TriggerPreset(long profileID, long ptzPrio, long ptzLockTimeout, string presetName, VmsTimeout timeout)
        {
            // The call name sent is "SetPresetPosition", not the C# method name. The preset name
            // goes first, ahead of the numeric arguments.
            GObject methodCall = new GObject(GObject.TYPE.METHOD_CALL, "SetPresetPosition");
            methodCall.AddChild(new GObject(presetName));
            methodCall.AddChild(new GObject(profileID));
            methodCall.AddChild(new GObject(ptzPrio));
            methodCall.AddChild(new GObject(ptzLockTimeout));

            var result = this.TrySend(methodCall, true, timeout);
            return result.Result;
        }

        /// <summary>
        /// Special Variant of Init() which makes a login to the VMS.
        /// This is done in case the login is executed with an other login than the login session login. 
        /// e.g. the scr VMS login is used, but an other VMS login is neccessary.
        /// </summary>
        /// <param name="communicationProtocol"></param>
        /// <param name="requestNameRepository"></param>
        /// <param name="userId"></param>
        /// <param name="username"></param>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public Error Init(ICommunicationProtocol communicationProtocol, ISrpcRequestNameRepository requestNameRepository, string username, long userId, long clientId)
        {
            // The plain Init runs first. If it fails, no Login is sent and its error is returned.
            Error initResult = Init(communicationProtocol, requestNameRepository);

            if (initResult != Error.OK) return initResult;

            // Login arguments are positional: username, then userId, then clientId, which differs
            // from the parameter order in the comment above.
            var methodCall = new GObject(GObject.TYPE.METHOD_CALL, "Login");
            methodCall.AddChild(new GObject(username));
            methodCall.AddChild(new GObject(userId));
            methodCall.AddChild(new GObject(clientId));

            // Uses VmsTimeout.Default, because this overload takes no timeout. The Login result
            // becomes the result of Init.
            MethodResult<GObject> methodResult = TrySend(methodCall, true, VmsTimeout.Default);
            return methodResult.Result;
        }
    }
}
