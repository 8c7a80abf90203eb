/*
 * Flat file summary logging settings: enable flag, file count, separator value and flag, folder,
 * name prefix and postfix, and ".log" as the default extension.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class FlatFileLoggingSummary
    {
        public bool Enabled;
        public int NumberOfFiles;
        public int Separator;
        public bool SeparatorFlag;
        public string Location = string.Empty;
        public string Prefix = string.Empty;
        public string Postfix = string.Empty;
        public string FileExtension = ".log";
    }
}
