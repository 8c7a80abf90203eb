using System;

namespace LANRINIX.Technology.IPC.NamedPipe
{
	/// <summary>
	/// Contains the data provided when an object is received by a NamedPipeClient or NamedPipeServer
	/// </summary>
	/// <typeparam name="T">The type deserialized from the received JSON</typeparam>
	public class ObjectReceivedEventArgs<T> : EventArgs
	{
		/// <summary>
		/// The object that was received
		/// </summary>
		public T obj;

		/// <summary>
		/// Stores the received object as given, with no copy or null check; a null obj is passed
		/// through to handlers unchanged.
		/// </summary>
		public ObjectReceivedEventArgs(T obj)
		{
			this.obj = obj;
		}
	}
}
