/*
 * Builds a developer-only DEBUG menu whose entries each run one diagnostic action against the
 * running client: opening log and config files, forcing garbage collection or repaints, toggling
 * simulation flags in the shared configuration, and driving the media agent of the selected camera
 * tile. Most camera entries first locate the selected camera view model through
 * GetSelectedCameraGridObjectViewModel, switch it to archive mode, and replace its frame handler
 * with one of the logging callbacks so frames go to the log rather than to the display. A few
 * fields carry state between a click handler and the frame callbacks it wires up: the last GOP
 * request time, the frame counter for saving frames, and the I-frame timestamp, request flag and
 * agent used by the export test. Create must run first so the Click events are hooked to this
 * instance; every handler runs on the thread that raises the click.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.FileExport;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.MediaStream;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.ClientUI.Properties;
using SolneDor.ClientUI.ViewModels;
using SolneDor.ClientUI.ViewModels.MenuCommands;
using SolneDor.ConfigurationUI;
using SolneDor.Media;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;


namespace SolneDor.ClientUI
{
    /// <summary>
    /// Each call to Create builds a new MenuItem tree, but all of its handlers are methods of this
    /// one factory instance, so the fields below are shared by every menu produced from the same
    /// instance.
    /// </summary>
    public class DebugMenuFactory : IFactory<MenuItem>
    {
        /// <summary>
        /// The logger is keyed by the declaring type, found through reflection on the currently
        /// executing method, so log lines from this class carry its type rather than a hand-typed
        /// name.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the time passed to the most recent ReadGroupOfPictures call; each GOP handler
        /// overwrites it before logging and requesting, so no value survives between clicks in a
        /// useful way.
        /// </summary>
        long _tempGridObjectForRequestGopTime;
        /// <summary>
        /// Counts frames written by Save200FramesCallback; reset to 0 on each "Save 200 Frames"
        /// click and compared against 200 to stop saving.
        /// </summary>
        private int _frameCounter;
        /// <summary>
        /// First I-frame timestamp seen by MediaAgent_NewMediaFrameEvent3; it stays 0 until such a
        /// frame arrives and is not reset by any handler here, so a later export test starts from
        /// the timestamp captured earlier.
        /// </summary>
        private long _iFrameTimstamp;
        /// <summary>
        /// Makes sure the export test issues StartBuffered only once per run; cleared when the test
        /// starts and set by the first non-end-of-stream frame.
        /// </summary>
        private bool _startBufferedRequested;
        /// <summary>
        /// The separately created CameraAgent from the export test, kept so
        /// MediaAgent_NewMediaFrameEvent3 can call StartBuffered on the same agent that delivered
        /// the frame.
        /// </summary>
        private IMediaAgent _testMediaAgent;

        /// <summary>
        /// Assembles the menu in display order; each entry gets its own MenuItem and Click handler,
        /// and reusing the variable e is harmless because every item is added to the parent before
        /// e is reassigned.
        /// </summary>
        public MenuItem Create()
        {
            MenuItem debugMenuItem = new MenuItem { Header = "DEBUG" };

            MenuItem e = new MenuItem
            {
                Header = "Open client log file",
            };
            e.Click += MenuItemDebug_ShowClientLogfile;
            debugMenuItem.Items.Add(e);

            e = new MenuItem
            {
                Header = "Open client config file",
            };
            e.Click += MenuItemDebug_ShowClientConfigfile;
            debugMenuItem.Items.Add(e);

            e = new MenuItem
            {
                Header = "Force garbage collection",
            };
            e.Click += Debug_ForceGCCollect;
            debugMenuItem.Items.Add(e);

            e = new MenuItem
            {
                Header = "Show token",
            };
            e.Click += Debug_ShowToken;
            debugMenuItem.Items.Add(e);

            e = new MenuItem
            {
                Header = "Dump DirectShow Objects",
            };
            e.Click += Debug_DumpDirectshowObjects;
            debugMenuItem.Items.Add(e);

            e = new MenuItem
            {
                Header = "ForceRepaint",
            };
            e.Click += Debug_ForceRepaint;
            debugMenuItem.Items.Add(e);

            e = new MenuItem
            {
                Header = "Freeze UI Thread 5 sec",
            };
            e.Click += Debug_FreezeUIThread;
            debugMenuItem.Items.Add(e);

            // This parent item gets no Click handler; only its generated children, one per PTZ
            // pair below, do anything.
            e = new MenuItem
            {
                Header = "CenterPTZ",
            };
            debugMenuItem.Items.Add(e);

            // Thirteen (x, y) pairs within 0..100: the centre, the four corners, and the points at
            // 10/90 and 25/75 in each quadrant, used to check centring across the whole range.
            var ptzValues = new List<Tuple<int, int>>
            {
                new Tuple<int, int>(50, 50), new Tuple<int, int>(0, 0),
                new Tuple<int, int>(0, 100), new Tuple<int, int>(100, 0),
                new Tuple<int, int>(100, 100), new Tuple<int, int>(10, 10),
                new Tuple<int, int>(10, 90), new Tuple<int, int>(90, 10),
                new Tuple<int, int>(90, 90), new Tuple<int, int>(25, 25),
                new Tuple<int, int>(25, 75), new Tuple<int, int>(75, 25),
                new Tuple<int, int>(75, 75)
            };

            foreach (var value in ptzValues)
            {
                // Copying the tuple into locals declared inside the loop gives each lambda its own
                // x and y, so the "10 90" child centres on (10, 90) rather than on the last pair
                // of the list.
                int x = value.Item1;
                int y = value.Item2;
                MenuItem child = new MenuItem
                {
                    Header = $"{x} {y}"
                };
                child.Click += (object sender, RoutedEventArgs args) =>
                {
                    DebugCenterPTZ(x, y);
                };
                e.Items.Add(child);
            }

            e = new MenuItem
            {
                Header = "Misc debugging entry"
            };
            e.Click += MenuItemDebug_MiscDebuggingEntry;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Set SPC Area Status" };
            e.Click += MenuItemDebug_SPCStatus;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Rest all SPC Alarms" };
            e.Click += MenuItemDebug_SPCReset;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Camera Conversion" };
            e.Click += MenuItemDebug_CameraConversion;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Jordans Export Problem" };
            e.Click += MenuItemDebug_RequestGOP_For_Export;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request GOP now" };
            e.Click += MenuItemDebug_RequestGOPNow;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request GOP gap" };
            e.Click += MenuItemDebug_RequestGOP;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request GOP future" };
            e.Click += MenuItemDebug_RequestGOPFuture;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request GOP past" };
            e.Click += MenuItemDebug_RequestGOPPast;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request GOP productive" };
            e.Click += MenuItemDebug_RequestGOPProductive;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request GOP productiveEnd" };
            e.Click += MenuItemDebug_RequestGOPProductiveEnd;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request GOP failover" };
            e.Click += MenuItemDebug_RequestGOPFailover;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request GOP failoverEnd" };
            e.Click += MenuItemDebug_RequestGOPFailoverEnd;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request Packets One hour" };
            e.Click += MenuItemDebug_RequestPacketsOneHour;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request Audio Packets One hour" };
            e.Click += MenuItemDebug_RequestPacketsOneHourAudio;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request Previous Frame" };
            e.Click += MenuItemDebug_RequestPreviousFrame;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Request Next Frame" };
            e.Click += MenuItemDebug_RequestNextFrame;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Announce ArchiveOperation events" };
            e.Click += MenuItemDebug_AnnounceArchiveOperations;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Disconnect" };
            // The command is executed with a null parameter, so it must not rely on a command
            // argument.
            e.Click += (object obj, RoutedEventArgs args) => DisconnectCommand.Execute(null);
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Reinit With different Cam" };
            e.Click += MenuItemDebug_Reinit;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Enable 500ms Buffer in Businesslogic" };
            e.Click += MenuItemDebug_EnableBuffer;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Disable Buffer in Businesslogic" };
            e.Click += MenuItemDebug_DisableBuffer;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Prevent AutoScan In DeviceFinder" };
            e.Click += MenuItemDebug_PreventAutoScanInDeviceFinder;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Toggle missing header in RecognitionAgent" };
            e.Click += MenuItemDebug_ToggleMissingHeaderInRecognitionAgent;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Toggle NetworkLatency on RecognitionAgent.Header" };
            e.Click += MenuItemDebug_ToggleNetworkLatencyOnRecognitionAgentHeader;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Toggle NetworkLatency on requesting known LPRs from RecognitionAgent" };
            e.Click += MenuItemDebug_ToggleNetworkLatencyOnKnownLPRsFromRecognitionAgent;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Send Audio To DM" };
            e.Click += MenuItemDebug_SendAudioToDM;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Create LPR Event" };
            e.Click += MenuItemDebug_CreateLprEvent;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Save 200 Frames" };
            e.Click += MenuItemDebug_Save200Frames;
            debugMenuItem.Items.Add(e);

            e = new MenuItem { Header = "Set SelectedIndex to 1" };
            // The handler name describes the effect: it selects the second grid layer in the main
            // window.
            e.Click += SelectedIndexChange;
            debugMenuItem.Items.Add(e);

            return debugMenuItem;
        }

        /// <summary>
        /// Casts the main window view model to VmsWindowViewModel and sets the second surveillance
        /// grid layer as selected; it needs at least two layers, since index 1 is read without a
        /// bounds check.
        /// </summary>
        private void SelectedIndexChange(object o, RoutedEventArgs routedEventArgs)
        {
            var vm = (VmsWindowViewModel)ApplicationViewModel.ViewModel.MainWindow;
            vm.SurveillenceModeGridLayers.SelectedGridLayerViewModel = vm.SurveillenceModeGridLayers.GridLayerViewModels[1];
        }

        /// <summary>
        /// Opens the camera conversion window modelessly; the view model is built with a null
        /// argument and assigned as DataContext before Show so bindings resolve on first display.
        /// </summary>
        private void MenuItemDebug_CameraConversion(object sender, RoutedEventArgs e)
        {
            CameraConverterWindow cameraConverterWindow = new CameraConverterWindow();
            CameraConverterViewModel cameraConverterViewModel = new CameraConverterViewModel(null);
            cameraConverterWindow.DataContext = cameraConverterViewModel;
            cameraConverterWindow.Show();
        }

        /// <summary>
        /// Builds an LPR event from fixed sample values, stamped with the current time and given a
        /// lane name through the object initializer, and sends it through the recognition agent of
        /// the first installation returned by the manager.
        /// </summary>
        public void MenuItemDebug_CreateLprEvent(object sender, RoutedEventArgs e)
        {
            var lprEventData = new LPREventData(string.Empty, -1L, string.Empty, 999L, -1L, 12345L, "HD-GS 700H", "MyTestList", 23456L, TimeConversion.NowAsLong, "MyLPRModule", "MyLPRCamera", 50, false, -1,
                                    CountryCode.Germany) { LaneName = "MyLPRLaneName" };
            // Only the first installation ID is used; with no installations, indexing allIds[0]
            // fails and the handler does not catch it.
            var allIds = InstallationManager.GetInstance().GetInstallationIDs();
            var guid = allIds[0];
            var result = InstallationManager.GetInstance().GetInstallation(guid);
            var installation = result;
            {
                // TrySendLPREventData reports its outcome through its return value rather than by
                // throwing, so a failed send does not stop the handler.
                var lprResult = installation.RecognitionAgent.TrySendLPREventData(lprEventData);
            }
        }

        /// <summary>
        /// Sets a 500 timestamp-normalizer buffer on the selected camera's media agent; the
        /// null-conditional operator makes the click do nothing when no camera tile is selected.
        /// </summary>
        public void MenuItemDebug_EnableBuffer(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            viewmodel?.CameraGridObject.MediaAgent.ConfigureTimestampNormalizerBuffer(500);
        }

        /// <summary>
        /// Mirror of the enable entry: a buffer size of 0 is passed to switch the normalizer buffer
        /// off for the selected camera.
        /// </summary>
        public void MenuItemDebug_DisableBuffer(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            viewmodel?.CameraGridObject.MediaAgent.ConfigureTimestampNormalizerBuffer(0);
        }

        /// <summary>
        /// Each click flips the flag on the shared configuration object, so two clicks restore the
        /// original state; the menu shows no indication of the current value.
        /// </summary>
        public void MenuItemDebug_PreventAutoScanInDeviceFinder(object sender, RoutedEventArgs e)
        {
            var config = ConfigurationManager.Conf;
            config.PreventAutoScanInDeviceFinder = !config.PreventAutoScanInDeviceFinder;
        }

        /// <summary>
        /// Flips the simulated missing-header flag in the shared configuration; code reading
        /// ConfigurationManager.Conf sees the new value on its next read.
        /// </summary>
        public void MenuItemDebug_ToggleMissingHeaderInRecognitionAgent(object sender, RoutedEventArgs e)
        {
            var config = ConfigurationManager.Conf;
            config.SimulateMissingHeaderInRecognitionAgent = !config.SimulateMissingHeaderInRecognitionAgent;
        }

        /// <summary>
        /// Flips the flag that simulates network latency when the recognition agent's header is
        /// requested.
        /// </summary>
        public void MenuItemDebug_ToggleNetworkLatencyOnRecognitionAgentHeader(object sender, RoutedEventArgs e)
        {
            var config = ConfigurationManager.Conf;
            config.SimulateNetworkLatencyOnRecognitionAgentHeaderRequest = !config.SimulateNetworkLatencyOnRecognitionAgentHeaderRequest;
        }

        /// <summary>
        /// Flips the flag that simulates latency when known LPRs are requested from the recognition
        /// agent.
        /// </summary>
        public void MenuItemDebug_ToggleNetworkLatencyOnKnownLPRsFromRecognitionAgent(object sender, RoutedEventArgs e)
        {
            var config = ConfigurationManager.Conf;
            config.SimulateNetworkLatencyOnKnownLPRsFromRecognitionAgent = !config.SimulateNetworkLatencyOnKnownLPRsFromRecognitionAgent;
        }

        /// <summary>
        /// Searches for the selected camera tile: the main window is checked first, then every
        /// other open window, and within each window every grid-layer collection, layer and grid
        /// object in order, returning the first camera view model whose IsSelected is true.
        /// </summary>
        private CameraGridObjectViewModel GetSelectedCameraGridObjectViewModel()
        {
            // The main window is placed at the head of the list so a selection there wins over
            // selections in secondary windows.
            List<VmsWindowViewModel> viewModels = new List<VmsWindowViewModel>
            {
                (VmsWindowViewModel)ApplicationViewModel.ViewModel.MainWindow
            };

            viewModels.AddRange(ApplicationViewModel.ViewModel.Windows);

            foreach (var surveillenceMode in viewModels)
            {
                foreach (var gridLayer in surveillenceMode.GetGridLayersViewModels())
                {
                    foreach (var layer in gridLayer.GridLayerViewModels)
                    {
                        foreach (var gridObject in layer.GridObjects)
                        {
                            // The as-cast skips non-camera grid objects by yielding null instead
                            // of throwing.
                            CameraGridObjectViewModel viewmodel = gridObject as CameraGridObjectViewModel;

                            if (viewmodel != null && viewmodel.IsSelected)
                            {
                                return viewmodel;
                            }
                        }
                    }
                }
            }

            // Null means no camera tile is selected anywhere; callers check for it and most log
            // "no camera selected".
            return null;
        }

        /// <summary>
        /// Reads a WAV file from the relative path Tests, cuts its audio into fixed blocks, and
        /// streams them as G.711 µ-law talk-back audio to the selected camera, wrapped in
        /// StartTalking and StopTalking.
        /// </summary>
        public void MenuItemDebug_SendAudioToDM(object sender, RoutedEventArgs e)
        {
            try
            {
                // The path is relative, so it resolves against the process's current directory; a
                // missing file throws and ends in the catch below.
                byte[] durchsage = File.ReadAllBytes(@"Tests\Durchsage.wav");

                // The 44-byte header is skipped and the rest is sent in 320-byte blocks; for a
                // 1004-byte file the loop takes offsets 44 and 364, then stops at 684 because 684
                // + 320 is not less than 1004, giving two blocks.
                int headerlen = 44;
                int blockSize = 320;
                int startOffSet = headerlen;

                List<byte[]> dataList = new List<byte[]>();
                // The strict comparison keeps only whole blocks that end before the last byte; any
                // remaining tail shorter than or equal to one block is not sent.
                while (startOffSet + blockSize < durchsage.Length)
                {
                    byte[] d = new byte[blockSize];
                    Buffer.BlockCopy(durchsage, startOffSet, d, 0, blockSize);
                    startOffSet += blockSize;
                    dataList.Add(d);
                }

                // The file is read and split before the selection check, so a missing file is
                // logged even when no camera is selected.
                var viewmodel = GetSelectedCameraGridObjectViewModel();
                if (viewmodel != null)
                {
                    // StartTalking is followed by a 500 ms wait before the first block and another
                    // 500 ms after the last, then StopTalking; all sleeps block the thread that
                    // raised the click, so the UI freezes until sending ends.
                    viewmodel.CameraGridObject.MediaAgent.StartTalking(null);
                    Thread.Sleep(500);
                    foreach (var data in dataList)
                    {
                        viewmodel.CameraGridObject.MediaAgent.SendAudioData(data, MediaCodec.G711µLaw);
                        // A 20 ms pause between blocks paces the audio; sending N blocks therefore
                        // takes at least N × 20 ms plus the 1000 ms of fixed waits.
                        Thread.Sleep(20);
                    }
                    Thread.Sleep(500);
                    viewmodel.CameraGridObject.MediaAgent.StopTalking(null);
                }

            }
            catch (Exception ex)
            {
                // Errors are logged with message and stack trace instead of being rethrown, so a
                // failed send leaves the UI running.
                Log.Error("MenuItemDebug_SendAudioToDM", ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Steps the selected camera one frame backward from its current frame time and logs the
        /// frame instead of displaying it.
        /// </summary>
        public void MenuItemDebug_RequestPreviousFrame(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                // The stream is switched to archive mode before the frame read, since single-frame
                // stepping is an archive request.
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                // Detaching the tile's own frame handler and attaching the logging handler routes
                // the returned frame to the log; the handlers are not restored here, so the tile
                // stops rendering frames until it is reinitialised.
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                var requestTime = viewmodel.CameraGridObject.FrameTime;
                Log.Info($"{nameof(MenuItemDebug_RequestPreviousFrame)}", $"RequestPreviousFrame: {TimeConversion.LongToDateTimeStringWithMillisec(requestTime)}");
                // The last argument asks for one frame in the Prev direction relative to the time
                // read from FrameTime.
                viewmodel.CameraGridObject.MediaAgent.ReadFrame(GotoMode.Prev, requestTime, 1);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestPreviousFrame)}", "no camera selected");
        }

        /// <summary>
        /// Same flow as the previous-frame entry, but reading one frame in the Next direction from
        /// the current frame time.
        /// </summary>
        public void MenuItemDebug_RequestNextFrame(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                var requestTime = viewmodel.CameraGridObject.FrameTime;
                Log.Info($"{nameof(MenuItemDebug_RequestNextFrame)}", $"RequestNextFrame: {TimeConversion.LongToDateTimeStringWithMillisec(requestTime)}");
                viewmodel.CameraGridObject.MediaAgent.ReadFrame(GotoMode.Next, requestTime, 1);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestNextFrame)}", "no camera selected");
        }

        /// <summary>
        /// Requests a group of pictures from the archive at a fixed point in time, with the frames
        /// logged by MediaAgent_NewMediaFrameEvent instead of being drawn.
        /// </summary>
        public void MenuItemDebug_RequestGOP(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                // Playback speed is set to float.MaxValue so the archive delivers the requested
                // frames as fast as possible instead of in real time.
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                // This gives the archive time when the tile is in archive mode and the current
                // time otherwise, converted to the long time format.
                _tempGridObjectForRequestGopTime = viewmodel.IsArchiveMode ? viewmodel.Time : TimeConversion.DateTimeToLong(DateTime.Now);

                var tempval = 0;
                // The fixed timestamp assigned here replaces the value from the line above, so
                // this entry requests the same archive point on every click.
                _tempGridObjectForRequestGopTime = TimeConversion.DateTimeToLong(new DateTime(2017, 9, 25, 15, 18, 40));
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", $"ReadGroupOfPictures: {TimeConversion.LongToDateTimeStringWithMillisec(_tempGridObjectForRequestGopTime - tempval)}");
                // tempval is 0, so the time logged and the time requested are the stored request
                // time itself.
                viewmodel.CameraGridObject.MediaAgent.ReadGroupOfPictures(_tempGridObjectForRequestGopTime - tempval);

            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }

        /// <summary>
        /// Runs an export-style test on a new CameraAgent for the selected camera's entity: it
        /// requests a GOP shortly before the archive or current time, and
        /// MediaAgent_NewMediaFrameEvent3 then starts a buffered read from the first I-frame it
        /// sees.
        /// </summary>
        public void MenuItemDebug_RequestGOP_For_Export(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel == null)
            {
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
                return;
            }

            // A fresh agent with its own MediaStreamFactory and TCP and UDP demux managers is
            // built, so the test runs beside the tile's own media agent rather than replacing it.
            InstallationManager instMgr = InstallationManager.GetInstance();
            CameraAgent camAgent = new CameraAgent(viewmodel.CameraGridObject.Entity, new MediaStreamFactory(instMgr, new TcpDemuxManager(instMgr), new UDPDemuxManager()));
            // Init with archive mode must come before ReadGroupOfPictures so the agent is set up
            // for archive requests.
            camAgent.Init(StreamMode.Archive);

            if (camAgent != null)
            {
                // The agent is stored in the field before the request goes out, because the frame
                // callback uses _testMediaAgent to call StartBuffered.
                _testMediaAgent = camAgent;
                camAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent3;

                var requestTime = viewmodel.IsArchiveMode ? viewmodel.Time : TimeConversion.DateTimeToLong(DateTime.Now);
                // Clearing the flag before the request lets the callback issue exactly one
                // StartBuffered for this run.
                _startBufferedRequested = false;
                // The request time is moved back 10000 in the long time format, e.g. a request
                // time of 50000 becomes 40000.
                requestTime -= 10000;
                Log.Info(" ReadGroupOfPictures", $"ReadGroupOfPictures: {TimeConversion.LongToDateTimeStringWithMillisec(requestTime)}");
                camAgent.ReadGroupOfPictures(requestTime);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }

        /// <summary>
        /// Requests a GOP at the tile's archive time, or at the current time when the tile is not
        /// in archive mode, with frames logged rather than shown.
        /// </summary>
        public void MenuItemDebug_RequestGOPNow(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                _tempGridObjectForRequestGopTime = viewmodel.IsArchiveMode ? viewmodel.Time : TimeConversion.DateTimeToLong(DateTime.Now);

                var tempval = 0;
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", $"ReadGroupOfPictures: {TimeConversion.LongToDateTimeStringWithMillisec(_tempGridObjectForRequestGopTime - tempval)}");
                viewmodel.CameraGridObject.MediaAgent.ReadGroupOfPictures(_tempGridObjectForRequestGopTime - tempval);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }
        /// <summary>
        /// Requests a GOP at a fixed timestamp far ahead of recorded data, to observe how the
        /// archive answers a request for a time it cannot yet hold.
        /// </summary>
        public void MenuItemDebug_RequestGOPFuture(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                var tempval = 0;
                _tempGridObjectForRequestGopTime = TimeConversion.DateTimeToLong(new DateTime(2020, 9, 25, 13, 36, 0));
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", $"ReadGroupOfPictures: {TimeConversion.LongToDateTimeStringWithMillisec(_tempGridObjectForRequestGopTime - tempval)}");
                viewmodel.CameraGridObject.MediaAgent.ReadGroupOfPictures(_tempGridObjectForRequestGopTime - tempval);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }
        /// <summary>
        /// Requests a GOP at a fixed timestamp far before any recording, to observe the archive's
        /// reply for a time earlier than its data.
        /// </summary>
        public void MenuItemDebug_RequestGOPPast(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                var tempval = 0;
                _tempGridObjectForRequestGopTime = TimeConversion.DateTimeToLong(new DateTime(1980, 9, 25, 13, 36, 0));
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", $"ReadGroupOfPictures: {TimeConversion.LongToDateTimeStringWithMillisec(_tempGridObjectForRequestGopTime - tempval)}");
                viewmodel.CameraGridObject.MediaAgent.ReadGroupOfPictures(_tempGridObjectForRequestGopTime - tempval);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }
        /// <summary>
        /// Requests a GOP at a fixed timestamp four seconds after the one used by the "productive"
        /// entry, with the same archive-mode and logging setup.
        /// </summary>
        public void MenuItemDebug_RequestGOPProductiveEnd(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                var tempval = 0;
                _tempGridObjectForRequestGopTime = TimeConversion.DateTimeToLong(new DateTime(2017, 9, 25, 15, 18, 26));
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", $"ReadGroupOfPictures: {TimeConversion.LongToDateTimeStringWithMillisec(_tempGridObjectForRequestGopTime - tempval)}");
                viewmodel.CameraGridObject.MediaAgent.ReadGroupOfPictures(_tempGridObjectForRequestGopTime - tempval);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }
        /// <summary>
        /// Requests a GOP at a fixed timestamp; paired with the "productiveEnd" entry, which asks
        /// for a point four seconds later.
        /// </summary>
        public void MenuItemDebug_RequestGOPProductive(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                var tempval = 0;
                _tempGridObjectForRequestGopTime = TimeConversion.DateTimeToLong(new DateTime(2017, 9, 25, 15, 18, 22));
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", $"ReadGroupOfPictures: {TimeConversion.LongToDateTimeStringWithMillisec(_tempGridObjectForRequestGopTime - tempval)}");
                viewmodel.CameraGridObject.MediaAgent.ReadGroupOfPictures(_tempGridObjectForRequestGopTime - tempval);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }
        /// <summary>
        /// Requests a GOP at a fixed timestamp twenty seconds after the one used by the "gap"
        /// entry, with the same setup as the other GOP requests.
        /// </summary>
        public void MenuItemDebug_RequestGOPFailover(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                var tempval = 0;
                _tempGridObjectForRequestGopTime = TimeConversion.DateTimeToLong(new DateTime(2017, 9, 25, 15, 19, 00));
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", $"ReadGroupOfPictures: {TimeConversion.LongToDateTimeStringWithMillisec(_tempGridObjectForRequestGopTime - tempval)}");
                viewmodel.CameraGridObject.MediaAgent.ReadGroupOfPictures(_tempGridObjectForRequestGopTime - tempval);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }
        /// <summary>
        /// Requests a GOP at a fixed timestamp plus 20 in the long time format, placing the request
        /// just after that point.
        /// </summary>
        public void MenuItemDebug_RequestGOPFailoverEnd(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                var tempval = 0;
                _tempGridObjectForRequestGopTime = TimeConversion.DateTimeToLong(new DateTime(2017, 9, 25, 15, 35, 22)) + 20;
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", $"ReadGroupOfPictures: {TimeConversion.LongToDateTimeStringWithMillisec(_tempGridObjectForRequestGopTime - tempval)}");
                viewmodel.CameraGridObject.MediaAgent.ReadGroupOfPictures(_tempGridObjectForRequestGopTime - tempval);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }

        /// <summary>
        /// Starts a buffered archive read on the selected camera covering from 3600000 before now
        /// up to now, logging only the H.264 I-frames through MediaAgent_NewMediaFrameEvent2.
        /// </summary>
        public void MenuItemDebug_RequestPacketsOneHour(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent2;
                // The frame-type list is empty here, whereas the audio entry below passes a list
                // with FrameType.Audio; both compute now separately for the start and end, so the
                // two values can differ by the time between the two calls.
                viewmodel.CameraGridObject.MediaAgent.StartBuffered(new List<FrameType>(), -1, TimeConversion.DateTimeToLong(DateTime.Now) - 3600000, TimeConversion.DateTimeToLong(DateTime.Now), 8192);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }

        /// <summary>
        /// Same buffered one-hour read as the previous entry but restricted to audio frames, with
        /// every delivered frame logged through MediaAgent_NewMediaFrameEvent.
        /// </summary>
        public void MenuItemDebug_RequestPacketsOneHourAudio(object sender, RoutedEventArgs e)
        {
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= ((CameraGridObjectImpl)viewmodel.CameraGridObject).OnNewMediaFrameFromCamera;
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += MediaAgent_NewMediaFrameEvent;
                viewmodel.CameraGridObject.MediaAgent.StartBuffered(new List<FrameType> { FrameType.Audio }, -1, TimeConversion.DateTimeToLong(DateTime.Now) - 3600000, TimeConversion.DateTimeToLong(DateTime.Now), 8192);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }

        /// <summary>
        /// Starts capturing the next 200 video frames of the selected camera to disk; the tile
        /// keeps its normal frame handler, so display continues while frames are saved.
        /// </summary>
        public void MenuItemDebug_Save200Frames(object sender, RoutedEventArgs e)
        {
            _frameCounter = 0;
            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                // The callback is added beside the tile's own handler; clicking again resets the
                // counter to 0 and subscribes once more.
                viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent += Save200FramesCallback;
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }

        /// <summary>
        /// Saves video frames into the TestFrames folder until 200 have been written, then
        /// unsubscribes on the next video frame.
        /// </summary>
        private void Save200FramesCallback(MediaFrame obj)
        {
            // Audio and other non-video frames are ignored and do not count toward the 200.
            if (!obj.IsVideoFrame)
                return;
            // An MJPEG frame is skipped only when it would be the first saved frame; once the
            // counter is above 0, MJPEG frames are saved like any other video frame.
            if (_frameCounter == 0 && obj.FrameType == FrameType.MJpeg)
                return;
            if (_frameCounter < 200)
            {
                if (_frameCounter == 0)
                {
                    // The folder is created once, before the first frame is written;
                    // CreateDirectory does nothing if it already exists.
                    Directory.CreateDirectory("TestFrames");
                }
                // File names combine the codec and the counter, e.g. the eighth saved frame with
                // an H264 codec is written as TestFrames\H264_frame_7.
                obj.SafeOptimizedMediaFrame("TestFrames\\" + obj.MediaCodec + "_frame_" + _frameCounter);
                _frameCounter++;
            }
            else if (_frameCounter >= 200)
            {
                // The camera to detach from is looked up again by selection, so if the selection
                // changed since the capture started, the handler is removed from the newly
                // selected camera's agent instead.
                var viewmodel = GetSelectedCameraGridObjectViewModel();
                if (viewmodel != null)
                {
                    viewmodel.CameraGridObject.MediaAgent.NewMediaFrameEvent -= Save200FramesCallback;
                }
            }
        }

        /// <summary>
        /// Logs only H.264 I-frames with their timestamps, so a long buffered read shows where each
        /// keyframe falls without logging every frame.
        /// </summary>
        private void MediaAgent_NewMediaFrameEvent2(MediaFrame obj)
        {
            if (obj.FrameType == FrameType.H264I)
            {
                Log.Info($" {nameof(MediaAgent_NewMediaFrameEvent2)}", "New IfRame: " + TimeConversion.LongToDateTimeStringWithMillisec(obj.TimeStamp));
            }
        }

        /// <summary>
        /// Logging callback for the GOP and single-frame tests: an end-of-stream frame is reported
        /// as the end of the GOP together with its timestamp, every other frame with its type and
        /// timestamp.
        /// </summary>
        private void MediaAgent_NewMediaFrameEvent(MediaFrame obj)
        {
            if (obj.FrameType == FrameType.H264EndOfStream)
            {
                Log.Info($" {nameof(MediaAgent_NewMediaFrameEvent)}", "End of GOP, new GOP at: " + TimeConversion.LongToDateTimeStringWithMillisec(obj.TimeStamp));
            }
            else
            {
                Log.Info($" {nameof(MediaAgent_NewMediaFrameEvent)}", "New Frame: " + obj.FrameType + " timestamp: " + TimeConversion.LongToDateTimeStringWithMillisec(obj.TimeStamp));
            }
        }

        /// <summary>
        /// Frame callback for the export test: it records the first I-frame timestamp and, on the
        /// first non-end-of-stream frame, asks _testMediaAgent for a buffered read from that
        /// timestamp to 3000 later.
        /// </summary>
        private void MediaAgent_NewMediaFrameEvent3(MediaFrame obj)
        {
            if (obj.FrameType == FrameType.H264EndOfStream)
            {
                Log.Info($" {nameof(MediaAgent_NewMediaFrameEvent)}", "End of GOP, new GOP at: " + TimeConversion.LongToDateTimeStringWithMillisec(obj.TimeStamp));
            }
            else
            {
                // The timestamp is captured only while it is still 0, no buffered read has been
                // requested yet and the frame is an I-frame; e.g. an I-frame at 120000 sets
                // _iFrameTimstamp to 120000.
                if (_iFrameTimstamp == 0 && !_startBufferedRequested &&
                    obj.FrameType == FrameType.H264I)
                {
                    _iFrameTimstamp = obj.TimeStamp;
                }
                Log.Info($" {nameof(MediaAgent_NewMediaFrameEvent)}", "New Frame: " + obj.FrameType + " timestamp: " + TimeConversion.LongToDateTimeStringWithMillisec(obj.TimeStamp));
                // The flag makes this branch run once per test; with the I-frame at 120000 the
                // call asks for 120000 to 123000. If the first frame is not an I-frame, the range
                // starts from whatever _iFrameTimstamp held before.
                if (!_startBufferedRequested)
                {
                    _startBufferedRequested = true;
                    _testMediaAgent.StartBuffered(_iFrameTimstamp, _iFrameTimstamp + 3000, false);
                }

            }
        }

        /// <summary>
        /// Reinitialises the selected camera tile by calling Init on its implementation object,
        /// which resets the state the debug handlers above changed.
        /// </summary>
        public void MenuItemDebug_Reinit(object sender, RoutedEventArgs e)
        {
            var gridObject = GetSelectedCameraGridObjectViewModel();

            if (gridObject != null)
            {
                CameraGridObjectImpl impl;
                // Only a CameraGridObjectImpl exposes Init; other implementations are left
                // untouched without a log entry.
                if ((impl = gridObject.CameraGridObject as CameraGridObjectImpl) != null)
                {
                    impl.Init();
                }
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }

        /// <summary>
        /// Announces one archive-operation event for each camera entity in the main window's
        /// selected grid layer, then starts a buffered archive read on the selected camera.
        /// </summary>
        public void MenuItemDebug_AnnounceArchiveOperations(object sender, RoutedEventArgs e)
        {
            foreach (var gridObject in ((VmsWindowViewModel)ApplicationViewModel.ViewModel.MainWindow).GetGridLayersViewModel().SelectedGridLayerViewModel.GridObjects)
            {
                Guid installationID = gridObject.InstallationID;
                long gridObjectID = gridObject.EntityID;

                LightweightEntity le = InstallationManager.GetLightweightEntity(installationID, gridObjectID);
                // Objects whose entity is unknown or is not a camera or camera subtype are
                // skipped, so non-camera tiles produce no event.
                if (le == null || !le.IsEqualOrSubtypeOf(EntityType.CameraEntity))
                {
                    continue;
                }
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);

                // Each event gets a fresh ID from the installation and the current user's ID, name
                // and Active Directory name; MediaTime comes from GetGridObjectTime, which gives
                // -1 for tiles that are not camera view models.
                VideoSourceArchiveOperation vsao = new VideoSourceArchiveOperation()
                {
                    InstallationID = installationID,
                    EventID = InstallationManager.GetNextId(installationID),
                    Time = DateTime.Now,
                    CauseID = installation.AuthAgent.CurrentUserID,
                    SolneDorUser = installation.AuthAgent.GetCurrentUserName(),
                    SourceID = gridObjectID,
                    VideoSourceName = le.Name,
                    MediaTime = GetGridObjectTime(gridObject),
                    ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName()
                };

                // Announcing goes through the installation's event agent, so every event is raised
                // on the installation that owns its camera.
                installation.EventAgent.Announce(vsao);
            }

            var viewmodel = GetSelectedCameraGridObjectViewModel();
            if (viewmodel != null)
            {
                viewmodel.CameraGridObject.CameraStreamMode = StreamMode.Archive;
                // The agent is stopped before the buffered read so the new request does not
                // overlap a running stream.
                viewmodel.CameraGridObject.MediaAgent.Stop();
                viewmodel.CameraGridObject.MediaAgent.SetPlaybackSpeed(float.MaxValue);
                // The window runs from 300 × 1000 before now up to now, one twelfth of the 3600000
                // span used by the one-hour entries.
                viewmodel.CameraGridObject.MediaAgent.StartBuffered(new List<FrameType>(), -1, TimeConversion.DateTimeToLong(DateTime.Now) - 300 * 1000, TimeConversion.DateTimeToLong(DateTime.Now), 8192);
            }
            else
                Log.Info($"{nameof(MenuItemDebug_RequestGOP)}", "no camera selected");
        }

        /// <summary>
        /// Returns the tile's Time for camera view models and -1 for any other grid object, so
        /// callers get a number in both cases.
        /// </summary>
        private long GetGridObjectTime(GridObjectViewModel go)
        {
            CameraGridObjectViewModel view = go as CameraGridObjectViewModel;
            if (view == null)
            {
                return -1;
            }

            return view.Time;
        }

        /// <summary>
        /// Runs ten rounds of full collection and finalizer draining on a task, sleeping 10 ms
        /// between rounds, so the pause spans at least 100 ms while playback carries on.
        /// </summary>
        private void Debug_ForceGCCollect(object sender, RoutedEventArgs e)
        {
            // Move to background thread to emulate gcing during playback
            Task task = new Task(() =>
            {
                for (int i = 0; i < 10; ++i)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Thread.Sleep(10);
                }
            });
            // new Task does not run until Start is called; the task is not awaited, so the click
            // returns at once.
            task.Start();
        }

        /// <summary>
        /// Lets the user pick an installation that has a serialized token and shows that token in a
        /// dialog.
        /// </summary>
        private void Debug_ShowToken(object sender, RoutedEventArgs e)
        {
            var installationManager = InstallationManager.GetInstance();

            // The predicate offers only installations whose TokenProvider returns a non-null
            // serialized token.
            var installationID = InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, installationID1 => installationManager.GetInstallation(installationID1).TokenProvider.GetSerializedToken() != null);
            // Guid.Empty is treated as no choice, so nothing is shown.
            if (!installationID.Equals(Guid.Empty))
            {
                TokenViewModel tokenViewModel = new TokenViewModel(installationManager.GetInstallation(installationID));
                TokenView result = new TokenView() { DataContext = tokenViewModel };
                VmsDialogs.Show(result);
            }
        }

        private void Debug_DumpDirectshowObjects(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Sleeps 5000 ms on the thread raising the click, which for a WPF menu item is the UI
        /// thread, so the window stops responding for five seconds.
        /// </summary>
        private void Debug_FreezeUIThread(object sender, RoutedEventArgs e)
        {
            Thread.Sleep(5000);
        }

        /// <summary>
        /// Invalidates the whole client area of the main window through Win32, forcing a repaint
        /// outside WPF's own rendering.
        /// </summary>
        private void Debug_ForceRepaint(object sender, RoutedEventArgs e)
        {
            // WindowInteropHelper exposes the native window handle behind the WPF main window that
            // InvalidateRect needs.
            WindowInteropHelper mainWindowHandle =
                new WindowInteropHelper(DelegateUtils.MainWindow);
            // A zero rectangle pointer means the entire client area is invalidated, and true asks
            // for the background to be erased before painting.
            NativeMethods.InvalidateRect(
                                mainWindowHandle.Handle,
                                IntPtr.Zero,
                                true);
        }

        /// <summary>
        /// Process.Start with a file path opens the file in the application the shell associates
        /// with it; the path steps up one level from the default configuration folder into a
        /// sibling log folder.
        /// </summary>
        private void MenuItemDebug_ShowClientLogfile(object sender, RoutedEventArgs e)
        {
            Process.Start(Path.Combine(SolneDor.Base.Configuration.ConfigurationManager.GetDefaultFolderName(), @"..\log\client.log"));
        }

        private void MenuItemDebug_ShowClientConfigfile(object sender, RoutedEventArgs e)
        {
            // Opens client.conf.xml from the default configuration folder in its associated
            // application.
            Process.Start(Path.Combine(SolneDor.Base.Configuration.ConfigurationManager.GetDefaultFolderName(), "client.conf.xml"));
        }

        /// <summary>
        /// Centres PTZ on the camera in the first object of the first grid layer in the main
        /// window, not on the selected camera; at least one layer with one object must exist, and a
        /// non-camera object makes the call do nothing.
        /// </summary>
        private void DebugCenterPTZ(int x, int y)
        {
            var cameraGridObject = ((VmsWindowViewModel)ApplicationViewModel.ViewModel.MainWindow)
                                .SurveillenceModeGridLayers.GridLayerViewModels[0].GridObjects[0] as CameraGridObjectViewModel;

            if (cameraGridObject != null)
            {
                // x and y come from the submenu pairs, each between 0 and 100.
                cameraGridObject.CameraGridObject.MediaAgent.SetCenterPTZ(x, y);
            }
        }

        private void MenuItemDebug_MiscDebuggingEntry(object sender, RoutedEventArgs e)
        {
            //NOP
        }

        /// <summary>
        /// Toggles the status of the first SPC area entity and shows the old and new values with
        /// the returned error code.
        /// </summary>
        private void MenuItemDebug_SPCStatus(object sender, RoutedEventArgs e)
        {
            List<LightweightEntity> entities = InstallationManager.GetLightweightEntitiesByType(EntityType.SPCAreaEntity);
            // A null or empty list means no SPC areas exist; the user is told so and nothing is
            // changed.
            if (entities == null || entities.Count == 0)
            {
                VmsDialogs.ShowInfo("No spc area triggers found", string.Empty);
                return;
            }
            LightweightEntity area = entities[0];
            int oldState = area.Status;
            // Status 0 becomes 1 and any other value becomes 0, e.g. a status of 2 is set to 0.
            int state = oldState == 0 ? 1 : 0;
            Error err = SPCHelper.SetState(area.InstallationID, area.ID, state);
            // The dialog shows the area name, its formatted ID, the old and new state, and the
            // Error result as text, so a failed SetState is visible to the user.
            VmsDialogs.ShowInfo($"Set status of {area.Name} ({area.ID.FormatAsIDWithOriginalValue()}) from {oldState} to {state}", err.ToString());
        }

        /// <summary>
        /// Resets all alarms of the first SPC area entity and reports the result in a dialog,
        /// following the same lookup and empty check as the status toggle.
        /// </summary>
        private void MenuItemDebug_SPCReset(object sender, RoutedEventArgs e)
        {
            List<LightweightEntity> entities = InstallationManager.GetLightweightEntitiesByType(EntityType.SPCAreaEntity);
            if (entities == null || entities.Count == 0)
            {
                VmsDialogs.ShowInfo("No spc area triggers found", string.Empty);
                return;
            }
            LightweightEntity area = entities[0];
            Error err = SPCHelper.ResetAllAlarms(area.InstallationID, area.ID);
            VmsDialogs.ShowInfo($"Reset all alarms of {area.Name} ({area.ID.FormatAsIDWithOriginalValue()})", err.ToString());
        }

    }
}
