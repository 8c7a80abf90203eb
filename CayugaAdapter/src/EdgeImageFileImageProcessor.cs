/*
 * Draws overlays onto raw BGR video frames. Each processor turns the byte buffer into a bitmap,
 * draws on it with GDI+, and writes the bitmap back into the buffer, reallocating the buffer when
 * its size does not match height times stride. The text processor sizes its font from the frame
 * height, caches its placement rectangle and, when asked, rebuilds its text from each frame's
 * time. The image processor loads a picture once, shrinks it to at most a fifth of the frame when
 * needed, and pins it at a chosen corner, edge or centre.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using Lanratra.Media.Contract;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media;
using SolneDor.Media.ImageProcessor;

namespace CayugaAdapter
{
    /// <summary>
    /// OverlayTextImageProcessor for overlaying the frame
    /// </summary>
    public class OverlayTextImageProcessor : IImageProcessor
    {
        /// <summary>
        /// Returns a default-constructed Padding for every frame, whatever its size or time.
        /// </summary>
        public Padding GetPaddingForFrame(IUniqueSequence currentExportSequence, int width, int height, DateTime frameTime)
        {
            return new Padding();
        }

        public bool ApplyOnCanvas => true;

        private const double FONT_SIZE_FACTOR = 0.035;
        private const double LINE_SPACE_FACTOR = 1.8;
        private const int SHADOW_SIZE = 1;
        /// <summary>
        /// Starts at one and grows in Init: one more for a timestamp and one per line of the static
        /// text. It sets the box height; for example, text "A\nB" with a timestamp gives 1 + 1 + 2
        /// = 4.
        /// </summary>
        private int NUMBER_OF_LINES = 1;
        private int _fontSize = 20;
        private int _lineSize;
        /// <summary>
        /// -1 forces the font to be computed on the first frame, since no real frame height equals
        /// it.
        /// </summary>
        private int _currentVideoHeight = -1;
        /// <summary>
        /// MinValue makes the first Moving frame exceed the one-second gap, so that frame always
        /// picks a position.
        /// </summary>
        DateTime _previousFrameTime = DateTime.MinValue;
        private int _opacity = 255;
        private bool _doubleColor = true;
        /// <summary>
        /// _text is what gets drawn; with a timestamp it is rebuilt on each frame from _staticText
        /// plus the frame time.
        /// </summary>
        private string _text;
        private string _staticText;
        private bool _timestamp = false;
        /// <summary>
        /// Cached placement; it is cleared when the font changes so the box is measured again.
        /// </summary>
        private Rectangle? _currentRectangle;
        private ImageProcessorPosition _position;

        public OverlayTextImageProcessor(string textToDisplay, bool timeStamp, ImageProcessorPosition position, float opacityPercentage, bool doubleColor)
        {
            Init(textToDisplay, timeStamp, position, opacityPercentage, doubleColor);
        }

        public OverlayTextImageProcessor(string textToDisplay, bool timeStamp, ImageProcessorPosition position)
        {
            Init(textToDisplay, timeStamp, position, 1.0f, true);
        }

        private void Init(string textToDisplay, bool timeStamp, ImageProcessorPosition position, float opacityPercentage,bool doubleColor)
        {
            _text = textToDisplay;
            _staticText = textToDisplay;
            if (timeStamp)
                NUMBER_OF_LINES++;
            if (!string.IsNullOrEmpty(_staticText))
            {
                NUMBER_OF_LINES += textToDisplay.Split('\n').Length;
            }
            _timestamp = timeStamp;
            _position = position;
            // Maps 0..1 to an alpha of 0..255; for example, 0.5 gives 127.5, which truncates to
            // 127.
            _opacity = (int)(opacityPercentage * 255.0f);
            _doubleColor = doubleColor;
        }

        /// <summary>
        /// Null until the first frame sets it through UpdateFontAndLineSize.
        /// </summary>
        protected Font Font { get; private set; }

        /// <summary>
        /// A new brush is created on each access; the main text is black and its outline is white,
        /// both with the same alpha.
        /// </summary>
        public SolidBrush Brush => new SolidBrush(Color.FromArgb(_opacity, Color.Black));

        public SolidBrush BrushShadow => new SolidBrush(Color.FromArgb(_opacity, Color.White));

        public void ProcessImage(IUniqueSequence currentExportSequence, ref byte[] buffer, int length, int videoWidth, int videoHeight, int videoStride, DateTime frameTime)
        {
            try
            {
                // Font and line size change only when the frame height does, so frames of the same
                // height reuse them.
                if (_currentVideoHeight != videoHeight)
                {
                    UpdateFontAndLineSize(videoHeight);
                    _currentVideoHeight = videoHeight;
                }
                using (var img = ImageProcessing.ConvertBgrbyteArrayToImage(buffer, false, videoWidth, videoHeight))
                {
                    using (var imgGraphics = Graphics.FromImage(img))
                    {
                        GraphicsWrapper graphics = new GraphicsWrapper(imgGraphics);
                        if (_timestamp)
                        {
                            // The time is written as year-month-day followed by
                            // hours.minutes.seconds.milliseconds, and it goes on its own line
                            // after any static text.
                            if (string.IsNullOrEmpty(_staticText))
                                _text = frameTime.ToString("yyyy'-'MM'-'dd HH.mm.ss.fff");
                            else
                                _text = _staticText + Environment.NewLine + frameTime.ToString("yyyy'-'MM'-'dd HH.mm.ss.fff");
                        }
                        // Runs after the text is updated, so any new measurement uses the current
                        // frame's text.
                        var rect = DetermineRectangle(videoWidth, videoHeight, frameTime, imgGraphics);
                        DrawText(graphics, rect);
                    }
                    // The bitmap is written back into a buffer of exactly height × stride bytes. A
                    // missing or differently sized buffer is replaced, and the ref parameter hands
                    // the new one back to the caller.
                    if (buffer == null || buffer.Length != (videoHeight * videoStride))
                    {
                        buffer = new byte[videoHeight * videoStride];
                    }
                    ImageProcessing.ConvertBitmapToBgrByteArray(img, ref buffer);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged to debug output; the exception is not rethrown, and the
                // frame goes on, possibly without the overlay.
                Debug.WriteLine("error in OverlayTextImageProcessor ImageProcessing: " + e.ToString());
                Debug.WriteLine(e.StackTrace);
            }
        }

        private void UpdateFontAndLineSize(int videoHeight)
        {
            // The font height is 3.5% of the frame height and the line spacing is 1.8 times that.
            // For example, a 1080-pixel frame gives 37.8 → 38 px for the font and 68.4 → 68 px for
            // each line.
            _fontSize = Convert.ToInt32(videoHeight * FONT_SIZE_FACTOR);
            Font = new Font("Tahoma", _fontSize, FontStyle.Bold, GraphicsUnit.Pixel);
            _lineSize = Convert.ToInt32(_fontSize * LINE_SPACE_FACTOR);
            _currentRectangle = null;
        }


        private Rectangle DetermineRectangle(int videoWidth, int videoHeight, DateTime dateTime, Graphics graphics)
        {
            var offset = 10;

            // In Moving mode the box jumps to a new random spot at most once per second of frame
            // time, and the last rectangle is reused in between.
            if (_position.Equals(ImageProcessorPosition.Moving))
            {
                if (dateTime.Subtract(_previousFrameTime).TotalMilliseconds > TimeSpan.FromSeconds(1).TotalMilliseconds)
                {
                    // The box height is lines × line size; the width is the measured text plus the
                    // 10-pixel offset.
                    var height = NUMBER_OF_LINES * _lineSize;
                    var width = (int)graphics.MeasureString(_text, Font).Width + offset;
                    // Random positions stay at least 10 pixels from the top and left edges, and
                    // the upper bounds leave room for the whole box inside the frame.
                    var random = new Random();
                    var randomY = random.Next(offset, videoHeight - height);
                    var randomX = random.Next(offset, videoWidth - width);
                    _currentRectangle = new Rectangle(randomX, randomY, width, height);
                    _previousFrameTime = dateTime;
                }
                else
                    return _currentRectangle.Value;
                
            }
            else
            {
                // Fixed positions are computed once and reused until a change in frame height
                // clears the cache, so the text width from that first measurement is kept even
                // when a timestamp changes later.
                if (_currentRectangle == null)
                {
                var height = NUMBER_OF_LINES * _lineSize;
                var width = (int)graphics.MeasureString(_text, Font).Width + offset;
                switch (_position)
                {
                    case ImageProcessorPosition.TopLeft:
                        _currentRectangle = new Rectangle(offset, offset, width, height);
                        break;
                    case ImageProcessorPosition.TopMiddle:
                        // Middle positions centre the box by halving the spare space; for example,
                        // (1920 − 300) / 2 = 810.
                        _currentRectangle = new Rectangle((videoWidth - width) / 2, offset, width, height);
                        break;
                    case ImageProcessorPosition.TopRight:
                        // Right-aligned boxes sit offset pixels from the right edge; for example,
                        // a 1920-wide frame and a 300-wide box give x = 1920 − 300 − 10 = 1610.
                        _currentRectangle = new Rectangle(videoWidth - width - offset, offset, width, height);
                        break;
                    case ImageProcessorPosition.MiddleLeft:
                        _currentRectangle = new Rectangle(offset, (videoHeight - height) / 2, width, height);
                        break;
                    case ImageProcessorPosition.Middle:
                        _currentRectangle = new Rectangle((videoWidth - width) / 2, (videoHeight - height) / 2, width, height);
                        break;
                    case ImageProcessorPosition.MiddleRight:
                        _currentRectangle = new Rectangle(videoWidth - width - offset, (videoHeight - height) / 2, width, height);
                        break;
                    case ImageProcessorPosition.BottomLeft:
                        _currentRectangle = new Rectangle(offset, videoHeight - height - offset, width, height);
                        break;
                    case ImageProcessorPosition.BottomMiddle:
                        _currentRectangle = new Rectangle((videoWidth - width) / 2, videoHeight - height - offset, width, height);
                        break;
                    case ImageProcessorPosition.BottomRight:
                        _currentRectangle = new Rectangle(videoWidth - width - offset, videoHeight - height - offset, width, height);
                        break;
                }
                    
                }
            }
            return _currentRectangle.Value;
        }

        protected void DrawText(IGraphicsWrapper graphics, Rectangle rect)
        {
            if (!string.IsNullOrWhiteSpace(_text))
            {
                if (_doubleColor)
                {
                    // With double color, the text is first stamped in white at the eight one-pixel
                    // neighbour offsets, which forms an outline behind the black text drawn last.
                    graphics.DrawString(_text, Font, BrushShadow, new Rectangle(SHADOW_SIZE + rect.X, _lineSize + SHADOW_SIZE + rect.Y, rect.Width, rect.Height / 2));
                    graphics.DrawString(_text, Font, BrushShadow, new Rectangle(SHADOW_SIZE + rect.X, _lineSize + rect.Y, rect.Width, rect.Height / 2));
                    graphics.DrawString(_text, Font, BrushShadow, new Rectangle(SHADOW_SIZE + rect.X, _lineSize - SHADOW_SIZE + rect.Y, rect.Width, rect.Height / 2));
                    graphics.DrawString(_text, Font, BrushShadow, new Rectangle(rect.X, _lineSize - SHADOW_SIZE + rect.Y, rect.Width, rect.Height / 2));
                    graphics.DrawString(_text, Font, BrushShadow, new Rectangle(-SHADOW_SIZE + rect.X, _lineSize - SHADOW_SIZE + rect.Y, rect.Width, rect.Height / 2));
                    graphics.DrawString(_text, Font, BrushShadow, new Rectangle(-SHADOW_SIZE + rect.X, _lineSize + rect.Y, rect.Width, rect.Height / 2));
                    graphics.DrawString(_text, Font, BrushShadow, new Rectangle(-SHADOW_SIZE + rect.X, _lineSize + SHADOW_SIZE + rect.Y, rect.Width, rect.Height / 2));
                    graphics.DrawString(_text, Font, BrushShadow, new Rectangle(rect.X, _lineSize + SHADOW_SIZE + rect.Y, rect.Width, rect.Height / 2));
                }

                // Each draw is placed one line size below the box top and limited to half the box
                // height.
                graphics.DrawString(_text, Font, Brush, new Rectangle(rect.X, _lineSize + rect.Y, rect.Width, rect.Height / 2));
            }
        }
    }

    /// <summary>
    /// Draws a fixed image file onto each frame; the image is loaded once in the constructor, and
    /// its placement is cached after the first frame.
    /// </summary>
    public class OverlayImageFileImageProcessor : IImageProcessor
    {
        public bool ApplyOnCanvas => true;

        public Padding GetPaddingForFrame(IUniqueSequence currentExportSequence, int width, int height, DateTime frameTime)
        {
            return new Padding();
        }

        private ImageProcessorPosition _position;
        private Rectangle? _currentRectangle;
        Image _image;
        public OverlayImageFileImageProcessor(string filePath, ImageProcessorPosition position, float opacityPercentage)
        {
            _position =position;
            // Loads the image once from disk; a missing or unreadable file makes the constructor
            // throw.
            _image = Image.FromFile(filePath);
        }

        public void ProcessImage(IUniqueSequence currentExportSequence, ref byte[] buffer, int length, int videoWidth, int videoHeight, int videoStride, DateTime frameTime)
        {
            try
            {
                if (_image != null)
                {
                    using (var img = ImageProcessing.ConvertBgrbyteArrayToImage(buffer, false, videoWidth,videoHeight))
                    {
                        using (var imgGraphics = Graphics.FromImage(img))
                        {
                            // The scaling ratio is recomputed for every frame, but the rectangle
                            // is cached, so only the first frame's size and ratio fix the
                            // placement.
                            var ratio = GetScalingRatio(videoWidth, videoHeight, _image.Width, _image.Height);
                            imgGraphics.DrawImage(_image, DetermineRectangle(videoWidth, videoHeight, _image.Width, _image.Height, ratio));
                        }
                        if (buffer == null || buffer.Length != (videoHeight * videoStride))
                        {
                            buffer = new byte[videoHeight * videoStride];
                        }
                        ImageProcessing.ConvertBitmapToBgrByteArray(img, ref buffer);
                    }
                }
            }
            catch (Exception)
            {}
        }

        private Rectangle DetermineRectangle(int videoWidth, int videoHeight, int imageWidth, int imageHeight, float scaling)
        {
            // Placement is computed on the first call and reused for every later frame, whatever
            // that frame's size; the margin here is 20 pixels.
            if (_currentRectangle == null)
            {
                var offset = 20;
                imageHeight = (int)(imageHeight * scaling);
                imageWidth = (int)(imageWidth * scaling);
                switch (_position)
                {
                    case ImageProcessorPosition.TopLeft:
                        _currentRectangle = new Rectangle(offset, offset, imageWidth, imageHeight);
                        break;
                    case ImageProcessorPosition.TopMiddle:
                        _currentRectangle = new Rectangle((videoWidth - imageWidth) / 2, offset, imageWidth, imageHeight);
                        break;
                    case ImageProcessorPosition.TopRight:
                        _currentRectangle = new Rectangle(videoWidth - imageWidth - offset, offset, imageWidth, imageHeight);
                        break;
                    case ImageProcessorPosition.MiddleLeft:
                        _currentRectangle = new Rectangle(offset, (videoHeight - imageHeight) / 2, imageWidth, imageHeight);
                        break;
                    case ImageProcessorPosition.Middle:
                        _currentRectangle = new Rectangle((videoWidth - imageWidth) / 2, (videoHeight - imageHeight) / 2, imageWidth, imageHeight);
                        break;
                    case ImageProcessorPosition.MiddleRight:
                        _currentRectangle = new Rectangle(videoWidth - imageWidth - offset, (videoHeight - imageHeight) / 2, imageWidth, imageHeight);
                        break;
                    case ImageProcessorPosition.BottomLeft:
                        _currentRectangle = new Rectangle(offset, videoHeight - imageHeight - offset, imageWidth, imageHeight);
                        break;
                    case ImageProcessorPosition.BottomMiddle:
                        _currentRectangle = new Rectangle((videoWidth - imageWidth) / 2, videoHeight - imageHeight - offset, imageWidth, imageHeight);
                        break;
                    case ImageProcessorPosition.BottomRight:
                        _currentRectangle = new Rectangle(videoWidth - imageWidth - offset, videoHeight - imageHeight - offset, imageWidth, imageHeight);
                        break;
                }
            }
            return _currentRectangle.Value;
        }

        private float GetScalingRatio(int videoWidth, int videoHeight, int imageWidth, int imageHeight)
        {
            float maxScalingFactor = 0.2f;
            float wfactor, hfactor;
            // An image smaller than 20% of the frame in both directions is drawn at full size.
            if ((videoHeight * maxScalingFactor) > imageHeight && (videoWidth * maxScalingFactor) > imageWidth)
                return 1.0f;
            else
            {
                // Otherwise the larger of the two relative sizes sets the ratio, so that side
                // becomes 20% of the frame. For example, an 800×300 image on a 1920×1080 frame
                // gives factors 0.417 and 0.278, a ratio of 0.2 / 0.417 = 0.48, and a drawn size
                // of 384×144.
                hfactor = (float)imageHeight / (float)videoHeight;
                wfactor = (float)imageWidth / (float)videoWidth;
                if (hfactor > wfactor)
                    return maxScalingFactor / hfactor;
                else
                    return maxScalingFactor / wfactor;
            }
        }

    }
}
