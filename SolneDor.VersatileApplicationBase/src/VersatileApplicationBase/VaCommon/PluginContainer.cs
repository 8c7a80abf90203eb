/*
 * Wraps a plugin with its signed flag, a type number that defaults to 0, and an expiry time fixed
 * once at construction as the local time plus the given timeout.
 */
using System;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    public class PluginContainer<T> where T : class
    {
        public T Plugin;

        public int PluginType { get; }

        public bool IsSigned { get; }

        public DateTime ExpiredAt { get; }
        public PluginContainer(T plugin, bool signed, TimeSpan expireTimeout, int type = 0)
        {
            ExpiredAt = DateTime.Now + expireTimeout;
            Plugin = plugin;
            IsSigned = signed;
            PluginType = type;
        }
    }
}
