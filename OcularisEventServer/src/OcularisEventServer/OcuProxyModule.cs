/*
 * COM local-server object that logs in to a video-management base through a shared OCAdapter and
 * offers trigger, PTZ preset and settings calls to COM clients. A static singleton is built when
 * the type initializes. Its adapter comes from NVRAdapterCache: a cached adapter is reused, or a
 * new one is created and placed in the cache. ConnectBase records the target through
 * CheckSwitchBase and starts a background thread that retries login until it succeeds and sets
 * mBaseConnected, which the preset and trigger-activation calls check first. s_NVRAdapterCacheLock
 * is reset during cache updates and login attempts and set again afterward, and the class factory
 * returns the singleton instead of creating a new object.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using Ocularis;
using OCAdapter;
using Microsoft.Win32;
using System.ComponentModel; 
using System.Threading;
using System.Security.AccessControl;
using System.Diagnostics;
using System.Reflection;

namespace OcularisEventServer
{
    [ComVisible(true)]
    [ProgId("OcularisEventServer.OcuProxyModule")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E06666D5-8E60-434D-839D-C7C155BB4495")]
    public class OcuProxyModule : ocul2sym.IOcuProxyModule
    {
        #region static members
        //data members
        //synchronization lock for nvr adapter cache;
        public static System.Threading.ManualResetEvent s_NVRAdapterCacheLock = new ManualResetEvent(true); 

        //static singleton instance of the proxy connection module
        private static OcuProxyModule mConnectionModule = new OcuProxyModule();  

        //methods
        [ComRegisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Register(Type t)
        {
            try
            {
                // Registration is handed to COMHelper. A failure is traced and then rethrown to
                // the registering tool.
                COMHelper.RegasmRegisterLocalServer(t);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                throw;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComUnregisterFunction]
        public static void Unregister(Type t)
        {
            try
            {
                // Mirrors Register: a failure is traced and rethrown.
                COMHelper.RegasmUnregisterLocalServer(t);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                throw;
            }
        }
        #endregion //static members

        #region constants
        /// <summary>
        /// Must stay equal to the Guid attribute on the class, because the class factory compares
        /// riid against this text.
        /// </summary>
        internal const string ClassId = "E06666D5-8E60-434D-839D-C7C155BB4495";
        private const int kS_OK = 0;
        private const int kS_FAIL = -1;
        #endregion // constants

        #region class state
        //parameters for switching base
        private string mBaseIPAddress;
        /// <summary>
        /// Together with mBaseIPAddress, this is the connection target. It is written only by
        /// CheckSwitchBase when a switch is accepted and is read by the login thread.
        /// </summary>
        private string mBaseUsername;
        private string mBasePasswd;
        private Authentication mAuthenticationType;
        /// <summary>
        /// The login thread. ConnectBase starts a new one only when none is alive, and
        /// BaseOcuDisconnect aborts it.
        /// </summary>
        private Thread mConnThread;
        /// <summary>
        /// Set true only by the login thread after a successful login. It is cleared when that
        /// thread starts, by CheckSwitchBase on a switch, and by BaseOcuDisconnect when the adapter
        /// is not shared.
        /// </summary>
        private bool mBaseConnected;
        /// <summary>
        /// Runs before the constructor body. When the cache already holds an adapter, this instance
        /// reuses it rather than creating its own.
        /// </summary>
        private OCAdapter.OCAdapter mOcularisAdapter = OcuProxyModule.GetOcularisAdapter();  
        #endregion 

        #region construction, destruction, and instance creation
        public OcuProxyModule() 
        {
            System.Diagnostics.FileVersionInfo fi = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            string ver = fi.FileVersion;

            string clientExecPath = System.Reflection.Assembly.GetCallingAssembly().FullName;
            InfoForm.getInstance().showCallerExec(clientExecPath);

            InfoForm.getInstance().showStatus("constructing OcuProxyModule instance...");
            // Seeds the refresh throttle, so RefreshConnectionStatus skips refreshing for
            // minAdapterRefreshIntervalSec seconds after construction unless it is forced.
            mLastProxyRefreshTimestamp = System.DateTime.Now;
        }

        ~OcuProxyModule() 
        {
            InfoForm.getInstance().showStatus("destructing OcuProxyModule instance...");
            // Finalization disconnects. That logs the adapter out unless it is shared through the
            // cache.
            BaseOcuDisconnect();
        }

        public static OcuProxyModule getInstance()
        {
            return mConnectionModule; 
        }
        #endregion // construction, destruction, and instance creation

        #region base connection methods
        private bool CheckSwitchBase(string ipAddress, string username, string passwd, Authentication authenType)
        {
            bool retVal = true;
            try
            {
                //check for invalid ip
                if (ipAddress.ToLower().Trim().Contains("invalid") || ipAddress.Trim().Length == 0)
                {
                    InfoForm.getInstance().showStatus(String.Format("base switch request ignored - specified ip [{0}] is invalid", ipAddress));
                    retVal = false;
                }
                else if (mBaseConnected && mBaseIPAddress.Trim().ToLower() == ipAddress.Trim().ToLower())  //ipnumeric dependency
                {
                    InfoForm.getInstance().showStatus(String.Format("base switch request ignored - already connected to specified ip [{0}]", mBaseIPAddress));
                    retVal = false;
                }
                else
                {
                    InfoForm.getInstance().showStatus(String.Format("switching base from [{0}] to [{1}], currently connected: {2}", 
                        mBaseIPAddress, ipAddress, mBaseConnected.ToString()));
                    // Captured before BaseOcuDisconnect, because that call clears mBaseConnected
                    // when the adapter is not shared.
                    bool switchingConnectedBase = mBaseConnected;
                    BaseOcuDisconnect();
                    if (switchingConnectedBase)
                    {
                        mBaseConnected = false;
                        ocul2sym.INVRAdapterCache switchCache = NVRAdapterCache.getInstance();
                        if (switchCache != null && switchCache.UseCachedAdapter)
                        {
                            // BaseOcuDisconnect leaves a shared adapter logged in, so the logout
                            // happens here. Clearing the cache flag makes the login thread log in
                            // again instead of trusting the cache.
                            mOcularisAdapter.Logout();
                            switchCache.Connected = false;
                        }
                    }
                    mBaseIPAddress = ipAddress;
                    mBaseUsername = username;
                    mBasePasswd = passwd;
                    mAuthenticationType = authenType;
                }
            }
            catch (Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught CheckSwitchBase " + e.Message);
            }

            return retVal;
        }

        //method to handle connect negotiation
        public void ConnectBase(ref string ipAddress, ref string username, ref string passwd, int isBasic)  
        {
            InfoForm.getInstance().showStatus("connecting to Ocularis base...");

            // An isBasic of 1 selects Basic authentication; any other value selects Windows.
            Authentication authenType = Authentication.Windows;
            if(isBasic == 1)
                authenType = Authentication.Basic;

            // The result is ignored. A rejected switch keeps the old target and connection state,
            // and the check below reads that state.
            CheckSwitchBase (ipAddress, username, passwd, authenType);
            if (mBaseConnected)
            {
                InfoForm.getInstance().showStatus("already connected to Ocularis base");
                return ;
            }

            InfoForm.getInstance().showStatus("attempting to spawn connection thread...");
            // Only one login thread runs at a time. A request made while it is alive is reported
            // and otherwise dropped.
            if (mConnThread == null || !mConnThread.IsAlive)
            {
                mConnThread = new Thread(ConnectToBaseThread);
                mConnThread.Name = "Ocularis Connection Thread (Symmetry)";
                mConnThread.Start();
            }
            else
            {
                InfoForm.getInstance().showStatus("connection thread is already running"); 
            }
        }

        public int GetConnectionState()  
        {
            // Reports the flag the login thread sets: 1 when logged in, 0 otherwise.
            return mBaseConnected == true ? 1 : 0;
        }

        /// <summary>
        /// Loops until a login succeeds. Each pass resets the cache lock and skips Login when the
        /// cache is in use and already marks the adapter connected. Otherwise it calls Login with a
        /// timeout of timeoutToSSIConnectionSec seconds. Success sets mBaseConnected and opens the
        /// lock, which ends the loop. Failure opens the lock and sleeps for the same number of
        /// seconds before retrying. Exceptions inside a pass are reported and the loop continues.
        /// </summary>
        private void ConnectToBaseThread()
        {
            try
            {
                mBaseConnected = false;

                while (!mBaseConnected)
                {
                    //LOCK ACCESS TO THE ADAPTER BASE CACHE 
                    try
                    {
                        InfoForm.getInstance().showStatus("LOCKING the Adapter cache");
                        // The lock stays closed for the whole attempt, and both outcomes below set
                        // it again.
                        s_NVRAdapterCacheLock.Reset();
                        
                        Ocularis.INVRAdapter adaptWrap = mOcularisAdapter;
                        bool isAdapterConnected = false; 
						
                        ocul2sym.INVRAdapterCache localCache = null; 
						
                        localCache = NVRAdapterCache.getInstance(); 
                        if (localCache != null && localCache.UseCachedAdapter == true)
                        {
                            // An adapter the cache already marks connected counts as logged in, so
                            // Login is not repeated on it.
                            isAdapterConnected = localCache.Connected;
                        }

                        // Starts as Success so that the skip-login path above is treated as
                        // connected.
                        LoginResult loginResult = LoginResult.Success;
						
                        string curTime ; 
						
                        if (!isAdapterConnected) 
                        {
                            curTime  = System.DateTime.Now.ToString("HH:mm:ss.fff tt");
                            InfoForm.getInstance().showStatus("attempting to login to Ocularis base at " + curTime);
						
                            loginResult = adaptWrap.Login(mBaseIPAddress, mBaseUsername, mBasePasswd, mAuthenticationType, new TimeSpan(0, 0, Properties.Settings.Default.timeoutToSSIConnectionSec));
                            if (loginResult == LoginResult.Success) 
                            {
                                // Recording the login on the cache lets later passes and
                                // CheckSwitchBase see the shared adapter as logged in.
                                localCache.Connected = true ; 
                                curTime = System.DateTime.Now.ToString("HH:mm:ss.fff tt");
                                InfoForm.getInstance().showStatus("login successful at " + curTime); 
                            }
                        }

                        if (loginResult == LoginResult.Success)
                        {
                            mBaseConnected = true;
                            InfoForm.getInstance().showStatus("UNLOCKING the Adapter cache");
                            s_NVRAdapterCacheLock.Set();

                            InfoForm.getInstance().showConnectionStatus(true, true);

                            // Counts the adapter's NVRs for the status message only.
                            int nvrCount = mOcularisAdapter.NVRs.Count();
                            InfoForm.getInstance().showStatus("login successful - NVR count: " + nvrCount.ToString());

                            foreach (OCNVRWrapper n in mOcularisAdapter.NVRs)
                            {
                            }
                        }
                        else
                        {
                            InfoForm.getInstance().showConnectionStatus(false, true);

                            InfoForm.getInstance().showStatus(String.Format("login failed with result [{0}] - retrying...", loginResult.ToString()));
                            InfoForm.getInstance().showStatus("UNLOCKING the Adapter cache");
                            s_NVRAdapterCacheLock.Set();
                            // With the default of 10 seconds, a failed pass waits 10 × 1000 =
                            // 10000 ms, after a Login that could itself take up to 10 s.
                            Thread.Sleep(Properties.Settings.Default.timeoutToSSIConnectionSec * 1000); 
                        }
                    }
                    catch (Exception e)
                    {
                       InfoForm.getInstance().showStatus("exception caught in connection thread loop: " + e.Message + " - retrying...");
                    }
                }  // while loop 
            }
            catch (Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught in connection thread: " + e.Message);
            }
            InfoForm.getInstance().showStatus("connection thread exiting - connection status: " + mBaseConnected.ToString());
        }

        private void OnWrapperStatusChange(OCAdapter.OCNVRWrapper who, OCAdapter.OCNVRWrapper.DRIVER_STATE state)
        {
            InfoForm.getInstance().showStatus("call-back from NVR, connection status: " + state.ToString() + ", " + who.ToString());
            // Only DS_Connected shows as connected; every other driver state shows as
            // disconnected.
            if (state == OCAdapter.OCNVRWrapper.DRIVER_STATE.DS_Connected)
            {
                InfoForm.getInstance().showConnectionStatus(true, true);
            }
            else
            {
                InfoForm.getInstance().showConnectionStatus(false, true); 
            }
        }

        private void OnMessageForRecipient(RecipientMessage msg)
        {
            InfoForm.getInstance().showStatus("message for recipient received: " + msg);
        }

        /// <summary>
        /// Aborts a running login thread first. It logs the adapter out and clears mBaseConnected
        /// only when the adapter is not shared through the cache. A shared adapter stays logged in,
        /// and mBaseConnected keeps its value. Exceptions are reported, not thrown.
        /// </summary>
        public void BaseOcuDisconnect()
        {
            try
            {
                InfoForm.getInstance().showStatus("disconnecting from Ocularis base...");
		         
                try
                {
                    if (mConnThread != null && mConnThread.IsAlive)
                    {
                        mConnThread.Abort(); 
                        mConnThread = null;
                    }
                }
                catch (Exception e)
                {
                    InfoForm.getInstance().showStatus("exception caught while aborting thread: " + e.Message);
                }
		   
		        bool release_adapter = true;
                ocul2sym.INVRAdapterCache localCache = null; 
					
                localCache = NVRAdapterCache.getInstance();
                if (localCache != null && localCache.UseCachedAdapter )
                {
                    release_adapter = false;
                }

                //---SHARED ADAPTER USE #1 ----
                //if we are using an adapter from the cache, we should not disconnect/release it
                if (release_adapter)
                {
                    mOcularisAdapter.Logout();
                    mBaseConnected = false;
                }
            }
            catch (Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught while disconnecting: " + e.Message);
            }
        }
        #endregion // base connection methods
        
        #region proxy module implementation
        //interface test method
        public int GetTestResult() {
            InfoForm.getInstance().showStatus("GetTestResult() called from client...");
            // Returns the constant 0x1FF (511) whatever the connection state.
            return 0x1FF;
        }

        /// <summary>
        /// Time of the last adapter refresh. The constructor seeds it and only
        /// RefreshConnectionStatus updates it.
        /// </summary>
        private System.DateTime mLastProxyRefreshTimestamp; 

        //refresh adapter having connection state;
        //the refresh will update information in UI such as trigger names - that can be time consuming;
        //the refresh will also re-connect in some cases - so their is a risk of busy connection lock-ups;
        //the refresh will also ensure up-to-date meta-data - e.g. in a sshlogon to SSI before activating process;
        public void RefreshConnectionStatus(int ignoreInterval)  
        {
            try
            {
                System.DateTime currTimestamp = System.DateTime.Now;
                TimeSpan throttle = currTimestamp.Subtract(mLastProxyRefreshTimestamp); 

                //re-read in case the server is recreated
                Properties.Settings.Default.Reload(); 

                // Example: with minAdapterRefreshIntervalSec at 60, a call 45 s after the last
                // refresh is skipped unless ignoreInterval is 1, while a call at 61 s refreshes.
                if (ignoreInterval == 1 || throttle.TotalSeconds > Properties.Settings.Default.minAdapterRefreshIntervalSec)
                {
                    InfoForm.getInstance().showStatus("refreshing adapter - last refreshed " + throttle.TotalSeconds + " seconds ago...");
                    mOcularisAdapter.RefreshAdapter();
                    // The timestamp is taken after RefreshAdapter returns, so the interval counts
                    // from the end of the refresh. If RefreshAdapter throws, the timestamp is
                    // unchanged and the next call tries again.
                    mLastProxyRefreshTimestamp = System.DateTime.Now;
                }
                else
                {
                    InfoForm.getInstance().showStatus("not refreshing adapter as last refresh was only " + throttle.TotalSeconds + " seconds ago"); 
                }
            }
            catch (Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught while refreshing adapter: " + e.Message);
            }
        }

        //ctrl message - go to a ptz preset to show a scene
        public int ProxyGoToPreset(string camGUID, ref string presetGuid)
        {
            // Returns 1 once InvokePreset has been called. It returns 0 when the base is
            // disconnected, the camera or preset is not found, or anything throws.
            int retVal = 0;
            InfoForm.getInstance().showStatus("ProxyGoToPreset command received, cam GUID " + camGUID + ", preset guid " + presetGuid);

            try
            {
               if (mBaseConnected)
               {
                   ICamera iCamera = mOcularisAdapter.GetCameraById(camGUID);
                   if (iCamera != null)
                   {
                       InfoForm.getInstance().showStatus("camera description: " + iCamera.ToString());

                       int presetCount = iCamera.PTZPresets().Count();

                       //attempts to lookup preset by its guid; if not found, assume preset offset is passed instead;
                       string token = presetGuid.Trim();
                       int presetIndex = 0;
                       // presetIndex ends at the position of the first preset whose trimmed ID
                       // matches the token, or at presetCount when none matches.
                       foreach (IPTZPreset p in iCamera.PTZPresets())
                       {
                           string ptzPresetGuidText = p.GetID().Trim();
                           // ignoreCase is true, so GUID text matches regardless of letter case.
                           if (String.Compare(ptzPresetGuidText, token, true) == 0)
                           {
                               InfoForm.getInstance().showStatus("Preset to invoked found by guid");
                               break;
                           }
                           presetIndex++;
                       }

                       // With no GUID match, the token is read as a zero-based index. With three
                       // presets, "2" invokes index 2, while "abc" fails to parse and is set to 3,
                       // which the range check below rejects.
                       if (presetIndex == presetCount && !int.TryParse(token, out presetIndex))
                       {
                           presetIndex = presetCount;
                       }

                       // A parsed index such as -1 or 5 with three presets also lands here, and
                       // only a warning is shown.
                       if (presetIndex < 0 || presetIndex >= presetCount)  //map guid to global preset number
                       {
                           InfoForm.getInstance().showStatus(String.Format("warning - preset count is [{0}] but preset offset [{1}] was requested", presetCount.ToString(), presetIndex.ToString()));
                       }
                       else
                       {
                           iCamera.InvokePreset(presetIndex);
                           retVal = 1;
                       }
                   }
                   else
                   {
                       InfoForm.getInstance().showStatus("Failed to get ICamera interface");
                   }
               }
               else
               {
                   InfoForm.getInstance().showStatus("unable to activate preset because base is disconnected"); 
               }
            }
            catch (Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught while activating preset: " + e.Message); 
            }

            return retVal; 
        }

        /// <summary>
        /// Fires the first trigger whose trimmed ID equals the trimmed argument, compared
        /// case-sensitively. It returns 1 when one fired, and 0 when disconnected, when no ID
        /// matches, or when any call throws, including Trigger itself.
        /// </summary>
        public int ProxyStartTrigger(ref string triggerIDStr)
        {
            int retVal = 0;

            InfoForm.getInstance().showStatus("starting trigger - id: " + triggerIDStr);
            string token = triggerIDStr.Trim(); 
            
            try
            {
                if (mBaseConnected)
                {
                    bool found = false ;
                    foreach (ITrigger t in mOcularisAdapter.Triggers())
                    {
                        string ocuTriggerID = t.GetID().Trim();
                        if (token == ocuTriggerID)
                        {
                            InfoForm.getInstance().showStatus("trigger [" + t.GetDisplayName() + "] found, activating now...");
                            t.Trigger();
                            found = true;
                            retVal = 1;
                            break ;

                        }
                    }

                    if (!found)
                    {
                       InfoForm.getInstance().showStatus("error - unable to locate trigger"); 
                    }
                }
                else
                {
                   InfoForm.getInstance().showStatus("unable to activate trigger because base is disconnected"); 
                }
            }
            catch (Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught while activating trigger: " + e.Message); 
            }

            return retVal; 
        }

        public int ProxyGetTotalTrigger()
        {
            int retVal = 0;

            try
            {
                // No mBaseConnected check here. It counts whatever the adapter lists and returns 0
                // on an exception.
                retVal = mOcularisAdapter.Triggers().Count(); 
            }
            catch (Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught ProxyGetTotalTrigger: " + e.Message);
            }

            return retVal; 
        }

        public void ProxyGetTrigger(out string triggerName, out string triggerID, int index)
        {
            // Both outputs start empty and stay empty when index is too large. A negative index
            // passes the bound check, ElementAt throws, and the catch leaves the outputs empty.
            triggerName = "";
            triggerID = ""; 

            try
            {
                if (index < mOcularisAdapter.Triggers().Count())
                {
                    ITrigger trig = mOcularisAdapter.Triggers().ElementAt(index);
                    triggerName = trig.GetDisplayName();
                    triggerID = trig.GetID() ; 
                    InfoForm.getInstance().showStatus("trigger name " + triggerName);
                    System.Diagnostics.Trace.WriteLine("trigger name " + triggerName + " " + trig.GetID());
                }
            }
            catch (Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught ProxyGetTrigger: " + e.Message);
            }
        }

        public int ProxyGetPresetCount (string camGUID)
        {
            // 0 is returned for a disconnected base, an unknown camera and an exception alike, so
            // 0 does not separate "no presets" from failure.
            int count = 0;
            InfoForm.getInstance().showStatus(String.Format("ptz preset count requested for camera [{0}]...", camGUID));

            try
            {
               if (mBaseConnected)
               {
                   ICamera iCamera = mOcularisAdapter.GetCameraById(camGUID);
                   if (iCamera != null)
                   {
                       InfoForm.getInstance().showStatus("camera description: " + iCamera.ToString());
                       count = iCamera.PTZPresets().Count();
                       InfoForm.getInstance().showStatus("preset count: " + count.ToString()); 
                   }
                   else
                   {
                       InfoForm.getInstance().showStatus("Failed to get ICamera interface for camera");
                   }
               }
               else
               {
                   InfoForm.getInstance().showStatus("attempted to retrieve preset count but the base is not connected");
               }
            }
            catch (Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught ProxyGetPresetCount: " + e.Message); 
            }

            return count;
        }

        public string ProxyGetPresetName(string camGUID, int presetNum, out string presetGuid)
        {
            InfoForm.getInstance().showStatus(String.Format("ptz preset name requested for camera [{0}] preset offset [{1}]...", camGUID, presetNum));

            // The caller gets "Error" and "Invalid" whenever the lookup does not reach the camera.
            string name = "Error";
            presetGuid = "Invalid"; 
            InfoForm.getInstance().showStatus("ptz preset name requested for preset [" + presetNum + "]");

            try
            {
               if (mBaseConnected)
               {
                   ICamera iCamera = mOcularisAdapter.GetCameraById(camGUID);

                   if (iCamera != null)
                   {
                       InfoForm.getInstance().showStatus("camera description: " + iCamera.ToString());

                       name = iCamera.GetPTZPresetName(presetNum);
                       // ElementAt throws when presetNum is out of range. presetGuid then stays
                       // "Invalid", while name keeps whatever GetPTZPresetName returned.
                       IPTZPreset currPreset = iCamera.PTZPresets().ElementAt(presetNum);

                       name = currPreset.GetDisplayName();
                       presetGuid = currPreset.GetID();
                       InfoForm.getInstance().showStatus("Preset name is " + name + ", guid " + presetGuid);

                       InfoForm.getInstance().showStatus("preset name: " + name);
                   }
                   else
                   {
                       InfoForm.getInstance().showStatus("Failed to get ICamera interface for camera");
                   }
               }
               else
               {
                   InfoForm.getInstance().showStatus("attempted to retrieve preset name but the base is not connected");
               } 
            }
            catch (Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught ProxyGetPresetName: " + e.Message); 
            }

            return name;
        }
        #endregion // proxy module implementation

        public int SettingsGetMaxVidView()
        {
            int numVidView = 0;
            try
            {
                // Reloading returns a changed maxVideoView without a restart. The default is 16
                // and the result is 0 on an exception.
                Properties.Settings.Default.Reload(); 
                numVidView = Properties.Settings.Default.maxVideoView;
                InfoForm.getInstance().showStatus("query received on max video view, returning " + numVidView); 
            }
            catch(Exception e)
            {
                InfoForm.getInstance().showStatus("exception caught SettingsGetMaxVidView: " + e.Message);
            }

            return numVidView; 
        }

        //new implementation to leverage a shared adapter
        private static OCAdapter.OCAdapter GetOcularisAdapter()
        {
            object oObject = null;

            ocul2sym.INVRAdapterCache localCache = null; 
					
            localCache = NVRAdapterCache.getInstance(); 
            if (localCache != null)
            {
                //try to get an existing adapter instance - we are rigging the cache to only have a maximum of one adapter;
                localCache.GetOCAdaptor(out oObject);
                if (oObject != null)
                {
                    InfoForm.getInstance().showStatus("GetOcularisAdapter: Reusing instance of OCAdapter from INVRAdapterCache"); 
                }
            }
            else
            {
                InfoForm.getInstance().showStatus("GetOcularisAdapter: Failed to get instance of INVRAdapterCache");
            }

            if (oObject == null)
            {
                InfoForm.getInstance().showStatus("GetOcularisAdapter: Creating new instance of OCAdapter");
                // if not found, try to create one 
                oObject = new OCAdapter.OCAdapter();
                if (oObject != null && localCache != null)
                {
                    //---SHARED ADAPTER USE #2 ----
                    //LOCK ACCESS TO THE ADAPTER BASE CACHE WHILE WE UPDATE IT 
                    InfoForm.getInstance().showStatus("LOCKING the Adapter cache");
                    s_NVRAdapterCacheLock.Reset();

                    localCache.AddNVR(oObject, 0);
                    localCache.UseCachedAdapter = true; 

                    InfoForm.getInstance().showStatus("UNLOCKING the Adapter cache");
                    s_NVRAdapterCacheLock.Set();
                }
            }
            // "as" yields null if the cache handed back an object of another type.
            return oObject as OCAdapter.OCAdapter; 
        }
    }

    #region factory class
    //for COM server registration and factory
    internal class cOcuProxyModuleClassFactory : IClassFactory
    {
        /// <summary>
        /// Refuses aggregation. For the class's own id, IDispatch or IUnknown it returns the
        /// IOcuProxyModule interface of the static singleton, and any other riid raises
        /// E_NOINTERFACE. ThrowExceptionForHR throws for failure codes, so S_OK is returned only on
        /// success.
        /// </summary>
        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            InfoForm.getInstance().showStatus("creating cOcuProxyModuleClassFactory instance...");
            // Cleared first so the output is null on every path that throws.
            ppvObject = IntPtr.Zero;

            if (pUnkOuter != IntPtr.Zero)
            {
                InfoForm.getInstance().showStatus("cOcuProxyModuleClassFactory - pUnkOuter parameter is not null");
                Marshal.ThrowExceptionForHR(Constants.CLASS_E_NOAGGREGATION);
            }

            if (riid == new Guid(OcuProxyModule.ClassId) ||
                riid == new Guid("00020400-0000-0000-C000-000000000046") ||
                riid == new Guid("00000000-0000-0000-C000-000000000046"))
            {
                try
                {
                    OcuProxyModule cm = OcuProxyModule.getInstance();
                    // Every successful call returns the same singleton, so all COM clients share
                    // one adapter and one connection state.
                    ppvObject = Marshal.GetComInterfaceForObject(cm, typeof(ocul2sym.IOcuProxyModule));
                }
                catch (Exception e)
                {
                    InfoForm.getInstance().showStatus("exception caught cOcuProxyModuleClassFactory: " + e.Message);
                    throw;
                }
            }
            else
            {
                InfoForm.getInstance().showStatus("throwing exception - no interface"); 
                Marshal.ThrowExceptionForHR(Constants.E_NOINTERFACE);
            }

            return Constants.S_OK;

        }

        public int LockServer(bool fLock)
        {
            // Lock requests are accepted and ignored.
            return Constants.S_OK;
        }
    }
    #endregion //factory class
}
