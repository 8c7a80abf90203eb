/*
 * Holds the payloads and handler delegate types for events named after _IAugaEvents. Each payload
 * class is a plain holder whose constructor copies every argument into a public field of the same
 * name, with no checking or conversion, so null strings, empty strings and any int value pass
 * through unchanged. Each delegate pairs an object sender with exactly one payload class, so the
 * declared type of e decides which handler signature binds. No type here derives from EventArgs,
 * and none keeps shared state or needs a call order beyond building a payload before handing it to
 * a delegate.
 */
using System;
using System.Windows.Forms;
using AxBralaTia;


namespace AxBralaTia
{
    /// <summary>
    /// Payload carrying a single int; the constructor stores it as given, so zero or negative
    /// values are not rejected.
    /// </summary>
    public class _IAugaEvents_ElementClickedEvent
    {
        /// <summary>
        /// Public and writable, so if one instance is passed to a multicast delegate, a change made
        /// by one handler is seen by every later handler.
        /// </summary>
        public int elementID;

        public _IAugaEvents_ElementClickedEvent(int elementID)
        {
            this.elementID = elementID;
        }
    }

    public class _IAugaEvents_HotspotSelectedEvent
    {
        public int hotspotID;

        public _IAugaEvents_HotspotSelectedEvent(int hotspotID)
        {
            this.hotspotID = hotspotID;
        }
    }

    /// <summary>
    /// Payload carrying one string; the constructor does not test it, so a null argument leaves
    /// cameraURL null and handlers must cope with that.
    /// </summary>
    public class _IAugaEvents_CameraClickedEvent
    {
        public string cameraURL;

        public _IAugaEvents_CameraClickedEvent(string cameraURL)
        {
            this.cameraURL = cameraURL;
        }
    }

    /// <summary>
    /// Payload of nine ints whose constructor assigns them in parameter order; since every
    /// parameter is int, swapped arguments still compile, so callers must keep the order iD, x1,
    /// y1, x2, y2, w, h, iw, ih.
    /// </summary>
    public class _IAugaEvents_ZoomRectangleEvent
    {
        public int iD;
        public int x1;
        public int y1;
        public int x2;
        public int y2;
        public int w;
        public int h;
        public int iw;
        public int ih;

        /// <summary>
        /// No relation between the values is enforced: for example, arguments (1, 30, 40, 10, 20,
        /// 0, 0, 0, 0) are stored as is, leaving x2 smaller than x1 and w and h at zero.
        /// </summary>
        public _IAugaEvents_ZoomRectangleEvent(int iD, int x1, int y1, int x2, int y2, int w, int h, int iw, int ih)
        {
            this.iD = iD;
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
            this.w = w;
            this.h = h;
            this.iw = iw;
            this.ih = ih;
        }
    }

    /// <summary>
    /// Payload carrying one string, copied by reference without validation or parsing.
    /// </summary>
    public class _IAugaEvents_TriggerSelectedEvent
    {
        public string triggerURL;

        public _IAugaEvents_TriggerSelectedEvent(string triggerURL)
        {
            this.triggerURL = triggerURL;
        }
    }

    /// <summary>
    /// The layout text is kept as a raw string; any parsing of layoutConfig is left to whoever
    /// reads the field.
    /// </summary>
    public class _IAugaEvents_NewLayoutEvent
    {
        public string layoutConfig;

        public _IAugaEvents_NewLayoutEvent(string layoutConfig)
        {
            this.layoutConfig = layoutConfig;
        }
    }

    /// <summary>
    /// Like the other single-string payloads, the definition is stored as received, even when it is
    /// empty or null.
    /// </summary>
    public class _IAugaEvents_PrepareExportEvent
    {
        public string xMLExportDefinition;

        public _IAugaEvents_PrepareExportEvent(string xMLExportDefinition)
        {
            this.xMLExportDefinition = xMLExportDefinition;
        }
    }

    public class _IAugaEvents_SoftButtonPushedEvent
    {
        public string softbuttonString;

        public _IAugaEvents_SoftButtonPushedEvent(string softbuttonString)
        {
            this.softbuttonString = softbuttonString;
        }
    }

    /// <summary>
    /// Payload pairing two ints; the constructor keeps the order panelID then monitorID, and both
    /// are unchecked.
    /// </summary>
    public class _IAugaEvents_RMon_SetMasterStreamEvent
    {
        public int panelID;
        public int monitorID;

        public _IAugaEvents_RMon_SetMasterStreamEvent(int panelID, int monitorID)
        {
            this.panelID = panelID;
            this.monitorID = monitorID;
        }
    }

