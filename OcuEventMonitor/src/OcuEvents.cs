using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using OCAdapter;
using Ocularis;


#pragma warning disable 1591, 1587, 1570

namespace OcuEventMonitor
{
	/// <summary>
	/// COM-visible entry point for the host; a fixed Guid keeps the class identity stable across
	/// registrations.
	/// </summary>
	[Guid("0F6A99FE-34CC-3EA2-8C59-E2381DB5D920")]
	[ComVisible(true)]
	public class OcuEvents : IOcuEvents
	{
		/// <summary>
		/// Size in bytes above which Log deletes the file and starts a new one before writing.
		/// </summary>
		private const long MAX_LOG_SIZE = 500000;

		private OCAdapter.OCAdapter _adapter = null;
		/// <summary>
		/// Shared between the update callback thread and the host's polling calls, so every access
		/// goes through Queue.Synchronized.
		/// </summary>
		private Queue eventsQueue = new Queue();
        /// <summary>
        /// Holds only the last status seen per camera ID; cameras never reported are answered as
        /// NO_SUCH_CAMERA by GetCameraStatus.
        /// </summary>
        private ConcurrentDictionary<string, CameraStatus> cameraStatus = new ConcurrentDictionary<string, CameraStatus>();

		/// <summary>
		/// NVR ID to the IDs of its cameras, filled once per Connect; a second Connect on the same
		/// instance replaces the entries for the same NVR IDs.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> nvrsToCameras = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
        private bool connected = false;

		private string logFileName = "";
		// dotnet get out the way of a lock and therefore between threads
		private Object logLock = new Object();

		/// <summary>
		/// When true, Connect skips SubscribeOcularisEvents, so only status updates arrive.
		/// </summary>
		private bool ignoreEvents = false;
		/// <summary>
		/// Count of NVRs still awaited during Connect; each CONNECTED, FAILED_TEMP or FAILED_PERM
		/// report takes one off.
		/// </summary>
		private int nvrsWithCameras = 0;
		/// <summary>
		/// Released when the awaited NVR count reaches zero so Connect can continue before its
		/// one-minute timeout.
		/// </summary>
		private ManualResetEventSlim _slim = new ManualResetEventSlim();

		/// <summary>
		/// Return is the program is connected to Ocularis and running
		/// </summary>
		public bool isConnected()
		{
			try
			{
				return connected;
			}
			catch (Exception e)
			{
				Log("isConnected Exception:" + e.Message + " - " + e.StackTrace);
			}
			return false;
		}

		/// <summary>
		/// Returns true if Ocularis is online
		/// </summary>
		public bool isOnline()
		{
			bool rc = false;
			try
			{
				if (_adapter != null)
				{
					if (_adapter.GetServerVersionString().Trim() != "1.0.0.0")
					{
						rc = true;
					}
				}
			}

			catch (Exception e)
			{
				Log("isOnline Exception:" + e.Message + " - " + e.StackTrace);
			}

			return rc;
		}

		/// <summary>
		/// Return a string with Ocularis version
		/// </summary>
		/// <returns></returns>
		public string GetOcuVersion()
		{
			string rc = "";
			try
			{
				string ver = _adapter.GetServerVersionString().Trim();
				if (_adapter.GetServerVersionString().Trim() != "1.0.0.0")
				{
					rc = ver;
				}
			}

			catch (Exception e)
			{
				Log("GetOcuVersion Exception:" + e.Message + " - " + e.StackTrace);
			}
			return rc;
		}

