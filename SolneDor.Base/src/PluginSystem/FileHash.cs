/*
 * Pairs a file's name, relative to the plugin folder, with its computed hash bytes.
 */
namespace SolneDor.Base.PluginSystem
{
    public class FileHash
    {
        #region Public Members

        public string Name;
        public byte[] Hash;

        #endregion
    }
}
