using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;

namespace SolneDor.Base
{
    /// <summary>
    /// Wraps a value type for camera resolution.
    /// </summary>
    [Serializable]
    public class CameraResolution : IEquatable<CameraResolution>, ICloneable
    {
        /// <summary>
        /// Preset sizes built with the width-height constructor; only the display text "WxH" is
        /// filled in.
        /// </summary>
        public static readonly CameraResolution QCIF_NTSC = new CameraResolution(176, 120);
        public static readonly CameraResolution QCIF_PAL = new CameraResolution(176, 144);
        public static readonly CameraResolution QVGA = new CameraResolution(320, 240);
        public static readonly CameraResolution CIF_NTSC = new CameraResolution(352, 240);
        public static readonly CameraResolution CIF_PAL = new CameraResolution(352, 288);
        public static readonly CameraResolution VGA = new CameraResolution(640, 480);
        public static readonly CameraResolution CIF2_NTSC = new CameraResolution(704, 240);
        public static readonly CameraResolution CIF2_PAL = new CameraResolution(704, 288);
        public static readonly CameraResolution CIF4_NTSC = new CameraResolution(704, 480);
        public static readonly CameraResolution CIF4_PAL = new CameraResolution(704, 576);
        public static readonly CameraResolution D1_NTSC = new CameraResolution(720, 480);
        public static readonly CameraResolution D1_PAL = new CameraResolution(720, 576);
        public static readonly CameraResolution HD_720p = new CameraResolution(1280, 720);
        public static readonly CameraResolution HD_1080p = new CameraResolution(1920, 1080);
        public static readonly CameraResolution SVGA = new CameraResolution(800, 600);
        public static readonly CameraResolution XGA = new CameraResolution(1024, 768);
        public static readonly CameraResolution FWXGA = new CameraResolution(1366, 768);
        public static readonly CameraResolution WSXGA = new CameraResolution(1600, 900);
        public static readonly CameraResolution WQHD = new CameraResolution(2560, 1440);
        /// <summary>
        /// Undefined and Default both use size 1x1 and differ only in their display text.
        /// </summary>
        public static readonly CameraResolution Undefined = new CameraResolution("", TextResources.Resource1.Configuration_Undefined, 1, 1);
        public static readonly CameraResolution Default = new CameraResolution("", "Default", 1, 1);

        private string _resolution;
        private string _displayResolution;
        /// <summary>
        /// Callers can change these public fields directly, including on the shared presets.
        /// </summary>
        public List<int> SupportedFrameRates;

        /// <summary>
        /// The limit how many streams can be opened with this resolution
        /// </summary>
        public int StreamLimit = int.MaxValue;

        /// <summary>
        /// The resolution limit defines the maximum resolution that can be set. If the camera usually delivers a higher resolution than the ResolutionLimit and then it limits within the encoder input (camera application), this can also be modeled here.
        /// </summary>
        public int ResolutionLimit = int.MaxValue;

        /// <summary>
        /// A string which was designed by a client or if not by any string containing the widthxheight, example "320x240"
        /// Other descriptions could be 640[4:3] for 640x480
        /// </summary>
        public string Resolution
        {
            get
            {
                // Don't redundantly specify the resolution. Set to "" if identical to Width x Height
                if ((Width + "x" + Height).Trim().Equals(_resolution.Trim()))
                    return "";
                return _resolution;
            }
            set
            {
                _resolution = value;
            }
        }

        public string DisplayResolution
        {
            get
            {
                // Falls back to the raw resolution text when no display text has been set.
                if (_displayResolution == null)
                    return _resolution;
                return _displayResolution;
            }
            set { _displayResolution = value; }
        }

        public int Width = -1;
        public int Height = -1;

        /// <summary>
        /// The maximum framerate, which can be achieved with the given resolution.
        /// </summary>
        public int MaxMilliFPS = int.MaxValue;

        /// <summary>
        /// The minimum framerate, which can be achieved with the given resolution.
        /// </summary>
        public int MinMilliFPS = 1;

