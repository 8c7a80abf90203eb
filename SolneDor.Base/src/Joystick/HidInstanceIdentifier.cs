/*
 * Extracts and compares the instance segment of a HID device path, either by slicing a path string
 * or by looking it up in the current user's DirectInput registry data. The registry lookup chains
 * three steps: the product GUID yields a hardware identifier whose registry path names a product
 * key; numeric children of its Calibration subkey hold GUIDs compared against the requested
 * instance GUID; the matching child's number then picks a value name under DeviceInstances.
 * Equality and hashing ignore letter case.
 */
using System;
using Microsoft.Win32;

namespace SolneDor.Base.Joystick
{
    /// <summary>
    /// Identifies a HID device instance via its kind of unique part of the "device instance path", e.g.
    /// 7&amp;30133f93&amp;0&amp;0000 in
    /// <![CDATA[
    ///     \\?\HID#{00001812 - 0000 - 1000 - 8000 - 00805f9b34fb_1e73}_LOCALMFG&0000#7&30133f93&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}
    ///                                                                               ^^^^^^^^^^^^^^^^^
    /// ]]>
    /// </summary>
    /// <remarks>
    /// The instance identifier is the section between the second-to-last and the last "#" of the
    /// device instance path. We don't need to invest the work in implementing that via regex ourselves.
    /// All we need is to find the last two '#' which enclose our instance identifier.
    /// </remarks>
    public readonly struct HidInstanceIdentifier : IEquatable<HidInstanceIdentifier>
    {
        /// <summary>
        /// Null in a default instance; Equals, GetHashCode and ToString all accept that.
        /// </summary>
        private readonly string _identifier;

        private HidInstanceIdentifier(string identifier)
        {
            _identifier = identifier;
        }

        /// <summary>
        /// Parses a hid device instance identifier from a hid device path name. Those
        /// are path names of the format
        /// <![CDATA[
        ///     \\?\HID#{00001812 - 0000 - 1000 - 8000 - 00805f9b34fb_1e73}_LOCALMFG&0000#7&30133f93&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}
        ///                                                                               ^^^^^^^^^^^^^^^^^
        /// ]]>
        /// and this method extracts that part we have marked.
        /// </summary>
        public static HidInstanceIdentifier FromDevicePathName(string devicePathName)
        {
            // Worked example: for "a#b#c#d" endIdx is 5, the search from index 4 gives startIdx 3,
            // and Substring(4, 1) returns "c".
            var endIdx = devicePathName.LastIndexOf('#');
            // The path needs at least one '#'; with exactly one, startIdx is -1 and everything
            // before that '#' is returned.
            var startIdx = devicePathName.LastIndexOf('#', endIdx - 1);
            return new HidInstanceIdentifier(devicePathName.Substring(startIdx + 1, endIdx - startIdx - 1));
        }

        /// <summary>
        /// Returns false with a default identifier when the DirectInput root key, the product key
        /// or a matching instance entry is missing.
        /// </summary>
        public static bool TryGetFromDirectInputInstanceGuid(Guid configProductGuid, Guid configInstanceGuid, out HidInstanceIdentifier hidInstanceId)
        {
            var hardwareId = HidHardwareIdentifier.FromDirectInputProductGuid(configProductGuid);
            // Opened read-only; both keys are disposed by the using blocks even on early return.
            using (var directInputRootKey = Registry.CurrentUser.OpenSubKey(@"System\CurrentControlSet\Control\MediaProperties\PrivateProperties\DirectInput", false))
            {
                if (directInputRootKey != null)
                {
                    var productKeyName = hardwareId.ToDirectInputRegistryPath();
                    using (var productKey = directInputRootKey.OpenSubKey(productKeyName))
                    {
                        if (productKey != null)
                        {
                            if (TryGetDirectInputInstanceId(productKey, configInstanceGuid, out hidInstanceId))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            hidInstanceId = default;
            return false;
        }

        /// <summary>
        /// Scans the Calibration children for one whose stored GUID equals the requested instance
        /// GUID and maps its index to a DeviceInstances entry.
        /// </summary>
        private static bool TryGetDirectInputInstanceId(RegistryKey productKey, Guid configInstanceGuid, out HidInstanceIdentifier hidInstanceId)
        {
            using (var calibrationKey = productKey.OpenSubKey(@"Calibration"))
            {
                // enumerate over all child keys, each named by the DirectInput joystick index (e.g. 0, 1, 2, ...)
                if (calibrationKey != null)
                {
                    foreach (var instanceKeyName in calibrationKey.GetSubKeyNames())
                    {
                        // The && chain short-circuits, so non-numeric key names are skipped before
                        // any GUID is read. For a child named "1" whose GUID matches, index 1
                        // selects the second value name under DeviceInstances.
                        if (int.TryParse(instanceKeyName, out var diJoystickIndex) &&
                            TryGetDirectInputInstanceInfo(calibrationKey, instanceKeyName, out var diInstanceGuid) &&
                            configInstanceGuid == diInstanceGuid &&
                            TryGetDirectInputInstanceIdString(productKey, diJoystickIndex, out var instanceId))
                        {
                            hidInstanceId = new HidInstanceIdentifier(instanceId);
                            return true;
                        }
                    }
                }
            }

            hidInstanceId = default;
            return false;
        }

        /// <summary>
        /// The DeviceInstances entry is chosen by position in the value-name list, not by name, so
        /// the order GetValueNames returns decides which identifier a joystick index maps to.
        /// </summary>
        private static bool TryGetDirectInputInstanceIdString(RegistryKey productKey, int diJoystickIndex, out string instanceId)
        {
            using (var deviceInstanceKey = productKey.OpenSubKey(@"DeviceInstances"))
            {
                if (deviceInstanceKey != null)
                {
                    var valueNames = deviceInstanceKey.GetValueNames();
                    // Bounds check: index 2 needs at least three value names, otherwise the lookup
                    // fails.
                    if (valueNames.Length > diJoystickIndex)
                    {
                        instanceId = valueNames[diJoystickIndex];
                        // An empty name, such as the key's default value, counts as not found.
                        return !string.IsNullOrEmpty(instanceId);
                    }
                }
            }

            instanceId = null;
            return false;
        }

        private static bool TryGetDirectInputInstanceInfo(RegistryKey calibrationKey, string instanceKeyName, out Guid diInstanceGuid)
        {
            // Any exception here, for example from a GUID value that is not exactly 16 bytes long,
            // is swallowed so that entry is treated as unusable and the scan goes on.
            try
            {
                using (var instanceKey = calibrationKey.OpenSubKey(instanceKeyName))
                {
                    if (instanceKey != null)
                    {
                        // Values that are not binary give null from the cast and are treated as
                        // missing.
                        var diInstanceGuidBytes = instanceKey.GetValue(@"GUID") as byte[];
                        if (diInstanceGuidBytes != null)
                        {
                            diInstanceGuid = new Guid(diInstanceGuidBytes);
                            return true;
                        }
                    }
                }
            }
            catch
            {}

            diInstanceGuid = default;
            return false;
        }
        #region Equals

        public override bool Equals(object obj)
        {
            return obj is HidInstanceIdentifier other && Equals(other);
        }

        public bool Equals(HidInstanceIdentifier other)
        {
            // Ordinal case-insensitive comparison, so identifiers differing only in letter case
            // are equal; two default instances are equal as well.
            return string.Equals(_identifier, other._identifier, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals so equal identifiers hash alike; a
            // null identifier hashes to 0.
            return _identifier == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_identifier);
        }
        #endregion

        public override string ToString()
        {
            // Returns the raw identifier text, or null for a default instance.
            return _identifier;
        }
    }
}
