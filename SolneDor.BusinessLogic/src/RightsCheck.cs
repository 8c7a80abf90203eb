using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The rights of the current user as the entity tree of the installation holds them.
    /// </summary>
    public static class RightsCheck
    {
        /// <summary>
        /// A right can be given on an entity when it is one of the rights the installation knows.
        /// </summary>
        public static bool EntityRightCombinationValid(EntityType entityType, RightType rightType)
        {
            return Enum.IsDefined(typeof(RightType), rightType);
        }

        /// <summary>
        /// The same for an entity of an installation, by its type; false for an entity that isn't known.
        /// </summary>
        public static bool EntityRightCombinationValid(Guid installationID, long entityID, RightType rightType)
        {
            var entity = InstallationManager.GetInstance().GetInstallation(installationID)?.EntityAgent?.GetLightweightEntity(entityID);
            return entity != null && EntityRightCombinationValid(entity.Type, rightType);
        }

        /// <summary>
        /// False for an installation or entity that isn't known.
        /// </summary>
        public static bool CurrentUserHasRight(Guid installationID, long entityID, RightType rightType)
        {
            var entity = InstallationManager.GetInstance().GetInstallation(installationID)?.EntityAgent?.GetLightweightEntity(entityID);
            return entity != null && entity.CurrentUserHasRight(rightType);
        }
    }

    /// <summary>
    /// Reads the version strings the core reports ("7.5.1.6", also with text after the numbers).
    /// </summary>
    public static class VersionHelper
    {
        public static Version FromCayugaVersionString(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                return new Version(0, 0);
            }
            int end = 0;
            while (end < version.Length && (char.IsDigit(version[end]) || version[end] == '.'))
            {
                end++;
            }
            return Version.TryParse(version.Substring(0, end).Trim('.'), out var parsed) ? parsed : new Version(0, 0);
        }
    }
}
