namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// One camera of an imported server; only its name is carried over.
    /// </summary>
    public class VideoSource
    {
        public string Name;

        /// <summary>
        /// Constructor of a VideoSource.
        /// </summary>
        public VideoSource()
        {
            Name = string.Empty;
        }

        /// <summary>
        /// To string.
        /// </summary>
        public override string ToString()
        {
            return "VideoSource: Name=\"" + Name + "\"";
        }

        /// <summary>
        /// Checks if properties are set to import to SolneDor
        /// </summary>
        public bool IsComplete()
        {
            // Whitespace-only names count as missing.
            return !string.IsNullOrWhiteSpace(Name);
        }
    }
}
