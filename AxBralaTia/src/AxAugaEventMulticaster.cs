/*
 * Receives event callbacks through the _IAugaEvents interface and forwards each one to the AxAuga
 * instance given at construction. Every callback takes the same path: its arguments go, in the
 * same order, into a new event object of the matching _IAugaEvents_…Event type. That object is
 * then passed to the parent's RaiseOn method of the same name, with the parent itself as sender.
 * The only shared state is the parent reference, set once in the constructor. No callback filters,
 * converts or returns anything.
 */
namespace AxBralaTia
{
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using BralaTia;

    /// <summary>
    /// With ClassInterfaceType.None, COM generates no class interface for this type, so COM callers
    /// reach it only through the interfaces it implements, here _IAugaEvents.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxAugaEventMulticaster : _IAugaEvents
    {

        /// <summary>
        /// Target of every forwarded callback; it is assigned only in the constructor, so all
        /// events from one multicaster reach the same control.
        /// </summary>
        private AxAuga parent;

        /// <summary>
        /// Nothing here checks parent for null, yet every callback dereferences it, so a non-null
        /// parent is required before any event is delivered.
        /// </summary>
        public AxAugaEventMulticaster(AxAuga parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Each callback is virtual, so a subclass can override one to intercept an event. The
        /// parent, not this multicaster, is passed as sender, so handlers see the control as the
        /// source.
        /// </summary>
        public virtual void ElementClicked(int elementID)
        {
            _IAugaEvents_ElementClickedEvent e = new _IAugaEvents_ElementClickedEvent(elementID);
            parent.RaiseOnElementClicked(parent, e);
        }

        public virtual void HotspotSelected(int hotspotID)
        {
            _IAugaEvents_HotspotSelectedEvent e = new _IAugaEvents_HotspotSelectedEvent(hotspotID);
            parent.RaiseOnHotspotSelected(parent, e);
        }

        public virtual void CameraClicked(string cameraURL)
        {
            _IAugaEvents_CameraClickedEvent e = new _IAugaEvents_CameraClickedEvent(cameraURL);
            parent.RaiseOnCameraClicked(parent, e);
        }

        /// <summary>
        /// The nine integers are copied unchanged and in declared order into the event object.
        /// Nothing here checks that x1,y1 and x2,y2 are ordered or lie inside w by h, so handlers
        /// receive the raw values.
        /// </summary>
        public virtual void ZoomRectangle(int iD, int x1, int y1, int x2, int y2, int w, int h, int iw, int ih)
        {
            _IAugaEvents_ZoomRectangleEvent e = new _IAugaEvents_ZoomRectangleEvent(iD, x1, y1, x2, y2, w, h, iw, ih);
            parent.RaiseOnZoomRectangle(parent, e);
        }

        public virtual void TriggerSelected(string triggerURL)
        {
            _IAugaEvents_TriggerSelectedEvent e = new _IAugaEvents_TriggerSelectedEvent(triggerURL);
            parent.RaiseOnTriggerSelected(parent, e);
        }

        public virtual void NewLayout(string layoutConfig)
        {
            _IAugaEvents_NewLayoutEvent e = new _IAugaEvents_NewLayoutEvent(layoutConfig);
            parent.RaiseOnNewLayout(parent, e);
        }

        public virtual void PrepareExport(string xMLExportDefinition)
        {
            _IAugaEvents_PrepareExportEvent e = new _IAugaEvents_PrepareExportEvent(xMLExportDefinition);
            parent.RaiseOnPrepareExport(parent, e);
        }

        public virtual void SoftButtonPushed(string softbuttonString)
        {
            _IAugaEvents_SoftButtonPushedEvent e = new _IAugaEvents_SoftButtonPushedEvent(softbuttonString);
            parent.RaiseOnSoftButtonPushed(parent, e);
        }

        /// <summary>
        /// The RMon_ callbacks pass their identifying arguments in a fixed order: siteID,
        /// stationID, panelID, monitorID where present. This one and the two panel-lock callbacks
        /// take only panel and monitor or panel IDs.
        /// </summary>
        public virtual void RMon_SetMasterStream(int panelID, int monitorID)
        {
            _IAugaEvents_RMon_SetMasterStreamEvent e = new _IAugaEvents_RMon_SetMasterStreamEvent(panelID, monitorID);
            parent.RaiseOnRMon_SetMasterStream(parent, e);
        }

        public virtual void RMon_LockPanel(int panelID)
        {
            _IAugaEvents_RMon_LockPanelEvent e = new _IAugaEvents_RMon_LockPanelEvent(panelID);
            parent.RaiseOnRMon_LockPanel(parent, e);
        }

        public virtual void RMon_UnlockPanel(int panelID)
        {
            _IAugaEvents_RMon_UnlockPanelEvent e = new _IAugaEvents_RMon_UnlockPanelEvent(panelID);
            parent.RaiseOnRMon_UnlockPanel(parent, e);
        }

        public virtual void RMon_SetSource(int siteID, string stationID, int panelID, int monitorID, string sourceURL)
        {
            _IAugaEvents_RMon_SetSourceEvent e = new _IAugaEvents_RMon_SetSourceEvent(siteID, stationID, panelID, monitorID, sourceURL);
            parent.RaiseOnRMon_SetSource(parent, e);
        }

        public virtual void RMon_SetZoom(int siteID, string stationID, int panelID, int monitorID, string zoomRect)
        {
            _IAugaEvents_RMon_SetZoomEvent e = new _IAugaEvents_RMon_SetZoomEvent(siteID, stationID, panelID, monitorID, zoomRect);
            parent.RaiseOnRMon_SetZoom(parent, e);
        }

        public virtual void RMon_Live(int siteID, string stationID, int panelID, int monitorID)
        {
            _IAugaEvents_RMon_LiveEvent e = new _IAugaEvents_RMon_LiveEvent(siteID, stationID, panelID, monitorID);
            parent.RaiseOnRMon_Live(parent, e);
        }

        public virtual void RMon_Pause(int siteID, string stationID, int panelID, int monitorID)
        {
            _IAugaEvents_RMon_PauseEvent e = new _IAugaEvents_RMon_PauseEvent(siteID, stationID, panelID, monitorID);
            parent.RaiseOnRMon_Pause(parent, e);
        }

        public virtual void RMon_Prev(int siteID, string stationID, int panelID, int monitorID)
        {
            _IAugaEvents_RMon_PrevEvent e = new _IAugaEvents_RMon_PrevEvent(siteID, stationID, panelID, monitorID);
            parent.RaiseOnRMon_Prev(parent, e);
        }

        public virtual void RMon_Next(int siteID, string stationID, int panelID, int monitorID)
        {
            _IAugaEvents_RMon_NextEvent e = new _IAugaEvents_RMon_NextEvent(siteID, stationID, panelID, monitorID);
            parent.RaiseOnRMon_Next(parent, e);
        }

        /// <summary>
        /// direction and mulitplier are forwarded exactly as received; no range is enforced, so
        /// zero or negative values reach handlers as well.
        /// </summary>
        public virtual void RMon_Playback(int siteID, string stationID, int panelID, int monitorID, int direction, int mulitplier)
        {
            _IAugaEvents_RMon_PlaybackEvent e = new _IAugaEvents_RMon_PlaybackEvent(siteID, stationID, panelID, monitorID, direction, mulitplier);
            parent.RaiseOnRMon_Playback(parent, e);
        }

        public virtual void RMon_SetLayout(int siteID, string stationID, int panelID, string layout)
        {
            _IAugaEvents_RMon_SetLayoutEvent e = new _IAugaEvents_RMon_SetLayoutEvent(siteID, stationID, panelID, layout);
            parent.RaiseOnRMon_SetLayout(parent, e);
        }

        public virtual void RMon_NextSeq(int siteID, string stationID, int panelID, int monitorID)
        {
            _IAugaEvents_RMon_NextSeqEvent e = new _IAugaEvents_RMon_NextSeqEvent(siteID, stationID, panelID, monitorID);
            parent.RaiseOnRMon_NextSeq(parent, e);
        }

        /// <summary>
        /// The third parameter is named paneID here, but it fills the same constructor position
        /// that panelID fills in RMon_NextSeq.
        /// </summary>
        public virtual void RMon_PrevSeq(int siteID, string stationID, int paneID, int monitorID)
        {
            _IAugaEvents_RMon_PrevSeqEvent e = new _IAugaEvents_RMon_PrevSeqEvent(siteID, stationID, paneID, monitorID);
            parent.RaiseOnRMon_PrevSeq(parent, e);
        }

        /// <summary>
        /// startTime and endTime stay strings and are passed on unparsed, and maxCount is not
        /// bounded, so any format or range check falls to the handlers of the raised event.
        /// </summary>
        public virtual void NeedAlertList(int alertNodeID, string startTime, string endTime, int maxCount)
        {
            _IAugaEvents_NeedAlertListEvent e = new _IAugaEvents_NeedAlertListEvent(alertNodeID, startTime, endTime, maxCount);
            parent.RaiseOnNeedAlertList(parent, e);
        }

        public virtual void PolygonCreated(string mapID, int polygonID)
        {
            _IAugaEvents_PolygonCreatedEvent e = new _IAugaEvents_PolygonCreatedEvent(mapID, polygonID);
            parent.RaiseOnPolygonCreated(parent, e);
        }

        public virtual void ShowPolygonConfig(string mapID, int polygonID)
        {
            _IAugaEvents_ShowPolygonConfigEvent e = new _IAugaEvents_ShowPolygonConfigEvent(mapID, polygonID);
            parent.RaiseOnShowPolygonConfig(parent, e);
        }

        /// <summary>
        /// hWndBrowser travels as a plain int and is not converted to a handle type here.
        /// </summary>
        public virtual void BookmarkBrowserReady(int hWndBrowser)
        {
            _IAugaEvents_BookmarkBrowserReadyEvent e = new _IAugaEvents_BookmarkBrowserReadyEvent(hWndBrowser);
            parent.RaiseOnBookmarkBrowserReady(parent, e);
        }

        public virtual void BrowseModeEntered(string browsemodeString)
        {
            _IAugaEvents_BrowseModeEnteredEvent e = new _IAugaEvents_BrowseModeEnteredEvent(browsemodeString);
            parent.RaiseOnBrowseModeEntered(parent, e);
        }

        /// <summary>
        /// lMsg, lX and lY go into the event object in that order, untouched, like the arguments of
        /// every other callback.
        /// </summary>
        public virtual void MouseClicked(int lMsg, int lX, int lY)
        {
            _IAugaEvents_MouseClickedEvent e = new _IAugaEvents_MouseClickedEvent(lMsg, lX, lY);
            parent.RaiseOnMouseClicked(parent, e);
        }
    }
}
