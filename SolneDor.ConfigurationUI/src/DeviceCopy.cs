using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Hardware;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The configuration tree's copy of a device (ApplicationViewModel.CopyDevice): the device with its children under
    /// the new name, stored beside the original.
    /// </summary>
    public static class DeviceCopy
    {
        public static Error Copy(DeviceEntity device, string name)
        {
            var helper = new AddHardwareHelper();
            Error error = helper.CopyDevice(new CopyDeviceInfo { OriginalDeviceID = device.ID, NewName = name },
                out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations);
            return error != Error.OK ? error : helper.StoreDevice(newDevice, treeLocations);
        }
    }
}
