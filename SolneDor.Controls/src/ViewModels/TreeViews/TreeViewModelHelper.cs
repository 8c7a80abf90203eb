/*
 * Builds action and trigger tree view models, each with one expanded root node bound to a branch
 * entity of one installation. The static Create methods make a throwaway helper with the default
 * installation manager and forward to the matching instance New method. Overloads that take a
 * layer entity read its InstallationID and GetBranchID() and forward to the overload that takes
 * those values. Every path ends in SetModelParameters, which resolves the branch entity through
 * InstallationManagerInstance, binds the root to it, expands it and adds it to the tree's Roots.
 */
using System;
using SolneDor.Controls.ViewModels.EntityTree.Filters;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// Helper class that encapsulates creation of all derived tree view models.
    /// </summary>
    public class TreeViewModelHelper
    {
        public static ActionTreeViewModel CreateActionTreeViewModel(Boolean allowMultiCheck,
                                                                    Boolean hideSubBranches,
                                                                    IFilterProvider filterProvider,
                                                                    LightweightEntity layerLightweightEntity)
        {
            // A null layer entity throws here. Its installation and branch decide which entity
            // becomes the root model.
            var installationID = layerLightweightEntity.InstallationID;
            var branchID = layerLightweightEntity.GetBranchID();

            return new TreeViewModelHelper().NewActionTreeViewModel(allowMultiCheck, hideSubBranches, filterProvider, installationID, branchID);
        }

        public static ActionTreeViewModel CreateActionTreeViewModel(Boolean allowMultiCheck,
                                                                    Boolean hideSubBranches,
                                                                    IFilterProvider filterProvider,
                                                                    Guid installationID,
                                                                    Int64 branchID)
        {
            // Uses a helper built without arguments, so InstallationManager.GetInstance() supplies
            // the repository.
            return new TreeViewModelHelper().NewActionTreeViewModel(allowMultiCheck, hideSubBranches, filterProvider, installationID, branchID);
        }

        public static TriggerTreeViewModel CreateTriggerTreeViewModel(Boolean allowMultiCheck,
                                                                      Boolean hideSubBranches,
                                                                      IFilterProvider filterProvider,
                                                                      LightweightEntity layerLightweightEntity)
        {
            var installationID = layerLightweightEntity.InstallationID;
            var branchID = layerLightweightEntity.GetBranchID();

            return new TreeViewModelHelper().NewTriggerTreeViewModel(allowMultiCheck, hideSubBranches, filterProvider, installationID, branchID);
        }

        public static TriggerTreeViewModel CreateTriggerTreeViewModel(Boolean allowMultiCheck,
                                                                      Boolean hideSubBranches,
                                                                      IFilterProvider filterProvider,
                                                                      Guid installationID,
                                                                      Int64 branchID)
        {
            return new TreeViewModelHelper().NewTriggerTreeViewModel(allowMultiCheck, hideSubBranches, filterProvider, installationID, branchID);
        }

        /// <summary>
        /// Set only in the constructor and used by SetModelParameters to reach the installation
        /// facade.
        /// </summary>
        public IInstallationRepository InstallationManagerInstance { get; }

        /// <summary>
        /// A null argument falls back to InstallationManager.GetInstance(). Any other repository is
        /// used as given, which lets callers route every lookup through their own
        /// IInstallationRepository.
        /// </summary>
        public TreeViewModelHelper(IInstallationRepository installationManager = null)
        {
            if (installationManager == null)
            {
                InstallationManagerInstance = InstallationManager.GetInstance();
                return;
            }
            InstallationManagerInstance = installationManager;
        }

        public ActionTreeViewModel NewActionTreeViewModel(Boolean allowMultiCheck,
                                                          Boolean hideSubBranches,
                                                          IFilterProvider filterProvider,
                                                          LightweightEntity layerLightweightEntity)
        {
            var installationID = layerLightweightEntity.InstallationID;
            var branchID = layerLightweightEntity.GetBranchID();

            // Instance form of the layer-entity lookup. The static overloads above perform the
            // same steps on a new helper.
            return NewActionTreeViewModel(allowMultiCheck, hideSubBranches, filterProvider, installationID, branchID);
        }

        public ActionTreeViewModel NewActionTreeViewModel(Boolean allowMultiCheck,
                                                          Boolean hideSubBranches,
                                                          IFilterProvider filterProvider,
                                                          Guid installationID,
                                                          Int64 branchID)
        {
            // The tree and the root node get the same hideSubBranches and filterProvider, so both
            // apply the same filtering. Only the tree receives allowMultiCheck.
            var tree = new ActionTreeViewModel(allowMultiCheck, hideSubBranches, filterProvider);
            var node = new ActionTreeNodeViewModel(tree, hideSubBranches, filterProvider);
            SetModelParameters(installationID, branchID, node, tree);
            return tree;
        }

        public TriggerTreeViewModel NewTriggerTreeViewModel(Boolean allowMultiCheck,
                                                            Boolean hideSubBranches,
                                                            IFilterProvider filterProvider,
                                                            LightweightEntity layerLightweightEntity)
        {
            var installationID = layerLightweightEntity.InstallationID;
            var branchID = layerLightweightEntity.GetBranchID();

            return NewTriggerTreeViewModel(allowMultiCheck, hideSubBranches, filterProvider, installationID, branchID);
        }

        public TriggerTreeViewModel NewTriggerTreeViewModel(Boolean allowMultiCheck,
                                                            Boolean hideSubBranches,
                                                            IFilterProvider filterProvider,
                                                            Guid installationID,
                                                            Int64 branchID)
        {
            // Mirrors the action path with trigger types. The tree is passed to the root node's
            // constructor, and the root is attached to Roots later, in SetModelParameters.
            var tree = new TriggerTreeViewModel(allowMultiCheck, hideSubBranches, filterProvider);
            var node = new TriggerTreeNodeViewModel(tree, hideSubBranches, filterProvider);
            SetModelParameters(installationID, branchID, node, tree);
            return tree;
        }
        #region Private methods

        /// <summary>
        /// Example: installationID G and branchID 7 resolve the facade for G, fetch lightweight
        /// entity 7 from its EntityAgent and make it the root's model with TreeLoadingLogic.All and
        /// TreeVisibilityLogic.BOTTOM_UP. The root is expanded first and only then added to Roots,
        /// as the one root this helper gives the tree.
        /// </summary>
        private void SetModelParameters(Guid installationID, Int64 branchID, EntityTreeNodeViewModel root, EntityTreeViewModel model)
        {
            var entity = InstallationManagerInstance.GetInstallationFacade(installationID).EntityAgent.GetLightweightEntity(branchID);
            root.SetModel(entity, TreeLoadingLogic.All, TreeVisibilityLogic.BOTTOM_UP);
            root.IsExpanded = true;
            model.Roots.Add(root);
        }

        #endregion
    }
}
