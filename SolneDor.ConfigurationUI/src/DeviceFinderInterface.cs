using System;
using System.Collections.Generic;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interface for device finder, which lookes for available device on the network
    /// </summary>
    [Obsolete]
    public interface DeviceFinderInterface
    {
        /// <summary>
        /// Dead time in msec for scanning process
        /// </summary>
        int DeadTime { get; set; }

        /// <summary>
        /// Starts async searching for devices on network.
        /// </summary>
        void ScanAsync();

        /// <summary>
        /// Starts searching for devices on network.
        /// </summary>
        List<Device> Scan();

        /// <summary>
        /// Stops searching for devices on network.
        /// </summary>
        void Stop();

        /// <summary>
        /// List of newly found devices
        /// </summary>
        List<Device> NewDevices { get; }

        /// <summary>
        /// List of found devices
        /// </summary>
        List<Device> Devices { get; }

        /// <summary>
        /// Occurs when new devices were found
        /// </summary>
        event EventHandler NewDevicesFound;

        /// <summary>
        /// Occurs when scaning for devices is done.
        /// </summary>
        event EventHandler ScanningDone;
    }
}
