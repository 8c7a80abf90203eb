namespace Ocularis
{
    /// <summary>
    /// INFORMATION = 0 and ERROR = 1; reordering them swaps their meaning for stored values.
    /// </summary>
    public enum NVRStatusMessageType { INFORMATION, ERROR,
        // the adapters' spellings
        Info = INFORMATION, Error = ERROR }
}
