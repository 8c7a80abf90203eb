#pragma warning disable 1591

namespace BralaTia
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// With ClassInterfaceType.None, COM interop generates no class interface, so COM callers reach
    /// this object only through the interfaces it implements, here _IAugaEvents. FHidden marks the
    /// type as hidden in the type library, so type browsers do not list it. The class is sealed, so
    /// its dispatch cannot be overridden.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IAugaEvents_SinkHelper : _IAugaEvents
    {
        
        /// <summary>
        /// Each delegate field serves exactly one event method below. Assigning with = replaces any
        /// handler already there. Combining with += builds a multicast delegate, whose handlers
        /// then all run in the order they were added. Setting the field back to null makes that
        /// event a no-op again.
        /// </summary>
        public _IAugaEvents_ElementClickedEventHandler m_ElementClickedDelegate;
        
        public _IAugaEvents_HotspotSelectedEventHandler m_HotspotSelectedDelegate;
        
        public _IAugaEvents_CameraClickedEventHandler m_CameraClickedDelegate;
        
        public _IAugaEvents_ZoomRectangleEventHandler m_ZoomRectangleDelegate;
        
        public _IAugaEvents_TriggerSelectedEventHandler m_TriggerSelectedDelegate;
        
        public _IAugaEvents_NewLayoutEventHandler m_NewLayoutDelegate;
        
        public _IAugaEvents_PrepareExportEventHandler m_PrepareExportDelegate;
        
        public _IAugaEvents_SoftButtonPushedEventHandler m_SoftButtonPushedDelegate;
        
        public _IAugaEvents_RMon_SetMasterStreamEventHandler m_RMon_SetMasterStreamDelegate;
        
        public _IAugaEvents_RMon_LockPanelEventHandler m_RMon_LockPanelDelegate;
        
        public _IAugaEvents_RMon_UnlockPanelEventHandler m_RMon_UnlockPanelDelegate;
        
        public _IAugaEvents_RMon_SetSourceEventHandler m_RMon_SetSourceDelegate;
        
        public _IAugaEvents_RMon_SetZoomEventHandler m_RMon_SetZoomDelegate;
        
        public _IAugaEvents_RMon_LiveEventHandler m_RMon_LiveDelegate;
        
        public _IAugaEvents_RMon_PauseEventHandler m_RMon_PauseDelegate;
        
        public _IAugaEvents_RMon_PrevEventHandler m_RMon_PrevDelegate;
        
        public _IAugaEvents_RMon_NextEventHandler m_RMon_NextDelegate;
        
        public _IAugaEvents_RMon_PlaybackEventHandler m_RMon_PlaybackDelegate;
        
        public _IAugaEvents_RMon_SetLayoutEventHandler m_RMon_SetLayoutDelegate;
        
        public _IAugaEvents_RMon_NextSeqEventHandler m_RMon_NextSeqDelegate;
        
        public _IAugaEvents_RMon_PrevSeqEventHandler m_RMon_PrevSeqDelegate;
        
        public _IAugaEvents_NeedAlertListEventHandler m_NeedAlertListDelegate;
        
        public _IAugaEvents_PolygonCreatedEventHandler m_PolygonCreatedDelegate;
        
        public _IAugaEvents_ShowPolygonConfigEventHandler m_ShowPolygonConfigDelegate;
        
        public _IAugaEvents_BookmarkBrowserReadyEventHandler m_BookmarkBrowserReadyDelegate;
        
        public _IAugaEvents_BrowseModeEnteredEventHandler m_BrowseModeEnteredDelegate;
        
        public _IAugaEvents_MouseClickedEventHandler m_MouseClickedDelegate;
        
        /// <summary>
        /// The cookie starts at 0 in the constructor and is neither read nor changed anywhere else
        /// in this class, so its value depends entirely on outside code that assigns to it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Every event method follows this pattern: if the matching field is null the call returns
        /// without effect, otherwise the delegate runs on the caller's thread. Any exception a
        /// handler throws is not caught here and passes back to whoever called the method.
        /// </summary>
        public void ElementClicked(int a)
        {
            if ((this.m_ElementClickedDelegate != null))
            {
                this.m_ElementClickedDelegate(a);
                return;
            }
        }

        public void HotspotSelected(int a)
        {
            if ((this.m_HotspotSelectedDelegate != null))
            {
                this.m_HotspotSelectedDelegate(a);
                return;
            }
        }

        public void CameraClicked(string a)
        {
            if ((this.m_CameraClickedDelegate != null))
            {
                this.m_CameraClickedDelegate(a);
                return;
            }
        }

        /// <summary>
        /// All nine integers go through unchanged and in order. For example, ZoomRectangle(1, 2, 3,
        /// 4, 5, 6, 7, 8, 9) calls the handler with exactly (1, 2, 3, 4, 5, 6, 7, 8, 9). This class
        /// gives no meaning to any position and does no range checks.
        /// </summary>
        public void ZoomRectangle(int a, int b, int c, int d, int e, int f, int g, int h, int i)
        {
            if ((this.m_ZoomRectangleDelegate != null))
            {
                this.m_ZoomRectangleDelegate(a, b, c, d, e, f, g, h, i);
                return;
            }
        }

        public void TriggerSelected(string a)
        {
            if ((this.m_TriggerSelectedDelegate != null))
            {
                this.m_TriggerSelectedDelegate(a);
                return;
            }
        }

        public void NewLayout(string a)
        {
            if ((this.m_NewLayoutDelegate != null))
            {
                this.m_NewLayoutDelegate(a);
                return;
            }
        }

        public void PrepareExport(string a)
        {
            if ((this.m_PrepareExportDelegate != null))
            {
                this.m_PrepareExportDelegate(a);
                return;
            }
        }

        public void SoftButtonPushed(string a)
        {
            if ((this.m_SoftButtonPushedDelegate != null))
            {
                this.m_SoftButtonPushedDelegate(a);
                return;
            }
        }

        /// <summary>
        /// The two integers are passed on as received. With no handler set, the call is dropped and
        /// nothing records that it happened.
        /// </summary>
        public void RMon_SetMasterStream(int a, int b)
        {
            if ((this.m_RMon_SetMasterStreamDelegate != null))
            {
                this.m_RMon_SetMasterStreamDelegate(a, b);
                return;
            }
        }

        public void RMon_LockPanel(int a)
        {
            if ((this.m_RMon_LockPanelDelegate != null))
            {
                this.m_RMon_LockPanelDelegate(a);
                return;
            }
        }

        public void RMon_UnlockPanel(int a)
        {
            if ((this.m_RMon_UnlockPanelDelegate != null))
            {
                this.m_RMon_UnlockPanelDelegate(a);
                return;
            }
        }

        /// <summary>
        /// The mixed arguments (int, string, int, int, string) must keep this exact order, because
        /// the delegate type's signature has to match it. If the order changes here, the interface
        /// method and the delegate declaration must change with it.
        /// </summary>
        public void RMon_SetSource(int a, string b, int c, int d, string e)
        {
            if ((this.m_RMon_SetSourceDelegate != null))
            {
                this.m_RMon_SetSourceDelegate(a, b, c, d, e);
                return;
            }
        }

        public void RMon_SetZoom(int a, string b, int c, int d, string e)
        {
            if ((this.m_RMon_SetZoomDelegate != null))
            {
                this.m_RMon_SetZoomDelegate(a, b, c, d, e);
                return;
            }
        }

        /// <summary>
        /// Live, Pause, Prev and Next all take the same (int, string, int, int) shape, but each
        /// goes only to its own field. A handler assigned to one of them never receives calls for
        /// the others.
        /// </summary>
        public void RMon_Live(int a, string b, int c, int d)
        {
            if ((this.m_RMon_LiveDelegate != null))
            {
                this.m_RMon_LiveDelegate(a, b, c, d);
                return;
            }
        }

        public void RMon_Pause(int a, string b, int c, int d)
        {
            if ((this.m_RMon_PauseDelegate != null))
            {
                this.m_RMon_PauseDelegate(a, b, c, d);
                return;
            }
        }

        public void RMon_Prev(int a, string b, int c, int d)
        {
            if ((this.m_RMon_PrevDelegate != null))
            {
                this.m_RMon_PrevDelegate(a, b, c, d);
                return;
            }
        }

        public void RMon_Next(int a, string b, int c, int d)
        {
            if ((this.m_RMon_NextDelegate != null))
            {
                this.m_RMon_NextDelegate(a, b, c, d);
                return;
            }
        }

        /// <summary>
        /// This is the widest of the four-integer-plus-string events: six arguments (int, string,
        /// int, int, int, int), all forwarded positionally without being changed.
        /// </summary>
        public void RMon_Playback(int a, string b, int c, int d, int e, int f)
        {
            if ((this.m_RMon_PlaybackDelegate != null))
            {
                this.m_RMon_PlaybackDelegate(a, b, c, d, e, f);
                return;
            }
        }

        public void RMon_SetLayout(int a, string b, int c, string d)
        {
            if ((this.m_RMon_SetLayoutDelegate != null))
            {
                this.m_RMon_SetLayoutDelegate(a, b, c, d);
                return;
            }
        }

        public void RMon_NextSeq(int a, string b, int c, int d)
        {
            if ((this.m_RMon_NextSeqDelegate != null))
            {
                this.m_RMon_NextSeqDelegate(a, b, c, d);
                return;
            }
        }

        public void RMon_PrevSeq(int a, string b, int c, int d)
        {
            if ((this.m_RMon_PrevSeqDelegate != null))
            {
                this.m_RMon_PrevSeqDelegate(a, b, c, d);
                return;
            }
        }

        /// <summary>
        /// Both strings are passed as received, including null. This method neither checks them for
        /// emptiness nor changes them.
        /// </summary>
        public void NeedAlertList(int a, string b, string c, int d)
        {
            if ((this.m_NeedAlertListDelegate != null))
            {
                this.m_NeedAlertListDelegate(a, b, c, d);
                return;
            }
        }

        /// <summary>
        /// PolygonCreated and ShowPolygonConfig share the (string, int) shape but go to separate
        /// fields, so one handler can be wired to both only by assigning it to each field.
        /// </summary>
        public void PolygonCreated(string a, int b)
        {
            if ((this.m_PolygonCreatedDelegate != null))
            {
                this.m_PolygonCreatedDelegate(a, b);
                return;
            }
        }

        public void ShowPolygonConfig(string a, int b)
        {
            if ((this.m_ShowPolygonConfigDelegate != null))
            {
                this.m_ShowPolygonConfigDelegate(a, b);
                return;
            }
        }

        public void BookmarkBrowserReady(int a)
        {
            if ((this.m_BookmarkBrowserReadyDelegate != null))
            {
                this.m_BookmarkBrowserReadyDelegate(a);
                return;
            }
        }

        public void BrowseModeEntered(string a)
        {
            if ((this.m_BrowseModeEnteredDelegate != null))
            {
                this.m_BrowseModeEnteredDelegate(a);
                return;
            }
        }

        /// <summary>
        /// This is the last event on the interface. Its three integers go straight to the handler,
        /// and the call is a no-op while the field is null.
        /// </summary>
        public void MouseClicked(int a, int b, int c)
        {
            if ((this.m_MouseClickedDelegate != null))
            {
                this.m_MouseClickedDelegate(a, b, c);
                return;
            }
        }
        /// <summary>
        /// Because the constructor is internal, only code in this assembly can create the sink.
        /// Outside code can still reach and assign the public delegate fields on an instance it is
        /// handed.
        /// </summary>
        internal _IAugaEvents_SinkHelper()
        {
            // The cookie is reset first, and then each of the twenty-seven handlers is cleared. A
            // new sink therefore ignores every event until at least one field is assigned.
            this.m_dwCookie = 0;
            this.m_ElementClickedDelegate = null;
            this.m_HotspotSelectedDelegate = null;
            this.m_CameraClickedDelegate = null;
            this.m_ZoomRectangleDelegate = null;
            this.m_TriggerSelectedDelegate = null;
            this.m_NewLayoutDelegate = null;
            this.m_PrepareExportDelegate = null;
            this.m_SoftButtonPushedDelegate = null;
            this.m_RMon_SetMasterStreamDelegate = null;
            this.m_RMon_LockPanelDelegate = null;
            this.m_RMon_UnlockPanelDelegate = null;
            this.m_RMon_SetSourceDelegate = null;
            this.m_RMon_SetZoomDelegate = null;
            this.m_RMon_LiveDelegate = null;
            this.m_RMon_PauseDelegate = null;
            this.m_RMon_PrevDelegate = null;
            this.m_RMon_NextDelegate = null;
            this.m_RMon_PlaybackDelegate = null;
            this.m_RMon_SetLayoutDelegate = null;
            this.m_RMon_NextSeqDelegate = null;
            this.m_RMon_PrevSeqDelegate = null;
            this.m_NeedAlertListDelegate = null;
            this.m_PolygonCreatedDelegate = null;
            this.m_ShowPolygonConfigDelegate = null;
            this.m_BookmarkBrowserReadyDelegate = null;
            this.m_BrowseModeEnteredDelegate = null;
            this.m_MouseClickedDelegate = null;
        }
    }
}
