namespace Ocularis
{
    /// <summary>
    /// A synopsis server that ISynopsis.GetSynopsisServers lists.
    /// </summary>
    public class Server
    {
    }
}
