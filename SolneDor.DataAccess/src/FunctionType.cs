using SolneDor.Base;

namespace SolneDor.Srpc
{
    /// <summary>
    /// Outcomes of handling an Srpc function that the proxies return as error codes; each stands
    /// for the error code of the same meaning.
    /// </summary>
    public enum FunctionType
    {
        HandlingNotImplemented = (int)ErrorCode.NotImplemented,
        RequestResponseObjectMismatch = (int)ErrorCode.ReceivedGObjectHasWrongFormat
    }
}
