/*
 * Flat file alarm logging settings: enable flag, file count, draft and outbox folders, and ".txt"
 * as the default extension.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class FlatFileLoggingAlarm
    {
        public bool Enabled;
        public int NumberOfFiles;
        public string DraftLocation = string.Empty;
        public string OutboxLocation = string.Empty;
        public string FileExtension = ".txt";
    }
}
