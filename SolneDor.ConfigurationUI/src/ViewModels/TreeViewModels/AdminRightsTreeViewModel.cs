/*
 * Builds an admin-rights tree under one branch, puts lists of Right objects onto its nodes as
 * create/delete, edit and view values, and reads those values back as Rights. Init must run first
 * so that Roots holds the branch node. LoadRightAttributes then finds, for each admin right, the
 * branch or branch-group node whose ID equals the right's EntityID. On that node's matching child
 * it stores 0 for a right held directly or a group ID for a right that comes from a group, and it
 * recomputes the branch's checkboxes. SaveRightAttributes walks every branch and branch-group node
 * and turns only the 0 values back into Rights. WidthConverter is a separate binding converter
 * that subtracts a scaled integer from a maximum width.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SolneDor.ConfigurationUI.ViewModels.TreeViewModels
{
    // The entity types, not the configuration pages' namespaces of the same names.
    using Group = SolneDor.BusinessLogic.HeavyweightEntities.Group;
    using User = SolneDor.BusinessLogic.HeavyweightEntities.User;

    public class AdminRightsTreeViewModel : ExtendedEntityTreeViewModel
    {
        /// <summary>
        /// Color lookup by group ID; it is passed on to each node this tree creates.
        /// </summary>
        private Func<long, Color> _groupIDToColor;

        private Action _onChangeCallback;

        public AdminRightsTreeViewModel(Func<long, Color> groupIDToColor, Action onChangeCallback)
        {
            _groupIDToColor = groupIDToColor;
            _onChangeCallback = onChangeCallback;
        }

        /// <summary>
        /// Each call adds another root; it does not replace an existing one.
        /// </summary>
        public void Init(Guid installationID, long branchID)
        {
            var treeViewModel = CreateEntityTreeNodeViewModel();
            // The root model is the lightweight entity for branchID from that installation's
            // entity agent, requested with the whole tree loaded and every node shown.
            treeViewModel.SetModel(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(branchID), TreeLoadingLogic.Everything, TreeVisibilityLogic.ShowAll);
            treeViewModel.IsExpanded = true;

            Roots.Add(treeViewModel);
        }

        /// <summary>
        /// Nodes made through this factory, the root in Init included, are
        /// AdminRightsTreeNodeViewModel instances that share this tree's color lookup and change
        /// callback.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new AdminRightsTreeNodeViewModel(this, _groupIDToColor, _onChangeCallback);
        }

        /// <summary>
        /// Only the root nodes are visited; clearing their descendants is left to each node's own
        /// ResetRightsAttributes.
        /// </summary>
        public void ResetRightsAttributes()
        {
            foreach (EntityTreeNodeViewModel nodeViewModel in Roots)
            {
                AdminRightsTreeNodeViewModel adminRightsTreeNodeViewModel;

                if ((adminRightsTreeNodeViewModel = nodeViewModel as AdminRightsTreeNodeViewModel) != null)
                {
                    adminRightsTreeNodeViewModel.ResetRightsAttributes();
                }
            }
        }

        /// <summary>
        /// When a group is edited, its own rights count as direct rights and are stored as 0, so
        /// saving writes them back.
        /// </summary>
        public void LoadRightAttributes(Group group)
        {
            LoadRightAttributes(null, new List<Group> { group });
        }

        public void LoadRightAttributes(User user, List<Group> groups)
        {
            if (user != null)
            {
                LoadRightAttributes(user.Rights, 0);

                foreach (Group group in groups)
                {
                    // Groups are loaded after the user; where a user right and a group right
                    // share a node the user's 0 remains, and where only groups grant it the ID
                    // of the last matching group remains.
                    LoadRightAttributes(group.Rights, group.ID);
                }
            }
            else
            {
                // Only the first group is read, so groups must hold at least one element here; an
                // empty list throws on the indexer.
                var group = groups[0];
                LoadRightAttributes(group.Rights, 0);
            }
        }

        /// <summary>
        /// True only when the node's model is an admin right type of the given category and its
        /// parent has ID branchID.
        /// </summary>
        private bool IsNode(AdminRightsTreeNodeViewModel node, long branchID, AdminRightsType type)
        {
            if (node?.EntityModel == null || node.Parent == null || node.Parent.ID != branchID)
            {
                return false;
            }

            AdminRightTypeLightweightEntity model;

            if ((model = node.EntityModel as AdminRightTypeLightweightEntity) == null)
            {
                return false;
            }

            return model.AdminRightCategory == type;
        }

        /// <summary>
        /// Same parent check as above, but any admin right category matches.
        /// </summary>
        private bool IsNode(AdminRightsTreeNodeViewModel node, long branchID)
        {
            if (node?.EntityModel == null || node.Parent == null || node.Parent.ID != branchID)
            {
                return false;
            }

            return node.EntityModel is AdminRightTypeLightweightEntity;
        }

        private void LoadRightAttributes(List<Right> rights, long initialValue)
        {
            // Only right types listed in RightTypeExtensions.AdminRights are placed on the tree;
            // all other rights are ignored.
            foreach (Right r in rights.FindAll(r => RightTypeExtensions.AdminRights.Contains(r.Type)))
            {
                AdminRightsTreeNodeViewModel branch = null;
                // The -1 remains only when no branch is found, and in that case the right is
                // skipped.
                long branchIDOrBranchGroupID = -1;

                Func<AdminRightsTreeNodeViewModel, long, AdminRightsType, bool> isNodeFunction = null;

                // A right with a negative EntityID never gets a branch and so changes nothing.
                if (r.EntityID >= 0)
                {
                    isNodeFunction = IsNode;

                    branch = this.FindNode(n => (n.EntityModel != null && (((long)n.EntityModel.Type == (long)EntityTypes.BRANCH) || ((long)n.EntityModel.Type == (long)EntityTypes.BRANCHGROUP)) && n.ID == r.EntityID), false) as AdminRightsTreeNodeViewModel;

                    if (branch != null)
                    {
                        branchIDOrBranchGroupID = branch.ID;
                    }
                }

                if (branch != null)
                {
                    // The children are created on demand so that the right-type child can be
                    // searched below.
                    if (!branch.NodesInitialized())
                    {
                        branch.NodesInitialize();
                    }

                    // The children are flagged as loading while their values and the branch's
                    // check states are set, and the flag is cleared at the end of this branch.
                    branch.Nodes.Cast<AdminRightsTreeNodeViewModel>().ForEach(n => { n.Loading = true; });

                    // The child searched for is the direct child whose category equals the admin
                    // rights type that corresponds to this right's type.
                    AdminRightsTreeNodeViewModel node = branch.FindDirectChildNode(n => isNodeFunction((n as AdminRightsTreeNodeViewModel), branchIDOrBranchGroupID, r.Type.GetCorrespontingAdminRightsType()), true) as AdminRightsTreeNodeViewModel;

                    // A group's ID does not replace a right the user holds directly (0), which
                    // is the value that saving keeps.
                    if (r.Type.IsCreateAdminRight() && node.CreateDelete != 0)
                    {
                        node.CreateDelete = initialValue;
                    }

                    if (r.Type.IsConfigurationAdminRight() && node.Edit != 0)
                    {
                        node.Edit = initialValue;
                    }

                    if (r.Type.IsViewingAdminRight() && node.View != 0)
                    {
                        node.View = initialValue;
                    }

                    // The branch's view box is set to true only when every child that offers view
                    // is checked; it is left unchanged when no child offers view.
                    List<EntityTreeNodeViewModel> list = branch.FindAllNodes(n =>
                    {
                        var nodeInList = n as AdminRightsTreeNodeViewModel;

                        return nodeInList != null && IsNode(nodeInList, branchIDOrBranchGroupID) && (nodeInList.ViewAvailable);
                    }, true);

                    if (list.Count > 0)
                    {
                        branch.ViewChecked = list.TrueForAll(a => (a as AdminRightsTreeNodeViewModel)?.ViewChecked == true);
                    }

                    // Same rule for the edit column.
                    List<EntityTreeNodeViewModel> editList = branch.FindAllNodes(n =>
                    {
                        var nodeInList = n as AdminRightsTreeNodeViewModel;

                        return nodeInList != null && IsNode(nodeInList, branchIDOrBranchGroupID) && (nodeInList.EditAvailable);
                    }, true);

                    if (editList.Count > 0)
                    {
                        branch.EditChecked = editList.TrueForAll(a => (a as AdminRightsTreeNodeViewModel)?.EditChecked == true);
                    }

                    // Same rule for the create/delete column.
                    List<EntityTreeNodeViewModel> createDeleteList = branch.FindAllNodes(n =>
                    {
                        var nodeInList = n as AdminRightsTreeNodeViewModel;

                        return nodeInList != null && IsNode(nodeInList, branchIDOrBranchGroupID) && (nodeInList.CreateDeleteAvailable);
                    }, true);

                    if (createDeleteList.Count > 0)
                    {
                        branch.CreateDeleteChecked = createDeleteList.TrueForAll(a => (a as AdminRightsTreeNodeViewModel)?.CreateDeleteChecked == true);
                    }

                    branch.Nodes.Cast<AdminRightsTreeNodeViewModel>().ForEach(n => { n.Loading = false; });
                }
            }
        }

        /// <summary>
        /// This is the same filter that loading uses, so any right that loading places on the tree
        /// is reported as removable.
        /// </summary>
        public bool IsRemovable(Right r)
        {
            return RightTypeExtensions.AdminRights.Contains(r.Type);
        }

        public List<Right> SaveRightAttributes()
        {
            var rights = new List<Right>();

            // Branch and branch-group nodes are collected at any depth; a node with no EntityModel
            // gives a null type and fails both comparisons.
            foreach (var n in this.FindAllNodes(n => 
                (long?)n.EntityModel?.Type == (long)EntityTypes.BRANCH 
                || (long?)n.EntityModel?.Type == (long)EntityTypes.BRANCHGROUP, true))
            {
                AdminRightsTreeNodeViewModel branchNode;

                if ((branchNode = n as AdminRightsTreeNodeViewModel) != null)
                {
                    foreach (AdminRightsTreeNodeViewModel adminRightsNode in branchNode.GetAllAdminRightsTypeChildNodes())
                    {
                        RightType rightType;

                        // Create / Delete Right Type
                        if ((long)adminRightsNode.GetValue(AdminRightsTreeNodeViewModel.CreateDeleteProperty) == 0)
                        {
                            rightType = adminRightsNode.GetRightType(AdminRightsAttribute.CREATE_DELETE);
                            // A right that is already set on the parent branch group is not added
                            // again for this branch.
                            if (!adminRightsNode.IsRightTypeSetOnParentBranchGroup(rightType))
                            {
                                // The Right's EntityID is the branch node's ID, the same ID that
                                // loading matches rights against.
                                rights.Add(new Right(rightType, branchNode.ID));
                            }
                        }

                        // Edit Right Type
                        if ((long)adminRightsNode.GetValue(AdminRightsTreeNodeViewModel.EditProperty) == 0)
                        {
                            rightType = adminRightsNode.GetRightType(AdminRightsAttribute.EDIT);
                            if (!adminRightsNode.IsRightTypeSetOnParentBranchGroup(rightType))
                            {
                                rights.Add(new Right(rightType, branchNode.ID));
                            }
                        }

                        // View Right Type
                        if ((long)adminRightsNode.GetValue(AdminRightsTreeNodeViewModel.ViewProperty) == 0)
                        {
                            rightType = adminRightsNode.GetRightType(AdminRightsAttribute.VIEW);
                            if (!adminRightsNode.IsRightTypeSetOnParentBranchGroup(rightType))
                            {
                                rights.Add(new Right(rightType, branchNode.ID));
                            }
                        }
                    }
                }
            }

            return rights;
        }
    }

    /// <summary>
    /// Binding converter that returns an int width computed from an int value and two numbers given
    /// in the converter parameter.
    /// </summary>
    public class WidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var gridNumber = (int)value;
            // The parameter must be two comma-separated integers and the value must be a boxed
            // int. Example: parameter "300,20" with value 3 gives 300 - 3 * 20 = 240.
            string[] parameters = ((string)parameter).Split(',');
            var maxWidth = Int32.Parse(parameters[0]);
            var orientation = Int32.Parse(parameters[1]);

            return maxWidth - gridNumber * orientation;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
