/*
 * Declares COM interfaces, marked TypeIdentifier, for an external video component. IOcuProxyModule
 * covers connecting, presets and triggers. INVRAdapterCache lists cameras, alerts and triggers and
 * handles login. IOcEventFifo connects for events and offers HasEvent and GetNextEvent. IOcEvt and
 * IOcEvent describe two different event records.
 */
using System;
using System.Runtime.InteropServices;

namespace ocul2sym
{
	/// <summary>
	/// With TypeIdentifier the runtime matches this local interface to the COM type by its GUID, so
	/// the GUID, member order and signatures must keep matching the COM definition.
	/// </summary>
	[ComImport, TypeIdentifier, Guid( "C6A27414-512E-4963-A94B-8D5442AAE22D")]
	public interface IOcuProxyModule
	{
		/// <summary>
		/// The DispIds rise by one per member in declaration order; inserting or reordering members
		/// breaks that correspondence.
		/// </summary>
		[DispId( 1610743808)]
		Int32 GetTestResult();
		
		/// <summary>
		/// The strings are BSTRs passed by reference but marked In, so changes made by the callee
		/// are not copied back.
		/// </summary>
		[DispId( 1610743809)]
		void ConnectBase([MarshalAs( UnmanagedType.BStr), In] ref String ipAddress, [MarshalAs( UnmanagedType.BStr), In] ref String username, [MarshalAs( UnmanagedType.BStr), In] ref String passwd, [In] Int32 isBasic);
		
		[DispId( 1610743810)]
		Int32 GetConnectionState();
		
		[DispId( 1610743811)]
		void RefreshConnectionStatus( Int32 ignoreInterval);
		
		[DispId( 1610743812)]
		Int32 ProxyGoToPreset([MarshalAs( UnmanagedType.BStr), In] String camGUID, [MarshalAs( UnmanagedType.BStr), In] ref String presetGuid);
		
		[DispId( 1610743813)]
		void BaseOcuDisconnect();
		
		[DispId( 1610743814)]
		Int32 ProxyStartTrigger([MarshalAs( UnmanagedType.BStr), In] ref String triggerIDStr);
		
		[DispId( 1610743815)]
		Int32 ProxyGetTotalTrigger();
		
		/// <summary>
		/// Name and ID come back through out BSTR parameters for the entry selected by index,
		/// rather than as a return value.
		/// </summary>
		[DispId( 1610743816)]
		void ProxyGetTrigger([MarshalAs( UnmanagedType.BStr) ] out String triggerName, [MarshalAs( UnmanagedType.BStr)] out String triggerID, [In] Int32 index);
		
		[DispId( 1610743817)]
		[return: MarshalAs( UnmanagedType.BStr)]
		String ProxyGetPresetName( [MarshalAs( UnmanagedType.BStr), In] String camGUID, [In] Int32 presetNum, [MarshalAs( UnmanagedType.BStr)] out String presetGuid);
		
		[DispId( 1610743818)]
		Int32 ProxyGetPresetCount([MarshalAs( UnmanagedType.BStr)] String camGUID);
		
		[DispId( 1610743819)]
		Int32 SettingsGetMaxVidView();
	}

	[ComImport, Guid( "59CB961D-444C-4236-B0EA-F937038EFCC1"), TypeIdentifier]
	public interface INVRAdapterCache
	{
		[DispId( 1610743808)]
		Int32 GetCameraCount();
		
		/// <summary>
		/// The Boolean reports success, and the object arrives as a bare IUnknown that callers must
		/// cast to the interface they need.
		/// </summary>
		[DispId( 1610743809)]
		Boolean GetCamera( [MarshalAs( UnmanagedType.IUnknown)] out Object iCamera, [In] Int32 index);
		
		[DispId( 1610743810)]
		Int32 GetAlertCount();
		
		[DispId( 1610743811)]
		Boolean GetAlert( [MarshalAs( UnmanagedType.IUnknown)] out Object iAlert, [In] Int32 index);
		
		[DispId( 1610743812)]
		Int32 GetTriggerCount();
		
		[DispId( 1610743813)]
		Boolean GetTrigger( [MarshalAs( UnmanagedType.IUnknown)] out Object iAlert, [In] Int32 index);
		
		[DispId( 1610743814)]
		void FireTrigger([In] Int32 index);
		
		[DispId( 1610743815)]
		Boolean FireTriggerById( [MarshalAs( UnmanagedType.BStr), In] String id);
		
		[DispId( 1610743816)]
		Boolean RefreshNVRAdapter();
		
