using System;
using System.IO.Pipes;

namespace LANRINIX.Technology.IPC.NamedPipe
{
	/// <summary>
	/// Contains the data provided in the event raised by a NamedPipeClient or NamedPipeServer upon connection
	/// </summary>
	public class ConnectedEventArgs : EventArgs
	{
		/// <summary>
		/// The NamedPipeClientStream or NamedPipeServerStream that has opened
		/// </summary>
		public PipeStream Stream { get; private set; }

		/// <summary>
		/// Creates a new ConnectedEventArgs
		/// </summary>
		/// <param name="stream"></param>
		public ConnectedEventArgs(PipeStream stream)
		{
			// The same open pipe stream the client or server uses, so handlers can read from or
			// write to it directly.
			Stream = stream;
		}
	}
}
