/*
 * Immutable record of one video analytics configuration: module type as its int value, config ID,
 * last-change value, 64-bit flag and restart mode, all fixed in the constructor.
 */
namespace SolneDor.VersatileApplicationBase.VaCommon
{
    public class VideoAnalyticsConfigNumberPair
    {
        public readonly int Type;
        public readonly int ConfigID;
        public readonly long LastChange;
        public readonly bool X64;
        public readonly int RestartMode;

        public VideoAnalyticsConfigNumberPair(VaModuleType type, int configID, long lastChange, bool x64, int restartMode)
        {
            X64 = x64;
            Type = (int)type;
            ConfigID = configID;
            LastChange = lastChange;
            RestartMode = restartMode;
        }
    }
}
