/*
 * Mutable frame record holding a Data buffer, separate Cr and Cb byte arrays, dimensions and three
 * Int64 times.
 */
using System;

namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IVideoHookFrame
    {
        byte[] Data { get; set; }

        byte[] Cr { get; set; }
        
        byte[] Cb { get; set; }

        Int32 Format{ get; set; }
        
        /// <summary>
        /// This is a plain Int32, so its values are not checked against MediaCodec.
        /// </summary>
        Int32 Codec { get; set; }

        Int32 Width { get; set; }
        
        Int32 Height { get; set; }
        
        Int64 Start { get; set; }

        Int64 Stop { get; set; }

        Int64 Next { get; set; }

    }

}
