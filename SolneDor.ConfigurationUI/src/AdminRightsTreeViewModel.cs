/*
 * Builds an admin-rights tree under one branch entity. It fills each right-type node's
 * CreateDelete, Edit and View values from a user's and groups' rights, then turns values marked as
 * own rights back into a list of Right objects. Init must run first to add the root. Loading finds
 * the branch-group or reference-type node a right belongs to, sets the matching right-type child,
 * and recomputes that node's aggregate View, Edit and CreateDelete checks. Every node comes from
 * the overridden factory, so all nodes share the color lookup and change callback.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
  public class AdminRightsTreeViewModel : ExtendedEntityTreeViewModel
  {
    /// <summary>
    /// Entity type compared against EntityModel.Type to find the branch nodes that non-group rights
    /// attach to, both when loading and when saving.
    /// </summary>
    private const long ReferenceAreaEntityType = 3012L;
    /// <summary>
    /// Value written for rights held directly; SaveRightAttributes emits a Right only for attribute
    /// values equal to this, so values carrying a group's ID are not written back.
    /// </summary>
    private const long OwnRightValue = 0L;

    /// <summary>
    /// Both delegates are handed unchanged to every node the factory creates.
    /// </summary>
    Func<long, Color> GroupIDToColor;
    Action OnChangeCallback;

    public AdminRightsTreeViewModel(Func<long, Color> groupIDToColor, Action onChangeCallback)
    {
      GroupIDToColor = groupIDToColor;
      OnChangeCallback = onChangeCallback;
    }

    /// <summary>
    /// Adds the branch entity as an expanded root, looking the installation up by ID on each call;
    /// a second call adds another root rather than replacing the first.
    /// </summary>
    public void Init(Guid installationID, long branchID)
    {
      EntityTreeNodeViewModel vm = CreateEntityTreeNodeViewModel();
      vm.SetModel(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(branchID));
      vm.IsExpanded = true;
      Roots.Add(vm);
    }

    /// <summary>
    /// Overridden so the base tree builds AdminRightsTreeNodeViewModel nodes; the unchecked casts
    /// throughout this class depend on it.
    /// </summary>
    protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
    {
      return new AdminRightsTreeNodeViewModel(this, GroupIDToColor, OnChangeCallback);
    }

    /// <summary>
    /// Each root is cast directly, so Roots must only hold nodes made by this class's factory.
    /// </summary>
    public void ResetRightsAttributes()
    {
      foreach (EntityTreeNodeViewModel vm in Roots)
      {
        ((AdminRightsTreeNodeViewModel)vm).ResetRightsAttributes();
      }
    }

    /// <summary>
    /// With no user, the single group's rights load with value 0, so they count as own rights when
    /// saving.
    /// </summary>
    public void LoadRightAttributes(Group group)
    {
      LoadRightAttributes(null, new List<Group> { group });
    }

    /// <summary>
    /// The user's own rights are loaded first with value 0, then each group's with that group's ID.
    /// A right held both directly and through a group keeps the user's 0.
    /// With no user, groups must hold at least one entry and only the first group is used, as
    /// direct rights.
    /// </summary>
    public void LoadRightAttributes(User user, List<Group> groups)
    {
      if (user != null)
      {
        //Basierend auf dem User
        LoadRightAttributes(user.Rights, 0);

        foreach (Group group in groups)
        {
          //Basierend auf jeder Gruppe
          LoadRightAttributes(group.Rights, group.ID);
        }
      }
      else
      {
        //Basierend auf der einen Gruppe
        var group = groups[0];
        LoadRightAttributes(group.Rights, 0);
      }
    }

    /// <summary>
    /// Matches a right-type child whose parent's ID equals branchID and whose category equals type;
    /// used to pick the node to set for entity-bound rights.
    /// </summary>
    private bool IsNode(AdminRightsTreeNodeViewModel node, long branchID, AdminRightsType type)
    {
      if (node == null || node.EntityModel == null ||
          node.Parent == null || node.Parent.ID != branchID)
        return false;

      AdminRightTypeLightweightEntity model = node.EntityModel as AdminRightTypeLightweightEntity;
      if (model == null)
        return false;

      return model.AdminRightCategory == type;
    }

    /// <summary>
    /// Same test for children of a branch-group node, matched by BranchGroupID instead of ID; a
    /// null EntityModel fails the as cast and returns false.
    /// </summary>
    private bool IsNodeForBranchGroup(AdminRightsTreeNodeViewModel node, long branchGroupID, AdminRightsType type)
    {
      if (node == null || node.Parent == null || !node.Parent.IsBranchGroup || node.Parent.BranchGroupID != branchGroupID)
        return false;

      AdminRightTypeLightweightEntity model = node.EntityModel as AdminRightTypeLightweightEntity;
      if (model == null)
        return false;

      return model.AdminRightCategory == type;
    }

    /// <summary>
    /// Category-free variant, used to gather every right-type node under a branch when recomputing
    /// the aggregate checks.
    /// </summary>
    private bool IsNode(AdminRightsTreeNodeViewModel node, long branchID)
    {
      if (node == null || node.EntityModel == null ||
        node.Parent == null || node.Parent.ID != branchID)
        return false;

      AdminRightTypeLightweightEntity model = node.EntityModel as AdminRightTypeLightweightEntity;
      if (model == null)
        return false;

      return true;
    }

    /// <summary>
    /// Category-free variant for branch groups, used the same way as the IsNode overload above.
    /// </summary>
    private bool IsNodeForBranchGroup(AdminRightsTreeNodeViewModel node, long branchGroupID)
    {
      if (node == null || node.Parent == null || !node.Parent.IsBranchGroup || node.Parent.BranchGroupID != branchGroupID)
        return false;

      return node.EntityModel is AdminRightTypeLightweightEntity;
    }

    /// <summary>
    /// Only rights of admin types are applied, and a right whose branch node is not found is
    /// skipped. Example: a right with BranchGroupId 5 matches the node with BranchGroupID 5; one
    /// with BranchGroupId 0 and EntityID 12 matches the reference-type node with ID 12.
    /// </summary>
    private void LoadRightAttributes(List<Right> rights, long initialValue)
    {
      foreach (Right right in rights.FindAll(r => RightTypeExtensions.AdminRights.Contains(r.Type)))
      {
        AdminRightsTreeNodeViewModel branchNode = null;
        // Stays -1 only when no branch node is found, and then the rest of the loop body is
        // skipped.
        long branchIDOrBranchGroupID = -1;

        // Chosen once per right so the code below works the same for group and entity branches.
        Func<AdminRightsTreeNodeViewModel, long, AdminRightsType, bool> isNodeFunction = null;
        Func<AdminRightsTreeNodeViewModel, long, bool> isAnyNodeFunction = null;

        // A positive BranchGroupId wins even when EntityID is also set; a right with neither a
        // positive BranchGroupId nor a non-negative EntityID leaves branchNode null.
        if (right.BranchGroupId > 0)
        {
          isNodeFunction = IsNodeForBranchGroup;
          isAnyNodeFunction = IsNodeForBranchGroup;
          branchNode = (AdminRightsTreeNodeViewModel)this.FindNode(n => n.IsBranchGroup && n.BranchGroupID == right.BranchGroupId, false);

          if (branchNode != null)
          {
            branchIDOrBranchGroupID = branchNode.BranchGroupID;
          }
        }
        else if (right.EntityID >= 0)
        {
          isNodeFunction = IsNode;
          isAnyNodeFunction = IsNode;
          branchNode = (AdminRightsTreeNodeViewModel)this.FindNode(n => n.EntityModel != null && (long)n.EntityModel.Type == ReferenceAreaEntityType && n.ID == right.EntityID, false);

          if (branchNode != null)
          {
            branchIDOrBranchGroupID = branchNode.ID;
          }
        }

        if (branchNode != null)
        {
          // Children are created on demand and must exist before the right-type child can be
          // found.
          if (!branchNode.NodesInitialized())
          {
            branchNode.NodesInitialize();
          }

          // Loading is true on every direct child while values are set and is reset to false after
          // the aggregates are recomputed.
          branchNode.Nodes.Cast<AdminRightsTreeNodeViewModel>().ForEach(n => n.Loading = true);

          // The category comes from the right type, so create, configure and view rights of one
          // category all land on the same child.
          AdminRightsTreeNodeViewModel NodeToSet = (AdminRightsTreeNodeViewModel)branchNode.FindDirectChildNode(n => isNodeFunction(n as AdminRightsTreeNodeViewModel, branchIDOrBranchGroupID, right.Type.GetCorrespontingAdminRightsType()), true);
          // One right type may match several of these checks, so each is tested separately.
          // A group's ID does not replace a right the user holds directly (0), which saving keeps.
          if (right.Type.IsCreateAdminRight() && NodeToSet.CreateDelete != 0)
          {
            NodeToSet.CreateDelete = initialValue;
          }
          if (right.Type.IsConfigurationAdminRight() && NodeToSet.Edit != 0)
          {
            NodeToSet.Edit = initialValue;
          }
          if (right.Type.IsViewingAdminRight() && NodeToSet.View != 0)
          {
            NodeToSet.View = initialValue;
          }

          {
            // ViewChecked becomes true only if every right-type node below that offers View is
            // checked; when none offers View the flag keeps its previous value.
            List<EntityTreeNodeViewModel> nodes = branchNode.FindAllNodes(n => (n is AdminRightsTreeNodeViewModel) &&
                                                                               isAnyNodeFunction((AdminRightsTreeNodeViewModel)n, branchIDOrBranchGroupID) &&
                                                                               ((AdminRightsTreeNodeViewModel)n).ViewAvailable, true);
            if (nodes.Count > 0)
            {
              branchNode.ViewChecked = nodes.TrueForAll(a => (a is AdminRightsTreeNodeViewModel) &&
                                                              ((AdminRightsTreeNodeViewModel)a).ViewChecked);
            }
          }
          {
            // Same rule for Edit.
            List<EntityTreeNodeViewModel> nodes = branchNode.FindAllNodes(n => (n is AdminRightsTreeNodeViewModel) &&
                                                                               isAnyNodeFunction((AdminRightsTreeNodeViewModel)n, branchIDOrBranchGroupID) &&
                                                                               ((AdminRightsTreeNodeViewModel)n).EditAvailable, true);
            if (nodes.Count > 0)
            {
              branchNode.EditChecked = nodes.TrueForAll(a => (a is AdminRightsTreeNodeViewModel) &&
                                                              ((AdminRightsTreeNodeViewModel)a).EditChecked);
            }
          }
          {
            // Same rule for CreateDelete.
            List<EntityTreeNodeViewModel> nodes = branchNode.FindAllNodes(n => (n is AdminRightsTreeNodeViewModel) &&
                                                                               isAnyNodeFunction((AdminRightsTreeNodeViewModel)n, branchIDOrBranchGroupID) &&
                                                                               ((AdminRightsTreeNodeViewModel)n).CreateDeleteAvailable, true);
            if (nodes.Count > 0)
            {
              branchNode.CreateDeleteChecked = nodes.TrueForAll(a => (a is AdminRightsTreeNodeViewModel) &&
                                                              ((AdminRightsTreeNodeViewModel)a).CreateDeleteChecked);
            }
          }
          branchNode.Nodes.Cast<AdminRightsTreeNodeViewModel>().ForEach(n => n.Loading = false);
        }
      }
    }

    /// <summary>
    /// Uses the same admin-type filter that LoadRightAttributes applies when reading rights.
    /// </summary>
    public bool IsRemovable(Right r)
    {
      return RightTypeExtensions.AdminRights.Contains(r.Type);
    }

    /// <summary>
    /// Walks branch-group nodes first, then reference-type nodes, and adds a Right for each
    /// attribute valued 0 unless the parent branch group already sets that type. Example: a child
    /// with CreateDelete 0, Edit 7 and View 0 yields two Rights, and the Edit value from group 7 is
    /// dropped.
    /// </summary>
    public List<Right> SaveRightAttributes()
    {
      List<Right> rights = new List<Right>();

      // Values are read through these dependency properties and cast to long, so the properties
      // must hold long values.
      DependencyProperty createDeleteProperty = AdminRightsTreeNodeViewModel.CreateDeleteProperty;
      AdminRightsAttribute createDeleteAttribute = AdminRightsAttribute.CREATE_DELETE;

      DependencyProperty editProperty = AdminRightsTreeNodeViewModel.EditProperty;
      AdminRightsAttribute editAttribute = AdminRightsAttribute.EDIT;

      DependencyProperty viewProperty = AdminRightsTreeNodeViewModel.ViewProperty;
      AdminRightsAttribute viewAttribute = AdminRightsAttribute.VIEW;

      // The as cast skips nodes of any other view model type.
      foreach (EntityTreeNodeViewModel model in FindAllNodes(n => n.IsBranchGroup, true))
      {
        AdminRightsTreeNodeViewModel adminRightModel = model as AdminRightsTreeNodeViewModel;
        
        if(adminRightModel != null)
        {
          foreach (AdminRightsTreeNodeViewModel node in adminRightModel.GetAllAdminRightsTypeChildNodes())
          {
            if ((long)node.GetValue(createDeleteProperty) == OwnRightValue)
            {
              var right = node.GetRightType(createDeleteAttribute);

              // Skips a right the parent branch group already sets, so it is not saved twice.
              if (!node.IsRightTypeSetOnParentBranchGroup(right))
                rights.Add(new Right(right, adminRightModel.BranchGroupID, true));
            }

            if ((long)node.GetValue(editProperty) == OwnRightValue)
            {
              var right = node.GetRightType(editAttribute);

              if (!node.IsRightTypeSetOnParentBranchGroup(right))
                rights.Add(new Right(right, adminRightModel.BranchGroupID, true));
            }

            if ((long)node.GetValue(viewProperty) == OwnRightValue)
            {
              var right = node.GetRightType(viewAttribute);

              if (!node.IsRightTypeSetOnParentBranchGroup(right))
                rights.Add(new Right(right, adminRightModel.BranchGroupID, true));
            }
          }
        }
      }

      // Same pass for reference-type branches; rights here take the node's ID and false instead of
      // the BranchGroupID and true.
      foreach (EntityTreeNodeViewModel model in FindAllNodes(n => n.EntityModel != null && (long)n.EntityModel.Type == ReferenceAreaEntityType, true))
      {
        AdminRightsTreeNodeViewModel adminRightModel = model as AdminRightsTreeNodeViewModel;

        if (adminRightModel != null)
        {
          foreach (AdminRightsTreeNodeViewModel node in adminRightModel.GetAllAdminRightsTypeChildNodes())
          {
            if ((long)node.GetValue(createDeleteProperty) == OwnRightValue)
            {
              var right = node.GetRightType(createDeleteAttribute);

              if (!node.IsRightTypeSetOnParentBranchGroup(right))
                rights.Add(new Right(right, adminRightModel.ID, false));
            }

            if ((long)node.GetValue(editProperty) == OwnRightValue)
            {
              var right = node.GetRightType(editAttribute);

              if (!node.IsRightTypeSetOnParentBranchGroup(right))
                rights.Add(new Right(right, adminRightModel.ID, false));
            }

            if ((long)node.GetValue(viewProperty) == OwnRightValue)
            {
              var right = node.GetRightType(viewAttribute);

              if (!node.IsRightTypeSetOnParentBranchGroup(right))
                rights.Add(new Right(right, adminRightModel.ID, false));
            }
          }
        }
      }

      return rights;
    }
  }
}
