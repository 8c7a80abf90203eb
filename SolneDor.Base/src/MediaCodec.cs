/*
 * Wraps an integer codec number in a comparable value type with named static instances. Most are
 * built from members of the Codec enum and a few from raw integers. Equality, hashing and cloning
 * all go through Value alone, so two instances with the same number are interchangeable. ToString,
 * which Name reuses, gives the display text, and GetMediaCodecFromText maps that text back through
 * a fixed dictionary. MediaSubTypeGuid maps a codec to a media subtype GUID, and the Is... methods
 * classify a codec by comparing Value against fixed sets of the named instances.
 */
using System;
using System.Collections.Generic;
using Lanratra.Media.Contract.Enums;

namespace SolneDor.Base
{
    /// <summary>
    /// Represents a value type storing a static codec value similiar to .NET's Enum.
    /// </summary>
    public struct MediaCodec : IEquatable<MediaCodec>, ICloneable
    {
        /// <summary>
        /// Static fields are initialized in textual order; this logger is used only by
        /// MediaSubTypeGuid when no GUID matches.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaCodec));

        /// <summary>
        /// Nothing defined
        /// </summary>
        public static readonly MediaCodec Unknown = new MediaCodec(Codec.Unknown);

        /// <summary>
        /// G.711 µ-law
        /// </summary>
        public static readonly MediaCodec G711µLaw = new MediaCodec(Codec.G711_uLaw);

        /// <summary>
        /// G.726
        /// </summary>
        public static readonly MediaCodec G726 = new MediaCodec(Codec.G726);

        /// <summary>
        /// AAC
        /// </summary>
        public static readonly MediaCodec AAC = new MediaCodec(Codec.AAC);

        /// <summary>
        /// PCM
        /// </summary>
        public static readonly MediaCodec PCM = new MediaCodec(Codec.PCM);

        /// <summary>
        /// MPEG4
        /// </summary>
        public static readonly MediaCodec MPEG4 = new MediaCodec(Codec.MPEG4);

        /// <summary>
        /// H.264 
        /// </summary>
        public static readonly MediaCodec H264 = new MediaCodec(Codec.H264);

        /// <summary>
        /// H.263
        /// </summary>
        public static readonly MediaCodec H263 = new MediaCodec(Codec.H263);

        /// <summary>
        /// H.263 VCS
        /// </summary>
        public static readonly MediaCodec H263VCS = new MediaCodec(Codec.H263VCS);

        /// <summary>
        /// G.711 a-law
        /// </summary>
        public static readonly MediaCodec G711aLaw = new MediaCodec(Codec.G711_aLaw);

        /// <summary>
        /// Motion JPEG
        /// </summary>
        public static readonly MediaCodec MJPEG = new MediaCodec(Codec.MJPEG);

        /// <summary>
        /// MxPEG
        /// </summary>
        public static readonly MediaCodec MxPEG = new MediaCodec(Codec.MXPEG);

        /// <summary>
        /// RTSP
        /// </summary>
        public static readonly MediaCodec RTSP = new MediaCodec(Codec.RTSP);

        /// <summary>
        /// Undefined
        /// </summary>
        public static readonly MediaCodec Undefined = new MediaCodec(Codec.Undefined);

        /// <summary>
        /// RGB24
        /// </summary>
        public static readonly MediaCodec RGB24 = new MediaCodec(14);

        /// <summary>
        /// RGB32
        /// </summary>
        public static readonly MediaCodec RGB32 = new MediaCodec(15);

        /// <summary>
        /// RGB32 compatible codec, because YUV are forced to RGB
        /// </summary>
        public static readonly MediaCodec GRAY8 = new MediaCodec(16);

        /// <summary>
        /// AVC1
        /// </summary>
        public static readonly MediaCodec AVC1 = new MediaCodec(Codec.AVC1);

        /// <summary>
        /// YUV MediaFrame containing GRAY, UYVY and RGB images
        /// </summary>
        public static readonly MediaCodec YUV = new MediaCodec(18);

        /// <summary>
        /// YUV Frame, UYVY 16bit with Y one byte
        /// </summary>
        public static readonly MediaCodec YOnly = new MediaCodec(19);

        /// <summary>
        /// H265
        /// </summary>
        public static readonly MediaCodec H265 = new MediaCodec(Codec.H265);