        [XmlIgnore]
        public System.Drawing.Size Dimension
        {
            get { return new Size(Width, Height); }
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CameraResolution()
        {
            DisplayResolution = "";
            Resolution = "";
            SupportedFrameRates = new List<int>();
        }

        /// <summary>
        /// Contructor by given values.
        /// </summary>
        /// <param name="resolution"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="maxMilliFPS"></param>
        public CameraResolution(string resolution, string displayResolution, int width, int height, int maxMilliFPS = 12 * 1000)
        {
            this.DisplayResolution = displayResolution;
            this.Resolution = resolution;
            this.Width = width;
            this.Height = height;
            this.MaxMilliFPS = maxMilliFPS;
            SupportedFrameRates = new List<int>();
        }

        /// <summary>
        /// Contructor by given values.
        /// </summary>
        /// <param name="resolution"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="maxMilliFPS"></param>
        public CameraResolution(string resolution, string displayResolution, int width, int height, int maxMilliFPS, int minMilliFPS)
            : this(resolution, displayResolution, width, height, maxMilliFPS)
        {
            this.MinMilliFPS = minMilliFPS;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraResolution"/> class.
        /// </summary>
        /// <param name="width">Width width in pixels.</param>
        /// <param name="height">Height height in pixels.</param>
        public CameraResolution(int width, int height)
            : this()
        {
            this.DisplayResolution = width + "x" + height;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraResolution"/> class.
        /// </summary>
        /// <param name="width">Width width in pixels.</param>
        /// <param name="height">Height height in pixels.</param>
        /// <param name="maxMilliFPS">The maximum FPS in thousands.</param>
        public CameraResolution(int width, int height, int maxMilliFPS)
            : this()
        {
            this.DisplayResolution = width + "x" + height;
            this.Width = width;
            this.Height = height;
            this.MaxMilliFPS = maxMilliFPS;
        }

        /// <summary>
        /// Returns the maximum resolution.
        /// </summary>
        /// <param name="resolutions">Resolutions as list</param>
        /// <returns>The maximum resolution</returns>
        public static CameraResolution GetMaximumResolution(List<CameraResolution> resolutions)
        {
            // Starting from an area of 0 means entries with an area of 0 or less are never
            // selected; an empty list gives null.
            Size size = new Size(0, 0);
            CameraResolution maximumResolution = null;

            foreach (CameraResolution supportedResolution in resolutions)
            {
                if (supportedResolution.Dimension.Width * supportedResolution.Dimension.Height >
                    size.Width * size.Height)
                {
                    size = supportedResolution.Dimension;
                    maximumResolution = supportedResolution;
                }
            }

            return maximumResolution;
        }

        /// <summary>
        /// Smaller Than &lt; for CameraResolution
        /// </summary>
        public static bool operator <(CameraResolution res1, CameraResolution res2)
        {
            // Compares areas only, so 640x480 and 480x640 count as equal; both sides must be
            // non-null.
            return res1.Dimension.Width * res1.Dimension.Height < res2.Dimension.Width * res2.Dimension.Height;
        }

        /// <summary>
        /// Smaller Equals Than &lt;= for CameraResolution
        /// </summary>
        public static bool operator <=(CameraResolution res1, CameraResolution res2)
        {
            return res1.Dimension.Width * res1.Dimension.Height <= res2.Dimension.Width * res2.Dimension.Height;
        }

        /// <summary>
        /// Greater Than > for CameraResolution
        /// </summary>
        public static bool operator >(CameraResolution res1, CameraResolution res2)
        {
            return res1.Dimension.Width * res1.Dimension.Height > res2.Dimension.Width * res2.Dimension.Height;
        }

        /// <summary>
        /// Greater Equals Than >= for CameraResolution
        /// </summary>
        public static bool operator >=(CameraResolution res1, CameraResolution res2)
        {
            return res1.Dimension.Width * res1.Dimension.Height >= res2.Dimension.Width * res2.Dimension.Height;
        }

        /// <summary>
        /// Returns a deep copy of the object.
        /// </summary>
        /// <returns></returns>
        public CameraResolution Copy()
        {
            CameraResolution copy = new CameraResolution();

            copy._displayResolution = this._displayResolution;
            copy.Height = this.Height;
            copy.MaxMilliFPS = this.MaxMilliFPS;
            copy.MinMilliFPS = this.MinMilliFPS;
            copy._resolution = this._resolution;
            // A new list is made so that changes to the copy's frame rates do not affect the
            // original.
            copy.SupportedFrameRates = new List<int>(this.SupportedFrameRates);
            copy.Width = this.Width;
            copy.StreamLimit = this.StreamLimit;
            copy.ResolutionLimit = this.ResolutionLimit;

            return copy;
        }

        #region ICloneable Members

        /// <summary>
        /// Returns a cloned, deep copied version of the object.
        /// </summary>
        public object Clone()
        {
            return Copy();
        }

        #endregion

        #region IEquatable<CameraResolution> Members

        /// <summary>
        /// Returns whether this resolution equals the given resolution in size.
        /// </summary>
        public bool Equals(CameraResolution other)
        {
            if (other == null)
                return false;
            // Full equality also compares frame rates and limits, unlike
            // EqualsWithoutFPSAndLimits.
            if (MaxMilliFPS != other.MaxMilliFPS)
                return false;
            if (MinMilliFPS != other.MinMilliFPS)
                return false;
            if (!SupportedFrameRates.SequenceEqual(other.SupportedFrameRates))
                return false;
            if (StreamLimit != other.StreamLimit)
                return false;
            if (ResolutionLimit != other.ResolutionLimit)
                return false;
            return EqualsWithoutFPSAndLimits(other);
        }

        /// <summary>
        /// Returns whether this resolution equals the given resolution in size.
        /// </summary>
        public bool EqualsWithoutLimits(CameraResolution other)
        {
            if (other == null)
                return false;
            // int.MaxValue on the other side works as a wildcard for the maximum frame rate.
            if (MaxMilliFPS != other.MaxMilliFPS && other.MaxMilliFPS != int.MaxValue)
                return false;
            if (MinMilliFPS != other.MinMilliFPS)
                return false;
            if (!SupportedFrameRates.SequenceEqual(other.SupportedFrameRates))
                return false;
            return EqualsWithoutFPSAndLimits(other);
        }

        public bool EqualsWithoutFPSAndLimits(CameraResolution other)
        {
            if (other == null)
                return false;
            // If exactly one side has empty display text they differ; the Equals after it throws
            // when both are null.
            if (string.IsNullOrEmpty(DisplayResolution) ^ string.IsNullOrEmpty(other.DisplayResolution))
                return false;
            if (!DisplayResolution.Equals(other.DisplayResolution))
                return false;
            if (string.IsNullOrEmpty(Resolution) ^ string.IsNullOrEmpty(other.Resolution))
                return false;
            // Resolution hides text equal to "WxH", so 320x240 with text "320x240" matches one
            // with empty text.
            if (!string.IsNullOrEmpty(Resolution))
                return Resolution.Equals(other.Resolution) && Height == other.Height && Width == other.Width;
            return Height == other.Height && Width == other.Width;
        }

        /// <summary>
        /// Checks whether the property width and height are the same
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool EqualsOnlyResolution(CameraResolution other)
        {
            if (other == null)
                return false;
            return Height == other.Height && Width == other.Width;
        }

        #endregion

        #region object Members

        public override bool Equals(object obj)
        {
            return Equals(obj as CameraResolution);
        }

        public override int GetHashCode()
        {
            // Only the lower-cased display text is hashed; objects that are equal always have
            // equal display text, so the hash stays consistent with Equals.
            return DisplayResolution.ToLower().GetHashCode();
        }

        public int GetHashCode(CameraResolution cameraResolution)
        {
            return cameraResolution.GetHashCode();
        }

        #endregion


        [XmlIgnore]
        public string AspectRatio
        {
            get
            {
                if (Width > 0 && Height > 0)
                {
                    // Example: 1280x800 divides by 160 to give 8:5, which is then shown as 16:10.
                    int x = Width / GreatestCommonDivisor(Width, Height);
                    int y = Height / GreatestCommonDivisor(Width, Height);

                    // round 8:5 to 16:10
                    if (x == 8 && y == 5)
                    {
                        x = 16;
                        y = 10;
                    }

                    return x + ":" + y;
                }
                else
                    return "n/a";
            }
        }

        [XmlIgnore]
        public float AspectRatioAsFloat
        {
            get
            {
                if (Width > 0 && Height > 0)
                    return (float)Width / (float)Height;
                return 0.0f;
            }
        }

        private static int GreatestCommonDivisor(int n, int m)
        {
            // GCD by repeated subtraction; positive inputs are guaranteed by the caller's Width >
            // 0 && Height > 0 check.
            if (n != m)
            {
                if (n < m)
                {
                    return GreatestCommonDivisor(n, m - n);
                }
                return GreatestCommonDivisor(n - m, m);
            }
            return n;
        }

        public override string ToString()
        {
            return this.DisplayResolution;
        }

        /// <summary>
        /// Returns whether the resolution is in the given resolution array.
        /// </summary>
        public bool IsResolutionInList(CameraResolution[] resolutions)
        {
            // Compares width and height only and ignores text and frame rates.
            return resolutions.Any(res => this.Dimension.Width == res.Dimension.Width &&
                                          this.Dimension.Height == res.Dimension.Height);
        }

        /// <summary>
        /// Whether resolution is lower than the given resolution.
        /// </summary>
        /// <param name="resolution"></param>
        /// <returns></returns>
        public bool IsLowerThanResolution(CameraResolution resolution)
        {
            if (resolution == null)
                throw new ArgumentException("Argument resolution is null.");

            // The product can overflow int for very large dimensions.
            return Width * Height < resolution.Width * resolution.Height;
        }

        /// <summary>
        /// Whether resolution is higher than the given resolution.
        /// </summary>
        /// <param name="resolution"></param>
        /// <returns></returns>
        public virtual bool IsHigherThanResolution(CameraResolution resolution)
        {
            if (resolution == null)
                throw new ArgumentException("Argument resolution is null.");

            return Width * Height > resolution.Width * resolution.Height;
        }
    }
}
