namespace Ocularis
{
	/// <summary>
	/// This interface lets the Software provide ADHOC events to the user ( events are EMAIL / SMS etc )
	/// </summary>
	public delegate void AdapterEventHandler(AdapterEvent alert);

	/// <summary>
	/// This interface needs to be implemented by every PlugIn in order to feed it data
	/// </summary>
	public interface IAdapterEventSource
	{
		//This event is fired by the Plugin
		event AdapterEventHandler OnAdapterEvent;

		//This function is called by the plugin in order to start monitoring
		bool Start();

		//This function is called when monitoring ends
		void Stop();
	}
}
