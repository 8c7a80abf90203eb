/*
 * COM callback that receives each DirectShow IMediaSample and returns an HRESULT directly.
 */
using System.Runtime.InteropServices;
using DirectShowLib;

namespace SolneDor.Media.GSSFClasses
{
	[Guid("33B9EE57-1067-45fa-B12D-C37517F09FC0")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface GenericSampleCB
	{
		[PreserveSig]
        int SampleCallback(IMediaSample sample);
    }
}
