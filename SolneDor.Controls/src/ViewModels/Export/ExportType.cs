namespace SolneDor.Controls.ViewModels.Export
{
    /// <summary>
    /// Where the manual export writes the recordings: on the server, or through the client to the user's folder.
    /// </summary>
    public enum ExportType
    {
        Server,
        Client
    }
}
