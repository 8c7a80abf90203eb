/*
 * Declares the COM event contract for a dispatch-only source, plus one delegate type per event for
 * .NET subscribers. The interface has 27 methods, each tagged with a DispId. Because the interface
 * is IDispatch-only, the COM side calls each method through IDispatch::Invoke by that DispId, not
 * by position or name. Each delegate below repeats the parameter list and marshaling attributes of
 * the event with the same name, so a handler can be bound to that event. The events carry only
 * ints and BSTR strings.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BralaTia
{
	/// <summary>
	/// The GUID is the interface ID under which the event interface is known to COM. Changing it
	/// means a connection made under the old ID no longer matches this interface, so events stop
	/// arriving.
	/// </summary>
	[Guid("2506B9C8-78CD-456D-922C-FA528BEA066A")]
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	public interface _IAugaEvents
	{
		/// <summary>
		/// ElementClicked is the only event marked PreserveSig, so its signature is used exactly as
		/// declared, with no HRESULT-to-exception translation. InternalCall on every member means
		/// the runtime supplies the bodies for this ComImport interface.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void ElementClicked(int ElementID);

		/// <summary>
		/// The [In] attribute makes marshaling one-way, from caller to callee; for a by-value int
		/// this changes nothing about the value received.
		/// </summary>
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void HotspotSelected([In] int HotspotID);

		/// <summary>
		/// BStr marshaling turns the COM BSTR into a .NET string on entry. Later string parameters
		/// use the same attribute so that all strings on this interface are marshaled alike.
		/// </summary>
		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CameraClicked([MarshalAs(UnmanagedType.BStr)] [In] string CameraURL);

		/// <summary>
		/// All nine values arrive as separate positional ints, and dispatch matches them by
		/// position. Reordering or renaming parameters here would not change what the COM caller
		/// sends, but it would change which argument lands in which variable.
		/// </summary>
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ZoomRectangle(int ID, int x1, int y1, int x2, int y2, int w, int h, int iw, int ih);

		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void TriggerSelected([MarshalAs(UnmanagedType.BStr)] [In] string TriggerURL);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void NewLayout([MarshalAs(UnmanagedType.BStr)] [In] string LayoutConfig);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void PrepareExport([MarshalAs(UnmanagedType.BStr)] [In] string XMLExportDefinition);

		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SoftButtonPushed([MarshalAs(UnmanagedType.BStr)] [In] string SoftbuttonString);

		/// <summary>
		/// RMon_SetMasterStream, RMon_LockPanel and RMon_UnlockPanel take only integer IDs. The
		/// RMon events after them also pass a SiteID and a BSTR StationID.
		/// </summary>
		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_SetMasterStream(int PanelID, int MonitorID);

		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_LockPanel(int PanelID);

		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_UnlockPanel(int PanelID);

		/// <summary>
		/// Arguments are passed in this exact order of types, int, string, int, int, string. A
		/// handler that swaps the two strings or the middle ints still compiles but receives the
		/// wrong values.
		/// </summary>
		[DispId(12)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_SetSource(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID, [MarshalAs(UnmanagedType.BStr)] [In] string SourceURL);

		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_SetZoom(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID, [MarshalAs(UnmanagedType.BStr)] [In] string ZoomRect);

		[DispId(14)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_Live(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID);

		[DispId(15)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_Pause(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID);

		[DispId(16)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_Prev(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID);

		[DispId(17)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_Next(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID);

		/// <summary>
		/// Direction and Mulitplier are plain ints passed straight through. This interface checks
		/// no range on them.
		/// </summary>
		[DispId(18)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_Playback(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID, int Direction, int Mulitplier);

		[DispId(19)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_SetLayout(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, [MarshalAs(UnmanagedType.BStr)] [In] string Layout);

		[DispId(20)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_NextSeq(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID);

		[DispId(21)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RMon_PrevSeq(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PaneID, int MonitorID);

		/// <summary>
		/// The start and end times arrive as strings, not as DateTime, so a handler that needs
		/// times must parse them itself. MaxCount is passed unchanged as an int.
		/// </summary>
		[DispId(22)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void NeedAlertList([In] int AlertNodeID, [MarshalAs(UnmanagedType.BStr)] [In] string StartTime, [MarshalAs(UnmanagedType.BStr)] [In] string EndTime, [In] int MaxCount);

		[DispId(23)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void PolygonCreated([MarshalAs(UnmanagedType.BStr)] [In] string MapID, int PolygonID);

		[DispId(24)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ShowPolygonConfig([MarshalAs(UnmanagedType.BStr)] [In] string MapID, int PolygonID);

		/// <summary>
		/// hWndBrowser is carried as a 32-bit int, the width this dispatch signature uses.
		/// </summary>
		[DispId(25)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void BookmarkBrowserReady(int hWndBrowser);

		[DispId(26)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void BrowseModeEntered([MarshalAs(UnmanagedType.BStr)] [In] string BrowsemodeString);

		/// <summary>
		/// MouseClicked is DispId 27, the highest id in this interface. A new event needs an id not
		/// already taken, or its calls would be dispatched to an existing method.
		/// </summary>
		[DispId(27)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void MouseClicked([In] int lMsg, [In] int lX, [In] int lY);
	}

	/// <summary>
	/// ComVisible(false) keeps each delegate type out of what this assembly exposes to COM. The
	/// delegates are only for .NET code that subscribes to the events.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IAugaEvents_BookmarkBrowserReadyEventHandler(int hWndBrowser);

	[ComVisible(false)]
	public delegate void _IAugaEvents_BrowseModeEnteredEventHandler([MarshalAs(UnmanagedType.BStr)] [In] string BrowsemodeString);

	[ComVisible(false)]
	public delegate void _IAugaEvents_CameraClickedEventHandler([MarshalAs(UnmanagedType.BStr)] [In] string CameraURL);

	[ComVisible(false)]
	public delegate void _IAugaEvents_ElementClickedEventHandler(int ElementID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_HotspotSelectedEventHandler([In] int HotspotID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_MouseClickedEventHandler([In] int lMsg, [In] int lX, [In] int lY);

	[ComVisible(false)]
	public delegate void _IAugaEvents_NeedAlertListEventHandler([In] int AlertNodeID, [MarshalAs(UnmanagedType.BStr)] [In] string StartTime, [MarshalAs(UnmanagedType.BStr)] [In] string EndTime, [In] int MaxCount);

	[ComVisible(false)]
	public delegate void _IAugaEvents_NewLayoutEventHandler([MarshalAs(UnmanagedType.BStr)] [In] string LayoutConfig);

	[ComVisible(false)]
	public delegate void _IAugaEvents_PolygonCreatedEventHandler([MarshalAs(UnmanagedType.BStr)] [In] string MapID, int PolygonID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_PrepareExportEventHandler([MarshalAs(UnmanagedType.BStr)] [In] string XMLExportDefinition);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_LiveEventHandler(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_LockPanelEventHandler(int PanelID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_NextEventHandler(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_NextSeqEventHandler(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_PauseEventHandler(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID);

	/// <summary>
	/// The parameter list must stay identical to RMon_Playback in the interface, including both
	/// trailing ints. Otherwise a handler of this type cannot be bound to that event.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_PlaybackEventHandler(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID, int Direction, int Mulitplier);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_PrevEventHandler(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_PrevSeqEventHandler(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PaneID, int MonitorID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_SetLayoutEventHandler(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, [MarshalAs(UnmanagedType.BStr)] [In] string Layout);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_SetMasterStreamEventHandler(int PanelID, int MonitorID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_SetSourceEventHandler(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID, [MarshalAs(UnmanagedType.BStr)] [In] string SourceURL);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_SetZoomEventHandler(int SiteID, [MarshalAs(UnmanagedType.BStr)] [In] string StationID, int PanelID, int MonitorID, [MarshalAs(UnmanagedType.BStr)] [In] string ZoomRect);

	[ComVisible(false)]
	public delegate void _IAugaEvents_RMon_UnlockPanelEventHandler(int PanelID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_ShowPolygonConfigEventHandler([MarshalAs(UnmanagedType.BStr)] [In] string MapID, int PolygonID);

	[ComVisible(false)]
	public delegate void _IAugaEvents_SoftButtonPushedEventHandler([MarshalAs(UnmanagedType.BStr)] [In] string SoftbuttonString);

	[ComVisible(false)]
	public delegate void _IAugaEvents_TriggerSelectedEventHandler([MarshalAs(UnmanagedType.BStr)] [In] string TriggerURL);

	/// <summary>
	/// ZoomRectangle is the last delegate, paired with DispId 4. Like every delegate here, it must
	/// change together with its interface method whenever that signature changes.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IAugaEvents_ZoomRectangleEventHandler(int ID, int x1, int y1, int x2, int y2, int w, int h, int iw, int ih);
}
