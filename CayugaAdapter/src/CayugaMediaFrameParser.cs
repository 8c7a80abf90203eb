using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CayugaAdapter
{
    class CayugaMediaFrameParser
    {
        /// <summary>
        /// Splits one recorded frame into payload chunks, each laid out as a 4-byte big-endian
        /// length and then its bytes, after a 12-byte header.
        /// </summary>
        internal static CayugaMediaFrameBase[] Parse(MediaFrame frame)
        {
            List<CayugaMediaFrameBase> results = new List<CayugaMediaFrameBase>();

            byte[] data = frame.FrameData as byte[];

            int pos = 12;
            int size = 0;
            do
            {
                //length of payload is always followed by payload
                byte[] t = data.Skip(pos).Take(4).ToArray();
                if (t.Length < 4)
                {
                    return results.ToArray();
                }
                // The length bytes are reversed before conversion because they arrive big-endian
                // while BitConverter reads in machine order.
                var sizeInt32 = BitConverter.ToInt32(Enumerable.Reverse(t).ToArray(), 0);
                size = sizeInt32;

                pos += 4;

                //if header is buggy
                if ( size < 0 || size > data.Length)
                {
                    //limit constructors from looping infinitely
                    return results.ToArray();
                }

                //size of rafale is not including size bytes at the beginning
                CayugaMediaFrameBase t2 = new CayugaMediaFrameBase();
                t2.Load(frame);
                t2._skip = pos;
                t2._size = size;
                results.Add(t2);

                pos += size;


            } while (pos < data.Length);

            return results.ToArray();
        }

    }
}
