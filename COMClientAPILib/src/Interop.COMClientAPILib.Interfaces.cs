using System;
using System.Runtime.InteropServices;

namespace COMClientAPILib
{
	/// <summary>
	/// Coclass interfaces, event interfaces and object interfaces of the type library that the two
	/// other files use and do not hold, declared as the type-library importer writes them. A coclass
	/// interface takes the GUID of its default interface.
	/// </summary>
	[ComImport, Guid("DEF9C730-C13E-4886-86BF-38B1643ED3B2"), CoClass(typeof(COMClientClass))]
	public interface COMClient : ICOMClient, _ICOMClientEvents_Event
	{
	}

	[ComImport, Guid("20A88255-A6B4-4C98-A212-74BAFF2DCC51"), CoClass(typeof(AsynchLoadClass))]
	public interface AsynchLoad : IAsynchLoad, _IAsynchLoadEvents_Event
	{
	}

	[ComImport, Guid("6BBB9103-518E-40A6-9BEE-1865D9F083D3"), CoClass(typeof(DeviceClass))]
	public interface Device : IDevice
	{
	}

	[ComEventInterface(typeof(_ICOMClientEvents), typeof(_ICOMClientEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _ICOMClientEvents_Event
	{
		event _ICOMClientEvents_OnClientStateEventHandler OnClientState;
		event _ICOMClientEvents_OnEventEventHandler OnEvent;
		event _ICOMClientEvents_OnAlarmEventHandler OnAlarm;
		event _ICOMClientEvents_OnSubscriptionEventEventHandler OnSubscriptionEvent;
	}

	[ComEventInterface(typeof(_IAsynchLoadEvents), typeof(_IAsynchLoadEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IAsynchLoadEvents_Event
	{
		event _IAsynchLoadEvents_OnLoadEventHandler OnLoad;
	}

	/// <summary>
	/// The events of the provider run through its add_ and remove_ methods.
	/// </summary>
	internal sealed partial class _ICOMClientEvents_EventProvider
	{
		event _ICOMClientEvents_OnClientStateEventHandler _ICOMClientEvents_Event.OnClientState { add { add_OnClientState(value); } remove { remove_OnClientState(value); } }
		event _ICOMClientEvents_OnEventEventHandler _ICOMClientEvents_Event.OnEvent { add { add_OnEvent(value); } remove { remove_OnEvent(value); } }
		event _ICOMClientEvents_OnAlarmEventHandler _ICOMClientEvents_Event.OnAlarm { add { add_OnAlarm(value); } remove { remove_OnAlarm(value); } }
		event _ICOMClientEvents_OnSubscriptionEventEventHandler _ICOMClientEvents_Event.OnSubscriptionEvent { add { add_OnSubscriptionEvent(value); } remove { remove_OnSubscriptionEvent(value); } }
	}

	internal sealed partial class _IAsynchLoadEvents_EventProvider
	{
		event _IAsynchLoadEvents_OnLoadEventHandler _IAsynchLoadEvents_Event.OnLoad { add { add_OnLoad(value); } remove { remove_OnLoad(value); } }
	}

	/// <summary>
	/// The generic object that GetByType and GetRelatives return, with the members its callers read.
	/// Its IID is not in the files, so it is declared without one.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IGenericObj
	{
		int ID { get; }

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

		EObjType Type { get; }
	}

	/// <summary>
	/// The objects that OnAlarm and OnSubscriptionEvent hand over; no caller reads a member of
	/// them, and their IIDs are not in the files.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface Alarm
	{
	}

	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface SubscriptionEvent
	{
	}
}
