/*
 * Describes the configurable options of one camera stream: codec, stream count, which UI fields
 * are hidden, frame-rate and I-frame limits, supported resolutions, transmission types and MPEG
 * profiles, plus RTSP and bitrate settings. Enum lists are stored as integer ID lists, and
 * [XmlIgnore] properties convert them on each access. Copy builds a deep copy of lists and
 * settings, Equals compares the stored fields one by one, and DisplayName hides stream names that
 * only repeat a codec name. UndefinedStream and Pelco2ndStreamProperty are shared static
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lanratra.Media.Contract.Enums;
using System.Xml.Serialization;


namespace SolneDor.Base
{
	/// <summary>
	/// Class to define the critera of one stream of a camera.
	/// </summary>
	[Serializable()]
	public class StreamDefinition : IEquatable<StreamDefinition>, ICloneable
	{
		#region public
		public int NoOfHWMDInputs = 0;
		public int MaxNumberOfStreams = 1;
		public bool HideFPSField;
		public bool HideIFrameField;
		public bool HideKompressionField;
		public bool HideBandwithField;
		public int DefaultMilliFPS = 1;
		public int EncodingIntervalMin = 1;
		public int EncodingIntervalMax = 1;
		/// <summary>
		/// Stored form of the transmission types; SupportedTransmissionTypes reads and replaces
		/// this list through int casts.
		/// </summary>
		public List<int> SupportedTransmissionTypeIDs;
		public MediaCodec StreamingMode;
		public List<CameraResolution> SupportedCameraResolutions;
		/// <summary>
		/// Index into SupportedCameraResolutions read by DefaultCameraResolution, which falls back
		/// when the index is out of range.
		/// </summary>
		public int DefaultCameraResolutionIndex;
		public int DefaultTransmissionTypeIndex;
		public List<int> SupportedMPEGProfileIDs;
		public int MinIFrameDistance = 1;
		public int MaxIFrameDistance = int.MaxValue;
		public RtspSettings RtspSettings = new RtspSettings();
		public BitrateSettings BitrateSettings = new BitrateSettings();

		public StreamDefinition()
		{
			SupportedCameraResolutions = new List<CameraResolution>();
			SupportedTransmissionTypeIDs = new List<int>();
			// Goes through the property setter, which sets SupportedMPEGProfileIDs to an empty
			// list.
			SupportedMPEGProfiles = new List<MPEGProfiles>();
		}
		/// <summary>
		/// Runs the parameterless constructor first, and the assignments below then overwrite its
		/// lists; the settings objects and resolution list are stored as given, so the caller
		/// shares them with this instance.
		/// </summary>
		public StreamDefinition(List<TransmissionType> supportedTransmissionTypes, MediaCodec streamingMode,
			int maxNumberOfStreams, bool hideFPSField, bool hideIFrameField, bool hideKompressionField,
			bool hideBandwithField, RtspSettings rtspSettings, BitrateSettings bitrateSettings, List<CameraResolution> supportedCameraResolutions) : this()
		{
			StreamingMode = streamingMode;
			SupportedTransmissionTypeIDs = new List<int>();
			// The setter converts the enum list into SupportedTransmissionTypeIDs, replacing the
			// list created on the line before; a null argument throws here.
			SupportedTransmissionTypes = supportedTransmissionTypes;
			MaxNumberOfStreams = maxNumberOfStreams;
			HideFPSField = hideFPSField;
			HideIFrameField = hideIFrameField;
			HideKompressionField = hideKompressionField;
			HideBandwithField = hideBandwithField;
			RtspSettings = rtspSettings;
			BitrateSettings = bitrateSettings;
			SupportedCameraResolutions = supportedCameraResolutions;
		}
		/// <summary>
		/// Same as the longer constructor, but the four Hide flags stay false.
		/// </summary>
		public StreamDefinition(List<TransmissionType> supportedTransmissionTypes, MediaCodec streamingMode,
	int maxNumberOfStreams, RtspSettings rtspSettings, BitrateSettings bitrateSettings, List<CameraResolution> supportedCameraResolutions) : this()
		{
			StreamingMode = streamingMode;
			SupportedTransmissionTypeIDs = new List<int>();
			SupportedTransmissionTypes = supportedTransmissionTypes;
			MaxNumberOfStreams = maxNumberOfStreams;
			RtspSettings = rtspSettings;
			BitrateSettings = bitrateSettings;
			SupportedCameraResolutions = supportedCameraResolutions;
		}

		public object Clone()
		{
			return this.Copy();
		}
		/// <summary>
		/// Lists, RtspSettings, BitrateSettings and each CameraResolution are copied rather than
		/// shared, so editing the copy leaves this instance unchanged; copying throws if any of
		/// them is null.
		/// </summary>
		public StreamDefinition Copy()
		{
			StreamDefinition streamDefinition = new StreamDefinition
			{
				NoOfHWMDInputs = NoOfHWMDInputs,
				MaxNumberOfStreams = MaxNumberOfStreams,
				DefaultMilliFPS = DefaultMilliFPS,
				HideFPSField = HideFPSField,
				HideIFrameField = HideIFrameField,
				HideKompressionField = HideKompressionField,
				HideBandwithField = HideBandwithField,
				EncodingIntervalMin = EncodingIntervalMin,
				EncodingIntervalMax = EncodingIntervalMax,
				Name = Name,
				SupportedTransmissionTypeIDs = new List<int>(SupportedTransmissionTypeIDs),
				StreamingMode = StreamingMode,
				RtspSettings = RtspSettings.Copy(),
				BitrateSettings = BitrateSettings.Copy(),
				SupportedCameraResolutions = SupportedCameraResolutions.Select(item => (CameraResolution)item.Clone()).ToList(),
				DefaultCameraResolutionIndex = DefaultCameraResolutionIndex,
				DefaultTransmissionTypeIndex = DefaultTransmissionTypeIndex,
				SupportedMPEGProfileIDs = new List<int>(SupportedMPEGProfileIDs),
				MinIFrameDistance = MinIFrameDistance,
				MaxIFrameDistance = MaxIFrameDistance,
			};
			return streamDefinition;
		}
		/// <summary>
		/// A single instance shared by every caller: codec Undefined, one stream, every Hide flag
		/// set and empty lists.
		/// </summary>
		public static StreamDefinition UndefinedStream = new StreamDefinition(new List<TransmissionType>(), MediaCodec.Undefined,
			1, true, true, true, true, new RtspSettings(), new BitrateSettings(), new List<CameraResolution>());
		#endregion

		#region Properties and Conversion methods for Lists

		public string Name = "";

		//Never display this...
		private List<String> _streamNamesToIgnore = new List<string> {"mjpeg", "h264", "mpeg4", "h.264", "h.263", "h263", "motion jpeg", "h265", "h.265"};

		public override bool Equals(object obj)
		{
			return Equals(obj as StreamDefinition);
		}

		public bool Equals(StreamDefinition other)
		{
			// List comparisons use SequenceEqual, so the same items in a different order make two
			// definitions unequal; a null Name on this side, or a null RtspSettings on either
			// side, throws instead of returning false.
			if (other == null)
				return false;

			if (HideBandwithField != other.HideBandwithField)
				return false;

			if (HideFPSField != other.HideFPSField)
				return false;

			if (HideIFrameField != other.HideIFrameField)
				return false;

			if (HideKompressionField != other.HideKompressionField)
				return false;

			if (MaxNumberOfStreams != other.MaxNumberOfStreams)
				return false;

			if (DefaultMilliFPS != other.DefaultMilliFPS)
				return false;

			if (NoOfHWMDInputs != other.NoOfHWMDInputs)
				return false;

			if (StreamingMode != other.StreamingMode)
				return false;

			if (!SupportedTransmissionTypeIDs.SequenceEqual(other.SupportedTransmissionTypeIDs))
				return false;

			if (!SupportedCameraResolutions.SequenceEqual(other.SupportedCameraResolutions))
				return false;

			if (!BitrateSettings.Equals(BitrateSettings, other.BitrateSettings))
				return false;

			if (!RtspSettings.Equals(RtspSettings, other.RtspSettings))
				return false;

			if (!SupportedMPEGProfiles.SequenceEqual(other.SupportedMPEGProfiles))
				return false;

			if (EncodingIntervalMax != other.EncodingIntervalMax)
				return false;

			if (EncodingIntervalMin != other.EncodingIntervalMin)
				return false;

			if (DefaultTransmissionTypeIndex != other.DefaultTransmissionTypeIndex)
				return false;

			if (DefaultCameraResolutionIndex != other.DefaultCameraResolutionIndex)
				return false;

			if (!Name.Equals(other.Name))
				return false;

			if (!DisplayName.Equals(other.DisplayName))
				return false;

			if (MinIFrameDistance != other.MinIFrameDistance)
				return false;

			if (MaxIFrameDistance != other.MaxIFrameDistance)
				return false;

			return true;
		}

		public int GetHashCode(StreamDefinition streamDefinition)
		{
			return streamDefinition.GetHashCode();
		}

		public override int GetHashCode()
		{
			// Sums four values; because addition commutes, MaxNumberOfStreams 2 with port 554 and
			// MaxNumberOfStreams 1 with port 555 give the same hash when the other two terms
			// match.
			return StreamingMode.Value + MaxNumberOfStreams + RtspSettings.DefaultRtspPort + BitrateSettings.MinBandwidth;
		}

		[XmlIgnore]
		public string DisplayName
		{
			// Falls back to the codec alone when the name is empty or only repeats a codec name;
			// for example Name " H264" trims and lowercases to "h264", which is in the ignore
			// list, so the result is StreamingMode.ToString(), while Name "Stream 2" gives "Stream
			// 2 (" followed by the codec and ")".
			get
			{
				if (FilteredStreamName.Equals(String.Empty))
					return StreamingMode.ToString();
				return Name + " (" + StreamingMode + ")";
			}
		}

		public string FilteredStreamName
		{
			get
			{
				// Matching uses the trimmed, lower-cased name, but a name that is not ignored is
				// returned untrimmed.
				if (_streamNamesToIgnore.Contains(Name.Trim().ToLower()))
					return "";
				return Name;
			}
		}

		public override string ToString()
		{
			return DisplayName;
		}

		[XmlIgnore]
		public List<TransmissionType> SupportedTransmissionTypes
		{
			// Each get builds a new converted list, so adding to the returned list does not change
			// SupportedTransmissionTypeIDs; assign the property to change it.
			get { return SupportedTransmissionTypeIDs.ConvertAll(delegate(int t) { return (TransmissionType)t; }); }
			set { SupportedTransmissionTypeIDs = value.ConvertAll(delegate(TransmissionType t) { return (int)t; }); }
		}

		[XmlIgnore]
		public Codec StreamingModeProperty
		{
			// Maps MediaCodec to Codec by its integer Value; the setter goes the other way through
			// MediaCodec.Parse.
			get { return (Codec)Enum.ToObject(typeof(Codec), StreamingMode.Value); }
			set { StreamingMode = MediaCodec.Parse(value); }
		}

		[XmlIgnore]
		public CameraResolution DefaultCameraResolution
		{
			get
			{
				// Example: with three resolutions and index 5 this test fails and the list is not
				// empty, so element 0 is returned; with no resolutions CameraResolution.Undefined
				// is returned.
				if (SupportedCameraResolutions.Count > DefaultCameraResolutionIndex)
				{
					return SupportedCameraResolutions[DefaultCameraResolutionIndex];
				}
				else if (SupportedCameraResolutions.Count == 0)
				{
					return CameraResolution.Undefined;
				}
				else
					return SupportedCameraResolutions[0];
			}
		}

		[XmlIgnore]
		public TransmissionType DefaultTransmissionType
		{
			get
			{
				// Unlike DefaultCameraResolution, an out-of-range index gives
				// TransmissionType.Unknown rather than the first entry; each
				// SupportedTransmissionTypes access converts the ID list anew.
				if (SupportedTransmissionTypes.Count > DefaultTransmissionTypeIndex)
					return SupportedTransmissionTypes[DefaultTransmissionTypeIndex];
				return TransmissionType.Unknown;
			}
		}

		[XmlIgnore]
		public List<MPEGProfiles> SupportedMPEGProfiles
		{
			get
			{
				return
					SupportedMPEGProfileIDs.ConvertAll(
						delegate (int t) { return (MPEGProfiles)t; });
			}
			set
			{
				SupportedMPEGProfileIDs =
					value.ConvertAll(delegate (MPEGProfiles t) { return (int)t; });
			}
		}

		#endregion

		#region Pelco Stream Porperties

		/// <summary>
		/// Backing instance for Pelco2ndStream with a single Default resolution; every caller of
		/// the property receives this same object.
		/// </summary>
		public static StreamDefinition Pelco2ndStreamProperty = new StreamDefinition(new List<TransmissionType>(), MediaCodec.Undefined,
			1, true, true, true, true, new RtspSettings(), new BitrateSettings(), new List<CameraResolution>(new CameraResolution[]
					  {
						new CameraResolution("","Default",  1, 1, 12000),
					  }));

		public static StreamDefinition Pelco2ndStream
		{
			// Each get rewrites Name and the four Hide flags on the shared static instance before
			// returning it, so those five values are reset on every access, while any other change
			// a caller makes persists for all later callers.
			get
			{
				Pelco2ndStreamProperty.Name = "Stream 2";

				Pelco2ndStreamProperty.HideKompressionField = true;
				Pelco2ndStreamProperty.HideFPSField = true;
				Pelco2ndStreamProperty.HideBandwithField = true;
				Pelco2ndStreamProperty.HideIFrameField = true;

				return Pelco2ndStreamProperty;
			}
		}

		#endregion
	}
}
