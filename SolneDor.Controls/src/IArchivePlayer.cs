namespace SolneDor.Controls
{
    /// <summary>
    /// The archive player panel the main window shows (ArchivePlayerUI is the player's own contract).
    /// </summary>
    public interface IArchivePlayerUI
    {
    }

    /// <summary>
    /// The view model of the archive and LPR players the main window holds (ArchivePlayerViewModel
    /// is the player's own contract).
    /// </summary>
    public interface IArchivePlayerViewModel
    {
    }
}
