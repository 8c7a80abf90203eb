namespace SolneDor.ConfigurationUI.ViewModels.Hardware
{
    /// <summary>
    /// A module of a runtime analytics server that a new analytics device can run on, as the add-hardware dialog
    /// offers it; its ID goes to the new device's create info.
    /// </summary>
    public class GenericModuleData
    {
        public long ModuleID { get; set; }
    }
}