        /// <summary>
        /// MJPEG video
        /// </summary>
        private static readonly Guid GuidMJPEG = new Guid("47504a4d-0000-0010-8000-00aa00389b71");

        /// <summary>
        /// RGB24 - 24bit
        /// </summary>
        private static readonly Guid GuidRGB24 = new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770");

        /// <summary>
        /// RGB32 - 32bit
        /// </summary>
        private static readonly Guid GuidRGB32 = new Guid("e436eb7e-524f-11ce-9f53-0020af0ba770");

        /// <summary>
        /// YUV 422-888
        /// </summary>
        private static readonly Guid GuidYUV = new Guid("3231564e-0000-0010-8000-00aa00389b71");

        /// <summary>
        /// MPEG4 DX50
        /// </summary>
        private static readonly Guid GuidMPEG4DX50 = new Guid("30355844-0000-0010-8000-00aa00389b71");

        /// <summary>
        /// MPEG4 MS
        /// </summary>
        private static readonly Guid GuidMPEG4MS = new Guid("3447504D-0000-0010-8000-00aa00389b71");

        /// <summary>
        /// H263
        /// </summary>
        private static readonly Guid GuidH263 = new Guid("33363268-0000-0010-8000-00aa00389b71");

        /// <summary>
        /// H.264
        /// </summary>
        private static readonly Guid GuidH264 = new Guid("34363248-0000-0010-8000-00AA00389B71");

        /// <summary>
        /// H265
        /// </summary>
        private static readonly Guid GuidH265 = new Guid("43564548-0000-0010-8000-00AA00389B71");

        /// <summary>
        /// AVC1
        /// </summary>
        private static readonly Guid GuidAVC1 = new Guid("31637661-0000-0010-8000-00AA00389B71");

        /// <summary>
        /// MxPEG
        /// </summary>
        private static readonly Guid GuidMxPEG = new Guid("4750584D-0000-0010-8000-00AA00389B71");

        /// <summary>
        /// PCM - standard WAV format
        /// </summary>
        private static readonly Guid GuidPCM = new Guid("00000001-0000-0010-8000-00aa00389b71");

        /// <summary>
        /// G726
        /// </summary>
        private static readonly Guid GuidG726 = new Guid("00000045-0000-0010-8000-00AA00389B71");

        /// <summary>
        /// G711 a-law
        /// </summary>
        private static readonly Guid GuidG711aLaw = new Guid("9E17EE50-CDFC-11CF-9A9D-00AA00B7DAD1");

        /// <summary>
        /// G711 µ-law
        /// </summary>
        private static readonly Guid GuidG711µLaw = new Guid("827FA280-CDFC-11CF-9A9D-00AA00B7DAD1");

        /// <summary>
        /// AAC
        /// </summary>
        private static readonly Guid GuidAAC = new Guid("000000FF-0000-0010-8000-00AA00389B71");


        /// <summary>
        /// MPEG4 XVID
        /// </summary>
        public static Guid GuidMPEG4XVID = new Guid("44495658-0000-0010-8000-00aa00389b71");
        /// <summary>
        /// MPEG4 MP4V
        /// </summary>
        public static Guid GuidMPEG4MP4V = new Guid("5634504D-0000-0010-8000-00aa00389b71");



        /// <value>
        /// A numeric value that represents this MediaCodec value.
        /// </value>
        public int Value { get; set; }


        /// <value>
        /// A name of this codec Value, based on the Enumeration values.
        /// </value>
        [System.Xml.Serialization.XmlIgnore]
        public string Name
        {
            get
            {
                // Name has no state of its own: it is recomputed from Value on every read, so it
                // follows any change to Value, and it can be localized text for Unknown and
                // Undefined; XmlIgnore leaves only Value in serialized output.
                return ToString();
            }
        }

        /// <summary>
        /// The constructors are private, so outside code gets instances from the static fields,
        /// from Parse, or from default(MediaCodec), whose Value is 0; the public Value setter can
        /// still change an instance afterwards.
        /// </summary>
        private MediaCodec(int value)
        {
            Value = value;
        }

        private MediaCodec(Codec codec)
        {
            Value = (int)codec;
        }

