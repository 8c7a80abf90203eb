using System;
using SolneDor.UpdateServer;

namespace SolneDor.UpdateServerImpl
{
    /// <summary>
    ///     What a client is told about the current update. A client that belongs to no group yet gets
    ///     no update. The clients of a group are staggered: each starts one minute after the one before
    ///     it (delay is its place in the group), so that they don't all download at once. The clients of
    ///     the default group only get it while none of them is in the middle of an update.
    /// </summary>
    public static class UpdateInformationFactory
    {
        public static UpdateInformation GetDefaultUpdateInformation()
        {
            return new UpdateInformation { Path = string.Empty, Version = string.Empty, Md5sum = new string[0] };
        }

        public static UpdateInformation GetGroupUpdateInformation(Group group, UpdateInformation updateInformation, int delay, bool defaultGroupReady)
        {
            if (updateInformation == null || (group.GroupName.Equals("default") && !defaultGroupReady))
                return GetDefaultUpdateInformation();

            return new UpdateInformation
            {
                Path = updateInformation.Path,
                Version = updateInformation.Version,
                Md5sum = updateInformation.Md5sum,
                UpdateDateTime = updateInformation.UpdateDateTime.AddMinutes(delay)
            };
        }
    }

    /// <summary>
    ///     What a client is told about the current patches, by the same rules as <see cref="UpdateInformationFactory"/>.
    /// </summary>
    public static class PatchInformationFactory
    {
        public static PatchInformation GetDefaultPatchInformation()
        {
            return new PatchInformation { Path = string.Empty, Md5sum = new string[0] };
        }

        public static PatchInformation GetGroupPatchInformation(Group group, PatchInformation patchInformation, int delay, bool defaultGroupReady)
        {
            if (patchInformation == null || (group.GroupName.Equals("default") && !defaultGroupReady))
                return GetDefaultPatchInformation();

            return new PatchInformation
            {
                Path = patchInformation.Path,
                Md5sum = patchInformation.Md5sum,
                PatchDateTime = patchInformation.PatchDateTime.AddMinutes(delay)
            };
        }
    }
}
