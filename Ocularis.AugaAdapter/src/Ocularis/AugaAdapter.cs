/*
 * Pushes access rights and device handles from registered NVR adapters into an IAuga control. Each
 * source's settings are keyed by its live URL. RegisterAdapter records the adapter's cameras by
 * ID, then wraps the adapter in a nested AdapterInterface, whose Init writes everything in one
 * pass. A single lock object is shared by registration, the timer handler's UpdateTokens sweep and
 * disposal, so the wrapper list is never walked while it changes. Dispose closes and clears the
 * wrappers and drops the IAuga reference, and only its first call does any work.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using DortaVo;


using BralaTia;
using System.Timers;



namespace Ocularis
{
    public class AugaAdapter : IDisposable
    {
        /// <summary>
        /// Shared logger instance; the timer handler flushes it after each token sweep.
        /// </summary>
        LoggerWrapper Logger = LoggerWrapper.GetInstance("EltarelAdapter", false);


        /// <summary>
        /// One wrapper per successfully registered adapter, kept in registration order; read and
        /// changed only under m_lock.
        /// </summary>
        List < AdapterInterface > _adapters = new List < AdapterInterface >();
        /// <summary>
        /// Camera lookup by camera ID. A duplicate ID keeps the camera registered first. It is also
        /// locked on its own, inside m_lock, during registration.
        /// </summary>
        Dictionary<string, ICamera> _guidToCamera = new Dictionary<string, ICamera>();

        BralaTia.IAuga _auga;
        object m_lock;

        /// <summary>
        /// m_lock is created here and not at its declaration, so each constructor must set it
        /// before any other member is used.
        /// </summary>
        public AugaAdapter(BralaTia.IAuga auga)
        {
            _auga = auga;
            m_lock = new object();
        }

        /// <summary>
        /// Wraps the ActiveX control in AxAugaWrapper, so the rest of the class only talks to the
        /// IAuga interface.
        /// </summary>
        public AugaAdapter(AxBralaTia.AxAuga auga)
        {
            AxAugaWrapper wrap = new AxAugaWrapper(auga);
            _auga = wrap;
            m_lock = new object();
        }

        /// <summary>
        /// Holds m_lock for the whole sweep, so RegisterAdapter and Dispose wait until every
        /// wrapper has been visited.
        /// </summary>
        void UpdateTokens(bool check)
        {
            lock (m_lock)
            {
                foreach (AdapterInterface adapter in _adapters)
                {
                    adapter.Update(check);
                }
            }
        }

        /// <summary>
        /// Signature matches System.Timers.Timer.Elapsed, which runs on a thread-pool thread. That
        /// is why UpdateTokens takes the lock.
        /// </summary>
        void m_tokenTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            UpdateTokens(true);
            Logger.FlushToLog();
        }

        /// <summary>
        /// Binds one NVR adapter to the shared IAuga control and copies that adapter's rights into
        /// it at Init time.
        /// </summary>
        class AdapterInterface
        {
            public INVRAdapter _adapter;
            public BralaTia.IAuga _auga;


            /// <summary>
            /// Stores both references before SetPrivileges, which reads them. The result as written
            /// is true, so RegisterAdapter adds every wrapper whose Init does not throw.
            /// </summary>
            public bool Init( INVRAdapter adapter,
                    BralaTia.IAuga auga)
            {
                _adapter = adapter;
                _auga = auga;

                SetPrivileges();
                return true;
            }


            /// <summary>
            /// Global browse/setup flags are only written when UserRights returns an object.
            /// Microphones and speakers get live/browse flags and IDispatch handles. Only cameras
            /// with live access get the detailed per-feature flags, all keyed by the camera's live
            /// URL.
            /// </summary>
            void SetPrivileges()
            {
                //global
                IUserRights rights = _adapter.UserRights();

                // The control takes 1/0 integers rather than booleans, hence the ternaries.
                if (rights != null)
                {
                    _auga.SetBrowseEnabled( rights.ViewBrowse?1:0 );
                    _auga.SetSetupEnabled( rights.ViewSetup?1:0 );

                }

                foreach (IMicrophone m in _adapter.Mics())
                {
                    if (m.HasLive())
                    {
                        //leave liveurl for null/legacy camera mic hack query
                        _auga.SetSourcePrivilegeValue(m.GetLiveUrl(), "live", 1);
                    }
                    if (m.HasPlayback())
                    {
                        _auga.SetSourcePrivilegeValue(m.GetLiveUrl(), "browse", 1);
                    }

                    // Registers the device under both its ID and its live URL, so it can be looked
                    // up by either key. A failure is only traced, so one bad device does not stop
                    // the remaining ones.
                    try
                    {
                        _auga.SetCameraIDispatch(m.GetID(), m);
                        _auga.SetCameraIDispatch(m.GetLiveUrl(), m);
                    }
                    catch (Exception e)
                    {
                        Trace.TraceWarning("Failed to set IDispatch for Microphone " +
                            e.Message);
                    }

                }

                foreach (ISpeaker m in _adapter.Speakers())
                {
                    if (m.HasLive())
                    {
                        //leave liveurl for null/legacy camera mic hack query
                        _auga.SetSourcePrivilegeValue(m.GetLiveUrl(), "live", 1);
                    }
                    if (m.HasPlayback())
                    {
                        _auga.SetSourcePrivilegeValue(m.GetLiveUrl(), "browse", 1);
                    }

                    try
                    {
                        _auga.SetCameraIDispatch(m.GetID(), m);
                        _auga.SetCameraIDispatch(m.GetLiveUrl(), m);
                    }
                    catch (Exception e)
                    {
                        Trace.TraceWarning("Failed to set IDispatch for speaker " +  
                            e.Message);
                    }
                }


                // The IDispatch registration below runs for every camera, even those without live
                // access, before the HasLive check.
                foreach ( ICamera c in _adapter.Cameras() )
                {
                    try
                    {
                        _auga.SetCameraIDispatch(c.GetID(), c);
                        _auga.SetCameraIDispatch(c.GetLiveUrl(), c);
                    }
                    catch (Exception e)
                    {
                        Trace.TraceWarning("Failed to set IDispatch for camera " +  
                            e.Message);
                    }

                    if (c.HasLive())
                    {

                        _auga.SetSourcePrivilegeValue(c.GetLiveUrl(), "live", 1);
                            
                        string liveurl = c.GetLiveUrl();
                        // PlaybackLimit is passed through unchanged as an integer value.
                        _auga.SetSourcePrivilegeValue(liveurl, "browselimit", c.PlaybackLimit());

                        // MoveNext on a fresh enumerator tests for at least one alert without
                        // counting the whole sequence.
                        if (c.Alerts().GetEnumerator().MoveNext() ) 
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "events", 1);
                        }

                        if (c.Relays().GetEnumerator().MoveNext()) 
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "outputs", 1);
                        }

                        foreach (IMicrophone mic in c.Mics())
                        {
                            // The first microphone that has live access wins. If the camera cannot
                            // do audio, none is recorded, even if its microphones are live.
                            if (mic.HasLive() && c.CanAudio() )
                            {
                                _auga.SetSourcePrivilegeValueString(
                                    liveurl,
                                    "cameramicrophone",
                                    mic.GetLiveUrl());
                                break; //only need one to pull audio
                            }
                        }

                        foreach (ISpeaker spk in c.Speakers())
                        {
                            if (spk.HasLive() && c.CanAudio() )
                            {
                                _auga.SetSourcePrivilegeValueString(
                                    liveurl,
                                    "cameraspeaker",
                                    spk.GetLiveUrl());
                                break; //only need one to pull audio
                            }
                        }



                        // Each pan/tilt/zoom mode needs both the hardware capability and the
                        // user's PTZ right; either one alone sets nothing.
                        if (c.HasPanTiltCenter() && c.CanPTZ() )
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "pantiltcenter", 1);
                        }

                        if (c.HasPanTiltDirect() && c.CanPTZ() )
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "pantiltdirect", 1);
                        }

                        if (c.HasPanTiltJoystick() && c.CanPTZ() )
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "pantiltjoystick", 1);
                        }

                        if (c.HasPanTiltRelative() && c.CanPTZ() )
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "pantiltrelative", 1);
                        }

                        if (c.HasPanTiltZoomBox() && c.CanPTZ() )
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "pantiltbox", 1);
                        }

                        if (c.HasZoomDirect() && c.CanPTZ() )
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "zoomdirect", 1);
                        }

                        if (c.HasMulticastEnabled())
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "multicastenabled", 1);
                        }

                        if (c.CanStartRecording())
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "startrecording", 1);
                        }

                        if (c.CanPTZ() )
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "ptz", 1);
                        }

                        if (c.CanPTZPresets() )
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "ptzpresets", 1);

                            // Presets are written as numbered pairs starting at 0. For example,
                            // two presets give ptzpreset_0_name, ptzpreset_0_guid,
                            // ptzpreset_1_name and ptzpreset_1_guid, then ptzpresetcount 2. With
                            // no presets, only ptzpresetcount 0 is written.
                            IEnumerable<IPTZPreset> presets = c.PTZPresets();
                            int count = 0;
                            foreach (IPTZPreset preset in presets)
                            {
                                _auga.SetSourcePrivilegeValueString(liveurl, "ptzpreset_" + count.ToString() + "_name", preset.GetDisplayName());
                                _auga.SetSourcePrivilegeValueString(liveurl, "ptzpreset_" + count.ToString() + "_guid", preset.GetID());
                                count++;
                            }

                            _auga.SetSourcePrivilegeValue(liveurl, "ptzpresetcount", count);
                        }


                        // These two export flags are set for every live camera, with no capability
                        // check, unlike the export flags that follow.
                        _auga.SetSourcePrivilegeValue(liveurl, "aviexport", 1);
                        _auga.SetSourcePrivilegeValue(liveurl, "jpegexport", 1);

                        if (c.CanExportFrames())
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "stillframeexport", 1);
                        }

                        if (c.CanExportVideo())
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "videoexport", 1);
                        }

                        if (c.CanExportBookmarks())
                        {
                            _auga.SetSourcePrivilegeValue(liveurl, "bookmarks", 1);
                        }


                        // Optional capability: only cameras that also implement IAgentVICamera,
                        // with a non-empty URL, get agentviliveurl.
                        IAgentVICamera avi = c as IAgentVICamera;
                        if (avi != null)
                        {
                            if (!String.IsNullOrEmpty(avi.GetAgentVIUrl()))
                            {
                                _auga.SetSourcePrivilegeValueString(liveurl, "agentviliveurl",
                                    avi.GetAgentVIUrl());
                            }
                        }

                        IImmerVisionCamera ivc = c as IImmerVisionCamera;
                        if (ivc != null)
                        {
                            if (ivc.HasImmerVisionEnabled())
                            {
                                _auga.SetSourcePrivilegeValue(liveurl, "immervisionenabled", 1);
                                _auga.SetSourcePrivilegeValue(liveurl, "immervisionorientation",
                                    ivc.GetImmerVisionLensOrientation());
                                _auga.SetSourcePrivilegeValue(liveurl, "immervisionlenstype",
                                    ivc.GetImmerVisionLensType());

                            }
                            else
                            {
                                // Writes an explicit 0 when the camera supports the interface but
                                // has the feature off, so the control sees it as disabled rather
                                // than unset.
                                _auga.SetSourcePrivilegeValue(liveurl, "immervisionenabled", 0);
                            }
                        }
                    }
                }

            }

            public void Update(bool check)
            {

            }

            /// <summary>
            /// Drops both references so this wrapper no longer holds the adapter or the control
            /// once the owner disposes.
            /// </summary>
            public void Close()
            {

                _adapter = null;
                _auga = null;
            }

            internal void SetCommandPort(int port)
            {
            }
        }


        /// <summary>
        /// Lock order is m_lock, then _guidToCamera. Any other code taking both must follow the
        /// same order to avoid deadlock. If SetPrivileges throws, the exception leaves this method
        /// after the cameras are already in the lookup, and the wrapper is not added.
        /// </summary>
        public void RegisterAdapter( INVRAdapter adapter )
        {
            lock (m_lock)
            {
                lock (_guidToCamera)
                {
                    foreach (ICamera c in adapter.Cameras())
                    {
                        if (!_guidToCamera.ContainsKey(c.GetID()))
                        {
                            _guidToCamera.Add(c.GetID(), c);
                        }
                    }
                }

                AdapterInterface aif = new AdapterInterface();
                if (aif.Init(adapter, _auga))
                {
                    _adapters.Add(aif);
                }
            }
        }


        /// <summary>
        /// Same effect as Dispose(); also suppresses the finalizer.
        /// </summary>
        public void Close()
        {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

		/// <summary>
		/// The finalizer path passes false, so it touches no managed objects such as the wrapper
		/// list, which may already have been finalized.
		/// </summary>
		~AugaAdapter()
		{
			Dispose(false);
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		private bool m_disposed = false;
		
		/// <summary>
		/// The m_disposed flag makes repeated calls no-ops. With disposing true, every wrapper is
		/// closed under the lock before the list is cleared, and _auga is dropped afterward.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if(m_disposed)
				return;
				
			if(disposing)
			{
				lock ( m_lock )
				{
                    foreach( AdapterInterface ai in _adapters )
                    {
                        ai.Close();
                    }
                    _adapters.Clear();
				}
                _auga = null;
			}
			
			m_disposed = true;
		}


    }
}
