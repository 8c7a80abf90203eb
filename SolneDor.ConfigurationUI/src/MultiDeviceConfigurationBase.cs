/*
 * Holds the definitions, video servers and original video servers for a set of devices that are
 * configured together, and answers questions about the whole set. It can report whether any
 * device, or every device, belongs to a given device group. It can also report whether a video
 * server's type maps to a video-server definition that the server entity itself does not have yet.
 * ModifiedOnLoad is a plain flag that other code can set and read.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using System;
using System.Collections.Generic;

namespace SolneDor.ConfigurationUI
{
    #region MultiDeviceConfiguration
    public class MultiDeviceConfigurationBase
    {
        bool _modifiedOnLoadProperty;

        /// <summary>
        /// Read by the two group queries below. Each entry is one device of the set being
        /// configured.
        /// </summary>
        public List<DeviceDefinition> DeviceDefinitions = new List<DeviceDefinition>();
        public List<VideoServerEntity> VideoServers = new List<VideoServerEntity>();
        /// <summary>
        /// Kept next to VideoServers so that callers can compare the edited servers with the ones
        /// first loaded.
        /// </summary>
        public List<VideoServerEntity> OriginalVideoServers = new List<VideoServerEntity>();

        /// <summary>
        /// Stops at the first member that matches. An empty list gives false.
        /// </summary>
        public bool IsAnyDeviceMemberOfDeviceGroup(DeviceGroups group)
        {
            foreach (DeviceDefinition deviceDefinition in DeviceDefinitions)
            {
                if (deviceDefinition.IsMemberOfDeviceGroup(group) == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stops at the first device outside the group. An empty list gives true, because no device
        /// fails the test.
        /// </summary>
        public bool AreAllDevicesMemberOfDeviceGroup(DeviceGroups group)
        {
            foreach (DeviceDefinition deviceDefinition in DeviceDefinitions)
            {
                if (deviceDefinition.IsMemberOfDeviceGroup(group) == false)
                {
                    return false;
                }
            }

            return true;
        }

        public bool ModifiedOnLoad
        {
            get
            {
                return _modifiedOnLoadProperty;
            }
            set
            {
                _modifiedOnLoadProperty = value;
            }
        }

        /// <summary>
        /// True as soon as one server's Type resolves through DeviceDefinitionHelper to a
        /// definition in the VideoServerDevice group while that server's own DeviceDefinition is
        /// still null. Servers whose type resolves to no definition are skipped.
        /// </summary>
        public bool IsQueryInProgress
        {
            get
            {
                foreach (var videoServerEntity in VideoServers)
                {
                    var deviceDefinition = DeviceDefinitionHelper.GetDeviceDefinition(videoServerEntity.Type);
                    if (deviceDefinition != null && deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.VideoServerDevice)
                        && videoServerEntity.DeviceDefinition == null)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public MultiDeviceConfigurationBase()
        {

        }
    }
    #endregion
}