        /// <summary>
        /// Compares only Value, so Parse(Codec.H264) == H264 is true even though they are separate
        /// instances.
        /// </summary>
        public static bool operator ==(MediaCodec x, MediaCodec y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(MediaCodec x, MediaCodec y)
        {
            return !(x.Value == y.Value);
        }

        /// <summary>
        /// No range check: any Codec value, including an int cast to Codec that has no named
        /// member, produces an instance carrying that number.
        /// </summary>
        public static MediaCodec Parse(Codec codec)
        {
            return new MediaCodec((int)codec);
        }

        /// <summary>
        /// Returns false for null and for boxed values of other types; a boxed MediaCodec is
        /// unboxed and compared by Value through Equals(MediaCodec).
        /// </summary>
        public override bool Equals(object o)
        {
           
            if (o == null)
            {
                return false;
            }
            if (o is MediaCodec)
            {
                MediaCodec other = (MediaCodec)o;
                return Equals(other);
            }
            return false;

        }

        public bool Equals(MediaCodec other)
        {
            return this == other;
        }

        /// <summary>
        /// Returning Value keeps hashing consistent with ==, so equal codecs land in the same
        /// bucket of a hash-based collection.
        /// </summary>
        public override int GetHashCode()
        {
            return Value;
        }

        /// <summary>
        /// Hashes the argument, not this instance; it has the shape of
        /// IEqualityComparer&lt;MediaCodec&gt;.GetHashCode, although the struct does not declare
        /// that interface.
        /// </summary>
        public int GetHashCode(MediaCodec mediaCodec)
        {
            return mediaCodec.GetHashCode();
        }

        /// <summary>
        /// Returns a boxed instance with the same Value, so it equals the original.
        /// </summary>
        public object Clone()
        {
            return new MediaCodec(this.Value);
        }

        /// <summary>
        /// True only for AAC, the two G.711 variants, G.726 and PCM.
        /// </summary>
        public bool IsAudioCodec()
        {
            if (this.Value == AAC.Value || this.Value == G711µLaw.Value || this.Value == G711aLaw.Value || this.Value == G726.Value ||
                this.Value == PCM.Value)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Is not valid after Migration from Codec.cs to MediaCodec.cs
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public bool IsVideoCodec()
        {
            // Anything that is not audio and is neither Undefined nor Unknown counts as video, so
            // RTSP and numbers with no named instance also return true.
            if (this.IsAudioCodec() == false && this.Value != MediaCodec.Undefined.Value && this.Value != MediaCodec.Unknown.Value)
                return true;
            else
                return false;
        }

        /// <summary>
        /// True only for H.263, H.263 VCS, H.264, H.265, MPEG4 and AVC1; MJPEG and MxPEG return
        /// false.
        /// </summary>
        public bool IsStreamingCodec()
        {
            if (this.Value == H263VCS.Value || this.Value == H263.Value ||
                this.Value == H264.Value || this.Value == MPEG4.Value ||
                this.Value == H265.Value || this.Value == AVC1.Value)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The streaming set from IsStreamingCodec plus RTSP.
        /// </summary>
        public bool IsAudioAvailableToVideo()
        {
            if (this.Value == H263VCS.Value || this.Value == H263.Value ||
                this.Value == H264.Value || this.Value == H265.Value || this.Value == MPEG4.Value ||
                this.Value == AVC1.Value || this.Value == RTSP.Value)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checked in order with ==. H263VCS shares GuidH263 with H263, and MPEG4 returns the DX50
        /// GUID, so a GUID does not always identify one codec. The public XVID and MP4V GUIDs are
        /// never returned here.
        /// </summary>
        public Guid MediaSubTypeGuid
        {
            get
            {
                if (this == AAC)
                    return GuidAAC;
                if (this == G711µLaw)
                    return GuidG711µLaw;
                if (this == G711aLaw)
                    return GuidG711aLaw;
                if (this == G726)
                    return GuidG726;
                if (this == H263)
                    return GuidH263;
                if (this == H263VCS)
                    return GuidH263;
                if (this == H264)
                    return GuidH264;
                if (this == H265)
                    return GuidH265;
                if (this == MJPEG)
                    return GuidMJPEG;
                if (this == MPEG4)
                    return GuidMPEG4DX50;
                if (this == MxPEG)
                    return GuidMxPEG;
                if (this == PCM)
                    return GuidPCM;
                if (this == RGB24)
                    return GuidRGB24;
                if (this == RGB32)
                    return GuidRGB32;
                if (this == AVC1)
                    return GuidAVC1;
                if (this == YUV)
                    return GuidYUV;

                // Codecs without an entry above, such as GRAY8, YOnly, Unknown, Undefined and
                // RTSP, reach this point: an error is logged and Guid.Empty is returned, which
                // callers can test for.
                Log.Error("MediaSubTypeGuid", "Could not find GUID for MediaSubType " + ToString());
                return Guid.Empty;
            }
        }

        public override string ToString()
        {
            // Switches on the raw number; YUV and YOnly are matched by their literal values, and
            // any number that matches no case falls to the default, which gets the same localized
            // text as Codec.Unknown.
            switch (Value)
            {
                case (int)Codec.Unknown:
                    {
                        // Localized from resources, unlike the fixed labels below; TextToCodec
                        // uses the same resource value as its key, so the text maps back to
                        // Unknown.
                        return TextResources.Resource1.Unknown;
                    }
                case (int)Codec.G711_uLaw:
                    {
                        return "G.711 µ-law";
                    }
                case (int)Codec.G726:
                    {
                        return "G.726";
                    }
                case (int)Codec.AAC:
                    {
                        return "AAC";
                    }
                case (int)Codec.PCM:
                    {
                        return "PCM";
                    }
                case (int)Codec.MPEG4:
                    {
                        return "MPEG4";
                    }
                case (int)Codec.H264:
                    {
                        return "H.264";
                    }
                case (int)Codec.H263:
                    {
                        return "H.263";
                    }
                case (int)Codec.H263VCS:
                    {
                        return "H.263 VCS";
                    }
                case (int)Codec.G711_aLaw:
                    {
                        return "G.711 a-law";
                    }
                case (int)Codec.MJPEG:
                    {
                        return "Motion JPEG";
                    }
                case (int)Codec.MXPEG:
                    {
                        return "MxPEG";
                    }
                case (int)Codec.RTSP:
                    {
                        return "RTSP";
                    }
                case (int)Codec.Undefined:
                    {
                        return TextResources.Resource1.Configuration_Undefined;
                    }
                case (int)Codec.AVC1:
                    {
                        return "AVC1";
                    }
                case 18:
                    {
                        return "YUV";
                    }
                case 19:
                    {
                        return "YOnly";
                    }
                case (int)Codec.H265:
                    {
                        return "H.265";
                    }
                default:
                    {
                        return TextResources.Resource1.Unknown;
                    }
            }
        }

        /// <summary>
        /// Built once at type initialization, after the codec fields above it, so every value is
        /// already set and the two resource texts are read only at that moment. Keys are the
        /// ToString texts; RGB24, RGB32, GRAY8, YUV and YOnly have no entry. The initializer calls
        /// Add, which throws on a duplicate key, so the resource texts must differ from each other
        /// and from the fixed labels.
        /// </summary>
        private static readonly Dictionary<string, MediaCodec> TextToCodec = new Dictionary<string, MediaCodec>
        {
            {
                TextResources.Resource1.Unknown, Unknown
            },
            { "G.711 µ-law", G711µLaw },
            {"G.726", G726 },
            {"AAC", AAC },
            {"PCM", PCM },
            {"MPEG4", MPEG4 },
            {"H.264", H264},
            {"H.263", H263},
            {"H.263 VCS", H263VCS},
            {"G.711 a-law", G711aLaw},
            {"Motion JPEG", MJPEG},
            {"MxPEG", MxPEG},
            { "RTSP", RTSP},
            {
                TextResources.Resource1.Configuration_Undefined, Undefined
            },
            {"AVC1", AVC1 },
            { "H.265", H265 }
        };

        /// <summary>
        /// Inverse of ToString for the entries in TextToCodec: "H.264" yields H264, while "YUV",
        /// "h.264" or any other unmatched text yields Unknown, because the default comparer is
        /// ordinal and case-sensitive. A null text makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static MediaCodec GetMediaCodecFromText(string text)
        {
            if (TextToCodec.TryGetValue(text, out MediaCodec codec))
            {
                return codec;
            }

            return Unknown;
        }
    }

}