		[DispId( 1610743817)]
		void AddNVR( [MarshalAs( UnmanagedType.IUnknown), In] Object iNVRAdapter, [In] Int32 createdByToken);
		
		[DispId( 1610743818)]
		void GetNVR( [In] Int32 createdByToken, [MarshalAs( UnmanagedType.IUnknown)] out Object iunknown);
		
		[DispId( 1610743819)]
		Boolean Login( [MarshalAs( UnmanagedType.BStr), In] String ipAddress, [MarshalAs( UnmanagedType.BStr), In] String username, [MarshalAs( UnmanagedType.BStr), In] String passwd, [In] Int32 baseLoginType, [In] Int32 baseTimeout);
		
		[DispId( 1610743820)]
		void GetOCAdaptor([MarshalAs( UnmanagedType.IUnknown)] out Object iunknown);
		
		/// <summary>
		/// The setter's value is marked In, so it is marshaled one way only.
		/// </summary>
		[DispId( 1610743821)]
		Boolean Connected { get; [param: In] set; }
		
		[DispId( 1610743823)]
		Boolean UseCachedAdapter { get; [param: In] set; }
	}
	[ComImport, Guid( "7A65F2D2-DB23-4FD3-9C95-F3E5A3CC8929"), TypeIdentifier]
	public interface IOcEventFifo
	{
		/// <summary>
		/// This returns Boolean success; the login type and timeout are passed through as plain
		/// Int32 values.
		/// </summary>
		[DispId( 1610743808)]
		Boolean ConnectToOcularisBaseForEvents([MarshalAs( UnmanagedType.BStr), In] String ipAddress, [MarshalAs( UnmanagedType.BStr), In] String username, [MarshalAs( UnmanagedType.BStr), In] String passwd, [In] Int32 baseLoginType, [In] Int32 baseTimeout);
		
		[DispId( 1610743809)]
		void Disconnect();
		
		[DispId( 1610743810)]
		Boolean IsConnected();
		
		[DispId( 1610743811)]
		Boolean HasEvent();

		/// <summary>
		/// The event is marshaled as an interface pointer, so callers receive a typed IOcEvent
		/// wrapper.
		/// </summary>
		[DispId( 1610743812)]
		[return: MarshalAs( UnmanagedType.Interface)]
		IOcEvent GetNextEvent();
	}
	[ComImport, TypeIdentifier, Guid( "C00060B7-976F-406C-8A66-1CB648E838F3")]
	public interface IOcEvt
	{
		/// <summary>
		/// This is an Int32 rather than a Boolean, so callers compare it against numeric values.
		/// </summary>
		[DispId( 1610743808)]
		Int32 IsServiceEvent { get; }
		
		[DispId( 1610743809)]
		String ServiceHost { [return: MarshalAs( UnmanagedType.BStr)] get; }
		
		[DispId( 1610743810)]
		String ServiceName { [return: MarshalAs( UnmanagedType.BStr)] get; }
		
		[DispId( 1610743811)]
		String ServiceStatus { [return: MarshalAs( UnmanagedType.BStr)] get; }
		
		[DispId( 1610743812)]
		String EventType { [return: MarshalAs( UnmanagedType.BStr)] get; }
		
		[DispId( 1610743813)]
		String DeviceId { [return: MarshalAs( UnmanagedType.BStr)] get; }
		
		[DispId( 1610743814)]
		String DeviceName { [return: MarshalAs( UnmanagedType.BStr)] get; }
		
		/// <summary>
		/// The COM date value is marshaled into a DateTime.
		/// </summary>
		[DispId( 1610743815)]
		DateTime EvtTime { get; }
		
		[DispId( 1610743816)]
		Int32 EvtId { get; }

	}
	[ComImport, TypeIdentifier, Guid( "A15093B0-7E64-11E5-A837-0800200C9A66")]
	public interface IOcEvent
	{

		[DispId( 1610743808)]
		String DeviceId { [return: MarshalAs( UnmanagedType.BStr)] get; }

		[DispId( 1610743809)]
		String DeviceName { [return: MarshalAs( UnmanagedType.BStr)] get; }

		[DispId( 1610743810)]
		Int32 EventCode { get; }

		[DispId( 1610743811)]
		String EventName { [return: MarshalAs( UnmanagedType.BStr)] get; }

		/// <summary>
		/// Unlike IOcEvt.EvtTime, this is a raw Double, so the interop layer applies no date
		/// conversion.
		/// </summary>
		[DispId( 1610743812)]
		Double EventTime { get; }
	}
}
