/*
 * Carries an array of integer input states as a response object, and converts it to and from a
 * GObject tree whose first child holds that array.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRGetInputStatesRsp : SrpcResponseObject
    {
        public int[] IOStates { get; set; }

        /// <summary>
        /// Reads only the first child as the state array and ignores any further children.
        /// </summary>
        public static GenericDVRGetInputStatesRsp FromGObject(GObject obj)
        {
            return new GenericDVRGetInputStatesRsp
            {
                IOStates = obj.GetChildAt(0).AsInt4Array
            };
        }

        public GenericDVRGetInputStatesRsp()
        {
            Name = GenericDVRGetInputStates;
            IOStates = null;
        }

        public GenericDVRGetInputStatesRsp(int[] inputOutputStates)
        {
            Name = GenericDVRGetInputStates;
            IOStates = inputOutputStates;
        }
        public override string ToString()
        {
            // A null array counts as zero states, so three states print as
            // "GenericDVRGetInputStatesRsp with 3 IoStates ".
            return string.Format("GenericDVRGetInputStatesRsp with {0} ", (IOStates == null ? 0 : IOStates.Length) + " IoStates");
        }

        public override GObject ToGObject()
        {
            GObject obj = new GObject(GObject.TYPE.RESPONSE, Name, false);
            // The array becomes the only child, at index 0, which is where FromGObject reads it
            // back.
            obj.AddChild(new GObject(IOStates));
            return obj;
        }
    }
}
