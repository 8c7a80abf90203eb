/*
 * Connects .NET event handlers to the COM connection point of a wrapped control. The constructor
 * stores the object as an IConnectionPointContainer, and the first add_ call looks up the
 * connection point through Init. Each add_ method creates a new sink helper, advises it on the
 * connection point, stores the returned cookie and the handler in one delegate field of that
 * helper, and appends it to a list shared by all events. Each remove_ method finds the first
 * helper whose matching delegate field equals the handler, unadvises its cookie and, if the list
 * held only that helper, releases the connection point and clears both fields so a later add_ runs
 * Init again. Every add_ and remove_ method locks on the instance with Monitor, so the list and
 * connection point are changed by one thread at a time.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace MXPEG_ACTIVEXLib
{
    internal sealed partial class _DMxPEG_ActiveXEvents_EventProvider : _DMxPEG_ActiveXEvents_Event, IDisposable
    {
        /// <summary>
        /// Set only by the constructor; Init reads it each time the connection point has to be
        /// looked up again, so it must stay valid for the life of this provider.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// Holds one sink helper per successful add_ call, for every event type together, in the
        /// order added. It is null before the first add_ and again after the last helper is
        /// removed, which is why every remove_ method tests it for null before reading it.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Null until the first add_ runs Init and again after the last helper is removed; the add_
        /// methods treat null as the signal to run Init before calling Advise.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point and starts a new, empty helper list. It is called only
        /// from the add_ methods, inside their lock, when m_ConnectionPoint is null.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            // These 16 bytes are the interface ID handed to FindConnectionPoint; changing any of
            // them asks the container for a different connection point.
            Guid guid = new Guid(new byte[16]
            {
        1,
        58,
        244,
        100,
        165,
        75,
        88,
        76,
        151,
        126,
        188,
        65,
        159,
        85,
        174,
        213
            });
            // The result is copied into the field only after the call returns, so if the lookup
            // throws, m_ConnectionPoint stays null and the next add_ tries Init again.
            m_ConnectionPointContainer.FindConnectionPoint(ref guid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            // Any list still referenced here is replaced. The remove_ methods null the list
            // together with the connection point, so the list is already null whenever Init runs
            // after a removal.
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Gives the handler its own sink helper and its own COM subscription. Adding the same
        /// handler twice creates two helpers with two cookies, and each needs its own
        /// remove_ResChanged call to end.
        /// </summary>
        public void add_ResChanged(_DMxPEG_ActiveXEvents_ResChangedEventHandler handler)
        {
            // The lock is taken on this instance and is shared by every add_ and remove_ method;
            // the finally block releases it even when Init or Advise throws.
            Monitor.Enter(this);
            try
            {
                // Lazy setup: the first subscription of any event, or the first one after all
                // helpers were removed, triggers the lookup.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                // Advise registers the helper with the COM object; the cookie it returns is the
                // only value Unadvise accepts to end this one subscription.
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                // Cookie and handler are written only after Advise returns, and the helper is
                // listed only after that, so a failing Advise leaves the list as it was and the
                // exception reaches the caller.
                cOEventSinkHelper.m_dwCookie = cookie;
                // Only this delegate field is filled here; remove_ResChanged compares the handler
                // against this field alone.
                cOEventSinkHelper.m_ResChangedDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Undoes one add_ResChanged for the given handler. A handler that was never added, or a
        /// null handler, matches no helper, and the call returns with the list and connection point
        /// unchanged.
        /// </summary>
        public void remove_ResChanged(_DMxPEG_ActiveXEvents_ResChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                // A null list means no add_ has run since construction or the last helper was
                // already removed, so there is no subscription to end.
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                // An empty but non-null list can remain when Init succeeded and Advise then threw;
                // returning here keeps index 0 from being read.
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    // Delegate equality compares target object and method, so a new delegate built
                    // from the same method and instance matches one added earlier. Example:
                    // helpers A and B both hold that handler; the scan reaches A at index 0,
                    // removes it and stops, so B stays subscribed.
                    if (cOEventSinkHelper.m_ResChangedDelegate != null && cOEventSinkHelper.m_ResChangedDelegate.Equals(handler))
                    {
                        // The helper leaves the list before Unadvise, and its stored cookie tells
                        // the connection point which subscription to end.
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        // count was read before RemoveAt, so a value of 1 means the list is now
                        // empty. Example: one helper gives count 1, and the connection point is
                        // released; two helpers give count 2, one remains, and the connection
                        // point is kept.
                        if (count <= 1)
                        {
                            // ReleaseComObject lowers the runtime callable wrapper's reference
                            // count; nulling both fields afterward makes the next add_ call Init
                            // for a fresh connection point.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        // Only the first match is removed per call, which keeps one remove_ paired
                        // with one add_.
                        break;
                    }
                    // The loop checks each index below count once. index is always below count when
                    // the list is read, so the index stays in range.
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same subscription steps as add_ResChanged, with the handler kept in
        /// m_FinishedFrameDelegate. If Advise fails, nothing is listed and the lock is still
        /// released.
        /// </summary>
        public void add_FinishedFrame(_DMxPEG_ActiveXEvents_FinishedFrameEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_FinishedFrame finds this helper only through this field.
                cOEventSinkHelper.m_FinishedFrameDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first helper whose FinishedFrame delegate equals handler. The helper list is
        /// shared with the other events, so this scan may pass over helpers of other events before
        /// finding a match.
        /// </summary>
        public void remove_FinishedFrame(_DMxPEG_ActiveXEvents_FinishedFrameEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_FinishedFrameDelegate != null && cOEventSinkHelper.m_FinishedFrameDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    // When no helper matches, index reaches count and the loop ends without
                    // changing anything.
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a Connected handler with its own helper and cookie. Because the lock is
        /// shared, this call waits while any other add_ or remove_ is running on the same provider.
        /// </summary>
        public void add_Connected(_DMxPEG_ActiveXEvents_ConnectedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_Connected compares the handler against this field.
                cOEventSinkHelper.m_ConnectedDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Ends one Connected subscription. count includes helpers of every event, so removing the
        /// last Connected handler while other helpers remain keeps the connection point open.
        /// </summary>
        public void remove_Connected(_DMxPEG_ActiveXEvents_ConnectedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_ConnectedDelegate != null && cOEventSinkHelper.m_ConnectedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        // Release happens only when this was the sole helper in the shared list,
                        // whatever events the earlier helpers served.
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a ConnectionLost handler. Init runs first when no connection point is held,
        /// for example after every earlier handler of any event has been removed.
        /// </summary>
        public void add_ConnectionLost(_DMxPEG_ActiveXEvents_ConnectionLostEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_ConnectionLost looks only at this field.
                cOEventSinkHelper.m_ConnectionLostDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Example: list [ResChanged helper, ConnectionLost helper h]; count is 2, index 0 does not
        /// match, index 1 does, so it is removed and unadvised, and since count is 2 the connection
        /// point stays.
        /// </summary>
        public void remove_ConnectionLost(_DMxPEG_ActiveXEvents_ConnectionLostEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_ConnectionLostDelegate != null && cOEventSinkHelper.m_ConnectionLostDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a Cliploaded handler through a new helper; the cookie from Advise is kept in
        /// that helper for the later Unadvise.
        /// </summary>
        public void add_Cliploaded(_DMxPEG_ActiveXEvents_CliploadedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_Cliploaded compares the handler against this field.
                cOEventSinkHelper.m_CliploadedDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Ends the oldest Cliploaded subscription whose delegate equals handler; later duplicates
        /// stay registered until removed by further calls.
        /// </summary>
        public void remove_Cliploaded(_DMxPEG_ActiveXEvents_CliploadedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_CliploadedDelegate != null && cOEventSinkHelper.m_CliploadedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a ClipBorderReached handler; each call adds one entry to the shared list and
        /// one subscription on the COM side.
        /// </summary>
        public void add_ClipBorderReached(_DMxPEG_ActiveXEvents_ClipBorderReachedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_ClipBorderReached compares the handler against this field.
                cOEventSinkHelper.m_ClipBorderReachedDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes at most one ClipBorderReached helper per call and releases the connection point
        /// only if the list held nothing else.
        /// </summary>
        public void remove_ClipBorderReached(_DMxPEG_ActiveXEvents_ClipBorderReachedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_ClipBorderReachedDelegate != null && cOEventSinkHelper.m_ClipBorderReachedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a FocusLost handler with the same lazy Init, Advise and list steps as the
        /// other add_ methods.
        /// </summary>
        public void add_FocusLost(_DMxPEG_ActiveXEvents_FocusLostEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_FocusLost compares the handler against this field.
                cOEventSinkHelper.m_FocusLostDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Ends one FocusLost subscription; a null or never-added handler leaves everything
        /// unchanged.
        /// </summary>
        public void remove_FocusLost(_DMxPEG_ActiveXEvents_FocusLostEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_FocusLostDelegate != null && cOEventSinkHelper.m_FocusLostDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an AudioStatusChanged handler; the helper joins the list only after Advise
        /// has returned a cookie.
        /// </summary>
        public void add_AudioStatusChanged(_DMxPEG_ActiveXEvents_AudioStatusChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_AudioStatusChanged compares the handler against this field.
                cOEventSinkHelper.m_AudioStatusChangedDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first matching AudioStatusChanged helper; after the last helper of any event
        /// goes, both the connection point and the list become null.
        /// </summary>
        public void remove_AudioStatusChanged(_DMxPEG_ActiveXEvents_AudioStatusChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_AudioStatusChangedDelegate != null && cOEventSinkHelper.m_AudioStatusChangedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an AudioStatusContextChanged handler through its own helper and cookie.
        /// </summary>
        public void add_AudioStatusContextChanged(_DMxPEG_ActiveXEvents_AudioStatusContextChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_AudioStatusContextChanged compares the handler against this field.
                cOEventSinkHelper.m_AudioStatusContextChangedDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Ends one AudioStatusContextChanged subscription, scanning the shared list from index 0
        /// upward.
        /// </summary>
        public void remove_AudioStatusContextChanged(_DMxPEG_ActiveXEvents_AudioStatusContextChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_AudioStatusContextChangedDelegate != null && cOEventSinkHelper.m_AudioStatusContextChangedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a MouseBtnLDown handler; adding it again creates a second independent
        /// subscription.
        /// </summary>
        public void add_MouseBtnLDown(_DMxPEG_ActiveXEvents_MouseBtnLDownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_MouseBtnLDown compares the handler against this field.
                cOEventSinkHelper.m_MouseBtnLDownDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one MouseBtnLDown helper, so a handler added twice needs two calls.
        /// </summary>
        public void remove_MouseBtnLDown(_DMxPEG_ActiveXEvents_MouseBtnLDownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_MouseBtnLDownDelegate != null && cOEventSinkHelper.m_MouseBtnLDownDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a MouseBtnRDown handler with the same lock, lazy Init and Advise order.
        /// </summary>
        public void add_MouseBtnRDown(_DMxPEG_ActiveXEvents_MouseBtnRDownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_MouseBtnRDown compares the handler against this field.
                cOEventSinkHelper.m_MouseBtnRDownDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Ends the first matching MouseBtnRDown subscription and releases the connection point
        /// only when it was the sole helper.
        /// </summary>
        public void remove_MouseBtnRDown(_DMxPEG_ActiveXEvents_MouseBtnRDownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_MouseBtnRDownDelegate != null && cOEventSinkHelper.m_MouseBtnRDownDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a MouseBtnMDown handler through a new helper kept in the shared list.
        /// </summary>
        public void add_MouseBtnMDown(_DMxPEG_ActiveXEvents_MouseBtnMDownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_MouseBtnMDown compares the handler against this field.
                cOEventSinkHelper.m_MouseBtnMDownDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one MouseBtnMDown helper; returns at once when the list is null or empty.
        /// </summary>
        public void remove_MouseBtnMDown(_DMxPEG_ActiveXEvents_MouseBtnMDownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_MouseBtnMDownDelegate != null && cOEventSinkHelper.m_MouseBtnMDownDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a CameraEvent handler; Init runs first when no connection point is held.
        /// </summary>
        public void add_CameraEvent(_DMxPEG_ActiveXEvents_CameraEventEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = new _DMxPEG_ActiveXEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(cOEventSinkHelper, out cookie);
                cOEventSinkHelper.m_dwCookie = cookie;
                // remove_CameraEvent compares the handler against this field.
                cOEventSinkHelper.m_CameraEventDelegate = handler;
                m_aEventSinkHelpers.Add(cOEventSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Ends one CameraEvent subscription; when it was the last helper of any event, the next
        /// add_ of any kind looks up the connection point again.
        /// </summary>
        public void remove_CameraEvent(_DMxPEG_ActiveXEvents_CameraEventEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                {
                    return;
                }
                while (true)
                {
                    _DMxPEG_ActiveXEvents_SinkHelper cOEventSinkHelper = (_DMxPEG_ActiveXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (cOEventSinkHelper.m_CameraEventDelegate != null && cOEventSinkHelper.m_CameraEventDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(cOEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    if (++index >= count)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Stores the wrapped COM object without subscribing to anything; no connection point is
        /// looked up until the first add_ call.
        /// </summary>
        public _DMxPEG_ActiveXEvents_EventProvider(object RCWObjToAdvise)
        {
            // Casting a COM wrapper to an interface queries the object for it and throws
            // InvalidCastException if the object does not support IConnectionPointContainer.
            m_ConnectionPointContainer = (IConnectionPointContainer)RCWObjToAdvise;
        }

        /// <summary>
        /// Looks up the non-public instance method named Finalize on the runtime type through
        /// reflection and invokes it directly, then stops the garbage collector from finalizing
        /// this object later.
        /// </summary>
        public void Dispose()
        {
            GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            // Without this, the garbage collector could run the finalizer again after Dispose
            // already ran it.
            GC.SuppressFinalize(this);
        }
    }
}
