using System;

namespace LANRINIX.Technology.IPC.NamedPipe
{
	/// <summary>
	/// Contains the data provided when a text message is received by a NamedPipeClient or NamedPipeServer
	/// </summary>
	public class MessageReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// The message that was received
		/// </summary>
		public string message;

		/// <summary>
		/// Creates a new MessageReceivedEventArgs
		/// </summary>
		public MessageReceivedEventArgs(string message)
		{
			this.message = message;
		}
	}
}
