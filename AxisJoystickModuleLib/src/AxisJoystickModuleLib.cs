/*
 * Binds a COM type library of joystick, jog dial and keypad devices for .NET. The ComImport
 * classes and interfaces carry no managed bodies; the runtime forwards each call to the COM
 * object, and three handler classes hand out device objects by index, id, name or GUID string.
 * _IAxisKeyPadEvents_EventProvider implements the keypad event interface by finding one connection
 * point on the event source and advising it once per subscribed delegate. Its connection point and
 * sink list are shared state guarded by a lock: they are created on the first add and released
 * when the last handler of any kind is removed, so a later add starts over.
 */
namespace AxisJoystickModuleLib {


    #pragma warning disable 1591

    #region Event support class
    internal sealed partial class _IAxisKeyPadEvents_EventProvider : _IAxisKeyPadEvents_Event, System.IDisposable {
        
        /// <summary>
        /// Held weakly, so the provider does not keep the event source alive. Init dereferences it,
        /// so the source must still be alive when the first handler is added, or when one is added
        /// after every earlier one was removed.
        /// </summary>
        private System.WeakReference m_wkConnectionPointContainer;
        
        /// <summary>
        /// One sink helper per subscription, in the order they were added. It is null before the
        /// first add and again after the last removal, and the remove methods treat null as nothing
        /// subscribed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// A null value here tells the add methods that Init has to run first; the remove methods
        /// null it together with the sink list.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Looks up the connection point for the IID below on the container and starts an empty
        /// sink list. It is reached only from the add methods, inside their lock, and only while
        /// the connection point is null.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tmpConnectionPoint = null;
            // Guid(byte[]) needs exactly 16 bytes and reads the first three groups in
            // little-endian order, so the array cannot be reordered to match a GUID's text form.
            System.Guid tmpIID = new System.Guid(new byte[] {205, 183, 140, 120, 247, 2, 20, 68, 157, 184, 252, 41, 4, 243, 5, 146});
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
            // Stored only after FindConnectionPoint returns. If that call throws, the field stays
            // null and the next add runs Init again.
            m_ConnectionPoint = tmpConnectionPoint;
            // A fresh list is safe to create here because the connection point and the list are
            // always nulled together, so no advised sink is dropped.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Every call advises a new sink, so each subscription holds its own cookie. The same
        /// delegate added twice gets two sinks, and it is invoked twice per event until it is
        /// removed twice.
        /// </summary>
        public void add_ButtonDown(_IAxisKeyPadEvents_ButtonDownEventHandler theEvent) {
            // Locking on the provider serialises this method against every other add and remove on
            // the same instance, which keeps the list and the connection point consistent.
            lock(this) {
                if ((m_ConnectionPoint == null)) {
                    this.Init();
                }
                // Sinks are not shared across event kinds; this one carries only a ButtonDown
                // delegate, and its other delegate fields stay null.
                _IAxisKeyPadEvents_SinkHelper eventSink = new _IAxisKeyPadEvents_SinkHelper();
                int cookie = 0;
                // If Advise throws, nothing below runs and the sink never enters the list, so no
                // cookie is left behind to unadvise.
                m_ConnectionPoint.Advise(eventSink, out cookie);
                // The cookie is the only handle Unadvise accepts, so it must be kept with the sink
                // for the matching remove.
                eventSink.m_dwCookie = cookie;
                eventSink.m_ButtonDownDelegate = theEvent;
                m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Scans the sinks in order and removes only the first one whose ButtonDown delegate Equals
        /// the argument. Delegate equality compares target and method, so a new delegate built from
        /// the same method and target still matches. A delegate that is not found changes nothing.
        /// </summary>
        public void remove_ButtonDown(_IAxisKeyPadEvents_ButtonDownEventHandler theEvent) {
            lock(this) {
                // Covers both a provider that never had a handler and one whose last handler was
                // already removed.
                if ((m_aEventSinkHelpers == null)) {
                    return;
                }
                int index = 0;
                for (
                ; (index < m_aEventSinkHelpers.Count); 
                    index = (index + 1)) {
                    _IAxisKeyPadEvents_SinkHelper eventSinkHelper = ((_IAxisKeyPadEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                    // The null check skips sinks made for ButtonUp or Error, whose ButtonDown
                    // field was never set.
                    if (((eventSinkHelper.m_ButtonDownDelegate != null) 
                                && eventSinkHelper.m_ButtonDownDelegate.Equals(theEvent))) {
                        // The entry leaves the list before Unadvise is called, and the break just
                        // after makes the index shift caused by RemoveAt harmless.
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                        // The count spans every event kind. With one ButtonDown and one Error
                        // handler, removing ButtonDown leaves a count of 1, so the connection
                        // point stays open for Error.
                        if ((m_aEventSinkHelpers.Count == 0)) {
                            // Releases the runtime wrapper of the connection point. Both fields
                            // are then nulled so that the next add runs Init and looks the
                            // connection point up again.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same steps as add_ButtonDown, but the delegate is stored in the sink's ButtonUp field,
        /// so each ButtonUp subscription costs its own Advise and cookie.
        /// </summary>
        public void add_ButtonUp(_IAxisKeyPadEvents_ButtonUpEventHandler theEvent) {
            lock(this) {
                if ((m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IAxisKeyPadEvents_SinkHelper eventSink = new _IAxisKeyPadEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(eventSink, out cookie);
                eventSink.m_dwCookie = cookie;
                eventSink.m_ButtonUpDelegate = theEvent;
                m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Matches only sinks created by add_ButtonUp, because every other sink has a null ButtonUp
        /// delegate. It removes one match per call and tears down the connection when the list
        /// becomes empty.
        /// </summary>
        public void remove_ButtonUp(_IAxisKeyPadEvents_ButtonUpEventHandler theEvent) {
            lock(this) {
                if ((m_aEventSinkHelpers == null)) {
                    return;
                }
                int index = 0;
                for (
                ; (index < m_aEventSinkHelpers.Count); 
                    index = (index + 1)) {
                    _IAxisKeyPadEvents_SinkHelper eventSinkHelper = ((_IAxisKeyPadEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                    if (((eventSinkHelper.m_ButtonUpDelegate != null) 
                                && eventSinkHelper.m_ButtonUpDelegate.Equals(theEvent))) {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                        // For example, after two ButtonUp adds and two ButtonUp removes, the count
                        // reaches 0 on the second remove, and only then is the connection point
                        // released.
                        if ((m_aEventSinkHelpers.Count == 0)) {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same steps as the other add methods, with the delegate kept in the sink's Error field;
        /// Error subscriptions count toward the shared list like any other.
        /// </summary>
        public void add_Error(_IAxisKeyPadEvents_ErrorEventHandler theEvent) {
            lock(this) {
                if ((m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IAxisKeyPadEvents_SinkHelper eventSink = new _IAxisKeyPadEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(eventSink, out cookie);
                eventSink.m_dwCookie = cookie;
                eventSink.m_ErrorDelegate = theEvent;
                m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Removes the first sink whose Error delegate equals the argument, unadvising its cookie
        /// and releasing the connection point once no sinks of any kind remain.
        /// </summary>
        public void remove_Error(_IAxisKeyPadEvents_ErrorEventHandler theEvent) {
            lock(this) {
                if ((m_aEventSinkHelpers == null)) {
                    return;
                }
                int index = 0;
                for (
                ; (index < m_aEventSinkHelpers.Count); 
                    index = (index + 1)) {
                    _IAxisKeyPadEvents_SinkHelper eventSinkHelper = ((_IAxisKeyPadEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                    if (((eventSinkHelper.m_ErrorDelegate != null) 
                                && eventSinkHelper.m_ErrorDelegate.Equals(theEvent))) {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                        if ((m_aEventSinkHelpers.Count == 0)) {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// The cast runs here, so an object that is not a connection point container fails at
        /// construction with InvalidCastException. Finding the connection point waits for the first
        /// add.
        /// </summary>
        public _IAxisKeyPadEvents_EventProvider(object container) {
            m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container)), false);
        }
        
        /// <summary>
        /// Hands teardown to Cleanup and then suppresses finalization, so no finalizer runs for
        /// this instance after an explicit Dispose.
        /// </summary>
        public void Dispose() {
            this.Cleanup();
            System.GC.SuppressFinalize(this);
        }
    }
    #endregion

    #region Classes
    /// <summary>
    /// ComImport class: the GUID is the COM class id, so constructing it with new creates the COM
    /// object. ClassInterfaceType.None means no class interface is generated, and callers reach
    /// members through the listed interfaces. ComSourceInterfaces names the event source interface
    /// in a null-delimited list, and the TypeLibType value 2 is TypeLibTypeFlags.FCanCreate.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("EAF0CE54-D6BD-4D84-BD30-B02146944DEE")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces("AxisJoystickModuleLib._IAxisJogDialEvents\0\0")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((System.Int16) 2)]
    public class AxisJogDialClass : AxisJoystickModuleLib.IAxisJogDial, AxisJoystickModuleLib.AxisJogDial, AxisJoystickModuleLib._IAxisJogDialEvents_Event {
        
        // AxisJogDial
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        public virtual extern  void Activate() ;
        
        /// <summary>
        /// InternalCall with extern means no managed body exists; the runtime forwards the call to
        /// the COM object through the interface that declares it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2)]
        public virtual extern  void DeActivate() ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        public virtual extern  void Close() ;
        
        /// <summary>
        /// The property has no DispId on the class, so its COM binding comes from the interface
        /// declaration of Id.
        /// </summary>
        public virtual extern int Id { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
        
        /// <summary>
        /// Extern events have no managed storage; subscribing goes through the
        /// _IAxisJogDialEvents_Event interface that this class implements.
        /// </summary>
        public virtual extern event AxisJoystickModuleLib._IAxisJogDialEvents_ButtonDownEventHandler ButtonDown;
        public virtual extern event AxisJoystickModuleLib._IAxisJogDialEvents_ButtonUpEventHandler ButtonUp;
        public virtual extern event AxisJoystickModuleLib._IAxisJogDialEvents_ShuttleMoveEventHandler ShuttleMove;
        public virtual extern event AxisJoystickModuleLib._IAxisJogDialEvents_JogMoveEventHandler JogMove;
        public virtual extern event AxisJoystickModuleLib._IAxisJogDialEvents_ErrorEventHandler Error;
    }

    /// <summary>
    /// It has no ComSourceInterfaces attribute, so this handler raises no events; it only
    /// enumerates jog dials and looks them up.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("7CC50CF7-AB83-4DF7-80A9-CA43FB554BBB")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((System.Int16) 2)]
    public class AxisJogDialHandlerClass : AxisJoystickModuleLib.IAxisJogDialHandler, AxisJoystickModuleLib.AxisJogDialHandler {
        
        // AxisJogDialHandler
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        public virtual extern int EnumerateJogDials() ;
        
        /// <summary>
        /// The result is marshaled as a COM interface pointer and arrives typed as the AxisJogDial
        /// interface, not as AxisJogDialClass.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(2)]
        public virtual extern AxisJoystickModuleLib.AxisJogDial GetJogDial([System.Runtime.InteropServices.In()] int index) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(3)]
        public virtual extern AxisJoystickModuleLib.AxisJogDial GetJogDialById([System.Runtime.InteropServices.In()] int jogDialId) ;
        
        /// <summary>
        /// The name crosses to COM as a BSTR, so the runtime allocates a BSTR for the call and
        /// frees it afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(4)]
        public virtual extern AxisJoystickModuleLib.AxisJogDial GetJogDialByName([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name) ;
    }

    /// <summary>
    /// Creatable joystick class whose events come from _IAxisJoystickEvents. Its DispIds start at
    /// 13 for Activate, following the IAxisJoystick interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("A087542B-DF45-4CCA-8E4D-8BE8BD243547")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces("AxisJoystickModuleLib._IAxisJoystickEvents\0\0")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((System.Int16) 2)]
    public class AxisJoystickClass : AxisJoystickModuleLib.IAxisJoystick, AxisJoystickModuleLib.AxisJoystick, AxisJoystickModuleLib._IAxisJoystickEvents_Event {
        
        // AxisJoystick
        public virtual extern int Id { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// The product GUID comes back as a BSTR string, not a System.Guid, so callers who need a
        /// Guid must parse it.
        /// </summary>
        public virtual extern string ProductGuid { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(13)]
        public virtual extern  void Activate() ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(14)]
        public virtual extern  void DeActivate() ;
        
        /// <summary>
        /// Reads one axis's settings into the out parameters. The parameter order matches
        /// SetConfiguration, so a read followed by a write with changed values keeps the remaining
        /// fields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(15)]
        public virtual extern  void GetConfiguration([System.Runtime.InteropServices.In()] int axis, out int deadzone, out int overlap, out int threshold, out float sensitivity, out float curveCoeff, out bool inverted) ;
        
        /// <summary>
        /// Writes the same seven values, per axis, that GetConfiguration returns. The bools use the
        /// runtime's default COM bool marshaling.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(16)]
        public virtual extern  void SetConfiguration([System.Runtime.InteropServices.In()] int axis, [System.Runtime.InteropServices.In()] int deadzone, [System.Runtime.InteropServices.In()] int overlap, [System.Runtime.InteropServices.In()] int threshold, [System.Runtime.InteropServices.In()] float sensitivity, [System.Runtime.InteropServices.In()] float curveCoeff, [System.Runtime.InteropServices.In()] bool inverted) ;
        
        /// <summary>
        /// Both axes are plain ints; a CAMERA_AXIS value must be cast to int to be passed as the
        /// camera axis.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(17)]
        public virtual extern  void MapAxis([System.Runtime.InteropServices.In()] int joystickAxis, [System.Runtime.InteropServices.In()] int cameraAxis) ;
        
        /// <summary>
        /// The window handle is a 64-bit long, so an IntPtr handle has to be converted, for example
        /// with ToInt64, before this call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(18)]
        public virtual extern  void SetParent([System.Runtime.InteropServices.In()] long parentWindow, [System.Runtime.InteropServices.In()] bool foregroundRequired) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(19)]
        public virtual extern  void Close() ;
        
        /// <summary>
        /// Takes the owning window as a long, in the same form as SetParent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(20)]
        public virtual extern  void RunControlPanel([System.Runtime.InteropServices.In()] long owningWindow) ;
        
        /// <summary>
        /// All three strings cross as BSTRs, in the order proxy name, user name, password.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(21)]
        public virtual extern  void SetProxy([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string proxyName, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Username, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password) ;
        
        /// <summary>
        /// Five event kinds, each an extern event routed through the _IAxisJoystickEvents_Event
        /// interface.
        /// </summary>
        public virtual extern event AxisJoystickModuleLib._IAxisJoystickEvents_ButtonDownEventHandler ButtonDown;
        public virtual extern event AxisJoystickModuleLib._IAxisJoystickEvents_ButtonUpEventHandler ButtonUp;
        public virtual extern event AxisJoystickModuleLib._IAxisJoystickEvents_JoystickMoveEventHandler JoystickMove;
        public virtual extern event AxisJoystickModuleLib._IAxisJoystickEvents_StatusChangeEventHandler StatusChange;
        public virtual extern event AxisJoystickModuleLib._IAxisJoystickEvents_ErrorEventHandler Error;
    }

    /// <summary>
    /// Like the other handlers, it adds lookups by instance GUID and by product GUID, both passed
    /// as BSTR strings.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("5C28E4D4-539F-4C9B-87EA-E483D9AF37A8")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((System.Int16) 2)]
    public class AxisJoystickHandlerClass : AxisJoystickModuleLib.IAxisJoystickHandler, AxisJoystickModuleLib.AxisJoystickHandler {
        
        // AxisJoystickHandler
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        public virtual extern int EnumerateJoysticks() ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(2)]
        public virtual extern AxisJoystickModuleLib.AxisJoystick GetJoystick([System.Runtime.InteropServices.In()] int index) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(3)]
        public virtual extern AxisJoystickModuleLib.AxisJoystick GetJoystickById([System.Runtime.InteropServices.In()] int joystickId) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(4)]
        public virtual extern AxisJoystickModuleLib.AxisJoystick GetJoystickByName([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name) ;
        
        /// <summary>
        /// The instance GUID is given as text, not as a System.Guid, so the caller formats it
        /// before the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(5)]
        public virtual extern AxisJoystickModuleLib.AxisJoystick GetJoystickByGuid([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string instanceGuid) ;
        
        /// <summary>
        /// It takes the same text form that the ProductGuid property returns, so a value read from
        /// one joystick can be passed back here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(6)]
        public virtual extern AxisJoystickModuleLib.AxisJoystick GetJoystickByProductGuid([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ProductGuid) ;
    }

    /// <summary>
    /// Creatable keypad class. It implements the same _IAxisKeyPadEvents_Event interface as
    /// _IAxisKeyPadEvents_EventProvider, and its events come from _IAxisKeyPadEvents.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("220265B4-F56A-497E-8EA8-B75DAD88A4A2")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces("AxisJoystickModuleLib._IAxisKeyPadEvents\0\0")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((System.Int16) 2)]
    public class AxisKeyPadClass : AxisJoystickModuleLib.IAxisKeyPad, AxisJoystickModuleLib.AxisKeyPad, AxisJoystickModuleLib._IAxisKeyPadEvents_Event {
        
        // AxisKeyPad
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        public virtual extern  void Activate() ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2)]
        public virtual extern  void DeActivate() ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        public virtual extern  void Close() ;
        
        /// <summary>
        /// Unlike most methods here, the parameters carry no In attribute, so they use default
        /// by-value marshaling, with the bool going through the runtime's default COM bool
        /// conversion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4)]
        public virtual extern  void SetBackLight(int theKey, bool theState) ;
        
        /// <summary>
        /// The property has no DispId on the class, and it sits between DispId 4 and DispId 7 in
        /// declaration order.
        /// </summary>
        public virtual extern int Id { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
        
        /// <summary>
        /// Turns the backlight on or off for every key in one call instead of a SetBackLight call
        /// per key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(7)]
        public virtual extern  void SetAllKeysBackLight(bool theState) ;
        
        /// <summary>
        /// Takes the brightness as an int; this code checks no range.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(8)]
        public virtual extern  void SetAllKeysBackLightBrightness(int theLevel) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(9)]
        public virtual extern  void SetDisplayState(bool theState) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(10)]
        public virtual extern  void SetDisplayContrast(int theLevel) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(11)]
        public virtual extern  void ClearDisplay() ;
        
        /// <summary>
        /// The text crosses as a BSTR; the row and allign arguments are plain ints passed through
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(12)]
        public virtual extern  void SetDisplayTextRow(int row, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string text, int allign) ;
        
        /// <summary>
        /// Sends a single BSTR string for the whole display, in place of a per-row call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(13)]
        public virtual extern  void SetDisplayText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string text) ;
        
        public virtual extern event AxisJoystickModuleLib._IAxisKeyPadEvents_ButtonDownEventHandler ButtonDown;
        public virtual extern event AxisJoystickModuleLib._IAxisKeyPadEvents_ButtonUpEventHandler ButtonUp;
        public virtual extern event AxisJoystickModuleLib._IAxisKeyPadEvents_ErrorEventHandler Error;
    }

    /// <summary>
    /// Keypad handler with the same shape as the jog dial handler: enumerate, then look a keypad up
    /// by index, by id or by BSTR name.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("7A72DE87-60CD-446E-9CE7-074DA5DA4FCF")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((System.Int16) 2)]
    public class AxisKeyPadHandlerClass : AxisJoystickModuleLib.IAxisKeyPadHandler, AxisJoystickModuleLib.AxisKeyPadHandler {
        
        // AxisKeyPadHandler
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        public virtual extern int EnumerateKeyPads() ;
        
        /// <summary>
        /// Returns the keypad as the AxisKeyPad interface, marshaled as a COM interface pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(2)]
        public virtual extern AxisJoystickModuleLib.AxisKeyPad GetKeyPad([System.Runtime.InteropServices.In()] int index) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(3)]
        public virtual extern AxisJoystickModuleLib.AxisKeyPad GetKeyPadById([System.Runtime.InteropServices.In()] int keyPadId) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(4)]
        public virtual extern AxisJoystickModuleLib.AxisKeyPad GetKeyPadByName([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name) ;
    }
    #endregion

    #region Interfaces
    /// <summary>
    /// Explicit values 0, 1 and 2. Nothing in these declarations ties the enum to an axis parameter
    /// by type.
    /// </summary>
    public enum CAMERA_AXIS {
        
        CAMERA_AXIS_PAN = 0,
        
        CAMERA_AXIS_TILT = 1,
        
        CAMERA_AXIS_ZOOM = 2,
    }

    /// <summary>
    /// A dual, non-extensible interface with no InterfaceType attribute, so the runtime treats it
    /// as dual. For a ComImport interface, member declaration order fixes the vtable slots, so
    /// reordering or inserting members breaks calls into the COM object.
    /// </summary>
    [System.Runtime.InteropServices.ComImport,
     System.Runtime.InteropServices.GuidAttribute("B8A4B223-7E91-4FC6-97BD-DAA2E33A903E"),
     System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IAxisJogDial {
        
        // AxisJogDial
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(1)]
        void Activate() ;
        
        /// <summary>
        /// DispIds 1 to 3 follow declaration order here, which late-bound IDispatch callers rely
        /// on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(2)]
        void DeActivate() ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(3)]
        void Close() ;
        
        /// <summary>
        /// The device id that its events carry. Its DispId and slot are not in the files.
        /// </summary>
        int Id { get; }
    }

    /// <summary>
    /// The handler interface behind AxisJogDialHandlerClass. Its four members keep DispIds 1 to 4
    /// in declaration order, which also fixes their vtable slots.
    /// </summary>
    [System.Runtime.InteropServices.ComImport,
     System.Runtime.InteropServices.GuidAttribute("BAD45FCA-F430-4E35-874D-B0CDD06F9785"),
     System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IAxisJogDialHandler {
        
        // AxisJogDialHandler
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(1)]
        int EnumerateJogDials() ;
        
        /// <summary>
        /// GetJogDial, GetJogDialById and GetJogDialByName all return the AxisJogDial interface
        /// marshaled as an interface pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(2)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        AxisJoystickModuleLib.AxisJogDial GetJogDial([System.Runtime.InteropServices.In()] int index) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(3)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        AxisJoystickModuleLib.AxisJogDial GetJogDialById([System.Runtime.InteropServices.In()] int jogDialId) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        AxisJoystickModuleLib.AxisJogDial GetJogDialByName([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name) ;
    }

    /// <summary>
    /// The joystick's dual interface. Id and ProductGuid lead the vtable, so Activate and
    /// everything after it depend on those two properties staying first.
    /// </summary>
    [System.Runtime.InteropServices.ComImport,
     System.Runtime.InteropServices.GuidAttribute("734363E5-427A-4D69-90AB-51D1451CA2C4"),
     System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IAxisJoystick {
        
        // AxisJoystick
        /// <summary>
        /// The device id that its events carry, and its DirectInput product GUID as text. They stand
        /// in the DispId 1 to 12 range ahead of Activate; their own DispIds are not in the files.
        /// </summary>
        int Id { get; }
        
        /// <summary>
        /// It has no MethodImpl attribute, unlike the methods below, and is returned as a BSTR.
        /// </summary>
        string ProductGuid { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(13)]
        void Activate() ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(14)]
        void DeActivate() ;
        
        /// <summary>
        /// The out parameters are filled by the COM object; the runtime copies each one back into
        /// the caller's variable when the call returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(15)]
        void GetConfiguration([System.Runtime.InteropServices.In()] int axis, out int deadzone, out int overlap, out int threshold, out float sensitivity, out float curveCoeff, out bool inverted) ;
        
        /// <summary>
        /// All seven parameters are In, including the float sensitivity and curve coefficient and
        /// the bool inverted flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(16)]
        void SetConfiguration([System.Runtime.InteropServices.In()] int axis, [System.Runtime.InteropServices.In()] int deadzone, [System.Runtime.InteropServices.In()] int overlap, [System.Runtime.InteropServices.In()] int threshold, [System.Runtime.InteropServices.In()] float sensitivity, [System.Runtime.InteropServices.In()] float curveCoeff, [System.Runtime.InteropServices.In()] bool inverted) ;
        
        /// <summary>
        /// DispId 17. It takes a joystick axis and a camera axis, both as ints.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(17)]
        void MapAxis([System.Runtime.InteropServices.In()] int joystickAxis, [System.Runtime.InteropServices.In()] int cameraAxis) ;
        
        /// <summary>
        /// The long parameter and the bool form its signature, and it has to stay the same in
        /// AxisJoystickClass.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(18)]
        void SetParent([System.Runtime.InteropServices.In()] long parentWindow, [System.Runtime.InteropServices.In()] bool foregroundRequired) ;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(19)]
        void Close() ;
        
        /// <summary>
        /// RunControlPanel takes the same 64-bit window value as SetParent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(20)]
        void RunControlPanel([System.Runtime.InteropServices.In()] long owningWindow) ;
        
        /// <summary>
        /// The last vtable slot of the interface; new members belong after it so that the existing
        /// slots stay in place.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
         System.Runtime.InteropServices.DispId(21)]
        void SetProxy([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string proxyName, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Username, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password) ;
    }
    #endregion

    #pragma warning restore 1591
}
