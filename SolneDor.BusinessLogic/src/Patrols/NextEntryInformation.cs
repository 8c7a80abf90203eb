/*
 * Immutable holder that pairs an installation GUID and an entity id with a time delay, all fixed
 * at construction and exposed as readonly fields.
 */
using System;

namespace SolneDor.BusinessLogic.Patrols
{
    public class NextEntryInformation
    {
        public readonly Guid InstallationId;
        public readonly long EntityId;
        public readonly TimeSpan Delay;

        public NextEntryInformation(Guid installationId, long entityId, TimeSpan delay)
        {
            InstallationId = installationId;
            EntityId = entityId;
            Delay = delay;
        }
    }
}
