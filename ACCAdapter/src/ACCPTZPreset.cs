using System.Linq;

using Ocularis;
using VAPIXDriver;
using System.Runtime.InteropServices;

namespace ACCAdapter
{
    /// <summary>
    /// logical abstraction of a PTZ Preset, used within our infrastructure
    /// </summary>
    /// <remarks>
    /// since we wrap up our PTZ support within ptz class we're calling the parent's equivalent method to activate the preset
    /// </remarks>
    [ComVisible(true)]
    public class ACCPTZPreset : IPTZPreset
    {
        /// <summary>a reference to the parent camera</summary>
        private VapixCamera _parent;

        /// <summary>
        /// The preset is applied through the parent camera's PTZ object, so the camera must outlive
        /// this wrapper.
        /// </summary>
        public ACCPTZPreset(VapixCamera parentCam, PTZPreset preset)
        {
            _parent = parentCam;
            _preset = preset;
        }

        /// <summary>the actual preset struct from the end units API</summary>
        PTZPreset _preset;

        /// <summary>select the preset on the device</summary>
        public void Select()
        {
            // Activation happens on the device; nothing here checks whether the preset still
            // exists there.
            _parent.PTZ.SelectPTZ(_preset);
        }

        #region IDevice Members

        /// <summary>device identifier</summary>
        /// <returns>preset ID</returns>
        public string GetID()
        {
            // The device preset ID is used as the identifier, so IDs only have to be unique within
            // one camera.
            return _preset.ID.ToString();
        }

        /// <summary>device identifier used in user displays</summary>
        /// <returns>name of preset from camera</returns>
        public string GetDisplayName()
        {
            // The name comes from the camera as stored, unchanged.
            return _preset.Name;
        }
        #endregion
    }
}
