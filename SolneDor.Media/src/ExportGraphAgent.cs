/*
 * Builds and runs a DirectShow filter graph that writes exported video frames to a file, or to a
 * JPEG sequence for SecureJPEG. InitExportGraphControl sets things up in a fixed order: the
 * primary video chain first, then the encoder, multiplexer and file writer, then one image
 * handler, source, decoder and scaler chain per additional setup entry feeding the stream combine
 * filter, then optional audio, and finally rendering. During export, PushNewArchiveSample sends
 * each frame to the primary handler or to an additional handler by sequence, and waits for the
 * previous handler's buffer to drain when the sequence changes. _lastImagehandlerIndex records
 * which handler was used last. Static members list compressor devices and open their configuration
 * pages.
 */
using DirectShowLib;
using Microsoft.Win32;
using Lanratra.Media.Contract.Enums;
using SolneDor.Base;
using SolneDor.Base.Helpers;
using SolneDor.Media.FilterImport;
using SolneDor.Media.GridObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SolneDor.Media
{
    using System.Threading;

    /// <summary>
    /// Export variant of GraphAgent. Steps return ErrorCode.CORE_ERROR when nothing went wrong, and
    /// each chain of steps continues only while that value comes back.
    /// </summary>
    public class ExportGraphAgent : GraphAgent
    {
        /// <summary>
        /// These friendly names are compared case-insensitively with EncoderDevicelist values in
        /// GetEncoderlist. LANRATRA_ENCODER is also compared exactly with devname in
        /// AddDeviceToVideoPipeline.
        /// </summary>
        internal const string DV_ENCODER = "DV Video Encoder";
        internal const string XVID_ENCODER = "Xvid MPEG-4 Codec";
        internal const string MJPEG_COMPRESSOR = "MJPEG Compressor";
        internal const string CINEPAK = "Cinepak Codec by Radius";
        internal const string MICROSOFT_V1 = "Microsoft Video 1";
        internal const string LANRATRA_ENCODER = "Lanratra Encoder";
        private static readonly SolneDor.Base.ILogger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(ExportGraphAgent));        
        /// <summary>
        /// Last LastDeliveredTimestamp seen by InternalSampleCb. Used only to log a repeated
        /// timestamp.
        /// </summary>
        private long _timeStampCheck;
        /// <summary>
        /// Created by AddFileWriterToGraph, read back by GetFilenameFromFilewriter and released in
        /// ReleaseFilters.
        /// </summary>
        private IBaseFilter _myFileWriter;

        /// <summary>
        /// One handler per AdditionalVideoGraphSetupData entry. AdditionalImageHandlers[i] is the
        /// handler meant when _lastImagehandlerIndex is i + 1. Stays null when no additional setup
        /// data exists.
        /// </summary>
        internal ImageHandler[] AdditionalImageHandlers;

        /// <summary>
        /// Assigned in InitExportGraphControl. AddStreamCombineFilter, AddVideoDecoder, AddScaler,
        /// GetOutputResolution and AddImageHandler read it without a null check, so they rely on
        /// that assignment having happened.
        /// </summary>
        public ExportVideoSetupData ExportVideoSetupData;

        /// <summary>
        /// These arrays run parallel to AdditionalImageHandlers and share its length. Slot i holds
        /// channel i's source filter, decoder, current output pin and scaler.
        /// </summary>
        private IBaseFilter[] _myAdditionalGenericImageSourceFilters;
        private IBaseFilter[] _myAdditionalDecoders;
        /// <summary>
        /// Each slot is passed by ref through the add steps, so after every step it points at the
        /// newest output pin of that channel's chain.
        /// </summary>
        private IPin[] _myAdditionalVideoOutputPins;
        private CSIR_RTVC_ScaleFilter[] _myAdditionalVideoScalers;
        /// <summary>
        /// Created by AddStreamCombineFilterEx. Additional channel i is connected on index i + 1,
        /// while AddStreamCombineFilter connects the primary chain's pin.
        /// </summary>
        private IBaseFilter _streamCombineFilter;

        /// <summary>
        /// Only appears in the ReleaseFilters log line here.
        /// </summary>
        protected int MyVideoNumber;

        /// <summary>
        /// Either an AviMux or a VP8Mux, chosen by the export file name. Audio connects to it, an
        /// external soundtrack connects to its input index 1, and its output 0 feeds the file
        /// writer.
        /// </summary>
        private IBaseFilter _myMultiplexer;
        /// <summary>
        /// 0 means MyImageHandler, and n &gt; 0 means AdditionalImageHandlers[n - 1]. It starts at
        /// 0, so the primary handler counts as the last one used.
        /// </summary>
        private int _lastImagehandlerIndex;

        /// <summary>
        /// Friendly names that GetEncoderlist lets through, in the order they are listed.
        /// </summary>
        protected static readonly List<string> EncoderAllowlist = SetupAllowlist();

        /// <summary>
        /// Maps a display name to a DirectShow device name. It is built once when the type is
        /// initialised, so devices installed later do not appear.
        /// </summary>
        protected internal static Dictionary<string, string> EncoderDevicelist = SetupEncoderDevicelist();

        /// <summary>
        /// The order here sets the order of the list GetEncoderlist returns.
        /// </summary>
        protected static List<string> SetupAllowlist()
        {
            return new List<string>()
            {
                LANRATRA_ENCODER,
                MICROSOFT_V1,
                XVID_ENCODER,
                DV_ENCODER,
                MJPEG_COMPRESSOR,
                CINEPAK
            };
        }
        /// <summary>
        /// P/Invoke for the OLE function that opens a modal property sheet for a set of objects.
        /// DisplayPropertyPage passes exactly one filter and its page CLSIDs.
        /// </summary>
        [DllImport("oleaut32.dll")]
        public static extern int OleCreatePropertyFrame(
                    IntPtr hwndOwner,
                    int x,
                    int y,
                    [MarshalAs(UnmanagedType.LPWStr)] string lpszCaption,
                    int countObjects,
                    [MarshalAs(UnmanagedType.Interface)] ref object
                        pointerpointerUnk,
                    int countPages,
                    IntPtr longpointerPageClsID,
                    int lcid,
                    int doublewordReserved,
                    IntPtr lpvReserved);

        /// <summary>
        /// Prefers the filter's own property pages. Failing that, it opens the VfW compressor
        /// configuration dialog. If the filter offers neither interface, it does nothing. A failing
        /// HRESULT becomes an exception thrown to the caller.
        /// </summary>
        private static void DisplayPropertyPage(IBaseFilter dev, IntPtr windowHandle)
        {
            ISpecifyPropertyPages property = dev as ISpecifyPropertyPages;
            if (property == null)
            {
                var dialogs = dev as IAMVfwCompressDialogs;
                if (dialogs != null)
                {
                    DsError.ThrowExceptionForHR(dialogs.ShowDialog(VfwCompressDialogs.Config, IntPtr.Zero));
                }
                return;
            }

            // The filter name becomes the sheet caption. pGraph from this call holds a graph
            // reference, which is released at the end.
            DsError.ThrowExceptionForHR(dev.QueryFilterInfo(out FilterInfo filterInfo));

            // GetPages fills a CAUUID whose pElems array is allocated with CoTaskMem. It is freed
            // after the sheet closes.
            DsError.ThrowExceptionForHR(property.GetPages(out DsCAUUID caGuid));

            // The ref parameter needs a variable of type object, so the filter is copied into a
            // local first.
            object filterObject = dev;
            DsError.ThrowExceptionForHR(OleCreatePropertyFrame(
                                            windowHandle,
                                            0, 0,
                                            filterInfo.achName,
                                            1,
                                            ref filterObject,
                                            caGuid.cElems,
                                            caGuid.pElems,
                                            0, 0, IntPtr.Zero));

            Marshal.FreeCoTaskMem(caGuid.pElems);

            Marshal.ReleaseComObject(property);

            // pGraph is non-null only when the filter is already in a graph. Filters bound in
            // ShowCodecConfig are not added to one.
            if (filterInfo.pGraph != null)
            {
                Marshal.ReleaseComObject(filterInfo.pGraph);
            }
        }

        /// <summary>
        /// Returns every key, including the "(AMC) " entries from the legacy category. Unlike
        /// GetEncoderlist, nothing is filtered by the allowlist.
        /// </summary>
        public static List<string> GetEncoderDevicelist()
        {
            List<string> encoderDevicelist = new List<string>();
            foreach (var codec in EncoderDevicelist.Keys)
            {
                encoderDevicelist.Add(codec);
            }
            return encoderDevicelist;
        }

        /// <summary>
        /// Looks the display name up in EncoderDevicelist, then binds and shows every
        /// compressor-category device with that exact name. Names that came only from the legacy
        /// category are not searched in that category here. An unknown name opens nothing.
        /// </summary>
        public static void ShowCodecConfig(IntPtr hwnd, string friendlyname)
        {
            if (EncoderDevicelist.TryGetValue(friendlyname, out string internalName))
            {
                foreach (DsDevice dsD in DsDevice.GetDevicesOfCat(DirectShowLib.FilterCategory.VideoCompressorCategory))
                {
                    if (dsD.Name != null && dsD.Name.Equals(internalName))
                    {
                        Guid iidFilter = typeof(IBaseFilter).GUID;
                        // Binding the moniker creates a new filter instance just for showing its
                        // pages.
                        dsD.Mon.BindToObject(null, null, ref iidFilter, out object filterObject);

                        DisplayPropertyPage(filterObject as IBaseFilter, hwnd);
                    }
                }
            }
        }


        /// <summary>
        /// Makes two passes over the installed devices. Video compressors are listed under their
        /// own name, skipping names that contain "YUV" or "YV12". Legacy filters whose name
        /// contains "Encoder" are listed as "(AMC) " plus the name. A legacy device named "DV Video
        /// Encoder" becomes key "(AMC) DV Video Encoder", unless a compressor with that name was
        /// already added. The first device name seen wins, so every value in the dictionary is
        /// unique.
        /// </summary>
        protected static Dictionary<string, string> SetupEncoderDevicelist()
        {
            Dictionary<string, string> encoderDevicelist = new Dictionary<string, string>();

            foreach (DsDevice dev in DsDevice.GetDevicesOfCat(DirectShowLib.FilterCategory.VideoCompressorCategory))
            {
                if (dev != null && dev.Name != null)
                {
                    string name = dev.Name;
                    // Contains is an ordinal, case-sensitive match, so "yuv" in lower case is not
                    // skipped.
                    if (!dev.Name.Contains("YUV") && !dev.Name.Contains("YV12"))
                    {
                        // In this pass the key equals the value, so the two checks test the same
                        // thing.
                        if (!encoderDevicelist.ContainsKey(name) && !encoderDevicelist.ContainsValue(dev.Name))
                        {
                            encoderDevicelist.Add(name, dev.Name);
                        }
                    }
                }
            }

            foreach (DsDevice dev in DsDevice.GetDevicesOfCat(DirectShowLib.FilterCategory.LegacyAmFilterCategory))
            {
                // "Encoder" must appear with exactly this casing.
                if (dev != null && dev.Name != null && dev.Name.Contains("Encoder"))
                {
                    string name = "(AMC) "+dev.Name;
                    // ContainsValue keeps a device that was already listed as a compressor from
                    // appearing a second time under the "(AMC) " prefix.
                    if (!encoderDevicelist.ContainsKey(name) && !encoderDevicelist.ContainsValue(dev.Name))
                    {
                        encoderDevicelist.Add(name, dev.Name);
                    }
                }
            }
            return encoderDevicelist;
        }

        /// <summary>
        /// Starts the primary image handler, then audio, then the additional handlers in array
        /// order.
        /// </summary>
        public override void StartHandler()
        {
            MyImageHandler.StartHandler();
            if (MyAudioHandler != null)
            {
                MyAudioHandler.StartHandler();
            }

            if (AdditionalImageHandlers != null && AdditionalImageHandlers.Length > 0)
            {
                foreach (var handler in AdditionalImageHandlers)
                {
                    handler.StartHandler();
                }
            }
        }

        /// <summary>
        /// Stops the additional handlers before audio, then calls base.Stop. MyImageHandler is not
        /// stopped directly here.
        /// </summary>
        public override int Stop()
        {
            if (AdditionalImageHandlers != null && AdditionalImageHandlers.Length > 0)
            {
                foreach (var handler in AdditionalImageHandlers)
                {
                    handler.StopHandler();
                }
            }

            if (MyAudioHandler != null)
            {
                MyAudioHandler.StopHandler();
            }

            return base.Stop();
        }

        /// <summary>
        /// Only acts for AVI export with at least one additional setup entry. It creates the
        /// combine filter, then connects the current primary output pin to it. The pin is passed by
        /// ref so DSHelper can replace it with the combine filter's output. Otherwise it returns
        /// CORE_ERROR and the graph is left as it is.
        /// </summary>
        protected override ErrorCode AddStreamCombineFilter()
        {
            if (ExportVideoSetupData.ExportAviFile && ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData != null && ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData.Length > 0)
            {
                var errorCode = AddStreamCombineFilterEx();
                if (errorCode != ErrorCode.CORE_ERROR)
                {
                    return errorCode;
                }
                errorCode = DSHelper.ConnectFilters(FilterGraph, VideoOutputPinToBeRendered, _streamCombineFilter,
                                                        ref VideoOutputPinToBeRendered, "StreamCombineFilter");
                return errorCode;
            }
            return ErrorCode.CORE_ERROR;
        }

        /// <summary>
        /// Base filters are released first. Everything after that sits in one try block, so an
        /// exception stops the remaining releases and is only logged.
        /// </summary>
        internal override void ReleaseFilters()
        {
            base.ReleaseFilters();

            try
            {
                Log.Info("ReleaseFilters", "[Renderer.ExportGraph]ReleaseFilters done for " + VideoGraphSetupData.VideoCodec + " in Graph #" + MyVideoNumber);
                if (_myMultiplexer != null)
                {
                    Marshal.FinalReleaseComObject(_myMultiplexer);
                    _myMultiplexer = null;
                }

                if (_myFileWriter != null)
                {
                    Marshal.FinalReleaseComObject(_myFileWriter);
                    _myFileWriter = null;
                }

                ReleaseAdditionalImageHandlers();

                ReleaseAdditionalDecoders();

                ReleaseAdditionalVideoScalers();

                if (_streamCombineFilter != null)
                {
                    Marshal.FinalReleaseComObject(_streamCombineFilter);
                    _streamCombineFilter = null;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ReleaseFilters", "[Renderer.ExportGraphControl]ReleaseFilters,Error while ReleaseComObject myFilterGraph:" + ex);
            }
        }

        /// <summary>
        /// Each slot is nulled after its final release, so a repeated call skips it.
        /// </summary>
        private void ReleaseAdditionalVideoScalers()
        {
            if (_myAdditionalVideoScalers != null)
            {
                for (int index = 0; index < _myAdditionalVideoScalers.Length; index++)
                {
                    if (_myAdditionalVideoScalers[index] != null)
                    {
                        Marshal.FinalReleaseComObject(_myAdditionalVideoScalers[index]);
                        _myAdditionalVideoScalers[index] = null;
                    }
                }
            }
        }

        private void ReleaseAdditionalDecoders()
        {
            if (_myAdditionalDecoders != null)
            {
                for (int index = 0; index < _myAdditionalDecoders.Length; index++)
                {
                    if (_myAdditionalDecoders[index] != null)
                    {
                        Marshal.FinalReleaseComObject(_myAdditionalDecoders[index]);
                        _myAdditionalDecoders[index] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Each slot is cleared before Dispose, so the array no longer refers to a handler even if
        /// Dispose throws. Source filters are released after all handlers.
        /// </summary>
        private void ReleaseAdditionalImageHandlers()
        {
            if (AdditionalImageHandlers != null)
            {
                for (int index = 0; index < AdditionalImageHandlers.Length; index++)
                {
                    var handler = AdditionalImageHandlers[index];
                    AdditionalImageHandlers[index] = null;
                    if( handler != null )
                    {
                        handler.Dispose();
                    }
                }
            }

            if (_myAdditionalGenericImageSourceFilters != null)
            {
                for (int index = 0; index < _myAdditionalGenericImageSourceFilters.Length; index++)
                {
                    if (_myAdditionalGenericImageSourceFilters[index] != null)
                    {
                        Marshal.FinalReleaseComObject(_myAdditionalGenericImageSourceFilters[index]);
                        _myAdditionalGenericImageSourceFilters[index] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Without AVI export, every frame goes to the primary handler. With AVI export, a sequence
        /// change blocks this thread until the previous handler's buffer is empty. For example,
        /// with last = 0, a frame for AdditionalImageHandlers[1] waits on MyImageHandler, sets last
        /// to 2 and pushes. The next frame of that sequence pushes directly. A frame that goes back
        /// to the primary waits on AdditionalImageHandlers[1], then sets last to 0.
        /// </summary>
        protected override ErrorCode PushNewArchiveSample(MediaFrame newFrame, ImageEffectsFlags imageEffects)
        {
            if (ExportVideoSetupData.ExportAviFile)
            {
                if (MyImageHandler.VideoGraphSetupData.IsSameSequence(newFrame))
                {
                    //previous frame 0 => do nothing
                    if (_lastImagehandlerIndex != 0)
                    {
                        //Sperre für aktuellen Frame
                        newFrame.Continue = false;

                        //Buffer vom vorhergehenden ImageHandler ist nur leeren falls nicht für die übernächste Sequence benötigt
                        if (_lastImagehandlerIndex != -1)
                        {
                            // Polls every 100 ms with no timeout. The caller stays blocked as long
                            // as the handler still holds samples.
                            while (AdditionalImageHandlers[_lastImagehandlerIndex - 1].BufferedSamples > 0)
                            {
                                Thread.Sleep(100);
                            }
                        }
                    }
                    _lastImagehandlerIndex = 0;
                    return MyImageHandler.PushNewSample(newFrame, imageEffects);
                }

                // A frame that matches neither the primary nor any additional sequence is logged
                // and not pushed anywhere.
                var correctImageHandlerIndex = FindCorrectImageHandlerIndex(newFrame);
                if (correctImageHandlerIndex != -1)
                {
                    //Aktuelle Sequence != letzte Sequence, hole Exportframes aus dem Ringbuffer
                    if (_lastImagehandlerIndex != correctImageHandlerIndex + 1)
                    {
                        //Sperre für aktuellen Frame
                        newFrame.Continue = false;
                        // Must run before _lastImagehandlerIndex is overwritten, because it waits
                        // on the handler that index still names.
                        WaitForEmptyBuffer();
                    }
                    _lastImagehandlerIndex = correctImageHandlerIndex + 1;
                    return AdditionalImageHandlers[correctImageHandlerIndex].PushNewSample(newFrame, imageEffects);
                }

                Log.Error("PushNewArchiveSample", ("AVI Export: ImageHandler not found for this Frame, Frame ignored"));
                return ErrorCode.CORE_ERROR;
            }
            return MyImageHandler.PushNewSample(newFrame, imageEffects);
        }

        /// <summary>
        /// Waits on the handler named by the current _lastImagehandlerIndex, using the same 0 / n -
        /// 1 mapping as the rest of the class, in 100 ms sleeps.
        /// </summary>
        private void WaitForEmptyBuffer()
        {
            if (_lastImagehandlerIndex == 0)
            {
                //Aktuelle Sequence != letzte Sequence, aber die bisher verwendete, hole Exportframes aus dem Ringbuffer
                while (MyImageHandler.BufferedSamples > 0)
                {
                    Thread.Sleep(100);
                }
            }
            else
            {
                //Aktuelle Sequence != letzte Sequence, hole Exportframes aus dem Ringbuffer
                while (AdditionalImageHandlers[_lastImagehandlerIndex - 1].BufferedSamples > 0)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Scans in array order and returns the first match. If two setups match the same frame,
        /// the lower index wins. Returns -1 when nothing matches.
        /// </summary>
        private int FindCorrectImageHandlerIndex(MediaFrame newFrame)
        {
            var correctImageHandlerIndex = -1;
            for (int index = 0; index < AdditionalImageHandlers.Length; index++)
            {
                if (AdditionalImageHandlers[index].VideoGraphSetupData.IsSameSequence(newFrame))
                {
                    correctImageHandlerIndex = index;
                    break;
                }
            }
            return correctImageHandlerIndex;
        }

        /// <summary>
        /// Flushes whichever handler received the last frame, so the final frame ends up in the
        /// right stream. Does nothing when MyImageHandler is null.
        /// </summary>
        public override void PushLastVideoSample()
        {
            if (MyImageHandler != null)
            {
                // _lastImagehandlerIndex == 0 -> primärer ImageHandler
                // _lastImagehandlerIndex != 0 -> sekundärer ImageHandler
                if (_lastImagehandlerIndex == 0)
                {
                    MyImageHandler.PushLastVideoSample();
                }
                else
                {
                    AdditionalImageHandlers[_lastImagehandlerIndex - 1].PushLastVideoSample();
                }
            }
        }


        /// <summary>
        /// The order matters. The primary chain comes first. The encoder then consumes the primary
        /// output pin and creates the multiplexer that audio later connects to. The additional
        /// chains reuse the primary timestamp tracker and connect to the combine filter. The first
        /// failing step stores its code in MyErrorCode and returns it. An exception is only logged,
        /// and the current MyErrorCode is returned.
        /// </summary>
        public ErrorCode InitExportGraphControl(ExportVideoSetupData myGraphSetupData)
        {
        
            Log.Info("InitExportGraphControl", "ExportGraphEx: InitExportGraphControl called");
            try
            {
                if (myGraphSetupData.AudioGraphSetupData.AudioSource == MediaCodec.Unknown)
                {
                    myGraphSetupData.WithAudio = false;
                }
                ExportVideoSetupData = myGraphSetupData;
                var errorCode = InitVideoGraphInternal(myGraphSetupData.VideoGraphSetupData);
                if (errorCode < 0)
                {
                    MyErrorCode = errorCode;
                    return errorCode;
                }

                // Must be set before InitAdditionalVideoGraphImagehandlers, which gives this same
                // tracker object to every additional handler so all streams share one timeline.
                MyImageHandler.TimestampTracker = new TimeStampTracker(myGraphSetupData.FirstFrameTimeStamp);

                //Additional channel support for dual export
                errorCode = InitEncoder(myGraphSetupData);
                if (errorCode < 0)
                {
                    MyErrorCode = errorCode;
                    return errorCode;
                }

                errorCode = InitAdditionalVideoGraphImagehandlers();
                if (errorCode < 0)
                {
                    MyErrorCode = errorCode;
                    return errorCode;
                }

                if (ExportVideoSetupData.WithAudio && myGraphSetupData.AudioGraphSetupData.AudioSource != MediaCodec.Undefined)
                {
                    // Audio is added only after InitEncoder, because its output pin is connected
                    // to _myMultiplexer, which InitEncoder creates.
                    InitAudioGraphInternal(myGraphSetupData.AudioGraphSetupData);
                    ConnectFilters(_myMultiplexer, ref AudioOutputPinToBeRendered, 0);
                    //now we have the time stamps ok!!!
                    MyAudioHandler.TimestampTracker = new TimeStampTracker(myGraphSetupData.FirstFrameTimeStamp);
                    MyAudioHandler.AviExport = true;
                }
                // Any result other than CORE_ERROR is stored and returned. On success, the method
                // falls through to return MyErrorCode.
                errorCode = RenderVideoGraph();
                if (errorCode != ErrorCode.CORE_ERROR)
                {
                    MyErrorCode = errorCode;
                    return errorCode;
                }
            }
            catch (Exception ex)
            {
                Log.Error("InitExportGraphControl", "[Renderer.VideoGraphControl]Error in InitGraphControl" + ex);
            }

            return MyErrorCode;
        }

        /// <summary>
        /// Sizes the parallel arrays to the number of setup entries. For each channel it builds
        /// handler, source filter, decoder and scaler, then connects to the combine filter. The
        /// first failing step returns its code. Partly built slots stay in the arrays for
        /// ReleaseFilters. When there are no additional setups, nothing is built and MyErrorCode is
        /// returned.
        /// </summary>
        protected ErrorCode InitAdditionalVideoGraphImagehandlers()
        {
            try
            {
                if (ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData != null)
                {
                    // Nur wenn die Multiple Channel verwendet werden
                    AdditionalImageHandlers = new ImageHandler[ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData.Length];
                    _myAdditionalGenericImageSourceFilters = new IBaseFilter[ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData.Length];
                    _myAdditionalDecoders = new IBaseFilter[ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData.Length];
                    _myAdditionalVideoOutputPins = new IPin[ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData.Length];
                    _myAdditionalVideoScalers = new CSIR_RTVC_ScaleFilter[ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData.Length];

                    for (int index = 0; index < ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData.Length; index++)
                    {
                        // The setup element and the handler slot are passed by ref straight into
                        // the arrays, so AddImageHandler fills the slot in place.
                        AddImageHandler(ref ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData[index], out AdditionalImageHandlers[index]);
                        // AddImageHandler gives null for codecs without an export handler. That
                        // case fails the whole initialisation with the add-filter error.
                        if (AdditionalImageHandlers[index] == null)
                        {
                            Log.Error("InitAdditionalVideoGraphImagehandlers", "[Renderer.VideoGraphControl]No ImageHandler for codec " + ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData[index].VideoCodec);
                            MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_ERROR_ADD_FILTER_TO_PIPELINE;
                            return MyErrorCode;
                        }
                        // Sharing the primary tracker means timestamps from every channel are
                        // tracked in one sequence.
                        AdditionalImageHandlers[index].TimestampTracker = MyImageHandler.TimestampTracker;
                        // Add ImageSource Filter
                        var errorCode = AddGenericImageSourceFilterToGraph(ref _myAdditionalGenericImageSourceFilters[index], ref _myAdditionalVideoOutputPins[index], ref AdditionalImageHandlers[index],
                                                       ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData[index].SampleWidth, ExportVideoSetupData.VideoGraphSetupData.AdditionalVideoGraphSetupData[index].SampleHeight);
                        if (errorCode != ErrorCode.CORE_ERROR)
                        {
                            return errorCode;
                        }

                        // Add Decoder
                        errorCode = AddVideoDecoder(ref _myAdditionalDecoders[index], ref _myAdditionalGenericImageSourceFilters[index],
                                                    ref _myAdditionalVideoOutputPins[index], AdditionalImageHandlers[index]);
                        if (errorCode != ErrorCode.CORE_ERROR)
                        {
                            return errorCode;
                        }

                        // Add Scaler
                        errorCode = AddScaler(ref _myAdditionalVideoScalers[index], ref _myAdditionalVideoOutputPins[index]);
                        if (errorCode != ErrorCode.CORE_ERROR)
                        {
                            return errorCode;
                        }

                        // Add StreamCombineFilter
                        errorCode = ConnectFilters(_streamCombineFilter, ref _myAdditionalVideoOutputPins[index], index + 1);
                        if (errorCode != ErrorCode.CORE_ERROR)
                        {
                            return errorCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("InitAdditionalVideoGraphImagehandlers", "[Renderer.VideoGraphControl]Error in InitGraphControlInternal" + ex);
            }
            return MyErrorCode;
        }

        /// <summary>
        /// SecureJPEG adds no encoder, multiplexer or file writer. It routes video to a null
        /// renderer and sets the static ImageProcessorApplicator JPEG settings. For example,
        /// "clip.jpg" gives JpegFilename "clip". The ".jpg" test is ordinal and case-sensitive, so
        /// "clip.JPG" leaves JpegFilename unchanged. Otherwise the encoder is added, then the
        /// multiplexer and writer, stopping at the first failure.
        /// </summary>
        private ErrorCode InitEncoder(ExportVideoSetupData myGraphSetupData)
        {
            ErrorCode errorCode = ErrorCode.CORE_ERROR;
            if (myGraphSetupData.ExportFormat == ExportFormat.SecureJPEG)
            {
                VideoGraphSetupData.VideoDestination = VideoDestination.NullRenderer;
                var jpegfilename = myGraphSetupData.ExportFilename;

                ImageProcessorApplicator.JpegSequenceFPS = myGraphSetupData.ExportFps;

                if (jpegfilename.EndsWith(".jpg", StringComparison.Ordinal))
                {
                    ImageProcessorApplicator.JpegFilename = jpegfilename.Substring(0, jpegfilename.Length - 4);
                }
            }
            else
            {
                errorCode = AddVideoEncoder(myGraphSetupData.Encoder);
                if (errorCode != ErrorCode.CORE_ERROR)
                {
                    MyErrorCode = errorCode;
                    return errorCode;
                }

                errorCode = AddFileWriterAndMultiplexer();
                if (errorCode != ErrorCode.CORE_ERROR)
                {
                    MyErrorCode = errorCode;
                    return errorCode;
                }    
            }
            return errorCode;
        }

        /// <summary>
        /// For AVI export with AviEncoder.NoEncoder, outside SecureJPEG, no decoder is added. The
        /// source filter's output goes on as it is. In every other case the base decoder is used.
        /// </summary>
        protected override ErrorCode AddVideoDecoder(ref IBaseFilter videoDecoder, ref IBaseFilter sourceFilter, ref IPin videoOutputPin, ImageHandler imageHandler)
        {
            //wegen SJPG-Export
            if (ExportVideoSetupData.ExportAviFile && ExportVideoSetupData.Encoder == AviEncoder.NoEncoder && ExportVideoSetupData.ExportFormat != ExportFormat.SecureJPEG)
            {
                return ErrorCode.CORE_ERROR;
            }

            return base.AddVideoDecoder(ref videoDecoder, ref sourceFilter, ref videoOutputPin, imageHandler);
        }

        /// <summary>
        /// For AviEncoder.Xvid it first writes that encoder's registry settings. Each block has its
        /// own try, so a failure is logged and the next block still runs. The enum's ToDescription
        /// text is then looked up in EncoderDevicelist. An encoder that is not listed returns
        /// CORE_ERROR without adding any filter.
        /// </summary>
        public ErrorCode AddVideoEncoder(AviEncoder encoderName)
        {
            if (encoderName == AviEncoder.Xvid)
            {
                try
                {
                    // Writes display_status = 0 as a DWORD for both the current user and the
                    // .DEFAULT user.
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\Xvid", "display_status", 0, RegistryValueKind.DWord);
                    Registry.SetValue(@"HKEY_USERS\.DEFAULT\Software\GNU\Xvid", "display_status", 0, RegistryValueKind.DWord);

                }
                catch (Exception ex)
                {
                    Log.Error("AddVideoEncoder", "Error while trying to disable status display for Xvid" + ex);
                }

                try
                {
                    // Disable CPU Optimization for Xvid
                    // Set cpu_flags in the registry to -2147483648 (Binary: 10000000 00000000 00000000 00000000; sign bit one)
                    var value = Registry.GetValue(@"HKEY_CURRENT_USER\Software\GNU\Xvid", "cpu_flags", -1);
                    // If the key is missing, Registry.GetValue returns null and this unboxing cast
                    // throws, which the catch logs. The value is written only when it differs, so
                    // repeated exports do not rewrite it.
                    if ((int)value != (int.MinValue))
                    {
                        value = (int.MinValue);
                        Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\Xvid", "cpu_flags", value, RegistryValueKind.DWord);
                        Registry.SetValue(@"HKEY_USERS\.DEFAULT\Software\GNU\Xvid", "cpu_flags", value, RegistryValueKind.DWord);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("AddVideoEncoder", "Error while trying to disable CPU Optimization for Xvid" + ex);
                }

                try
                {
                    // The null-conditional chain yields null when any subkey is missing, and then
                    // the copy is skipped. Otherwise every value under the current user's key is
                    // copied to .DEFAULT with its original kind.
                    string[] valuenames = Registry.CurrentUser.OpenSubKey("Software")?.OpenSubKey("GNU")?.OpenSubKey("Xvid")?.GetValueNames();
                    if (valuenames != null)
                    {
                        foreach (var s in valuenames)
                        {
                            var valuekind = Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("GNU").OpenSubKey("Xvid").GetValueKind(s);
                            var valueo = Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("GNU").OpenSubKey("Xvid").GetValue(s);
                            Registry.SetValue(@"HKEY_USERS\.DEFAULT\Software\GNU\Xvid", s, valueo, valuekind);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("AddVideoEncoder", "Error while trying to copy Xvid Config to .DEFAULT User Registry" + ex);
                }
            }

            if (EncoderDevicelist.TryGetValue(encoderName.ToDescription(), out string encoderStringName))
            {
                // The filter name is the enum name followed by "(@SolneDor GraphControl)".
                MyErrorCode = AddDeviceToVideoPipeline(encoderStringName, encoderName + "(@SolneDor GraphControl)");
                return MyErrorCode;
            }
            return ErrorCode.CORE_ERROR;
        }

        /// <summary>
        /// Returns 0 in both paths and releases the sample itself. An empty sample only has its
        /// media time cleared. Otherwise it compares the shared tracker's LastDeliveredTimestamp
        /// with the value from the previous call. If they are equal, it logs a debug line with that
        /// time and its milliseconds. The sample's own times are not read.
        /// </summary>
        protected override int InternalSampleCb(IMediaSample sample)
        {
            long length = sample.GetActualDataLength();
            if (length == 0)
            {
                sample.SetMediaTime(0, 0);
                Marshal.ReleaseComObject(sample);
                return 0;
            }
            if (_timeStampCheck == MyImageHandler.TimestampTracker.LastDeliveredTimestamp)
            {
                Log.Debug("ISampleGrabberCB.SampleCB", "Double Timestamp in Avi-Generation:" +
                          SolneDor.Base.TimeConversion.LongToDateTime(_timeStampCheck) + ":" +
                          SolneDor.Base.TimeConversion.LongToDateTime(_timeStampCheck).Millisecond +
                          VideoGraphSetupData.LogString);
            }

            _timeStampCheck = MyImageHandler.TimestampTracker.LastDeliveredTimestamp;
            Marshal.ReleaseComObject(sample);
            return 0;
        }

        /// <summary>
        /// Walks the allowlist in order and adds each key whose device name matches
        /// case-insensitively. Because the values in EncoderDevicelist are unique, each allowed
        /// name contributes at most one key, so the list has at most six entries. A legacy-only "DV
        /// Video Encoder" appears as "(AMC) DV Video Encoder".
        /// </summary>
        public static List<string> GetEncoderlist()
        {
            var encoderlist= new List<string>();

            foreach (var allowEncoder in EncoderAllowlist)
            {
                encoderlist.AddRange(EncoderDevicelist.Keys.Where(devencoder => allowEncoder.ToLowerInvariant() == EncoderDevicelist[devencoder].ToLowerInvariant()));
            }

            return encoderlist;
        }

        /// <summary>
        /// Same as the three-argument overload, with the filter handle discarded.
        /// </summary>
        public ErrorCode AddDeviceToVideoPipeline(string devname, string filterName)
        {
            IBaseFilter? xyz;
            return AddDeviceToVideoPipeline(devname, filterName, out xyz);
        }
        
        /// <summary>
        /// Looks for an exact, case-sensitive name match, first among video compressors, then among
        /// legacy filters. If neither has it, the result is AVIENCODERNOTFOUND. For
        /// LANRATRA_ENCODER the moniker is not bound and filterhandle stays null. Any exception
        /// sets the add-filter error code and returns it.
        /// </summary>
        public ErrorCode AddDeviceToVideoPipeline(string devname, string filterName, out IBaseFilter? filterhandle)
        {
            filterhandle = null;
            //Windows 10 kann nicht mehr DVC XDV Datenträger erstellen -> Rekursion in der Enumeration
            var ourCompressor = DsDevice
                                    .GetDevicesOfCat(DirectShowLib.FilterCategory.VideoCompressorCategory)
                                    .Where(device => device?.Name != null)
                                    .FirstOrDefault(device => device.Name == devname) ??
                                DsDevice
                                    .GetDevicesOfCat(DirectShowLib.FilterCategory.LegacyAmFilterCategory)
                                    .Where(device => device?.Name != null)
                                    .FirstOrDefault(device => device.Name == devname);

            if (ourCompressor == null)
            {
                MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_AVIENCODERNOTFOUND;
                return MyErrorCode;
            }

            try
            {
                // The Lanratra encoder is added through its own graph method, not by binding the
                // moniker.
                return devname == LANRATRA_ENCODER
                    ? AddSolneDorEncoderToGraph()
                    : AddEncoderByName(filterName, out filterhandle, ourCompressor);
            }
            catch (Exception ex)
            {
                MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_ERROR_ADD_FILTER_TO_PIPELINE;
                Log.Error("AddDeviceToVideoPipeline", "[Renderer.VideoGraphControl]Error Adding Filter to Pipeline, make sure it is installed on your system" + ex);
            }

            return MyErrorCode;
        }

        /// <summary>
        /// Binds the moniker to a new filter instance. If ExportVideoSetupData.ConfigWindow is set,
        /// it first shows the configuration page, and any error there is ignored. It then adds the
        /// filter to the graph and connects the current video pin into it.
        /// VideoOutputPinToBeRendered is passed by ref and moves on to the encoder's side.
        /// </summary>
        private ErrorCode AddEncoderByName(string filterName, out IBaseFilter? filterhandle, DsDevice ourCompressor)
        {
            Guid iid = typeof(IBaseFilter).GUID;
            object filterObject;
            ourCompressor.Mon.BindToObject(null, null, ref iid, out filterObject);
            filterhandle = filterObject as IBaseFilter;

            try
            {
                if (ExportVideoSetupData.ConfigWindow != IntPtr.Zero)
                {
                    DisplayPropertyPage(filterhandle, ExportVideoSetupData.ConfigWindow);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            var resultAdd = FilterGraph.AddFilter(filterhandle, filterName);
            DSHelper.CheckForError(resultAdd,
                "AddFilterToVideoPipeline,Error Adding Filter to FilterGraph");
            if (resultAdd < 0)
            {
                MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_AVIENCODERNOTFOUND;
                return MyErrorCode;
            }
            ConnectFilters(filterhandle, ref VideoOutputPinToBeRendered, 0);
            // A null sync source runs the encoder without a reference clock.
            filterhandle.SetSyncSource(null);
            return ErrorCode.CORE_ERROR;
        }

        /// <summary>
        /// The multiplexer must already be in the graph, because its output 0 is connected to the
        /// writer's input 0. On success MyErrorCode is returned unchanged. Any exception sets the
        /// file-writer error.
        /// </summary>
        private ErrorCode AddFileWriterToGraph(string filename)
        {
            try
            {
                _myFileWriter = (IBaseFilter)Activator.CreateInstance(typeof(FileWriter));
                var filterName = "File Writer(@SolneDor GraphControl)";
                int resultAdd = FilterGraph.AddFilter(_myFileWriter, filterName);
                DSHelper.CheckForError(resultAdd,
                    "AddFileWriterToGraph,Error Adding File writer Filter to FilterGraph");
                if (resultAdd < 0)
                {
                    MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_AVIENCODERNOTFOUND;
                    return MyErrorCode;
                }

                IFileSinkFilter filesink = (IFileSinkFilter)_myFileWriter;
                // A null media type lets the writer pick its own.
                filesink.SetFileName(filename, null);
                var inpinfw = DsFindPin.ByDirection(_myFileWriter, PinDirection.Input, 0);
                var outpinavimux = DsFindPin.ByDirection(_myMultiplexer, PinDirection.Output, 0);
                FilterGraph.Connect(outpinavimux, inpinfw);
            }
            catch (Exception ex)
            {
                MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_ERROR_AVIFILEWRITER;
                Log.Error("AddFileWriterToGraph", "[Renderer.ExportGraphControl] Error Filewriter,make sure it is installed on your system" + ex);
            }

            return MyErrorCode;
        }

        /// <summary>
        /// Creates the AVI multiplexer, adds it to the graph, then configures its master stream,
        /// index and interleaving in SetMaster.
        /// </summary>
        private ErrorCode AddAviMultiplexerToGraph()
        {
            try
            {
                _myMultiplexer = (IBaseFilter)Activator.CreateInstance(typeof(AviMux));

                var filterName = "Avi Multiplexer(@SolneDor GraphControl)";

                int resultAdd = FilterGraph.AddFilter(_myMultiplexer, filterName);
                DSHelper.CheckForError(resultAdd,
                    "Add MultiplexerToGraph,Error Adding Filter to FilterGraph");
                if (resultAdd < 0)
                {
                    MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_AVIENCODERNOTFOUND;
                    return MyErrorCode;
                }
                SetMaster();
            }
            catch (Exception ex)
            {
                MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_ERROR_AVIFILEWRITER;
                Log.Error("AddAviMultiplexerToGraph", "[Renderer.VideoGraphControl]Error Adding MP4 Multiplexer,make sure it is installed on your system" + ex);
            }
            return MyErrorCode;
        }

        /// <summary>
        /// Opens the file with the graph's default source filter. Its first output pin is connected
        /// to the multiplexer's input pin at index 1. Requires _myMultiplexer to exist.
        /// </summary>
        public ErrorCode AddExternalSoundToGraph(string filename)
        {
            try
            {
                if (FilterGraph.AddSourceFilter(filename, "Sample-Sound " + filename, out IBaseFilter soundFilter) < 0)
                {
                    MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_AVIENCODERNOTFOUND;
                    return MyErrorCode;
                }

                var inpin = DsFindPin.ByDirection(soundFilter, PinDirection.Output, 0);

                var outpin = DsFindPin.ByDirection(_myMultiplexer, PinDirection.Input, 1);

                FilterGraph.Connect(inpin,outpin);

                Marshal.ReleaseComObject(outpin);
                Marshal.ReleaseComObject(inpin);
            }
            catch (Exception ex)
            {
                MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_ERROR_AVIFILEWRITER;
                Log.Error("AddExternalSoundToGraph", "[Renderer.VideoGraphControl]Error AddExternalSoundToGraph, make sure it is installed on your system" + ex);
            }
            return MyErrorCode;
        }

        /// <summary>
        /// With ScaleExport the output size is NewWidth by NewHeight. Otherwise the base resolution
        /// is used.
        /// </summary>
        protected override CameraResolution GetOutputResolution()
        {
            if (!ExportVideoSetupData.ScaleExport)
            {
                return base.GetOutputResolution();
            }

            return new CameraResolution(ExportVideoSetupData.NewWidth, ExportVideoSetupData.NewHeight);
        }

        /// <summary>
        /// Adds a scaler only for AVI export with ScaleExport and an encoder, then records the
        /// target size in ImageProcessorApplicator. In all other cases it returns CORE_ERROR and
        /// leaves the pin untouched.
        /// </summary>
        protected override ErrorCode AddScaler(ref CSIR_RTVC_ScaleFilter scalerFilter, ref IPin videoOutputPin)
        {
            if (ExportVideoSetupData.ExportAviFile && ExportVideoSetupData.ScaleExport && ExportVideoSetupData.Encoder != AviEncoder.NoEncoder)
            {
                var errorCode = VideoScaling.AddScaler(ref scalerFilter, ref videoOutputPin, new CameraResolution(ExportVideoSetupData.NewWidth, ExportVideoSetupData.NewHeight), FilterGraph);
                if (errorCode < 0)
                {
                    MyErrorCode = errorCode;
                    return errorCode;
                }
                ImageProcessorApplicator.TargetWidth = ExportVideoSetupData.NewWidth;
                ImageProcessorApplicator.TargetHeight = ExportVideoSetupData.NewHeight;
                return errorCode;
            }
            return (ErrorCode.CORE_ERROR);
        }

        /// <summary>
        /// Creates the combine filter instance and adds it to the graph under the name "Stream
        /// Combine Filter".
        /// </summary>
        public ErrorCode AddStreamCombineFilterEx()
        {
            ErrorCode ret = ErrorCode.CORE_ERROR;
            try
            {
                _streamCombineFilter = (IBaseFilter)Activator.CreateInstance(typeof(SolneDorStreamCombineFilter));
                var resultAdd = FilterGraph.AddFilter(_streamCombineFilter, "Stream Combine Filter");
                DSHelper.CheckForError(resultAdd, "AddFilterToVideoPipeline,Error Adding Stream Combine Filter to FilterGraph");
                if (resultAdd < 0)
                {
                    return MyErrorCode;
                }
            }
            catch (Exception ex)
            {
                MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_ERROR_ADD_FILTER_TO_PIPELINE;
                Log.Error("AddStreamCombineFilterEx", "Error Adding Stream Combine Filter to Graph, make sure it is installed on your system" + ex);
            }
            return ret;
        }

        /// <summary>
        /// A name that ends in "webm" gets the VP8 multiplexer, and any other name gets the AVI
        /// multiplexer. The test ignores case and has no dot, so "clip.WEBM" and "mywebm" both
        /// match. The writer is added after the multiplexer, and then the optional soundtrack. An
        /// exception returns the export-control file-writer error.
        /// </summary>
        private ErrorCode AddFileWriterAndMultiplexer()
        {
            try
            {
                if (ExportVideoSetupData.ExportFilename.EndsWith(@"webm", true, null))
                {
                    MyErrorCode = AddVp8MultiplexerToGraph();
                    if (MyErrorCode != ErrorCode.CORE_ERROR)
                    {
                        return MyErrorCode;
                    }
                    MyErrorCode = AddFileWriterToGraph(ExportVideoSetupData.ExportFilename);
                    if (MyErrorCode != ErrorCode.CORE_ERROR)
                    {
                        return MyErrorCode;
                    }
                }
                else
                {
                    MyErrorCode = AddAviMultiplexerToGraph();
                    if (MyErrorCode != ErrorCode.CORE_ERROR)
                    {
                        return MyErrorCode;
                    }
                    MyErrorCode = AddFileWriterToGraph(ExportVideoSetupData.ExportFilename);
                    if (MyErrorCode != ErrorCode.CORE_ERROR)
                    {
                        return MyErrorCode;
                    }
                }

                if (ExportVideoSetupData.Soundtrack != null)
                {
                    MyErrorCode = AddExternalSoundToGraph(ExportVideoSetupData.Soundtrack);
                    if (MyErrorCode != ErrorCode.CORE_ERROR)
                    {
                        return MyErrorCode;
                    }
                }

                //Überprüfung ob der akutelle Filename noch stimmt
                string currentFilename = GetFilenameFromFilewriter();
                // The writer can report a different file name from the one requested. In that case
                // the actual name is logged and copied into ExportVideoSetupData.ExportFilename.
                // An empty result, meaning there is no writer or no file sink, leaves the name
                // alone.
                if (!currentFilename.Equals(ExportVideoSetupData.ExportFilename) && currentFilename != "")
                {
                    Log.Error("AddFileWriterAndMultiplexer", (@"AviExportDS: Filename changed by direct show!"));
                    Log.Error("AddFileWriterAndMultiplexer", (@"AviExportDS Old filename:" + ExportVideoSetupData.ExportFilename));
                    Log.Error("AddFileWriterAndMultiplexer", (@"AviExportDS New filename:" + currentFilename));
                    ExportVideoSetupData.ExportFilename = currentFilename;
                }
            }
            catch (Exception ex)
            {
                Log.Error("AddFileWriterAndMultiplexer", @"Error while adding File Writer and Multiplexer for AVI Export:" + ex.Message + ex.StackTrace);
                return ErrorCode.CORE_ERROR_EXPORTCONTROL_FILEWRITER;
            }
            return MyErrorCode;
        }

        /// <summary>
        /// Same steps as AddAviMultiplexerToGraph but with VP8Mux. SetMaster is not called, so no
        /// AVI master stream or interleaving is set.
        /// </summary>
        private ErrorCode AddVp8MultiplexerToGraph()
        {
            try
            {
                _myMultiplexer = (IBaseFilter)Activator.CreateInstance(typeof(VP8Mux));

                var filterName = "VP8 Multiplexer(@SolneDor GraphControl)";

                int resultAdd = FilterGraph.AddFilter(_myMultiplexer, filterName);
                DSHelper.CheckForError(resultAdd,
                    "Add VP8MultiplexerToGraph,Error Adding Filter to FilterGraph");
                if (resultAdd < 0)
                {
                    MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_AVIENCODERNOTFOUND;
                    return MyErrorCode;
                }
            }
            catch (Exception ex)
            {
                MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_ERROR_AVIFILEWRITER;
                Log.Error("AddVP8MultiplexerToGraph", "[Renderer.VideoGraphControl]Error Adding VP8 Multiplexer,make sure it is installed on your system" + ex);
            }
            return MyErrorCode;
        }

        /// <summary>
        /// Returns "" when there is no writer or it is not a file sink. Otherwise it returns the
        /// writer's current file name.
        /// </summary>
        private string GetFilenameFromFilewriter()
        {
            if (_myFileWriter == null)
            {
                return "";
            }
            IFileSinkFilter filesink = _myFileWriter as IFileSinkFilter;

            if (filesink == null)
            {
                return "";
            }
            filesink.GetCurFile(out string filename, null);
            return filename;
        }

        /// <summary>
        /// For AVI export, H.264 gets a dedicated handler and the codecs in
        /// IsDefaultImageHandlerUsed get ExportImageHandler. Any other codec gets a null handler,
        /// which AddImageHandler callers must check.
        /// </summary>
        protected override void AddImageHandler(ref VideoGraphSetupData videoGraphSetupData, out ImageHandler imageHandler)
        {
            // Outside AVI export, the base class chooses the handler.
            if (!ExportVideoSetupData.ExportAviFile)
            {
                base.AddImageHandler(ref videoGraphSetupData, out imageHandler);
            }
            else switch (videoGraphSetupData.VideoCodec)
                {
                    case var codec when codec.Equals(MediaCodec.H264):
                        imageHandler = new ExportImageHandlerH264(videoGraphSetupData, this);
                        break;
                    default:
                        if (IsDefaultImageHandlerUsed(videoGraphSetupData.VideoCodec))
                        {
                            imageHandler = new ExportImageHandler(videoGraphSetupData, this);
                        }
                        else
                        {
                            imageHandler = null!;
                        }
                        break;
                }
        }

        /// <summary>
        /// True for exactly six codecs. H264 is handled separately by its own case.
        /// </summary>
        private bool IsDefaultImageHandlerUsed(MediaCodec usedCodec)
        {
            return usedCodec == MediaCodec.MJPEG ||
                   usedCodec == MediaCodec.MPEG4 ||
                   usedCodec == MediaCodec.H263 ||
                   usedCodec == MediaCodec.H265 ||
                   usedCodec == MediaCodec.H263VCS ||
                   usedCodec == MediaCodec.MxPEG;
        }

        /// <summary>
        /// Called right after the AVI multiplexer is added. SetMasterStream(-1) leaves no stream as
        /// master. The compatibility index makes the writer also write an AVI 1.0 style index.
        /// InterleavingMode.None writes streams without interleaving. A failing call only sets
        /// MyErrorCode, and the remaining settings are still applied.
        /// </summary>
        private void SetMaster()
        {
            if (_myMultiplexer is IConfigAviMux aviMux)
            {
                var result = aviMux.SetMasterStream(-1);
                DSHelper.CheckForError(result, "RenderGraph,Setting Master Stream");
                if (result < 0)
                {
                    MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_AVIENCODERNOTFOUND;
                }
                aviMux.SetOutputCompatibilityIndex(true);
            }
            if (_myMultiplexer is IConfigInterleaving conf)
            {
                var mode = InterleavingMode.None;
                var result = conf.put_Mode(mode);
                DSHelper.CheckForError(result, "RenderGraph,Setting Stream Interleaving");
                if (result < 0)
                {
                    MyErrorCode = ErrorCode.CORE_ERROR_EXPORTGRAPHCONTROL_AVIENCODERNOTFOUND;
                }
            }
        }

        /// <summary>
        /// SecureJPEG export always uses the canvas grabber, and export in the original streaming
        /// format never does. Otherwise the video setup decides. The JPEG check is made first, so
        /// it wins when both flags are set.
        /// </summary>
        public override bool UseCanvasSampleGrabber
        {
            get
            {
                if (IsJPEGExport())
                {
                    return true;
                }

                if (IsExportInOriginalStreamingFormat())
                {
                   return false;
                }

                return VideoGraphSetupData.UseCanvasSampleGrabber;
            }
        }

        /// <summary>
        /// False when the export setup has not been assigned yet.
        /// </summary>
        private bool IsExportInOriginalStreamingFormat()
        {
            return ExportVideoSetupData!=null && ExportVideoSetupData .IsExportInOriginalStreamingFormat ;
        }

        /// <summary>
        /// False when the export setup has not been assigned yet.
        /// </summary>
        private bool IsJPEGExport()
        {
            return ExportVideoSetupData != null && ExportVideoSetupData.ExportFormat == ExportFormat.SecureJPEG;
        }
    }
}
