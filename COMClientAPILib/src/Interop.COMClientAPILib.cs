/*
 * Declarations that let .NET code use a COM client library: coclass wrappers whose members the
 * runtime forwards to COM, the interfaces they implement, the enums their calls take, and
 * hand-written plumbing for their COM connection-point events. For each event interface, an event
 * provider holds the connection-point container it was constructed with. The first handler added
 * finds the connection point and starts a sink list. Every later add creates a new sink, advises
 * it to get a cookie, and stores the handler in it. A remove finds the first sink holding an equal
 * delegate, unadvises its cookie, and tears the connection point down when that sink was the last
 * one.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;

namespace COMClientAPILib
{
	/// <summary>
	/// Sink helper is a dual interface helper object implementing a source interface for connection points.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
	public sealed class _ICOMClientEvents_SinkHelper : _ICOMClientEvents
	{
		/// <summary>
		/// Cookie returned by IConnectionPoint.Advise for this sink; remove_ passes it back to
		/// Unadvise, so it must stay as Advise returned it.
		/// </summary>
		public int m_dwCookie;
		/// <summary>
		/// Each sink carries one delegate; the add_ method that created it sets only its own field
		/// and leaves the other three null.
		/// </summary>
		public _ICOMClientEvents_OnClientStateEventHandler m_OnClientStateDelegate;
		public _ICOMClientEvents_OnEventEventHandler m_OnEventDelegate;
		public _ICOMClientEvents_OnAlarmEventHandler m_OnAlarmDelegate;
		public _ICOMClientEvents_OnSubscriptionEventEventHandler m_OnSubscriptionEventDelegate;

		
		/// <summary>
		/// COM calls each advised sink for every event, so a sink built for a different event type
		/// reaches here with a null delegate and the event is dropped; only sinks added through
		/// add_OnClientState forward it.
		/// </summary>
		public void OnClientState(EClientState a)
		{
			if (m_OnClientStateDelegate != null)
			{
				m_OnClientStateDelegate(a);
				return;
			}
		}

		/// <summary>
		/// The event payload arrives as an untyped Array and is handed on as is, with no check of
		/// element type or length.
		/// </summary>
		public void OnEvent(Array a)
		{
			if (m_OnEventDelegate != null)
			{
				m_OnEventDelegate(a);
				return;
			}
		}

		/// <summary>
		/// Forwards an alarm only if this sink was created by add_OnAlarm; otherwise it does
		/// nothing.
		/// </summary>
		public void OnAlarm(Alarm a)
		{
			if (m_OnAlarmDelegate != null)
			{
				m_OnAlarmDelegate(a);
				return;
			}
		}

		/// <summary>
		/// Forwards a subscription event only if this sink was created by add_OnSubscriptionEvent;
		/// otherwise it does nothing.
		/// </summary>
		public void OnSubscriptionEvent(SubscriptionEvent a)
		{
			if (m_OnSubscriptionEventDelegate != null)
			{
				m_OnSubscriptionEventDelegate(a);
				return;
			}
		}

		/// <summary>
		/// Internal constructor: only the event provider creates sinks. Every field starts at zero
		/// or null, so a sink ignores all events until its add_ method assigns one delegate.
		/// </summary>
		internal _ICOMClientEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnClientStateDelegate = null;
			m_OnEventDelegate = null;
			m_OnAlarmDelegate = null;
			m_OnSubscriptionEventDelegate = null;
		}
	}

	/// <summary>
	/// Event Provider class is the implementation of the _Event interface. Contains all the ConnectionPoint logic.
	/// </summary>
	internal sealed partial class _ICOMClientEvents_EventProvider
		: COMClientAPILib._ICOMClientEvents_Event, IDisposable
	{
		/// <summary>
		/// Source object cast in the constructor; Init asks it for the connection point on each
		/// first subscription.
		/// </summary>
		private IConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// One sink per subscribed handler across all four event types. It is null exactly when
		/// m_ConnectionPoint is null, because Init and the last remove set both together.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// Null until the first add_ and again after the last remove; add_ methods test it to
		/// decide whether to run Init.
		/// </summary>
		private IConnectionPoint m_ConnectionPoint;

		

		/// <summary>
		/// Runs lazily under the caller's lock. It looks up the connection point for the event
		/// interface IID and starts a fresh, empty sink list. If FindConnectionPoint throws, the
		/// exception reaches the add_ caller and m_ConnectionPoint stays null, so the next add_
		/// tries again.
		/// </summary>
		private void Init()
		{
			IConnectionPoint pCP = null;
			// The Guid(byte[]) constructor reads these 16 bytes in its own field layout, so this
			// literal is not the same text as a GUID string with the bytes in order.
			Guid tmp_Guid = new Guid(new byte[] { 0x24, 0xbc, 0x93, 0x76, 0xa, 0x6c, 0xa8, 0x41, 0xa6, 0x97, 0x9, 0xf1, 0xb8, 0x92, 0xc, 0x46 });
			this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp_Guid, out pCP);
			this.m_ConnectionPoint = pCP;
			this.m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Each call adds a separate COM subscription, even for a delegate already added. Adding
		/// the same handler twice makes it fire twice, and it needs two removes.
		/// </summary>
		public void add_OnClientState(_ICOMClientEvents_OnClientStateEventHandler value)
		{
			// Locking on the provider serializes adds and removes across all four events, because
			// they share one sink list and one connection point.
			lock (this)
			{
				if (this.m_ConnectionPoint == null)
				{
					this.Init();
				}
				// A new sink per handler; sinks are never reused across events or handlers.
				_ICOMClientEvents_SinkHelper pUnkSink = new _ICOMClientEvents_SinkHelper();
				int pdwCookie = 0;
				// Advise runs before the delegate is stored. An event fired in that window finds a
				// null delegate and is lost. If Advise throws, the sink is not added to the list.
				this.m_ConnectionPoint.Advise(pUnkSink, out pdwCookie);
				pUnkSink.m_dwCookie = pdwCookie;
				pUnkSink.m_OnClientStateDelegate = value;
				// Registration in the list is what lets remove_ find the cookie later.
				this.m_aEventSinkHelpers.Add(pUnkSink);
			}
		}
		/// <summary>
		/// Does nothing if no sink is registered or no sink holds an equal delegate. Only the first
		/// match is removed.
		/// </summary>
		public void remove_OnClientState(_ICOMClientEvents_OnClientStateEventHandler value)
		{
			lock (this)
			{
				if (this.m_aEventSinkHelpers != null)
				{
					int pdwCookie;
					_ICOMClientEvents_SinkHelper pUnkSink;
					// The count is captured before RemoveAt. That is safe only because the loop
					// breaks right after removing. The value also tells whether the removed sink
					// was the last: with a count of 1, the list is empty afterwards.
					int count = this.m_aEventSinkHelpers.Count;
					for (int index = 0; index < count; ++index)
					{
						pUnkSink = (_ICOMClientEvents_SinkHelper)this.m_aEventSinkHelpers[index];
						// Delegate.Equals compares target and method, so an equal delegate built
						// separately from the one added still matches.
						if (pUnkSink.m_OnClientStateDelegate != null && pUnkSink.m_OnClientStateDelegate.Equals(value))
						{
							// The sink leaves the list before Unadvise. If Unadvise throws, the
							// list no longer holds the sink, but the COM side may still call it.
							this.m_aEventSinkHelpers.RemoveAt(index);
							pdwCookie = pUnkSink.m_dwCookie;
							this.m_ConnectionPoint.Unadvise(pdwCookie);
							// Example: with three sinks registered, count is 3 and the connection
							// point is kept. With one registered, count is 1, so the COM reference
							// is released and both fields are reset, and the next add_ runs Init
							// again.
							if (count <= 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint = null;
								this.m_aEventSinkHelpers = null;
							}
							// Stops after the first match, which also keeps the index loop valid
							// after RemoveAt shifts later items down.
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as add_OnClientState, with the sink's OnEvent delegate set instead.
		/// </summary>
		public void add_OnEvent(_ICOMClientEvents_OnEventEventHandler value)
		{
			lock (this)
			{
				if (this.m_ConnectionPoint == null)
				{
					this.Init();
				}
				_ICOMClientEvents_SinkHelper pUnkSink = new _ICOMClientEvents_SinkHelper();
				int pdwCookie = 0;
				this.m_ConnectionPoint.Advise(pUnkSink, out pdwCookie);
				pUnkSink.m_dwCookie = pdwCookie;
				pUnkSink.m_OnEventDelegate = value;
				this.m_aEventSinkHelpers.Add(pUnkSink);
			}
		}
		/// <summary>
		/// Same pattern as remove_OnClientState, matching on the OnEvent delegate; the shared sink
		/// list means the last remove of any event type releases the connection point.
		/// </summary>
		public void remove_OnEvent(_ICOMClientEvents_OnEventEventHandler value)
		{
			lock (this)
			{
				if (this.m_aEventSinkHelpers != null)
				{
					int pdwCookie;
					_ICOMClientEvents_SinkHelper pUnkSink;
					int count = this.m_aEventSinkHelpers.Count;
					for (int index = 0; index < count; ++index)
					{
						pUnkSink = (_ICOMClientEvents_SinkHelper)this.m_aEventSinkHelpers[index];
						if (pUnkSink.m_OnEventDelegate != null && pUnkSink.m_OnEventDelegate.Equals(value))
						{
							this.m_aEventSinkHelpers.RemoveAt(index);
							pdwCookie = pUnkSink.m_dwCookie;
							this.m_ConnectionPoint.Unadvise(pdwCookie);
							if (count <= 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint = null;
								this.m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as add_OnClientState, with the OnAlarm delegate set.
		/// </summary>
		public void add_OnAlarm(_ICOMClientEvents_OnAlarmEventHandler value)
		{
			lock (this)
			{
				if (this.m_ConnectionPoint == null)
				{
					this.Init();
				}
				_ICOMClientEvents_SinkHelper pUnkSink = new _ICOMClientEvents_SinkHelper();
				int pdwCookie = 0;
				this.m_ConnectionPoint.Advise(pUnkSink, out pdwCookie);
				pUnkSink.m_dwCookie = pdwCookie;
				pUnkSink.m_OnAlarmDelegate = value;
				this.m_aEventSinkHelpers.Add(pUnkSink);
			}
		}
		/// <summary>
		/// Same pattern as remove_OnClientState, matching on the OnAlarm delegate.
		/// </summary>
		public void remove_OnAlarm(_ICOMClientEvents_OnAlarmEventHandler value)
		{
			lock (this)
			{
				if (this.m_aEventSinkHelpers != null)
				{
					int pdwCookie;
					_ICOMClientEvents_SinkHelper pUnkSink;
					int count = this.m_aEventSinkHelpers.Count;
					for (int index = 0; index < count; ++index)
					{
						pUnkSink = (_ICOMClientEvents_SinkHelper)this.m_aEventSinkHelpers[index];
						if (pUnkSink.m_OnAlarmDelegate != null && pUnkSink.m_OnAlarmDelegate.Equals(value))
						{
							this.m_aEventSinkHelpers.RemoveAt(index);
							pdwCookie = pUnkSink.m_dwCookie;
							this.m_ConnectionPoint.Unadvise(pdwCookie);
							if (count <= 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint = null;
								this.m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as add_OnClientState, with the OnSubscriptionEvent delegate set.
		/// </summary>
		public void add_OnSubscriptionEvent(_ICOMClientEvents_OnSubscriptionEventEventHandler value)
		{
			lock (this)
			{
				if (this.m_ConnectionPoint == null)
				{
					this.Init();
				}
				_ICOMClientEvents_SinkHelper pUnkSink = new _ICOMClientEvents_SinkHelper();
				int pdwCookie = 0;
				this.m_ConnectionPoint.Advise(pUnkSink, out pdwCookie);
				pUnkSink.m_dwCookie = pdwCookie;
				pUnkSink.m_OnSubscriptionEventDelegate = value;
				this.m_aEventSinkHelpers.Add(pUnkSink);
			}
		}
		/// <summary>
		/// Same pattern as remove_OnClientState, matching on the OnSubscriptionEvent delegate.
		/// </summary>
		public void remove_OnSubscriptionEvent(_ICOMClientEvents_OnSubscriptionEventEventHandler value)
		{
			lock (this)
			{
				if (this.m_aEventSinkHelpers != null)
				{
					int pdwCookie;
					_ICOMClientEvents_SinkHelper pUnkSink;
					int count = this.m_aEventSinkHelpers.Count;
					for (int index = 0; index < count; ++index)
					{
						pUnkSink = (_ICOMClientEvents_SinkHelper)this.m_aEventSinkHelpers[index];
						if (pUnkSink.m_OnSubscriptionEventDelegate != null && pUnkSink.m_OnSubscriptionEventDelegate.Equals(value))
						{
							this.m_aEventSinkHelpers.RemoveAt(index);
							pdwCookie = pUnkSink.m_dwCookie;
							this.m_ConnectionPoint.Unadvise(pdwCookie);
							if (count <= 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint = null;
								this.m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException if the object does not implement
		/// IConnectionPointContainer. No connection point is looked up here; that waits for the
		/// first add_.
		/// </summary>
		public _ICOMClientEvents_EventProvider(object pUnk)
		{
			this.m_ConnectionPointContainer = (IConnectionPointContainer)pUnk;
		}
		/// <summary>
		/// Invokes the Finalize method by reflection on this instance, then suppresses the
		/// finalizer so the runtime does not run it again later.
		/// </summary>
		public void Dispose()
		{
			typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Sink helper is a dual interface helper object implementing a source interface for connection points.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
	public sealed class _IAsynchLoadEvents_SinkHelper : _IAsynchLoadEvents
	{
		public int m_dwCookie;
		public _IAsynchLoadEvents_OnLoadEventHandler m_OnLoadDelegate;


		/// <summary>
		/// The array is passed by reference, so the handler may replace it and the caller sees the
		/// replacement. Whatever bool the handler returns is passed back to the COM caller.
		/// </summary>
		public bool OnLoad(ref Array x)
		{
			if (m_OnLoadDelegate != null)
				return m_OnLoadDelegate(ref x);
			// With no handler attached, the sink answers false.
			return false;
		}

		internal _IAsynchLoadEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnLoadDelegate = null;
		}
	}

	/// <summary>
	/// Event Provider class is the implementation of the _Event interface. Contains all the ConnectionPoint logic.
	/// </summary>
	internal sealed partial class _IAsynchLoadEvents_EventProvider
		: COMClientAPILib._IAsynchLoadEvents_Event, IDisposable
	{
		private IConnectionPointContainer m_ConnectionPointContainer;
		private System.Collections.ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;

		

		/// <summary>
		/// Same lazy lookup as the client-event provider's Init, for the load-event interface IID.
		/// </summary>
		private void Init()
		{
			IConnectionPoint pCP = null;
			Guid tmp_Guid = new Guid(new byte[] { 210, 220, 16, 53, 161, 108, 176, 67, 179, 220, 199, 211, 195, 228, 189, 72 });
			this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp_Guid, out pCP);
			this.m_ConnectionPoint = pCP;
			this.m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Each call advises a new sink with its own cookie, so a handler added twice is called
		/// twice.
		/// </summary>
		public void add_OnLoad(_IAsynchLoadEvents_OnLoadEventHandler value)
		{
			lock (this)
			{
				if (this.m_ConnectionPoint == null)
				{
					this.Init();
				}
				_IAsynchLoadEvents_SinkHelper pUnkSink = new _IAsynchLoadEvents_SinkHelper();
				int pdwCookie = 0;
				this.m_ConnectionPoint.Advise(pUnkSink, out pdwCookie);
				pUnkSink.m_dwCookie = pdwCookie;
				pUnkSink.m_OnLoadDelegate = value;
				this.m_aEventSinkHelpers.Add(pUnkSink);
			}
		}
		/// <summary>
		/// Removes the first sink whose delegate equals the one given. When it was the only sink,
		/// the connection point is released and reset for a later Init.
		/// </summary>
		public void remove_OnLoad(_IAsynchLoadEvents_OnLoadEventHandler value)
		{
			lock (this)
			{
				if (this.m_aEventSinkHelpers != null)
				{
					int pdwCookie;
					_IAsynchLoadEvents_SinkHelper pUnkSink;
					int count = this.m_aEventSinkHelpers.Count;
					for (int index = 0; index < count; ++index)
					{
						pUnkSink = (_IAsynchLoadEvents_SinkHelper)this.m_aEventSinkHelpers[index];
						if (pUnkSink.m_OnLoadDelegate != null && pUnkSink.m_OnLoadDelegate.Equals(value))
						{
							this.m_aEventSinkHelpers.RemoveAt(index);
							pdwCookie = pUnkSink.m_dwCookie;
							this.m_ConnectionPoint.Unadvise(pdwCookie);
							if (count <= 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint = null;
								this.m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only stores the container; nothing is advised until add_OnLoad.
		/// </summary>
		public _IAsynchLoadEvents_EventProvider(object pUnk)
		{
			this.m_ConnectionPointContainer = (IConnectionPointContainer)pUnk;
		}
		public void Dispose()
		{
			typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// ComImport coclass: the runtime routes its extern members to the COM object created for this
	/// CLSID. The ComSourceInterfaces string lists the source interface, and the double null ends
	/// that list.
	/// </summary>
	[ComImport(), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("2CE3644A-861A-40FA-B0F4-C3E26A450A9B"), ComSourceInterfaces("COMClientAPILib._IAsynchLoadEvents\0\0")]
	public class AsynchLoadClass
		: IAsynchLoad, AsynchLoad, _IAsynchLoadEvents_Event
	{
		/// <summary>
		/// Objects is passed by reference, so the COM side may replace the array the caller holds.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern bool Pass(ref Array Objects);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void CancelLoad();

		/// <summary>
		/// Declared extern with no accessors here; adding or removing a handler goes through the
		/// runtime's COM event support, not through code in this class.
		/// </summary>
		public virtual extern event _IAsynchLoadEvents_OnLoadEventHandler OnLoad;
	}

	/// <summary>
	/// IUnknown-based, so calls use the vtable only, and this interface cannot be reached through
	/// IDispatch late binding.
	/// </summary>
	[ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("20A88255-A6B4-4C98-A212-74BAFF2DCC51")]
	public interface IAsynchLoad
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool Pass(ref Array Objects);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void CancelLoad();
	}

	/// <summary>
	/// Client coclass that is created through COM (FCanCreate). Its four extern events match the
	/// four delegates in _ICOMClientEvents_SinkHelper.
	/// </summary>
	[ComImport(), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("6155C0A7-CD1C-4AD1-8C0A-9BC7C3498E6E"), ComSourceInterfaces("COMClientAPILib._ICOMClientEvents\0\0")]
	public class COMClientClass
		: ICOMClient, COMClient, _ICOMClientEvents_Event
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Connect([MarshalAs(UnmanagedType.BStr)] string Operator, [MarshalAs(UnmanagedType.BStr)] string Password);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Disconnect();

		/// <summary>
		/// The argument crosses as a raw IUnknown, so any COM object can be passed; the managed
		/// type is not checked here.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Process([MarshalAs(UnmanagedType.IUnknown)] object Object);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IUnknown)]
		public virtual extern object GetByID(EObjType Type, int ObjID);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern Array GetByType(EObjType Type, [MarshalAs(UnmanagedType.Interface)] AsynchLoad Loader = null);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern Array GetBySubType(ESubType SubType, [MarshalAs(UnmanagedType.Interface)] AsynchLoad Loader = null);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern Array GetRelatives(EObjType Type, int ObjID, ERelation Relation, [MarshalAs(UnmanagedType.Interface)] AsynchLoad Loader = null);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern bool CheckPrivilege(EOpPriv Privilege, EPrivLevel Level);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Subscribe(EObjType pObjType, int pId);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Unsubscribe(EObjType pObjType, int pId);

		/// <summary>
		/// Read-only; it reports the values in EClientState.
		/// </summary>
		public virtual extern EClientState State { [MethodImpl(MethodImplOptions.InternalCall)] get; }

		public virtual extern event _ICOMClientEvents_OnClientStateEventHandler OnClientState;
		public virtual extern event _ICOMClientEvents_OnEventEventHandler OnEvent;
		public virtual extern event _ICOMClientEvents_OnAlarmEventHandler OnAlarm;
		public virtual extern event _ICOMClientEvents_OnSubscriptionEventEventHandler OnSubscriptionEvent;
	}

	/// <summary>
	/// Unlike the two coclasses above, it has no FCanCreate flag, so its type library marks it as a
	/// class that clients do not create directly.
	/// </summary>
	[ComImport(), ClassInterface(ClassInterfaceType.None), Guid("DEC80F69-5C20-4083-8CC6-33F0E919131F")]
	public class DeviceClass
		: IDevice, Device
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern Array GetDoorSets();

		public virtual extern int ID { [MethodImpl(MethodImplOptions.InternalCall)] get; }
		/// <summary>
		/// Read through a getter marshalled as a BSTR.
		/// </summary>
		public virtual extern string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
		public virtual extern EObjType Type { [MethodImpl(MethodImplOptions.InternalCall)] get; }
	}

	/// <summary>
	/// Zero is the unknown mode, so a field of this type that was never set reads as
	/// eAPBAreaUnknownMode.
	/// </summary>
	public enum EAPBAreaMode
	{
		eAPBAreaUnknownMode=0,
		eAPBAreaHardMode=1,
		eAPBAreaSoftMode=2,
		eAPBAreaFailSoftMode=3,
		eAPBAreaTimedReEntryMode=4,
		eAPBAreaNoAPBMode=5
	}

	/// <summary>
	/// default(EAlarmState) is 0, which is eAlarmUnknown.
	/// </summary>
	public enum EAlarmState
	{
		eAlarmUnknown=0,
		eAlarmActive=1,
		eAlarmActioned=2,
		eAlarmRestored=3,
		eAlarmTimedOff=4,
		eAlarmNormal=5
	}

	/// <summary>
	/// Two names share the value 1, so Enum.ToString or Enum.GetName on 1 may return either name;
	/// compare by value, not by text.
	/// </summary>
	public enum EClientState
	{
		eDisconnected=0,
		eConnected=1,
		// The name the configuration UI reads the state under.
		ecsConnected=eConnected
	}

	/// <summary>
	/// Values come in blocks of a thousand by target: 1000s siren, 2000s input, 3000s output, 4000s
	/// access, 5000s intrusion, 6000s flag, 7000s anti-passback area, 8000s floor. For example,
	/// 3002 / 1000 = 3 falls in the output block. eAccDisable starts its block at 4001, not 4000.
	/// </summary>
	public enum ECommand
	{
		eNoCommand=0,
		eSirenOn=1000,
		eSirenOff=1001,
		eInpDisable=2000,
		eInpEnable=2001,
		eInpReturn=2002,
		eInpCancelPA=2003,
		eOutReturn=3000,
		eOutCancelPA=3001,
		eOutLock=3002,
		eOutUnlock=3003,
		eOutAllowAccess=3004,
		eToggle=3005,
		eSlowPulse=3006,
		eFastPulse=3007,
		eSinglePulse=3008,
		eAccDisable=4001,
		eAccReturn=4002,
		eAccCancelPA=4003,
		eAccLock=4004,
		eAccUnlock=4005,
		eAccAllowAccess=4006,
		eModeCardOnly=4007,
		eModeCardPin=4008,
		eModeHVCardOnly=4009,
		eModeHVCardPin=4010,
		eModeVOCardOnly=4011,
		eModeVOCardPin=4012,
		eModeDRCardOnly=4013,
		eModeDRCardPin=4014,
		eModeDisabled=4015,
		eModeRestore=4016,
		eBlockDoor=4017,
		eUnblockDoor=4018,
		eRestoreTamper=4019,
		eBuzzerOn=4020,
		eBuzzerOff=4021,
		eIntrusionArm=5001,
		eIntrusionClearAlarms=5002,
		eIntrusionDisarm=5003,
		eIntrusionForceArm=5004,
		eIntrusionForcePartArm=5005,
		eIntrusionIsolatePoint=5006,
		eIntrusionPartArm=5007,
		eIntrusionSilenceAllBells=5008,
		eIntrusionPartArmB=5009,
		eFlagSetTrue=6001,
		eFlagSetFalse=6002,
		eAPBAreaResetCount=7000,
		eFloorSecure=8000,
		eFloorUnsecure=8001,
		eFloorReturn=8002,
		eFloorCancelPA=8003
	}

	/// <summary>
	/// Zero is the unknown mode, which an unset value also reads as.
	/// </summary>
	public enum ECounterMode
	{
		eCounterModeUnknown=0,
		eWrapAround=1,
		eEndLimit=2
	}

	/// <summary>
	/// The numbering skips 18 and 19; no member has those values.
	/// </summary>
	public enum EDoorSetType
	{
		eUnknownDoorSet=0,
		eSRI_1Single_0Dual=1,
		eDRI_2Single_0Dual=2,
		eDRI_0Single_1Dual=3,
		eERI_8Single_0Dual=4,
		eERI_6Single_1Dual=5,
		eERI_4Single_2Dual=6,
		eERI_2Single_3Dual=7,
		eERI_0Single_4Dual=8,
		eALL_0Single_0Dual=9,
		eCX8_1Single_0Dual=10,
		eCX23_1Single_0Dual=11,
		eNT8_1Single_0Dual=12,
		eNT8_0Single_1Dual=13,
		eDRI_TS_2Single_0Dual=14,
		eDRI_TS_0Single_1Dual=15,
		eDC12_0Single_1Dual=16,
		eDC22_0Single_1Dual=17,
		eIAT010_StandAlone=20,
		eIAT010_Linked=21
	}

	/// <summary>
	/// Codes run one apart from E_CCA_RANGE_START. Read as unsigned 32-bit, that value is
	/// 0x80040C00, so E_CCA_NO_PRIV, seven above it, is 0x80040C07.
	/// </summary>
	public enum EErrorCode
	{
		E_CCA_RANGE_START=-2147218432,
		E_CCA_READ_CONFIG=-2147218431,
		E_CCA_EVENT_HANDLER=-2147218430,
		E_CCA_NOT_CONNECTED=-2147218429,
		E_CCA_INVALID_TYPE=-2147218428,
		E_CCA_INVALID_CMD=-2147218427,
		E_CCA_CMD_FAILED=-2147218426,
		E_CCA_NO_PRIV=-2147218425
	}

	/// <summary>
	/// Each member is a distinct power of two, so members can be ORed together; eDBEvents |
	/// eAlarmEvents is 4 + 32 = 36. The enum has no [Flags] attribute, so ToString prints a
	/// combined value as the bare number.
	/// </summary>
	public enum EEventMask
	{
		eGetEventCache=1,
		eGenericEvents=2,
		eDBEvents=4,
		eAccessEvents=8,
		eStateEvents=16,
		eAlarmEvents=32
	}

	/// <summary>
	/// Values 0, 2 and 6 each carry two names, so Enum.GetName on them may return either name;
	/// parse and compare by value.
	/// </summary>
	public enum EObjType
	{
		eNoType=0,
		eAllObjects=1,
		eServer=2,
		eBus=3,
		eUnit=4,
		eFLN=5,
		eDevice=6,
		ePoint=7,
		eGenericEvent=8,
		eDBEvent=9,
		eAccessEvent=10,
		eObjState=11,
		eAlarm=12,
		eAlarmClass=13,
		eArea=14,
		eAreas=15,
		eFlag=16,
		eFlags=17,
		eCounter=18,
		eCounters=19,
		eTimer=20,
		eTimers=21,
		eAPBCluster=22,
		eAPBArea=23,
		eAPBAreas=24,
		eSubscriptionEvent=25,
		eBank=26,
		// The names the configuration UI's SiPass tree uses. Those with a counterpart above take
		// its value (the tree's root is the one system object); the server codes of the others are
		// not in the files, so they follow the last one.
		OT_Undefined=eNoType,
		otSystem=eServer,
		OT_Device=eDevice,
		OT_LogicFilter=27,
		OT_TraceProfile=28,
		OT_Trigger=29,
		OT_UserGroup=30,
		OT_Relation=31,
		otAlarmProfAsoc=32
	}

	/// <summary>
	/// There is no member for 0, so default(EOpPriv) passed to CheckPrivilege sends a value no
	/// member names.
	/// </summary>
	public enum EOpPriv
	{
		ePrivEvents=1,
		ePrivAlarms=2,
		ePrivCommands=3
	}

	/// <summary>
	/// Values are grouped in hundreds: 1xx for input modes, 2xx for output modes, 3xx for access
	/// modes. For example, 203 / 100 = 2 places eOutputToggle in the output group. Only 0 and 1
	/// fall outside the groups.
	/// </summary>
	public enum EPointOpMode
	{
		eNoOpMode=0,
		eOpModeNotSet=1,
		eInpPassback=101,
		eInpPassbackNoMsg=102,
		eInpDCDualTimer=103,
		eInpDCSensor=104,
		eInpAlarmNormal=105,
		eInpReportDisable=106,
		eInpFireStair=107,
		eInpPIR=108,
		eInpInputDisabled=109,
		eInpDCAutoPreAlarm=110,
		eInpDCManualPreAlarm=111,
		eInpPassbackReport=112,
		eInpPassbackNoReport=113,
		eInpElevatorInputMode=114,
		eInpNormalOnlyMode=115,
		eInpAlarmOnlyMode=116,
		eInpIAEntryExit=117,
		eInpIANoSealCheck=118,
		eInpIAInstantaneous=119,
		eInpIAHandOver=120,
		eInpTurnstileDC=121,
		eOutSinglePulse=201,
		eOutputDelay=202,
		eOutputToggle=203,
		eAccCardOnly=301,
		eAccCardAndPin=302,
		eAccHVCardOnly=303,
		eAccHVCardAndPin=304,
		eAccVOCardOnly=305,
		eAccVOCardAndPin=306,
		eAccLiftController=307,
		eAccArming=308,
		eAccDRCardOnly=309,
		eAccDRCardAndPin=310,
		eAccDisabledMode=311,
		eAccPinOnly=312,
		eAccCardOrPin=313,
		eAccCardPinArmDisarm=314,
		eAccArmDisarmOnly=315,
		eAccProgrammableAuthCardOnly=316,
		eAccProgrammableAuthCardAndPin=317
	}

	/// <summary>
	/// Starts at 1 like EOpPriv, so 0 is not a named level.
	/// </summary>
	public enum EPrivLevel
	{
		ePrivView=1,
		ePrivModify=2,
		ePrivCreate=3
	}

	/// <summary>
	/// Value 1 has two names, so converting 1 back to text may give either name.
	/// </summary>
	public enum ERelation
	{
		eParent=0,
		eChildren=1,
		eStatus=2,
		// The name the SiPass tree walks a node's children under.
		R_Relations=eChildren
	}

	/// <summary>
	/// Zero is eStateNormal, so an unset value reads as normal, not as alarm.
	/// </summary>
	public enum EStateType
	{
		eStateNormal=0,
		eStateAlarm=1
	}

	/// <summary>
	/// Values are grouped in thousands, with eGeneric = 1 as the only low value. For example, 4015
	/// / 1000 = 4 places eDC12 in the same block as the other 4000s members such as eSRI and eNT8.
	/// </summary>
	public enum ESubType
	{
		eNoSubType=0,
		eGeneric=1,
		eACCBus=1001,
		eDialupBus=1002,
		eCerPassBus=1003,
		eACCUnit=2001,
		eCCZ3124=2002,
		eCCZ3128=2003,
		eCCZ3134=2004,
		eCCZ3138=2005,
		eCCZ3330=2006,
		eACCUnit_4=2007,
		eACCUnit_8=2008,
		eACCUnit_16=2009,
		eACCUnit_32=2010,
		eACCUnit_Lite=2011,
		eACCUnit_G2=2012,
		eACCUnit_Granta=2013,
		eACCFLN=3001,
		eNTFLN=3002,
		eCerPassFLN=3003,
		eEntroFLN=3004,
		eGrantaFLN=3005,
		eSRI=4001,
		eDRI=4002,
		eERI=4003,
		eOPM=4004,
		eIPM=4005,
		eSMI=4006,
		e8IO=4007,
		eCX8=4008,
		eCX23=4009,
		eNT8=4010,
		eNT8LC=4011,
		eNT161=4012,
		eNT182=4013,
		eNT190=4014,
		eDC12=4015,
		eDC22=4016,
		eGrantaCotag=4017,
		eGrantaSwipe=4018,
		eGrantaIO=4019,
		eGrantaBackboard=4020,
		eIAT=4021,
		eInputPoint=5001,
		eOutputPoint=5002,
		eAccessPoint=5003,
		eFloorPoint=5004,
		eDBCreate=6001,
		eDBModify=6002,
		eDBDelete=6003,
		eBusStatus=7001,
		eUnitStatus=7002,
		eDeviceStatus=7003,
		eInputPointState=7004,
		eOutputPointState=7005,
		eAccessPointState=7006,
		eAPBAreaPointState=7007,
		eIntrusionAreaState=7008,
		eFlagState=7009,
		eFloorPointState=7010,
		eIntrusionArea=8001,
		eSintonyIntrusionArea=8002,
		eSPCIntrusionArea=8003,
		eHardAntiPassbackArea=9001,
		eSoftAntiPassbackArea=9002,
		eFailSoftAntiPassbackArea=9003,
		eTimedReEntryArea=9004,
		eNoAntiPassbackArea=9005,
		eAPBAreaCounterValue=9006,
		eAPBAreaModeValue=9007,
		eFlagGeneric=10001,
		eCounterGeneric=10002,
		eTimerGeneric=10003
	}

	/// <summary>
	/// Apart from unknown, both members sit in the 100s, starting at 101.
	/// </summary>
	public enum ESubscribedValueType
	{
		eSubscribedAsUnknown=0,
		eSubscribedAsLong=101,
		eSubscribedAsEnum=102
	}

	/// <summary>
	/// Apart from unknown, members start at 101 and run one apart up to 103.
	/// </summary>
	public enum ESubscriptionType
	{
		eUnknownType=0,
		eCounterState=101,
		eTimerState=102,
		eAPBAreaState=103
	}

	/// <summary>
	/// Zero is the unknown mode, which a timer mode that was never set reads as.
	/// </summary>
	public enum ETimerMode
	{
		eTimerModeUnknown=0,
		eOnDelayTimer=1,
		eRetentiveOnDelayTimer=2,
		ePeriodicTimer=3
	}
}
