using System.IO.Pipes;
using LANRINIX.Technology.Util;
using System.Runtime.InteropServices;

namespace LANRINIX.Technology.IPC.NamedPipe
{
	/// <summary>
	/// Named Pipe base class containing common members
	/// </summary>
	public class Base : LogConsumer
	{
		/// <summary>
		/// Win32 peek reads without removing data from the pipe, so checking it does not consume
		/// bytes meant for the reader.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="PeekNamedPipe", SetLastError=true)]
		private static extern bool PeekNamedPipe(SafeHandle handle, byte[] buffer, uint nBufferSize, ref uint bytesRead, ref uint bytesAvail, ref uint BytesLeftThisMessage);

		/// <summary>
		/// Create a new NamedPipe Base
		/// </summary>
		/// <param name="logger"></param>
		public Base(ILog logger)
			: base(logger)
		{
		}

		/// <summary>
		/// Checks whether or not the Named Pipe is connected to a Server or Client
		/// </summary>
		/// <param name="streamHandle">The Named Pipe you wish to check</param>
		/// <returns>true if the stream is still connected, false if not</returns>
		protected static bool PipeIsConnected(SafeHandle streamHandle)
		{
			// One byte is the smallest peek; only success or failure matters here.
			byte[] aPeekBuffer = new byte[1];
			uint aPeekedBytes = 0;
			uint aAvailableBytes = 0;
			uint aRemainingBytes = 0;

			// The call fails once the other end has closed or the handle is invalid, which is what
			// this method reports.
			bool result = PeekNamedPipe(streamHandle, aPeekBuffer, 1, ref aPeekedBytes,
			  ref aAvailableBytes, ref aRemainingBytes);
			
			return result;
		}
		
		/// <summary>
		/// Checks whether or not the Named Pipe is connected to a Server or Client and contains data to be read
		/// </summary>
		/// <param name="streamHandle">The Named Pipe you wish to check</param>
		/// <returns>true if the stream is still connected and has data available to read, false if not</returns>
		protected static bool PipeHasData(SafeHandle streamHandle)
		{
			byte[] aPeekBuffer = new byte[1];
			uint aPeekedBytes = 0;
			uint aAvailableBytes = 0;
			uint aRemainingBytes = 0;

			bool result = PeekNamedPipe(streamHandle, aPeekBuffer, 1, ref aPeekedBytes,
			  ref aAvailableBytes, ref aRemainingBytes);

			// True only when the peek succeeds and reports bytes available to read; a failed peek
			// leaves the count at zero.
			if(result && (aAvailableBytes != 0))
			{
				return true;
			}
			return false;
		}
	}
}