    /// <summary>
    /// Lock and unlock payloads share one shape, a single panelID, so a handler can only tell them
    /// apart by the payload type or the delegate it was bound to.
    /// </summary>
    public class _IAugaEvents_RMon_LockPanelEvent
    {
        public int panelID;

        public _IAugaEvents_RMon_LockPanelEvent(int panelID)
        {
            this.panelID = panelID;
        }
    }

    public class _IAugaEvents_RMon_UnlockPanelEvent
    {
        public int panelID;

        public _IAugaEvents_RMon_UnlockPanelEvent(int panelID)
        {
            this.panelID = panelID;
        }
    }

    /// <summary>
    /// Mixed-type payload: siteID, panelID and monitorID are ints while stationID and sourceURL are
    /// strings, so a null may arrive in either string field.
    /// </summary>
    public class _IAugaEvents_RMon_SetSourceEvent
    {
        public int siteID;
        public string stationID;
        public int panelID;
        public int monitorID;
        public string sourceURL;

        public _IAugaEvents_RMon_SetSourceEvent(int siteID, string stationID, int panelID, int monitorID, string sourceURL)
        {
            this.siteID = siteID;
            this.stationID = stationID;
            this.panelID = panelID;
            this.monitorID = monitorID;
            this.sourceURL = sourceURL;
        }
    }

    /// <summary>
    /// Same key fields as the SetSource payload, but the last value is zoomRect, kept as an
    /// unparsed string rather than as separate coordinates like the ZoomRectangle payload.
    /// </summary>
    public class _IAugaEvents_RMon_SetZoomEvent
    {
        public int siteID;
        public string stationID;
        public int panelID;
        public int monitorID;
        public string zoomRect;

        public _IAugaEvents_RMon_SetZoomEvent(int siteID, string stationID, int panelID, int monitorID, string zoomRect)
        {
            this.siteID = siteID;
            this.stationID = stationID;
            this.panelID = panelID;
            this.monitorID = monitorID;
            this.zoomRect = zoomRect;
        }
    }

    /// <summary>
    /// The Live, Pause, Prev, Next and NextSeq payloads all carry the same four fields in the same
    /// order, siteID, stationID, panelID, monitorID, with no extra data.
    /// </summary>
    public class _IAugaEvents_RMon_LiveEvent
    {
        public int siteID;
        public string stationID;
        public int panelID;
        public int monitorID;

        public _IAugaEvents_RMon_LiveEvent(int siteID, string stationID, int panelID, int monitorID)
        {
            this.siteID = siteID;
            this.stationID = stationID;
            this.panelID = panelID;
            this.monitorID = monitorID;
        }
    }

    public class _IAugaEvents_RMon_PauseEvent
    {
        public int siteID;
        public string stationID;
        public int panelID;
        public int monitorID;

        public _IAugaEvents_RMon_PauseEvent(int siteID, string stationID, int panelID, int monitorID)
        {
            this.siteID = siteID;
            this.stationID = stationID;
            this.panelID = panelID;
            this.monitorID = monitorID;
        }
    }

    public class _IAugaEvents_RMon_PrevEvent
    {
        public int siteID;
        public string stationID;
        public int panelID;
        public int monitorID;

        public _IAugaEvents_RMon_PrevEvent(int siteID, string stationID, int panelID, int monitorID)
        {
            this.siteID = siteID;
            this.stationID = stationID;
            this.panelID = panelID;
            this.monitorID = monitorID;
        }
    }

    public class _IAugaEvents_RMon_NextEvent
    {
        public int siteID;
        public string stationID;
        public int panelID;
        public int monitorID;

        public _IAugaEvents_RMon_NextEvent(int siteID, string stationID, int panelID, int monitorID)
        {
            this.siteID = siteID;
            this.stationID = stationID;
            this.panelID = panelID;
            this.monitorID = monitorID;
        }
    }

    /// <summary>
    /// Extends the four shared key fields with two ints; neither direction nor mulitplier is
    /// range-checked, so zero or negative values reach handlers unchanged.
    /// </summary>
    public class _IAugaEvents_RMon_PlaybackEvent
    {
        public int siteID;
        public string stationID;
        public int panelID;
        public int monitorID;
        public int direction;
        public int mulitplier;

