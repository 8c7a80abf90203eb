/*
 * Carries a general error report that holds only an int error code, encoded as the single child of
 * a GObject and read back from index 0.
 */
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.DataAccess
{
    public class GenericDVROnErrorReq : SrpcRequestObject
    {
        public  int ErrorCode;

        public static GenericDVROnErrorReq FromGObject(GObject genericDVROnErrorReqObject)
        {
            return new GenericDVROnErrorReq
            {
                ErrorCode = genericDVROnErrorReqObject.GetChildAt(0).AsInt4
            };
        }

        public GenericDVROnErrorReq()
        {
            Name = GenericDVROnError;
            // -1 marks the code as unset.
            ErrorCode = -1;
        }

        public override string ToString()
        {
            // Returns fixed text that leaves out the error code.
            return string.Format("GenericDVROnErrorReq ");
        }

        public override GObject ToGObject()
        {
            var req = new GObject(GObject.TYPE.T_DEFAULT, Name);
            req.AddChild(new GObject(ErrorCode));
            return req;
        }
    }
}