		/// <summary>
		/// Connect to Ocularis and Subscribe to events
		/// </summary>
		/// <param name="ipAddress"></param>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		/// <param name="logDirectory">The path of the directory in which to create 
		/// the log file for the thread.
		/// </param>
		/// <returns></returns>
		public bool Connect(string ipAddress, string userName, string password, string logDirectory, bool ignoreEvents)
		{
            try
            {
                // Cleared first so a signal left over from an earlier Connect does not end the NVR
                // wait at once.
                _slim.Reset();

                // Blue Iris ocu is implemented as fork & run.
                //      The BI app thread creates an OcuBlueIris object.
                //      The OcuBlueIris object loads OcuEventMonitor.dll.
                //      OcuEventMonitor.dll spawns a backgorund thread when
                //      BlueIris creates the object instance.
                //      This new thread is used as the thread to interact 
                //      with Ocularis. It also creates a log for converstations
                //      with Ocularis.

                logFileName = logDirectory + "OcuEventMonitor.log";

                // Log writes to logFileName, so it must be set before this first entry.
                Log("EVENT THREAD LOGON --------------------");

                this.ignoreEvents = ignoreEvents;

                if (_adapter == null)
                {
                    Log("Loading OCAdapter");

                    _adapter = new OCAdapter.OCAdapter();
                }

                Log("OCAdapter Login");

                // Waits up to 30 seconds for the login to answer.
                LoginResult result = _adapter.Login(ipAddress, userName, password, Authentication.WindowsPass, TimeSpan.FromSeconds(30));
                
                if (result == LoginResult.Fail)
                {
                    Log("Login failed");
                    // Dropping the adapter makes the next Connect create a fresh one.
                    _adapter = null;
                    return false;
                }
                else if (result == LoginResult.SuccessWITHERROR)
                {
                    Log("Login SuccessWithError");
                    connected = true;
                }
                else
                {
                    Log("Logged in");
                    connected = true;
                }

                // Warm the cameras up to get connected to NVRs again and again the host should respond quickly but we still have to wait for the camera callbacks (async)
                string baseProtocol = _adapter.Protocol();

                Log("Base protocol: '" + baseProtocol + "'");

                foreach (OCNVRWrapper wrapper in _adapter.NVRs)
                {
                    Log(string.Format("Found NVR: {0} - {1}", wrapper.Label, wrapper.ID));

                    INVRAdapter adapter = wrapper.Adapter;

                    string nvrProtocol = adapter.Protocol();

                    Log("NVR protocol: '" + nvrProtocol + "'");

                    System.Collections.Generic.List<string> cameraIdsOfNvr = new System.Collections.Generic.List<string>();
                    // Every camera is scanned once per NVR, so the cost grows with NVRs times
                    // cameras.
                    foreach (ICamera c in _adapter.Cameras())
                    {
                        OCCamera matchingCameraObject = (OCCamera)c;

                        if (wrapper.ID == matchingCameraObject.AdapterDriver.ID)
                        {
                            Log("Mapping camera: " + matchingCameraObject.GetID());
                            cameraIdsOfNvr.Add(matchingCameraObject.GetID());
                        }
                    }

                    nvrsToCameras[wrapper.ID] = cameraIdsOfNvr;

                    // Subscribed before any connection is forced below, so no state change can be
                    // missed.
                    wrapper.OnConnectionStatusChanged += NvrWrapper_OnConnectionStatusChanged;
                }

                // Force connections with NVRs
                Log("Initiating NVR connections");

                foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>> pair in nvrsToCameras)
                {
                    // NVRs without cameras are never counted, so the wait does not depend on them.
                    if (pair.Value.Count > 0)
                    {
                        string id = pair.Value[0];

                        ICamera camera = _adapter.GetCameraById(id);
                        // Only NVRs whose first camera can give a dynamic URL are counted, since
                        // only those are made to connect here.
                        if (camera is IDynamicURLProvider)
                        {
                            nvrsWithCameras++;

                            IDynamicURLProvider provider = (IDynamicURLProvider)camera;

                            //
                            // Since Ocu performs lazy detection of
                            // NVR channel protocol, we need to call
                            // GetDynamicLiveURL() to see whether
                            // our current protocol is different
                            // from the true protocol.
                            //
                            provider.GetDynamicLiveURL();
                        }
                    }
                }

                // If no NVR was counted, nothing ever sets the event and this wait runs the full
                // minute.
                Log("Waiting for NVR connections...");

                // Wait for NVRs to connect, timeout after 1 minute
                _slim.Wait(60000);

                // Reached after the signal or after the timeout, so not every NVR is certain to be
                // connected.
                Log("...NVRs are connected.");

                if (ignoreEvents == false)
                {
                    Log("SubscribeOcularisEvents");
                    _adapter.SubscribeOcularisEvents();
                }

                Log("SubscribeStatusUpdates");
                _adapter.SubscribeStatusUpdates();

                Log("Attach delegate");
                // Attached after both subscriptions, so updates arriving in that short gap have no
                // handler. A Connect again on the same adapter leaves it attached once.
                _adapter.OnOcularisUpdate -= OnUpdateReceived;
                _adapter.OnOcularisUpdate += OnUpdateReceived;

                return true;
            }
            catch (Exception e)
            {
                Log("Connect Exception:" + e.Message + " - " + e.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Handles connection status changed event on OC NVR wrapper.
        /// </summary>
        /// <param name="wrapper"></param>
        /// <param name="newState"></param>
        private void NvrWrapper_OnConnectionStatusChanged(OCNVRWrapper wrapper, OCNVRWrapper.DRIVER_STATE newState)
        {
            // In this demo, we are trying to connect to every NVR in Ocularis.  In this case we are waiting
            // for each NVR to either return a connected or failed state (does not wait for second try if first is a failure).

            if (newState == OCNVRWrapper.DRIVER_STATE.CONNECTED)
            {
                // Each report lowers the count, so an NVR that reports more than once can bring it
                // to zero before the others answer.
                nvrsWithCameras--;

                if (nvrsWithCameras == 0)
                {
                    _slim.Set();

                    // Only the wrapper whose report reached zero loses the handler; the others
                    // keep it.
                    wrapper.OnConnectionStatusChanged -= NvrWrapper_OnConnectionStatusChanged;
                }

                Log(string.Format("NVR {0} connected.", wrapper.Label));
            }
            else if (newState == OCNVRWrapper.DRIVER_STATE.CONNECTING)
                Log(string.Format("NVR {0} connecting...", wrapper.Label));
            else if (newState == OCNVRWrapper.DRIVER_STATE.DISCONNECTED)
                Log(string.Format("NVR {0} is disconnected.", wrapper.Label));
            else if (newState == OCNVRWrapper.DRIVER_STATE.FAILED_TEMP)
            {
                Log(string.Format("WARNING: NVR {0} failed first attempt, retrying...", wrapper.Label));

                // A temporary failure counts as settled but does not set the event, so if it is
                // the last one Connect waits out the full timeout.
                nvrsWithCameras--;

                if (nvrsWithCameras == 0)
                    wrapper.OnConnectionStatusChanged -= NvrWrapper_OnConnectionStatusChanged;
            }
            else if (newState == OCNVRWrapper.DRIVER_STATE.FAILED_PERM)
            {
                nvrsWithCameras--;

                if (nvrsWithCameras == 0)
                {
                    _slim.Set();

                    wrapper.OnConnectionStatusChanged -= NvrWrapper_OnConnectionStatusChanged;
                }

                Log(string.Format("WARNING: NVR {0} failed to connect!", wrapper.Label));

                Log("WARNING: Not all NVRs connected. Some PTZ functions may fail.");
            }
        }

        /// <summary>
        /// Handle spontaneous updates from Ocularis
        /// Both events, e.g., motion, and status updates, e.g., camera went offline.
        /// </summary>
        /// <param name="update"></param>
        private void OnUpdateReceived(object update)
		{
            try
            {
                Log("OnOcularisUpdate received");

                // Runs on the adapter's callback thread, not the host's polling thread.
                if (update is OCCameraEvent)
				{
					OCCameraEvent cameraEvent = update as OCCameraEvent;

					ICamera cam = _adapter.GetCameraById(cameraEvent.CameraID);
					if (cam == null)
					{
						Log("No camera found in adapter for ID=" + cameraEvent.CameraID);
						return;
					}

                    Log(string.Format("OnOcularisUpdate Event: camera='{0}' eventCode={1} eventName='{2}' eventTime='{3}'",
                        cam.GetDisplayName(), cameraEvent.GetEventCode(), cameraEvent.GetName(), cameraEvent.OccurredTime.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss")));

                    // Prevent old events
                    DateTime eventTime = cameraEvent.OccurredTime.ToLocalTime();
                    // Example: an event stamped 20 seconds before now is dropped; one stamped 10
                    // seconds before is queued.
                    DateTime someTimeAgo = DateTime.Now - TimeSpan.FromSeconds(15);
                    if (eventTime < someTimeAgo)
                    {
                        Log("Skipping old event");
                        return;
                    }

                    OcuEvent ocuEvent = new OcuEvent();

					ocuEvent.isAdapterNotCamera = false;
					ocuEvent.isStatusNotEvent = false;

					// Only event code 101 is queued, always as "_motion" with the event's own
					// name; all other codes are logged and dropped.
					if (cameraEvent.GetEventCode() == 101)        // motion detected (actually any event)
					{
						// See OcuBlueIris::CheckOcularis() for additonal info required for the event
						ocuEvent.deviceId = cameraEvent.CameraID;
						ocuEvent.alertId = "_motion";
						ocuEvent.alertName = cameraEvent.GetName();
						Log("Posting event: alertId=" + ocuEvent.alertId + " alertName='" + ocuEvent.alertName + "' deviceId="+ ocuEvent.deviceId);

                        var concurrentQueue = Queue.Synchronized(eventsQueue);
                        concurrentQueue.Enqueue(ocuEvent);
                    }
				}
				else if (update is OCSystemStatus)
				{
					OCSystemStatus status = update as OCSystemStatus;

					SystemState systemState = status.GetStatus();

					// DISABLED, OFFLINE and UNKNOWN all map to OFFLINE, UNINITIALIZED to UNKNOWN,
					// and anything else to NO_SUCH_CAMERA.
					CameraStatus camStatus;

					// Camera state
					if (systemState == SystemState.DISABLED)
						camStatus = CameraStatus.OFFLINE;
					else if (systemState == SystemState.OFFLINE)
						camStatus = CameraStatus.OFFLINE;
					else if (systemState == SystemState.UNKNOWN)
						camStatus = CameraStatus.OFFLINE;
					else if (systemState == SystemState.ONLINE)
						camStatus = CameraStatus.ONLINE;
					else if (systemState == SystemState.UNINITIALIZED)
						camStatus = CameraStatus.UNKNOWN;
					else
						camStatus = CameraStatus.NO_SUCH_CAMERA;

					string systemGuid = status.GetSystemGUID();

                    Log(string.Format("OnOcularisUpdate - devStatus: {0} for system GUID= {1}",
						Enum.GetName(typeof(CameraStatus), camStatus), systemGuid));

					// Server status is only logged; only channel status updates the cache and the
					// queue.
					if (status.GetSystemType() == SystemType.Server)
					{
						string serverId = _adapter.GetServerByDeviceId(systemGuid);

                        Log(string.Format("OnOcularisUpdate Status: {0} for system GUID='{1}' serverID='{2}'",
							status.GetStatus().ToString(), systemGuid, serverId));
					}
					else if (status.GetSystemType() == SystemType.Channel)
					{
                        Log(string.Format("OnOcularisUpdate Status: {0} for camera={1}: ",
							status.GetStatus().ToString(), systemGuid));

						ICamera cam = _adapter.GetCameraById(systemGuid);
						if (cam == null)
						{
							Log("No camera found in adapter for ID=" + systemGuid);
                            return;
						}

                        // An event is queued only on the first report or a change, so repeated
                        // identical reports add nothing.
                        if (!cameraStatus.TryGetValue(cam.GetID(), out CameraStatus currentCameraStatus) ||
							currentCameraStatus != camStatus)
						{
                            cameraStatus[cam.GetID()] = camStatus;

                            Log(string.Format("OnOcularisUpdate - Set camera status {0} for camera id {1}",
								camStatus, systemGuid));

							OcuEvent ocuEvent = new OcuEvent();

							ocuEvent.isAdapterNotCamera = false;
							ocuEvent.isStatusNotEvent = false;
							ocuEvent.deviceId = systemGuid;
							// Every status other than ONLINE, including UNKNOWN, is posted as
							// "_disabled".
							if (camStatus == CameraStatus.ONLINE)
								ocuEvent.alertId = "_enabled";
							else
								ocuEvent.alertId = "_disabled";
							ocuEvent.alertName = camStatus.ToString();

							Log("Posting event: alertId=" + ocuEvent.alertId + " alertName=" + ocuEvent.alertName +
								" deviceId=" + ocuEvent.deviceId);

                            var concurrentQueue = Queue.Synchronized(eventsQueue);
                            concurrentQueue.Enqueue(ocuEvent);
                        }

						else
						{
							Log("Camera status already correct");
						}
					}
				}
			}

			catch (Exception e)
			{
				Log("OnUpdateReceived Exception:" + e.Message + " - " + e.StackTrace);
			}
		}

		/// <summary>
		/// Returns true if there is an event in the queue
		/// </summary>
		public bool HasEvent()
		{
			try
			{
                var concurrentQueue = Queue.Synchronized(eventsQueue);
				return (concurrentQueue.Count > 0);
			}

			catch (Exception e)
			{
				Log("HasEvent Exception:" + e.Message + " - " + e.StackTrace);
			}
			return false;
		}

		/// <summary>
		/// Returns the next event in the queue
		/// </summary>
		public OcuEvent GetNextEvent()
		{
			try
			{
                var concurrentQueue = Queue.Synchronized(eventsQueue);
                // Count and Dequeue are separate locked calls; with one consumer, nothing else can
                // empty the queue between them.
                if (concurrentQueue.Count > 0)
                {
                    object rc = concurrentQueue.Dequeue();
                    return (OcuEvent)rc;
                }
			}

			catch (Exception e)
			{
				Log("GetNextEvent Exception:" + e.Message + " - " + e.StackTrace);
			}
			// On an empty queue or an error the caller gets a default struct with null deviceId
			// and alertId.
			return new OcuEvent();
		}

		/// <summary>
		/// Returns the number of presets for this PTZ camera
		/// </summary>
		public int GetNumPresets(string cameraUuid)
		{
			int cnt = 0;
			try
			{
				ICamera cam = _adapter.GetCameraById(cameraUuid);
				if (cam != null)
				{
					cnt = cam.GetPTZPresetCount(); 
				}
			}
			catch (Exception e)
			{
				Log("GetNumPresets Exception:" + e.Message + " - " + e.StackTrace);
			}
			return cnt;
		}

		/// <summary>
		/// Returns the name of the preset for this PTZ camera
		/// </summary>
		public string GetPresetName(string cameraUuid, int presetIndex)
		{
			string rc = "";
			try
			{
				ICamera cam = _adapter.GetCameraById(cameraUuid);
				if (cam != null)
				{
					// Only the upper bound is checked; a negative index goes on to the camera.
					if (presetIndex < cam.GetPTZPresetCount())
					{
						rc = cam.GetPTZPresetName(presetIndex);
					}
				}
			}
			catch (Exception e)
			{
				Log("GetPresetName Exception:" + e.Message + " - " + e.StackTrace);
			}
			return rc;
		}

		/// <summary>
		/// Move the camera to the requested preset.
		/// </summary>
		public bool SelectPreset(string cameraUuid, int presetIndex)
		{
			bool rc = false;
			try
			{
				ICamera cam = _adapter.GetCameraById(cameraUuid);
				if (cam != null)
				{
					// Returns true once the preset was requested; whether the camera moved is not
					// checked.
					if (presetIndex < cam.GetPTZPresetCount())
					{
						cam.InvokePreset(presetIndex); 
						rc = true;
					}
				}
			}
			catch (Exception e)
			{
				Log("SelectPreset Exception:" + e.Message + " - " + e.StackTrace);
			}
			return rc;
		}


		/// <summary>
		/// Returns the online or offline status of the camera
		/// </summary>
		public CameraStatus GetCameraStatus(string cameraUuid)
		{
			CameraStatus rc = CameraStatus.NO_SUCH_CAMERA;

			try
			{
				if (cameraStatus.TryGetValue(cameraUuid, out CameraStatus status))
				{
					rc = status;
				}
			}

			catch (Exception e)
			{
				Log("GetCameraStatus Exception:" + e.Message + " - " + e.StackTrace);
			}
			return rc;
		}

		/// <summary>
		/// Internal function to log data to file
		/// </summary>
		private void Log(string lines)
		{
			// Log failures go to Trace only, so logging can never throw into the caller.
			try
			{
				// lock because from mulitple threads, TryLock immediately returns,Lock waits in some way
				lock (logLock)
				{
					bool logOverflow = false;

					// prevent it from getting to huge
					if (File.Exists(logFileName))
					{
						FileInfo fileInfo = new FileInfo(logFileName);
						var size = fileInfo.Length;
						if (fileInfo.Length > MAX_LOG_SIZE)
						{
							// The old log is deleted, not rotated, so its contents are lost.
							fileInfo.Delete();
							logOverflow = true;
						}
					}

					// Get an IO stream that appends to the file
					StreamWriter sw = new StreamWriter(logFileName, true);
					if (logOverflow)
					{
						sw.WriteLine("Log overflow, starting new log");
					}

					// Write each line of the file. Note a more efficient way could be used like using the Write() method
					string date = DateTime.Now.ToLocalTime().ToString() + "  ";
					sw.Write(date);
					sw.WriteLine(lines);
					sw.Close();
				}
			}

			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in Log() - " + e.Message);
			}
		}

	}
}
