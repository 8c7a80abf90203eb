// Stand-ins for the COM classes of the DirectShow filters that the graphs load (the decoder, the encoder, the G.726
// decoder, the VP8 and stream-combining multiplexers, the scaler): they are separate Windows components that are not
// installed here, so creating one fails as for a COM class that is not registered.
using System.Runtime.InteropServices;

namespace SolneDor.Media.FilterImport
{
    public abstract class FilterComClass
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        protected FilterComClass()
        {
            throw new COMException(GetType().Name + " is not installed.", REGDB_E_CLASSNOTREG);
        }
    }

    public class SolneDorDecoder : FilterComClass { }

    public class LanratraEncoder : FilterComClass { }

    public class SharpG726AudioDecoder : FilterComClass { }

    public class VP8Mux : FilterComClass { }

    public class SolneDorStreamCombineFilter : FilterComClass { }

    public class CSIR_RTVC_ScaleFilter : FilterComClass { }

    /// <summary>Named parameters of the scaling filter (targetwidth, targetheight).</summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISettingsInterface
    {
        [PreserveSig]
        int SetParameter([MarshalAs(UnmanagedType.LPStr)] string name, [MarshalAs(UnmanagedType.LPStr)] string value);
    }
}
