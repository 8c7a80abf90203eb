using System.Runtime.Serialization;

namespace SolneDor.GatewayService {

    /// <summary>
    /// Buttontypes. Types: Trigger, Toggle, Status, PTZ.
    /// </summary>
    [DataContract]
    public struct ButtonEntityInfo {

        /// <summary>
        /// Unique CameraEntityID.
        /// </summary>
        [DataMember]
        public long EntityID;

        /// <summary>
        /// The CameraEntityName.
        /// </summary>
        [DataMember]
        public string EntityName;

        /// <summary>
        /// Buttontype. Types: Trigger, Toggle, Status, PTZ.
        /// </summary>
        [DataMember]
        public ButtonEntityType ButtonType;

        /// <summary>
        /// URL to button icon.
        /// Analogously to object type Picture.
        /// In binary form the icons for the buttons are stored in
        /// a .gif file.
        /// </summary>
        [DataMember]
        public string Icon;

        /// <summary>
        /// Create new ButtonEntityInfo.
        /// </summary>
        /// <param name="entityName">The EntityName.</param>
        /// <param name="entityID">The CameraEntityID.</param>
        /// <param name="buttonType">Buttontype. Types: Trigger, Toggle, Status, PTZ.</param>
        /// <param name="icon">Icon utl.</param>
        public ButtonEntityInfo(string entityName, long entityID, ButtonEntityType buttonType, string icon) {
            // All four fields must be assigned here because this is a struct constructor.
            this.EntityID = entityID;
            this.EntityName = entityName;
            this.Icon = icon;
            // ButtonType is stored exactly as passed; the constructor does not check it against
            // the icon or the entity.
            this.ButtonType = buttonType;
        }
        
    }

}
