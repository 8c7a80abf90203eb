namespace SolneDor.Controls
{
    /// <summary>
    /// Which configured installations an installation choice lists, and which of them can be selected.
    /// </summary>
    public enum InstallationChoiceMode
    {
        /// <summary>All installations, all selectable.</summary>
        All,
        /// <summary>All installations; the connected ones selectable.</summary>
        AllCEDD,
        /// <summary>All installations; the disconnected ones selectable.</summary>
        AllDECD,
        /// <summary>The connected installations.</summary>
        Connected,
        /// <summary>The disconnected installations.</summary>
        Disconnected,
        /// <summary>The multi-installation login's name for All: every installation in any state.</summary>
        SelectorAnyState = All
    }
}
