using System.Reflection;

namespace SolneDor.VersatileApplicationBase.EventInterface
{
    /// <summary>Loads a plug-in's assembly from its file; its references resolve from the same folder.</summary>
    public class DefaultAssemblyLoader
    {
        public Assembly Load(string path) => Assembly.LoadFrom(path);
    }
}
