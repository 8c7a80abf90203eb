using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Class includes info needed to create a new device.
    /// </summary>
    public class CreateDeviceInfo
    {
        /// <summary>
        /// EntityType (for example: EntityType.CAMERA or EntityType.ANALOGUE_CAMERA)
        /// </summary>
        public EntityType Type;
        /// <summary>
        /// Name of the device.
        /// </summary>
        public string Name;
        /// <summary>
        /// Host of the device.
        /// </summary>
        public string Host;
        /// <summary>
        /// Port of the device.
        /// </summary>
        public int Port;
        /// <summary>
        /// Id of the decoder this device should be assigned to.
        /// </summary>
        public long ReID;
        /// <summary>
        /// If this value is true then authentication for the device is activated automatically.
        /// </summary>
        public bool UsePassword;
        /// <summary>
        /// Authentication user of the device. 	
        /// </summary>
        public string User;
        /// <summary>
        /// Authentication password of the device. 	
        /// </summary>
        public string Password;
        /// <summary>
        /// Sets the channel count of a new analogue device with matrixswitch settings.
        /// </summary>
        public int Channels;

        /// <summary>
        /// These two fields carry no description. They are set along with the others for the new
        /// device.
        /// </summary>
        public long SelectedRuntimeAnalyticsServerModuleIndex;
        public bool ActivateRecordOnMotion;
    }
}
