/*
 * Carries the settings for one export run as public fields: the nested video and audio graph
 * setup, the target file, the encoder and format, and the timecode, scaling and frame-rate
 * options. The constructor creates both nested setup objects, so they are not null on a fresh
 * instance. Only the MXG format counts as an export in the original streaming format.
 */
using System;
using Lanratra.Media.Contract.Enums;

namespace SolneDor.Media
{
    public class ExportVideoSetupData
    {
        public VideoGraphSetupData VideoGraphSetupData;
        public AudioGraphSetupData AudioGraphSetupData;
        public string ExportFilename;
        public string Soundtrack;
        public AviEncoder Encoder;
        public ExportFormat ExportFormat;
        public string CamName;
        public bool WithAudio;
        public bool DrawTimeCode;
        public bool OnlyIFrames;
        public bool ScaleExport;
        public int NewHeight;
        public int NewWidth;
        public IntPtr ConfigWindow;
        public bool ExportAviFile;

        public long FirstFrameTimeStamp;
        public int ExportFps;
        public bool ZipFile;
        public string ContainerFormat;

        /// <summary>A native export (mxg) keeps the frames as the camera streamed them, without decoding and encoding.</summary>
        public bool IsExportInOriginalStreamingFormat => ExportFormat == ExportFormat.MXG;

        public ExportVideoSetupData()
        {
            VideoGraphSetupData = new VideoGraphSetupData();
            AudioGraphSetupData = new AudioGraphSetupData();
        }
    }
}
