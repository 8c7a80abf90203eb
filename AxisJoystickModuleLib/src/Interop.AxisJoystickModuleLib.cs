#pragma warning disable 1591

namespace AxisJoystickModuleLib {
    using System;
    
    
    /// <summary>
    ///   dispinterface _IAxisJoystickEvents
    ///   </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IAxisJoystickEvents_SinkHelper : _IAxisJoystickEvents {
        /// <summary>
        /// Target for ButtonDown callbacks on this sink. Each add accessor of the joystick provider
        /// fills just one of these five delegate fields on a fresh sink, so such a sink forwards a
        /// single kind of event.
        /// </summary>
        public AxisJoystickModuleLib._IAxisJoystickEvents_ButtonDownEventHandler m_ButtonDownDelegate;
        
        /// <summary>
        /// Set only by the provider's ButtonUp add accessor; stays null in sinks created for any
        /// other event.
        /// </summary>
        public AxisJoystickModuleLib._IAxisJoystickEvents_ButtonUpEventHandler m_ButtonUpDelegate;
        
        /// <summary>
        /// Set only by the JoystickMove add accessor; the only delegate here that takes four ints.
        /// </summary>
        public AxisJoystickModuleLib._IAxisJoystickEvents_JoystickMoveEventHandler m_JoystickMoveDelegate;
        
        /// <summary>
        /// Set only by the StatusChange add accessor; receives three ints.
        /// </summary>
        public AxisJoystickModuleLib._IAxisJoystickEvents_StatusChangeEventHandler m_StatusChangeDelegate;
        
        /// <summary>
        /// Set only by the Error add accessor; the only delegate here that also receives a string.
        /// </summary>
        public AxisJoystickModuleLib._IAxisJoystickEvents_ErrorEventHandler m_ErrorDelegate;
        
        /// <summary>
        /// Cookie returned by IConnectionPoint.Advise for this sink. Remove passes it to Unadvise
        /// so the source drops exactly this registration. It stays 0 until Advise returns.
        /// </summary>
        public int m_dwCookie;
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        public void ButtonDown(int lX1, int lX2) {
            // The source calls ButtonDown on every advised sink, including sinks created for other
            // events, so this null check makes those sinks ignore the call. Both arguments are
            // passed on unchanged.
            if ((this.m_ButtonDownDelegate != null)) {
                this.m_ButtonDownDelegate(lX1, lX2);
            }
            else {
            }
        }
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        public void ButtonUp(int lX1, int lX2) {
            // Same forwarding rule as ButtonDown: only a sink created by the ButtonUp add accessor
            // has a delegate here, and every other sink drops the call.
            if ((this.m_ButtonUpDelegate != null)) {
                this.m_ButtonUpDelegate(lX1, lX2);
            }
            else {
            }
        }
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        /// <param name="lX3">
        /// Parameter lX3 of type int
        ///</param>
        /// <param name="lX4">
        /// Parameter lX4 of type int
        ///</param>
        public void JoystickMove(int lX1, int lX2, int lX3, int lX4) {
            // Forwards all four ints in their original order; sinks subscribed to any other event
            // skip it.
            if ((this.m_JoystickMoveDelegate != null)) {
                this.m_JoystickMoveDelegate(lX1, lX2, lX3, lX4);
            }
            else {
            }
        }
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        /// <param name="lX3">
        /// Parameter lX3 of type int
        ///</param>
        public void StatusChange(int lX1, int lX2, int lX3) {
            // Forwards the three ints unchanged, and only when this sink was created for
            // StatusChange.
            if ((this.m_StatusChangeDelegate != null)) {
                this.m_StatusChangeDelegate(lX1, lX2, lX3);
            }
            else {
            }
        }
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        /// <param name="bsX3">
        /// Parameter bsX3 of type string
        ///</param>
        public void Error(int lX1, int lX2, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bsX3) {
            // bsX3 arrives as a COM BSTR, is marshaled in as a managed string, and is forwarded
            // together with lX1 and lX2 when this sink was created for Error.
            if ((this.m_ErrorDelegate != null)) {
                this.m_ErrorDelegate(lX1, lX2, bsX3);
            }
            else {
            }
        }
        
