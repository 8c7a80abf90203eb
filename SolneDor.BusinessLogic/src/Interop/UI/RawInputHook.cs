/*
 * Turns raw input window messages into work for per-device drivers on a background thread. The
 * window procedure copies each WM_INPUT payload, queues it or a device-change marker, and signals
 * an auto-reset event. The thread wakes on that event, drains the queue while Enabled is set, and
 * passes each input to the driver found for its device handle, ignoring device changes.
 */
namespace SolneDor.BusinessLogic.Interop.UI
{
  using System;
  using System.Collections.Concurrent;
  using System.Threading;

  using SolneDor.BusinessLogic.Interop.Win32;
  using SolneDor.BusinessLogic.Joystick.RawInput;

  public sealed unsafe class RawInputHook : WindowHook
  {
    private readonly Thread _rawInputThread;
    private readonly ConcurrentQueue<RawInputEvent> _rawInputEventQueue = new ConcurrentQueue<RawInputEvent>();
    private readonly AutoResetEvent _autoResetEvent = new AutoResetEvent(false);

    private int _enabled;

    public RawInputHook()
    {
      _rawInputThread = new Thread(HandleRawInput)
      {
        IsBackground = true,
        Name = "RawInputHandler"
      };

      _rawInputThread.Start();
    }

    public Boolean Enabled
    {
      get => _enabled != 0;
      set => Interlocked.Exchange(ref _enabled, value ? 1 : 0); // Using an int because Interlocked.Exchange has no overload for bool
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      _autoResetEvent.Dispose();
    }

    /// <summary>
    /// Raw input arrives on the window's thread: it is copied and queued here and handled on the raw input thread.
    /// </summary>
    protected override IntPtr WindowProcHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      const int WM_INPUT_DEVICE_CHANGE = 0x00FE;
      const int WM_INPUT = 0x00FF;
      if (msg == WM_INPUT)
      {
        uint headerSize = (uint)sizeof(RAWINPUTHEADER);
        uint size = 0;
        // The first call passes a null buffer to learn the required size; the second fills the
        // array and must report that same size for the event to be queued.
        User32.GetRawInputData(lParam, RID.INPUT, null, &size, headerSize);
        var data = new byte[size];
        fixed (byte* buffer = data)
        {
          if (size > 0 && User32.GetRawInputData(lParam, RID.INPUT, buffer, &size, headerSize) == size)
          {
            // Queuing the copied array rather than lParam lets the background thread read the data
            // after the message has been handled.
            _rawInputEventQueue.Enqueue(new RawInputEvent(RawInputEventType.INPUT, data));
            _autoResetEvent.Set();
          }
        }
      }
      else if (msg == WM_INPUT_DEVICE_CHANGE)
      {
        _rawInputEventQueue.Enqueue(new RawInputEvent(RawInputEventType.DEVICE_CHANGE, new byte[0]));
        _autoResetEvent.Set();
      }
      return IntPtr.Zero;
    }

    private void HandleRawInput()
    {
      while (true)
      {
        _autoResetEvent.WaitOne();
        // If Enabled is false the drain stops at once and leaves events queued; they are handled
        // only after a later signal once Enabled is true again.
        while (Enabled && _rawInputEventQueue.TryDequeue(out var rawInputEvent))
        {
          switch (rawInputEvent.EventType)
          {
            case RawInputEventType.INPUT:
              fixed (byte* buffer = rawInputEvent.Data)
              {
                // The copied bytes begin with a RAWINPUT, whose header carries the device handle
                // used for the driver lookup; input from a device without a driver is dropped.
                var rawInput = (RAWINPUT*)buffer;
                if (RawInputDeviceDriverFactory.TryGetDriver(rawInput->Header.hDevice, out var driver))
                {
                  driver.HandleInputEvent(buffer);
                }
              }
              break;
            // For now we do not need to handle device changes
            case RawInputEventType.DEVICE_CHANGE:
            default:
              break;
          }
        }
      }
    }

    internal enum RawInputEventType
    {
      INPUT,
      DEVICE_CHANGE
    }

    internal readonly struct RawInputEvent
    {
      public readonly RawInputEventType EventType;
      public readonly Byte[] Data;

      public RawInputEvent(RawInputEventType eventType, byte[] data)
      {
        EventType = eventType;
        Data = data;
      }
    }
  }
}
