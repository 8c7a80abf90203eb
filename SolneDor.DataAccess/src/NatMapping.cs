using System;
using System.Collections.Concurrent;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Server addresses as seen from behind NAT, per installation. An address with no mapping is
    /// used as it is.
    /// </summary>
    public static class NatMapping
    {
        private static readonly ConcurrentDictionary<Guid, ConcurrentDictionary<string, ServerAddress>> Mappings =
            new ConcurrentDictionary<Guid, ConcurrentDictionary<string, ServerAddress>>();

        public static void Set(Guid installationID, string host, int port, ServerAddress mapped)
        {
            Mappings.GetOrAdd(installationID, id => new ConcurrentDictionary<string, ServerAddress>())[host + ":" + port] = mapped;
        }

        public static ServerAddress Map(Guid installationID, string host, int port)
        {
            return Mappings.TryGetValue(installationID, out var mappings) && mappings.TryGetValue(host + ":" + port, out var mapped)
                ? mapped
                : new ServerAddress(host, port);
        }

        public static void Remove(Guid installationID)
        {
            Mappings.TryRemove(installationID, out _);
        }
    }
}