        /// <summary>
        /// Internal, so only this assembly creates sinks. It starts with cookie 0 and every
        /// delegate null, so every callback on it is ignored until a provider fills one field.
        /// </summary>
        internal _IAxisJoystickEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_ButtonDownDelegate = null;
            this.m_ButtonUpDelegate = null;
            this.m_JoystickMoveDelegate = null;
            this.m_StatusChangeDelegate = null;
            this.m_ErrorDelegate = null;
        }
    }
    
    /// <summary>
    ///   EventProvider class for _IAxisJoystickEvents
    ///   </summary>
    internal sealed partial class _IAxisJoystickEvents_EventProvider : global::AxisJoystickModuleLib._IAxisJoystickEvents_Event, System.IDisposable {
        
        /// <summary>
        /// Held weakly (trackResurrection false, set in the constructor), so the provider by itself
        /// does not keep the COM source object reachable. Init reads its Target when a connection
        /// is first needed.
        /// </summary>
        private System.WeakReference m_wkConnectionPointContainer;
        
        /// <summary>
        /// One sink helper per added handler, across all five events, in order of subscription. It
        /// is null before the first add and again after the last sink is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Connection point shared by every sink of this provider. Null means no connection is
        /// active, which each add accessor uses as the signal to call Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Asks the source object, through the weakly held container, for the connection point of
        /// the interface named by tmpIID, then starts an empty sink list. It is called from the add
        /// accessors under the provider's monitor whenever m_ConnectionPoint is null.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tmpConnectionPoint = null;
            // Interface ID passed to FindConnectionPoint. It must name the interface that
            // _IAxisJoystickEvents_SinkHelper implements, since the sinks are handed to the
            // connection point found with it.
            System.Guid tmpIID = new System.Guid(0x9be025df, 0xefb6, 0x42ac, 0xaa, 0xde, 0xe5, 0x7d, 0xdc, 0x13, 0xc4, 0xd5);
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
            // Kept for all later Advise, Unadvise and ReleaseComObject calls in the accessors.
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(tmpConnectionPoint));
            // A new list on every Init, so a provider reconnected after full teardown starts with
            // no earlier sinks.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        ///   Event interface AxisJoystickModuleLib._IAxisJoystickEvents_ButtonDownEventHandler
        ///   </summary>
        public event AxisJoystickModuleLib._IAxisJoystickEvents_ButtonDownEventHandler ButtonDown {
            // Each call creates and advises a new sink, even for a handler that is already
            // subscribed. Adding the same handler twice gives two sinks, so it runs twice per
            // event.
            add {
                global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper eventSink;
                int eventCookie;
                // Locks the provider itself, so all add and remove accessors of this provider run
                // one at a time and see m_ConnectionPoint and m_aEventSinkHelpers change together.
                // The finally block releases the lock even when Advise throws.
                System.Threading.Monitor.Enter(this);
                try {
                    // Connects lazily on the first subscription, or on the first one after the
                    // last sink was removed.
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    eventSink = new global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper();
                    eventCookie = 0;
                    // Registers the sink with the source and receives its cookie. If Advise
                    // throws, the accessor exits before the delegate is stored or the sink is
                    // listed.
                    this.m_ConnectionPoint.Advise(eventSink, out eventCookie);
                    eventSink.m_dwCookie = eventCookie;
                    // Combining the still-null field with value yields value itself, so the field
                    // holds exactly the handler that remove later compares with Equals.
                    eventSink.m_ButtonDownDelegate = ((AxisJoystickModuleLib._IAxisJoystickEvents_ButtonDownEventHandler)(System.Delegate.Combine(eventSink.m_ButtonDownDelegate, value)));
                    // Listed after a successful Advise, so every listed sink has a valid cookie
                    // for Unadvise.
                    this.m_aEventSinkHelpers.Add(eventSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Removes one subscription: the first sink, in subscription order, whose ButtonDown
            // delegate equals value. Removing a handler that was never added, or removing when the
            // list is null, changes nothing.
            remove {
                int eventCookie;
                global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper eventSink;
                int index;
                int count;
                // Takes the same monitor as add, so a removal cannot interleave with an Init or an
                // Advise on this provider.
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        // count is read before RemoveAt, so count == 1 below means the list has
                        // just become empty. The loop breaks right after any removal, so the
                        // indices shifted by RemoveAt are never read.
                        count = this.m_aEventSinkHelpers.Count;
                        for (index = 0; (index < count); index = (index + 1)) {
                            eventSink = ((global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // Sinks created for other events hold null here and are skipped.
                            // Delegate Equals compares target and method, so a separately created
                            // delegate for the same method and instance still matches.
                            if ((eventSink.m_ButtonDownDelegate != null)) {
                                if (eventSink.m_ButtonDownDelegate.Equals(value)) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    // Tells the source to stop calling this sink, using the cookie
                                    // saved when it was advised.
                                    this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                    // Example: with a ButtonDown sink and a StatusChange sink,
                                    // count is 2 and the connection point is kept. With one sink,
                                    // count is 1 and the list is now empty, so the connection
                                    // point is released and both fields are cleared for the next
                                    // add's Init.
                                    if ((count == 1)) {
                                        // Drops the runtime callable wrapper's reference to the
                                        // connection point now that no sink uses it.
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
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        ///   Event interface AxisJoystickModuleLib._IAxisJoystickEvents_ButtonUpEventHandler
        ///   </summary>
        public event AxisJoystickModuleLib._IAxisJoystickEvents_ButtonUpEventHandler ButtonUp {
            // Same pattern as ButtonDown: one new sink per call, sharing the connection point and
            // sink list with every other event of this provider.
            add {
                global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper eventSink;
                int eventCookie;
                System.Threading.Monitor.Enter(this);
                try {
                    // Any first add, whichever event it is for, performs the Init that all five
                    // events then share.
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    eventSink = new global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper();
                    eventCookie = 0;
                    // Advise happens under the lock before the sink is listed, so a concurrent
                    // remove never sees a listed sink without a cookie.
                    this.m_ConnectionPoint.Advise(eventSink, out eventCookie);
                    eventSink.m_dwCookie = eventCookie;
                    // Only m_ButtonUpDelegate is set, so this sink forwards ButtonUp and ignores
                    // the other four callbacks.
                    eventSink.m_ButtonUpDelegate = ((AxisJoystickModuleLib._IAxisJoystickEvents_ButtonUpEventHandler)(System.Delegate.Combine(eventSink.m_ButtonUpDelegate, value)));
                    this.m_aEventSinkHelpers.Add(eventSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Finds the first sink whose ButtonUp delegate equals value and unadvises it. Sinks
            // for other events are skipped because their ButtonUp field is null.
            remove {
                int eventCookie;
                global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper eventSink;
                int index;
                int count;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        // The loop bound is fixed here and is safe only because the loop breaks
                        // after the single RemoveAt.
                        count = this.m_aEventSinkHelpers.Count;
                        for (index = 0; (index < count); index = (index + 1)) {
                            eventSink = ((global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if ((eventSink.m_ButtonUpDelegate != null)) {
                                // When the same handler was added twice, this removes only the
                                // earlier sink; the second sink keeps receiving events until
                                // another remove.
                                if (eventSink.m_ButtonUpDelegate.Equals(value)) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                    // Uses the pre-removal count of sinks for all events, so the
                                    // connection point is released only when this was the single
                                    // remaining sink of any kind, not merely the last ButtonUp
                                    // handler.
                                    if ((count == 1)) {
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
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        ///   Event interface AxisJoystickModuleLib._IAxisJoystickEvents_JoystickMoveEventHandler
        ///   </summary>
        public event AxisJoystickModuleLib._IAxisJoystickEvents_JoystickMoveEventHandler JoystickMove {
            // Adds a JoystickMove handler through its own new sink on the shared connection point.
            add {
                global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper eventSink;
                int eventCookie;
                System.Threading.Monitor.Enter(this);
                try {
                    // A null connection point means either no handler was ever added or the last
                    // one was removed, and both cases need a fresh lookup.
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    eventSink = new global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper();
                    eventCookie = 0;
                    // The returned cookie is stored on the sink at once, since it is the only
                    // handle Unadvise accepts.
                    this.m_ConnectionPoint.Advise(eventSink, out eventCookie);
                    eventSink.m_dwCookie = eventCookie;
                    // The four-int delegate goes into the one field this sink will forward; its
                    // other fields stay null.
                    eventSink.m_JoystickMoveDelegate = ((AxisJoystickModuleLib._IAxisJoystickEvents_JoystickMoveEventHandler)(System.Delegate.Combine(eventSink.m_JoystickMoveDelegate, value)));
                    this.m_aEventSinkHelpers.Add(eventSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Undoes one JoystickMove subscription; a handler not found leaves the list, the
            // cookie and the connection point as they were.
            remove {
                int eventCookie;
                global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper eventSink;
                int index;
                int count;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        count = this.m_aEventSinkHelpers.Count;
                        for (index = 0; (index < count); index = (index + 1)) {
                            eventSink = ((global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // A null field marks a sink made for another event, so it cannot match
                            // here.
                            if ((eventSink.m_JoystickMoveDelegate != null)) {
                                if (eventSink.m_JoystickMoveDelegate.Equals(value)) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                    // Example: three JoystickMove handlers give count 3, and
                                    // removing one leaves two sinks and the connection point. The
                                    // third removal sees count 1 and tears the connection down.
                                    if ((count == 1)) {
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
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        ///   Event interface AxisJoystickModuleLib._IAxisJoystickEvents_StatusChangeEventHandler
        ///   </summary>
        public event AxisJoystickModuleLib._IAxisJoystickEvents_StatusChangeEventHandler StatusChange {
            // Adds a StatusChange handler; the sink created here forwards only StatusChange calls.
            add {
                global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper eventSink;
                int eventCookie;
                // Lock order matters: Init, Advise and the list update must happen together or a
                // remove could find the list and connection point out of step.
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    eventSink = new global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper();
                    eventCookie = 0;
                    // Registers the new sink so the source starts calling it; the cookie comes
                    // back through the out parameter.
                    this.m_ConnectionPoint.Advise(eventSink, out eventCookie);
                    eventSink.m_dwCookie = eventCookie;
                    // With the field still null, the stored delegate is value itself.
                    eventSink.m_StatusChangeDelegate = ((AxisJoystickModuleLib._IAxisJoystickEvents_StatusChangeEventHandler)(System.Delegate.Combine(eventSink.m_StatusChangeDelegate, value)));
                    // The sink is listed under the same lock that covers the Advise call.
                    this.m_aEventSinkHelpers.Add(eventSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Undoes the earliest StatusChange subscription whose delegate equals value.
            remove {
                int eventCookie;
                global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper eventSink;
                int index;
                int count;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        count = this.m_aEventSinkHelpers.Count;
                        for (index = 0; (index < count); index = (index + 1)) {
                            eventSink = ((global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if ((eventSink.m_StatusChangeDelegate != null)) {
                                // Matching uses delegate equality, not reference identity, so the
                                // handler passed in need not be the exact delegate instance that
                                // was added.
                                if (eventSink.m_StatusChangeDelegate.Equals(value)) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                    // Releases the connection point only when the list has just
                                    // become empty, so sinks for other events stay advised.
                                    if ((count == 1)) {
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
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        ///   Event interface AxisJoystickModuleLib._IAxisJoystickEvents_ErrorEventHandler
        ///   </summary>
        public event AxisJoystickModuleLib._IAxisJoystickEvents_ErrorEventHandler Error {
            // Adds an Error handler; its sink is the only kind that forwards the string argument.
            add {
                global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper eventSink;
                int eventCookie;
                System.Threading.Monitor.Enter(this);
                try {
                    // Same lazy connection as the other add accessors, so Error subscriptions
                    // share the single connection point.
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    eventSink = new global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper();
                    eventCookie = 0;
                    // Each subscription gets its own registration on the connection point and its
                    // own cookie.
                    this.m_ConnectionPoint.Advise(eventSink, out eventCookie);
                    eventSink.m_dwCookie = eventCookie;
                    // Stores the handler that receives two ints and a string; the other delegate
                    // fields of this sink stay null.
                    eventSink.m_ErrorDelegate = ((AxisJoystickModuleLib._IAxisJoystickEvents_ErrorEventHandler)(System.Delegate.Combine(eventSink.m_ErrorDelegate, value)));
                    this.m_aEventSinkHelpers.Add(eventSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Removes the earliest sink whose Error delegate equals value, unadvising it with its
            // cookie.
            remove {
                int eventCookie;
                global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper eventSink;
                int index;
                int count;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        count = this.m_aEventSinkHelpers.Count;
                        for (index = 0; (index < count); index = (index + 1)) {
                            eventSink = ((global::AxisJoystickModuleLib._IAxisJoystickEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if ((eventSink.m_ErrorDelegate != null)) {
                                // Only the first equal sink is removed, because the loop stops
                                // right after it.
                                if (eventSink.m_ErrorDelegate.Equals(value)) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                    // A count of 1 taken before RemoveAt means no sinks remain for
                                    // any event, so the connection point and list are dropped.
                                    if ((count == 1)) {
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
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <param name="o">
        /// Parameter o of type object
        ///</param>
        public _IAxisJoystickEvents_EventProvider(object o) {
            // Casts o to IConnectionPointContainer at once, so a non-null object without that
            // interface fails here with an InvalidCastException. Only a weak reference is kept,
            // and no connection point is looked up until a handler is added.
            m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(o)), false);
        }
        
        /// <summary>
        /// Hands teardown to Cleanup, then SuppressFinalize removes this object from finalization
        /// so the GC does not call a finalizer on it later.
        /// </summary>
        public void Dispose() {
            this.Cleanup();
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    ///   dispinterface _IAxisJogDialEvents
    ///   </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IAxisJogDialEvents_SinkHelper : _IAxisJogDialEvents {
        /// <summary>
        /// Target for jog dial ButtonDown callbacks. As in the joystick sink, each add accessor of
        /// the jog dial provider fills just one of these five fields on a fresh sink.
        /// </summary>
        public AxisJoystickModuleLib._IAxisJogDialEvents_ButtonDownEventHandler m_ButtonDownDelegate;
        
        /// <summary>
        /// Set only by the jog dial ButtonUp add accessor.
        /// </summary>
        public AxisJoystickModuleLib._IAxisJogDialEvents_ButtonUpEventHandler m_ButtonUpDelegate;
        
        /// <summary>
        /// Set only by the ShuttleMove add accessor; receives two ints.
        /// </summary>
        public AxisJoystickModuleLib._IAxisJogDialEvents_ShuttleMoveEventHandler m_ShuttleMoveDelegate;
        
        /// <summary>
        /// Set only by the JogMove add accessor; receives two ints.
        /// </summary>
        public AxisJoystickModuleLib._IAxisJogDialEvents_JogMoveEventHandler m_JogMoveDelegate;
        
        /// <summary>
        /// Set only by the jog dial Error add accessor; the only delegate here with a string
        /// parameter.
        /// </summary>
        public AxisJoystickModuleLib._IAxisJogDialEvents_ErrorEventHandler m_ErrorDelegate;
        
        /// <summary>
        /// Advise cookie for this sink, read back by remove for Unadvise. It stays 0 until Advise
        /// returns.
        /// </summary>
        public int m_dwCookie;
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        public void ButtonDown(int lX1, int lX2) {
            // Every advised jog dial sink receives this call, and the null check keeps sinks made
            // for other events silent.
            if ((this.m_ButtonDownDelegate != null)) {
                this.m_ButtonDownDelegate(lX1, lX2);
            }
            else {
            }
        }
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        public void ButtonUp(int lX1, int lX2) {
            // Forwards lX1 and lX2 only when this sink was created for ButtonUp.
            if ((this.m_ButtonUpDelegate != null)) {
                this.m_ButtonUpDelegate(lX1, lX2);
            }
            else {
            }
        }
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        public void ShuttleMove(int lX1, int lX2) {
            // Forwards both ints unchanged, and only from a sink created by the ShuttleMove add
            // accessor.
            if ((this.m_ShuttleMoveDelegate != null)) {
                this.m_ShuttleMoveDelegate(lX1, lX2);
            }
            else {
            }
        }
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        public void JogMove(int lX1, int lX2) {
            // Forwards both ints unchanged, and only from a sink created by the JogMove add
            // accessor.
            if ((this.m_JogMoveDelegate != null)) {
                this.m_JogMoveDelegate(lX1, lX2);
            }
            else {
            }
        }
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        /// <param name="bsX3">
        /// Parameter bsX3 of type string
        ///</param>
        public void Error(int lX1, int lX2, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bsX3) {
            // The BSTR argument is marshaled in as a managed string and passed on with the two
            // ints.
            if ((this.m_ErrorDelegate != null)) {
                this.m_ErrorDelegate(lX1, lX2, bsX3);
            }
            else {
            }
        }
        
        /// <summary>
        /// Internal, so only this assembly creates sinks; with every delegate null, callbacks are
        /// ignored until a provider fills one field.
        /// </summary>
        internal _IAxisJogDialEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_ButtonDownDelegate = null;
            this.m_ButtonUpDelegate = null;
            this.m_ShuttleMoveDelegate = null;
            this.m_JogMoveDelegate = null;
            this.m_ErrorDelegate = null;
        }
    }
    
    /// <summary>
    ///   EventProvider class for _IAxisJogDialEvents
    ///   </summary>
    internal sealed partial class _IAxisJogDialEvents_EventProvider : global::AxisJoystickModuleLib._IAxisJogDialEvents_Event, System.IDisposable {
        
        /// <summary>
        /// Weak, so the provider does not keep the jog dial source object reachable on its own;
        /// Init reads its Target.
        /// </summary>
        private System.WeakReference m_wkConnectionPointContainer;
        
        /// <summary>
        /// One sink per added handler across all five jog dial events; null before the first add
        /// and after the last sink is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Shared connection point for all jog dial sinks; null tells the add accessors to call
        /// Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Looks up the connection point for the interface named by tmpIID on the source object and
        /// starts a new empty sink list. It runs under the provider's monitor whenever an add finds
        /// no connection point.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tmpConnectionPoint = null;
            // Interface ID passed to FindConnectionPoint; it must name the interface that
            // _IAxisJogDialEvents_SinkHelper implements.
            System.Guid tmpIID = new System.Guid(0x4f12a272, 0x8d8f, 0x48ea, 0xbe, 0xc2, 0xb8, 0x9f, 0xb4, 0x4a, 0x0, 0xaf);
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
            // Kept for the Advise, Unadvise and ReleaseComObject calls in the accessors.
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(tmpConnectionPoint));
            // A new list on every Init, so no sink from an earlier connection carries over.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        ///   Event interface AxisJoystickModuleLib._IAxisJogDialEvents_ButtonDownEventHandler
        ///   </summary>
        public event AxisJoystickModuleLib._IAxisJogDialEvents_ButtonDownEventHandler ButtonDown {
            // Creates, advises and lists a new sink for each added ButtonDown handler, even a
            // duplicate one.
            add {
                global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper eventSink;
                int eventCookie;
                // Monitor on the provider serializes every add and remove of this provider; the
                // finally block always releases it.
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    eventSink = new global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper();
                    eventCookie = 0;
                    // If Advise throws, neither the delegate nor the list entry is created.
                    this.m_ConnectionPoint.Advise(eventSink, out eventCookie);
                    eventSink.m_dwCookie = eventCookie;
                    // Combining with the null field yields value, which remove later compares with
                    // Equals.
                    eventSink.m_ButtonDownDelegate = ((AxisJoystickModuleLib._IAxisJogDialEvents_ButtonDownEventHandler)(System.Delegate.Combine(eventSink.m_ButtonDownDelegate, value)));
                    this.m_aEventSinkHelpers.Add(eventSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Removes the first sink, in subscription order, whose ButtonDown delegate equals
            // value; unknown handlers and a null list change nothing.
            remove {
                int eventCookie;
                global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper eventSink;
                int index;
                int count;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        // count is captured before RemoveAt, so count == 1 below means the list
                        // has just emptied.
                        count = this.m_aEventSinkHelpers.Count;
                        for (index = 0; (index < count); index = (index + 1)) {
                            eventSink = ((global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if ((eventSink.m_ButtonDownDelegate != null)) {
                                if (eventSink.m_ButtonDownDelegate.Equals(value)) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                    // Example: a ButtonDown sink and a JogMove sink give count 2,
                                    // so removing ButtonDown keeps the connection point for the
                                    // JogMove sink.
                                    if ((count == 1)) {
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
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        ///   Event interface AxisJoystickModuleLib._IAxisJogDialEvents_ButtonUpEventHandler
        ///   </summary>
        public event AxisJoystickModuleLib._IAxisJogDialEvents_ButtonUpEventHandler ButtonUp {
            // Same add pattern, storing the handler in m_ButtonUpDelegate of a fresh sink.
            add {
                global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper eventSink;
                int eventCookie;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    eventSink = new global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper();
                    eventCookie = 0;
                    this.m_ConnectionPoint.Advise(eventSink, out eventCookie);
                    eventSink.m_dwCookie = eventCookie;
                    // This sink forwards ButtonUp and ignores the other jog dial callbacks.
                    eventSink.m_ButtonUpDelegate = ((AxisJoystickModuleLib._IAxisJogDialEvents_ButtonUpEventHandler)(System.Delegate.Combine(eventSink.m_ButtonUpDelegate, value)));
                    this.m_aEventSinkHelpers.Add(eventSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Unadvises the earliest sink whose ButtonUp delegate equals value.
            remove {
                int eventCookie;
                global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper eventSink;
                int index;
                int count;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        count = this.m_aEventSinkHelpers.Count;
                        for (index = 0; (index < count); index = (index + 1)) {
                            eventSink = ((global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if ((eventSink.m_ButtonUpDelegate != null)) {
                                if (eventSink.m_ButtonUpDelegate.Equals(value)) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                    // Tears down the connection only when no sinks of any jog dial
                                    // event remain.
                                    if ((count == 1)) {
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
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        ///   Event interface AxisJoystickModuleLib._IAxisJogDialEvents_ShuttleMoveEventHandler
        ///   </summary>
        public event AxisJoystickModuleLib._IAxisJogDialEvents_ShuttleMoveEventHandler ShuttleMove {
            // Adds a ShuttleMove handler through its own advised sink.
            add {
                global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper eventSink;
                int eventCookie;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    eventSink = new global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper();
                    eventCookie = 0;
                    this.m_ConnectionPoint.Advise(eventSink, out eventCookie);
                    eventSink.m_dwCookie = eventCookie;
                    // Only the shuttle delegate is set; the other four fields remain null.
                    eventSink.m_ShuttleMoveDelegate = ((AxisJoystickModuleLib._IAxisJogDialEvents_ShuttleMoveEventHandler)(System.Delegate.Combine(eventSink.m_ShuttleMoveDelegate, value)));
                    this.m_aEventSinkHelpers.Add(eventSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Undoes one ShuttleMove subscription; duplicates need one remove each.
            remove {
                int eventCookie;
                global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper eventSink;
                int index;
                int count;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        count = this.m_aEventSinkHelpers.Count;
                        for (index = 0; (index < count); index = (index + 1)) {
                            eventSink = ((global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if ((eventSink.m_ShuttleMoveDelegate != null)) {
                                if (eventSink.m_ShuttleMoveDelegate.Equals(value)) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                    // Releases the connection point and clears both fields, so the
                                    // next add performs a fresh Init.
                                    if ((count == 1)) {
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
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        ///   Event interface AxisJoystickModuleLib._IAxisJogDialEvents_JogMoveEventHandler
        ///   </summary>
        public event AxisJoystickModuleLib._IAxisJogDialEvents_JogMoveEventHandler JogMove {
            // Adds a JogMove handler through its own advised sink on the shared connection point.
            add {
                global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper eventSink;
                int eventCookie;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    eventSink = new global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper();
                    eventCookie = 0;
                    this.m_ConnectionPoint.Advise(eventSink, out eventCookie);
                    eventSink.m_dwCookie = eventCookie;
                    // Only the jog delegate is set, so this sink forwards JogMove alone.
                    eventSink.m_JogMoveDelegate = ((AxisJoystickModuleLib._IAxisJogDialEvents_JogMoveEventHandler)(System.Delegate.Combine(eventSink.m_JogMoveDelegate, value)));
                    this.m_aEventSinkHelpers.Add(eventSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Removes the earliest matching JogMove sink and unadvises it with its cookie.
            remove {
                int eventCookie;
                global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper eventSink;
                int index;
                int count;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        count = this.m_aEventSinkHelpers.Count;
                        for (index = 0; (index < count); index = (index + 1)) {
                            eventSink = ((global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if ((eventSink.m_JogMoveDelegate != null)) {
                                if (eventSink.m_JogMoveDelegate.Equals(value)) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                    // A pre-removal count of 1 means this sink was the last one
                                    // for any event.
                                    if ((count == 1)) {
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
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        ///   Event interface AxisJoystickModuleLib._IAxisJogDialEvents_ErrorEventHandler
        ///   </summary>
        public event AxisJoystickModuleLib._IAxisJogDialEvents_ErrorEventHandler Error {
            // Adds an Error handler, creating the connection first if none is active.
            add {
                global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper eventSink;
                int eventCookie;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    eventSink = new global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper();
                    eventCookie = 0;
                    this.m_ConnectionPoint.Advise(eventSink, out eventCookie);
                    eventSink.m_dwCookie = eventCookie;
                    // Stores the handler that receives two ints and the marshaled string.
                    eventSink.m_ErrorDelegate = ((AxisJoystickModuleLib._IAxisJogDialEvents_ErrorEventHandler)(System.Delegate.Combine(eventSink.m_ErrorDelegate, value)));
                    this.m_aEventSinkHelpers.Add(eventSink);
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Removes the earliest sink whose Error delegate equals value.
            remove {
                int eventCookie;
                global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper eventSink;
                int index;
                int count;
                System.Threading.Monitor.Enter(this);
                try {
                    if ((this.m_aEventSinkHelpers != null)) {
                        count = this.m_aEventSinkHelpers.Count;
                        for (index = 0; (index < count); index = (index + 1)) {
                            eventSink = ((global::AxisJoystickModuleLib._IAxisJogDialEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if ((eventSink.m_ErrorDelegate != null)) {
                                if (eventSink.m_ErrorDelegate.Equals(value)) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                    // Drops the connection point only when the list has just
                                    // become empty.
                                    if ((count == 1)) {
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
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <param name="o">
        /// Parameter o of type object
        ///</param>
        public _IAxisJogDialEvents_EventProvider(object o) {
            // A non-null object without IConnectionPointContainer fails this cast at construction;
            // only a weak reference to it is kept.
            m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(o)), false);
        }
        
        /// <summary>
        /// Delegates teardown to Cleanup, then removes this object from finalization.
        /// </summary>
        public void Dispose() {
            this.Cleanup();
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    ///   dispinterface _IAxisKeyPadEvents
    ///   </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IAxisKeyPadEvents_SinkHelper : _IAxisKeyPadEvents {
        /// <summary>
        /// Target for keypad ButtonDown callbacks; a sink forwards only the events whose delegates
        /// are set here.
        /// </summary>
        public AxisJoystickModuleLib._IAxisKeyPadEvents_ButtonDownEventHandler m_ButtonDownDelegate;
        
        /// <summary>
        /// Receives keypad ButtonUp callbacks when set; otherwise those calls are dropped.
        /// </summary>
        public AxisJoystickModuleLib._IAxisKeyPadEvents_ButtonUpEventHandler m_ButtonUpDelegate;
        
        /// <summary>
        /// Receives keypad Error callbacks with their marshaled string when set.
        /// </summary>
        public AxisJoystickModuleLib._IAxisKeyPadEvents_ErrorEventHandler m_ErrorDelegate;
        
        /// <summary>
        /// Advise cookie for this sink, needed to unadvise it; 0 until a registration assigns one.
        /// </summary>
        public int m_dwCookie;
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        public void ButtonDown(int lX1, int lX2) {
            // Forwards both ints when a ButtonDown delegate is set; otherwise the call is dropped.
            if ((this.m_ButtonDownDelegate != null)) {
                this.m_ButtonDownDelegate(lX1, lX2);
            }
            else {
            }
        }
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        public void ButtonUp(int lX1, int lX2) {
            // Forwards both ints when a ButtonUp delegate is set; otherwise the call does nothing.
            if ((this.m_ButtonUpDelegate != null)) {
                this.m_ButtonUpDelegate(lX1, lX2);
            }
            else {
            }
        }
        
        /// <param name="lX1">
        /// Parameter lX1 of type int
        ///</param>
        /// <param name="lX2">
        /// Parameter lX2 of type int
        ///</param>
        /// <param name="bsX3">
        /// Parameter bsX3 of type string
        ///</param>
        public void Error(int lX1, int lX2, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bsX3) {
            // bsX3 is marshaled in from a BSTR and forwarded with the two ints only when an Error
            // delegate is set.
            if ((this.m_ErrorDelegate != null)) {
                this.m_ErrorDelegate(lX1, lX2, bsX3);
            }
            else {
            }
        }
        
        /// <summary>
        /// Internal, so only this assembly creates keypad sinks. It starts with cookie 0 and all
        /// three delegates null, so every callback is ignored until one is set.
        /// </summary>
        internal _IAxisKeyPadEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_ButtonDownDelegate = null;
            this.m_ButtonUpDelegate = null;
            this.m_ErrorDelegate = null;
        }
    }
}
#pragma warning restore 1591
