/*
 * Names a fixed slice of the message header by its start index and byte length.
 */
using System;

namespace SolneDor.DataAccess
{
    public class SrpcHeaderField
    {
        internal readonly int Index;
        internal readonly int Length;

        internal SrpcHeaderField(int index, int length)
        {
            this.Index = index;
            this.Length = length;
        }
    }
}