        /// <summary>
        /// Argument names match the field names exactly, including mulitplier, so callers using
        /// named arguments must use that spelling.
        /// </summary>
        public _IAugaEvents_RMon_PlaybackEvent(int siteID, string stationID, int panelID, int monitorID, int direction, int mulitplier)
        {
            this.siteID = siteID;
            this.stationID = stationID;
            this.panelID = panelID;
            this.monitorID = monitorID;
            this.direction = direction;
            this.mulitplier = mulitplier;
        }
    }

    /// <summary>
    /// Unlike most of its siblings, this payload carries no monitorID; the layout value is a string
    /// applied at panel level by whatever reads it.
    /// </summary>
    public class _IAugaEvents_RMon_SetLayoutEvent
    {
        public int siteID;
        public string stationID;
        public int panelID;
        public string layout;

        public _IAugaEvents_RMon_SetLayoutEvent(int siteID, string stationID, int panelID, string layout)
        {
            this.siteID = siteID;
            this.stationID = stationID;
            this.panelID = panelID;
            this.layout = layout;
        }
    }

    public class _IAugaEvents_RMon_NextSeqEvent
    {
        public int siteID;
        public string stationID;
        public int panelID;
        public int monitorID;

        public _IAugaEvents_RMon_NextSeqEvent(int siteID, string stationID, int panelID, int monitorID)
        {
            this.siteID = siteID;
            this.stationID = stationID;
            this.panelID = panelID;
            this.monitorID = monitorID;
        }
    }

    /// <summary>
    /// The third field here is named paneID rather than panelID, so a handler written for the
    /// NextSeq payload must read a different field name on this one.
    /// </summary>
    public class _IAugaEvents_RMon_PrevSeqEvent
    {
        public int siteID;
        public string stationID;
        public int paneID;
        public int monitorID;

        public _IAugaEvents_RMon_PrevSeqEvent(int siteID, string stationID, int paneID, int monitorID)
        {
            this.siteID = siteID;
            this.stationID = stationID;
            this.paneID = paneID;
            this.monitorID = monitorID;
        }
    }

    /// <summary>
    /// The time bounds are kept as strings, so no parsing or ordering check happens here; startTime
    /// may be later than endTime and maxCount may be zero or negative.
    /// </summary>
    public class _IAugaEvents_NeedAlertListEvent
    {
        public int alertNodeID;
        public string startTime;
        public string endTime;
        public int maxCount;

        public _IAugaEvents_NeedAlertListEvent(int alertNodeID, string startTime, string endTime, int maxCount)
        {
            this.alertNodeID = alertNodeID;
            this.startTime = startTime;
            this.endTime = endTime;
            this.maxCount = maxCount;
        }
    }

    /// <summary>
    /// Payload whose key is a string mapID plus an int polygonID; the ShowPolygonConfig payload
    /// below has the identical shape.
    /// </summary>
    public class _IAugaEvents_PolygonCreatedEvent
    {
        public string mapID;
        public int polygonID;

        public _IAugaEvents_PolygonCreatedEvent(string mapID, int polygonID)
        {
            this.mapID = mapID;
            this.polygonID = polygonID;
        }
    }

    public class _IAugaEvents_ShowPolygonConfigEvent
    {
        public string mapID;
        public int polygonID;

        public _IAugaEvents_ShowPolygonConfigEvent(string mapID, int polygonID)
        {
            this.mapID = mapID;
            this.polygonID = polygonID;
        }
    }

    /// <summary>
    /// Carries one value stored as a 32-bit int exactly as passed to the constructor.
    /// </summary>
    public class _IAugaEvents_BookmarkBrowserReadyEvent
    {
        public int hWndBrowser;

        public _IAugaEvents_BookmarkBrowserReadyEvent(int hWndBrowser)
        {
            this.hWndBrowser = hWndBrowser;
        }
    }

    /// <summary>
    /// Single-string payload stored without checks, matching the other string carriers.
    /// </summary>
    public class _IAugaEvents_BrowseModeEnteredEvent
    {
        public string browsemodeString;

        public _IAugaEvents_BrowseModeEnteredEvent(string browsemodeString)
        {
            this.browsemodeString = browsemodeString;
        }
    }

    /// <summary>
    /// Three ints kept in the order lMsg, lX, lY; the constructor does no translation, so the
    /// values are only as meaningful as what the caller supplies.
    /// </summary>
    public class _IAugaEvents_MouseClickedEvent
    {
        public int lMsg;
        public int lX;
        public int lY;

        public _IAugaEvents_MouseClickedEvent(int lMsg, int lX, int lY)
        {
            this.lMsg = lMsg;
            this.lX = lX;
            this.lY = lY;
        }
    }

    //Delegate Declaration

