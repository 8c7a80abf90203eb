namespace SolneDor.Base.Configuration
{
    using System;
    using System.Security;
    using System.Xml.Serialization;

    /// <summary>
    /// Key and IV are arrays, so copying the struct copies only the references and both copies
    /// share and can change the same bytes.
    /// </summary>
    public struct CryptoSettings
    {
        public byte[] Key;
        public byte[] IV;
    }

    /// <summary>
    /// Which type is the export for the request
    /// </summary>
    public enum ExportType
    {
        /// <summary>
        /// export to server
        /// </summary>
        EXPORT_TO_SERVER = 0,
        /// <summary>
        /// export to client
        /// </summary>
        EXPORT_TO_CLIENT = 1,
        /// <summary>
        /// client based avi
        /// </summary>
        AVI_TO_CLIENT = 2,
        /// <summary>
        /// single jpeg to client
        /// </summary>
        JPEG_TO_CLIENT = 3
    }

    /// <summary>
    /// The password is a plain string with a public setter, so whoever holds the object can read
    /// and replace it.
    /// </summary>
    public interface INetworkPassword
    {
        string Password { get; set; }
    }

    /// <summary>
    /// Members carry implicit values 0, 1, 2, so inserting one in the middle shifts the values
    /// already stored or serialised.
    /// </summary>
    [global::System.Serializable()]
    public enum TileDimensionType
    {
        SMALL,
        MEDIUM,
        LARGE
    }

    /// <summary>
    /// There is no 0 member, so default(KeyboardShortcutAction) is no named action; unset entries
    /// are marked with Undefined (-1).
    /// </summary>
    public enum KeyboardShortcutAction
    {
        Undefined = -1,
        ToggleRightControlBar = 1,
        ToggleBottomControlBar = 2,
        ExpandShrinkRightUpperControlBar = 3,
        ExpandShrinkRightBottomControlBar = 4,
        ToggleAllControlBars = 5,
        Fullscreen = 6,
        PushToTalk = 7,
        ToggleClick2Track = 8
    }
}
