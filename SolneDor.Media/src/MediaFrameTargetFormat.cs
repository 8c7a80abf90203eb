using SolneDor.Base;

namespace SolneDor.Media
{
    /// <summary>
    /// Dieses StructModel gibt an, welches Format ein zurückgeliefertes <see cref="M:CameraGridObject_RequestArchiveFrame"/>  haben soll.
    /// </summary>
    public struct MediaFrameTargetFormat
    {
        /// <summary>
        /// Gibt an, ob die Formatierung für dieses TargetFormat eingeschaltet ist.
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// Gibt an, in welchem Format die Bitmap (raw, jpg, bmp, etc.) (siehe <see cref="Base.FrameType"/>)  zurückgeliefert werden soll.
        /// </summary>
        public FrameType TargetFormatFrameType;

        /// <summary>
        /// A struct that defines a format that a requested frame should have.
        /// </summary>
        public MediaFrameTargetFormat(FrameType frametype)
        {
            // Only Bitmap, Mjpeg and ByteArray enable conversion. Other types still get a codec
            // mapped below but stay disabled.
            Enabled = true;

            if (frametype != FrameType.Bitmap &&
                frametype != FrameType.Mjpeg &&
                frametype != FrameType.ByteArray)
            {
                Enabled = false;
            }

            TargetFormatFrameType = frametype;
            switch (TargetFormatFrameType)
            {
                case FrameType.Mjpeg:
                    TargetFormatMediaCodec = MediaCodec.MJPEG;
                    break;
                case FrameType.Bitmap:
                    TargetFormatMediaCodec = MediaCodec.RGB24;
                    break;
                case FrameType.ByteArray:
                    TargetFormatMediaCodec = MediaCodec.RGB24;
                    break;
                case FrameType.YPlane_MonoChrom_Raw:
                    TargetFormatMediaCodec = MediaCodec.YOnly;
                    break;
                case FrameType.YUV_Raw:
                    TargetFormatMediaCodec = MediaCodec.YUV;
                    break;
                default:
                    TargetFormatMediaCodec = MediaCodec.Undefined;
                    break;
            }

            // A width or height of -1 means not set. The default quality of 75000 is used unless a
            // constructor overrides it.
            Width = -1;
            Height = -1;
            Resize = false;
            Quality = 75000;

            TargetFrameRate = -1;
            OriginalFormat = false;
        }

        /// <summary>
        /// A struct that defines a format and a resize option that a requested frame should have.
        /// </summary>
        public MediaFrameTargetFormat(FrameType frametype, int width, int quality = 75000) : this(frametype)
        {
            // Height stays -1 here, so only the width is given and the height is left to the side
            // that does the scaling.
            Width = width;
            Height = -1;
            Resize = true;
            Quality = quality;
        }


        /// <summary>
        /// A struct that defines a format and a resize option that a requested frame should have.
        /// </summary>
        public MediaFrameTargetFormat(FrameType frametype, int width, int height, int quality = 75000)
            : this(frametype, width, quality)
        {
            Height = height;
        }

        /// <summary>
        /// Used only for OriginalFrameTargetFormat. It chains to NoStream, so Enabled is false and
        /// the codec is Undefined, and it sets Quality to -1.
        /// </summary>
        private MediaFrameTargetFormat(bool originalFormat)
            : this(FrameType.NoStream)
        {
            Width = -1;
            Height = -1;
            Resize = false;
            Quality = -1;

            TargetFrameRate = -1;
            OriginalFormat = originalFormat;
        }

        /// <summary>
        /// Gibt an, in welchem Format die Daten per <see cref="M:Lanratra.Media.Contract.IArchiveCameraGridObject.RequestArchiveFrame(Lanratra.Media.Contract.GotoMode,System.Int64)"/>
        /// an den Aufrufenden zurückgeliefert werden sollen.
        /// </summary>
        public MediaCodec TargetFormatMediaCodec;

        /// <summary>
        /// Gibt die Breite des Videos an, welches zurückgegeben werden soll.
        /// </summary>
        public int Width;

        /// <summary>
        /// Gibt die Höhe des Videos an, welches zurückgegeben werden soll.
        /// </summary>
        public int Height;

        /// <summary>
        /// Gibt die Qualität der Bildkompression an. Im Prinzip wird hier nur die Qualität für jpegs angegeben.
        /// </summary>
        public int Quality;

        /// <summary>
        /// Gibt an, ob das Bild sampled werden soll.
        /// </summary>
        public bool Resize;

        /// <summary>
        /// Gibt die Framerate an in der gesampled werden soll. Bsp.: "5" würde bedeutet, dass jeder 5. Frame zurückgeliefert werden würde.
        /// </summary>
        public long TargetFrameRate;

        /// <summary>
        /// Gibt an, dass das Bild im Original-Kameraformat (also so, wie der Recorder diese auch zurückliefert würde) zurückgegeben werden soll.
        /// </summary>
        public bool OriginalFormat;

        /// <summary>
        /// Eine TargetFormat-Instanz, die einen nicht erfüllbaren Wert bekommt, bspw für angeforderte Frames, die nicht im Archiv vorhanden sind (bspw. am Ende eines Archivs).
        /// </summary>
        public static MediaFrameTargetFormat NoSpecificTargetFormat;

        /// <summary>
        /// Eine Instanz mit der ein Frame als JPEG angefordert (und auch zurückgegeben) wird.
        /// </summary>
        public static MediaFrameTargetFormat JpegTargetFormat = new MediaFrameTargetFormat(FrameType.Mjpeg);

        /// <summary>
        /// Eine Instanz mit demder ein Frame in Byte Array format angefordert (und auch zurückgegeben) wird.
        /// </summary>
        public static MediaFrameTargetFormat ByteArrayTargetFormat = new MediaFrameTargetFormat(FrameType.ByteArray);

        /// <summary>
        /// Eine Instanz mit demder ein Frame in RGB Bitmap format angefordert (und auch zurückgegeben) wird.
        /// </summary>
        public static MediaFrameTargetFormat BitmapImageTargetFormat = new MediaFrameTargetFormat(FrameType.Bitmap);

        /// <summary>
        /// Eine Instanz, die einen Frame im Raw-YUV-Mono-Chrom-Format anfordert (also mono/gray - wie eine normale Bitmap, speziell bei Color-JPEG-Frame-Quellen, die unabhängige Farb- und Helligkeitsspektren haben).
        /// </summary>
        public static MediaFrameTargetFormat YPlaneTargetFormat = new MediaFrameTargetFormat(FrameType.YPlane_MonoChrom_Raw);

        /// <summary>
        /// Eine Instanz, die einen Frame in nicht spezifizierten Originalformat anfordert.
        /// </summary>
        public static MediaFrameTargetFormat OriginalFrameTargetFormat = new MediaFrameTargetFormat(true);
    }
}
