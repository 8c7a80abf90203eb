/*
 * Burns a timestamp, with the camera name below it, into the lower-left corner of each BGR frame.
 * ProcessImage converts the byte buffer to a Bitmap, draws both lines through a GraphicsWrapper
 * and writes the pixels back, replacing the buffer when its size does not match height times
 * stride. Font and line height scale with frame height and are recomputed only when that height
 * changes. Each line is drawn eight times in the shadow brush at one-pixel offsets before the main
 * brush draws on top, which gives the text an outline.
 */
using System;
using System.Drawing;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;

namespace SolneDor.Media.ImageProcessor
{
    public class DrawTimeCodeImageProcessor : IImageProcessor
    {
        private const double FONT_SIZE_FACTOR = 0.03;   // factor of video height
        private const double LINE_SPACE_FACTOR = 1.4;   // factor of fonts height
        private const int SHADOW_SIZE = 1;              // shadow size of font
        private const int NUMBER_OF_LINES = 2;          // two lines if camera naming is present

        private int _fontSize = 20;                     // default font size
        private int _lineSize;                          // y-shift for camera naming
        /// <summary>
        /// -1 never equals a real height, so the first frame always computes Font, which stays null
        /// until then.
        /// </summary>
        private int _currentVideoHeight = -1;           // if the incoming frame has a changed video height, we have to update the font and line size

        public Padding GetPaddingForFrame(IUniqueSequence currentExportSequence, int width, int height,
            DateTime frameTime)
        {
            return new Padding();
        }

        public bool ApplyOnCanvas
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The defaults are black text with a white outline; the protected constructor replaces
        /// both.
        /// </summary>
        protected Brush Brush { get; } = new SolidBrush(Color.Black);
        protected Brush BrushShadow { get; } = new SolidBrush(Color.White);
        protected string DateTimeFormat { get; }
        protected Font Font { get; private set; }

        /// <summary>
        /// The quoted hyphens are literal, giving year-month-day followed by 24-hour time with
        /// milliseconds.
        /// </summary>
        public DrawTimeCodeImageProcessor(string dateTimeFormat = @"yyyy'-'MM'-'dd HH:mm:ss.fff")
        {
            DateTimeFormat = dateTimeFormat;
        }

        /// <summary>
        /// Chains to the public constructor for the format, then overrides the default brushes;
        /// getter-only properties can still be assigned in a constructor.
        /// </summary>
        protected DrawTimeCodeImageProcessor(string dateTimeFormat, Brush brush, Brush brushShadow) : this(dateTimeFormat)
        {
            Brush = brush;
            BrushShadow = brushShadow;
        }

        /// <summary>
        /// buffer is passed by ref because it may be swapped for a new array of the right size.
        /// </summary>
        public void ProcessImage(IUniqueSequence currentExportSequence, ref byte[] buffer, int length, int videoWidth, int videoHeight,
            int videoStride, DateTime frameTime)
        {
            if (_currentVideoHeight != videoHeight)
            {
                UpdateFontAndLineSize(videoHeight);
                _currentVideoHeight = videoHeight;
            }

            Bitmap img = ImageProcessing.ConvertBgrbyteArrayToImage(buffer, false, videoWidth, videoHeight);

            using (var g = System.Drawing.Graphics.FromImage(img))
            {
                var time = frameTime.ToString(DateTimeFormat);
                Rectangle rect = DetermineRectangle(videoWidth, videoHeight);
                var graphics = new GraphicsWrapper(g);
                // A null sequence, camera or name all become "n/a", so DrawTimestamp skips the
                // camera line only for an empty or whitespace name.
                var cameraName = currentExportSequence?.Camera?.CameraName ?? "n/a";
                DrawTimestamp(graphics, cameraName, time, rect);
            }

            //Check if the incoming buffer has the wrong size (compared to the given videoStride)
            if ( buffer== null || buffer.Length!= (videoHeight*videoStride))
            {
                // For example, a stride of 5760 and a height of 1080 give a 6,220,800-byte array,
                // which the caller receives through ref.
                buffer = new byte[videoHeight*videoStride];
            }

            ImageProcessing.ConvertBitmapToBgrByteArray(img, ref buffer);
            img.Dispose();
        }

