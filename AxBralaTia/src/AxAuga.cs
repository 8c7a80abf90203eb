/*
 * Hosts an ActiveX control in Windows Forms by deriving from AxHost, and exposes the control's
 * properties, methods and events as ordinary .NET members. AttachInterfaces casts the running
 * control to BralaTia.IAuga and stores it in ocx. Every public property and method first checks
 * ocx, throws AxHost.InvalidActiveXStateException while it is null, and otherwise forwards its
 * arguments unchanged in one call. CreateSink connects an AxAugaEventMulticaster to the control's
 * _IAugaEvents connection point through a ConnectionPointCookie, and DetachSink disconnects it.
 * The internal RaiseOn methods invoke the delegate chains that the public event accessors keep up
 * to date with lock-free compare-and-swap loops.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxBralaTia
{
    /// <summary>
    /// DefaultEvent makes ElementClicked the event a designer wires up when a user double-clicks
    /// the control. ClsidAttribute records the same CLSID string that the constructor passes to
    /// AxHost, so change both together. DesignTimeVisible keeps the control shown on design
    /// surfaces. The class keeps no state of its own beyond the COM interface, the sink connection
    /// and one delegate field per event.
    /// </summary>
    [DefaultEvent("ElementClicked")]
    [AxHost.ClsidAttribute("{673c6987-4ab1-46e4-8ea4-df9323371b4b}")]
    [DesignTimeVisibleAttribute(true)]
    public class AxAuga: AxHost
    {
	    /// <summary>
	    /// Typed interface to the running COM control, assigned only in AttachInterfaces and never
	    /// cleared by this class. It is null until then, and it stays null if GetOcx returns null
	    /// or the cast throws. Every property and method treats null as "control not ready" and
	    /// throws InvalidActiveXStateException instead of calling through.
	    /// </summary>
	    private BralaTia.IAuga ocx;
        /// <summary>
        /// Sink object handed to ConnectionPointCookie in CreateSink and built with a reference to
        /// this host. Each CreateSink call replaces it with a fresh instance.
        /// </summary>
        private AxAugaEventMulticaster eventMulticaster;
        /// <summary>
        /// Handle for the connection-point subscription made in CreateSink, which DetachSink uses
        /// to disconnect. It stays null if CreateSink failed before assigning it, and it keeps its
        /// old value after Disconnect until the next CreateSink overwrites it.
        /// </summary>
        private ConnectionPointCookie cookie;
        /// <summary>
        /// Backing delegate for ElementClicked. Like each per-event field that follows, it is null
        /// while nobody is subscribed. The event's add and remove accessors replace it atomically,
        /// and the matching RaiseOn method invokes it.
        /// </summary>
        private _IAugaEvents_ElementClickedEventHandler _IAugaEvents_ElementClickedEvent_event;
        private _IAugaEvents_HotspotSelectedEventHandler _IAugaEvents_HotspotSelectedEvent_event;
        private _IAugaEvents_CameraClickedEventHandler _IAugaEvents_CameraClickedEvent_event;
        private _IAugaEvents_ZoomRectangleEventHandler _IAugaEvents_ZoomRectangleEvent_event;
        private _IAugaEvents_TriggerSelectedEventHandler _IAugaEvents_TriggerSelectedEvent_event;
        private _IAugaEvents_NewLayoutEventHandler _IAugaEvents_NewLayoutEvent_event;
        private _IAugaEvents_PrepareExportEventHandler _IAugaEvents_PrepareExportEvent_event;
        private _IAugaEvents_SoftButtonPushedEventHandler _IAugaEvents_SoftButtonPushedEvent_event;
        private _IAugaEvents_RMon_SetMasterStreamEventHandler _IAugaEvents_RMon_SetMasterStreamEvent_event;
        private _IAugaEvents_RMon_LockPanelEventHandler _IAugaEvents_RMon_LockPanelEvent_event;
        private _IAugaEvents_RMon_UnlockPanelEventHandler _IAugaEvents_RMon_UnlockPanelEvent_event;
        private _IAugaEvents_RMon_SetSourceEventHandler _IAugaEvents_RMon_SetSourceEvent_event;
        private _IAugaEvents_RMon_SetZoomEventHandler _IAugaEvents_RMon_SetZoomEvent_event;
        private _IAugaEvents_RMon_LiveEventHandler _IAugaEvents_RMon_LiveEvent_event;
        private _IAugaEvents_RMon_PauseEventHandler _IAugaEvents_RMon_PauseEvent_event;
        private _IAugaEvents_RMon_PrevEventHandler _IAugaEvents_RMon_PrevEvent_event;
        private _IAugaEvents_RMon_NextEventHandler _IAugaEvents_RMon_NextEvent_event;
        private _IAugaEvents_RMon_PlaybackEventHandler _IAugaEvents_RMon_PlaybackEvent_event;
        private _IAugaEvents_RMon_SetLayoutEventHandler _IAugaEvents_RMon_SetLayoutEvent_event;
        private _IAugaEvents_RMon_NextSeqEventHandler _IAugaEvents_RMon_NextSeqEvent_event;
        private _IAugaEvents_RMon_PrevSeqEventHandler _IAugaEvents_RMon_PrevSeqEvent_event;
        private _IAugaEvents_NeedAlertListEventHandler _IAugaEvents_NeedAlertListEvent_event;
        private _IAugaEvents_PolygonCreatedEventHandler _IAugaEvents_PolygonCreatedEvent_event;
        private _IAugaEvents_ShowPolygonConfigEventHandler _IAugaEvents_ShowPolygonConfigEvent_event;
        private _IAugaEvents_BookmarkBrowserReadyEventHandler _IAugaEvents_BookmarkBrowserReadyEvent_event;
        private _IAugaEvents_BrowseModeEnteredEventHandler _IAugaEvents_BrowseModeEnteredEvent_event;
        private _IAugaEvents_MouseClickedEventHandler _IAugaEvents_MouseClickedEvent_event;
	    /// <summary>
	    /// Passes the control's CLSID to AxHost, which uses it to create the COM object. Nothing
	    /// here touches ocx or the sink, because AxHost attaches both later through the
	    /// AttachInterfaces and CreateSink overrides.
	    /// </summary>
	    public AxAuga() : base("673c6987-4ab1-46e4-8ea4-df9323371b4b")
        {
	    }


        /// <summary>
        /// DispId names the COM dispatch member 19 for this property.
        /// DesignerSerializationVisibility.Hidden stops the Windows Forms designer from writing the
        /// value into its initialization code, so the value is read only at run time. Both
        /// attributes repeat on each property below. There is no setter, so the property is
        /// read-only.
        /// </summary>
        [DispId(19)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    public virtual int AVI_Progress
	    {
		    // Calls into the COM object on every read. Nothing is cached, so two reads in a row
		    // can return different values as the control's state changes.
		    get
            {
			    // ocx is null before AttachInterfaces has run or when its cast failed. Throwing
			    // here gives the caller a typed error that names the property and the PropertyGet
			    // kind, instead of a NullReferenceException.
			    if ((ocx == null))
                {
				    throw new AxHost.InvalidActiveXStateException("AVI_Progress", AxHost.ActiveXInvokeKind.PropertyGet);
			    }
			    // The int is returned exactly as the control reports it; no range is assumed or
			    // checked on the .NET side.
			    return ocx.AVI_Progress;
            }
        }

	    /// <summary>
	    /// Read-only value forwarded from dispatch ID 21. Nothing in this class ties the codecNo
	    /// passed to AVI_GetCodecName or AVI_GetCodecFourCC to this value, so an out-of-range
	    /// number reaches the control unchecked.
	    /// </summary>
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    [DispId(21)]
	    public virtual int AVI_NoOfCodecs
	    {
		    get
            {
			    // Same readiness guard as every other member, reporting "AVI_NoOfCodecs" and
			    // PropertyGet in the exception.
			    if ((ocx == null))
                {
				    throw new AxHost.InvalidActiveXStateException("AVI_NoOfCodecs", AxHost.ActiveXInvokeKind.PropertyGet);
			    }
			    return ocx.AVI_NoOfCodecs;
            }
        }

	    /// <summary>
	    /// Typed as short rather than bool, so callers get the control's raw value and must do any
	    /// truth test themselves; no conversion happens here.
	    /// </summary>
	    [DispId(24)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    public virtual short AVI_IsEncoding
	    {
		    get
            {
			    if ((ocx == null))
                {
				    throw new AxHost.InvalidActiveXStateException("AVI_IsEncoding", AxHost.ActiveXInvokeKind.PropertyGet);
			    }
			    return ocx.AVI_IsEncoding;
            }
        }

	    /// <summary>
	    /// Read-only int from dispatch ID 62. GetPluginID and GetPluginName take their own numbers,
	    /// and this class does not check those numbers against this value.
	    /// </summary>
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    [DispId(62)]
	    public virtual int PluginCount
	    {
		    get
            {
			    if ((ocx == null))
                {
				    throw new AxHost.InvalidActiveXStateException("PluginCount", AxHost.ActiveXInvokeKind.PropertyGet);
			    }
			    return ocx.PluginCount;
            }
        }

	    /// <summary>
	    /// The only property here with a setter. Each accessor guards on ocx separately and puts
	    /// PropertyGet or PropertySet in the exception, so a caller can tell whether a read or a
	    /// write failed.
	    /// </summary>
	    [DispId(67)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    public virtual int AllowInteraction
	    {
		    get
            {
			    if ((ocx == null))
                {
				    throw new AxHost.InvalidActiveXStateException("AllowInteraction", AxHost.ActiveXInvokeKind.PropertyGet);
			    }
			    return ocx.AllowInteraction;
		    }
            // A write goes straight to the control when it is assigned. The value is an int, not a
            // bool, and any integer is forwarded without validation.
            set
            {
			    if ((ocx == null))
                {
				    // PropertySet in the exception tells this failure apart from a failed read of
				    // the same property.
				    throw new AxHost.InvalidActiveXStateException("AllowInteraction", AxHost.ActiveXInvokeKind.PropertySet);
			    }
			    ocx.AllowInteraction = value;
            }
        }

	    /// <summary>
	    /// The custom accessors swap the delegate in _IAugaEvents_ElementClickedEvent_event without
	    /// a lock. Subscribing before the control is running is allowed, because the accessors
	    /// touch only this .NET field and never ocx.
	    /// </summary>
	    public event _IAugaEvents_ElementClickedEventHandler ElementClicked
        {
		    add
            {
			    // Snapshot of the current chain. The loop below starts again from whatever value
			    // the compare-exchange reports back.
			    _IAugaEvents_ElementClickedEventHandler handler = _IAugaEvents_ElementClickedEvent_event;
			    _IAugaEvents_ElementClickedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    // Combine builds a new delegate and leaves the old one untouched, so a thread
				    // still reading the previous chain sees a consistent list. Adding the same
				    // handler twice puts it in the chain twice, and it then runs twice per raise.
				    // Combining with a null value returns comparand unchanged.
				    _IAugaEvents_ElementClickedEventHandler updated = (_IAugaEvents_ElementClickedEventHandler)System.Delegate.Combine(comparand, value);
				    // CompareExchange stores updated only if the field still equals comparand,
				    // and it always returns the value that was in the field. If another add or
				    // remove got in first, the returned value differs from comparand and the loop
				    // runs again with the fresh chain.
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_ElementClickedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
        // Mirrors add, but uses Delegate.Remove inside the same retry loop, so a concurrent add or
        // remove cannot be lost.
        remove
        {
			    _IAugaEvents_ElementClickedEventHandler handler = _IAugaEvents_ElementClickedEvent_event;
			    _IAugaEvents_ElementClickedEventHandler comparand;
			    do
            {
				    comparand = handler;
				    // Remove takes out the last occurrence of value's invocation list. For
				    // example, chain A,B,A minus A gives A,B. Chain A minus A gives null, which
				    // returns the field to null so that RaiseOnElementClicked skips the call.
				    // Removing a handler that was never added leaves the chain as it was.
				    _IAugaEvents_ElementClickedEventHandler updated = (_IAugaEvents_ElementClickedEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_ElementClickedEvent_event, updated, comparand);
            }
			    while (!ReferenceEquals(handler, comparand));
            }
        }

	    /// <summary>
	    /// Same lock-free pattern as ElementClicked. It is backed by
	    /// _IAugaEvents_HotspotSelectedEvent_event, and RaiseOnHotspotSelected invokes it.
	    /// </summary>
	    public event _IAugaEvents_HotspotSelectedEventHandler HotspotSelected
        {
		    add
            {
			    _IAugaEvents_HotspotSelectedEventHandler handler = _IAugaEvents_HotspotSelectedEvent_event;
			    _IAugaEvents_HotspotSelectedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_HotspotSelectedEventHandler updated = (_IAugaEvents_HotspotSelectedEventHandler)System.Delegate.Combine(comparand, value);
				    // Worked case: the field is null and two threads add H1 and H2 at once. Both
				    // read null. The first exchange stores H1 and returns null, which equals its
				    // comparand, so that thread exits. The second exchange returns H1, which
				    // differs from its null comparand, so that thread loops, combines H1 with H2
				    // and stores the two-handler chain.
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_HotspotSelectedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_HotspotSelectedEventHandler handler = _IAugaEvents_HotspotSelectedEvent_event;
			    _IAugaEvents_HotspotSelectedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_HotspotSelectedEventHandler updated = (_IAugaEvents_HotspotSelectedEventHandler)System.Delegate.Remove(comparand, value);
				    // CompareExchange compares by reference, so the loop test does too. Delegate
				    // == compares invocation lists by value and would accept a different but equal
				    // chain as a match.
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_HotspotSelectedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
	    }

	    /// <summary>
	    /// Backed by _IAugaEvents_CameraClickedEvent_event and invoked by RaiseOnCameraClicked.
	    /// Handlers run in the order they were added, on whichever thread calls that method.
	    /// </summary>
	    public event _IAugaEvents_CameraClickedEventHandler CameraClicked
        {
		    add
            {
			    _IAugaEvents_CameraClickedEventHandler handler = _IAugaEvents_CameraClickedEvent_event;
			    _IAugaEvents_CameraClickedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    // The cast back to the handler type always succeeds, because Combine of two
				    // delegates of one type yields that type, and a null result casts to null.
				    _IAugaEvents_CameraClickedEventHandler updated = (_IAugaEvents_CameraClickedEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_CameraClickedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_CameraClickedEventHandler handler = _IAugaEvents_CameraClickedEvent_event;
			    _IAugaEvents_CameraClickedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_CameraClickedEventHandler updated = (_IAugaEvents_CameraClickedEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_CameraClickedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_ZoomRectangleEvent_event and invoked by RaiseOnZoomRectangle. An
	    /// exception thrown by one subscriber stops the later ones and propagates to the raiser.
	    /// </summary>
	    public event _IAugaEvents_ZoomRectangleEventHandler ZoomRectangle
        {
		    add
            {
			    _IAugaEvents_ZoomRectangleEventHandler handler = _IAugaEvents_ZoomRectangleEvent_event;
			    _IAugaEvents_ZoomRectangleEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_ZoomRectangleEventHandler updated = (_IAugaEvents_ZoomRectangleEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_ZoomRectangleEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    // Unsubscribing while a raise is running does not change that raise. The running
		    // invocation holds the old immutable chain, and only the field is replaced.
		    remove
            {
			    _IAugaEvents_ZoomRectangleEventHandler handler = _IAugaEvents_ZoomRectangleEvent_event;
			    _IAugaEvents_ZoomRectangleEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_ZoomRectangleEventHandler updated = (_IAugaEvents_ZoomRectangleEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_ZoomRectangleEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_TriggerSelectedEvent_event and invoked by RaiseOnTriggerSelected.
	    /// Like every accessor here, it never touches ocx, so it works whether or not the control
	    /// exists.
	    /// </summary>
	    public event _IAugaEvents_TriggerSelectedEventHandler TriggerSelected
        {
		    add
            {
			    _IAugaEvents_TriggerSelectedEventHandler handler = _IAugaEvents_TriggerSelectedEvent_event;
			    _IAugaEvents_TriggerSelectedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_TriggerSelectedEventHandler updated = (_IAugaEvents_TriggerSelectedEventHandler)System.Delegate.Combine(comparand, value);
				    // Under contention the loop can run several times, but only one
				    // compare-exchange per call succeeds, so the handler is added exactly once.
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_TriggerSelectedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_TriggerSelectedEventHandler handler = _IAugaEvents_TriggerSelectedEvent_event;
			    _IAugaEvents_TriggerSelectedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_TriggerSelectedEventHandler updated = (_IAugaEvents_TriggerSelectedEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_TriggerSelectedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_NewLayoutEvent_event and invoked by RaiseOnNewLayout, using the
	    /// same compare-and-swap add and remove as the other events.
	    /// </summary>
	    public event _IAugaEvents_NewLayoutEventHandler NewLayout
        {
		    add
            {
			    _IAugaEvents_NewLayoutEventHandler handler = _IAugaEvents_NewLayoutEvent_event;
			    _IAugaEvents_NewLayoutEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_NewLayoutEventHandler updated = (_IAugaEvents_NewLayoutEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_NewLayoutEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_NewLayoutEventHandler handler = _IAugaEvents_NewLayoutEvent_event;
			    _IAugaEvents_NewLayoutEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_NewLayoutEventHandler updated = (_IAugaEvents_NewLayoutEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_NewLayoutEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_PrepareExportEvent_event and invoked by RaiseOnPrepareExport.
	    /// Subscribers receive the sender and the event object that the raise method is given.
	    /// </summary>
	    public event _IAugaEvents_PrepareExportEventHandler PrepareExport
        {
		    add
            {
			    _IAugaEvents_PrepareExportEventHandler handler = _IAugaEvents_PrepareExportEvent_event;
			    _IAugaEvents_PrepareExportEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_PrepareExportEventHandler updated = (_IAugaEvents_PrepareExportEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_PrepareExportEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_PrepareExportEventHandler handler = _IAugaEvents_PrepareExportEvent_event;
			    _IAugaEvents_PrepareExportEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_PrepareExportEventHandler updated = (_IAugaEvents_PrepareExportEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_PrepareExportEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_SoftButtonPushedEvent_event and invoked by
	    /// RaiseOnSoftButtonPushed.
	    /// </summary>
	    public event _IAugaEvents_SoftButtonPushedEventHandler SoftButtonPushed
        {
		    add
            {
			    _IAugaEvents_SoftButtonPushedEventHandler handler = _IAugaEvents_SoftButtonPushedEvent_event;
			    _IAugaEvents_SoftButtonPushedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_SoftButtonPushedEventHandler updated = (_IAugaEvents_SoftButtonPushedEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_SoftButtonPushedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_SoftButtonPushedEventHandler handler = _IAugaEvents_SoftButtonPushedEvent_event;
			    _IAugaEvents_SoftButtonPushedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_SoftButtonPushedEventHandler updated = (_IAugaEvents_SoftButtonPushedEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_SoftButtonPushedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_SetMasterStreamEvent_event and invoked by
	    /// RaiseOnRMon_SetMasterStream. Each RMon_ event that follows keeps its own field, so
	    /// subscribing to one has no effect on the others.
	    /// </summary>
	    public event _IAugaEvents_RMon_SetMasterStreamEventHandler RMon_SetMasterStream
        {
		    add
            {
			    _IAugaEvents_RMon_SetMasterStreamEventHandler handler = _IAugaEvents_RMon_SetMasterStreamEvent_event;
			    _IAugaEvents_RMon_SetMasterStreamEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_SetMasterStreamEventHandler updated = (_IAugaEvents_RMon_SetMasterStreamEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_SetMasterStreamEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_SetMasterStreamEventHandler handler = _IAugaEvents_RMon_SetMasterStreamEvent_event;
			    _IAugaEvents_RMon_SetMasterStreamEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_SetMasterStreamEventHandler updated = (_IAugaEvents_RMon_SetMasterStreamEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_SetMasterStreamEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_LockPanelEvent_event and invoked by RaiseOnRMon_LockPanel.
	    /// </summary>
	    public event _IAugaEvents_RMon_LockPanelEventHandler RMon_LockPanel
        {
		    add
            {
			    _IAugaEvents_RMon_LockPanelEventHandler handler = _IAugaEvents_RMon_LockPanelEvent_event;
			    _IAugaEvents_RMon_LockPanelEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_LockPanelEventHandler updated = (_IAugaEvents_RMon_LockPanelEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_LockPanelEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_LockPanelEventHandler handler = _IAugaEvents_RMon_LockPanelEvent_event;
			    _IAugaEvents_RMon_LockPanelEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_LockPanelEventHandler updated = (_IAugaEvents_RMon_LockPanelEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_LockPanelEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_UnlockPanelEvent_event and invoked by
	    /// RaiseOnRMon_UnlockPanel. It is a separate chain from RMon_LockPanel, so a handler must
	    /// subscribe to each event it wants.
	    /// </summary>
	    public event _IAugaEvents_RMon_UnlockPanelEventHandler RMon_UnlockPanel
        {
		    add
            {
			    _IAugaEvents_RMon_UnlockPanelEventHandler handler = _IAugaEvents_RMon_UnlockPanelEvent_event;
			    _IAugaEvents_RMon_UnlockPanelEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_UnlockPanelEventHandler updated = (_IAugaEvents_RMon_UnlockPanelEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_UnlockPanelEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_UnlockPanelEventHandler handler = _IAugaEvents_RMon_UnlockPanelEvent_event;
			    _IAugaEvents_RMon_UnlockPanelEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_UnlockPanelEventHandler updated = (_IAugaEvents_RMon_UnlockPanelEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_UnlockPanelEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_SetSourceEvent_event and invoked by RaiseOnRMon_SetSource.
	    /// </summary>
	    public event _IAugaEvents_RMon_SetSourceEventHandler RMon_SetSource
        {
		    add
            {
			    _IAugaEvents_RMon_SetSourceEventHandler handler = _IAugaEvents_RMon_SetSourceEvent_event;
			    _IAugaEvents_RMon_SetSourceEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_SetSourceEventHandler updated = (_IAugaEvents_RMon_SetSourceEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_SetSourceEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_SetSourceEventHandler handler = _IAugaEvents_RMon_SetSourceEvent_event;
			    _IAugaEvents_RMon_SetSourceEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_SetSourceEventHandler updated = (_IAugaEvents_RMon_SetSourceEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_SetSourceEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_SetZoomEvent_event and invoked by RaiseOnRMon_SetZoom.
	    /// </summary>
	    public event _IAugaEvents_RMon_SetZoomEventHandler RMon_SetZoom
        {
		    add
            {
			    _IAugaEvents_RMon_SetZoomEventHandler handler = _IAugaEvents_RMon_SetZoomEvent_event;
			    _IAugaEvents_RMon_SetZoomEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_SetZoomEventHandler updated = (_IAugaEvents_RMon_SetZoomEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_SetZoomEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_SetZoomEventHandler handler = _IAugaEvents_RMon_SetZoomEvent_event;
			    _IAugaEvents_RMon_SetZoomEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_SetZoomEventHandler updated = (_IAugaEvents_RMon_SetZoomEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_SetZoomEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_LiveEvent_event and invoked by RaiseOnRMon_Live.
	    /// </summary>
	    public event _IAugaEvents_RMon_LiveEventHandler RMon_Live
        {
		    add
            {
			    _IAugaEvents_RMon_LiveEventHandler handler = _IAugaEvents_RMon_LiveEvent_event;
			    _IAugaEvents_RMon_LiveEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_LiveEventHandler updated = (_IAugaEvents_RMon_LiveEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_LiveEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_LiveEventHandler handler = _IAugaEvents_RMon_LiveEvent_event;
			    _IAugaEvents_RMon_LiveEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_LiveEventHandler updated = (_IAugaEvents_RMon_LiveEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_LiveEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_PauseEvent_event and invoked by RaiseOnRMon_Pause.
	    /// </summary>
	    public event _IAugaEvents_RMon_PauseEventHandler RMon_Pause
        {
		    add
            {
			    _IAugaEvents_RMon_PauseEventHandler handler = _IAugaEvents_RMon_PauseEvent_event;
			    _IAugaEvents_RMon_PauseEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_PauseEventHandler updated = (_IAugaEvents_RMon_PauseEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_PauseEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_PauseEventHandler handler = _IAugaEvents_RMon_PauseEvent_event;
			    _IAugaEvents_RMon_PauseEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_PauseEventHandler updated = (_IAugaEvents_RMon_PauseEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_PauseEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_PrevEvent_event and invoked by RaiseOnRMon_Prev.
	    /// </summary>
	    public event _IAugaEvents_RMon_PrevEventHandler RMon_Prev
        {
		    add
            {
			    _IAugaEvents_RMon_PrevEventHandler handler = _IAugaEvents_RMon_PrevEvent_event;
			    _IAugaEvents_RMon_PrevEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_PrevEventHandler updated = (_IAugaEvents_RMon_PrevEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_PrevEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_PrevEventHandler handler = _IAugaEvents_RMon_PrevEvent_event;
			    _IAugaEvents_RMon_PrevEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_PrevEventHandler updated = (_IAugaEvents_RMon_PrevEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_PrevEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_NextEvent_event and invoked by RaiseOnRMon_Next.
	    /// </summary>
	    public event _IAugaEvents_RMon_NextEventHandler RMon_Next
        {
		    add
            {
			    _IAugaEvents_RMon_NextEventHandler handler = _IAugaEvents_RMon_NextEvent_event;
			    _IAugaEvents_RMon_NextEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_NextEventHandler updated = (_IAugaEvents_RMon_NextEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_NextEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_NextEventHandler handler = _IAugaEvents_RMon_NextEvent_event;
			    _IAugaEvents_RMon_NextEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_NextEventHandler updated = (_IAugaEvents_RMon_NextEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_NextEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_PlaybackEvent_event and invoked by RaiseOnRMon_Playback.
	    /// </summary>
	    public event _IAugaEvents_RMon_PlaybackEventHandler RMon_Playback
        {
		    add
            {
			    _IAugaEvents_RMon_PlaybackEventHandler handler = _IAugaEvents_RMon_PlaybackEvent_event;
			    _IAugaEvents_RMon_PlaybackEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_PlaybackEventHandler updated = (_IAugaEvents_RMon_PlaybackEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_PlaybackEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_PlaybackEventHandler handler = _IAugaEvents_RMon_PlaybackEvent_event;
			    _IAugaEvents_RMon_PlaybackEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_PlaybackEventHandler updated = (_IAugaEvents_RMon_PlaybackEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_PlaybackEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_SetLayoutEvent_event and invoked by RaiseOnRMon_SetLayout.
	    /// It is distinct from NewLayout, which has its own field and raise method.
	    /// </summary>
	    public event _IAugaEvents_RMon_SetLayoutEventHandler RMon_SetLayout
        {
		    add
            {
			    _IAugaEvents_RMon_SetLayoutEventHandler handler = _IAugaEvents_RMon_SetLayoutEvent_event;
			    _IAugaEvents_RMon_SetLayoutEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_SetLayoutEventHandler updated = (_IAugaEvents_RMon_SetLayoutEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_SetLayoutEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_SetLayoutEventHandler handler = _IAugaEvents_RMon_SetLayoutEvent_event;
			    _IAugaEvents_RMon_SetLayoutEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_SetLayoutEventHandler updated = (_IAugaEvents_RMon_SetLayoutEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_SetLayoutEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_NextSeqEvent_event and invoked by RaiseOnRMon_NextSeq.
	    /// </summary>
	    public event _IAugaEvents_RMon_NextSeqEventHandler RMon_NextSeq
        {
		    add
            {
			    _IAugaEvents_RMon_NextSeqEventHandler handler = _IAugaEvents_RMon_NextSeqEvent_event;
			    _IAugaEvents_RMon_NextSeqEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_NextSeqEventHandler updated = (_IAugaEvents_RMon_NextSeqEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_NextSeqEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_NextSeqEventHandler handler = _IAugaEvents_RMon_NextSeqEvent_event;
			    _IAugaEvents_RMon_NextSeqEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_NextSeqEventHandler updated = (_IAugaEvents_RMon_NextSeqEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_NextSeqEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_RMon_PrevSeqEvent_event and invoked by RaiseOnRMon_PrevSeq.
	    /// </summary>
	    public event _IAugaEvents_RMon_PrevSeqEventHandler RMon_PrevSeq
        {
		    add
            {
			    _IAugaEvents_RMon_PrevSeqEventHandler handler = _IAugaEvents_RMon_PrevSeqEvent_event;
			    _IAugaEvents_RMon_PrevSeqEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_PrevSeqEventHandler updated = (_IAugaEvents_RMon_PrevSeqEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_PrevSeqEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_RMon_PrevSeqEventHandler handler = _IAugaEvents_RMon_PrevSeqEvent_event;
			    _IAugaEvents_RMon_PrevSeqEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_RMon_PrevSeqEventHandler updated = (_IAugaEvents_RMon_PrevSeqEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_RMon_PrevSeqEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_NeedAlertListEvent_event and invoked by RaiseOnNeedAlertList.
	    /// AddAlertNode and AddAlertTime are the methods that send alert data to the control.
	    /// </summary>
	    public event _IAugaEvents_NeedAlertListEventHandler NeedAlertList
        {
		    add
            {
			    _IAugaEvents_NeedAlertListEventHandler handler = _IAugaEvents_NeedAlertListEvent_event;
			    _IAugaEvents_NeedAlertListEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_NeedAlertListEventHandler updated = (_IAugaEvents_NeedAlertListEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_NeedAlertListEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_NeedAlertListEventHandler handler = _IAugaEvents_NeedAlertListEvent_event;
			    _IAugaEvents_NeedAlertListEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_NeedAlertListEventHandler updated = (_IAugaEvents_NeedAlertListEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_NeedAlertListEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_PolygonCreatedEvent_event and invoked by RaiseOnPolygonCreated.
	    /// </summary>
	    public event _IAugaEvents_PolygonCreatedEventHandler PolygonCreated
        {
		    add
            {
			    _IAugaEvents_PolygonCreatedEventHandler handler = _IAugaEvents_PolygonCreatedEvent_event;
			    _IAugaEvents_PolygonCreatedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_PolygonCreatedEventHandler updated = (_IAugaEvents_PolygonCreatedEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_PolygonCreatedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_PolygonCreatedEventHandler handler = _IAugaEvents_PolygonCreatedEvent_event;
			    _IAugaEvents_PolygonCreatedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_PolygonCreatedEventHandler updated = (_IAugaEvents_PolygonCreatedEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_PolygonCreatedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_ShowPolygonConfigEvent_event and invoked by
	    /// RaiseOnShowPolygonConfig.
	    /// </summary>
	    public event _IAugaEvents_ShowPolygonConfigEventHandler ShowPolygonConfig
        {
		    add
            {
			    _IAugaEvents_ShowPolygonConfigEventHandler handler = _IAugaEvents_ShowPolygonConfigEvent_event;
			    _IAugaEvents_ShowPolygonConfigEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_ShowPolygonConfigEventHandler updated = (_IAugaEvents_ShowPolygonConfigEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_ShowPolygonConfigEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_ShowPolygonConfigEventHandler handler = _IAugaEvents_ShowPolygonConfigEvent_event;
			    _IAugaEvents_ShowPolygonConfigEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_ShowPolygonConfigEventHandler updated = (_IAugaEvents_ShowPolygonConfigEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_ShowPolygonConfigEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_BookmarkBrowserReadyEvent_event and invoked by
	    /// RaiseOnBookmarkBrowserReady.
	    /// </summary>
	    public event _IAugaEvents_BookmarkBrowserReadyEventHandler BookmarkBrowserReady
        {
		    add
            {
			    _IAugaEvents_BookmarkBrowserReadyEventHandler handler = _IAugaEvents_BookmarkBrowserReadyEvent_event;
			    _IAugaEvents_BookmarkBrowserReadyEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_BookmarkBrowserReadyEventHandler updated = (_IAugaEvents_BookmarkBrowserReadyEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_BookmarkBrowserReadyEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_BookmarkBrowserReadyEventHandler handler = _IAugaEvents_BookmarkBrowserReadyEvent_event;
			    _IAugaEvents_BookmarkBrowserReadyEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_BookmarkBrowserReadyEventHandler updated = (_IAugaEvents_BookmarkBrowserReadyEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_BookmarkBrowserReadyEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_BrowseModeEnteredEvent_event and invoked by
	    /// RaiseOnBrowseModeEntered. This class keeps no browse flag of its own;
	    /// GetCurrentlyBrowsing asks the control.
	    /// </summary>
	    public event _IAugaEvents_BrowseModeEnteredEventHandler BrowseModeEntered
        {
		    add
            {
			    _IAugaEvents_BrowseModeEnteredEventHandler handler = _IAugaEvents_BrowseModeEnteredEvent_event;
			    _IAugaEvents_BrowseModeEnteredEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_BrowseModeEnteredEventHandler updated = (_IAugaEvents_BrowseModeEnteredEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_BrowseModeEnteredEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
		    remove
            {
			    _IAugaEvents_BrowseModeEnteredEventHandler handler = _IAugaEvents_BrowseModeEnteredEvent_event;
			    _IAugaEvents_BrowseModeEnteredEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_BrowseModeEnteredEventHandler updated = (_IAugaEvents_BrowseModeEnteredEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_BrowseModeEnteredEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
		    }
        }

	    /// <summary>
	    /// Backed by _IAugaEvents_MouseClickedEvent_event and invoked by RaiseOnMouseClicked.
	    /// HandleMouseEvents is a separate call that passes an int flag to the control.
	    /// </summary>
	    public event _IAugaEvents_MouseClickedEventHandler MouseClicked
        {
		    add
            {
			    _IAugaEvents_MouseClickedEventHandler handler = _IAugaEvents_MouseClickedEvent_event;
			    _IAugaEvents_MouseClickedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_MouseClickedEventHandler updated = (_IAugaEvents_MouseClickedEventHandler)System.Delegate.Combine(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_MouseClickedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
            remove
            {
			    _IAugaEvents_MouseClickedEventHandler handler = _IAugaEvents_MouseClickedEvent_event;
			    _IAugaEvents_MouseClickedEventHandler comparand;
			    do
                {
				    comparand = handler;
				    _IAugaEvents_MouseClickedEventHandler updated = (_IAugaEvents_MouseClickedEventHandler)System.Delegate.Remove(comparand, value);
				    handler = System.Threading.Interlocked.CompareExchange(ref _IAugaEvents_MouseClickedEvent_event, updated, comparand);
                }
			    while (!ReferenceEquals(handler, comparand));
            }
        }

	    /// <summary>
	    /// The pattern for every method from here on: check ocx, throw with the method's own name
	    /// and the MethodInvoke kind, then make one call into the control. This one returns the
	    /// control's string for mapID unchanged.
	    /// </summary>
	    public virtual string GetMapLocation(string mapID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetMapLocation", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    return ocx.GetMapLocation(mapID);
        }

	    /// <summary>
	    /// Sends the definition string for mapID. GetMapDefinition and DeleteMapDefinition address
	    /// the same ID, and this class keeps no copy, so reading the definition back always goes to
	    /// the control.
	    /// </summary>
	    public virtual void SetMapDefinition(string mapID, string mapDefinition)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetMapDefinition", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetMapDefinition(mapID, mapDefinition);
        }

	    /// <summary>
	    /// The bookmark list goes over as one string. This class neither parses nor validates it,
	    /// so any complaint about its content comes from the control.
	    /// </summary>
	    public virtual void SetBookmarkList(string bookmarkListXML)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetBookmarkList", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
            ocx.SetBookmarkList(bookmarkListXML);
        }

	    /// <summary>
	    /// Forwards the integer ID, label and action definition in the order they arrive; no
	    /// mapping or lookup happens here.
	    /// </summary>
	    public virtual void SetPersistentMapAction(int ID, string label, string actionDefinition)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetPersistentMapAction", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetPersistentMapAction(ID, label, actionDefinition);
        }

	    /// <summary>
	    /// Takes the callback address and handle as 32-bit unsigned values and returns a uint
	    /// stream identifier, the same type StopStreamingToProcessor takes.
	    /// StartStreamingToProcessorCallback2 is the ulong counterpart.
	    /// </summary>
	    public virtual uint StartStreamingToProcessorCallback(uint callBackAddress, string videoUrl, uint callbackHandle, int maxWidth, int maxHeight, int pixelFormat)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartStreamingToProcessorCallback", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    return ocx.StartStreamingToProcessorCallback(callBackAddress, videoUrl, callbackHandle, maxWidth, maxHeight, pixelFormat);
        }

	    /// <summary>
	    /// Also returns a uint stream identifier, but takes a filename string where the callback
	    /// variant takes an address and size limits.
	    /// </summary>
	    public virtual uint StartStreamingToProcessor(string filename, string videoUrl, uint callbackHandle)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartStreamingToProcessor", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    return ocx.StartStreamingToProcessor(filename, videoUrl, callbackHandle);
        }

	    /// <summary>
	    /// Takes a uint stream ID of the kind the 32-bit start methods return. The ulong IDs from
	    /// StartStreamingToProcessorCallback2 match StopStreamingToProcessor2's parameter type
	    /// instead.
	    /// </summary>
	    public virtual void StopStreamingToProcessor(uint streamID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StopStreamingToProcessor", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.StopStreamingToProcessor(streamID);
        }

	    /// <summary>
	    /// Returns the control's current string for mapID. Nothing is cached here, so the result
	    /// reflects the control's state at the moment of the call.
	    /// </summary>
	    public virtual string GetMapDefinition(string mapID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetMapDefinition", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    return ocx.GetMapDefinition(mapID);
        }

	    /// <summary>
	    /// Only forwards the delete. This class holds no map state, so nothing else needs clearing
	    /// alongside it.
	    /// </summary>
	    public virtual void DeleteMapDefinition(string mapID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("DeleteMapDefinition", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.DeleteMapDefinition(mapID);
        }

	    /// <summary>
	    /// Counterpart of GetMapLocation. Both take the same mapID, and the location string is
	    /// passed through without interpretation.
	    /// </summary>
	    public virtual void SetMapLocation(string mapID, string mapLocation)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetMapLocation", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetMapLocation(mapID, mapLocation);
        }

	    /// <summary>
	    /// Passes the event list as a single string. This class keeps no list, so it merges nothing
	    /// with any earlier call.
	    /// </summary>
	    public virtual void SetEventList(string eventListXML)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetEventList", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetEventList(eventListXML);
        }

	    /// <summary>
	    /// Forwards the seven arguments in their declared order. bEnabled and serverCnt are plain
	    /// ints, so no bool conversion or count check happens before they reach the control.
	    /// </summary>
	    public virtual void SetSynopsisServers(int bEnabled, string lServer, string ip, int port, string user, string pwd, int serverCnt)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetSynopsisServers", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetSynopsisServers(bEnabled, lServer, ip, port, user, pwd, serverCnt);
        }

	    /// <summary>
	    /// All five arguments are ints, forwarded as given. VideoHookPTZCommand has the same shape
	    /// with a uint first argument, and VideoHookPTZCommand2 with a ulong one.
	    /// </summary>
	    public virtual void PTZCommand(int viewport, int command, int value1, int value2, int value3)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("PTZCommand", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.PTZCommand(viewport, command, value1, value2, value3);
        }

	    /// <summary>
	    /// Takes no arguments. AddExternalRecipient adds entries, and this class tracks none of
	    /// them, so any clearing happens inside the control.
	    /// </summary>
	    public virtual void ClearExternalRecipients()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ClearExternalRecipients", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ClearExternalRecipients();
        }

	    /// <summary>
	    /// Forwards lServer unchanged. SetSynopsisServers also takes a parameter named lServer.
	    /// </summary>
	    public virtual void DeleteSynopsisCams(string lServer)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("DeleteSynopsisCams", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.DeleteSynopsisCams(lServer);
        }

	    /// <summary>
	    /// camera, URL and the int b go to the control unchanged. This class records no audio state
	    /// for any camera.
	    /// </summary>
	    public virtual void ToggleCameraAudio(string camera, string URL, int b)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ToggleCameraAudio", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.ToggleCameraAudio(camera, URL, b);
        }

	    /// <summary>
	    /// bEnabled is an int, not a bool, so the caller passes whatever integer the control
	    /// expects; nothing here maps true or false.
	    /// </summary>
	    public virtual void HandleMouseEvents(int bEnabled)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("HandleMouseEvents", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.HandleMouseEvents(bEnabled);
        }

	    /// <summary>
	    /// Takes no arguments. This class records no browse state, so EnterBrowseMode,
	    /// ExitBrowseMode and GetCurrentlyBrowsing all depend on the control alone.
	    /// </summary>
	    public virtual void ExitBrowseMode()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ExitBrowseMode", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.ExitBrowseMode();
        }

	    /// <summary>
	    /// The answer comes back through a ref int rather than a return value. The caller's
	    /// variable must be definitely assigned before the call, and afterwards it holds whatever
	    /// the control left in it.
	    /// </summary>
	    public virtual void GetCurrentlyBrowsing(ref int bBrowsing)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetCurrentlyBrowsing", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.GetCurrentlyBrowsing(ref bBrowsing);
        }

	    /// <summary>
	    /// The start and stop instants are each split into seven shorts, year through millisecond,
	    /// and named as UTC. No DateTime conversion or start-before-stop check happens here. The
	    /// parameters are the same as StartDBExport's, but this method returns a uint from the
	    /// control.
	    /// </summary>
	    public virtual uint DoDBExport(string cameraURL, string metaDataURL, string outputPath, short startYearUTC, short startMonthUTC, short startDayUTC, short startHourUTC, 
            short startMinuteUTC, short startSecondUTC, short startMilisecondUTC, short stopYearUTC, short stopMonthUTC, short stopDayUTC, short stopHourUTC, short stopMinuteUTC,
            short stopSecondUTC, short stopMilisecondUTC, string password, short encryptData)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("DoDBExport", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.DoDBExport(cameraURL, metaDataURL, outputPath, startYearUTC, startMonthUTC, startDayUTC, startHourUTC, startMinuteUTC, startSecondUTC,
                startMilisecondUTC , stopYearUTC, stopMonthUTC, stopDayUTC, stopHourUTC, stopMinuteUTC, stopSecondUTC, stopMilisecondUTC, password, encryptData);
        }

	    /// <summary>
	    /// Reports through a ref int, like GetCurrentlyBrowsing; assign the variable before passing
	    /// it in.
	    /// </summary>
	    public virtual void GetDBPwdErrorCode(ref int error)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetDBPwdErrorCode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.GetDBPwdErrorCode(ref error);
        }

	    /// <summary>
	    /// Takes no arguments; any layout history is held by the control, because this class stores
	    /// none.
	    /// </summary>
	    public virtual void RestorePrevLayout()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("RestorePrevLayout", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.RestorePrevLayout();
        }

	    /// <summary>
	    /// The target time arrives as seven shorts, followed by the int timeoutMS and the short
	    /// bias. Goto takes the same date parts without those last two.
	    /// </summary>
	    public virtual void SyncGoto(int ID, short year, short month, short day, short hour, short minute, short second, short millisecond, int timeoutMS, short bias)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SyncGoto", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SyncGoto(ID, year, month, day, hour, minute, second, millisecond, timeoutMS, bias);
        }

	    /// <summary>
	    /// Uses the same date-part layout as SyncGoto, keyed by URL instead of an int ID, and
	    /// returns the control's string instead of nothing.
	    /// </summary>
	    public virtual string ProbeFrameTime(string URL, short year, short month, short day, short hour, short minute, short second, short millisecond, int timeoutMS)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ProbeFrameTime", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.ProbeFrameTime(URL, year, month, day, hour, minute, second, millisecond, timeoutMS);
        }

	    /// <summary>
	    /// bsEntry goes to the control as a single string, unparsed.
	    /// </summary>
	    public virtual void StartBookmarkEntry(string bsEntry)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartBookmarkEntry", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.StartBookmarkEntry(bsEntry);
        }

	    /// <summary>
	    /// The flag is an int. Whether nonzero values other than one mean anything is up to the
	    /// control, because nothing here normalises the value.
	    /// </summary>
	    public virtual void EnableDateTimeOverlay(int bEnabled)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("EnableDateTimeOverlay", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.EnableDateTimeOverlay(bEnabled);
        }

	    /// <summary>
	    /// Takes no arguments, so this call only signals the control and carries no data from the
	    /// .NET side.
	    /// </summary>
	    public virtual void SetVIRules()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetVIRules", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetVIRules();
        }

	    /// <summary>
	    /// Another argument-free call, forwarded as is.
	    /// </summary>
	    public virtual void SetOverlay()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetOverlay", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetOverlay();
        }

	    /// <summary>
	    /// Int flag forwarded unchanged, the same way as EnableDateTimeOverlay and
	    /// SetH264FrameSkip.
	    /// </summary>
	    public virtual void SetFastBrowseMode(int bEnabled)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetFastBrowseMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetFastBrowseMode(bEnabled);
        }

	    /// <summary>
	    /// iCamera is typed object and is passed to the interop layer as given; this class does not
	    /// check its runtime type, and cameraGuid is forwarded without parsing.
	    /// </summary>
	    public virtual void SetCameraIDispatch(string cameraGuid, object iCamera)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetCameraIDispatch", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetCameraIDispatch(cameraGuid, iCamera);
        }

	    /// <summary>
	    /// Int flag forwarded unchanged.
	    /// </summary>
	    public virtual void SetH264FrameSkip(int bEnabled)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetH264FrameSkip", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetH264FrameSkip(bEnabled);
        }

	    /// <summary>
	    /// Returns the control's int for viewportID. This class defines no names for its values, so
	    /// callers compare raw integers.
	    /// </summary>
	    public virtual int GetViewportPlayState(int viewportID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetViewportPlayState", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    return ocx.GetViewportPlayState(viewportID);
        }

	    /// <summary>
	    /// Same time layout and password and encryptData arguments as DoDBExport, with audioURL
	    /// after metaDataURL. It returns nothing, so the caller gets no identifier from this call.
	    /// </summary>
	    public virtual void StartDBExportWithAudio(string cameraURL, string metaDataURL, string audioURL, string outputPath, short startYearUTC, short startMonthUTC, short startDayUTC, 
            short startHourUTC, short startMinuteUTC, short startSecondUTC, short startMilisecondUTC, short stopYearUTC, short stopMonthUTC, short stopDayUTC, short stopHourUTC, 
            short stopMinuteUTC, short stopSecondUTC, short stopMilisecondUTC, string password, short encryptData)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartDBExportWithAudio", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.StartDBExportWithAudio(cameraURL, metaDataURL, audioURL, outputPath, startYearUTC, startMonthUTC, startDayUTC, startHourUTC, startMinuteUTC, startSecondUTC, 
                startMilisecondUTC, stopYearUTC, stopMonthUTC, stopDayUTC, stopHourUTC, stopMinuteUTC, stopSecondUTC, stopMilisecondUTC, password, encryptData);
        }

	    /// <summary>
	    /// The float goes to the control unchanged; no clamping to any range happens here.
	    /// </summary>
	    public virtual void SetJoystickDeadZone(float fJoystickDeadZone)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetJoystickDeadZone", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetJoystickDeadZone(fJoystickDeadZone);
        }

	    /// <summary>
	    /// Binds commandId to two key codes in one call. Nothing here checks for a repeated
	    /// commandId or key pair.
	    /// </summary>
	    public virtual void SetKeyboardShortcut(int commandId, int keyCodeOne, int keyCodeTwo)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetKeyboardShortcut", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetKeyboardShortcut(commandId, keyCodeOne, keyCodeTwo);
        }

	    /// <summary>
	    /// Convenience overload that calls the control with bIsOverlappingStation fixed at 0. For
	    /// example, AddRemoteMonitorStation(1, "S", 10, 20) makes the same control call as
	    /// AddRemoteMonitorStation(1, "S", 10, 20, 0). It calls ocx directly rather than the
	    /// five-argument overload, so overriding that overload in a subclass does not change this
	    /// one.
	    /// </summary>
	    public virtual void AddRemoteMonitorStation(int siteID, string sStationID, int offsetX, int offsetY)
        {
		    if ((ocx == null))
            {
			    // Both overloads report the same name in the exception, so the message does not
			    // say which overload was called.
			    throw new AxHost.InvalidActiveXStateException("AddRemoteMonitorStation", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.AddRemoteMonitorStation(siteID, sStationID, offsetX, offsetY, 0);
        }

	    /// <summary>
	    /// Full form that forwards the caller's bIsOverlappingStation as given.
	    /// </summary>
	    public virtual void AddRemoteMonitorStation(int siteID, string sStationID, int offsetX, int offsetY, int bIsOverlappingStation)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddRemoteMonitorStation", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.AddRemoteMonitorStation(siteID, sStationID, offsetX, offsetY, bIsOverlappingStation);
        }

	    /// <summary>
	    /// left, top, width and height are ints forwarded in that order. No check for negative or
	    /// zero sizes happens here.
	    /// </summary>
	    public virtual void AddRemoteMonitorPanel(int siteID, string sStationID, int iPanelID, int left, int top, int width, int height)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddRemoteMonitorPanel", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AddRemoteMonitorPanel(siteID, sStationID, iPanelID, left, top, width, height);
        }

	    /// <summary>
	    /// Identifies the station by the same siteID and sStationID pair that
	    /// AddRemoteMonitorStation takes.
	    /// </summary>
	    public virtual void RemoveRemoteMonitorStation(int siteID, string sStationID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("RemoveRemoteMonitorStation", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.RemoveRemoteMonitorStation(siteID, sStationID);
        }

	    /// <summary>
	    /// viewport is a uint here, unlike the int in PTZCommand. Callers holding an int must
	    /// convert it, and a negative int does not carry over as a negative number.
	    /// </summary>
	    public virtual void VideoHookPTZCommand(uint viewport, int command, int value1, int value2, int value3)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("VideoHookPTZCommand", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.VideoHookPTZCommand(viewport, command, value1, value2, value3);
        }

	    /// <summary>
	    /// hookID is a uint, as in the other VideoHook methods without the 2 suffix; mode is
	    /// forwarded raw.
	    /// </summary>
	    public virtual void VideoHookMode(uint hookID, int mode)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("VideoHookMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.VideoHookMode(hookID, mode);
        }

	    /// <summary>
	    /// The target time is split into shorts like Goto, plus a trailing short playbackHint
	    /// forwarded unchanged.
	    /// </summary>
	    public virtual void VideoHookGoto(uint hookID, short year, short month, short day, short hour, short minute, short second, short millisecond, short playbackHint)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("VideoHookGoto", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.VideoHookGoto(hookID, year, month, day, hour, minute, second, millisecond, playbackHint);
        }

	    /// <summary>
	    /// direction is a raw int; no sign or range rule is enforced on this side.
	    /// </summary>
	    public virtual void VideoHookStep(uint hookID, int direction)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("VideoHookStep", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.VideoHookStep(hookID, direction);
        }

	    /// <summary>
	    /// Both strings go to the control unparsed.
	    /// </summary>
	    public virtual void SyncViewsForMap(string mapID, string viewDesc)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SyncViewsForMap", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SyncViewsForMap(mapID, viewDesc);
        }

	    /// <summary>
	    /// The path and itemGuid strings are forwarded unchanged; no path check or GUID parse
	    /// happens here.
	    /// </summary>
	    public virtual void SetExportPathGuid(string path, string itemGuid)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetExportPathGuid", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetExportPathGuid(path, itemGuid);
        }

	    /// <summary>
	    /// Maps buttonNo to commandId in the control; this class keeps no table of the mappings.
	    /// </summary>
	    public virtual void SetJoystickShortcut(int buttonNo, int commandId)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetJoystickShortcut", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetJoystickShortcut(buttonNo, commandId);
        }

	    /// <summary>
	    /// bSet is an int flag forwarded as given.
	    /// </summary>
	    public virtual void SetJoystickCommandsEnabled(int bSet)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetJoystickCommandsEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetJoystickCommandsEnabled(bSet);
        }

	    /// <summary>
	    /// Takes no arguments and forwards the call; this class holds no joystick commands to
	    /// clear.
	    /// </summary>
	    public virtual void ClearJoystickCommands()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ClearJoystickCommands", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.ClearJoystickCommands();
        }

	    /// <summary>
	    /// Takes no arguments and forwards the call; the shortcuts set through SetKeyboardShortcut
	    /// are held by the control, not here.
	    /// </summary>
	    public virtual void ClearShortcutCommands()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ClearShortcutCommands", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.ClearShortcutCommands();
        }

	    /// <summary>
	    /// Same shape as DoDBExport with audioURL as the first argument, and it returns the
	    /// control's uint.
	    /// </summary>
	    public virtual uint DoAudioExport(string audioURL, string metaDataURL, string outputPath, short startYearUTC, short startMonthUTC, short startDayUTC, short startHourUTC,
            short startMinuteUTC, short startSecondUTC, short startMilisecondUTC, short stopYearUTC, short stopMonthUTC, short stopDayUTC, short stopHourUTC, short stopMinuteUTC, 
            short stopSecondUTC, short stopMilisecondUTC, string password, short encryptData)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("DoAudioExport", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.DoAudioExport(audioURL, metaDataURL, outputPath, startYearUTC, startMonthUTC, startDayUTC, startHourUTC, startMinuteUTC, startSecondUTC, 
                startMilisecondUTC, stopYearUTC, stopMonthUTC, stopDayUTC, stopHourUTC, stopMinuteUTC, stopSecondUTC, stopMilisecondUTC, password, encryptData);
        }

	    /// <summary>
	    /// The result comes back through the ref int bIsValid. The caller must assign the variable
	    /// beforehand and read it after the call.
	    /// </summary>
	    public virtual void IsPasswordValid(string strPassword, string strFilename, ref int bIsValid)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("IsPasswordValid", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.IsPasswordValid(strPassword, strFilename, ref bIsValid);
        }

	    /// <summary>
	    /// Identifies the export by the URL string alone.
	    /// </summary>
	    public virtual void CancelExport(string strUrl)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("CancelExport", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.CancelExport(strUrl);
        }

	    /// <summary>
	    /// Int flag forwarded unchanged.
	    /// </summary>
	    public virtual void SetMaskMode(int maskModeOn)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetMaskMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetMaskMode(maskModeOn);
        }

	    /// <summary>
	    /// Returns the control's current mask string. GetMaskDefinition takes no arguments, so it
	    /// reads whatever mask state the control holds.
	    /// </summary>
	    public virtual string GetMaskDefinition()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetMaskDefinition", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    return ocx.GetMaskDefinition();
        }

	    /// <summary>
	    /// strTess is forwarded as one string; no parsing happens here.
	    /// </summary>
	    public virtual void DrawMaskPolygon(string strTess)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("DrawMaskPolygon", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.DrawMaskPolygon(strTess);
        }

	    /// <summary>
	    /// eventDispatch is typed object and passed through unchecked. NewEventInfo is the variant
	    /// that takes separate string fields instead.
	    /// </summary>
	    public virtual void NewEventInfo2(int ID, object eventDispatch)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("NewEventInfo2", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.NewEventInfo2(ID, eventDispatch);
        }

	    /// <summary>
	    /// The single object argument is forwarded without any type check.
	    /// </summary>
	    public virtual void SetLoopingViewportSource(object videoLoopDispatch)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetLoopingViewportSource", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetLoopingViewportSource(videoLoopDispatch);
        }

	    /// <summary>
	    /// Pairs viewportID with an object argument; neither is validated here.
	    /// </summary>
	    public virtual void SetBlankScreenEvent(int viewportID, object eventDispatch)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetBlankScreenEvent", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetBlankScreenEvent(viewportID, eventDispatch);
        }

	    /// <summary>
	    /// Returns the control's int directly. This class tracks no selection, so it never caches
	    /// this value.
	    /// </summary>
	    public virtual int GetSelectedViewport()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetSelectedViewport", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    return ocx.GetSelectedViewport();
        }

	    /// <summary>
	    /// The value travels as a string, not a number, so the caller picks its text form.
	    /// </summary>
	    public virtual void SetOSBitSize(string oSBitSize)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetOSBitSize", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetOSBitSize(oSBitSize);
        }

	    /// <summary>
	    /// path and the int visible are forwarded unchanged.
	    /// </summary>
	    public virtual void SetSnapshotsSettings(string path, int visible)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetSnapshotsSettings", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetSnapshotsSettings(path, visible);
        }

	    /// <summary>
	    /// mode is a raw int forwarded as given.
	    /// </summary>
	    public virtual void SetPTZMode(int mode)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetPTZMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetPTZMode(mode);
        }

	    /// <summary>
	    /// All three arguments are shorts, unlike the int viewport IDs used elsewhere; callers with
	    /// ints must narrow them.
	    /// </summary>
	    public virtual void PlayBrowse(short sViewportID, short sDirection, short sSpeed)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("PlayBrowse", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.PlayBrowse(sViewportID, sDirection, sSpeed);
        }

	    /// <summary>
	    /// The level is a raw int. IsPasswordValid2 takes a level argument of the same type.
	    /// </summary>
	    public virtual void SetEncryptionLevel(int lLevel)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetEncryptionLevel", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetEncryptionLevel(lLevel);
        }

	    /// <summary>
	    /// Like IsPasswordValid with an extra encryption level, and it returns its answer through
	    /// the ref int bIsValid.
	    /// </summary>
	    public virtual void IsPasswordValid2(string strPassword, int lEncryptionLevel, string strFilename, ref int bIsValid)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("IsPasswordValid2", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.IsPasswordValid2(strPassword, lEncryptionLevel, strFilename, ref bIsValid);
        }

	    /// <summary>
	    /// timelineInfo is typed object and handed through unchecked.
	    /// </summary>
	    public virtual void SetTimelineInfo(string cameraURL, object timelineInfo)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetTimelineInfo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetTimelineInfo(cameraURL, timelineInfo);
        }

	    /// <summary>
	    /// The result is a string that is not parsed here, so callers must decode any JSON
	    /// themselves. streamID is a uint; GetTimelineSegmentsAsJSON2 takes a ulong.
	    /// </summary>
	    public virtual string GetTimelineSegmentsAsJSON(uint streamID, int startTimeInSeconds, int endTimeInSeconds)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetTimelineSegmentsAsJSON", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetTimelineSegmentsAsJSON(streamID, startTimeInSeconds, endTimeInSeconds);
        }

	    /// <summary>
	    /// Takes a callback object in place of an address and handle, and returns a uint stream ID
	    /// like the other 32-bit start methods.
	    /// </summary>
	    public virtual uint StartStreamingToProcessorObject(string videoUrl, object callbackObject, int maxWidth, int maxHeight, int pixelFormat)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartStreamingToProcessorObject", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.StartStreamingToProcessorObject(videoUrl, callbackObject, maxWidth, maxHeight, pixelFormat);
        }

	    /// <summary>
	    /// frameData is a raw pointer passed with frameSize. Nothing here copies or pins the
	    /// memory, so the caller must keep it valid for the duration of the call.
	    /// </summary>
	    public virtual void SubmitFrame(string videoUrl, int frameFormat, int frameSize, System.IntPtr frameData)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SubmitFrame", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SubmitFrame(videoUrl, frameFormat, frameSize, frameData);
        }

	    /// <summary>
	    /// Returns the control's int for viewportID, with no mapping to named values.
	    /// </summary>
	    public virtual int GetViewportPinState(int viewportID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetViewportPinState", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    return ocx.GetViewportPinState(viewportID);
        }

	    /// <summary>
	    /// Takes no arguments and returns the control's string unparsed; no DateTime conversion
	    /// happens here.
	    /// </summary>
	    public virtual string GetAudioExportStartTime()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetAudioExportStartTime", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetAudioExportStartTime();
        }

        /// <summary>
        /// The ulong counterpart of StartStreamingToProcessorCallback. The address, handle and
        /// returned stream ID are all 64-bit, and the ID has the type StopStreamingToProcessor2
        /// takes.
        /// </summary>
        public virtual ulong StartStreamingToProcessorCallback2(ulong callBackAddress, string videoUrl, ulong callbackHandle, int maxWidth, int maxHeight, int pixelFormat)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartStreamingToProcessorCallback2", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    return ocx.StartStreamingToProcessorCallback2(callBackAddress, videoUrl, callbackHandle, maxWidth, maxHeight, pixelFormat);
        }

	    /// <summary>
	    /// Takes a ulong stream ID, the type that StartStreamingToProcessorCallback2 returns.
	    /// </summary>
	    public virtual void StopStreamingToProcessor2(ulong streamID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StopStreamingToProcessor2", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.StopStreamingToProcessor2(streamID);
        }

	    /// <summary>
	    /// Same arguments as VideoHookPTZCommand, but the first is a ulong streamID instead of a
	    /// uint viewport.
	    /// </summary>
	    public virtual void VideoHookPTZCommand2(ulong streamID, int command, int value1, int value2, int value3)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("VideoHookPTZCommand2", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.VideoHookPTZCommand2(streamID, command, value1, value2, value3);
        }

	    /// <summary>
	    /// ulong-keyed counterpart of VideoHookMode; mode is forwarded raw.
	    /// </summary>
	    public virtual void VideoHookMode2(ulong streamID, int mode)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("VideoHookMode2", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.VideoHookMode2(streamID, mode);
        }

	    /// <summary>
	    /// ulong-keyed counterpart of VideoHookGoto, with the same seven date shorts and a trailing
	    /// playbackHint.
	    /// </summary>
	    public virtual void VideoHookGoto2(ulong streamID, short year, short month, short day, short hour, short minute, short second, short millisecond, short playbackHint)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("VideoHookGoto2", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.VideoHookGoto2(streamID, year, month, day, hour, minute, second, millisecond, playbackHint);
        }

	    /// <summary>
	    /// ulong-keyed counterpart of VideoHookStep.
	    /// </summary>
	    public virtual void VideoHookStep2(ulong streamID, int direction)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("VideoHookStep2", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.VideoHookStep2(streamID, direction);
        }

	    /// <summary>
	    /// ulong-keyed counterpart of GetTimelineSegmentsAsJSON; the returned string is likewise
	    /// unparsed.
	    /// </summary>
	    public virtual string GetTimelineSegmentsAsJSON2(ulong streamID, int startTimeInSeconds, int endTimeInSeconds)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetTimelineSegmentsAsJSON2", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetTimelineSegmentsAsJSON2(streamID, startTimeInSeconds, endTimeInSeconds);
        }

	    /// <summary>
	    /// The privilege value is a ulong. SetSourcePrivilegeValue takes an int and
	    /// SetSourcePrivilegeValueString a string, and each forwards its value unchanged.
	    /// </summary>
	    public virtual void SetSourcePrivilegeValue2(string URL, string privilegeName, ulong value)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetSourcePrivilegeValue2", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetSourcePrivilegeValue2(URL, privilegeName, value);
        }

	    /// <summary>
	    /// monitorID is forwarded as a single string. Like every method here, this one needs ocx
	    /// set first, so it cannot run before AttachInterfaces.
	    /// </summary>
	    public virtual void Init(string monitorID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("Init", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.Init(monitorID);
        }

	    /// <summary>
	    /// Takes no arguments. ocx stays assigned afterwards, because this class never clears it.
	    /// </summary>
	    public virtual void ShutDown()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ShutDown", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.ShutDown();
        }

	    /// <summary>
	    /// The four floats are forwarded as given. pixelMode is a short that selects nothing on the
	    /// .NET side.
	    /// </summary>
	    public virtual void ShowPngImage(string filename, float fX, float fY, float fX2, float fY2, short pixelMode)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ShowPngImage", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.ShowPngImage(filename, fX, fY, fX2, fY2, pixelMode);
        }

	    /// <summary>
	    /// Takes no arguments and forwards the call.
	    /// </summary>
	    public virtual void ConnectVideo()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ConnectVideo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ConnectVideo();
        }

	    /// <summary>
	    /// Takes an int ID. DestroyViewport takes an int ID as well, and this class keeps no record
	    /// of which IDs exist.
	    /// </summary>
	    public virtual void CreateVideoPort(int ID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("CreateVideoPort", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.CreateVideoPort(ID);
        }

	    /// <summary>
	    /// The two corners are floats, unlike the int pixel coordinates of SetElementPixelPos and
	    /// SetWindowPixelPos. No ordering of x1 against x2 is enforced.
	    /// </summary>
	    public virtual void SetViewportPosition(int ID, float x1, float y1, float x2, float y2)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetViewportPosition", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetViewportPosition(ID, x1, y1, x2, y2);
        }

	    /// <summary>
	    /// The int third parameter, named lIive, is forwarded unchanged.
	    /// </summary>
	    public virtual void SetVideoSource(int ID, string cameraID, int lIive)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetVideoSource", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetVideoSource(ID, cameraID, lIive);
        }

	    /// <summary>
	    /// Takes an int ID; an unknown ID is passed to the control without any check here.
	    /// </summary>
	    public virtual void DestroyViewport(int ID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("DestroyViewport", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.DestroyViewport(ID);
        }

	    /// <summary>
	    /// PNGFile is forwarded as a path string; nothing checks that the file exists.
	    /// </summary>
	    public virtual void CreateElement(int ID, string PNGFile)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("CreateElement", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.CreateElement(ID, PNGFile);
        }

	    /// <summary>
	    /// Only the file name crosses to the control; this class does not read the file.
	    /// </summary>
	    public virtual void LoadLayoutFromFile(string layoutFile)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("LoadLayoutFromFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.LoadLayoutFromFile(layoutFile);
        }

	    /// <summary>
	    /// x and y are int pixel coordinates forwarded unchanged.
	    /// </summary>
	    public virtual void SetElementPixelPos(int elementID, int x, int y)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetElementPixelPos", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetElementPixelPos(elementID, x, y);
        }

	    /// <summary>
	    /// The layout text goes over as one string. LoadLayoutFromString2 takes a string too, and
	    /// LoadLayoutFromString3 takes an object instead.
	    /// </summary>
	    public virtual void LoadLayoutFromString(string layoutConfig)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("LoadLayoutFromString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.LoadLayoutFromString(layoutConfig);
        }

	    /// <summary>
	    /// Takes no arguments; this class tracks no hotspot selection.
	    /// </summary>
	    public virtual void DeselectAllHotspots()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("DeselectAllHotspots", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.DeselectAllHotspots();
        }

	    /// <summary>
	    /// cameraURL is forwarded as given.
	    /// </summary>
	    public virtual void SetHotspotSource(string cameraURL)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetHotspotSource", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetHotspotSource(cameraURL);
        }

	    /// <summary>
	    /// The file name is passed through; this class does not open the file.
	    /// </summary>
	    public virtual void LoadMapFromFile(string filename)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("LoadMapFromFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.LoadMapFromFile(filename);
        }

	    /// <summary>
	    /// Takes an int ID, the same parameter type that LiveVideo takes.
	    /// </summary>
	    public virtual void PauseVideo(int ID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("PauseVideo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.PauseVideo(ID);
        }

	    /// <summary>
	    /// The target time arrives as seven shorts, year through millisecond; no DateTime is built
	    /// or validated here.
	    /// </summary>
	    public virtual void Goto(int ID, short year, short month, short day, short hour, short minute, short second, short millisecond)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("Goto", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.Goto(ID, year, month, day, hour, minute, second, millisecond);
        }

	    /// <summary>
	    /// Unlike most methods with date parts, this one takes the start and stop milliseconds as
	    /// ints while the other parts are shorts. codecFCC is an int, the type AVI_GetCodecFourCC
	    /// returns.
	    /// </summary>
	    public virtual void AVI_Create(int codecFCC, short startYear, short startMonth, short startDay, short startHour, short startMinute, short startSecond, int startMillisecond, 
            short stopYear, short stopMonth, short stopDay, short stopHour, short stopMinute, short stopSecond, int stopMillisecond, string URL, string filename, string preface, 
            short showTimes)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AVI_Create", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AVI_Create(codecFCC, startYear, startMonth, startDay, startHour, startMinute, startSecond, startMillisecond, stopYear, stopMonth, stopDay, stopHour, stopMinute, 
                stopSecond, stopMillisecond, URL, filename, preface, showTimes);
        }

	    /// <summary>
	    /// Pairs an int ID with a URL string, both forwarded unchanged.
	    /// </summary>
	    public virtual void SetMetaDataSource(int ID, string URL)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetMetaDataSource", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetMetaDataSource(ID, URL);
        }

	    /// <summary>
	    /// codecNo is forwarded unchecked; nothing in this class compares it with AVI_NoOfCodecs.
	    /// </summary>
	    public virtual string AVI_GetCodecName(int codecNo)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AVI_GetCodecName", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.AVI_GetCodecName(codecNo);
        }

	    /// <summary>
	    /// Returns an int, the type AVI_Create and StartAVIExport take for their codec argument.
	    /// </summary>
	    public virtual int AVI_GetCodecFourCC(int codecNo)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AVI_GetCodecFourCC", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.AVI_GetCodecFourCC(codecNo);
        }

	    /// <summary>
	    /// Takes no arguments. The AVI_Progress and AVI_IsEncoding properties read the control's
	    /// state, and this class stores none of it.
	    /// </summary>
	    public virtual void AVI_Cancel()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AVI_Cancel", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AVI_Cancel();
        }

	    /// <summary>
	    /// Takes an int ID; this class keeps no play state per ID.
	    /// </summary>
	    public virtual void LiveVideo(int ID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("LiveVideo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.LiveVideo(ID);
        }

	    /// <summary>
	    /// mode is a short, forwarded unchanged.
	    /// </summary>
	    public virtual void SetLockedMode(int ID, short mode)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetLockedMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetLockedMode(ID, mode);
        }

	    /// <summary>
	    /// type is a raw int; the label and URL strings follow it in that order.
	    /// </summary>
	    public virtual void AddVideoSource(int type, string cameraLabel, string cameraURL)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddVideoSource", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AddVideoSource(type, cameraLabel, cameraURL);
        }

	    /// <summary>
	    /// The three capability values are shorts, so no bool conversion happens here.
	    /// </summary>
	    public virtual void SetPTZCaps(int ID, short canRelative, short canZoomRect, short canJoy)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetPTZCaps", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetPTZCaps(ID, canRelative, canZoomRect, canJoy);
        }

	    /// <summary>
	    /// Both strings are forwarded unparsed.
	    /// </summary>
	    public virtual void AddPresetToMenu(string presetLabel, string presetLayout)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddPresetToMenu", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AddPresetToMenu(presetLabel, presetLayout);
        }

	    /// <summary>
	    /// Returns the control's byte array and fills width and height through out parameters,
	    /// which are always assigned when the call returns normally. No copying or reshaping of the
	    /// bytes happens here.
	    /// </summary>
	    public virtual byte[] GetCurrentFrame(int lPortID, out int width, out int height)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetCurrentFrame", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetCurrentFrame(lPortID, out width, out height);
        }

	    /// <summary>
	    /// The label and URL strings are forwarded unchanged.
	    /// </summary>
	    public virtual void AddAudioSource(string audioLabel, string audioURL)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddAudioSource", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AddAudioSource(audioLabel, audioURL);
        }

	    /// <summary>
	    /// Same shape as GetCurrentFrame, but keyed by the int ID instead of lPortID.
	    /// </summary>
	    public virtual byte[] GetCurrentFrameFromSource(int ID, out int width, out int height)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetCurrentFrameFromSource", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetCurrentFrameFromSource(ID, out width, out height);
        }

	    /// <summary>
	    /// Takes no arguments and forwards the call.
	    /// </summary>
	    public virtual void ShowMenu()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ShowMenu", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ShowMenu();
        }

	    /// <summary>
	    /// Pairs viewportID with a URL string, both forwarded unchanged.
	    /// </summary>
	    public virtual void SetViewportSource(int viewportID, string cameraURL)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetViewportSource", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetViewportSource(viewportID, cameraURL);
        }

	    /// <summary>
	    /// triggerID, the label and the URL are forwarded in that order.
	    /// </summary>
	    public virtual void AddTrigger(int triggerID, string triggerLabel, string triggerURL)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddTrigger", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.AddTrigger(triggerID, triggerLabel, triggerURL);
        }

	    /// <summary>
	    /// siteID and the two strings are forwarded unchanged.
	    /// </summary>
	    public virtual void SetRemoteMonitorInfo(int siteID, string siteLabel, string siteLayout)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetRemoteMonitorInfo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetRemoteMonitorInfo(siteID, siteLabel, siteLayout);
        }

	    /// <summary>
	    /// The rectangle corners are ints forwarded as given; nothing checks whether x2 is greater
	    /// than x.
	    /// </summary>
	    public virtual void SetZoomRect(int viewportID, int x, int y, int x2, int y2)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetZoomRect", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetZoomRect(viewportID, x, y, x2, y2);
        }

	    /// <summary>
	    /// Takes a viewportID only; MovePrev has the same shape.
	    /// </summary>
	    public virtual void MoveNext(int viewportID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("MoveNext", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.MoveNext(viewportID);
        }

	    /// <summary>
	    /// Takes a viewportID only; MoveNext has the same shape.
	    /// </summary>
	    public virtual void MovePrev(int viewportID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("MovePrev", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.MovePrev(viewportID);
        }

	    /// <summary>
	    /// direction and multiplier are raw ints; no sign or bounds rule is applied here.
	    /// </summary>
	    public virtual void StartAutoplay(int viewportID, int direction, int multiplier)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartAutoplay", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.StartAutoplay(viewportID, direction, multiplier);
        }

	    /// <summary>
	    /// Takes a viewportID only; PrevSeq has the same shape.
	    /// </summary>
	    public virtual void NextSeq(int viewportID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("NextSeq", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.NextSeq(viewportID);
        }

	    /// <summary>
	    /// Takes a viewportID only; NextSeq has the same shape.
	    /// </summary>
	    public virtual void PrevSeq(int viewportID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("PrevSeq", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.PrevSeq(viewportID);
        }

	    /// <summary>
	    /// Registers a siteID with a label; this class keeps no list of sites.
	    /// </summary>
	    public virtual void AddRemoteMonitor(int siteID, string remoteMonitorLabel)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddRemoteMonitor", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.AddRemoteMonitor(siteID, remoteMonitorLabel);
        }

	    /// <summary>
	    /// The arguments run in this order: three URLs, codec, preamble, two display flags, file
	    /// name, seven start shorts, seven stop shorts, an int rectangle and lQuality, 27 values in
	    /// all. The forwarding call lists them in the same order, so any change to the parameters
	    /// must change both lists.
	    /// </summary>
	    public virtual void StartAVIExport(string cameraURL, string metaDataURL, string audioURL, int codecFourCC, string bstrPreamble, int bShowTimestamp, int bShowCameraName, 
            string filename, short startYearUTC, short startMonthUTC, short startDayUTC, short startHourUTC, short startMinuteUTC, short startSecondUTC, short startMilisecondUTC, 
            short stopYearUTC, short stopMonthUTC, short stopDayUTC, short stopHourUTC, short stopMinuteUTC, short stopSecondUTC, short stopMilisecondUTC, int x, int y, 
            int x2, int y2, int lQuality)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartAVIExport", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.StartAVIExport(cameraURL, metaDataURL, audioURL, codecFourCC, bstrPreamble, bShowTimestamp, bShowCameraName, filename, startYearUTC, startMonthUTC, startDayUTC, 
                startHourUTC, startMinuteUTC, startSecondUTC, startMilisecondUTC, stopYearUTC, stopMonthUTC, stopDayUTC, stopHourUTC, stopMinuteUTC, stopSecondUTC,
                stopMilisecondUTC, x, y, x2, y2, lQuality);
        }

	    /// <summary>
	    /// Takes and returns long, 64 bits. The returned value is passed back exactly as the
	    /// control gives it.
	    /// </summary>
	    public virtual long AddLayoutItem(long parentID, string menuLabel, string commandString)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddLayoutItem", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.AddLayoutItem(parentID, menuLabel, commandString);
        }

	    /// <summary>
	    /// Same UTC date layout and rectangle as StartAVIExport, with a short mode in place of the
	    /// codec and audio arguments.
	    /// </summary>
	    public virtual void StartJPEGExport(string cameraURL, string metaDataURL, int bShowTimestamp, int bShowCameraName, string filenamePath, short mode, short startYearUTC, 
            short startMonthUTC, short startDayUTC, short startHourUTC, short startMinuteUTC, short startSecondUTC, short startMilisecondUTC, short stopYearUTC, short stopMonthUTC, 
            short stopDayUTC, short stopHourUTC, short stopMinuteUTC, short stopSecondUTC, short stopMilisecondUTC, int x, int y, int x2, int y2, int lQuality)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartJPEGExport", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.StartJPEGExport(cameraURL, metaDataURL, bShowTimestamp, bShowCameraName, filenamePath, mode, startYearUTC, startMonthUTC, startDayUTC, startHourUTC, startMinuteUTC, 
                startSecondUTC, startMilisecondUTC, stopYearUTC, stopMonthUTC, stopDayUTC, stopHourUTC, stopMinuteUTC, stopSecondUTC, stopMilisecondUTC, x, y, x2, y2, lQuality);
        }

	    /// <summary>
	    /// The URL is forwarded as given.
	    /// </summary>
	    public virtual void PushCamera(string URL)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("PushCamera", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.PushCamera(URL);
        }

	    /// <summary>
	    /// The third argument keeps the spelling receipientURL; it is forwarded with type and label
	    /// unchanged.
	    /// </summary>
	    public virtual void AddExternalRecipient(int type, string recipientLabel, string receipientURL)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddExternalRecipient", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AddExternalRecipient(type, recipientLabel, receipientURL);
        }

	    /// <summary>
	    /// The parameters match DoDBExport's, but this method returns nothing, so the caller gets
	    /// no identifier.
	    /// </summary>
	    public virtual void StartDBExport(string cameraURL, string metaDataURL, string outputPath, short startYearUTC, short startMonthUTC, short startDayUTC, short startHourUTC, 
            short startMinuteUTC, short startSecondUTC, short startMilisecondUTC, short stopYearUTC, short stopMonthUTC, short stopDayUTC, short stopHourUTC, short stopMinuteUTC, 
            short stopSecondUTC, short stopMilisecondUTC, string password, short encryptData)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartDBExport", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.StartDBExport(cameraURL, metaDataURL, outputPath, startYearUTC, startMonthUTC, startDayUTC, startHourUTC, startMinuteUTC, startSecondUTC, startMilisecondUTC, 
                stopYearUTC, stopMonthUTC, stopDayUTC, stopHourUTC, stopMinuteUTC, stopSecondUTC, stopMilisecondUTC, password, encryptData);
        }

	    /// <summary>
	    /// Returns a byte array with dimensions through out width and height; maxTimeout is an int
	    /// forwarded raw.
	    /// </summary>
	    public virtual byte[] GetSnapShot(string cameraURL, out int width, out int height, int maxTimeout)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetSnapShot", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetSnapShot(cameraURL, out width, out height, maxTimeout);
        }

	    /// <summary>
	    /// adminMode is a raw int forwarded unchanged.
	    /// </summary>
	    public virtual void SetAdminMode(int adminMode)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetAdminMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetAdminMode(adminMode);
        }

	    /// <summary>
	    /// Int flag forwarded unchanged.
	    /// </summary>
	    public virtual void EnableJoystick(int enable)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("EnableJoystick", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.EnableJoystick(enable);
        }

	    /// <summary>
	    /// parentNodeID and nodeID are ints. Nothing here checks that the parent was added first.
	    /// </summary>
	    public virtual void AddAlertNode(int parentNodeID, int nodeID, string nodeName)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddAlertNode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AddAlertNode(parentNodeID, nodeID, nodeName);
        }

	    /// <summary>
	    /// Attaches a time, split into shorts with ms last, to nodeID; no date validation happens
	    /// here.
	    /// </summary>
	    public virtual void AddAlertTime(int nodeID, short year, short month, short day, short hour, short minute, short second, short ms)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("AddAlertTime", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AddAlertTime(nodeID, year, month, day, hour, minute, second, ms);
        }

	    /// <summary>
	    /// All three strings are forwarded unchanged.
	    /// </summary>
	    public virtual void SetExternalParameter(string recipient, string key, string value)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetExternalParameter", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetExternalParameter(recipient, key, value);
        }

	    /// <summary>
	    /// Two int corners in pixels, forwarded without ordering checks.
	    /// </summary>
	    public virtual void SetWindowPixelPos(int x, int y, int x2, int y2)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetWindowPixelPos", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetWindowPixelPos(x, y, x2, y2);
        }

	    /// <summary>
	    /// mode is a raw int forwarded unchanged.
	    /// </summary>
	    public virtual void SetBrowseEnabled(int mode)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetBrowseEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetBrowseEnabled(mode);
        }

	    /// <summary>
	    /// mode is a raw int forwarded unchanged.
	    /// </summary>
	    public virtual void SetSetupEnabled(int mode)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetSetupEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetSetupEnabled(mode);
        }

	    /// <summary>
	    /// The int value form; it has ulong and string counterparts.
	    /// </summary>
	    public virtual void SetSourcePrivilegeValue(string URL, string privilegeName, int value)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetSourcePrivilegeValue", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetSourcePrivilegeValue(URL, privilegeName, value);
        }

	    /// <summary>
	    /// The skin file path is forwarded without an existence check.
	    /// </summary>
	    public virtual void SetCustomSkin(string skinFile)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetCustomSkin", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetCustomSkin(skinFile);
        }

	    /// <summary>
	    /// Takes an ID and returns the control's string for it.
	    /// </summary>
	    public virtual string GetPluginName(int ID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetPluginName", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetPluginName(ID);
        }

	    /// <summary>
	    /// Takes an int named no, where GetPluginName takes one named ID, and returns a string; the
	    /// two are separate calls to the control.
	    /// </summary>
	    public virtual string GetPluginID(int no)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetPluginID", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetPluginID(no);
        }

	    /// <summary>
	    /// The time comes back as a string, unparsed; no DateTime conversion happens here.
	    /// </summary>
	    public virtual string GetViewportTime(int viewportID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("GetViewportTime", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetViewportTime(viewportID);
        }

	    /// <summary>
	    /// Takes no arguments. BrowseModeEntered is a separate event with its own raise method.
	    /// </summary>
	    public virtual void EnterBrowseMode()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("EnterBrowseMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.EnterBrowseMode();
        }

	    /// <summary>
	    /// onOff is an int flag forwarded unchanged.
	    /// </summary>
	    public virtual void SetNetswitcherLayoutMode(int onOff)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetNetswitcherLayoutMode", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.SetNetswitcherLayoutMode(onOff);
        }

	    /// <summary>
	    /// The three strings are forwarded in order, with no parsing.
	    /// </summary>
	    public virtual void SetPrimitive(string elementID, string primitiveID, string definition)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetPrimitive", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetPrimitive(elementID, primitiveID, definition);
        }

	    /// <summary>
	    /// vPort is an int, and the preset is chosen by name string.
	    /// </summary>
	    public virtual void SelectPresetByName(int vPort, string name)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SelectPresetByName", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SelectPresetByName(vPort, name);
        }

	    /// <summary>
	    /// Takes the event as eight separate values, with incidentTime as a string and priority and
	    /// status as ints. NewEventInfo2 takes one object instead.
	    /// </summary>
	    public virtual void NewEventInfo(int ID, string rule, string description, string camera, string metadata, string incidentTime, int priority, int status)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("NewEventInfo", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.NewEventInfo(ID, rule, description, camera, metadata, incidentTime, priority, status);
        }

	    /// <summary>
	    /// The string-valued form of the privilege setters; key is forwarded where the others take
	    /// URL.
	    /// </summary>
	    public virtual void SetSourcePrivilegeValueString(string key, string privilegeName, string value)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetSourcePrivilegeValueString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetSourcePrivilegeValueString(key, privilegeName, value);
        }

	    /// <summary>
	    /// String form, parallel to LoadLayoutFromString.
	    /// </summary>
	    public virtual void LoadLayoutFromString2(string layoutConfig)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("LoadLayoutFromString2", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.LoadLayoutFromString2(layoutConfig);
        }

	    /// <summary>
	    /// The layout string is forwarded unparsed.
	    /// </summary>
	    public virtual void SetAlertHandlerLayout(string layoutConfig)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetAlertHandlerLayout", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetAlertHandlerLayout(layoutConfig);
        }

	    /// <summary>
	    /// Takes an object, named sa, rather than a string, and passes it through unchecked.
	    /// </summary>
	    public virtual void LoadLayoutFromString3(object sa)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("LoadLayoutFromString3", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.LoadLayoutFromString3(sa);
        }

	    /// <summary>
	    /// Takes no arguments; TurnOnTapeRecorder is the matching call.
	    /// </summary>
	    public virtual void ShutDownTapeRecorder()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ShutDownTapeRecorder", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.ShutDownTapeRecorder();
        }

	    /// <summary>
	    /// Takes no arguments and forwards the call.
	    /// </summary>
	    public virtual void TurnOnTapeRecorder()
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("TurnOnTapeRecorder", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.TurnOnTapeRecorder();
        }

	    /// <summary>
	    /// ID and the onOff flag are forwarded as ints.
	    /// </summary>
	    public virtual void SetMetaDataBoxes(int ID, int onOff)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetMetaDataBoxes", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetMetaDataBoxes(ID, onOff);
        }

	    /// <summary>
	    /// quality is a raw int; no range is enforced here.
	    /// </summary>
	    public virtual void SetFixedQuality(int quality)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetFixedQuality", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetFixedQuality(quality);
        }

	    /// <summary>
	    /// Unlike the other exports, start and stop times are strings here, not date shorts. The
	    /// four pan, tilt and fOV triples and lQuality follow in that order, 20 arguments in all.
	    /// </summary>
	    public virtual void ExportFisheyeJpeg(string filenamePath, string cameraURL, int bShowTimestamp, int bShowCameraName, string startTimeUTC, string stopTimeUTC, int viewMode, 
            int pan1, int tilt1, int fOV1, int pan2, int tilt2, int fOV2, int pan3, int tilt3, int fOV3, int pan4, int tilt4, int fOV4, int lQuality)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ExportFisheyeJpeg", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ExportFisheyeJpeg(filenamePath, cameraURL, bShowTimestamp, bShowCameraName, startTimeUTC, stopTimeUTC, viewMode, pan1, tilt1, fOV1, 
                pan2, tilt2, fOV2, pan3, tilt3, fOV3, pan4, tilt4, fOV4, lQuality);
        }

	    /// <summary>
	    /// Same fisheye arguments as ExportFisheyeJpeg, preceded by codecFourCC and preamble.
	    /// </summary>
	    public virtual void ExportFisheyeAVI(int codecFourCC, string preamble, string filenamePath, string cameraURL, int bShowTimestamp, int bShowCameraName, string startTimeUTC,
            string stopTimeUTC, int viewMode, int pan1, int tilt1, int fOV1, int pan2, int tilt2, int fOV2, int pan3, int tilt3, int fOV3, int pan4, int tilt4, int fOV4, int lQuality)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("ExportFisheyeAVI", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ExportFisheyeAVI(codecFourCC, preamble, filenamePath, cameraURL, bShowTimestamp, bShowCameraName, startTimeUTC, stopTimeUTC, viewMode, pan1, tilt1, fOV1, pan2,
                tilt2, fOV2, pan3, tilt3, fOV3, pan4, tilt4, fOV4, lQuality);
        }

	    /// <summary>
	    /// designModeOn is an int forwarded unchanged.
	    /// </summary>
	    public virtual void SetDesignMode(int designModeOn)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetDesignMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetDesignMode(designModeOn);
        }

	    /// <summary>
	    /// mapID, polygonID and the action string are forwarded in order.
	    /// </summary>
	    public virtual void SetPolygonAction(string mapID, int polygonID, string actionString)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("SetPolygonAction", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetPolygonAction(mapID, polygonID, actionString);
        }

	    /// <summary>
	    /// Takes only a mapID. PolygonCreated is a separate event with its own field and raise
	    /// method.
	    /// </summary>
	    public virtual void StartDrawingPolygon(string mapID)
        {
		    if ((ocx == null))
            {
			    throw new AxHost.InvalidActiveXStateException("StartDrawingPolygon", AxHost.ActiveXInvokeKind.MethodInvoke);
		    }
		    ocx.StartDrawingPolygon(mapID);
        }

	    /// <summary>
	    /// AxHost calls this override to subscribe to the control's events. It reads ocx, so a
	    /// connection can be made only after AttachInterfaces has set it.
	    /// </summary>
	    protected override void CreateSink()
        {
		    // Any exception, from constructing the sink or from connecting, is swallowed. The host
		    // stays usable but no control events arrive, and callers get no signal that
		    // subscription failed.
		    try
            {
			    this.eventMulticaster = new AxAugaEventMulticaster(this);
			    // ConnectionPointCookie asks ocx for the connection point of the _IAugaEvents
			    // interface and advises eventMulticaster on it. The cookie it returns is what
			    // DetachSink later disconnects.
			    this.cookie = new ConnectionPointCookie(ocx, eventMulticaster, typeof(BralaTia._IAugaEvents));
		    }
            catch (System.Exception) 
            {
		    }
	    }

	    /// <summary>
	    /// AxHost calls this override to unsubscribe from the control's events; it undoes the
	    /// connection made in CreateSink.
	    /// </summary>
	    protected override void DetachSink()
        {
		    try
            {
			    // If CreateSink never assigned cookie, this line throws NullReferenceException,
			    // the catch absorbs it, and detaching has no effect. The field keeps the
			    // disconnected cookie afterwards.
			    this.cookie.Disconnect();
		    }
            catch (System.Exception)
            {
            }
        }

	    /// <summary>
	    /// AxHost calls this override once the COM control exists. It is the single place that sets
	    /// ocx, and every forwarding member depends on it.
	    /// </summary>
	    protected override void AttachInterfaces()
        {
		    try
            {
			    // GetOcx returns the control as object. An invalid cast throws and the catch
			    // leaves ocx as it was, and a null result stores null; either way the guards in
			    // every member keep failing with InvalidActiveXStateException.
			    this.ocx = ((BralaTia.IAuga)this.GetOcx());
		    }
            catch (System.Exception)
            {
            }
        }

	    /// <summary>
	    /// Invokes the ElementClicked chain with the given sender and event object. Nothing in this
	    /// class calls it, and being internal it can be called from elsewhere in the assembly.
	    /// Handlers run in the order they were added, on the caller's thread, and an exception from
	    /// one handler stops the rest and reaches the caller.
	    /// </summary>
	    internal void RaiseOnElementClicked(object sender, _IAugaEvents_ElementClickedEvent e)
        {
		    // A null field means no subscribers, so the call is skipped rather than throwing.
		    if ((_IAugaEvents_ElementClickedEvent_event != null))
            {
			    _IAugaEvents_ElementClickedEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the HotspotSelected chain; with no subscribers the null check skips the call.
	    /// </summary>
	    internal void RaiseOnHotspotSelected(object sender, _IAugaEvents_HotspotSelectedEvent e)
        {
		    if ((_IAugaEvents_HotspotSelectedEvent_event != null))
            {
			    _IAugaEvents_HotspotSelectedEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the CameraClicked chain in subscription order.
	    /// </summary>
	    internal void RaiseOnCameraClicked(object sender, _IAugaEvents_CameraClickedEvent e)
        {
		    if ((_IAugaEvents_CameraClickedEvent_event != null))
            {
			    _IAugaEvents_CameraClickedEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the ZoomRectangle chain with the sender and event object it is given.
	    /// </summary>
	    internal void RaiseOnZoomRectangle(object sender, _IAugaEvents_ZoomRectangleEvent e)
        {
		    if ((_IAugaEvents_ZoomRectangleEvent_event != null))
            {
			    _IAugaEvents_ZoomRectangleEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the TriggerSelected chain; with no subscribers it does nothing.
	    /// </summary>
	    internal void RaiseOnTriggerSelected(object sender, _IAugaEvents_TriggerSelectedEvent e)
        {
		    if ((_IAugaEvents_TriggerSelectedEvent_event != null))
            {
			    _IAugaEvents_TriggerSelectedEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the NewLayout chain in subscription order.
	    /// </summary>
	    internal void RaiseOnNewLayout(object sender, _IAugaEvents_NewLayoutEvent e)
        {
		    if ((_IAugaEvents_NewLayoutEvent_event != null))
            {
			    _IAugaEvents_NewLayoutEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the PrepareExport chain; any handler exception propagates to the caller.
	    /// </summary>
	    internal void RaiseOnPrepareExport(object sender, _IAugaEvents_PrepareExportEvent e)
        {
		    if ((_IAugaEvents_PrepareExportEvent_event != null))
            {
			    _IAugaEvents_PrepareExportEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the SoftButtonPushed chain; with no subscribers it does nothing.
	    /// </summary>
	    internal void RaiseOnSoftButtonPushed(object sender, _IAugaEvents_SoftButtonPushedEvent e)
        {
		    if ((_IAugaEvents_SoftButtonPushedEvent_event != null))
            {
			    _IAugaEvents_SoftButtonPushedEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_SetMasterStream chain with the given sender and event object.
	    /// </summary>
	    internal void RaiseOnRMon_SetMasterStream(object sender, _IAugaEvents_RMon_SetMasterStreamEvent e)
        {
		    if ((_IAugaEvents_RMon_SetMasterStreamEvent_event != null))
            {
			    _IAugaEvents_RMon_SetMasterStreamEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_LockPanel chain in subscription order.
	    /// </summary>
	    internal void RaiseOnRMon_LockPanel(object sender, _IAugaEvents_RMon_LockPanelEvent e)
        {
		    if ((_IAugaEvents_RMon_LockPanelEvent_event != null))
            {
			    _IAugaEvents_RMon_LockPanelEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_UnlockPanel chain; with no subscribers it does nothing.
	    /// </summary>
	    internal void RaiseOnRMon_UnlockPanel(object sender, _IAugaEvents_RMon_UnlockPanelEvent e)
        {
		    if ((_IAugaEvents_RMon_UnlockPanelEvent_event != null))
            {
			    _IAugaEvents_RMon_UnlockPanelEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_SetSource chain with the given arguments.
	    /// </summary>
	    internal void RaiseOnRMon_SetSource(object sender, _IAugaEvents_RMon_SetSourceEvent e)
        {
		    if ((_IAugaEvents_RMon_SetSourceEvent_event != null))
            {
			    _IAugaEvents_RMon_SetSourceEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_SetZoom chain in subscription order.
	    /// </summary>
	    internal void RaiseOnRMon_SetZoom(object sender, _IAugaEvents_RMon_SetZoomEvent e)
        {
		    if ((_IAugaEvents_RMon_SetZoomEvent_event != null))
            {
			    _IAugaEvents_RMon_SetZoomEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_Live chain; with no subscribers it does nothing.
	    /// </summary>
	    internal void RaiseOnRMon_Live(object sender, _IAugaEvents_RMon_LiveEvent e)
        {
		    if ((_IAugaEvents_RMon_LiveEvent_event != null))
            {
			    _IAugaEvents_RMon_LiveEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_Pause chain with the given arguments.
	    /// </summary>
	    internal void RaiseOnRMon_Pause(object sender, _IAugaEvents_RMon_PauseEvent e)
        {
		    if ((_IAugaEvents_RMon_PauseEvent_event != null))
            {
			    _IAugaEvents_RMon_PauseEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_Prev chain in subscription order.
	    /// </summary>
	    internal void RaiseOnRMon_Prev(object sender, _IAugaEvents_RMon_PrevEvent e)
        {
		    if ((_IAugaEvents_RMon_PrevEvent_event != null))
            {
			    _IAugaEvents_RMon_PrevEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_Next chain; with no subscribers it does nothing.
	    /// </summary>
	    internal void RaiseOnRMon_Next(object sender, _IAugaEvents_RMon_NextEvent e)
        {
		    if ((_IAugaEvents_RMon_NextEvent_event != null))
            {
			    _IAugaEvents_RMon_NextEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_Playback chain with the given arguments.
	    /// </summary>
	    internal void RaiseOnRMon_Playback(object sender, _IAugaEvents_RMon_PlaybackEvent e)
        {
		    if ((_IAugaEvents_RMon_PlaybackEvent_event != null))
            {
			    _IAugaEvents_RMon_PlaybackEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_SetLayout chain, which is separate from the NewLayout chain.
	    /// </summary>
	    internal void RaiseOnRMon_SetLayout(object sender, _IAugaEvents_RMon_SetLayoutEvent e)
        {
		    if ((_IAugaEvents_RMon_SetLayoutEvent_event != null))
            {
			    _IAugaEvents_RMon_SetLayoutEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_NextSeq chain in subscription order.
	    /// </summary>
	    internal void RaiseOnRMon_NextSeq(object sender, _IAugaEvents_RMon_NextSeqEvent e)
        {
		    if ((_IAugaEvents_RMon_NextSeqEvent_event != null))
            {
			    _IAugaEvents_RMon_NextSeqEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the RMon_PrevSeq chain; with no subscribers it does nothing.
	    /// </summary>
	    internal void RaiseOnRMon_PrevSeq(object sender, _IAugaEvents_RMon_PrevSeqEvent e)
        {
		    if ((_IAugaEvents_RMon_PrevSeqEvent_event != null))
            {
			    _IAugaEvents_RMon_PrevSeqEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the NeedAlertList chain with the given sender and event object.
	    /// </summary>
	    internal void RaiseOnNeedAlertList(object sender, _IAugaEvents_NeedAlertListEvent e)
        {
		    if ((_IAugaEvents_NeedAlertListEvent_event != null))
            {
			    _IAugaEvents_NeedAlertListEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the PolygonCreated chain in subscription order.
	    /// </summary>
	    internal void RaiseOnPolygonCreated(object sender, _IAugaEvents_PolygonCreatedEvent e)
        {
		    if ((_IAugaEvents_PolygonCreatedEvent_event != null))
            {
			    _IAugaEvents_PolygonCreatedEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the ShowPolygonConfig chain; with no subscribers it does nothing.
	    /// </summary>
	    internal void RaiseOnShowPolygonConfig(object sender, _IAugaEvents_ShowPolygonConfigEvent e)
        {
		    if ((_IAugaEvents_ShowPolygonConfigEvent_event != null))
            {
			    _IAugaEvents_ShowPolygonConfigEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the BookmarkBrowserReady chain with the given arguments.
	    /// </summary>
	    internal void RaiseOnBookmarkBrowserReady(object sender, _IAugaEvents_BookmarkBrowserReadyEvent e)
        {
		    if ((_IAugaEvents_BookmarkBrowserReadyEvent_event != null))
            {
			    _IAugaEvents_BookmarkBrowserReadyEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the BrowseModeEntered chain in subscription order.
	    /// </summary>
	    internal void RaiseOnBrowseModeEntered(object sender, _IAugaEvents_BrowseModeEnteredEvent e)
        {
		    if ((_IAugaEvents_BrowseModeEnteredEvent_event != null))
            {
			    _IAugaEvents_BrowseModeEnteredEvent_event(sender, e);
            }
        }

	    /// <summary>
	    /// Invokes the MouseClicked chain; any handler exception propagates to the caller.
	    /// </summary>
	    internal void RaiseOnMouseClicked(object sender, _IAugaEvents_MouseClickedEvent e)
        {
		    if ((_IAugaEvents_MouseClickedEvent_event != null))
            {
			    _IAugaEvents_MouseClickedEvent_event(sender, e);
            }
        }
    }
}
