/*
 * Describes a device model and what it can do, as public fields and properties that XML
 * serialization reads and writes. Several values are held twice: an enum or typed view marked
 * XmlIgnore sits over a long or list field, and only that field is serialized, so the view is
 * always computed from it. The parameterless constructor gives every reference member an empty or
 * default object. This matters because Copy dereferences those members without null checks, and
 * Equals turns any resulting exception into false. The NoOf… properties read AvailableIOs as
 * counts and rewrite it from counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SolneDor.Base
{
    [Serializable]
    public class DeviceDefinition
    {
        #region Values

        /// <summary>
        /// Type is kept out of XML; its value is serialized through the long EntityType property
        /// near the end of the class.
        /// </summary>
        [XmlIgnore]
        public EntityType Type;
        public string Name { get; set; }
        public string Manufacturer;
        public string Signature;
        public string Mac { get; set; }
        public string SerialNumber { get; set; }
        public List<string> Comments;
        public long DefaultMediaID;
        [XmlIgnore]
        public BlobID DefaultMediaBlob
        {
            // Enum.ToObject accepts any long, so an ID with no named BlobID member still converts.
            // The setter stores the numeric value back into DefaultMediaID, the field that is
            // serialized.
            get { return (BlobID)Enum.ToObject(typeof(BlobID), DefaultMediaID); }
            set { DefaultMediaID = (long)value; }
        }
        public List<string> SupportedApiVersions;
        public string DefaultApiVersion;
        public bool CountFirstChannelOnly;

        /// <summary>
        /// Supported Channels
        /// </summary>
        public int NoOfCams = 1;

        /// <summary>
        /// Definitions for virtual cameras
        /// </summary>
        public VirtualCameraDefinition VirtualCameraDefinition;

        /// <summary>
        /// All supported VideoSources EntityTypes
        /// </summary>
        public List<long> SupportedVideoSourceEntityTypes;

        /// <summary>
        /// Typed view over SupportedVideoSourceEntityTypes. Each get builds a new list, so adding
        /// to the returned list does not change the definition; assign a whole list instead.
        /// </summary>
        [XmlIgnore]
        public List<EntityType> SupportedVideoSourceTypes
        {
            get
            {
                return SupportedVideoSourceEntityTypes.ConvertAll(t => (EntityType)t);
            }
            set
            {
                // A null value throws here. The stored list is a converted copy, so later changes
                // to the caller's list are not seen.
                SupportedVideoSourceEntityTypes = value.ConvertAll(t => (long)t);
            }
        }

        public DeviceNetworkDefinition DeviceNetworkDefinition;
        public List<CaptureModeDefinition> SupportedCaptureModes;
        public int DefaultCaptureModeIndex;
        [XmlIgnore]
        public CaptureModeDefinition DefaultCaptureMode
        {
            // Indexes SupportedCaptureModes directly, so DefaultCaptureModeIndex must lie inside
            // the list. A fresh definition has an empty list and index 0, so reading this property
            // then throws ArgumentOutOfRangeException.
            get { return SupportedCaptureModes[DefaultCaptureModeIndex]; }
        }
        public ImageRotationCapabilities ImageRotationCapabilities;
        public AudioCapabilities AudioCapabilities;
        public List<InputOutputCapabilities> AvailableIOs;
        public MiscVideoServerCapabilities MiscVideoServerCapabilities;
        public List<DeviceGroups> DeviceGroupMemberships { get; set; }
        public List<OnvifEventDefinition> SupportedOnvifEvents;
        public List<GenericEventDefinition> SupportedGenericEvents;

        /// <summary>
        /// Entity definition for video sources.
        /// Only some old devices support different definitions for each video source.
        /// </summary>
        [XmlArray("VideoSourcesDefinition")]
        [XmlArrayItem("VideoSource")]
        public List<VideoSourceCapabilities> VideoSourceCapabilities { get; set; } = new List<VideoSourceCapabilities>();

        public ArchiveLimitations ArchiveLimitations;

        /// <summary>
        /// The supported EdgeStorage playback speeds for video exports.
        /// Only needed if capability "VideoSourceEdgeStorage" and if the device does not support all defined playback speeds.
        /// </summary>
        [XmlArray("SupportedEdgeStoragePlaybackSpeeds")]
        [XmlArrayItem("EdgeStoragePlaybackSpeed")]
        public List<EdgeStoragePlaybackSpeed> SupportedEdgeStoragePlaybackSpeeds { get; set; } = new List<EdgeStoragePlaybackSpeed>();

        #endregion Values




        #region Init

        /// <summary>
        /// Gives every reference member a non-null value, so that Copy and Equals find lists and
        /// sub-objects to work on. VideoSourceCapabilities and SupportedEdgeStoragePlaybackSpeeds
        /// get theirs from their property initializers. Numeric fields keep their defaults:
        /// DefaultMediaID 0, DefaultCaptureModeIndex 0, CountFirstChannelOnly false, and NoOfCams 1
        /// from its initializer.
        /// </summary>
        public DeviceDefinition()
        {
            Type = SolneDor.Base.EntityType.Entity;
            Name = "TestTestTest";
            Manufacturer = "";
            Signature = "";
            Mac = "";

            SerialNumber = "";

            SupportedApiVersions = new List<string>();
            DefaultApiVersion = @"1.0";

            VirtualCameraDefinition = new VirtualCameraDefinition();
            // Goes through the property setter, which leaves SupportedVideoSourceEntityTypes as an
            // empty list of longs.
            SupportedVideoSourceTypes = new List<EntityType>();
            DeviceNetworkDefinition = new DeviceNetworkDefinition();
            SupportedCaptureModes = new List<CaptureModeDefinition>();
            AvailableIOs = new List<InputOutputCapabilities>();

            ImageRotationCapabilities = new ImageRotationCapabilities();
            ArchiveLimitations = new ArchiveLimitations();
            AudioCapabilities = new AudioCapabilities();
            MiscVideoServerCapabilities = new MiscVideoServerCapabilities();

            DeviceGroupMemberships = new List<DeviceGroups>();
            SupportedOnvifEvents = new List<OnvifEventDefinition>();
            SupportedGenericEvents = new List<GenericEventDefinition>();

            Comments = new List<string>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first. Members without a parameter here keep
        /// those defaults: Signature, Comments, CountFirstChannelOnly, ArchiveLimitations,
        /// DeviceGroupMemberships, the two event lists and the two XML arrays. Arguments are stored
        /// as given, so a null argument replaces the default with null.
        /// </summary>
        public DeviceDefinition(
            EntityType type,
            string name,
            string manufacturer,
            string mac,
            string serialNumber,
             long defaultMediaID,
            List<string> supportedApiVersions,
            string defaultApiVersion,
            int noOfCams,
            VirtualCameraDefinition virtualCameraDefinition,
            List<EntityType> supportedVideoSourceTypes,
            DeviceNetworkDefinition deviceNetworkDefinition,
            List<CaptureModeDefinition> supportedCaptureModes,
            int defaultCaptureModeIndex,
            List<InputOutputCapabilities> availableIOs,
            ImageRotationCapabilities imageRotationCapabilities,
            AudioCapabilities audioCapabilities,
            MiscVideoServerCapabilities miscDeviceCapabilities)
            : this()
        {
            Type = type;
            Name = name;
            Manufacturer = manufacturer;

            DefaultMediaID = defaultMediaID;
            SupportedApiVersions = supportedApiVersions;
            DefaultApiVersion = defaultApiVersion;
            Mac = mac;
            SerialNumber = serialNumber;

            NoOfCams = noOfCams;
            VirtualCameraDefinition = virtualCameraDefinition;
            // Only this list is converted into a new one, by the setter. The other lists and
            // objects passed in are kept by reference, so the caller and this definition share
            // them.
            SupportedVideoSourceTypes = supportedVideoSourceTypes;
            DeviceNetworkDefinition = deviceNetworkDefinition;
            SupportedCaptureModes = supportedCaptureModes;
            DefaultCaptureModeIndex = defaultCaptureModeIndex;
            AvailableIOs = availableIOs;
            ImageRotationCapabilities = imageRotationCapabilities;
            AudioCapabilities = audioCapabilities;
            MiscVideoServerCapabilities = miscDeviceCapabilities;
        }

        #endregion Init






        #region Methods

        /// <summary>
        /// Returns true only if every compared member matches. It checks in order and stops at the
        /// first difference. Lists use SequenceEqual, so element order matters and each element
        /// uses its own Equals; sub-objects use their types' static Equals. VideoSourceCapabilities
        /// and SupportedEdgeStoragePlaybackSpeeds are not compared, so differences there still give
        /// true.
        /// </summary>
        public static bool Equals(DeviceDefinition deviceDefinition1, DeviceDefinition deviceDefinition2)
        {
            try
            {
                // Settles the null cases first: two nulls are equal and one null is not. The
                // member comparison only runs when both definitions exist.
                if (IsNull(deviceDefinition1, deviceDefinition2, out bool equals)) return equals;

                if (!AudioCapabilities.Equals(deviceDefinition1.AudioCapabilities, deviceDefinition2.AudioCapabilities)) return false;

                // SequenceEqual throws on a null list. The catch below turns that into a false
                // result instead of an exception for the caller.
                if (!deviceDefinition1.AvailableIOs.SequenceEqual(deviceDefinition2.AvailableIOs)) return false;

                if (!deviceDefinition1.DeviceGroupMemberships.SequenceEqual(deviceDefinition2.DeviceGroupMemberships)) return false;

                if (deviceDefinition1.DefaultApiVersion != deviceDefinition2.DefaultApiVersion) return false;

                if (deviceDefinition1.CountFirstChannelOnly != deviceDefinition2.CountFirstChannelOnly) return false;

                if (deviceDefinition1.DefaultCaptureModeIndex != deviceDefinition2.DefaultCaptureModeIndex) return false;

                if (deviceDefinition1.DefaultMediaID != deviceDefinition2.DefaultMediaID) return false;

                if (!DeviceNetworkDefinition.Equals(deviceDefinition1.DeviceNetworkDefinition, deviceDefinition2.DeviceNetworkDefinition)) return false;

                if (deviceDefinition1.EntityType != deviceDefinition2.EntityType) return false;

                if (!ImageRotationCapabilities.Equals(deviceDefinition1.ImageRotationCapabilities, deviceDefinition2.ImageRotationCapabilities)) return false;

                if (!ArchiveLimitations.Equals(deviceDefinition1.ArchiveLimitations, deviceDefinition2.ArchiveLimitations)) return false;

                if (deviceDefinition1.Manufacturer != deviceDefinition2.Manufacturer) return false;

                if (deviceDefinition1.Mac != deviceDefinition2.Mac) return false;

                if (deviceDefinition1.SerialNumber != deviceDefinition2.SerialNumber) return false;

                if (!MiscVideoServerCapabilities.Equals(deviceDefinition1.MiscVideoServerCapabilities, deviceDefinition2.MiscVideoServerCapabilities)) return false;

                if (deviceDefinition1.Name != deviceDefinition2.Name) return false;

                if (deviceDefinition1.NoOfCams != deviceDefinition2.NoOfCams) return false;

                if (!deviceDefinition1.SupportedApiVersions.SequenceEqual(deviceDefinition2.SupportedApiVersions)) return false;

                if (!deviceDefinition1.SupportedVideoSourceEntityTypes.SequenceEqual(deviceDefinition2.SupportedVideoSourceEntityTypes)) return false;

                if (!deviceDefinition1.SupportedCaptureModes.SequenceEqual(deviceDefinition2.SupportedCaptureModes)) return false;

                if (deviceDefinition1.Type != deviceDefinition2.Type) return false;

                if (deviceDefinition1.Signature != deviceDefinition2.Signature) return false;

                if (!VirtualCameraDefinition.Equals(deviceDefinition1.VirtualCameraDefinition, deviceDefinition2.VirtualCameraDefinition)) return false;

                if (!deviceDefinition1.Comments.SequenceEqual(deviceDefinition2.Comments)) return false;

                if (!deviceDefinition1.SupportedOnvifEvents.SequenceEqual(deviceDefinition2.SupportedOnvifEvents)) return false;

                if (!deviceDefinition1.SupportedGenericEvents.SequenceEqual(deviceDefinition2.SupportedGenericEvents)) return false;
            }
            catch (Exception ex)
            {
                // Any exception, such as a null list or a null sub-object in one definition, is
                // logged at info level and reported as not equal.
                Log.Info("Equals", "Return false. Exception comparing definitions: " + ex.GetType().Name + ", " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when null state alone decides the result, and sets equals to that result.
        /// Returns false, with equals false, when both are non-null and the caller must compare
        /// members.
        /// </summary>
        private static bool IsNull(DeviceDefinition deviceDefinition1, DeviceDefinition deviceDefinition2, out bool equals)
        {
            if (deviceDefinition1 == null && deviceDefinition2 == null)
            {
                equals = true;
                return true;
            }
            else if (deviceDefinition1 == null)
            {
                equals = false;
                return true;
            }
            else if (deviceDefinition2 == null)
            {
                equals = false;
                return true;
            }

            equals = false;
            return false;
        }

        /// <summary>
        /// Builds a copy whose lists are all new. String, number, IO and group lists are copied
        /// element by element into new lists. Sub-objects and list items go through their own Copy
        /// or Clone. Every member used here must be non-null, or the call throws
        /// NullReferenceException or ArgumentNullException.
        /// </summary>
        public DeviceDefinition Copy()
        {
            return new DeviceDefinition
            {
                Type = Type,
                Name = Name,
                Manufacturer = Manufacturer,
                Signature = Signature,
                Mac = Mac,
                SerialNumber = SerialNumber,
                Comments = new List<string>(Comments),

                DefaultMediaID = DefaultMediaID,

                SupportedApiVersions = new List<string>(SupportedApiVersions),
                DefaultApiVersion = DefaultApiVersion,
                CountFirstChannelOnly = CountFirstChannelOnly,
                NoOfCams = NoOfCams,
                VirtualCameraDefinition = VirtualCameraDefinition.Copy(),

                SupportedVideoSourceEntityTypes = new List<long>(SupportedVideoSourceEntityTypes),

                DeviceNetworkDefinition = DeviceNetworkDefinition.Copy(),
                SupportedCaptureModes = SupportedCaptureModes.Select(item => (CaptureModeDefinition) item.Clone()).ToList(),
                DefaultCaptureModeIndex = DefaultCaptureModeIndex,
                ImageRotationCapabilities = ImageRotationCapabilities.Copy(),
                ArchiveLimitations = ArchiveLimitations.Copy(),
                AudioCapabilities = AudioCapabilities.Copy(),
                AvailableIOs = new List<InputOutputCapabilities>(AvailableIOs),
                MiscVideoServerCapabilities = MiscVideoServerCapabilities.Copy(),
                DeviceGroupMemberships = new List<DeviceGroups>(DeviceGroupMemberships),
                SupportedOnvifEvents = SupportedOnvifEvents.Select(item => item.Copy()).ToList(),
                SupportedGenericEvents = SupportedGenericEvents.Select(item => item.Copy()).ToList(),
                VideoSourceCapabilities = VideoSourceCapabilities.Select(item => item.Copy()).ToList(),
                SupportedEdgeStoragePlaybackSpeeds = SupportedEdgeStoragePlaybackSpeeds.Select(item => item.Copy()).ToList()
            };
        }

        #endregion Methods





        #region Convenience

        /// <summary>
        /// Numeric view of Type. Unlike Type, this property is serialized, and Equals and ToString
        /// read it.
        /// </summary>
        public long EntityType
        {
            get { return (long)Type; }
            set { Type = (EntityType)value; }
        }

        /// <summary>
        /// Returns the number of inputs in DevicesCapabilities.
        /// </summary>
        [XmlIgnore]
        public int NoOfInputs
        {
            // Counts only entries equal to Input; Both entries are counted by NoOfInputsOutputs
            // instead. An empty AvailableIOs gives 0.
            get
            {
                int counter = 0;
                foreach (var item in AvailableIOs)
                {
                    if (item == InputOutputCapabilities.Input)
                    {
                        counter++;
                    }
                }
                return counter;
            }
            // Rebuilds AvailableIOs as value Input entries, then the current Output entries, then
            // the current Both entries. The other two counts are read from the old list, which is
            // replaced only at the end. Example: [Output, Input, Both] with NoOfInputs = 2 becomes
            // [Input, Input, Output, Both]. The original order is lost, a value of 0 or less adds
            // no inputs, and an entry matching none of the three kinds is dropped.
            set
            {
                List<InputOutputCapabilities> ioList = new List<InputOutputCapabilities>();
                for (int i = 0; i < value; i++)
                {
                    ioList.Add(InputOutputCapabilities.Input);
                }
                for (int i = 0; i < NoOfOutputs; i++)
                {
                    ioList.Add(InputOutputCapabilities.Output);
                }
                for (int i = 0; i < NoOfInputsOutputs; i++)
                {
                    ioList.Add(InputOutputCapabilities.Both);
                }
                AvailableIOs = ioList;
            }
        }

        /// <summary>
        /// Returns the number of outputs in DevicesCapabilities.
        /// </summary>
        [XmlIgnore]
        public int NoOfOutputs
        {
            // Counts only entries equal to Output; an empty list gives 0.
            get
            {
                int counter = 0;
                foreach (var item in AvailableIOs)
                {
                    if (item == InputOutputCapabilities.Output)
                    {
                        counter++;
                    }
                }
                return counter;
            }
            // Same rebuild as the NoOfInputs setter, but with value Output entries in the middle.
            // For example, [Both, Input] with NoOfOutputs = 1 becomes [Input, Output, Both].
            set
            {
                List<InputOutputCapabilities> ioList = new List<InputOutputCapabilities>();
                for (int i = 0; i < NoOfInputs; i++)
                {
                    ioList.Add(InputOutputCapabilities.Input);
                }
                for (int i = 0; i < value; i++)
                {
                    ioList.Add(InputOutputCapabilities.Output);
                }
                for (int i = 0; i < NoOfInputsOutputs; i++)
                {
                    ioList.Add(InputOutputCapabilities.Both);
                }
                AvailableIOs = ioList;
            }
        }

        /// <summary>
        /// Returns the number of inputs/outputs in DevicesCapabilities.
        /// </summary>
        [XmlIgnore]
        public int NoOfInputsOutputs
        {
            // Counts only entries equal to Both, so an entry here is not also counted as an input
            // or output.
            get
            {
                int counter = 0;
                foreach (var item in AvailableIOs)
                {
                    if (item == InputOutputCapabilities.Both)
                    {
                        counter++;
                    }
                }
                return counter;
            }
            // Same rebuild with value Both entries at the end. The current Input and Output counts
            // are kept, ahead of them.
            set
            {
                List<InputOutputCapabilities> ioList = new List<InputOutputCapabilities>();
                for (int i = 0; i < NoOfInputs; i++)
                {
                    ioList.Add(InputOutputCapabilities.Input);
                }
                for (int i = 0; i < NoOfOutputs; i++)
                {
                    ioList.Add(InputOutputCapabilities.Output);
                }
                for (int i = 0; i < value; i++)
                {
                    ioList.Add(InputOutputCapabilities.Both);
                }
                AvailableIOs = ioList;
            }
        }

        /// <summary>
        /// Walks DeviceGroupMemberships in order with ==, returning true at the first match. It
        /// returns false for an empty list and throws if the list is null.
        /// </summary>
        public virtual bool IsMemberOfDeviceGroup(DeviceGroups search)
        {
            foreach (var deviceGroup in DeviceGroupMemberships)
            {
                if (deviceGroup == search) return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the numeric entity type, so Type 5 with Name "Front door" gives "DeviceDefinition
        /// 5 / Front door".
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(DeviceDefinition)} {EntityType} / {Name}";
        }

        /// <summary>
        /// Shared logger; Equals writes to it when a comparison throws.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DeviceDefinition));

        #endregion // Convenience
    }
}
