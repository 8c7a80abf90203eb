/*
 * Defines a handler that turns a request GObject and a service ID into a result GObject.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public delegate MethodResult<GObject> SrpcRequestHandler(GObject obj, long serviceID);
}
