namespace Ocularis
{
	/// <summary>
	/// Contains the information about Adapter Events
	/// </summary>
	public class AdapterEvent
	{
		public string m_strText;
		/// <summary>
		/// Camera the event relates to; nothing here requires it to be set.
		/// </summary>
		public ICamera m_associatedCamera;
	}
}
