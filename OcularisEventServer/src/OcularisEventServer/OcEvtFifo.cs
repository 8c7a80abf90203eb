/*
 * Turns Ocularis camera events and system-status updates into a queue that COM clients poll. Each
 * activation creates its own OcEvtFifo with its own connection. ConnectToOcularisBaseForEvents
 * logs in, subscribes and attaches OnUpdateReceived, which the adapter calls with each update. The
 * handler filters each update, converts it to an OcEvent and enqueues it, and clients drain the
 * queue with HasEvent and GetNextEvent. Queue access goes through synchronized wrappers so the
 * handler and a polling client can use it from different threads, and the last status per camera
 * is remembered so only changes are queued.
 */
using System;
using System.Runtime.InteropServices;
using Ocularis;
using OCAdapter;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Concurrent;

namespace OcularisEventServer
{

// 
// class OcEvtFifo : public IOcEventFifo
// 
[System.Runtime.InteropServices.ProgId("OcularisEventServer.OcEvtFifo")]
[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
[System.Runtime.InteropServices.ComVisible(true)]
[System.Runtime.InteropServices.Guid("9F79A37B-C938-4110-B3DC-5831F7DE7176")]
public class OcEvtFifo : ocul2sym.IOcEventFifo, LANRINIX.Technology.Util.ILog
{

  /// <summary>
  /// Must match the Guid attribute; OcEvtFifoClassFactory accepts it as a requested IID, and
  /// Program registers the factory under it.
  /// </summary>
  internal const string ClassId = "9F79A37B-C938-4110-B3DC-5831F7DE7176";
  
  /// <summary>
  /// Queue of OcEvent objects; each access wraps it with Queue.Synchronized, and because every
  /// wrapper locks the same underlying SyncRoot, separate wrappers still exclude each other.
  /// </summary>
  private System.Collections.Queue eventsQueue = new System.Collections.Queue();
  /// <summary>
  /// Last status code queued for each camera ID, used to drop repeated status updates.
  /// </summary>
  private System.Collections.Concurrent.ConcurrentDictionary<string, int> cameraStatus = new System.Collections.Concurrent.ConcurrentDictionary<string, int>();

  /// <summary>
  /// Camera events that occurred before this local time are dropped; it starts at construction and
  /// is reset on each successful login.
  /// </summary>
  private System.DateTime m_ConnectTime = System.DateTime.Now;
  private OCAdapter.OCAdapter m_OCAdapter;
  private Ocularis.INVRAdapter m_iNVRAdapter;
  private Ocularis.ISimpleNVRInterface m_iSimpleNVRInterface;
  private bool mbConnected;
  public static bool IsEventLogEnabled;

  // Use the 'RegAsm Registration Tool' in a post build event to enable the following
  // Register and Unregister functions to be called for COM registration.
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  [System.Runtime.InteropServices.ComRegisterFunction]
  public static void Register(System.Type t)
  {
    // Rethrowing makes RegAsm report a registration failure.
    try
    {
      System.Diagnostics.Trace.WriteLine("registering class OcEvtFifo (" + t.Name + ")...");
      COMHelper.RegasmRegisterLocalServer(t);
    }
    catch (System.Exception e)
    {
      System.Diagnostics.Trace.WriteLine(e.Message);
      throw e;
    }
  }

  /// <summary>
  /// Called by RegAsm when unregistering, to remove the local-server entries that Register added.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  [System.Runtime.InteropServices.ComUnregisterFunction()]
  public static void Unregister(System.Type t)
  {
    try
    {
      System.Diagnostics.Trace.WriteLine("unregistering class OcEvtFifo...");
      // The following statement removes the entries
      // that the previous Register function made in the registry
      COMHelper.RegasmUnregisterLocalServer(t);
    }
    catch (System.Exception e)
    {
      System.Console.WriteLine(e.Message);
      throw e;
    }
  }

  /// <summary>
  /// Lists every VeldezoEventTypes value with its integer, so numeric codes seen later in events
  /// can be matched to names.
  /// </summary>
  public OcEvtFifo()
  {
    InfoForm.getInstance().showStatus("Constructing OcEvtFifo instance");

    InfoForm.getInstance().showStatus("Listing available OcularisEventTypes...");
    foreach (MessageTypes.VeldezoEventTypes ocEventType in Enum.GetValues(typeof(MessageTypes.VeldezoEventTypes)))
    {
      InfoForm.getInstance().showStatus(String.Format("Type {0}={1}", (int)ocEventType, ocEventType));
    }
  }

  /// <summary>
  /// Finalization logs the adapter out through Disconnect.
  /// </summary>
  ~OcEvtFifo()
  {
    InfoForm.getInstance().showStatus("destructing OcEvtFifo instance...");
    Disconnect();
  }

  // ILog interface
  public void Log(string message, LANRINIX.Technology.Util.LogMessageType type)
  {
    // Forwards log output to the status form; the message type is not used.
    InfoForm.getInstance().showStatus(message);
  }

  /// <summary>
  /// Returns true only after login succeeds and the subscriptions and handler are in place. Missing
  /// credentials, a failed login or any exception return false, and the failure paths after
  /// allocation leave the object disconnected.
  /// </summary>
  public bool ConnectToOcularisBaseForEvents(
    string		ipAddress,
    string		userName,
    string		password,
    int			baseLoginType,
    int			baseTimeout
  )
  {
    try
    {
      if (string.IsNullOrEmpty(ipAddress) || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
      {
        return false;
      }

      bool retVal = false;

      // Reconnecting first detaches the handler from the old adapter so its updates stop reaching
      // this queue, then logs that adapter out.
      if (null != m_OCAdapter)
      {
        m_OCAdapter.OnOcularisUpdate -= new OCAdapter.OCAdapter.OnOcularisUpdateDelegate(OnUpdateReceived);
        Disconnect();
      }

      // allocation of adapter (dev code)
      m_OCAdapter = new OCAdapter.OCAdapter();

      if (null != m_OCAdapter)
      {
        m_iSimpleNVRInterface = (Ocularis.ISimpleNVRInterface)m_OCAdapter;
        m_iNVRAdapter = (Ocularis.INVRAdapter)m_OCAdapter;
        if ((null != m_iNVRAdapter) && (null != m_iSimpleNVRInterface))
        {
          // log in
          string time = DateTime.Now.ToString("HH:mm:ss.fff tt");
          InfoForm.getInstance().showStatus("OcEvtFifo::Connect - Logging in to Ocularis server at " + time);

          Ocularis.LoginResult loginResult = default(Ocularis.LoginResult);
          InfoForm.getInstance().showStatus(String.Format("OcEvtFifo::Connect Login: {0}, {1}, {2}, {3}", 
                                                          ipAddress, userName, (Ocularis.Authentication)baseLoginType, new TimeSpan(baseTimeout)));
          // baseLoginType is cast directly to Ocularis.Authentication, so the integer must be one
          // of that enum's values.
          loginResult = m_iNVRAdapter.Login(ipAddress, userName, password, (Ocularis.Authentication)baseLoginType, new TimeSpan(baseTimeout));
          if (loginResult != Ocularis.LoginResult.Success)
          {
            InfoForm.getInstance().showStatus("OcEvtFifo::Connect - Failed to log in to Ocularis server.");
            Disconnect();
          }
          else
          {
            // Recording the connect time before subscribing lets OnUpdateReceived skip backlog
            // events that happened earlier.
            m_ConnectTime = System.DateTime.Now;
            time = m_ConnectTime.ToString("HH:mm:ss.fff tt");
            InfoForm.getInstance().showStatus("OcEvtFifo::Connect - Successfully logged in to the Ocularis server at " + time);

            string protocol = m_OCAdapter.Protocol();
            InfoForm.getInstance().showStatus("Base protocol: '" + protocol + "'");

            InfoForm.getInstance().showStatus("SubscribeOcularisEvents");
            // Both event kinds arrive through the one OnOcularisUpdate delegate, which
            // OnUpdateReceived splits into OCCameraEvent and OCSystemStatus objects.
            m_OCAdapter.SubscribeOcularisEvents();
            InfoForm.getInstance().showStatus("SubscribeStatusUpdates");
            m_OCAdapter.SubscribeStatusUpdates();
            InfoForm.getInstance().showStatus("Attach delegate");
            m_OCAdapter.OnOcularisUpdate += new OCAdapter.OCAdapter.OnOcularisUpdateDelegate(OnUpdateReceived);
            
            mbConnected = true;
            retVal = true;
          }
        }
        else
        {
          InfoForm.getInstance().showStatus("OcEvtFifo::Connect - Failed to obtain INVRAdapter.");
          Disconnect();
        }
      }
      else
      {
       InfoForm.getInstance().showStatus("OcEvtFifo::Connect - Failed to allocate OCAdapter.OCAdapte.");
      }

      return retVal;
    }
    catch (System.Exception e)
    {
      // Any exception, including one from subscription, tears down the partial connection.
      InfoForm.getInstance().showStatus("OcEvtFifo::Connect Exception: " + e.Message + " - " + e.StackTrace);
      Disconnect();
      return false;
    }
  }

  /// <summary>
  /// Invoked by the adapter for each update; exceptions are logged and swallowed here, and objects
  /// of other types are ignored.
  /// </summary>
  private void OnUpdateReceived(Object obj)
  {
    try
    {
      InfoForm.getInstance().showStatus("OnOcularisUpdate received");
      if (obj is OCAdapter.OCCameraEvent)
      {
        OCAdapter.OCCameraEvent camEvent = obj as OCAdapter.OCCameraEvent;
        // Events for cameras the adapter doesn't know are dropped, since the device name comes
        // from the camera object.
        Ocularis.ICamera camera = m_OCAdapter.GetCameraById(camEvent.CameraID);
        if (null == camera)
        {
          InfoForm.getInstance().showStatus("No camera found in adapter for ID=" + camEvent.CameraID);
          return;
        }

        InfoForm.getInstance().showStatus(String.Format("OnOcularisUpdate Event: camera='{0}' eventCode={1} eventName='{2}' eventTime='{3}'",
                 camera.GetDisplayName(), camEvent.GetEventCode(), camEvent.GetName(), camEvent.OccurredTime.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss")));
        // Both sides are local time; for example, connecting at 10:00:05 drops an event stamped
        // 10:00:03.
        if (camEvent.OccurredTime.ToLocalTime() < m_ConnectTime)
        {
          InfoForm.getInstance().showStatus("Skipping old event");
          return;
        }

        OcEvent evt = new OcEvent();
        evt.deviceId = camEvent.CameraID;
        evt.deviceName = camera.GetDisplayName();
        evt.eventCode = (int)camEvent.GetEventCode();
        evt.eventName = camEvent.GetName();
        // OLE Automation date: days since 30 December 1899, stored as a double for COM clients.
        evt.eventTime = camEvent.OccurredTime.ToOADate();

	    // In this message alertId shows the event code.
	    InfoForm.getInstance().showStatus(String.Format("Queueing event: alertId={1} eventName={2} deviceName={3} deviceId={0}", 
                           evt.deviceId, evt.eventCode, evt.eventName, evt.deviceName));

        System.Collections.Queue myQueue = System.Collections.Queue.Synchronized(eventsQueue);
        myQueue.Enqueue(evt);
      }
      else if (obj is OCAdapter.OCSystemStatus) // status update event received
      {
        OCAdapter.OCSystemStatus sysStatus = obj as OCAdapter.OCSystemStatus;
        Ocularis.SystemState status = sysStatus.GetStatus();
        // Status codes: Closed, Connected and Error give -2, Open gives -1, and any other state
        // keeps -3.
        int eventCode = -3;
        if (status == Ocularis.SystemState.Closed) eventCode = -2;
        if (status == Ocularis.SystemState.Connected) eventCode = -2;
        if (status == Ocularis.SystemState.Error) eventCode = -2;
        if (status == Ocularis.SystemState.Open) eventCode = -1;
        string systemGUID = sysStatus.GetSystemGUID();
        
        // Server status is only logged; only camera status reaches the queue.
        if (sysStatus.GetSystemType()==Ocularis.SystemType.Server)
        {
          string serverID = m_OCAdapter.GetServerByDeviceId(systemGUID);

          InfoForm.getInstance().showStatus(String.Format("OnOcularisUpdate Status: {0} for systemGUID='{1}' serverID='{2}'",
                   sysStatus.GetStatus().ToString(), systemGUID, serverID));

        }
        else if (sysStatus.GetSystemType()==Ocularis.SystemType.Camera)
        {
          InfoForm.getInstance().showStatus(String.Format("OnOcularisUpdate Status: {0} for camera={1}: ", sysStatus.GetStatus().ToString(), systemGUID));

          Ocularis.ICamera camera = m_OCAdapter.GetCameraById(systemGUID);

          if (null == camera)
          {
            InfoForm.getInstance().showStatus("No camera found in adapter for ID=" + systemGUID);
            return;
          }

          int existingValue;
          bool found = cameraStatus.TryGetValue(camera.GetID(), out existingValue);
          // Queues only when this camera's code is new or changed; for example, two Open updates
          // in a row queue -1 once and log the second as already correct, and a later Closed
          // queues -2.
          if (!found || existingValue != eventCode)
          {
            // The dictionary is keyed by camera.GetID(), while the queued event carries the system
            // GUID.
            cameraStatus[camera.GetID()] = eventCode;
            OcEvent evt = new OcEvent();
            evt.deviceId = systemGUID;
            evt.deviceName = camera.GetDisplayName();
            evt.eventCode = eventCode;
            evt.eventName = sysStatus.GetStatus().ToString();
            // Status updates are stamped with the time of receipt in UTC.
            evt.eventTime = DateTime.UtcNow.ToOADate();

            InfoForm.getInstance().showStatus(String.Format("Queueing event: eventCode={1} eventName={2} deviceName={3} deviceId={0}", 
                               evt.deviceId, evt.eventCode, evt.eventName, evt.deviceName));

            System.Collections.Queue q = System.Collections.Queue.Synchronized(eventsQueue);
            q.Enqueue(evt);
          }
          else
          {
            InfoForm.getInstance().showStatus("Camera status already correct");
          }
        }
      }
    }
    catch (System.Exception e)
    {
      InfoForm.getInstance().showStatus("OnUpdateReceived Exception: " + e.Message + " - " + e.StackTrace);
    }
  }

  /// <summary>
  /// Works when already disconnected: logout exceptions are logged, and the fields are cleared
  /// regardless, so IsConnected turns false.
  /// </summary>
  public void Disconnect()
  {
    InfoForm.getInstance().showStatus("OcEvtFifo::Disconnect...");
    // if we're logged in
    try
    {
      if (null != m_OCAdapter)
      {
        m_OCAdapter.Logout();
      }
    }
    catch (System.Exception e)
    {
      InfoForm.getInstance().showStatus("OcEvtFifo::Disconnect Exception: " + e.Message + " - " + e.StackTrace);
    }

    m_OCAdapter = null;
    m_iNVRAdapter = null;
    m_iSimpleNVRInterface = null;
    mbConnected = false;
  }

  public bool IsConnected()
  {
    return mbConnected;
  }

  /// <summary>
  /// The answer can be stale by the time GetNextEvent runs, which handles an empty queue by
  /// returning null.
  /// </summary>
  public bool HasEvent()
  {
    try
    {
      System.Collections.Queue myQueue = System.Collections.Queue.Synchronized(eventsQueue);
      return myQueue.Count>0;
    }
    catch (System.Exception e)
    {
      InfoForm.getInstance().showStatus("OcEvtFifo::HasEvent Exception: " + e.Message + " - " + e.StackTrace);
      return false;
    }
  }


  /// <summary>
  /// Dequeues in arrival order; returns null when the queue is empty or on an exception, so clients
  /// must check for null.
  /// </summary>
  public ocul2sym.IOcEvent GetNextEvent()
  {
    try
    {
      System.Collections.Queue myQueue = System.Collections.Queue.Synchronized(eventsQueue);
      if (myQueue.Count > 0)
      {
        OcEvent evt = (OcEvent)(myQueue.Dequeue());

        InfoForm.getInstance().showStatus(String.Format("OcEvtFifo returning event: alertId={1} deviceId={0}",
          evt.DeviceId, evt.EventCode));

        return evt;
      }
      else
      {
        InfoForm.getInstance().showStatus("OcEvtFifo returning NULL event");

        return null;
      }
    }
    catch (System.Exception e)
    {
      InfoForm.getInstance().showStatus("OcEvtFifo::GetNextEvent Exception: " + e.Message+ " - " + e.StackTrace);
      return null;
    }
  }
}


// 
// class OcEvtFifoClassFactory : public IClassFactory
// 
class OcEvtFifoClassFactory : IClassFactory {
/// <summary>
/// Each activation builds a new OcEvtFifo, so clients get independent queues and connections,
/// unlike the shared NVRAdapterCache.
/// </summary>
public int CreateInstance(System.IntPtr pUnkOuter, ref System.Guid riid, out System.IntPtr ppvObject) {
  ppvObject = System.IntPtr.Zero;
  if (pUnkOuter != System.IntPtr.Zero) Marshal.ThrowExceptionForHR(Constants.CLASS_E_NOAGGREGATION);

  // 
  // create a OcEvtFifo instance
  // 
  if (riid == new System.Guid(OcEvtFifo.ClassId) ||
	  riid == System.Guid.Parse("{00020400-0000-0000-C000-000000000046}") ||  
	  riid == System.Guid.Parse("{00000000-0000-0000-C000-000000000046}"))
  {
    ppvObject = Marshal.GetComInterfaceForObject(new OcEvtFifo(), typeof(ocul2sym.IOcEventFifo));
  }
  // 
  // the class object does not support the interface that was requested
  // 
  else
    Marshal.ThrowExceptionForHR(Constants.E_NOINTERFACE);
    
  // Failures leave as exceptions raised from HRESULTs.
  return Constants.S_OK;
}

/// <summary>
/// Lock requests are accepted and ignored.
/// </summary>
public int LockServer(bool fLock) {
  return Constants.S_OK;
}
}

/// <summary>
/// Plain event record: OnUpdateReceived fills the public fields, and COM clients read them through
/// the read-only IOcEvent properties.
/// </summary>
[ComVisible(true)]
[ProgId("OcularisEventServer.OcEvent")]
[ClassInterface(ClassInterfaceType.None)]
[Guid("059D8D40-7E6B-11E5-A837-0800200C9A66")]
public class OcEvent : ocul2sym.IOcEvent
{
  public string deviceId = "";
  public string deviceName = "";
  public int eventCode;
  public string eventName = "";
  /// <summary>
  /// Camera events carry their occurrence time; status events carry the receipt time in UTC.
  /// </summary>
  public double eventTime;

  public OcEvent()  { }

  public string DeviceId
  {
    get { return deviceId; }
  }

  public string DeviceName
  {
    get { return deviceName; }
  }

  public int EventCode
  {
    get { return eventCode; }

  }

  public string EventName
  {
    get { return eventName; }
  }

  public double EventTime
  {
    get { return eventTime; }
  }
}
}
