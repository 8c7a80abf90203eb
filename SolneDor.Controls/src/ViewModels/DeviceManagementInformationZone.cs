using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// One storage zone of a recorder's multimedia database in the device management information.
    /// </summary>
    public class DeviceManagementInformationZone
    {
        private const float BytesPerGB = 1073741824f;

        public DeviceManagementInformationZone(string path, bool status, bool writable, long quota, long usedSpace)
        {
            Path = path;
            Status = status ? Resource1.Yes : Resource1.No;
            Writable = writable ? Resource1.Yes : Resource1.No;
            AssignedDiskSpaceAsString = (quota / BytesPerGB).ToString("0.###");
            UsedDiskSpaceAsString = (usedSpace / BytesPerGB).ToString("0.###");
        }

        public string Path { get; }

        public string Status { get; }

        public string Writable { get; }

        public string AssignedDiskSpaceAsString { get; }

        public string UsedDiskSpaceAsString { get; }
    }
}
