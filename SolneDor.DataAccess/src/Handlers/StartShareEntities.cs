/*
 * Sends a StartShareEntities request carrying two arrays, the entities to share and the receivers,
 * and collects the outcome for each reply entry. Handle builds and sends the request, then passes
 * every reply child to AddSingleResult, which adds it to the one StartShareEntitiesResult held by
 * the method result.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.DataAccess.Handlers;

/// <summary>
/// Handles the StartShareEntities GObject protocol specific call
/// </summary>
class StartShareEntities
{
    public MethodResult<StartShareEntitiesResult> Handle(SendDelegate send, IEnumerable<long> entitiesToShare,
        IEnumerable<long> receivers, VmsTimeout timeout)
    {
        // Null inputs return an invalid-parameter error without sending anything, while empty
        // sequences are still sent as empty arrays.
        if (entitiesToShare == null || receivers == null)
        {
            return new MethodResult<StartShareEntitiesResult>(new Error(ErrorCode.ERROR_INVALID_PARAMETER));
        }

        GObject request = new GObject(GObject.TYPE.COMPLEX, "StartShareEntities", false);
        request.AddChild(new GObject(entitiesToShare.ToArray()));
        request.AddChild(new GObject(receivers.ToArray()));
        var result = send(request, false, true, timeout);
        var methodResult = new MethodResult<StartShareEntitiesResult>(result.Result, new StartShareEntitiesResult());
        if (result.ReturnValue is { IsComplex: true, ChildCount: > 0 })
        {
            for (var i = 0; i < result.ReturnValue.ChildCount; i++)
            {
                AddSingleResult(methodResult, result.ReturnValue.GetChildAt(i));
            }
        }

        return methodResult;
    }

    private static void AddSingleResult(MethodResult<StartShareEntitiesResult> methodResult, GObject singleResult)
    {
        // A child that is not complex with exactly three entries is skipped without error;
        // otherwise entry 0 is the 32-bit result code and entries 1 and 2 are the entity and
        // receiver ids.
        if (singleResult.IsComplex && singleResult.ChildCount == 3)
        {
            int result = singleResult.GetChildAt(0).AsInt4;
            long entity = singleResult.GetChildAt(1).AsInt8;
            long receiver = singleResult.GetChildAt(2).AsInt8;
            methodResult.ReturnValue.AddResult(entity, receiver, result);
        }
    }
}
