using System.Runtime.InteropServices;

namespace MXPEG_ACTIVEXLib
{
    /// <summary>
    /// The coclass interface and the event interface of the type library, as the type-library
    /// importer writes them. The coclass interface takes the GUID of its default interface.
    /// </summary>
    [ComImport]
    [Guid("FBFF1008-5C69-4F88-9187-A1178606FAF9")]
    [CoClass(typeof(MxPEG_ActiveXClass))]
    public interface MxPEG_ActiveX : _DMxPEG_ActiveX, _DMxPEG_ActiveXEvents_Event
    {
    }

    [ComEventInterface(typeof(_DMxPEG_ActiveXEvents), typeof(_DMxPEG_ActiveXEvents_EventProvider))]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _DMxPEG_ActiveXEvents_Event
    {
        event _DMxPEG_ActiveXEvents_ResChangedEventHandler ResChanged;
        event _DMxPEG_ActiveXEvents_FinishedFrameEventHandler FinishedFrame;
        event _DMxPEG_ActiveXEvents_ConnectedEventHandler Connected;
        event _DMxPEG_ActiveXEvents_ConnectionLostEventHandler ConnectionLost;
        event _DMxPEG_ActiveXEvents_CliploadedEventHandler Cliploaded;
        event _DMxPEG_ActiveXEvents_ClipBorderReachedEventHandler ClipBorderReached;
        event _DMxPEG_ActiveXEvents_FocusLostEventHandler FocusLost;
        event _DMxPEG_ActiveXEvents_AudioStatusChangedEventHandler AudioStatusChanged;
        event _DMxPEG_ActiveXEvents_AudioStatusContextChangedEventHandler AudioStatusContextChanged;
        event _DMxPEG_ActiveXEvents_MouseBtnLDownEventHandler MouseBtnLDown;
        event _DMxPEG_ActiveXEvents_MouseBtnRDownEventHandler MouseBtnRDown;
        event _DMxPEG_ActiveXEvents_MouseBtnMDownEventHandler MouseBtnMDown;
        event _DMxPEG_ActiveXEvents_CameraEventEventHandler CameraEvent;
    }

    /// <summary>
    /// The events of the provider run through its add_ and remove_ methods.
    /// </summary>
    internal sealed partial class _DMxPEG_ActiveXEvents_EventProvider
    {
        event _DMxPEG_ActiveXEvents_ResChangedEventHandler _DMxPEG_ActiveXEvents_Event.ResChanged { add { add_ResChanged(value); } remove { remove_ResChanged(value); } }
        event _DMxPEG_ActiveXEvents_FinishedFrameEventHandler _DMxPEG_ActiveXEvents_Event.FinishedFrame { add { add_FinishedFrame(value); } remove { remove_FinishedFrame(value); } }
        event _DMxPEG_ActiveXEvents_ConnectedEventHandler _DMxPEG_ActiveXEvents_Event.Connected { add { add_Connected(value); } remove { remove_Connected(value); } }
        event _DMxPEG_ActiveXEvents_ConnectionLostEventHandler _DMxPEG_ActiveXEvents_Event.ConnectionLost { add { add_ConnectionLost(value); } remove { remove_ConnectionLost(value); } }
        event _DMxPEG_ActiveXEvents_CliploadedEventHandler _DMxPEG_ActiveXEvents_Event.Cliploaded { add { add_Cliploaded(value); } remove { remove_Cliploaded(value); } }
        event _DMxPEG_ActiveXEvents_ClipBorderReachedEventHandler _DMxPEG_ActiveXEvents_Event.ClipBorderReached { add { add_ClipBorderReached(value); } remove { remove_ClipBorderReached(value); } }
        event _DMxPEG_ActiveXEvents_FocusLostEventHandler _DMxPEG_ActiveXEvents_Event.FocusLost { add { add_FocusLost(value); } remove { remove_FocusLost(value); } }
        event _DMxPEG_ActiveXEvents_AudioStatusChangedEventHandler _DMxPEG_ActiveXEvents_Event.AudioStatusChanged { add { add_AudioStatusChanged(value); } remove { remove_AudioStatusChanged(value); } }
        event _DMxPEG_ActiveXEvents_AudioStatusContextChangedEventHandler _DMxPEG_ActiveXEvents_Event.AudioStatusContextChanged { add { add_AudioStatusContextChanged(value); } remove { remove_AudioStatusContextChanged(value); } }
        event _DMxPEG_ActiveXEvents_MouseBtnLDownEventHandler _DMxPEG_ActiveXEvents_Event.MouseBtnLDown { add { add_MouseBtnLDown(value); } remove { remove_MouseBtnLDown(value); } }
        event _DMxPEG_ActiveXEvents_MouseBtnRDownEventHandler _DMxPEG_ActiveXEvents_Event.MouseBtnRDown { add { add_MouseBtnRDown(value); } remove { remove_MouseBtnRDown(value); } }
        event _DMxPEG_ActiveXEvents_MouseBtnMDownEventHandler _DMxPEG_ActiveXEvents_Event.MouseBtnMDown { add { add_MouseBtnMDown(value); } remove { remove_MouseBtnMDown(value); } }
        event _DMxPEG_ActiveXEvents_CameraEventEventHandler _DMxPEG_ActiveXEvents_Event.CameraEvent { add { add_CameraEvent(value); } remove { remove_CameraEvent(value); } }
    }
}
