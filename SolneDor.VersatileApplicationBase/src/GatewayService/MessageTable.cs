using SolneDor.Base;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// The errors that the gateway's video requests answer with.
    /// </summary>
    public static class MessageTable
    {
        public static readonly Error OK = Error.OK;
        public static readonly Error INTERNAL_ERROR = new Error(ErrorCode.InternalError);
        public static readonly Error NO_ARCHIVE = new Error(ErrorCode.Gateway_NoArchiveImageAvailable);
        public static readonly Error NO_FREE_ENCODER = new Error(ErrorCode.NoFreeTranscodingChannel);
        public static readonly Error RIGHTS_NOT_ALLOWED = new Error(ErrorCode.ClientInsufficientRights);
        public static readonly Error WRONG_ID = new Error(ErrorCode.EntityNotFound);
    }
}
