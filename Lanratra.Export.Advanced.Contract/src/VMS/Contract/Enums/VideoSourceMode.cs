namespace VMS.Contract.Enums
{
    /// <summary>
    /// Whether a controller plays live or recorded video.
    /// </summary>
    public enum VideoSourceMode
    {
        Live,
        Archive
    }
}
