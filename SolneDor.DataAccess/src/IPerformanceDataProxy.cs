/*
 * Proxy with one call that returns a GetPerformanceDataRsp within a timeout.
 */
using SolneDor.Base;
using SolneDor.DataAccess.Srpc.Responses;

namespace SolneDor.DataAccess
{
    public interface IPerformanceDataProxy : IProxy
    {
        MethodResult<GetPerformanceDataRsp> GetPerformanceData(VmsTimeout timeout);
    }
}
