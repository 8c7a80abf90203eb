/*
 * Drives a native frame-analysis engine through the IGarneRia interface held in OVLib. It sizes
 * and allocates the engine's unmanaged memory, splits RGB frames into separate Y, U and V planes
 * and pushes them in, and reads back targets, crowd data, events, rules and parameter information.
 * The expected order is: choose the library (setUncrypted), call InitMemory to obtain ovTheHandle,
 * set up the view and its GUIDs, add rules, then call processFrameRGB once per frame, and finally
 * call dispose. ovTheHandle is passed to almost every library call. Unmanaged buffers that must
 * outlive a call are collected in allPointers and released together in dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using log4net;
using System.Diagnostics;
using GarneRia;

namespace GarneRia
{
    /// <summary>
    /// Wrapper methods for OnSalfes Library
    /// </summary>
    public class OVWrapper
    {
        /// <summary>
        /// One logger shared by all instances, named after the declaring type so entries can be
        /// filtered per class.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Library interface every wrapper method calls through; setUncrypted replaces it, and the
        /// setNumberedParameterInternal overloads return quietly while it is still null.
        /// </summary>
        public IGarneRia OVLib;

        public System.Drawing.Image[] images;        ///Prerecorded images to be pushed into algorithm
        public IntPtr ovTheHandle;                   ///OV library engine handle 
        public List<OV_View> myViews = new List<OV_View>();  ///Cache for view information
        public OV_GUID FirstDefaultGuid;             ///Cache for the initial GUID
        public OV_GUID DefaultGuid;                  ///Cache for the current Default GUID
        public OV_GUID DefaultGuidDummy;             ///Dummy to generate unique GUIDs
        public IntPtr pviewid;                       ///Pointer to the default GUID to communicatie with unsafe code
        public OV_GUID LastRuleGuid;                 ///Cache for the last rule GUI
        public OV_SystemConfig config;               ///Systemconfiguration used to allocate memory
        public OV_MemoryResources[] memResources;    ///Cache for memory resources
        public IntPtr pHeapBase = IntPtr.Zero;       ///Pointer to the base of the allocate heap

        protected const string STORAGE_FILE_NAME = "flashfile.dat";       ///Name of the metadata file on the sensor
        /// <summary>
        /// Stays true until the first transformFrame call, which allocates the Y, U, V and
        /// timestamp buffers once and then clears this flag so later frames reuse them.
        /// </summary>
        private bool FirstFrame2P = true;
        private string ChannelName = "";
        private IntPtr ptrY;                          /// Y,U,V pointers to the three YUV buffers in unmanaged memory
        private IntPtr ptrU;
        private IntPtr ptrV;
        /// <summary>
        /// Points at an 8-byte unmanaged slot that transformFrame refills with the current time
        /// before each SetInputs call; it is passed to the engine as a raw pointer, which is why it
        /// is unsafe.
        /// </summary>
        private unsafe Int64* mtime;                  //Timestamp injected via unsafe code to the OV algorithm
        private OVR_StorageConfig stConfig;           ///Storage configuration of the sensor
        /// <summary>
        /// tick marks the end of the previous ProcessFrame step, and tack holds the interval
        /// measured up to the current one, in processFrameRGB.
        /// </summary>
        private DateTime tick = DateTime.Now;         ///Timers to track performance of the single absolute and delta times between frames for performance measurements
        private TimeSpan tack = new TimeSpan();
        /// <summary>
        /// Buffers added here are never freed where they are created, because they are handed to
        /// the engine by pointer; dispose frees every non-zero entry and then clears the list.
        /// </summary>
        private List<IntPtr> allPointers = new List<IntPtr>();     ///List of all memory pointers allocated for later free
        private IntPtr pEvocBuffer = IntPtr.Zero;                  ///Temp buffer for internal storage of events

        /// <summary>
        /// ovTheHandle is only non-zero after InitMemory gets a handle from Initialize, and dispose
        /// sets it back to zero, so this also reports false after disposal.
        /// </summary>
        public bool isInitialized()
        {
            if (ovTheHandle == System.IntPtr.Zero)
            {
                return false;
            }
            return true;
        }
       
        public bool TransformImage(string imageVersion)
        {
            // The library status is logged but not checked, so the method reports true whatever
            // value comes back.
            int retVal = OVLib.TransformImage(imageVersion);
            _log.Debug(ChannelName + " ImageTransform: " + retVal);
            return true;
        }

        /// <summary>
        /// Passing -1 for both width and height sizes the engine from the first prerecorded image
        /// in images, which must then be set. The steps run in a fixed order: build the config, ask
        /// the library how many memory resources it needs and how big each one is, allocate them,
        /// open storage, initialize the engine with the licence key, then allocate and hand over
        /// the heap. Any exception along the way is logged as fatal and turns into a false result.
        /// </summary>
        public unsafe bool InitMemory(int width, int height, byte[] licKey)
        {
            try
            {
                // Only the exact pair (-1, -1) selects the image-derived size; any other pair,
                // even with one -1, is used literally as the frame size.
                if (width == -1 && height == -1)
                {
                    SetDefaultSystemConfig(out config);
                }
                else
                {
                    SetDefaultSystemConfig(out config, width, height);
                }

                //allocate memory
                int nResources = 0;
                // The count has to be known before the array is created, because
                // GetMemoryResourceList writes into the array through its first element.
                nResources = OVLib.GetMemoryResourceCount();
                _log.Debug("Number of memory resources returned " + nResources.ToString());

                memResources = new OV_MemoryResources[nResources];
                // The returned count replaces the earlier one and bounds both loops below; the
                // config passed here must already carry the final frame size, since the resource
                // sizes depend on it.
                nResources = OVLib.GetMemoryResourceList(config, out memResources[0]);
                _log.Debug("Resource size " + memResources[0].size);

                // Logs the type and size of each resource so allocation problems can be traced.
                for (int z = 0; z < nResources; z++)
                {
                    _log.Debug("Resource " + memResources[z].memType + "Size " +memResources[z].size.ToString());
                }

                //allocate resources
                for (int i = 0; i < nResources; i++)
                {
                    // Each resource gets its own block of exactly the size the library asked for,
                    // and its address is stored back into the same array entry that the library
                    // reads in Initialize.
                    IntPtr temp = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)memResources[i].size);
                    memResources[i].pMemBase = temp;
                }

                //storage open
                stConfig.storageSize = memResources[1].size;
                // Storage is opened with the size of resource 1, and the storage base it returns
                // then replaces that resource's base pointer, so the engine's persistent storage
                // lives where resource 1 is expected.
                OVLib.StorageOpen(ref stConfig);
                memResources[1].pMemBase = stConfig.pStorageBase;

                //Init
                ovTheHandle = OVLib.Initialize(config, out memResources[0], nResources, ref licKey[0], licKey.Length, -1);

                // The heap steps need a valid engine handle, so they run only when Initialize
                // succeeded; otherwise a fatal entry is logged.
                if (ovTheHandle != System.IntPtr.Zero)
                {
                    //set heap
                    byte* pStorageBase = (byte*)memResources[1].pMemBase.ToPointer();

                    // get the size of the heap we'll need
                    int heapSize = OVLib.GetHeapSize(ovTheHandle, pStorageBase, (int)memResources[1].size, ref licKey[0], licKey.Length);
                    // The heap size depends on the storage contents and the licence key, which is
                    // why it can only be asked for after storage is open.
                    _log.Debug("OV_GetHeapSize returned " + heapSize);
                    // allocate memory
                    pHeapBase = System.Runtime.InteropServices.Marshal.AllocHGlobal(heapSize);
                    // The heap block stays in pHeapBase for the engine's lifetime and is only
                    // freed in dispose.
                    byte* pHeap = (byte*)pHeapBase.ToPointer();

                    // The status of SetHeap is stored in nResources, which is no longer needed as
                    // a count at this point, and is logged as an OV_STATUS.
                    nResources = OVLib.SetHeap(ovTheHandle, pHeap, heapSize, pStorageBase, (int)memResources[1].size);
                    _log.Debug("OV_SetHeap returned " + (OV_STATUS)nResources);
                }
                else
                {
                    _log.Fatal("Ov Handle is Nullpointer");
                }
                //try to configure
                string debug = string.Empty;
                // Enables view and rule storage access, forensics streaming and default view
                // generation, and sets the connected state to 0. Each call's status is appended to
                // one debug string so all results appear in a single log entry.
                debug += "\nSetViewAccess: " + OVLib.SetStorageAccess(ovTheHandle, OV_STORAGE_TYPE.STORAGE_VIEW, 1) + " - ";
                debug += "\nSetRuleAccess: " + OVLib.SetStorageAccess(ovTheHandle, OV_STORAGE_TYPE.STORAGE_RULE, 1) + " - ";
                debug += "\nSetForensics: " + OVLib.SetForensicsStreaming(ovTheHandle, 1) + " - ";
                debug += "\n:GenerateDefaultView " + OVLib.SetGenerateDefaultView(ovTheHandle, 1) + " - ";
                debug += "\nConneted State: " + OVLib.SetConnected(ovTheHandle,0) + " - ";
                debug += "IsConnected: " + OVLib.IsConnected(ovTheHandle) + "  - ";
                _log.Debug(debug);

                //Disable alerts
                _log.Debug(OVLib.SetAlertStreaming(ovTheHandle, 0).ToString());
                
                // Logs the engine version in dotted form once initialization is finished.
                _log.Info(GetOVLibraryVersion());

                return true;
            }
            catch
            {
                // The catch has no filter, so any failure during allocation or initialization,
                // including a library exception, ends here.
                _log.Fatal("Can not get memory.....");
                return false;
            }
        }

        public string getStates()
        {
            // Builds a multi-line status report by asking the engine for each capability and
            // enable flag in turn; every value goes through ovTheHandle, so it reflects the
            // engine's state at the moment of the call.
            return
            "\n"  + "IsForensicsStreamingEnabled: " + OVLib.IsForensicsStreamingEnabled(ovTheHandle) +  "\n" +
            "IsSensorActivated: " + OVLib.IsSensorActivated(ovTheHandle) + "\n" +
            "IsMetadataOutputAllowed: " + OVLib.IsMetadataOutputAllowed(ovTheHandle) + "\n" +
            "IsMultiViewAllowed: " + OVLib.IsMultiViewAllowed(ovTheHandle) + "\n" +
            "IsFrameStabilizationEnabled: " + OVLib.IsFrameStabilizationEnabled(ovTheHandle) + "\n" +
            "IsConnected: " + OVLib.IsConnected(ovTheHandle) + "\n" +
            "IsAlertStreamingEnabled: " + OVLib.IsAlertStreamingEnabled(ovTheHandle) + "\n" +
            "IsSensorCalibrated: " + OVLib.IsSensorCalibrated(ovTheHandle) + "\n" +
            "IsPeopleOnlyTrackerAllowed: " + OVLib.IsPeopleOnlyTrackerAllowed(ovTheHandle) + "\n" +
            "IsCountingSensor: " + OVLib.IsCountingSensor(ovTheHandle) + "\n"+
            "ViewState" + OVLib.GetViewState( ovTheHandle)   + "\n" +
            "IsChangeMonitorAllowed"   + OVLib.IsChangeMonitorAllowed( ovTheHandle )    + "\n" +
            "IsChangeMonitorEnabled"   + OVLib.IsChangeMonitorEnabled( ovTheHandle )    + "\n" +            
            "IsFlowViolationEnabled"   + OVLib.IsFlowViolationEnabled( ovTheHandle )    + "\n" +             
            "IsForensicsAllowed-+"     + OVLib.IsForensicsAllowed(ovTheHandle)          + "\n" ; 
        }

        public string GetOVLicense()
        {
            // The licence text is written into a fixed 32-byte unmanaged buffer and then read back
            // as the full 32-byte ANSI string, so any bytes after the text become part of the
            // returned value.
            IntPtr pLicense = System.Runtime.InteropServices.Marshal.AllocHGlobal(32);
            _log.Debug("GetLicense:" + OVLib.GetLicenseType(ovTheHandle, pLicense, 32));
            String license = Marshal.PtrToStringAnsi(pLicense, 32);
            _log.Info("License: " + license);
            
            try
            {
                string debug = string.Empty;
                OV_RULES_ALLOWED myRulesAllowed;
                // Fills myRulesAllowed with the rule types the licence allows and logs each flag;
                // an exception while building the report is swallowed so the licence string is
                // still returned.
                debug += "Rules Allowed: " + OVLib.GetAllAllowedRuleTypes(ovTheHandle, out myRulesAllowed) + "\n";
                debug += "Rules Allowed AOI enters: " + myRulesAllowed.aoiActionsAllowed.enters + "\n";
                debug += "Rules Allowed AOI dwelltime Threshold: " + myRulesAllowed.aoiActionsAllowed.dwelltime_Threshold + "\n";
                debug += "Rules Allowed AOI occupancy Data: " + myRulesAllowed.aoiActionsAllowed.occupancy_Data + "\n";
                debug += "Rules Allowed TRIPWIRE: " + myRulesAllowed.tripwireAllowed + "\n";
                debug += "Rules Allowed Double TRIPWIRE: " + myRulesAllowed.multiLineTripwireAllowed + "\n";
                debug += "Rules Allowed DwellTime: " + myRulesAllowed.dwelltimeDataAllowed + "\n";
                debug += "Rules Allowed Fullview: " + myRulesAllowed.fullViewAllowed + "\n";
                debug += "Rules Allowed MultiSegMultiLine: " + myRulesAllowed.multiSegTripwireAllowed + "\n";
                debug += "Rules Allowed Scene Change: " + myRulesAllowed.sceneChangeAllowed.anySceneChange + "\n";
                debug += "Rules Allowed AOI loiters: " + myRulesAllowed.aoiActionsAllowed.loiters + "\n";
                debug += "Rules Allowed Occupancy: " + myRulesAllowed.occupancyThresholdAllowed + "";
                
                _log.Debug(debug);
            }
            catch { }
            // The buffer is freed only after the string has been copied into managed memory.
            Marshal.FreeHGlobal(pLicense);
            return license;
        }

        public string GetOVLibraryVersion()
        {
            string ret = string.Empty;
            try
            {
                IntPtr pVersion = OVLib.GetLibraryVersion();
                byte[] Version = new byte[4];
                Marshal.Copy(pVersion, Version, 0, 4);
                ret = Version[0] + "." + Version[1] + "." + Version[2] + "." + Version[3];
            }
            catch
            {
                return "failed";
            }
            return ret;
        }

        /// <summary>
        /// Return required // alocated heap for ini
        /// </summary>
        /// <returns>Number of memory resources</returns>

        public int GetOVMemoryResourceCount()
        {
            // Asks the library directly for the number of memory resources, the same count
            // InitMemory uses to size memResources.
            return OVLib.GetMemoryResourceCount();
        }

        public void setUncrypted(bool uncrypted)
        {
            // Replaces the library interface with the unencrypted wrapper. It has to be called
            // before InitMemory, because every later call goes through OVLib.
            OVLib = new UnEncryptedOvDllWrapper();
        }



        public void activateAutoAquire(bool activate)
        {
            //Auto Adjust Sensitivity
            OV_STATUS activated = OVLib.SetSliderPosition(ovTheHandle, OV_SLIDER_TYPE.OV_SLIDER_VIEWS_SUPPORTED, OV_SLIDER_POSITION.OV_SLIDER_POSITION_1);
            _log.Info("Slider for AutoAcuire: " + activated);
        }
        
        public void activateForceView(bool activate)
        {
            // Same slider as activateAutoAquire, but set to position 2.
            OV_STATUS activated = OVLib.SetSliderPosition(ovTheHandle, OV_SLIDER_TYPE.OV_SLIDER_VIEWS_SUPPORTED, OV_SLIDER_POSITION.OV_SLIDER_POSITION_2);
            _log.Info("Slider for ForceView: " + activated);
        }

        public void setNumberedParameter(uint parameter, float value)
        {
            // The float is copied into a 4-byte unmanaged buffer and passed by pointer. The buffer
            // is kept in allPointers until dispose rather than freed after the call, so every call
            // adds one more block.
            IntPtr pParam = Marshal.AllocHGlobal(4);
            Marshal.Copy(new float[] { value }, 0, pParam, 1);
            OV_STATUS retVal = OVLib.SetNumberedParameter(ovTheHandle, parameter, pParam);
            _log.Info("Set parameter " + parameter + " to " + value + " Status:" + retVal);
            allPointers.Add(pParam);
        }

        /// <summary>
        /// Byte variant: passes a 1-byte buffer. It returns without effect while OVLib is null, and
        /// any exception is logged instead of thrown.
        /// </summary>
        public void setNumberedParameterInternal(uint parameter, byte value)
        {
            try
            {
                if (OVLib == null)
                    return;
                IntPtr pParam = Marshal.AllocHGlobal(1);
                Marshal.Copy(new byte[] { value }, 0, pParam, 1);
                OV_STATUS retVal = OVLib.SetNumberedParameter(ovTheHandle, parameter, pParam);
                _log.Info("Set parameter " + parameter + " to " + value + " Status:" + retVal);
                allPointers.Add(pParam);
            }
            catch (Exception e)
            {
                _log.Error("SetNumberedParameter: " + e.Message);
            }
        }

        /// <summary>
        /// Int variant: passes the value in a 4-byte buffer. It has the same null guard and error
        /// logging as the byte overload, and the buffer is kept until dispose.
        /// </summary>
        public void setNumberedParameterInternal(uint parameter, int value)
        {
            try
            {
                if (OVLib == null)
                    return;
                IntPtr pParam = Marshal.AllocHGlobal(4);
                Marshal.Copy(new int[] { value }, 0, pParam, 1);
                OV_STATUS retVal = OVLib.SetNumberedParameter(ovTheHandle, parameter, pParam);
                _log.Info("Set parameter " + parameter + " to " + value + " Status:" + retVal);
                allPointers.Add(pParam);
            }
            catch (Exception e)
            {
                _log.Error("SetNumberedParameter: " + e.Message);
            }
        }

        /// <summary>
        /// Float variant with the same guard and error logging as the other internal overloads;
        /// unlike setNumberedParameter, it cannot throw to the caller.
        /// </summary>
        public void setNumberedParameterInternal(uint parameter, float value)
        {
            try
            {
                if (OVLib == null)
                    return;
                IntPtr pParam = Marshal.AllocHGlobal(4);
                Marshal.Copy(new float[] { value }, 0, pParam, 1);
                OV_STATUS retVal = OVLib.SetNumberedParameter(ovTheHandle, parameter, pParam);
                _log.Info("Set parameter " + parameter + " to " + value + " Status:" + retVal);
                allPointers.Add(pParam);
            }
            catch (Exception e)
            {
                _log.Error("SetNumberedParameter: " + e.Message);
            }
        }
        
        private void SetDefaultSystemConfig(out OV_SystemConfig config)
        {
            // Takes the frame size from the first prerecorded image, so images must hold at least
            // one image before this runs.
            SetDefaultSystemConfig(out config, images[0].Width, images[0].Height);
        }

        /// <summary>
        /// Fills the fixed engine limits and sizes the video buffers from the frame dimensions, at
        /// 3 bytes per pixel. For 640x480 the maximum frame length is 640*480*3 = 921600 bytes, and
        /// the pool holds ten such frames, 9216000 bytes. The input format is declared as YUV
        /// 4:2:0.
        /// </summary>
        private void SetDefaultSystemConfig(out OV_SystemConfig config, int width, int height)
        {
            OV_SystemConfig cfg = new OV_SystemConfig();

            cfg.frameWidth = (uint)width;
            cfg.frameHeight = (uint)height;
            cfg.allowSensorTimeSync = 1;
            cfg.maxViews = 5;
            cfg.maxRulesPerView = 5;
            cfg.maxProcessingFramerate = 15;
            cfg.maxProcessTimeInMs = 0;
            cfg.numberOfTargets = 80;
            cfg.numberOfStationaryTargets = 20;
            cfg.snapshotSettingForEvDescTree = OV_EVENT_SNAPSHOT_SETTING.NO_SNAPSHOT;
            // The pool size is computed in uint arithmetic after the casts, as ten times the
            // per-frame length set on the next line.
            cfg.videoBufferPoolSize = 10 * (uint)width * (uint)height * 3;
            cfg.videoBufferMaxFrameLength = (uint)width * (uint)height * 3;
            cfg.videoBufferDesiredFrameRate = 10;
            cfg.numberOfViewSamples = 6;
            cfg.extraRuleAllocation = 0;
            cfg.format = OV_INPUT_FORMAT.FRAME_FORMAT_YUV_420;
            cfg.allowDayNightDetector = 0;
            cfg.maxCalibrationSnapshotsPerView = 5;
            cfg.maxCalibrationSamplesPerView = 10;
            cfg.maxReferenceVideoFramesPerView = 3;
            cfg.numberOfCrowdTargets = 200;
            config = cfg;
        }

        /// <summary>
        /// Provides current amount of OS events generated since start
        /// </summary>
        /// <returns></returns>
        public int GetEventCount()
        {
            // Returns the engine's running count of event occurrences.
            return OVLib.GetEventOccurrenceCount(ovTheHandle);
        }
        
        /// <summary>
        /// Are the imput samples enough to trigger the algorithm?
        /// </summary>
        /// <returns></returns>
        public bool IsCurrentViewCalibrated()
        {
            // The library reports through a ref int, and only the exact value 1 counts as
            // calibrated; any other value gives false.
            int iscalibrated = 0;
            OVLib.IsCurrentViewCalibrated(ovTheHandle, ref iscalibrated);
            if (iscalibrated == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a view 1 to OS, register if ready it in myViews
        /// Should be done before setting any rules
        /// </summary>
        /// <returns></returns>
        /// 
        public string AddView()
        {
            // On the first call a view entry is created with a fresh GUID, named "Test", and a
            // copy of its GUID bytes is kept in FirstDefaultGuid. Later calls reuse that cached
            // first view. The result is the library status as text.
            _log.Debug("AddView");
            string ret = string.Empty;
            if (myViews.Count == 0)
            {
                myViews.Add(new OV_View());
                myViews[0].viewId = CreateGuid4Ov();
                // The bytes are cloned so FirstDefaultGuid keeps its own array, independent of
                // later changes to the view's GUID.
                FirstDefaultGuid.value = (byte[])myViews[0].viewId.value.Clone();
                myViews[0].viewName = "Test";
            }
            OV_View view = myViews[0];
            ret += "AddView: " + OVLib.AddView(ovTheHandle, out view) + "\n";
            return ret;
        }
        
        public OV_STATUS TryAddView()
        {
            // Same first-view setup as AddView, but returns the raw OV_STATUS so callers can
            // branch on it instead of parsing text.
            _log.Debug("Try to Add View");
            if (myViews.Count == 0)
            {
                myViews.Add(new OV_View());
                myViews[0].viewId = CreateGuid4Ov();
                FirstDefaultGuid.value = (byte[])myViews[0].viewId.value.Clone();
                myViews[0].viewName = "Test";
            }
            OV_View view = myViews[0];
            return OVLib.AddView(ovTheHandle, out view);
        }


        /// <summary>
        /// Does the Engine request an Input Frame
        /// </summary>
        /// <returns></returns>
        public bool FrameRequested()
        {
            // Any positive value from the library counts as a request; zero or a negative value
            // means no frame is wanted.
            if (OVLib.VideoBufferFrameRequested(ovTheHandle) > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Extracts the Y channel from the combined RGB/YUV array
        /// </summary>
        /// <param name="all"></param>
        /// <returns></returns>
        public byte[] getY(byte[,] all)
        {
            // Column 3 of the N-by-6 array built by RGBArray2All holds the luma value of each
            // pixel, so the result has one byte per pixel.
            int length = all.GetLength(0);
            byte[] temp = new byte[length];
            for (int i = 0; i < length; i++)
            { temp[i] = all[i, 3]; }
            return temp;

        }

        /// <summary>
        /// Extracts the U channel from the combined RGB/YUV array
        /// </summary>
        /// <param name="all"></param>
        /// <returns></returns>
        public byte[] getU(byte[,] all)
        {
            // Column 4 holds the U value that RGBArray2All derives from the blue byte, one byte
            // per pixel.
            int length = all.GetLength(0);
            byte[] temp = new byte[length];
            for (int i = 0; i < length; i++)
            { temp[i] = all[i, 4]; }
            return temp;
        }


        /// <summary>
        /// Extracts the V channel from the combined RGB/YUV array
        /// </summary>
        /// <param name="all"></param>
        /// <returns></returns>
        public byte[] getV(byte[,] all)
        {
            // Column 5 holds the V value that RGBArray2All derives from the red byte, one byte per
            // pixel.
            int length = all.GetLength(0);
            byte[] temp = new byte[length];
            for (int i = 0; i < length; i++)
            { temp[i] = all[i, 5]; }
            return temp;
        }



        /// <summary>
        /// Copies the 24-bit pixel data of a bitmap into a byte array
        /// </summary>
        /// <param name="testimage"></param>
        /// <returns></returns>
        public byte[] ImageToArray(Bitmap testimage)
        {
            // The bitmap is locked as 24 bits per pixel, so the copy is width*height*3 bytes taken
            // contiguously from Scan0. Within each pixel the bytes are in GDI+ order, blue, green,
            // then red. A failed copy is swallowed and leaves the array zero-filled, and the bits
            // are unlocked in both cases.
            const int PixelSize = 3;      // 24-bit

            byte[] rbgValues = new byte[testimage.Width * testimage.Height * PixelSize];
            Rectangle rect = new Rectangle(0, 0, testimage.Width, testimage.Height);
            BitmapData pdata = testimage.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            // Grab the pointer: 
            IntPtr pdataptr = pdata.Scan0;
            try
            {
                // Copy BitMap to byte array: 
                System.Runtime.InteropServices.Marshal.Copy(pdataptr, rbgValues, 0, testimage.Width * testimage.Height * PixelSize);
            }
            catch { }
            testimage.UnlockBits(pdata);
            return rbgValues;
        }

        /// <summary>
        /// Convert to necessary format
        /// </summary>
        /// <param name="im"></param>
        /// <returns></returns>
        public byte[,] RGB2YUV(Image im)
        {
            // Copies the image into a new Bitmap so it can be locked as 24-bit RGB whatever its
            // source format, then converts its bytes into the six-column layout.
            Bitmap TestImage = new Bitmap(im);
            byte[] rgb = ImageToArray(TestImage);
            return RGBArray2All(rgb);
        }

        /// <summary>
        /// Each pixel becomes one row: columns 0 to 2 are the source bytes, and columns 3 to 5 are
        /// Y, U and V. Any trailing bytes beyond a multiple of 3 are ignored.
        /// </summary>
        public byte[,] RGBArray2All(byte[] rgb)
        {
            byte[,] all = new byte[(rgb.Length / 3), 6];

            for (int i = 0; i < (rgb.Length / 3); i++)
            {
                all[i, 0] = rgb[i * 3];
                all[i, 1] = rgb[i * 3 + 1];
                all[i, 2] = rgb[i * 3 + 2];

                // Luma weights red at column 2 and blue at column 0, matching GDI+ blue-green-red
                // byte order. For B=200, G=100, R=50: Y = 0.299*50 + 0.587*100 + 0.114*200 =
                // 96.45, truncated to 96.
                all[i, 3] = (byte)(0.299 * all[i, 2] + 0.587 * all[i, 1] + 0.114 * all[i, 0]);
                // U scales the blue-minus-luma difference; with B=200 and Y=96 it is 0.493*104 =
                // 51.27, stored as 51.
                all[i, 4] = (byte)(0.493 * (all[i, 0] - all[i, 3]));
                // V scales the red-minus-luma difference by 0.877 in the same way, stored as a
                // byte.
                all[i, 5] = (byte)(0.877 * (all[i, 2] - all[i, 3]));

            }

            return all;
        }


        /// <summary>
        /// Converts one RGB frame into three unmanaged planes of one byte per pixel and returns a
        /// frame structure pointing at them. The planes are allocated from the first frame's pixel
        /// count and reused afterwards, so later frames must not have more pixels than the first.
        /// </summary>
        private unsafe OV_VideoFrame transformFrame(byte[] frame, int w, int h)
        {
            OV_VideoFrame vFrame = new OV_VideoFrame();

            byte[,] AR_RGB_YUV = RGBArray2All(frame);        
            byte[] Y = getY(AR_RGB_YUV);
            byte[] U = getU(AR_RGB_YUV);
            byte[] V = getV(AR_RGB_YUV);   
            // Size in bytes of one plane: one byte per pixel, so a 640x480 frame needs 307200
            // bytes for each of Y, U and V.
            var itemSize = Marshal.SizeOf(Y[0]) * Y.Length;

            if (FirstFrame2P)
            {
                FirstFrame2P = !FirstFrame2P;
                // Allocate unmanaged memory
                ptrY = Marshal.AllocHGlobal(itemSize);
                ptrU = Marshal.AllocHGlobal(itemSize);
                ptrV = Marshal.AllocHGlobal(itemSize);
                // The 8-byte timestamp slot is allocated together with the planes and lives until
                // dispose.
                mtime = (Int64*)Marshal.AllocHGlobal(8);
            }
            // Copy buffer to unmanaged
            Marshal.Copy(Y, 0, ptrY, Y.Length);
            Marshal.Copy(U, 0, ptrU, U.Length); 
            Marshal.Copy(V, 0, ptrV, V.Length);

            vFrame.pYBuff   = (byte*)ptrY.ToPointer();  //Y Buffer
            // The U plane goes into the Cr slot and the V plane into the Cb slot.
            vFrame.pCrBuff  = (byte*)ptrU.ToPointer();  // I UBuffer
            vFrame.pCbBuff  = (byte*)ptrV.ToPointer();  // Q VBuffer
            *mtime          = DateTime.Now.ToBinary();
            return vFrame;
        }



        /// <summary>
        /// Push Frame into engine
        /// Only debug if there has been an error in SetOV Inputs and in "GenerateMessages"
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        /// 
        public unsafe void processFrameRGB(byte[] frame, int w, int h)
        {  
            // Runs one engine cycle per frame in a fixed order: convert and copy the frame, check
            // for a frame request, handle pending messages, set inputs, process, then generate
            // messages. Statuses from HandleMessages and SetInputs are logged as errors when they
            // are not success.
            Int32 retVal = 0; // 0 == no error
            OV_STATUS eretVal = OV_STATUS.OV_STATUS_SUCCESS;

            // The buffer frame is sent empty, with a null pointer and zero length, so no encoded
            // frame accompanies the raw planes.
            OV_VideoBufferFrame bframe = new OV_VideoBufferFrame();


            OV_VideoFrame vFrame = transformFrame(frame, w, h);
            bframe.pVideoBufferFrame = null;
            bframe.length = 0;

            // A frame request from the engine is only logged; no encoded frame is produced for it.
            if (FrameRequested())
            {
                _log.Debug("Jpeg encoding to be done here if supported.");
            }
            
            eretVal = OVLib.HandleMessages(ovTheHandle);
            if (eretVal != OV_STATUS.OV_STATUS_SUCCESS)
            {
                _log.Error("HandleMessages:" + eretVal);
            }
         

            // The raw planes and the shared timestamp pointer go to the engine; a non-zero return
            // is logged as an OV_STATUS.
            retVal = OVLib.SetInputs(ovTheHandle, out vFrame, out bframe, mtime, false);
            if (retVal != 0)
            {
                _log.Error("SetInputs:" + (OV_STATUS)retVal);
            }

            // tack measures the time since the previous processing step; on the very first frame
            // it measures from when this object was constructed.
            tack = DateTime.Now - tick;
            xLprocessFrame((uint)tack.TotalMilliseconds);
            tick = DateTime.Now;
            retVal = OVLib.GenerateMessages(ovTheHandle, IntPtr.Zero, 0);
        }


        /// <summary>
        /// Runs one engine processing step with the value 100. Exceptions are logged and swallowed
        /// so the frame loop in processFrameRGB continues.
        /// </summary>
        private void xLprocessFrame(uint diffl)
        {
            try
            {
                OVLib.ProcessFrame(ovTheHandle, 100);
            }
            catch (Exception e)
            {
                _log.Error(e.Message);
            }

        }

        /// <summary>
        /// Packs the frames back to back into one unmanaged block, each at offset i times the
        /// marshaled size; with three frames of size S the offsets are 0, S and 2S. The block is
        /// freed right after the library call. The array must contain at least one frame, because
        /// its first element supplies the size.
        /// </summary>
        public OV_STATUS SetReferenceVideoFrame(OV_VideoFrame[] RefVideoFrame, IntPtr ViewIDPtr)
        {
            int numInArray = RefVideoFrame.Length;
            IntPtr pRefVideoFrameArray = Marshal.AllocHGlobal((Marshal.SizeOf(RefVideoFrame[0])) * numInArray);
            IntPtr pRefVideoFrame;
            pRefVideoFrame = pRefVideoFrameArray;

            //Marshal the video frames into the array
            for (int i = 0; i < numInArray; ++i)
            {
                Marshal.StructureToPtr(RefVideoFrame[i], pRefVideoFrame, false);
                pRefVideoFrame = pRefVideoFrame + Marshal.SizeOf(RefVideoFrame[0]);
            }
            OV_STATUS status = OVLib.SetReferenceVideoFrames(ovTheHandle, ViewIDPtr, pRefVideoFrameArray, numInArray);
            
            Marshal.FreeHGlobal(pRefVideoFrameArray);
            return status;
        }

        /// <summary>
        /// Marshals the given frames into a block, lets the library fill an int array of the same
        /// length, and copies back only the number of entries the library reports as taken. Entries
        /// beyond that stay 0, and both blocks are freed in the finally.
        /// </summary>
        public int[] GetReferenceVideoFrames(OV_VideoFrame[] RefVideoFrame, IntPtr ViewIDPtr)
        {
            int numGivning = RefVideoFrame.Length;
            int numTaken = 0;
            int[] ReferenceVideoFrames = new int[numGivning];

            IntPtr pRetArray = Marshal.AllocHGlobal(4 * numGivning);

            //Prepare the array we give to OnSale with empty ReferenceVideoFrames
            IntPtr pRefVideoFramesEmpty = Marshal.AllocHGlobal((Marshal.SizeOf(RefVideoFrame[0])) * numGivning);
            IntPtr pRefVideoFrame;
            pRefVideoFrame = pRefVideoFramesEmpty;

            //Marshal the video frames into the array
            for (int i = 0; i < numGivning; ++i)
            {
                Marshal.StructureToPtr(RefVideoFrame[i], pRefVideoFrame, false);
                pRefVideoFrame = pRefVideoFrame + Marshal.SizeOf(RefVideoFrame[0]);
            }
            OVLib.GetReferenceVideoFrames(ovTheHandle, ViewIDPtr, pRefVideoFramesEmpty, pRetArray, numGivning, out numTaken);

            try
            {
                Marshal.Copy(pRetArray, ReferenceVideoFrames, 0, numTaken);
            }
            finally
            {
                Marshal.FreeHGlobal(pRefVideoFramesEmpty);
                Marshal.FreeHGlobal(pRetArray);
            }
            return ReferenceVideoFrames;
        }

        public bool GetAOIChangeMonitorState(OV_GUID ruleID)
        {
            // The rule GUID is copied into a new unmanaged buffer tracked in allPointers; any
            // non-zero state value is reported as true.
            int outValue = 0;
            OVLib.GetAOIChangeMonitorState(ovTheHandle, Guid2IntPtr(ruleID), out outValue);
            if (outValue == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        //---------------------Ov internal Methods

        public OV_ParameterInformation[] SetAnonParameter(OV_Parameter param)
        {
            // Space is reserved for at most 24 parameter-information records. The library writes
            // the real count into pTotal, and only that many records are read back.
            int numParms = 24;

            OV_ParameterInformation[] parmInfo;
            IntPtr pInfoArr = Marshal.AllocHGlobal(Marshal.SizeOf(new OV_ParameterInformation()) * numParms);
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(param));
            // The parameter struct is marshaled into unmanaged memory because the library takes it
            // by pointer.
            Marshal.StructureToPtr(param, pParam, false);

            IntPtr pTotal = Marshal.AllocHGlobal(4);

            OVLib.SetAnonParameter(ovTheHandle, pParam, pInfoArr, pTotal, numParms);
            
            numParms = Marshal.ReadInt32(pTotal);
            parmInfo = new OV_ParameterInformation[numParms];
            try
            {
                // A count of zero returns an empty array without reading anything.
                if (numParms > 0)
                {
                    // Iterate through the results and save them in our structure array
                    IntPtr pParmInfo = pInfoArr;
                    for (int i = 0; i < numParms; ++i)
                    {
                        parmInfo[i] = (OV_ParameterInformation)Marshal.PtrToStructure(pParmInfo, typeof(OV_ParameterInformation));
                        // Steps the read pointer by the marshaled size of one record for each
                        // entry returned.
                        pParmInfo = pParmInfo + Marshal.SizeOf(parmInfo[0]);
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pInfoArr);
                Marshal.FreeHGlobal(pParam);
            }
            return parmInfo;

        }

        public OV_ParameterInformation[] GetAllAnonParametersInfo()
        {
            // The array and the unmanaged block are both sized from the library's total. Each
            // record is then copied out at successive marshaled-size offsets, and the block is
            // freed in the finally.
            int numParms = OVLib.GetTotalAnonParameters();
            Console.WriteLine("Total number of anon params." + numParms);
            OV_ParameterInformation[] parmInfo = new OV_ParameterInformation[numParms];
            // Marshal the array into the parameter for passing into OnSale
            IntPtr pParmInfo = Marshal.AllocHGlobal(Marshal.SizeOf(parmInfo[0]) * numParms);

            OVLib.GetAllAnonParametersInfo(ovTheHandle, pParmInfo, (uint)numParms);   //BYTE:unsigned char[]
            try
            {
                // Iterate through the results and save them in our structure array
                IntPtr pTheseParmInfo = pParmInfo;

                for (int i = 0; i < numParms; ++i)
                {
                    parmInfo[i] = (OV_ParameterInformation)Marshal.PtrToStructure(pTheseParmInfo, typeof(OV_ParameterInformation));
                    pTheseParmInfo = pTheseParmInfo + Marshal.SizeOf(parmInfo[0]);
                }

            }
            finally
            {
                Marshal.FreeHGlobal(pParmInfo);
            }
            return parmInfo;

        }

        public OV_TARGET_CLASSIFICATION[] GetLicensedClassifications()
        {
            // The output buffer holds at most 7 ints; the library returns how many it filled, and
            // each one is cast to the classification enum in order.
            const byte maxClassifications = 7;
            int[] classifications= new int[maxClassifications];
            IntPtr ptrClassificationsOut = Marshal.AllocHGlobal(Marshal.SizeOf(classifications[0]) * classifications.Length);
            int numberOfClassifications = OVLib.GetLicensedClassifications(ovTheHandle, ptrClassificationsOut, maxClassifications);
            OV_TARGET_CLASSIFICATION[] retVal = new OV_TARGET_CLASSIFICATION[numberOfClassifications];
            try
            {
                Marshal.Copy(ptrClassificationsOut, classifications, 0, numberOfClassifications);
                for (int i = 0; i < numberOfClassifications; i++)
                {
                    retVal[i] = (OV_TARGET_CLASSIFICATION)classifications[i];
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ptrClassificationsOut);
            }
            return retVal;  
        }



        public OV_VIEW_STATE GetViewState()
        {
            // Asks the engine for the current view state.
            return OVLib.GetViewState(ovTheHandle);
        }


        public OV_EventOccurrence getNextEvent()
        {
            // The one-record buffer is allocated on first use and reused by every later call until
            // dispose frees it. Each call asks for one occurrence and marshals whatever the buffer
            // then holds into a new struct.
            OV_EventOccurrence myEventStruct = new OV_EventOccurrence();
            if (pEvocBuffer == IntPtr.Zero)
            {
                pEvocBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(myEventStruct));
            }
            OVLib.GetEventOccurrences(ovTheHandle, pEvocBuffer, 1);
            myEventStruct = (OV_EventOccurrence)Marshal.PtrToStructure(pEvocBuffer, typeof(OV_EventOccurrence));
            return myEventStruct;

        }



        public int GetTargetCount()
        {
            // Number of targets the engine currently reports.
            return OVLib.GetTargetCount(ovTheHandle);
        }
        
        /// <summary>
        /// Get all target datas and reset the FIFO of the engine queue
        /// </summary>
        /// <returns></returns>
        public OV_Target[] GetTargets()
        {
            // Returns null, not an empty array, when there are no targets. Otherwise it fetches
            // one target per call up to the count taken at the start, then resets the engine's
            // returned-target count so the next call starts over.
            OV_Target[] targets = null;

            int TargetCounter = GetTargetCount();
            if (TargetCounter > 0)
            {
                targets = new OV_Target[TargetCounter];

                for (int i = 0; i < TargetCounter; i++)
                {
                    targets[i] = new OV_Target  ();
                    OVLib.GetAllTargetData(ovTheHandle, ref targets[i], 1);
                }
                OVLib.ResetTargetsReturnedCount(this.ovTheHandle);
            }
            return targets;
        }
        

        /// <summary>
        /// Number of crowd entries the engine currently reports.
        /// </summary>
        public int GetCrowdCount()
        {
            return OVLib.GetCrowdCount(ovTheHandle);
        }
        
        public OV_CrowdData[] GetCrowdData()
        {
            // Follows the same pattern as GetTargets: null when the count is zero, one entry
            // fetched per call, then the engine's returned-crowd count is reset.
            OV_CrowdData[] myCrowdData = null;

            int TargetCounter = GetCrowdCount();
            if (TargetCounter > 0)
            {
                myCrowdData = new OV_CrowdData[TargetCounter];

                for (int i = 0; i < TargetCounter; i++)
                {
                    myCrowdData[i] = new OV_CrowdData();
                    OVLib.GetCrowdData(ovTheHandle, ref myCrowdData[i], 1);
                }
                OVLib.ResetCrowdReturnedCount(this.ovTheHandle);
            }
            return myCrowdData;
        }


        //---------------------GUID METHODS
        /// <summary>
        /// OnSale engine works with GUIDs, it is currently easier to write them in unmanaged code
        /// Used consisten GUID Guids are a big issue make sure they are generated volatile
        /// </summary>
        /// <returns></returns>
        public OV_GUID CreateGuid4Ov()
        {
            // Copies the 16 bytes of a new System.Guid into the engine's GUID struct. When bytes 0
            // and 5 are both zero, garantGuid substitutes a value built by LUID instead.
            OV_GUID therandomGUID = new OV_GUID();
            therandomGUID.value = new byte[16];
            Guid g = Guid.NewGuid();
            g = garantGuid(g);

            g.ToByteArray().CopyTo(therandomGUID.value, 0);
            
            return therandomGUID;
        }

        private Guid garantGuid(Guid guid)
        {
            // Only the combination of a zero byte 0 and a zero byte 5 causes replacement; a zero
            // in just one of these positions keeps the original GUID.
            if (guid.ToByteArray()[0] == 0 && guid.ToByteArray()[5] == 0)
                return LUID();
            return guid;
        }

        private Guid LUID() {
            // The generator is seeded with the millisecond part of the current time, a value from
            // 0 to 999, and fills the int, two shorts and eight bytes of the Guid constructor.
            var rnd = new Random(DateTime.Now.Millisecond);
            var b = new byte[8];
            rnd.NextBytes(b);
            return new Guid(
                rnd.Next(),
                (short)rnd.Next(),
                (short)rnd.Next(),
                b);
        }


        /// <summary>
        /// Clones the 16 bytes into a System.Guid and returns its standard text form. A null value
        /// logs the calling class and method, taken from stack frame 1, and returns an empty
        /// string. Any exception, such as a value that is not 16 bytes long, is logged and also
        /// gives an empty string.
        /// </summary>
        public String Guid2String(OV_GUID guid)
        {
            try
            {
                if (guid.value != null)
                {
                    Guid g = new Guid((byte[])guid.value.Clone());
                    return g.ToString();
                }
                else
                {
                    StackTrace myst = new StackTrace();
                    string methodName = myst.GetFrame(1).GetMethod().Name;
                    string classname = myst.GetFrame(1).GetMethod().ReflectedType.Name;
                    _log.Debug("Empty GUID: " + classname + ": " + methodName + " Guid Object is null");
                }
            }
            catch (Exception e)
            {
                _log.Error(e.Message);
            }
            return string.Empty;
        }

        public IntPtr Guid2IntPtr(OV_GUID guid)
        {
            // Each call allocates a fresh 16-byte buffer that is freed only in dispose, so every
            // call through this helper adds one entry to allPointers.
            IntPtr ptrGUID = Marshal.AllocHGlobal(16);
            allPointers.Add(ptrGUID);
            Marshal.Copy(guid.value, 0, ptrGUID, 16);
            return ptrGUID;
        }

        /// <summary>
        /// Generates a new default view GUID on every call. FirstDefaultGuid is filled only the
        /// first time, and the 16-byte pviewid buffer is allocated once, overwritten on later calls
        /// and added to allPointers only once, so dispose frees it a single time. A second fresh
        /// GUID is kept in DefaultGuidDummy.
        /// </summary>
        public string SetDefaultID()
        {
            String debug = string.Empty;
            DefaultGuid = CreateGuid4Ov();
            if (FirstDefaultGuid.value == null)
            {
                FirstDefaultGuid.value = (byte[])DefaultGuid.value.Clone();
            }

            DefaultGuidDummy = CreateGuid4Ov();
            if (pviewid == IntPtr.Zero)
            {
                pviewid = Marshal.AllocHGlobal(16);
            }
            Marshal.Copy(DefaultGuid.value, 0, pviewid, 16);
            debug = "Set ViewID " + OVLib.SetDefaultViewID(ovTheHandle, pviewid) + "\n";
            _log.Debug("SetDefaultID: " + Guid2String(DefaultGuid));
            if (!allPointers.Contains(pviewid))
                allPointers.Add(pviewid);
            return debug;
        }

        public bool CheckDefaultID()
        {
            bool retVal = false;
            string debug = string.Empty;
            //Marshal
            byte[] viewId = new byte[16];
            // Reads the engine's current view ID into a 16-byte array and replaces DefaultGuid
            // with a copy of it.
            debug += "ViewId " + OVLib.GetViewID(ovTheHandle, viewId) + "\n";
            DefaultGuid = new OV_GUID();
            DefaultGuid.value = (byte[])viewId.Clone();

            // Only the first two bytes are tested; their sum must be positive, so bytes 0x00 and
            // 0x01 pass, while an ID whose first two bytes are zero fails even if its other bytes
            // are set.
            if (DefaultGuid.value[0]+DefaultGuid.value[1] > 0)
            {
                retVal = true;
            }
            _log.Debug("check DefaultID: " + Guid2String(DefaultGuid));
            return retVal;
        }


        /// <summary>
        /// Reads the engine's current view ID into a new GUID struct and logs it; unlike
        /// CheckDefaultID, it leaves DefaultGuid unchanged.
        /// </summary>
        public OV_GUID GetViewID()
        {
            OV_GUID  retVal = new OV_GUID();
            //Marshal
            byte[] viewId = new byte[16];
            OVLib.GetViewID(ovTheHandle, viewId);
            retVal.value = (byte[])viewId.Clone();
            _log.Info("Get ViewID: " + Guid2String(retVal));
            return retVal;
        }
        /// <summary>
        /// Check for current view ID
        /// </summary>
        /// <returns></returns>
        public string GetDefaultID()
        {
            // Logs the view state and the status of the ID read as text, and refreshes DefaultGuid
            // from the engine's current view ID.
            string debug = string.Empty;
            debug += "ViewState " + OVLib.GetViewState(ovTheHandle) + "\n";
            //Marshal
            byte[] viewId =new byte[16];
            debug += "ViewId " + OVLib.GetViewID(ovTheHandle,viewId) + "\n";
             DefaultGuid = new OV_GUID();
            DefaultGuid.value = (byte[])viewId.Clone();
            _log.Info("Get DefaultID: " + Guid2String(DefaultGuid));
            return debug;
        }


        /// <summary>
        /// After Configuring the rule, push it into the OV queue and save the config (can have big impact on performace)
        /// may only be used for testing otherwise onlu save when really needed!
        /// </summary>
        /// <param name="myRule"></param>
        public void pushOVRule(OV_Rule myRule)
        {
            // The first assignment is overwritten at once, so the rule carries the view ID read
            // from the engine, not the cached DefaultGuid.
            myRule.viewId = DefaultGuid;
            myRule.viewId = GetViewID();
            // The marshaled rule is kept in unmanaged memory tracked in allPointers until dispose,
            // because AddRule receives it by pointer.
            IntPtr pRule = Marshal.AllocHGlobal(Marshal.SizeOf(myRule));
            allPointers.Add(pRule);
            Marshal.StructureToPtr(myRule, pRule, false);

            byte[] tempBytes = new byte[Marshal.SizeOf(myRule)];
            Marshal.Copy(pRule, tempBytes, 0, tempBytes.Length);

            // AddRule and SaveAllRules run in that order, so every push also persists all rules to
            // storage.
            int retVal = OVLib.AddRule(ovTheHandle, pRule);
            _log.Info("AddRule: " + (OV_STATUS)retVal);

            OV_STATUS sretVal = OVLib.SaveAllRules(ovTheHandle);
            _log.Info("SaveRule: " + sretVal);
        }

        /// <summary>
        /// Test for checking stored configuration
        /// </summary>
        /// <param name="ruleID"></param>
        /// <returns></returns>
        public OV_Rule PopOVRule(OV_GUID ruleID)
        {
            // Lets the engine fill an unmanaged buffer with the rule stored under ruleID, logs the
            // status, and marshals the buffer back into a managed struct. The buffer and the GUID
            // buffer from Guid2IntPtr stay in allPointers until dispose.
            OV_Rule myComparRule = new OV_Rule();
            IntPtr pComparRule = Marshal.AllocHGlobal(Marshal.SizeOf(myComparRule));
            allPointers.Add(pComparRule);
            _log.Debug(OVLib.GetRule(ovTheHandle, Guid2IntPtr(ruleID), pComparRule).ToString());
            return (OV_Rule)Marshal.PtrToStructure(pComparRule, typeof(OV_Rule));
        }

        /// <summary>
        /// Cleaning on exit
        /// </summary>
        public void DeleteAllRulesFromDefaultView()
        {
            // Does nothing until DefaultGuid holds bytes, that is until SetDefaultID,
            // CheckDefaultID or GetDefaultID has run.
            if (DefaultGuid.value != null)
                _log.Debug("Delete all Rules for View " + Guid2String(DefaultGuid) + " : " + OVLib.DeleteAllRulesForView(ovTheHandle, Guid2IntPtr(DefaultGuid)));
        }
        public void DeleteAllRulesFromSensor()
        {
            // Removes every rule from the sensor and logs the returned status.
            _log.Debug("Delete All Rules from Sensor: " + OVLib.DeleteAllRulesFromSensor(ovTheHandle));
        }

        /// <summary>
        /// Builder methods for rules, is still a little complicated but better than the sample ones
        /// </summary>
        /// <returns></returns>
        public OV_Rule newOVRule()
        {
            // Builds a tripwire rule that triggers in either direction, with a line from (0.6125,
            // 0.5166) to (0.9562, 0.675) and a schedule running from Monday 00:00 to Sunday 23:59.
            // The view ID is left as 16 zero bytes for pushOVRule to replace, and a new rule GUID
            // is copied into LastRuleGuid so later calls can refer to this rule.
            OV_Rule myRule = new OV_Rule();
            OV_PointF p1;
            OV_PointF p2;


            OV_EventDescription ved = new OV_EventDescription();
            // The description field is given a fixed byte buffer, which is replaced further down
            // by the raw bytes of the tripwire union.
            ved.description = new byte[472];

            OV_EventDescritionUnionModificationClass ovTemp = new OV_EventDescritionUnionModificationClass();
            ovTemp.tripwireEventDescription = new OV_TripwireEventDescription();


            ved.type = OV_EVENT_TYPE.TRIPWIRE_EVENT;
            ved.targetClassification = 7;
            ovTemp.tripwireEventDescription.direction = OV_LINE_CROSS_DIRECTION.ANY_DIRECTION;

            p1.x = 0.6125f;
            p1.y = 0.5166f;
            p2.x = 0.9562f;
            p2.y = 0.675f;
            ovTemp.tripwireEventDescription.startPoint = p1;
            ovTemp.tripwireEventDescription.endPoint = p2;

            // Eight response field slots are allocated, but numResponseFields is 0, so none of
            // them is in use.
            ved.responseFieldArray = new OV_CustomResponseField[8];
            ved.numResponseFields = 0;
            for (int i = 0; i < 8; i++)
            {
                ved.responseFieldArray[i] = new OV_CustomResponseField(1);   // responseFieldArray is a byte array not std
            }

            // Make the schedule - all events//
            myRule.schedule = new OV_Schedules(); 
            myRule.schedule.numberOfScheduleTimeRanges = 1;
            // All 24 schedule windows are allocated, because the marshaled struct holds a
            // fixed-size array, but numberOfScheduleTimeRanges is 1, so only window 0 is filled.
            myRule.schedule.scheduleTimeRanges = new OV_ScheduleWindow[24];
            for (int i = 0; i < 24; i++)
            {
                myRule.schedule.scheduleTimeRanges[i] = new OV_ScheduleWindow();
            }

            myRule.schedule.scheduleTimeRanges[0].startTime.dayOfWeek = OV_DAY_OF_WEEK.MONDAY;
            myRule.schedule.scheduleTimeRanges[0].startTime.hour = 0;
            myRule.schedule.scheduleTimeRanges[0].startTime.min = 0;
            myRule.schedule.scheduleTimeRanges[0].endTime.dayOfWeek = OV_DAY_OF_WEEK.SUNDAY;
            myRule.schedule.scheduleTimeRanges[0].endTime.hour = 23;
            myRule.schedule.scheduleTimeRanges[0].endTime.min = 59;


            // The tripwire settings are serialized into raw bytes so they fit the byte-array
            // description field shared by all event types.
            ved.description = ovTemp.ToRawByte();

            myRule.ruleDescription = ved;
            myRule.eventText = "Alert: Vehicle or person crossed the tripwire!";

            myRule.viewName = "Test";
            myRule.ruleName = "TripwireRule";
            myRule.isEnabled = 1;
            myRule.useShapeDirectionFilter = 0;

            myRule.viewId.value = new byte[16];
            myRule.ruleId = CreateGuid4Ov();
            LastRuleGuid.value = new byte[16];
            // LastRuleGuid gets its own copy of the rule ID bytes, so it stays valid independent
            // of the returned rule.
            myRule.ruleId.value.CopyTo(LastRuleGuid.value, 0);
            try
            {
                // Guid2String catches its own exceptions and returns an empty string for a null
                // value, so these log lines print even when a GUID is unset.
                _log.Debug("FirstGUID: " + Guid2String(FirstDefaultGuid));
                _log.Debug("DefaultGUID: " + Guid2String(DefaultGuid));
                _log.Debug("ViewGUID: " + Guid2String(myRule.viewId));
                _log.Debug("RuleGUID: " + Guid2String(myRule.ruleId));
                _log.Debug("LastRuleGUID: " + Guid2String(LastRuleGuid));
                _log.Debug("LastRuleGUID: " + Guid2String(LastRuleGuid));
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
            return myRule;
        }

        /// <summary>
        /// Debug routine: enables the last rule, logs the rule count and allowed types, refreshes
        /// DefaultGuid from the engine, reads one rule of the default view into unmanaged memory,
        /// logs the marshaled sizes of the interop structs and the day/night state, and finally
        /// reads back the last rule through PopOVRule.
        /// </summary>
        public void checkRules()
        {
            string debug = string.Empty;
            // Enables the rule created by the latest newOVRule call, identified by LastRuleGuid.
            debug += "EnableRule: " + OVLib.EnableRule(ovTheHandle, Guid2IntPtr(LastRuleGuid), 1) + "\n";
            debug += "RuleCount: " + OVLib.GetRuleCount(ovTheHandle) + "\n";

            OV_RULES_ALLOWED myRulesAllowed;
            debug += "Rules Allowed: " + OVLib.GetAllAllowedRuleTypes(ovTheHandle, out myRulesAllowed) + "\n";
            debug += "Rules Allowed AOI: " + myRulesAllowed.aoiActionsAllowed.enters + "\n";
            debug += "Rules Allowed TRIPWIRE: " + myRulesAllowed.tripwireAllowed + "";
            _log.Debug(debug);

            // Refreshes DefaultGuid from the engine so the per-view queries below use the current
            // view ID.
            GetDefaultID();
            _log.Debug("FirstGUID: " + Guid2String(FirstDefaultGuid));
            _log.Debug("DefaultGUID: " + Guid2String(DefaultGuid));
            _log.Debug("LastRuleGUID: " + Guid2String(LastRuleGuid));

            OV_Rule[] myRules = new OV_Rule[1];
            myRules[0] = new OV_Rule();
            myRules[0].ruleName = string.Empty;
            myRules[0].viewName = string.Empty;
            myRules[0].eventText = string.Empty;
            myRules[0].ruleId.value = new byte[16];
            myRules[0].viewId.value = new byte[16];
            myRules[0].ruleDescription.responseFieldArray = new OV_CustomResponseField[8];
            myRules[0].ruleDescription.numResponseFields = 0;
            
            for (int i = 0; i < 8; i++)
            {
                myRules[0].ruleDescription.responseFieldArray[i] = new OV_CustomResponseField(1);   // responseFieldArray is a byte array not std
            }

            // Make the schedule - all events//
            myRules[0].schedule = new OV_Schedules();
            myRules[0].schedule.numberOfScheduleTimeRanges = 1;
            myRules[0].schedule.scheduleTimeRanges = new OV_ScheduleWindow[24];
            for (int i = 0; i < 24; i++)
            {
                myRules[0].schedule.scheduleTimeRanges[i] = new OV_ScheduleWindow();
            }

            // End Resteting Structure
            _log.Debug("GetNumberOfRulesinView: " + OVLib.GetNumberOfRulesInView(ovTheHandle, Guid2IntPtr(DefaultGuid)));
            // One rule's worth of unmanaged memory receives at most one rule of the default view;
            // the buffer is tracked for dispose.
            IntPtr pRuleArray = Marshal.AllocHGlobal(Marshal.SizeOf(myRules[0]));
            allPointers.Add(pRuleArray);
            _log.Debug("GetRulesforView:" + OVLib.GetRulesForView(ovTheHandle, Guid2IntPtr(DefaultGuid), pRuleArray, 1) + "\n");

            byte[] tempBytes = new byte[Marshal.SizeOf(myRules[0])];
            Marshal.Copy(pRuleArray, tempBytes, 0, tempBytes.Length);

            OV_GUID myGUID = new OV_GUID();
            myGUID.value = new byte[16];
            // The first 16 bytes of the returned rule are read and logged as its GUID.
            Marshal.Copy(pRuleArray, myGUID.value, 0, 16);
            _log.Debug("GUID of RULE: " + Guid2String(myGUID));

            byte[] rgb = new byte[4];
            Array.Copy(tempBytes, 1312, rgb, 0, 4);
            BitConverter.ToInt32(rgb, 0);


            // Check Sizes
            _log.Debug(getSize(new OV_Time()));
            // Marshaled sizes are logged so they can be compared with the layouts the library
            // expects.
            _log.Debug(getSize(new OV_Schedules()));
            _log.Debug(getSize(new OV_PointF()));
            _log.Debug(getSize(new OV_PolygonF()));
            _log.Debug(getSize(new OV_RectangleF()));
            _log.Debug(getSize(new OV_EventDescription()));
            _log.Debug(getSize(new OV_Rule()));
            _log.Debug(getSize(new OV_TripwireEventDescription()));
            _log.Debug(getSize(new OV_EventOccurrence()));
            _log.Debug(getSize(new OV_GUID()));
            _log.Debug(getSize(new OV_MinMaxFilter()));
            _log.Debug(getSize(new OV_View()));
            _log.Debug(getSize(new OV_ScheduleWindow()));
            _log.Debug(getSize(new OV_MaximumSizeChangeFilter()));
            _log.Debug(getSize(new OV_CustomResponseField()));
            _log.Debug(getSize(new OV_AOIEventDescription()));
            _log.Debug(getSize(new OV_AOI_ACTION_TYPE()));
            _log.Debug("Enum: " + 4);


            OV_DAY_NIGHT_STATE dayState;
            _log.Debug("GetDayNight: " + OVLib.GetDayNightState(ovTheHandle, out dayState));
            _log.Debug("Day Night: " + dayState);

            // Reads back the last pushed rule from the engine's storage.
            PopOVRule(LastRuleGuid);
        }

        string getSize(object structure)
        {
            // Reports the runtime type name and the marshaled size of the given boxed struct.
            return "Size of " + structure.ToString() + " is " + Marshal.SizeOf(structure) + " bytes.\n";
        }

        /// <summary>
        /// Closes storage and disposes the engine handle while OVLib is set, then zeroes
        /// ovTheHandle and frees the event buffer, heap, resource blocks, timestamp slot and YUV
        /// planes. Exceptions while freeing these are swallowed so that every pointer tracked in
        /// allPointers is still freed and the list cleared.
        /// </summary>
        public unsafe void dispose()
        {
            if (OVLib != null)
            {
                //StorageClose
                OVLib.StorageClose(ref stConfig);
                _log.Debug("Dispose: " + OVLib.DisposeOV(this.ovTheHandle));
            }
            ovTheHandle = IntPtr.Zero;
            if (pEvocBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pEvocBuffer);
            }
            try
            {
                Marshal.FreeHGlobal(pHeapBase);
                // Frees the base blocks of the first four memory resources, checking memResources
                // for null on each pass.
                for (byte i = 0; i < 4; i++)
                {
                    if (memResources != null)
                    {
                        Marshal.FreeHGlobal(memResources[i].pMemBase);
                    }
                }
                Marshal.FreeHGlobal((IntPtr)mtime);
                Marshal.FreeHGlobal(ptrY);
                Marshal.FreeHGlobal(ptrU);
                Marshal.FreeHGlobal(ptrV);
            }
            catch { }
            if (allPointers != null)
            {
                _log.Info("Release " + allPointers.Count + " pointers.");
                // Zero pointers are skipped, and clearing the list afterwards makes a second
                // dispose call skip this loop.
                foreach (IntPtr ptr in allPointers)
                {
                    if (ptr != IntPtr.Zero)
                        Marshal.FreeHGlobal(ptr);
                }
                allPointers.Clear();
            }
        }
    }
}
