namespace LANRINIX.Technology.IPC.NamedPipe
{
	/// <summary>
	/// Reperesents the method that will handle the Connected event of a NamedPipeClient or NamedPipeServer
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">A ConnectedEventArgs that contains the event data</param>
	public delegate void ConnectedEventHandler(object sender, ConnectedEventArgs e);

	/// <summary>
	/// Represents the method that will handle the messageReceived event of a NamedPipeClient or NamedPipeServer
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">A MessageReceivedEventArgs that contains the event data</param>
	public delegate void MessageReceivedEventHandler(object sender, MessageReceivedEventArgs e);

	/// <summary>
	/// Represents the method that will handle the objectReceived event of a NamedPipeClient or NamedPipeServer
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">A ObjectReceivedEventArgs that contains the event data</param>
	/// <typeparam name="T">The type deserialized from the received JSON</typeparam>
	public delegate void ObjectReceivedEventHandler<T>(object sender, ObjectReceivedEventArgs<T> e);
}
