namespace Ocularis
{
    /// <summary>
    /// Unknown = 0 is the default for an unset field.
    /// </summary>
    public enum SystemState { Unknown, Enabled, Disabled, Online, Offline }
}
