using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ocularis
{
    /// <summary>
    /// Camera grouping retrieval via ICameraGroup interface.
    /// </summary>
    [ComVisible(true)]
    public interface ICameraGroup
    {
        /// <summary>
        /// Returns the name of the camera group.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// This method returns a list of all sub groups contained in this group
        /// </summary>
        /// <returns>List of ICameraGroups that are child to this group. Null in case no sub groups are present.</returns>
        [ComVisible(false)]
        IEnumerable<ICameraGroup> Groups { get; }

        /// <summary>
        /// This method returns a list of all devices contained contained in this group
        /// </summary>
        /// <returns>List of IDevices that are child to this device. Null in case no sub groups are present.</returns>
        [ComVisible(false)]
        IEnumerable<IDevice> Devices { get; }
    }
}