    public delegate void _IAugaEvents_BookmarkBrowserReadyEventHandler(object sender, _IAugaEvents_BookmarkBrowserReadyEvent e);

    /// <summary>
    /// Like every delegate here, it returns void, so a handler cannot pass a result back except by
    /// writing to the payload's public fields.
    /// </summary>
    public delegate void _IAugaEvents_BrowseModeEnteredEventHandler(object sender, _IAugaEvents_BrowseModeEnteredEvent e);

    public delegate void _IAugaEvents_CameraClickedEventHandler(object sender, _IAugaEvents_CameraClickedEvent e);

    public delegate void _IAugaEvents_ElementClickedEventHandler(object sender, _IAugaEvents_ElementClickedEvent e);

    public delegate void _IAugaEvents_HotspotSelectedEventHandler(object sender, _IAugaEvents_HotspotSelectedEvent e);

    public delegate void _IAugaEvents_MouseClickedEventHandler(object sender, _IAugaEvents_MouseClickedEvent e);

    public delegate void _IAugaEvents_NeedAlertListEventHandler(object sender, _IAugaEvents_NeedAlertListEvent e);

    public delegate void _IAugaEvents_NewLayoutEventHandler(object sender, _IAugaEvents_NewLayoutEvent e);

    public delegate void _IAugaEvents_PolygonCreatedEventHandler(object sender, _IAugaEvents_PolygonCreatedEvent e);

    public delegate void _IAugaEvents_PrepareExportEventHandler(object sender, _IAugaEvents_PrepareExportEvent e);

    /// <summary>
    /// Delegates for the payloads that share the same four key fields are separate types, so a
    /// handler method with one of those payload types binds to only one of them.
    /// </summary>
    public delegate void _IAugaEvents_RMon_LiveEventHandler(object sender, _IAugaEvents_RMon_LiveEvent e);

    public delegate void _IAugaEvents_RMon_LockPanelEventHandler(object sender, _IAugaEvents_RMon_LockPanelEvent e);

    public delegate void _IAugaEvents_RMon_NextEventHandler(object sender, _IAugaEvents_RMon_NextEvent e);

    public delegate void _IAugaEvents_RMon_NextSeqEventHandler(object sender, _IAugaEvents_RMon_NextSeqEvent e);

    public delegate void _IAugaEvents_RMon_PauseEventHandler(object sender, _IAugaEvents_RMon_PauseEvent e);

    /// <summary>
    /// The handler receives direction and mulitplier exactly as stored, so any range handling must
    /// be done inside the handler.
    /// </summary>
    public delegate void _IAugaEvents_RMon_PlaybackEventHandler(object sender, _IAugaEvents_RMon_PlaybackEvent e);

    public delegate void _IAugaEvents_RMon_PrevEventHandler(object sender, _IAugaEvents_RMon_PrevEvent e);

    /// <summary>
    /// Bound handlers receive the payload that uses paneID, not panelID.
    /// </summary>
    public delegate void _IAugaEvents_RMon_PrevSeqEventHandler(object sender, _IAugaEvents_RMon_PrevSeqEvent e);

    public delegate void _IAugaEvents_RMon_SetLayoutEventHandler(object sender, _IAugaEvents_RMon_SetLayoutEvent e);

    public delegate void _IAugaEvents_RMon_SetMasterStreamEventHandler(object sender, _IAugaEvents_RMon_SetMasterStreamEvent e);

    public delegate void _IAugaEvents_RMon_SetSourceEventHandler(object sender, _IAugaEvents_RMon_SetSourceEvent e);

    public delegate void _IAugaEvents_RMon_SetZoomEventHandler(object sender, _IAugaEvents_RMon_SetZoomEvent e);

    public delegate void _IAugaEvents_RMon_UnlockPanelEventHandler(object sender, _IAugaEvents_RMon_UnlockPanelEvent e);

    public delegate void _IAugaEvents_ShowPolygonConfigEventHandler(object sender, _IAugaEvents_ShowPolygonConfigEvent e);

    public delegate void _IAugaEvents_SoftButtonPushedEventHandler(object sender, _IAugaEvents_SoftButtonPushedEvent e);

    public delegate void _IAugaEvents_TriggerSelectedEventHandler(object sender, _IAugaEvents_TriggerSelectedEvent e);

    /// <summary>
    /// The handler receives all nine ints of the ZoomRectangle payload and must read them by field
    /// name, since no geometry is computed beforehand.
    /// </summary>
    public delegate void _IAugaEvents_ZoomRectangleEventHandler(object sender, _IAugaEvents_ZoomRectangleEvent e);

}
