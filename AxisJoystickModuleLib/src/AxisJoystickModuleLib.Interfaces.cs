using System.Runtime.InteropServices;

namespace AxisJoystickModuleLib
{
    /// <summary>
    /// The coclass interfaces and event interfaces of the type library, as the type-library importer
    /// writes them. A coclass interface takes the GUID of its default interface.
    /// </summary>
    [ComImport, Guid("734363E5-427A-4D69-90AB-51D1451CA2C4"), CoClass(typeof(AxisJoystickClass))]
    public interface AxisJoystick : IAxisJoystick, _IAxisJoystickEvents_Event
    {
    }

    [ComImport, Guid("45C79371-EDF2-4F9B-A927-25FFC2A9BDEF"), CoClass(typeof(AxisJoystickHandlerClass))]
    public interface AxisJoystickHandler : IAxisJoystickHandler
    {
    }

    [ComImport, Guid("B8A4B223-7E91-4FC6-97BD-DAA2E33A903E"), CoClass(typeof(AxisJogDialClass))]
    public interface AxisJogDial : IAxisJogDial, _IAxisJogDialEvents_Event
    {
    }

    [ComImport, Guid("BAD45FCA-F430-4E35-874D-B0CDD06F9785"), CoClass(typeof(AxisJogDialHandlerClass))]
    public interface AxisJogDialHandler : IAxisJogDialHandler
    {
    }

    [ComImport, Guid("D481A319-5453-4514-B0AD-8A7A410FBBAC"), CoClass(typeof(AxisKeyPadClass))]
    public interface AxisKeyPad : IAxisKeyPad, _IAxisKeyPadEvents_Event
    {
    }

    [ComImport, Guid("15FCBDC0-CD5E-4CF1-B1FE-1C17162E572E"), CoClass(typeof(AxisKeyPadHandlerClass))]
    public interface AxisKeyPadHandler : IAxisKeyPadHandler
    {
    }

    [ComEventInterface(typeof(_IAxisJoystickEvents), typeof(_IAxisJoystickEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IAxisJoystickEvents_Event
    {
        event _IAxisJoystickEvents_ButtonDownEventHandler ButtonDown;
        event _IAxisJoystickEvents_ButtonUpEventHandler ButtonUp;
        event _IAxisJoystickEvents_JoystickMoveEventHandler JoystickMove;
        event _IAxisJoystickEvents_StatusChangeEventHandler StatusChange;
        event _IAxisJoystickEvents_ErrorEventHandler Error;
    }

    [ComEventInterface(typeof(_IAxisJogDialEvents), typeof(_IAxisJogDialEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IAxisJogDialEvents_Event
    {
        event _IAxisJogDialEvents_ButtonDownEventHandler ButtonDown;
        event _IAxisJogDialEvents_ButtonUpEventHandler ButtonUp;
        event _IAxisJogDialEvents_ShuttleMoveEventHandler ShuttleMove;
        event _IAxisJogDialEvents_JogMoveEventHandler JogMove;
        event _IAxisJogDialEvents_ErrorEventHandler Error;
    }

    [ComEventInterface(typeof(_IAxisKeyPadEvents), typeof(_IAxisKeyPadEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IAxisKeyPadEvents_Event
    {
        event _IAxisKeyPadEvents_ButtonDownEventHandler ButtonDown;
        event _IAxisKeyPadEvents_ButtonUpEventHandler ButtonUp;
        event _IAxisKeyPadEvents_ErrorEventHandler Error;
    }

    /// <summary>
    /// The keypad events of the provider run through its add_ and remove_ methods.
    /// </summary>
    internal sealed partial class _IAxisKeyPadEvents_EventProvider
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
                foreach (_IAxisKeyPadEvents_SinkHelper sink in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }

        event _IAxisKeyPadEvents_ButtonDownEventHandler _IAxisKeyPadEvents_Event.ButtonDown { add { add_ButtonDown(value); } remove { remove_ButtonDown(value); } }
        event _IAxisKeyPadEvents_ButtonUpEventHandler _IAxisKeyPadEvents_Event.ButtonUp { add { add_ButtonUp(value); } remove { remove_ButtonUp(value); } }
        event _IAxisKeyPadEvents_ErrorEventHandler _IAxisKeyPadEvents_Event.Error { add { add_Error(value); } remove { remove_Error(value); } }
    }

    internal sealed partial class _IAxisJoystickEvents_EventProvider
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
                foreach (_IAxisJoystickEvents_SinkHelper sink in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }

    internal sealed partial class _IAxisJogDialEvents_EventProvider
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
                foreach (_IAxisJogDialEvents_SinkHelper sink in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
