/*
 * Carries a module's type, config ID and last-change stamp, together with 64-bit and 32-bit flags
 * and a restart mode. The six-argument constructor sets every field. The obsolete constructors
 * leave both flags true and RestartMode at 0.
 */
namespace SolneDor.VersatileApplicationBase
{
    public class VideoAnalyticsConfigNumberPair
    {
        public int RestartMode;
        
        /// <summary>
        /// A value of -1 marks a field no constructor has set. For example, the two-argument
        /// constructors leave LastChange at -1.
        /// </summary>
        public int Type = -1;

        public int ConfigID = -1;

        public long LastChange = -1L;

        public bool X64 = true;

        public bool X32 = true;

        [System.Obsolete]
        public VideoAnalyticsConfigNumberPair(int type, int configID, long lastChange)
        {
            this.Type = type;
            this.ConfigID = configID;
            this.LastChange = lastChange;
        }
        
        [System.Obsolete]
        public VideoAnalyticsConfigNumberPair(VaModuleType type, int configID, long lastChange)
        {
            // The VaModuleType enum is kept as its int value, so Type holds the same number that
            // the int-based constructors take.
            this.Type = (int)type;
            this.ConfigID = configID;
            this.LastChange = lastChange;
        }

        public VideoAnalyticsConfigNumberPair(VaModuleType type, int configID, long lastChange, bool x64, bool x32, int restartMode)
        {
            this.X32 = x32;
            this.X64 = x64;
            this.Type = (int)type;
            this.ConfigID = configID;
            this.LastChange = lastChange;
            this.RestartMode = restartMode;
        }

        [System.Obsolete]
        public VideoAnalyticsConfigNumberPair(int type, int configID)
        {
            this.Type = type;
            this.ConfigID = configID;
        }

        [System.Obsolete]
        public VideoAnalyticsConfigNumberPair(VaModuleType type, int configID)
        {
            this.Type = (int)type;
            this.ConfigID = configID;
        }
    }
}