        /// <summary>
        /// Example: a height of 1080 gives 32.4, which becomes a 32 px font, and 32 times 1.4 is
        /// 44.8, which becomes a 45 px line step. Convert.ToInt32 rounds to the nearest value, with
        /// ties to even, rather than truncating.
        /// </summary>
        private void UpdateFontAndLineSize(int videoHeight)
        {
            // update font
            _fontSize = Convert.ToInt32(videoHeight * FONT_SIZE_FACTOR);
            Font = new Font(FontFamily.GenericMonospace, _fontSize, FontStyle.Bold, GraphicsUnit.Pixel);
            // update line size
            _lineSize = Convert.ToInt32(_fontSize * LINE_SPACE_FACTOR);
        }

        /// <summary>
        /// With a 1920 by 1080 frame and a 45 px line step: x is 30, y is 1080 minus 15 minus 90,
        /// which is 975, width is 1920 minus 60 minus 4, which is 1856, and height is 90. The box's
        /// bottom therefore sits 15 px above the frame edge, since margin / 2 is integer division.
        /// </summary>
        private Rectangle DetermineRectangle(int videoWidth, int videoHeight)
        {
            const int margin = 30;
            var x = margin;
            var y = videoHeight - margin / 2 - NUMBER_OF_LINES * _lineSize;
            var width = videoWidth - 2 * margin - 4 * SHADOW_SIZE;
            var height = NUMBER_OF_LINES * _lineSize;
            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Each line gets a height of rect.Height / NUMBER_OF_LINES, one line step. The camera name
        /// sits one _lineSize below the timecode.
        /// </summary>
        protected void DrawTimestamp(IGraphicsWrapper graphics, string cameraName, string timeCode, Rectangle rect)
        {
            // all shadow lines
            graphics.DrawString(timeCode, Font, BrushShadow, new Rectangle(rect.X , SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
            // Together with the draw above, these cover all eight one-pixel neighbours of the text
            // position. They must come before the main draw, or the shadow would paint over the
            // text.
            graphics.DrawString(timeCode, Font, BrushShadow, new Rectangle(rect.X , -SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
            graphics.DrawString(timeCode, Font, BrushShadow, new Rectangle(SHADOW_SIZE + rect.X , SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
            graphics.DrawString(timeCode, Font, BrushShadow, new Rectangle(SHADOW_SIZE + rect.X , -SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
            graphics.DrawString(timeCode, Font, BrushShadow, new Rectangle(SHADOW_SIZE + rect.X , rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
            graphics.DrawString(timeCode, Font, BrushShadow, new Rectangle(-SHADOW_SIZE + rect.X , -SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
            graphics.DrawString(timeCode, Font, BrushShadow, new Rectangle(-SHADOW_SIZE + rect.X , SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
            graphics.DrawString(timeCode, Font, BrushShadow, new Rectangle(-SHADOW_SIZE + rect.X , rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
            // the font line
            graphics.DrawString(timeCode, Font, Brush, new Rectangle(rect.X , rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));

            // the cameraName lines
            if (!string.IsNullOrWhiteSpace(cameraName))
            {
                //All shadow lines
                graphics.DrawString(cameraName, Font, BrushShadow, new Rectangle(SHADOW_SIZE + rect.X , _lineSize + SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
                // The same eight neighbour offsets, shifted down by one line step for the camera
                // name.
                graphics.DrawString(cameraName, Font, BrushShadow, new Rectangle(SHADOW_SIZE + rect.X , _lineSize + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
                graphics.DrawString(cameraName, Font, BrushShadow, new Rectangle(SHADOW_SIZE + rect.X , _lineSize - SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
                graphics.DrawString(cameraName, Font, BrushShadow, new Rectangle(rect.X, _lineSize - SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
                graphics.DrawString(cameraName, Font, BrushShadow, new Rectangle(-SHADOW_SIZE + rect.X , _lineSize - SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
                graphics.DrawString(cameraName, Font, BrushShadow, new Rectangle(-SHADOW_SIZE + rect.X , _lineSize + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
                graphics.DrawString(cameraName, Font, BrushShadow, new Rectangle(-SHADOW_SIZE + rect.X , _lineSize + SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
                graphics.DrawString(cameraName, Font, BrushShadow, new Rectangle(rect.X , _lineSize + SHADOW_SIZE + rect.Y, rect.Width, rect.Height / NUMBER_OF_LINES));
                //Main line
                graphics.DrawString(cameraName, Font, Brush, new Rectangle(rect.X , _lineSize + rect.Y, rect.Width, rect.Height / 2));
            }
        }
    }
}
