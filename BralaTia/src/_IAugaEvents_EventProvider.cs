/*
 * Connects .NET event handlers to a COM object's connection point. The constructor keeps the
 * object as a connection point container. Each add_ method, on first use, looks up the connection
 * point through Init. It then advises a new sink helper that carries one handler, and appends that
 * helper with its cookie to a list shared by all events. Each remove_ method finds the first
 * helper whose field for its event equals the handler, unadvises it and drops it from the list.
 * Once the list is empty, the connection point is released and both fields are reset, so the next
 * add starts over through Init. Every add and remove method locks the same instance.
 */
namespace BralaTia
{

    internal sealed partial class _IAugaEvents_EventProvider : _IAugaEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Set once in the constructor. Init queries it again each time the connection point has to
        /// be looked up, which is on the first add and on the first add after the list has been
        /// emptied.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer
            m_ConnectionPointContainer;

        //
        // Member variables
        //
        /// <summary>
        /// A Collection of helper classes for sinking events in connectable objects
        /// we are making calls to.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Connection point for the event interface. It is null before the first add and again
        /// after the last helper of any event is removed; a null value here is what makes the next
        /// add call Init. It is set in Init together with the helper list, and the remove methods
        /// clear both together.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        //
        // Constructor
        // Accepts as input the object supporting connectionpointcontainer interface
        //
        public _IAugaEvents_EventProvider(object RCW)
        {
            // The cast is the only work done here; the connection point is looked up later, in
            // Init. An object that does not implement IConnectionPointContainer makes this cast
            // throw InvalidCastException, so construction fails rather than the first
            // subscription.
            m_ConnectionPointContainer = (
                System.Runtime.InteropServices.ComTypes.
                IConnectionPointContainer)RCW;
        }

