/*
 * Checks a plugin folder and builds a PluginInfo from it; implementers are disposable.
 */
using System;

namespace SolneDor.Base.PluginSystem
{
    public interface IPluginInfoBuilder : IDisposable
    {
        bool Check(string folderPath);

        PluginInfo Create(string folderPath);
    }
}
