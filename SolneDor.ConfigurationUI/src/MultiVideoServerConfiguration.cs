/*
 * Defines what a view model offers for editing one or several video servers. Server settings are
 * wrapped as MultiConfigEx<T>, the edited entities come with an Original list of the same type,
 * and the servers' video sources are exposed as IMultiVideoSourceConfiguration items.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Video;
using System.Collections.Generic;


namespace SolneDor.ConfigurationUI
{
    public interface MultiVideoServerConfiguration
    {
        // Video Server
        List<VideoServerEntity> VideoServers { get; }
        List<VideoServerEntity> OriginalVideoServers { get; }
        List<DeviceDefinition> DeviceDefinitions { get; }
        MultiConfigEx<bool> Enabled { get; set; }
        MultiConfigEx<bool> UseVirtualCameras { get; set; }
        MultiConfigEx<string> Name { get; set; }
        MultiConfigEx<string> HardwareHost { get; set; }
        MultiConfigEx<long> MediaID { get; set; }
        MultiConfigEx<LightweightEntity> RE { get; set; }
        /// <summary>
        /// A plain long with a getter only, not wrapped like the other settings.
        /// </summary>
        long ID { get; }
        MultiConfigEx<int> HttpPort { get; set; }
        MultiConfigEx<int> HttpsPort { get; set; }
        MultiConfigEx<bool> UseHttps { get; set; }
        MultiConfigEx<EntityType> VideoServerType { get; set; }
        /// <summary>
        /// Model name, manufacturer and firmware are get-only wrappers, unlike HardwareHost and
        /// API, which can be assigned.
        /// </summary>
        MultiConfigEx<string> VideoServerModelName { get; }
        MultiConfigEx<string> VideoServerManufacturer { get; }
        MultiConfigEx<string> VideoServerFirmware { get; }
        MultiConfigEx<string> API { get; set; }
        MultiConfigEx<bool> UseAuthentication { get; set; }
        MultiConfigEx<string> UserName { get; set; }
        MultiConfigEx<string> Password { get; set; }
        List<MultiConfigEx<MultiDigitalInputItem>> MultiDigitalInputItems { get; set; }
        List<MultiConfigEx<MultiDigitalOutputItem>> MultiDigitalOutputItems { get; set; }
        MultiConfigEx<LightweightEntity> AudioSource { get; set; }
        MultiConfigEx<AudioCodecDefinition> AudioCodec { get; set; }

        // Video Sources
        List<IMultiVideoSourceConfiguration> MultiVideoSources { get; set; }


        bool IsMultiConfig { get; }


        /// <summary>
        /// The Any and All variants take the same DeviceGroups argument, so a caller can tell
        /// whether some or every edited device belongs to a group.
        /// </summary>
        bool IsAnyDeviceMemberOfDeviceGroup(DeviceGroups group);
        bool AreAllDevicesMemberOfDeviceGroup(DeviceGroups group);
        
        void CheckFirstChannelLicensing();

        bool ModifiedOnLoad { get; set; }

        List<MultiConfigEx<MultiGenericEventTriggerItem>> MultiGenericTriggerItems { get; set; }

        MultiConfigEx<long> CustomVideoStreamNetworkTimeout { get; set; }

        /// <summary>
        /// A method next to the settable CustomVideoStreamNetworkTimeout wrapper; it takes no
        /// arguments and returns nothing.
        /// </summary>
        void ResetCustomVideoStreamNetworkTimeout();

        int NumberOfDigitalInputs { get; }
        int NumberOfDigitalOutputs { get; }

        bool IsQueryInProgress { get; }
    }
}