        //
        // Private functions
        private void Init()
        {
            // FindConnectionPoint writes into this local first, and m_ConnectionPoint is assigned
            // only after the lookup returns. A lookup that throws therefore leaves the field null,
            // and the next add calls Init again.
            System.Runtime.InteropServices.ComTypes.IConnectionPoint cp = null;
            // Identifier of the event interface whose connection point is requested. It is rebuilt
            // from this fixed byte array on each Init call.
            System.Guid g = new System.Guid(new byte[]{ 200, 185, 6, 37, 205, 120, 109,
                                                     69, 146, 44, 250, 82, 139,
                                                     234, 6, 106 });
            // Asks the container for the connection point matching g. The ref modifier is required
            // by the interop signature of FindConnectionPoint.
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out cp);
            m_ConnectionPoint = cp;
            // The list is created in the same step as the connection point, so the two are present
            // together. The remove methods depend on this when they call Unadvise without checking
            // m_ConnectionPoint for null.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        //
        // _IAugaEvents_Event Implementation.
        //
        #region _IAugaEvents_Event - Implementation
        public void add_ElementClicked(_IAugaEvents_ElementClickedEventHandler handler
            )
        {
            // Every add and remove method locks this same instance. Init, Advise and the list
            // update therefore run for one caller at a time, and two simultaneous first
            // subscriptions cannot both run Init.
            lock (this)
            {
                // This is true on the first subscription and after the last helper has been
                // removed. In both cases Init looks the connection point up again and starts a
                // new, empty list.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                // Each subscription gets its own helper and its own Advise call, even when the
                // same handler is added twice. The helper is the sink object handed to the
                // connection point.
                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                // Advise registers the helper as a sink and returns a cookie identifying that
                // connection. If Advise throws, the exception reaches the caller and the helper is
                // never added to the list.
                m_ConnectionPoint.Advise(helper, out cookie);
                // The cookie is stored on the helper because the matching remove method passes it
                // to Unadvise to detach exactly this connection.
                helper.m_dwCookie = cookie;
                // Only this delegate field is assigned, and remove_ElementClicked searches only
                // this field. Other remove methods look at fields that this method never assigns.
                helper.m_ElementClickedDelegate = handler;
                // The helper is appended last, after its connection is live and its cookie and
                // handler are set. The list therefore holds only helpers that were advised
                // successfully.
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Removes at most one subscription: the first helper, in list order, whose ElementClicked
        /// delegate equals handler. Example: with helpers [A: ElementClicked h, B: CameraClicked,
        /// C: ElementClicked h], a call with h detaches only A. C keeps its connection until a
        /// second call.
        /// </summary>
        public void remove_ElementClicked(_IAugaEvents_ElementClickedEventHandler handler
            )
        {
            // Takes the same lock as the add methods, so the list cannot change between the search
            // and RemoveAt.
            lock (this)
            {
                // The list is null when nothing was ever added or after the last helper was
                // removed. In that case the call does nothing, so removing a handler that is not
                // subscribed is a no-op.
                if (m_aEventSinkHelpers != null)
                {
                    // The count is read once before the loop. The loop can rely on this stored
                    // value because it breaks right after RemoveAt and never indexes the shortened
                    // list.
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        // A cast is needed because ArrayList stores object. Every entry is a
                        // _IAugaEvents_SinkHelper, because only the add methods put items into the
                        // list.
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // The null check passes over helpers whose ElementClicked field is unset.
                        // Equals on delegates compares target and method, so a separately created
                        // delegate for the same method on the same object also matches. A null
                        // handler never matches here.
                        if (helper.m_ElementClickedDelegate != null &&
                            helper.m_ElementClickedDelegate.Equals(handler))
                        {
                            // The helper is removed from the list before Unadvise; its local
                            // reference still supplies the cookie.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Detaches only this helper's connection. Other helpers, including
                            // ones holding the same handler, stay connected.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                // Runs only when the removed helper was the last one of any event,
                                // because iLength is the count before removal. Example: with one
                                // ElementClicked helper and one CameraClicked helper, iLength is
                                // 2, so removing the ElementClicked one keeps the connection
                                // point. ReleaseComObject drops the wrapper's reference to the
                                // connection point.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                // Nulling both fields after the release returns the provider to
                                // its never-subscribed state. The released wrapper is not touched
                                // again, and the next add goes through Init.
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same sequence as the ElementClicked add, but it fills m_HotspotSelectedDelegate. The
        /// helper joins the same m_aEventSinkHelpers list as every other event's helpers, so that
        /// list's count covers all subscriptions, not only HotspotSelected ones.
        /// </summary>
        public void add_HotspotSelected(
            _IAugaEvents_HotspotSelectedEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                // One Advise per call means the source holds one sink per subscription. For
                // example, three HotspotSelected handlers give three cookies and three list
                // entries.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_HotspotSelectedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Matches only helpers whose m_HotspotSelectedDelegate is set and equal to handler. A
        /// handler that was added through a different event's add method is not found here, because
        /// only add_HotspotSelected assigns this field.
        /// </summary>
        public void remove_HotspotSelected(
            _IAugaEvents_HotspotSelectedEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_HotspotSelectedDelegate != null &&
                            helper.m_HotspotSelectedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                // Example: with one HotspotSelected helper and no others, iLength
                                // is 1. After Unadvise, the connection point is released and both
                                // fields are reset to null.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subscribing the same CameraClicked handler twice advises two helpers. A single
        /// remove_CameraClicked then detaches only the first, so the handler stays connected until
        /// it is removed a second time.
        /// </summary>
        public void add_CameraClicked(
            _IAugaEvents_CameraClickedEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                // Runs under the instance lock, so the cookie and list entry for this handler are
                // in place before any remove method can search for them.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_CameraClickedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Searches in insertion order, so among several equal CameraClicked helpers the oldest is
        /// detached first.
        /// </summary>
        public void remove_CameraClicked(
            _IAugaEvents_CameraClickedEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_CameraClickedDelegate != null &&
                            helper.m_CameraClickedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                // After this release, m_ConnectionPoint is nulled on the next
                                // line. A later add_CameraClicked then cannot reach the released
                                // wrapper and looks the connection point up again.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depends on Init having run whenever m_ConnectionPoint was null. An exception from Init
        /// or from Advise propagates to the caller, and no helper is added to the list.
        /// </summary>
        public void add_ZoomRectangle(
            _IAugaEvents_ZoomRectangleEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ZoomRectangleDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Does nothing when handler was never added for ZoomRectangle or when the list is null. No
        /// exception is raised for an unknown handler.
        /// </summary>
        public void remove_ZoomRectangle(
            _IAugaEvents_ZoomRectangleEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_ZoomRectangleDelegate != null &&
                            helper.m_ZoomRectangleDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            // The cookie comes from the Advise call in add_ZoomRectangle that
                            // created this helper.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cookie is written before the helper joins the list, so every listed helper carries
        /// the value that remove_TriggerSelected later passes to Unadvise.
        /// </summary>
        public void add_TriggerSelected(
            _IAugaEvents_TriggerSelectedEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_TriggerSelectedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Example: with only [X: TriggerSelected h] in the list, iLength is 1. The match at i = 0
        /// is removed and unadvised, then the connection point is released. A following
        /// add_TriggerSelected runs Init and advises on the newly found connection point.
        /// </summary>
        public void remove_TriggerSelected(
            _IAugaEvents_TriggerSelectedEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_TriggerSelectedDelegate != null &&
                            helper.m_TriggerSelectedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only m_NewLayoutDelegate is assigned here, and remove_NewLayout examines only that field
        /// when it searches the shared list.
        /// </summary>
        public void add_NewLayout(_IAugaEvents_NewLayoutEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_NewLayoutDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Unadvise is called with the cookie of the matched NewLayout helper after it leaves the
        /// list. The loop then stops, leaving later helpers untouched, including duplicates of the
        /// same handler.
        /// </summary>
        public void remove_NewLayout(_IAugaEvents_NewLayoutEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_NewLayoutDelegate != null &&
                            helper.m_NewLayoutDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs under the instance lock, so a concurrent remove for any event waits and never sees
        /// the list between this Advise and Add.
        /// </summary>
        public void add_PrepareExport(
            _IAugaEvents_PrepareExportEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_PrepareExportDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Releasing the connection point depends on the total number of helpers, not on
        /// PrepareExport helpers. Removing the last PrepareExport helper while any other event
        /// still has a helper leaves the connection point open.
        /// </summary>
        public void remove_PrepareExport(
            _IAugaEvents_PrepareExportEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_PrepareExportDelegate != null &&
                            helper.m_PrepareExportDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null handler is not rejected. A helper is still advised with a null
        /// m_SoftButtonPushedDelegate, and remove_SoftButtonPushed cannot match it later because
        /// its search requires a non-null field.
        /// </summary>
        public void add_SoftButtonPushed(
            _IAugaEvents_SoftButtonPushedEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_SoftButtonPushedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Returns without effect when the list is null, which is the state both before the first
        /// add and after the last remove.
        /// </summary>
        public void remove_SoftButtonPushed(
            _IAugaEvents_SoftButtonPushedEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_SoftButtonPushedDelegate != null &&
                            helper.m_SoftButtonPushedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the shared add sequence for m_RMon_SetMasterStreamDelegate: lazy Init, new
        /// helper, Advise, store cookie and handler, then append.
        /// </summary>
        public void add_RMon_SetMasterStream(
            _IAugaEvents_RMon_SetMasterStreamEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_SetMasterStreamDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Checks m_RMon_SetMasterStreamDelegate on each helper in order and stops at the first
        /// equal one. Only helpers created by add_RMon_SetMasterStream have this field assigned.
        /// </summary>
        public void remove_RMon_SetMasterStream(
            _IAugaEvents_RMon_SetMasterStreamEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_SetMasterStreamDelegate != null &&
                            helper.m_RMon_SetMasterStreamDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adding a handler here and then removing the same handler through a different event's
        /// remove method leaves this subscription in place. Each remove method reads only its own
        /// delegate field.
        /// </summary>
        public void add_RMon_LockPanel(
            _IAugaEvents_RMon_LockPanelEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_LockPanelDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// With helpers [P: RMon_LockPanel h, Q: RMon_LockPanel h], the first call removes P with
        /// iLength 2, so no release happens. The second call removes Q with iLength 1 and releases
        /// the connection point.
        /// </summary>
        public void remove_RMon_LockPanel(
            _IAugaEvents_RMon_LockPanelEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_LockPanelDelegate != null &&
                            helper.m_RMon_LockPanelDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one RMon_UnlockPanel subscription, with its own helper and cookie, to the list that
        /// all events share.
        /// </summary>
        public void add_RMon_UnlockPanel(
            _IAugaEvents_RMon_UnlockPanelEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_UnlockPanelDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// If Unadvise throws, the exception leaves the method with the helper already removed from
        /// the list, and the release step below is not reached.
        /// </summary>
        public void remove_RMon_UnlockPanel(
            _IAugaEvents_RMon_UnlockPanelEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_UnlockPanelDelegate != null &&
                            helper.m_RMon_UnlockPanelDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The lock is held across Init, so a concurrent add for another event cannot run Init at
        /// the same time. Instead, that add sees the connection point set here.
        /// </summary>
        public void add_RMon_SetSource(
            _IAugaEvents_RMon_SetSourceEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_SetSourceDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Delegate equality means the handler passed here need not be the same delegate instance
        /// that was added. It only needs the same target and method.
        /// </summary>
        public void remove_RMon_SetSource(
            _IAugaEvents_RMon_SetSourceEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_SetSourceDelegate != null &&
                            helper.m_RMon_SetSourceDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A failure in Advise leaves the list unchanged, but the connection point found by Init,
        /// if Init ran during this call, stays assigned for the next add.
        /// </summary>
        public void add_RMon_SetZoom(_IAugaEvents_RMon_SetZoomEventHandler handler
            )
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_SetZoomDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Because the loop breaks at the first match, one call costs at most a single Unadvise,
        /// however many RMon_SetZoom helpers hold the same handler.
        /// </summary>
        public void remove_RMon_SetZoom(
            _IAugaEvents_RMon_SetZoomEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_SetZoomDelegate != null &&
                            helper.m_RMon_SetZoomDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the handler in m_RMon_LiveDelegate on a new helper. This is the field
        /// remove_RMon_Live compares against.
        /// </summary>
        public void add_RMon_Live(_IAugaEvents_RMon_LiveEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_LiveDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// The release below happens only if this RMon_Live helper was the sole entry in the whole
        /// list. Otherwise only its own connection is undone.
        /// </summary>
        public void remove_RMon_Live(_IAugaEvents_RMon_LiveEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_LiveDelegate != null &&
                            helper.m_RMon_LiveDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each call grows the shared list by one entry. For example, after two RMon_Pause adds and
        /// one MouseClicked add, the list holds three helpers.
        /// </summary>
        public void add_RMon_Pause(_IAugaEvents_RMon_PauseEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_PauseDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Continuing that example, removing both RMon_Pause handlers leaves the MouseClicked
        /// helper and the connection point in place. Removing the MouseClicked handler as well then
        /// triggers the release.
        /// </summary>
        public void remove_RMon_Pause(
            _IAugaEvents_RMon_PauseEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_PauseDelegate != null &&
                            helper.m_RMon_PauseDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The helper is handed to Advise before its delegate field is set. The field and cookie
        /// are both assigned inside the same lock, before the helper is listed.
        /// </summary>
        public void add_RMon_Prev(_IAugaEvents_RMon_PrevEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_PrevDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// An unmatched handler leaves the loop to run over every entry and finish without any
        /// change.
        /// </summary>
        public void remove_RMon_Prev(
            _IAugaEvents_RMon_PrevEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_PrevDelegate != null &&
                            helper.m_RMon_PrevDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same connection point as every other event. A new connection point is only
        /// looked up when m_ConnectionPoint is null.
        /// </summary>
        public void add_RMon_Next(_IAugaEvents_RMon_NextEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_NextDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Matching uses m_RMon_NextDelegate only, so an RMon_Next handler that was also added
        /// through another event stays subscribed there.
        /// </summary>
        public void remove_RMon_Next(
            _IAugaEvents_RMon_NextEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_NextDelegate != null &&
                            helper.m_RMon_NextDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends one helper whose m_RMon_PlaybackDelegate holds handler, advised with its own
        /// cookie.
        /// </summary>
        public void add_RMon_Playback(
            _IAugaEvents_RMon_PlaybackEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_PlaybackDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Removal order follows list order, which is the order the add calls completed under the
        /// lock.
        /// </summary>
        public void remove_RMon_Playback(
            _IAugaEvents_RMon_PlaybackEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_PlaybackDelegate != null &&
                            helper.m_RMon_PlaybackDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazily calls Init when no connection point is held, for example when RMon_SetLayout is
        /// the first event subscribed after the list was emptied.
        /// </summary>
        public void add_RMon_SetLayout(
            _IAugaEvents_RMon_SetLayoutEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_SetLayoutDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Both fields are reset below only when the list held exactly one helper. That keeps the
        /// rule that the list and the connection point are either both set or both null.
        /// </summary>
        public void remove_RMon_SetLayout(
            _IAugaEvents_RMon_SetLayoutEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_SetLayoutDelegate != null &&
                            helper.m_RMon_SetLayoutDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each subscription to RMon_NextSeq costs one Advise and one list entry. Nothing here
        /// checks for an existing entry with the same handler.
        /// </summary>
        public void add_RMon_NextSeq(_IAugaEvents_RMon_NextSeqEventHandler handler
            )
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_NextSeqDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// When found, the helper leaves the list first. Its cookie is then passed to Unadvise, so
        /// the connection point stops calling this sink.
        /// </summary>
        public void remove_RMon_NextSeq(
            _IAugaEvents_RMon_NextSeqEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_NextSeqDelegate != null &&
                            helper.m_RMon_NextSeqDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the handler in m_RMon_PrevSeqDelegate. The matching remove method looks for it
        /// through that field only.
        /// </summary>
        public void add_RMon_PrevSeq(_IAugaEvents_RMon_PrevSeqEventHandler handler
            )
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_RMon_PrevSeqDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Stops after the first RMon_PrevSeq match, so duplicates have to be removed with one call
        /// each.
        /// </summary>
        public void remove_RMon_PrevSeq(
            _IAugaEvents_RMon_PrevSeqEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_RMon_PrevSeqDelegate != null &&
                            helper.m_RMon_PrevSeqDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one NeedAlertList handler. If this is the first subscription, the Init call
        /// inside also creates the shared list.
        /// </summary>
        public void add_NeedAlertList(
            _IAugaEvents_NeedAlertListEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_NeedAlertListDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Does nothing for a null handler, because Equals with null returns false for every stored
        /// delegate.
        /// </summary>
        public void remove_NeedAlertList(
            _IAugaEvents_NeedAlertListEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_NeedAlertListDelegate != null &&
                            helper.m_NeedAlertListDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The helper, its cookie and m_PolygonCreatedDelegate are all set before the helper
        /// becomes visible in the list.
        /// </summary>
        public void add_PolygonCreated(
            _IAugaEvents_PolygonCreatedEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_PolygonCreatedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Example: with [A: MouseClicked, B: PolygonCreated h], iLength is 2. B is found at i = 1,
        /// removed and unadvised, and A keeps the connection point alive.
        /// </summary>
        public void remove_PolygonCreated(
            _IAugaEvents_PolygonCreatedEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_PolygonCreatedDelegate != null &&
                            helper.m_PolygonCreatedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shares the lazy-initialisation path with every other add, so ShowPolygonConfig can be
        /// the first event subscribed.
        /// </summary>
        public void add_ShowPolygonConfig(
            _IAugaEvents_ShowPolygonConfigEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ShowPolygonConfigDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// When the last helper of any event is removed here, the connection point is released even
        /// though it was looked up for a different event's add.
        /// </summary>
        public void remove_ShowPolygonConfig(
            _IAugaEvents_ShowPolygonConfigEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_ShowPolygonConfigDelegate != null &&
                            helper.m_ShowPolygonConfigDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like every add, this method does not check the handler for null before advising.
        /// </summary>
        public void add_BookmarkBrowserReady(
            _IAugaEvents_BookmarkBrowserReadyEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_BookmarkBrowserReadyDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// The lock keeps this search from overlapping an add that is appending to the same list.
        /// </summary>
        public void remove_BookmarkBrowserReady(
            _IAugaEvents_BookmarkBrowserReadyEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_BookmarkBrowserReadyDelegate != null &&
                            helper.m_BookmarkBrowserReadyDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a BrowseModeEntered subscription with its own cookie. Removing it affects no
        /// other helper's connection.
        /// </summary>
        public void add_BrowseModeEntered(
            _IAugaEvents_BrowseModeEnteredEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_BrowseModeEnteredDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// The stored count applies only to this single pass. The break after RemoveAt means the
        /// shortened list is never read again in this call.
        /// </summary>
        public void remove_BrowseModeEntered(
            _IAugaEvents_BrowseModeEnteredEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_BrowseModeEnteredDelegate != null &&
                            helper.m_BrowseModeEnteredDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the MouseClicked handler on a new helper, creating the connection point first if no
        /// subscription is currently active.
        /// </summary>
        public void add_MouseClicked(
            _IAugaEvents_MouseClickedEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IAugaEvents_SinkHelper helper = new _IAugaEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_MouseClickedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Last of the remove methods. Like the others, it searches only its own delegate field,
        /// detaches one match and releases the connection point only when the list becomes empty.
        /// </summary>
        public void remove_MouseClicked(
            _IAugaEvents_MouseClickedEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int iLength = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < iLength; i++)
                    {
                        _IAugaEvents_SinkHelper helper =
                            (_IAugaEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_MouseClickedDelegate != null &&
                            helper.m_MouseClickedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            //
                            // Call last Release
                            //
                            if (iLength == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(
                                    m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            //
                            // exit out of for loop
                            //
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Dispose does its work through Cleanup, then asks the runtime to skip finalization of
        /// this instance.
        /// </summary>
        public void Dispose()
        {
            Cleanup();
            // This comes after Cleanup, so if Cleanup throws, finalization is not suppressed.
            System.GC.SuppressFinalize(this);
        }
    };
}
