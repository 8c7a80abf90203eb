using System.Runtime.InteropServices;

namespace Ocularis
{
	/// <summary>
	/// Summary description for IDevice.
	/// </summary>
	[ComVisible(true)]
	public interface IDevice
	{
		//This is a unique string. For instance a GUID or DeviceId or similar
		string GetID();

		//This is a display information for the user like 'camera 2'
		string GetDisplayName();
	}
}
