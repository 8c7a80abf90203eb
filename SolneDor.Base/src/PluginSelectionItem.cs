namespace SolneDor.Base
{
    /// <summary>
    /// Represents a selectable item inside of the install configuration wizard
    /// </summary>
    public class PluginSelectionItem
    {
        /// <summary>
        /// Indication if that plugin has a valid signed assembly with sufficient rights
        /// </summary>
        public bool Signed { get; set; }

        /// <summary>
        /// Selection sitems name
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// The path of the plugin itself
        /// </summary>
        public string Path { get; set; } = "";

        /// <summary>
        /// The assembly of the plugin
        /// </summary>
        public string AssemblyPath { get; set; }


        /// <summary>
        /// Name of the hardware architecture
        /// </summary>
        public string Architecture { get; set; }


        /// <summary>
        /// defines if the plugin provides these functionalities
        /// </summary>
        public bool CanLpr { get; set; }

        /// <summary>
        /// defines if the plugin provides these functionalities
        /// </summary>
        public bool CanObjectTracking { get; set; }


        /// <summary>
        /// Initializes an object of the class 'PluginSelectionItem'
        /// </summary>
        public PluginSelectionItem(string assemblyPath = null, string architecture = null)
        {
            // This overload leaves Name and Path at "", so ToString returns an empty string until
            // they are set.
            this.AssemblyPath = assemblyPath;
            this.Architecture = architecture;
        }

        /// <summary>
        /// Initializes an object of the class 'PluginSelectionItem'
        /// </summary>
        public PluginSelectionItem(string name, string path, string assemblyPath = null, string architecture = null)
        {
            this.Name = name;
            this.Path = path;
            // Explicitly unsigned. Only the full constructor can mark a plugin as signed or set
            // its LPR and object tracking flags.
            this.Signed = false;
            this.AssemblyPath = assemblyPath;
            this.Architecture = architecture;
        }

        /// <summary>
        /// Initializes an object of the class 'PluginSelectionItem'
        /// </summary>
        public PluginSelectionItem(string name, string path, bool signed, bool canLpr, bool canObjectTracking, string assemblyPath = null, string architecture = null)
        {
            this.Name = name;
            this.Path = path;
            this.Signed = signed;
            this.AssemblyPath = assemblyPath;
            this.Architecture = architecture;
            this.CanLpr = canLpr;
            this.CanObjectTracking = canObjectTracking;
        }

        /// <summary>
        /// Returns a readable representation of the object
        /// </summary>
        public override string ToString()
        {
            // Shown as the item's label in the wizard list. It can be null if a constructor was
            // given a null name.
            return this.Name;
        }
    }
}
