namespace SolneDor.DVRPluginAPI
{
    /// <summary>
    /// This class is used by pan/tilt devices with different protocol versions,
    /// where ModelID is the ID that the protocoll expects, ModelName is a further reference text
    /// and the default values for IP, Username, Password, and Port
    /// </summary>
    public class DVRModel
    {
        /// <summary>
        /// Protocol ID the plugin sends for this model; ModelName is only descriptive text.
        /// </summary>
        public int ModelID { get; set; }
        public string ModelName { get; set; }
        public string DefaultIP { get; set; }
        public string DefaultUsername { get; set; }
        public string DefaultPassword { get; set; }
        public int DefaultPort { get; set; }

        /// <summary>
        /// Parameterless constructor leaves every property null or zero until set.
        /// </summary>
        public DVRModel()
        {
        }
    }
}
