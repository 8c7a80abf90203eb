/*
 * Builds a complex GetSharedEntities request with no children, sends it through the supplied
 * delegate, and turns the reply's children into a list of 64-bit ids.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    /// <summary>
    /// Handles the GetSharedEntities GObject protocol specific call
    /// </summary>
    class GetSharedEntities
    {
        public MethodResult<IEnumerable<long>> Handle(SendDelegate send, VmsTimeout timeout)
        {
            GObject request = new GObject(GObject.TYPE.COMPLEX, "GetSharedEntities", false);
            var result = send(request, false, true, timeout);
            // The send error is kept as is, and the value starts as an empty array, so a failed or
            // childless reply yields no ids rather than null.
            MethodResult<IEnumerable<long>> methodResult = new MethodResult<IEnumerable<long>>(result.Result, new long[] { });
            if (result.ReturnValue is { IsComplex: true, ChildCount: > 0 })
            {
                methodResult.ReturnValue = result.ReturnValue.GetChildren().Select(child => child.AsInt8).ToList();
            }
            return methodResult;
        }
    }
}
