/*
 * Adds nothing to SrpcObject; its Name starts empty from the base constructor.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class SrpcResponseObject : SrpcObject
    {
        public SrpcResponseObject() { }
    }
}
