using System.Runtime.InteropServices;
using DirectShowLib;

namespace SolneDor.Media.GSSFClasses
{
    /// <summary>
    /// Configuration interface of the generic sample source filter's output pin: the media type and buffer size of the
    /// samples it pushes, and the callback that fills each sample. The int results are the raw HRESULTs.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface GenericSampleConfig
    {
        [PreserveSig]
        int SetMediaTypeEx([In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType mediaType, int bufferSize);

        [PreserveSig]
        int SetBitmapCB(GenericSampleCB callback);
    }

    /// <summary>
    /// Stand-in for the COM class of the generic sample source filter (GSSF.dll), which is not installed here: creating
    /// it fails as for a COM class that is not registered.
    /// </summary>
    public class GenericSampleSourceFilter
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public GenericSampleSourceFilter()
        {
            throw new COMException("The generic sample source filter is not installed.", REGDB_E_CLASSNOTREG);
        }
    }
}
