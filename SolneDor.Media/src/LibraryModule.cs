namespace SolneDor.Media
{
    /// <summary>
    /// A native filter library that the graph agents have loaded, kept by its name.
    /// </summary>
    internal class LibraryModule
    {
    }
}
