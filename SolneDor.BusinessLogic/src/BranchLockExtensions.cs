using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The configuration lock of a branch: one ConfigurationLock entity below the branch names the
    /// user who configures the branch (with the time and workstation), so that two operators do
    /// not change one branch at once. An empty name means the branch is free.
    /// </summary>
    public static class BranchLockExtensions
    {
        private const char Separator = '|';

        /// <summary>The folders every branch's configuration tree holds.</summary>
        private static readonly EntityType[] BranchFolderTypes =
        {
            EntityType.FolderCameraGroup, EntityType.FolderGroupGroups, EntityType.FolderProfiles, EntityType.FolderUsers,
            EntityType.FolderOther, EntityType.FolderMap, EntityType.FolderLicensePlateFolder, EntityType.FolderTimeRanges,
            EntityType.FolderCompanyCalendar, EntityType.FolderSequences
        };

        public static void EnsureBranchLockExists(this IEntityAgent entityAgent, long branchID)
        {
            if (GetLock(entityAgent, branchID) == null)
            {
                var lockEntity = new HeavyweightEntity(entityAgent.NextId, string.Empty, EntityType.ConfigurationLock, 0);
                entityAgent.AddEntity(lockEntity, branchID, -1, branchID, -1, VmsTimeout.Default);
            }
        }

        public static void EnsureBranchFoldersExist(this IEntityAgent entityAgent, long branchID)
        {
            var branch = entityAgent.GetLightweightEntity(branchID);
            if (branch == null)
            {
                return;
            }
            var children = branch.GetLogicalChildren().Where(child => child != null).ToList();
            foreach (var folderType in BranchFolderTypes.Where(type => children.All(child => child.Type != type)))
            {
                var folder = new HeavyweightEntity(entityAgent.NextId, folderType.ToString(), folderType, 0);
                entityAgent.AddEntityWithoutPhysicalParent(folder, branchID);
            }
        }

        /// <summary>The lock's user, time and workstation; empty strings for a free branch.</summary>
        public static void GetBranchLockName(this IEntityAgent entityAgent, long branchID, out string lockName, out string lockDate, out string lockHost)
        {
            var parts = (ReadLock(entityAgent, branchID)?.Name ?? string.Empty).Split(Separator);
            lockName = parts[0];
            lockDate = parts.Length > 1 ? parts[1] : string.Empty;
            lockHost = parts.Length > 2 ? parts[2] : string.Empty;
        }

        public static bool IsBranchLocked(this IEntityAgent entityAgent, long branchID)
        {
            string lockName, lockDate, lockHost;
            entityAgent.GetBranchLockName(branchID, out lockName, out lockDate, out lockHost);
            return !string.IsNullOrEmpty(lockName);
        }

        public static bool IsBranchLockedByCurrentUser(this IEntityAgent entityAgent, long branchID)
        {
            string lockName, lockDate, lockHost;
            entityAgent.GetBranchLockName(branchID, out lockName, out lockDate, out lockHost);
            return !string.IsNullOrEmpty(lockName) && lockName == CurrentUserName(entityAgent);
        }

        public static void SetBranchLockName(this IEntityAgent entityAgent, long branchID)
        {
            entityAgent.SetBranchLockName(branchID, CurrentUserName(entityAgent));
        }

        public static void SetBranchLockName(this IEntityAgent entityAgent, long branchID, string userName)
        {
            WriteLock(entityAgent, branchID, string.Join(Separator.ToString(), userName, DateTime.Now.ToString("s"), Environment.MachineName));
        }

        public static void SetBranchLockNames(this IEntityAgent entityAgent, IEnumerable<long> branchIDs)
        {
            foreach (var branchID in branchIDs)
            {
                entityAgent.SetBranchLockName(branchID);
            }
        }

        public static void ClearBranchLockName(this IEntityAgent entityAgent, long branchID)
        {
            WriteLock(entityAgent, branchID, string.Empty);
        }

        public static void ClearBranchLockNames(this IEntityAgent entityAgent, IEnumerable<long> branchIDs)
        {
            foreach (var branchID in branchIDs)
            {
                entityAgent.ClearBranchLockName(branchID);
            }
        }

        /// <summary>The branch's lock entity, whose changes the branch tree follows; null when it has none.</summary>
        public static LightweightEntity GetBranchLockEntity(this IEntityAgent entityAgent, long branchID)
        {
            return GetLock(entityAgent, branchID);
        }

        private static LightweightEntity GetLock(IEntityAgent entityAgent, long branchID)
        {
            return entityAgent.GetLightweightEntity(branchID)?.GetPhysicalChildren()
                .FirstOrDefault(child => child != null && child.Type == EntityType.ConfigurationLock);
        }

        private static HeavyweightEntity ReadLock(IEntityAgent entityAgent, long branchID)
        {
            var lockEntity = GetLock(entityAgent, branchID);
            return lockEntity == null ? null : entityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(lockEntity.ID).ReturnValue;
        }

        private static void WriteLock(IEntityAgent entityAgent, long branchID, string name)
        {
            entityAgent.EnsureBranchLockExists(branchID);
            var lockEntity = ReadLock(entityAgent, branchID);
            if (lockEntity != null)
            {
                lockEntity.Name = name;
                entityAgent.SetEntity(lockEntity, VmsTimeout.Default);
            }
        }

        private static string CurrentUserName(IEntityAgent entityAgent)
        {
            return InstallationManager.GetInstance().GetInstallation(entityAgent.InstallationID)?.AuthAgent.GetCurrentUserName();
        }
    }
}
