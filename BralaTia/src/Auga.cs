using System.Runtime.InteropServices;

namespace BralaTia
{
    /// <summary>
    /// The coclass interface and the event interface of the type library, as the type-library
    /// importer writes them. The coclass interface takes the GUID of its default interface, IAuga.
    /// </summary>
    [ComImport, Guid("96E014E5-8DAB-464F-95DA-12388073F7E2"), CoClass(typeof(AugaClass))]
    public interface Auga : IAuga, _IAugaEvents_Event
    {
    }

    [ComEventInterface(typeof(_IAugaEvents), typeof(_IAugaEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IAugaEvents_Event
    {
        event _IAugaEvents_ElementClickedEventHandler ElementClicked;
        event _IAugaEvents_HotspotSelectedEventHandler HotspotSelected;
        event _IAugaEvents_CameraClickedEventHandler CameraClicked;
        event _IAugaEvents_ZoomRectangleEventHandler ZoomRectangle;
        event _IAugaEvents_TriggerSelectedEventHandler TriggerSelected;
        event _IAugaEvents_NewLayoutEventHandler NewLayout;
        event _IAugaEvents_PrepareExportEventHandler PrepareExport;
        event _IAugaEvents_SoftButtonPushedEventHandler SoftButtonPushed;
        event _IAugaEvents_RMon_SetMasterStreamEventHandler RMon_SetMasterStream;
        event _IAugaEvents_RMon_LockPanelEventHandler RMon_LockPanel;
        event _IAugaEvents_RMon_UnlockPanelEventHandler RMon_UnlockPanel;
        event _IAugaEvents_RMon_SetSourceEventHandler RMon_SetSource;
        event _IAugaEvents_RMon_SetZoomEventHandler RMon_SetZoom;
        event _IAugaEvents_RMon_LiveEventHandler RMon_Live;
        event _IAugaEvents_RMon_PauseEventHandler RMon_Pause;
        event _IAugaEvents_RMon_PrevEventHandler RMon_Prev;
        event _IAugaEvents_RMon_NextEventHandler RMon_Next;
        event _IAugaEvents_RMon_PlaybackEventHandler RMon_Playback;
        event _IAugaEvents_RMon_SetLayoutEventHandler RMon_SetLayout;
        event _IAugaEvents_RMon_NextSeqEventHandler RMon_NextSeq;
        event _IAugaEvents_RMon_PrevSeqEventHandler RMon_PrevSeq;
        event _IAugaEvents_NeedAlertListEventHandler NeedAlertList;
        event _IAugaEvents_PolygonCreatedEventHandler PolygonCreated;
        event _IAugaEvents_ShowPolygonConfigEventHandler ShowPolygonConfig;
        event _IAugaEvents_BookmarkBrowserReadyEventHandler BookmarkBrowserReady;
        event _IAugaEvents_BrowseModeEnteredEventHandler BrowseModeEntered;
        event _IAugaEvents_MouseClickedEventHandler MouseClicked;
    }

    /// <summary>
    /// The events of the provider run through its add_ and remove_ methods.
    /// </summary>
    internal sealed partial class _IAugaEvents_EventProvider
    {
        /// <summary>
        /// Unadvises every sink still advised and releases the connection point; Dispose runs it.
        /// </summary>
        private void Cleanup()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    return;
                }
                foreach (_IAugaEvents_SinkHelper sink in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }

        event _IAugaEvents_ElementClickedEventHandler _IAugaEvents_Event.ElementClicked { add { add_ElementClicked(value); } remove { remove_ElementClicked(value); } }
        event _IAugaEvents_HotspotSelectedEventHandler _IAugaEvents_Event.HotspotSelected { add { add_HotspotSelected(value); } remove { remove_HotspotSelected(value); } }
        event _IAugaEvents_CameraClickedEventHandler _IAugaEvents_Event.CameraClicked { add { add_CameraClicked(value); } remove { remove_CameraClicked(value); } }
        event _IAugaEvents_ZoomRectangleEventHandler _IAugaEvents_Event.ZoomRectangle { add { add_ZoomRectangle(value); } remove { remove_ZoomRectangle(value); } }
        event _IAugaEvents_TriggerSelectedEventHandler _IAugaEvents_Event.TriggerSelected { add { add_TriggerSelected(value); } remove { remove_TriggerSelected(value); } }
        event _IAugaEvents_NewLayoutEventHandler _IAugaEvents_Event.NewLayout { add { add_NewLayout(value); } remove { remove_NewLayout(value); } }
        event _IAugaEvents_PrepareExportEventHandler _IAugaEvents_Event.PrepareExport { add { add_PrepareExport(value); } remove { remove_PrepareExport(value); } }
        event _IAugaEvents_SoftButtonPushedEventHandler _IAugaEvents_Event.SoftButtonPushed { add { add_SoftButtonPushed(value); } remove { remove_SoftButtonPushed(value); } }
        event _IAugaEvents_RMon_SetMasterStreamEventHandler _IAugaEvents_Event.RMon_SetMasterStream { add { add_RMon_SetMasterStream(value); } remove { remove_RMon_SetMasterStream(value); } }
        event _IAugaEvents_RMon_LockPanelEventHandler _IAugaEvents_Event.RMon_LockPanel { add { add_RMon_LockPanel(value); } remove { remove_RMon_LockPanel(value); } }
        event _IAugaEvents_RMon_UnlockPanelEventHandler _IAugaEvents_Event.RMon_UnlockPanel { add { add_RMon_UnlockPanel(value); } remove { remove_RMon_UnlockPanel(value); } }
        event _IAugaEvents_RMon_SetSourceEventHandler _IAugaEvents_Event.RMon_SetSource { add { add_RMon_SetSource(value); } remove { remove_RMon_SetSource(value); } }
        event _IAugaEvents_RMon_SetZoomEventHandler _IAugaEvents_Event.RMon_SetZoom { add { add_RMon_SetZoom(value); } remove { remove_RMon_SetZoom(value); } }
        event _IAugaEvents_RMon_LiveEventHandler _IAugaEvents_Event.RMon_Live { add { add_RMon_Live(value); } remove { remove_RMon_Live(value); } }
        event _IAugaEvents_RMon_PauseEventHandler _IAugaEvents_Event.RMon_Pause { add { add_RMon_Pause(value); } remove { remove_RMon_Pause(value); } }
        event _IAugaEvents_RMon_PrevEventHandler _IAugaEvents_Event.RMon_Prev { add { add_RMon_Prev(value); } remove { remove_RMon_Prev(value); } }
        event _IAugaEvents_RMon_NextEventHandler _IAugaEvents_Event.RMon_Next { add { add_RMon_Next(value); } remove { remove_RMon_Next(value); } }
        event _IAugaEvents_RMon_PlaybackEventHandler _IAugaEvents_Event.RMon_Playback { add { add_RMon_Playback(value); } remove { remove_RMon_Playback(value); } }
        event _IAugaEvents_RMon_SetLayoutEventHandler _IAugaEvents_Event.RMon_SetLayout { add { add_RMon_SetLayout(value); } remove { remove_RMon_SetLayout(value); } }
        event _IAugaEvents_RMon_NextSeqEventHandler _IAugaEvents_Event.RMon_NextSeq { add { add_RMon_NextSeq(value); } remove { remove_RMon_NextSeq(value); } }
        event _IAugaEvents_RMon_PrevSeqEventHandler _IAugaEvents_Event.RMon_PrevSeq { add { add_RMon_PrevSeq(value); } remove { remove_RMon_PrevSeq(value); } }
        event _IAugaEvents_NeedAlertListEventHandler _IAugaEvents_Event.NeedAlertList { add { add_NeedAlertList(value); } remove { remove_NeedAlertList(value); } }
        event _IAugaEvents_PolygonCreatedEventHandler _IAugaEvents_Event.PolygonCreated { add { add_PolygonCreated(value); } remove { remove_PolygonCreated(value); } }
        event _IAugaEvents_ShowPolygonConfigEventHandler _IAugaEvents_Event.ShowPolygonConfig { add { add_ShowPolygonConfig(value); } remove { remove_ShowPolygonConfig(value); } }
        event _IAugaEvents_BookmarkBrowserReadyEventHandler _IAugaEvents_Event.BookmarkBrowserReady { add { add_BookmarkBrowserReady(value); } remove { remove_BookmarkBrowserReady(value); } }
        event _IAugaEvents_BrowseModeEnteredEventHandler _IAugaEvents_Event.BrowseModeEntered { add { add_BrowseModeEntered(value); } remove { remove_BrowseModeEntered(value); } }
        event _IAugaEvents_MouseClickedEventHandler _IAugaEvents_Event.MouseClicked { add { add_MouseClicked(value); } remove { remove_MouseClicked(value); } }
    }
}
