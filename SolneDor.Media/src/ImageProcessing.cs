using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.Media.ServerBasedMotionDetection;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace SolneDor.Media
{
    /// <summary>
    /// The image operations of the media stack on raw pictures. A picture is a byte array of width x height pixels,
    /// rows top down without padding; a colour picture has 3 bytes a pixel in the order B, G, R (BGR), a grey picture
    /// made by the 3xY conversion keeps the 3 bytes with the luminance in each. Masks and binary pictures hold 0 or 255.
    /// </summary>
    public static class ImageProcessing
    {
        private const int Bgr = 3;

        #region Conversions between bitmaps and byte arrays

        public static byte[] ConvertBitmapToBgrByteArray(Bitmap bitmap)
        {
            byte[] result = null;
            ConvertBitmapToBgrByteArray(bitmap, ref result);
            return result;
        }

        /// <summary>Copies the bitmap's pixels into target as BGR, allocating it when it is missing or of another size.</summary>
        public static void ConvertBitmapToBgrByteArray(Bitmap bitmap, ref byte[] target)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            if (target == null || target.Length != width * height * Bgr)
            {
                target = new byte[width * height * Bgr];
            }
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, target, y * width * Bgr, width * Bgr);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        public static byte[] ConvertImageToBgrByteArray(Image image)
        {
            using (var bitmap = new Bitmap(image))
            {
                return ConvertBitmapToBgrByteArray(bitmap);
            }
        }

        public static byte[] ImageToArray(Image image) => ConvertImageToBgrByteArray(image);

        /// <summary>A 24-bit bitmap of a BGR array; flip turns it upside down (for bottom-up DirectShow buffers).</summary>
        public static Bitmap ConvertBgrbyteArrayToImage(this byte[] bgr, bool flip, int width, int height)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    int row = flip ? height - 1 - y : y;
                    Marshal.Copy(bgr, row * width * Bgr, data.Scan0 + y * data.Stride, width * Bgr);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }

        /// <summary>
        /// Cuts the rectangle between two corners given relative to the picture (0..1 of width and height) out of a
        /// picture of bytesPerPixel bytes a pixel; returns the cut picture, its width and its height.
        /// </summary>
        public static Tuple<byte[], int, int> CroppingWith2RelativePoints(this byte[] image, int width, int height, int bytesPerPixel,
            System.Windows.Point corner1, System.Windows.Point corner2)
        {
            int left = (int)(Math.Max(0, Math.Min(corner1.X, corner2.X)) * width);
            int top = (int)(Math.Max(0, Math.Min(corner1.Y, corner2.Y)) * height);
            int right = (int)(Math.Min(1, Math.Max(corner1.X, corner2.X)) * width);
            int bottom = (int)(Math.Min(1, Math.Max(corner1.Y, corner2.Y)) * height);
            int croppedWidth = Math.Max(0, right - left);
            int croppedHeight = Math.Max(0, bottom - top);
            var cropped = new byte[croppedWidth * croppedHeight * bytesPerPixel];
            for (int y = 0; y < croppedHeight; y++)
            {
                Array.Copy(image, ((top + y) * width + left) * bytesPerPixel, cropped, y * croppedWidth * bytesPerPixel, croppedWidth * bytesPerPixel);
            }
            return Tuple.Create(cropped, croppedWidth, croppedHeight);
        }

        /// <summary>An encoded picture (any format that GDI+ reads) as a Base64 JPEG, for XML and mail.</summary>
        public static string ImageByteArrayToJpgString(byte[] imageData)
        {
            using (var input = new MemoryStream(imageData))
            using (var image = Image.FromStream(input))
            using (var output = new MemoryStream())
            {
                image.Save(output, ImageFormat.Jpeg);
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static BitmapSource ConvertBitmapToBitmapSource(Bitmap bitmap)
        {
            byte[] bgr = ConvertBitmapToBgrByteArray(bitmap);
            return ConvertByteArrayToBitmapSource(bgr, false, bitmap.Width, bitmap.Height);
        }

        /// <summary>A frozen WPF bitmap of a BGR or RGB array (other formats are taken as BGR).</summary>
        public static BitmapSource ConvertByteArrayToBitmapSource(byte[] data, bool flip, int width, int height, VideoFormatType format = VideoFormatType.BGR24)
        {
            byte[] pixels = data;
            if (flip)
            {
                pixels = new byte[width * height * Bgr];
                for (int y = 0; y < height; y++)
                {
                    Array.Copy(data, (height - 1 - y) * width * Bgr, pixels, y * width * Bgr, width * Bgr);
                }
            }
            var pixelFormat = format == VideoFormatType.RGB24 ? PixelFormats.Rgb24 : PixelFormats.Bgr24;
            var source = BitmapSource.Create(width, height, 96, 96, pixelFormat, null, pixels, width * Bgr);
            source.Freeze();
            return source;
        }

        public static Image ConvertFilterImageToImage(FilterImage filterImage)
        {
            return ConvertBgrbyteArrayToImage(FilterImageToBgr(filterImage), false, filterImage.Width, filterImage.Height);
        }

        /// <summary>A frozen WPF bitmap of a filter image; a grey image is shown grey.</summary>
        public static BitmapSource ConvertFilterImageBitmapSource(FilterImage filterImage)
        {
            return ConvertByteArrayToBitmapSource(FilterImageToBgr(filterImage), false, filterImage.Width, filterImage.Height);
        }

        /// <summary>
        /// A BGR image of a difference mask, one pixel per mask entry: the colour where the mask is set, black elsewhere.
        /// </summary>
        public static byte[] CreateDifferenceImage(bool[] mask, System.Drawing.Color color)
        {
            byte[] bgr = new byte[mask.Length * Bgr];
            for (int i = 0; i < mask.Length; i++)
            {
                if (mask[i])
                {
                    bgr[i * Bgr] = color.B;
                    bgr[i * Bgr + 1] = color.G;
                    bgr[i * Bgr + 2] = color.R;
                }
            }
            return bgr;
        }

        private static byte[] FilterImageToBgr(FilterImage filterImage)
        {
            byte[] bgr = filterImage.ImageData;
            if (filterImage.NumberOfChannels == 1)
            {
                bgr = new byte[filterImage.Width * filterImage.Height * Bgr];
                for (int i = 0; i < filterImage.ImageData.Length && i * Bgr + 2 < bgr.Length; i++)
                {
                    bgr[i * Bgr] = bgr[i * Bgr + 1] = bgr[i * Bgr + 2] = filterImage.ImageData[i];
                }
            }
            return bgr;
        }

        public static void RgbToRgba(byte[] rgb, int width, int height, ref byte[] rgba)
        {
            if (rgba == null || rgba.Length != width * height * 4)
            {
                rgba = new byte[width * height * 4];
            }
            for (int pixel = 0; pixel < width * height; pixel++)
            {
                rgba[pixel * 4] = rgb[pixel * Bgr];
                rgba[pixel * 4 + 1] = rgb[pixel * Bgr + 1];
                rgba[pixel * 4 + 2] = rgb[pixel * Bgr + 2];
                rgba[pixel * 4 + 3] = 255;
            }
        }

        public static void RgbaToRgb(byte[] rgba, int width, int height, ref byte[] rgb)
        {
            if (rgb == null || rgb.Length != width * height * Bgr)
            {
                rgb = new byte[width * height * Bgr];
            }
            for (int pixel = 0; pixel < width * height; pixel++)
            {
                rgb[pixel * Bgr] = rgba[pixel * 4];
                rgb[pixel * Bgr + 1] = rgba[pixel * 4 + 1];
                rgb[pixel * Bgr + 2] = rgba[pixel * 4 + 2];
            }
        }

        #endregion

        #region Unmanaged buffers

        /// <summary>
        /// Copies height rows of a buffer with the given stride into samplePixels, each row holding at most width x 3 bytes
        /// (the stride's padding is left out); flip reverses the rows. samplePixels grows when it is too small.
        /// </summary>
        public static void CopyPointerToArray(IntPtr buffer, int bufferLen, ref byte[] samplePixels, int height, int width, int stride, bool flip)
        {
            int rowBytes = Math.Min(stride, width * Bgr);
            if (samplePixels == null || samplePixels.Length < rowBytes * height)
            {
                samplePixels = new byte[rowBytes * height];
            }
            for (int y = 0; y < height && (long)y * stride + rowBytes <= bufferLen; y++)
            {
                int row = flip ? height - 1 - y : y;
                Marshal.Copy(buffer + y * stride, samplePixels, row * rowBytes, rowBytes);
            }
        }

        /// <summary>Copies a one-byte-a-pixel plane (as the Y plane of YUV) without the stride's padding.</summary>
        public static void CopyPointerToArrayWithoutStridePadding(IntPtr buffer, int bufferLen, ref byte[] plane, int height, int width, int stride)
        {
            if (plane == null || plane.Length < width * height)
            {
                plane = new byte[width * height];
            }
            for (int y = 0; y < height && (long)y * stride + width <= bufferLen; y++)
            {
                Marshal.Copy(buffer + y * stride, plane, y * width, width);
            }
        }

        /// <summary>The way back of CopyPointerToArray: rows of samplePixels into the buffer with its stride (width x bpp when none is given).</summary>
        public static void CopyArrayToPointer(ref byte[] samplePixels, IntPtr buffer, int bufferLen, int height, int width, int stride = 0, bool flip = false, int bpp = Bgr)
        {
            stride = stride > 0 ? stride : width * bpp;
            int rowBytes = Math.Min(stride, width * bpp);
            for (int y = 0; y < height && (long)y * stride + rowBytes <= bufferLen; y++)
            {
                int row = flip ? height - 1 - y : y;
                if ((row + 1) * rowBytes > samplePixels.Length)
                {
                    break;
                }
                Marshal.Copy(samplePixels, row * rowBytes, buffer + y * stride, rowBytes);
            }
        }

        #endregion

        #region Sizes

        /// <summary>The size of width x height scaled down, keeping the aspect ratio, to fit maxWidth x maxHeight (a bound of 0 or less is none).</summary>
        public static System.Drawing.Size LimitSizeToMaxWithAspectRatio(int maxWidth, int maxHeight, int width, int height)
        {
            double scale = 1;
            if (maxWidth > 0 && width > maxWidth)
            {
                scale = Math.Min(scale, maxWidth / (double)width);
            }
            if (maxHeight > 0 && height > maxHeight)
            {
                scale = Math.Min(scale, maxHeight / (double)height);
            }
            return new System.Drawing.Size((int)(width * scale), (int)(height * scale));
        }

        /// <summary>The bitmap drawn at the new size; with keepAspectRatio it fits inside it, highQuality uses bicubic interpolation.</summary>
        public static Bitmap ResizeBitmap(Bitmap bitmap, int width, int height, bool keepAspectRatio, bool highQuality)
        {
            if (keepAspectRatio)
            {
                var size = LimitSizeToMaxWithAspectRatio(width, height, bitmap.Width, bitmap.Height);
                width = size.Width;
                height = size.Height;
            }
            var result = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format24bppRgb);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = highQuality ? InterpolationMode.HighQualityBicubic : InterpolationMode.Bilinear;
                graphics.DrawImage(bitmap, 0, 0, result.Width, result.Height);
            }
            return result;
        }

        /// <summary>A picture of channels bytes a pixel scaled to the new size by taking the nearest pixel.</summary>
        public static byte[] ResizeByteArray(byte[] image, int width, int height, int newWidth, int newHeight, int channels)
        {
            var result = new byte[newWidth * newHeight * channels];
            if (width <= 0 || height <= 0)
            {
                return result;
            }
            for (int y = 0; y < newHeight; y++)
            {
                int sourceY = Math.Min(height - 1, y * height / newHeight);
                for (int x = 0; x < newWidth; x++)
                {
                    int sourceX = Math.Min(width - 1, x * width / newWidth);
                    Array.Copy(image, (sourceY * width + sourceX) * channels, result, (y * newWidth + x) * channels, channels);
                }
            }
            return result;
        }

        public static MediaFrame ResizeMediaFrame(MediaFrame mediaFrame, int width, int height)
        {
            byte[] resized = ResizeByteArray(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height, width, height, Bgr);
            var result = mediaFrame.GetCopy();
            result.DataArray = resized;
            result.FrameData = resized;
            result.Width = width;
            result.Height = height;
            return result;
        }

        /// <summary>Resizes the frame to the width, keeping its aspect ratio.</summary>
        public static void ResizeMediaFrameWithoutCopy(ref MediaFrame mediaFrame, int width)
        {
            ResizeMediaFrameWithoutCopy(ref mediaFrame, width, mediaFrame.Height * width / mediaFrame.Width);
        }

        /// <summary>
        /// A copy of the image with a black strip below it that holds the text (white, a line high), e.g. a camera's
        /// name and the image's time.
        /// </summary>
        public static Bitmap PutTextBelowImage(this Image image, string text)
        {
            using (var font = new Font(System.Drawing.FontFamily.GenericSansSerif, Math.Max(8, image.Height / 30), GraphicsUnit.Pixel))
            {
                var stripHeight = (int)Math.Ceiling(font.GetHeight() * 1.5);
                var result = new Bitmap(image.Width, image.Height + stripHeight, PixelFormat.Format24bppRgb);
                using (var graphics = Graphics.FromImage(result))
                {
                    graphics.Clear(System.Drawing.Color.Black);
                    graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                    graphics.DrawString(text, font, System.Drawing.Brushes.White, 2, image.Height + stripHeight / 6f);
                }
                return result;
            }
        }

        public static void ResizeMediaFrameWithoutCopy(ref MediaFrame mediaFrame, int width, int height)
        {
            mediaFrame.DataArray = ResizeByteArray(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height, width, height, Bgr);
            mediaFrame.FrameData = mediaFrame.DataArray;
            mediaFrame.Width = width;
            mediaFrame.Height = height;
        }

        /// <summary>
        /// Turns a decoded BGR frame into the target format: a JPEG (quality in thousandths, 75000 is 75), a bitmap, a
        /// byte array (BGR) or a Y plane; resized first when the format asks for it. False for other formats.
        /// </summary>
        public static bool ConvertMediaFrame(ref MediaFrame mediaFrame, MediaFrameTargetFormat targetFormat)
        {
            if (mediaFrame.DataArray == null || mediaFrame.Width <= 0 || mediaFrame.Height <= 0)
            {
                return false;
            }
            if (targetFormat.Resize && targetFormat.Width > 0)
            {
                int height = targetFormat.Height > 0 ? targetFormat.Height : mediaFrame.Height * targetFormat.Width / mediaFrame.Width;
                ResizeMediaFrameWithoutCopy(ref mediaFrame, targetFormat.Width, height);
            }

            switch (targetFormat.TargetFormatFrameType)
            {
                case FrameType.Mjpeg:
                    using (var bitmap = ConvertBgrbyteArrayToImage(mediaFrame.DataArray, false, mediaFrame.Width, mediaFrame.Height))
                    using (var stream = new MemoryStream())
                    {
                        var encoder = Array.Find(ImageCodecInfo.GetImageEncoders(), codec => codec.FormatID == ImageFormat.Jpeg.Guid);
                        var parameters = new EncoderParameters(1);
                        long quality = targetFormat.Quality > 0 ? Math.Min(100, targetFormat.Quality / 1000) : 75;
                        parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                        bitmap.Save(stream, encoder, parameters);
                        byte[] jpeg = stream.ToArray();
                        mediaFrame.FrameData = jpeg;
                        mediaFrame.DataArray = jpeg;
                        mediaFrame.MediaFrameDataArraySegment = new ArraySegment<byte>(jpeg);
                        mediaFrame.FrameType = FrameType.MJPEG_Keyframe;
                        mediaFrame.MediaCodec = MediaCodec.MJPEG;
                    }
                    return true;
                case FrameType.Bitmap:
                    mediaFrame.FrameData = ConvertByteArrayToBitmapSource(mediaFrame.DataArray, false, mediaFrame.Width, mediaFrame.Height);
                    mediaFrame.FrameType = FrameType.Bitmap;
                    return true;
                case FrameType.ByteArray:
                    mediaFrame.FrameData = mediaFrame.DataArray;
                    mediaFrame.FrameType = FrameType.ByteArray;
                    return true;
                case FrameType.YPlane_MonoChrom_Raw:
                    var plane = new byte[mediaFrame.Width * mediaFrame.Height];
                    for (int pixel = 0; pixel < plane.Length; pixel++)
                    {
                        plane[pixel] = Luminance(mediaFrame.DataArray, pixel * Bgr);
                    }
                    mediaFrame.DataArray = plane;
                    mediaFrame.FrameData = plane;
                    mediaFrame.FrameType = FrameType.YPlane_MonoChrom_Raw;
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region Grey, masks and binary pictures

        /// <summary>Replaces each BGR pixel by its luminance (ITU-R BT.601) in all three bytes.
        /// Returns false when the array is shorter than width * height pixels.</summary>
        public static bool ConvertArrayFromBgrToGreyScale3xYChannel(byte[] image, int width, int height)
        {
            int length = Math.Min(image.Length, width * height * Bgr);
            for (int i = 0; i + 2 < length; i += Bgr)
            {
                byte y = Luminance(image, i);
                image[i] = image[i + 1] = image[i + 2] = y;
            }
            return image.Length >= width * height * Bgr;
        }

        /// <summary>Copies each byte of a one-channel grey picture into the B, G and R bytes of target.</summary>
        public static void ConvertArrayFromGreySingleToGrey3Channel(byte[] grey, byte[] target, int width, int height)
        {
            int length = Math.Min(Math.Min(grey.Length, target.Length / Bgr), width * height);
            for (int i = 0; i < length; i++)
            {
                target[i * Bgr] = target[i * Bgr + 1] = target[i * Bgr + 2] = grey[i];
            }
        }

        /// <summary>
        /// Counts the pixels (perPixel: groups of 3 bytes; else single bytes) in which the two pictures differ by more than
        /// maxDifference; mask tells which.
        /// </summary>
        public static int CompareImages(byte[] image, byte[] reference, long maxDifference, bool perPixel, out bool[] mask)
        {
            int step = perPixel ? Bgr : 1;
            int length = Math.Min(image.Length, reference.Length) / step;
            mask = new bool[length];
            int count = 0;
            for (int element = 0; element < length; element++)
            {
                for (int b = element * step; b < (element + 1) * step; b++)
                {
                    if (Math.Abs(image[b] - reference[b]) > maxDifference)
                    {
                        mask[element] = true;
                        count++;
                        break;
                    }
                }
            }
            return count + Math.Abs(image.Length - reference.Length) / step;
        }

        public static int CompareImages(byte[] image, byte[] reference, long maxDifference, bool perPixel)
        {
            return CompareImages(image, reference, maxDifference, perPixel, out _);
        }

        /// <summary>
        /// A BGR mask (255 in all bytes of a pixel) of the pixels whose luminance differs between the two pictures by
        /// more than sensibility.
        /// </summary>
        public static byte[] GetDifferenceMask(byte[] image, byte[] reference, int sensibility)
        {
            var mask = new byte[image.Length];
            if (reference == null)
            {
                return mask;
            }
            int length = Math.Min(image.Length, reference.Length);
            for (int i = 0; i + 2 < length; i += Bgr)
            {
                if (Math.Abs(Luminance(image, i) - Luminance(reference, i)) > sensibility)
                {
                    mask[i] = mask[i + 1] = mask[i + 2] = 255;
                }
            }
            return mask;
        }

        /// <summary>A BGR mask eroded once: a pixel stays set only when its 4 neighbours inside the picture are set too.</summary>
        public static byte[] Errosion(byte[] mask, int width, int height)
        {
            var result = new byte[mask.Length];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * Bgr;
                    bool set = mask[i] != 0
                        && (x == 0 || mask[i - Bgr] != 0) && (x == width - 1 || mask[i + Bgr] != 0)
                        && (y == 0 || mask[i - width * Bgr] != 0) && (y == height - 1 || mask[i + width * Bgr] != 0);
                    if (set)
                    {
                        result[i] = mask[i];
                        result[i + 1] = mask[i + 1];
                        result[i + 2] = mask[i + 2];
                    }
                }
            }
            return result;
        }

        /// <summary>Sets each byte to 255 from level on and to 0 below.</summary>
        public static void ConvertLevelOperation(byte[] image, int level)
        {
            for (int i = 0; i < image.Length; i++)
            {
                image[i] = image[i] >= level ? (byte)255 : (byte)0;
            }
        }

        /// <summary>Stretches the picture to the full range (its brightest byte to 255) and levels it.</summary>
        public static void NormalizeAndLevelImage(byte[] image, int level, int width, int height)
        {
            int max = 0;
            foreach (byte b in image)
            {
                max = Math.Max(max, b);
            }
            if (max > 0)
            {
                for (int i = 0; i < image.Length; i++)
                {
                    image[i] = (byte)(image[i] * 255 / max);
                }
            }
            ConvertLevelOperation(image, level);
        }

        /// <summary>The pixels (groups of 3 bytes) whose first byte is 255.</summary>
        public static int CountWhitePixel(byte[] image)
        {
            int count = 0;
            for (int i = 0; i < image.Length; i += Bgr)
            {
                if (image[i] == 255)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// In place, the edges of a BGR picture: a pixel's value is the largest difference to its right and lower
        /// neighbour over the channels, kept when it is above threshold and 0 else.
        /// </summary>
        public static bool EdgeDetectDifference(byte[] image, int threshold, int width, int height)
        {
            if (image == null || image.Length < width * height * Bgr)
            {
                return false;
            }
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * Bgr;
                    int difference = 0;
                    for (int c = 0; c < Bgr; c++)
                    {
                        if (x < width - 1)
                        {
                            difference = Math.Max(difference, Math.Abs(image[i + c] - image[i + Bgr + c]));
                        }
                        if (y < height - 1)
                        {
                            difference = Math.Max(difference, Math.Abs(image[i + c] - image[i + width * Bgr + c]));
                        }
                    }
                    byte edge = difference > threshold ? (byte)difference : (byte)0;
                    image[i] = image[i + 1] = image[i + 2] = edge;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds source to the running mean in backMem over count + 1 pictures (the first one starts it) and returns the
        /// mean as bytes.
        /// </summary>
        public static byte[] BackgroundExtraction(ref float[] backMem, ref int count, ref byte[] source)
        {
            if (backMem == null || backMem.Length != source.Length)
            {
                backMem = new float[source.Length];
            }
            int pictures = Math.Max(1, count + 1);
            var result = new byte[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                backMem[i] += (source[i] - backMem[i]) / pictures;
                result[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(backMem[i])));
            }
            return result;
        }

        /// <summary>The edges of the reference (background) that the live edge picture has lost: covered or defocused camera.</summary>
        public static byte[] TamperingOperationsCase1(byte[] live, byte[] background, int width, int height)
        {
            var result = new byte[live.Length];
            for (int i = 0; i < Math.Min(live.Length, background.Length); i++)
            {
                result[i] = background[i] == 255 && live[i] != 255 ? (byte)255 : (byte)0;
            }
            return result;
        }

        /// <summary>Where the live edge picture differs from a reference that has few edges: something new in front of the camera.</summary>
        public static byte[] TamperingOperationsCase2(byte[] live, byte[] background, int width, int height)
        {
            var result = new byte[live.Length];
            for (int i = 0; i < Math.Min(live.Length, background.Length); i++)
            {
                result[i] = live[i] != background[i] ? (byte)255 : (byte)0;
            }
            return result;
        }

        #endregion

        #region Filters

        /// <summary>A 3x3 Gauss (1 2 1 / 2 4 2 / 1 2 1) blur of a picture of channels bytes a pixel.</summary>
        public static byte[] GaussBlur(byte[] image, int width, int height, int kernelSize, int channels)
        {
            int[] weights = { 1, 2, 1, 2, 4, 2, 1, 2, 1 };
            return Convolve3x3(image, width, height, channels, weights, 16);
        }

        public static void Mean3x3(byte[] source, byte[] target, int width, int height, ImageType imageType)
        {
            int channels = ChannelsOf(imageType);
            byte[] result = Convolve3x3(source, width, height, channels, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 9);
            Array.Copy(result, target, Math.Min(result.Length, target.Length));
        }

        /// <summary>Each byte becomes the largest of its 3x3 neighbourhood (in its channel).</summary>
        public static void Dilate3x3(byte[] source, byte[] target, int width, int height, ImageType imageType)
        {
            Morphology3x3(source, target, width, height, ChannelsOf(imageType), Math.Max);
        }

        /// <summary>Each byte becomes the smallest of its 3x3 neighbourhood (in its channel).</summary>
        public static void Erode3x3(byte[] source, byte[] target, int width, int height, ImageType imageType = ImageType.Undefined)
        {
            Morphology3x3(source, target, width, height, ChannelsOf(imageType), Math.Min);
        }

        /// <summary>In place, the absolute difference between the background and the picture, byte by byte.</summary>
        public static void DiffImageFast(byte[] background, byte[] image, int channels)
        {
            for (int i = 0; i < Math.Min(background.Length, image.Length); i++)
            {
                image[i] = (byte)Math.Abs(image[i] - background[i]);
            }
        }

        /// <summary>
        /// Moves each sampled byte of the background estimate step towards the picture, looking at every
        /// downscalingWidth-th column only.
        /// </summary>
        public static void MoveTowardsBackgroundEstimation(byte[] background, byte[] image, int width, int height, int step, int downscalingWidth)
        {
            int channels = Math.Max(1, image.Length / Math.Max(1, width * height));
            downscalingWidth = Math.Max(1, downscalingWidth);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x += downscalingWidth)
                {
                    for (int c = 0; c < channels; c++)
                    {
                        int i = (y * width + x) * channels + c;
                        if (i >= background.Length || i >= image.Length)
                        {
                            return;
                        }
                        if (image[i] > background[i])
                        {
                            background[i] = (byte)Math.Min(image[i], background[i] + step);
                        }
                        else if (image[i] < background[i])
                        {
                            background[i] = (byte)Math.Max(image[i], background[i] - step);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the binary picture only inside the regions: the major mask (the union of the region masks) is built when
        /// it is missing, and every byte outside it is cleared.
        /// </summary>
        public static void BinarizeInPlaceWithRegions(byte[] image, List<MotionDetectionBinaryRegionMask> regions, byte[] majorMask)
        {
            if (majorMask == null)
            {
                return;
            }
            if (regions != null)
            {
                foreach (var region in regions)
                {
                    for (int i = 0; region.Mask != null && i < Math.Min(region.Mask.Length, majorMask.Length); i++)
                    {
                        majorMask[i] |= region.Mask[i];
                    }
                }
            }
            for (int i = 0; i < Math.Min(image.Length, majorMask.Length); i++)
            {
                image[i] = majorMask[i] != 0 && image[i] != 0 ? (byte)255 : (byte)0;
            }
        }

        #endregion

        /// <summary>Draws the tracking data of a T-frame (targets, rules, paths as the effects ask) onto a BGR picture.</summary>
        public static byte[] AddMetaData(byte[] sample, int width, int height, byte[] trackingData, ImageEffectsFlags effects, bool rotate180)
        {
            if (trackingData == null)
            {
                return sample;
            }
            var container = TrackingData.CreateContainerFromTFrame(trackingData);
            if (rotate180)
            {
                container.Rotate180();
            }
            using (var bitmap = ConvertBgrbyteArrayToImage(sample, false, width, height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    ImageProcessingTrackingDataDrawHelper.DrawTrackingData(graphics, width, height, container, effects);
                }
                ConvertBitmapToBgrByteArray(bitmap, ref sample);
            }
            return sample;
        }

        private static byte Luminance(byte[] bgr, int i)
        {
            return (byte)((bgr[i] * 29 + bgr[i + 1] * 150 + bgr[i + 2] * 77) >> 8);
        }

        private static int ChannelsOf(ImageType imageType) => imageType == ImageType.Grayscale ? 1 : Bgr;

        private static byte[] Convolve3x3(byte[] image, int width, int height, int channels, int[] weights, int divisor)
        {
            var result = new byte[image.Length];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    for (int c = 0; c < channels; c++)
                    {
                        int sum = 0;
                        for (int k = 0; k < 9; k++)
                        {
                            int nx = Math.Max(0, Math.Min(width - 1, x + k % 3 - 1));
                            int ny = Math.Max(0, Math.Min(height - 1, y + k / 3 - 1));
                            sum += image[(ny * width + nx) * channels + c] * weights[k];
                        }
                        result[(y * width + x) * channels + c] = (byte)((sum + divisor / 2) / divisor);
                    }
                }
            }
            return result;
        }

        private static void Morphology3x3(byte[] source, byte[] target, int width, int height, int channels, Func<int, int, int> select)
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    for (int c = 0; c < channels; c++)
                    {
                        int value = source[(y * width + x) * channels + c];
                        for (int k = 0; k < 9; k++)
                        {
                            int nx = x + k % 3 - 1;
                            int ny = y + k / 3 - 1;
                            if (nx >= 0 && ny >= 0 && nx < width && ny < height)
                            {
                                value = select(value, source[(ny * width + nx) * channels + c]);
                            }
                        }
                        target[(y * width + x) * channels + c] = (byte)value;
                    }
                }
            }
        }

        /// <summary>In place, the white pixels (as CountWhitePixel counts them) of a BGR picture made red.</summary>
        public static void ChangePixelColor(byte[] image)
        {
            for (int i = 0; i + 2 < image.Length; i += Bgr)
            {
                if (image[i] == 255)
                {
                    image[i] = 0;
                    image[i + 1] = 0;
                    image[i + 2] = 255;
                }
            }
        }
    }
}
