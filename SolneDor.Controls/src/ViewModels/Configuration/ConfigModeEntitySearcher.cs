/*
 * Searches one installation's entity tree for entities of selected types whose localized name or
 * description contains a search string, ignoring case under the current culture. Search loads the
 * installation through the repository and validates the inputs. It then walks the tree depth-first
 * with an explicit stack, starting from the root entity, which it gets by casting the
 * installation's entity agent to IEntityRepository. Each match is wrapped in a
 * ConfigModeSearchSummeryEntryViewModel. Matches come out in pop order, not in tree order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using SolneDor.Media;

namespace SolneDor.Controls.ViewModels.Configuration
{
    public class ConfigModeEntitySearcher
    {
        private readonly IInstallationRepository _installationRepository;

        public ConfigModeEntitySearcher(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;
        }

        /// <summary>
        /// Throws ArgumentException when no installation exists for the id or when the search
        /// string has fewer than two characters; otherwise returns a list, which may be empty.
        /// </summary>
        public IEnumerable<ConfigModeSearchSummeryEntryViewModel> Search(Guid installationId, string searchString)
        {
            var installation = _installationRepository.GetInstallation(installationId);
            // The installation check needs the lookup result, so validation runs after
            // GetInstallation but before the tree is touched.
            CheckInputs(installationId, searchString, installation);

            // The stack replaces recursion, so a deep entity tree does not deepen the call stack.
            var entitiesToCheck = new Stack<LightweightEntity>();
            entitiesToCheck.Push(((IEntityRepository)installation.EntityAgent).GetRootEntity());
            var foundEntities = new List<ConfigModeSearchSummeryEntryViewModel>();

            while (entitiesToCheck.Count > 0)
            {
                var currentEntity = entitiesToCheck.Pop();
                if (IsEntityTypeToScan(currentEntity))
                {
                    if (ContainsText(currentEntity, searchString))
                    {
                        foundEntities.Add(new ConfigModeSearchSummeryEntryViewModel(currentEntity));
                    }
                }

                // Children are pushed even when the current entity is not a scanned type. A
                // container of an unlisted type is never reported itself, but a HARDWARE child
                // under it still is.
                foreach (var child in currentEntity.GetLogicalChildren())
                {
                    entitiesToCheck.Push(child);
                }
            }

            return foundEntities;
        }

        private static void CheckInputs(Guid installationId, string searchString, InstallationFacade installation)
        {
            if (installation == null)
            {
                throw new ArgumentException($"There is no installation for installation id {installationId}.");
            }
            // null, "" and single-character strings such as "a" are rejected; "ab" is accepted.
            if (string.IsNullOrEmpty(searchString) || searchString.Length < 2)
            {
                throw new ArgumentException($"The search string '{searchString}' is not valid. It must have at least two letters.");
            }
        }

        /// <summary>
        /// Matching uses IsEqualOrSubtypeOf, so subtypes of the listed types are scanned as well.
        /// The list is rebuilt on every call.
        /// </summary>
        private static bool IsEntityTypeToScan(ILightweightEntity currentEntity)
        {
            var typesToScan = new List<EntityType>
            {
                EntityType.HARDWARE, EntityType.HARDWARE_UNIT, EntityType.HARDWARE_GROUP, EntityType.HARDWARE_GROUP_CALC_UNIT,
                EntityType.DATEVOLUME, EntityType.CUSTOMER_DEFINED_UNIT, EntityType.RULE, EntityType.COUPLET_GROUP, EntityType.COUPLET_GROUP_DIGITAL_MATRIX,
                EntityType.GROUP_OF_GROUPS, EntityType.PERMISSION_GROUP, EntityType.MD_VERSIONPROFILE, EntityType.MD_VERSIONPROFILE_DIGITAL_MATRIX
            };
            return typesToScan.Any(currentEntity.IsEqualOrSubtypeOf);
        }

        private bool ContainsText(ILightweightEntity entity, string searchString)
        {
            // The description is only checked when the name does not match, because of
            // short-circuit evaluation.
            if (NameContainsText(entity, searchString) || DescriptionContainsText(entity, searchString))
            {
                return true;
            }
            return false;
        }

        private bool NameContainsText(ILightweightEntity entity, string searchString)
        {
            // IndexOf >= 0 accepts the text anywhere in the name: searching "mp" matches "Pump".
            return entity.LocalizedName.IndexOf(searchString, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private bool DescriptionContainsText(ILightweightEntity entity, string searchString)
        {
            return entity.Description.IndexOf(searchString, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
