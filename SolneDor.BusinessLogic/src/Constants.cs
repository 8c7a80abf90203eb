using SolneDor.Base;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The entities that features are reached by (the maps, the licence plate recognition), by their fixed IDs.
    /// </summary>
    public static class CommonEntityID
    {
        public const long Maps = (long)EntityID.Maps;
        public const long LPRMode = (long)EntityID.LprMgr;
    }

    /// <summary>
    /// The core's own services as sources of the events they raise.
    /// </summary>
    public enum SolneDorCoreSources : long
    {
        CoreManager = EntityID.CoreService,
    }

    /// <summary>
    /// Error codes of the client's own checks, under the names the agents report them by.
    /// </summary>
    public static class CommonErrorCodes
    {
        public const ErrorCode InvalidOperation = ErrorCode.InvalidOperation;
    }

    public static class Errors
    {
        public const ErrorCode ERRORCODE_COMPANY_OBJECT_NOT_FOUND = ErrorCode.ObjectNotFound;
    }

    public static class ErrorCodes
    {
        public const ErrorCode MediaFrameQueueDisposed = ErrorCode.Disposed;
        public const ErrorCode OutOfMemoryException = (ErrorCode)(-33950);
        public const ErrorCode ECVasErrorRule = (ErrorCode)(-33951);
        public const ErrorCode ERROR_ARH_MISSING_LICENSE = (ErrorCode)(-33952);
    }

    public static class VmsErrors
    {
        public const ErrorCode ActiveDirectory_CreateSecurityContextError = (ErrorCode)(-33953);
        public const ErrorCode ActiveDirectory_UserNotFoundError = (ErrorCode)(-33954);
        public const ErrorCode UserNotFoundFailure = (ErrorCode)(-33955);
    }
}
