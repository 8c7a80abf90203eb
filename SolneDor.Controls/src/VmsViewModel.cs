namespace SolneDor.Controls
{
    /// <summary>
    /// Marks the view models the client's windows are built from (the application, the grid and
    /// configuration layer lists of a window).
    /// </summary>
    public interface VmsViewModel
    {
    }
}
