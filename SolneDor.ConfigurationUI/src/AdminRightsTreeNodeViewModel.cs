/*
 * View model for one node of the administrative-rights tree. A node is a branch group, a branch,
 * or one admin-right category beneath them, and each node holds three graded rights:
 * create/delete, edit and view. Each right is stored as a long: -1 means not granted, 0 means
 * granted on this node, and a positive value is a group ID shown in that group's color; the
 * Checked, Enabled and Color properties are derived from it in the change handlers. Setting a
 * right cascades within the node, down to admin-right children, and up into the matching
 * admin-right node of a parent branch group. The All checkbox and the three rights update each
 * other under the inherited Lock flag so neither side re-triggers the other, and GetRightType maps
 * each node and attribute to the RightType used for the RightsCheck calls.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.DataAccess;
using Xceed.Wpf.Toolkit;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The three grades of administrative right a node can hold; the values also serve as keys of
    /// the per-node caches EntityRightCombinations and UserRights.
    /// </summary>
    public enum AdminRightsAttribute
    {
        [EnumAlias(ConfigurationResources.Admin_Rights_Create_Delete)]
        CREATE_DELETE,
        [EnumAlias(ConfigurationResources.Admin_Rights_Edit)]
        EDIT,
        [EnumAlias(ConfigurationResources.Admin_Rights_View)]
        VIEW
    }

    /// <summary>
    /// Keeps each right in WPF dependency properties so the view binds to them directly; Parent,
    /// Nodes, Loading, Lock, All, GroupIDToColor and the branch-group members used here are
    /// inherited.
    /// </summary>
    public class AdminRightsTreeNodeViewModel : AbstractRightsTreeNodeViewModel
    {
        #region View Dependency Properties
        /// <summary>
        /// Stored create/delete value: -1 (the default) means not granted, 0 granted on this node,
        /// and a positive value a group ID. WPF runs the change callback only when the value
        /// actually differs, so the cascades between rights stop once the values settle.
        /// </summary>
        public static readonly DependencyProperty CreateDeleteProperty = DependencyProperty.Register("CreateDelete", typeof(long), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(-1L, (s, e) => { (s as AdminRightsTreeNodeViewModel).OnCreateDeleteChange(); }));

        public long CreateDelete
        {
            get { return (long)GetValue(CreateDeleteProperty); }
            set { SetValue(CreateDeleteProperty, value); }
        }

        /// <summary>
        /// Checkbox mirror of CreateDelete. Its callback writes back into CreateDelete, and
        /// OnCreateDeleteChange writes it from CreateDelete; the round trip ends after one pass
        /// because the second write stores an equal value.
        /// </summary>
        public static readonly DependencyProperty CreateDeleteCheckedProperty = DependencyProperty.Register("CreateDeleteChecked", typeof(Boolean), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(false, (s, e) => { (s as AdminRightsTreeNodeViewModel).OnCreateDeleteCheckedChange(); }));

        public bool CreateDeleteChecked
        {
            get { return (Boolean)GetValue(CreateDeleteCheckedProperty); }
            set { SetValue(CreateDeleteCheckedProperty, value); }
        }

        /// <summary>
        /// Recomputed in OnCreateDeleteChange and DoUserOrAdminRightsCheck; the &amp;= in a
        /// parent's propagation loop can only turn it off.
        /// </summary>
        public static readonly DependencyProperty CreateDeleteEnabledProperty = DependencyProperty.Register("CreateDeleteEnabled", typeof(Boolean), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(true));

        public bool CreateDeleteEnabled
        {
            get { return (Boolean)GetValue(CreateDeleteEnabledProperty); }
            set { SetValue(CreateDeleteEnabledProperty, value); }
        }

        /// <summary>
        /// Whether the create/delete column applies to this node at all; DoUserOrAdminRightsCheck
        /// sets it from the valid right combination and forces it to true for branches.
        /// </summary>
        public static readonly DependencyProperty CreateDeleteAvailableProperty = DependencyProperty.Register("CreateDeleteAvailable", typeof(Boolean), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(true));

        public bool CreateDeleteAvailable
        {
            get { return (Boolean)GetValue(CreateDeleteAvailableProperty); }
            set { SetValue(CreateDeleteAvailableProperty, value); }
        }

        /// <summary>
        /// Display color, recomputed from GroupIDToColor(CreateDelete) on every change of the
        /// value.
        /// </summary>
        public static readonly DependencyProperty CreateDeleteColorProperty = DependencyProperty.Register("CreateDeleteColor", typeof(System.Drawing.Color), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(System.Drawing.Color.Black));

        public System.Drawing.Color CreateDeleteColor
        {
            get { return (System.Drawing.Color)GetValue(CreateDeleteColorProperty); }
            set { SetValue(CreateDeleteColorProperty, value); }
        }

        /// <summary>
        /// Edit value, using the same encoding as CreateDelete: -1 not granted, 0 granted here,
        /// positive a group ID.
        /// </summary>
        public static readonly DependencyProperty EditProperty = DependencyProperty.Register("Edit", typeof(long), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(-1L, (s, e) => { (s as AdminRightsTreeNodeViewModel).OnEditChange(); }));

        public long Edit
        {
            get { return (long)GetValue(EditProperty); }
            set { SetValue(EditProperty, value); }
        }

        /// <summary>
        /// Checkbox mirror of Edit; OnEditCheckedChange turns a toggle into -1, 0 or the kept group
        /// ID.
        /// </summary>
        public static readonly DependencyProperty EditCheckedProperty = DependencyProperty.Register("EditChecked", typeof(Boolean), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(false, (s, e) => { (s as AdminRightsTreeNodeViewModel).OnEditCheckedChange(); }));

        public bool EditChecked
        {
            get { return (Boolean)GetValue(EditCheckedProperty); }
            set { SetValue(EditCheckedProperty, value); }
        }

        /// <summary>
        /// False when Edit holds a group ID, the combination is invalid, the user lacks the right,
        /// or a parent branch group already grants it.
        /// </summary>
        public static readonly DependencyProperty EditEnabledProperty = DependencyProperty.Register("EditEnabled", typeof(Boolean), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(true));

        public bool EditEnabled
        {
            get { return (Boolean)GetValue(EditEnabledProperty); }
            set { SetValue(EditEnabledProperty, value); }
        }

        /// <summary>
        /// Whether the edit column applies to this node; it is set from the valid combination and
        /// forced to true for branches.
        /// </summary>
        public static readonly DependencyProperty EditAvailableProperty = DependencyProperty.Register("EditAvailable", typeof(Boolean), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(true));
        public bool EditAvailable
        {
            get { return (Boolean)GetValue(EditAvailableProperty); }
            set { SetValue(EditAvailableProperty, value); }
        }

        /// <summary>
        /// Display color derived from the Edit value by GroupIDToColor.
        /// </summary>
        public static readonly DependencyProperty EditColorProperty = DependencyProperty.Register("EditColor", typeof(System.Drawing.Color), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(System.Drawing.Color.Black));

        public System.Drawing.Color EditColor
        {
            get { return (System.Drawing.Color)GetValue(EditColorProperty); }
            set { SetValue(EditColorProperty, value); }
        }

        /// <summary>
        /// View value, encoded like the other two: -1 not granted, 0 granted here, positive a group
        /// ID.
        /// </summary>
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(long), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(-1L, (s, e) => { (s as AdminRightsTreeNodeViewModel).OnViewChange(); }));

        public long View
        {
            get { return (long)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Checkbox mirror of View; OnViewCheckedChange converts toggles into values.
        /// </summary>
        public static readonly DependencyProperty ViewCheckedProperty = DependencyProperty.Register("ViewChecked", typeof(Boolean), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(false, (s, e) => { (s as AdminRightsTreeNodeViewModel).OnViewCheckedChange(); }));

        public bool ViewChecked
        {
            get { return (Boolean)GetValue(ViewCheckedProperty); }
            set { SetValue(ViewCheckedProperty, value); }
        }

        /// <summary>
        /// Editable only for -1 or 0 and when the combination, the user's right and the
        /// parent-group check all allow it.
        /// </summary>
        public static readonly DependencyProperty ViewEnabledProperty = DependencyProperty.Register("ViewEnabled", typeof(Boolean), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(true));

        public bool ViewEnabled
        {
            get { return (Boolean)GetValue(ViewEnabledProperty); }
            set { SetValue(ViewEnabledProperty, value); }
        }

        /// <summary>
        /// Whether the view column applies to this node; it is set from the valid combination and
        /// forced to true for branches.
        /// </summary>
        public static readonly DependencyProperty ViewAvailableProperty = DependencyProperty.Register("ViewAvailable", typeof(Boolean), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(true));
        public bool ViewAvailable
        {
            get { return (Boolean)GetValue(ViewAvailableProperty); }
            set { SetValue(ViewAvailableProperty, value); }
        }

        /// <summary>
        /// Display color derived from the View value by GroupIDToColor.
        /// </summary>
        public static readonly DependencyProperty ViewColorProperty = DependencyProperty.Register("ViewColor", typeof(System.Drawing.Color), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(System.Drawing.Color.Black));

        public System.Drawing.Color ViewColor
        {
            get { return (System.Drawing.Color)GetValue(ViewColorProperty); }
            set { SetValue(ViewColorProperty, value); }
        }
        #endregion View Dependency Properties

        #region Attributes
        /// <summary>
        /// Cache of RightsCheck.EntityRightCombinationValid results per attribute. Entries are only
        /// ever added, so the first answer for an attribute is reused on every later call.
        /// </summary>
        private Dictionary<AdminRightsAttribute, Boolean> EntityRightCombinations = new Dictionary<AdminRightsAttribute, bool>();

        /// <summary>
        /// Cache of whether the current user holds each right on this node, filled lazily by
        /// CurrentUserHasRight and also holding false results.
        /// </summary>
        private Dictionary<AdminRightsAttribute, Boolean> UserRights = new Dictionary<AdminRightsAttribute, bool>();
        #endregion Attributes

        #region Constructor
        /// <summary>
        /// RootList is kept so that CreateNewTreeNodeViewModel can hand it on to child nodes; the
        /// color mapping and the change callback go to the base class.
        /// </summary>
        public AdminRightsTreeNodeViewModel(AdminRightsTreeViewModel rootList, Func<long, Color> groupIDToColor, Action onChangeCallback) : base(groupIDToColor, onChangeCallback)
        {
            RootList = rootList;
        }
        #endregion Constructor

        #region View handling
        /// <summary>
        /// Runs on every change of CreateDelete. The order of steps matters: derived flags first,
        /// then raising Edit, then refreshing All, then the admin-right children, and last the
        /// mirror into a parent branch group.
        /// </summary>
        private void OnCreateDeleteChange()
        {
            // Reports every value change to the owner, including changes caused by cascades from
            // other rights or from parent nodes.
            if (OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            // Checked follows the value: 0 and group IDs count as granted, -1 does not.
            CreateDeleteChecked = (CreateDelete >= 0);
            // Only -1 or 0 can be changed here; a group-granted value is locked. Example:
            // CreateDelete = 5 gives Checked true and Enabled false.
            CreateDeleteEnabled = (CreateDelete <= 0 && EntityRightCombinationValid(AdminRightsAttribute.CREATE_DELETE) && CurrentUserHasRight(AdminRightsAttribute.CREATE_DELETE) && !IsRightTypeSetOnParentBranchGroup(GetRightType(AdminRightsAttribute.CREATE_DELETE)));
            CreateDeleteColor = GroupIDToColor(CreateDelete);

            // Create/delete implies edit. With CreateDelete = 0 and Edit = -1, Edit becomes 0, and
            // its own handler then raises View from -1 to 0. An Edit that is already granted keeps
            // its own value.
            if (CreateDelete >= 0 && Edit < 0)
            {
                Edit = CreateDelete;
            }

            // Runs after the cascade so that All sees the updated flags.
            UpdateAllProperty();

            // Pushes this value onto each admin-right child whose own value is -1 or 0 and whose
            // combination is valid. Children holding a group ID keep it.
            foreach (AdminRightsTreeNodeViewModel node in GetAllAdminRightsTypeChildNodes())
            {
                if (node.CreateDelete <= 0 && node.EntityRightCombinationValid(AdminRightsAttribute.CREATE_DELETE))
                {
                    // While Loading is set, as during SetRightTypeOnBranchOrBranchGroup, the child
                    // is updated without the current user's right check.
                    if (Loading || node.CurrentUserHasRight(AdminRightsAttribute.CREATE_DELETE))
                    {
                        node.CreateDelete = this.CreateDelete;
                        // Runs after the child's own handler has recomputed its Enabled flag: a
                        // granted value from above (0 or more) locks the child, while -1 leaves
                        // the recomputed flag as it is.
                        node.CreateDeleteEnabled &= (this.CreateDelete < 0);
                    }
                }
            }

            // A node directly under a branch group, other than a nested group, mirrors its value
            // into that group's admin-right node for the same right type, and that update then
            // spreads to the group's branch and branch-group children.
            if (!IsBranchGroup && Parent != null && Parent.IsBranchGroup)
            {
                ((AdminRightsTreeNodeViewModel)Parent).SetRightTypeOnBranchOrBranchGroup(GetRightType(AdminRightsAttribute.CREATE_DELETE), this.CreateDelete);
            }
        }

        /// <summary>
        /// Converts a checkbox toggle into a value: checking keeps an existing group ID or uses 0,
        /// and unchecking stores -1. Example: CreateDelete = 7 stays 7 when checked, and -1 becomes
        /// 0.
        /// </summary>
        private void OnCreateDeleteCheckedChange()
        {
            var groupID = (CreateDelete > 0) ? CreateDelete : 0;
            CreateDelete = (CreateDeleteChecked) ? groupID : -1;
        }

        /// <summary>
        /// Edit counterpart of OnCreateDeleteChange, with one extra rule that links downward:
        /// losing edit also removes create/delete.
        /// </summary>
        private void OnEditChange()
        {
            if (OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            EditChecked = (Edit >= 0);
            EditEnabled = (Edit <= 0 && EntityRightCombinationValid(AdminRightsAttribute.EDIT) && CurrentUserHasRight(AdminRightsAttribute.EDIT) && !IsRightTypeSetOnParentBranchGroup(GetRightType(AdminRightsAttribute.EDIT)));
            EditColor = GroupIDToColor(Edit);

            // Edit implies view; a granted Edit raises View only when View is -1.
            if (Edit >= 0 && View < 0)
            {
                View = Edit;
            }
            // Clearing edit clears create/delete as well, so create/delete is not left granted
            // once edit is gone. OnCreateDeleteChange then sees -1 and leaves Edit alone.
            if (Edit < 0)
            {
                CreateDelete = Edit;
            }

            UpdateAllProperty();

            foreach (AdminRightsTreeNodeViewModel node in GetAllAdminRightsTypeChildNodes())
            {
                // Unlike the create/delete loop, this filter also excludes branch nodes; otherwise
                // the rules and the Loading bypass are the same.
                if (node.IsBranch == false && node.Edit <= 0 && node.EntityRightCombinationValid(AdminRightsAttribute.EDIT))
                {
                    if (Loading || node.CurrentUserHasRight(AdminRightsAttribute.EDIT))
                    {
                        node.Edit = this.Edit;
                        node.EditEnabled &= (this.Edit < 0);
                    }
                }
            }

            if (!IsBranchGroup && Parent != null && Parent.IsBranchGroup)
            {
                ((AdminRightsTreeNodeViewModel)Parent).SetRightTypeOnBranchOrBranchGroup(GetRightType(AdminRightsAttribute.EDIT), this.Edit);
            }
        }

        /// <summary>
        /// Same checkbox-to-value conversion as OnCreateDeleteCheckedChange, applied to Edit.
        /// </summary>
        private void OnEditCheckedChange()
        {
            var groupID = (Edit > 0) ? Edit : 0;
            Edit = (EditChecked) ? groupID : -1;
        }

        /// <summary>
        /// View is the lowest grade, so granting it implies nothing further, but losing it removes
        /// edit, and through the edit handler also create/delete.
        /// </summary>
        private void OnViewChange()
        {
            if (OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            ViewChecked = (View >= 0);
            ViewEnabled = (View <= 0 && EntityRightCombinationValid(AdminRightsAttribute.VIEW) && CurrentUserHasRight(AdminRightsAttribute.VIEW) && !IsRightTypeSetOnParentBranchGroup(GetRightType(AdminRightsAttribute.VIEW)));
            ViewColor = GroupIDToColor(View);

            // Example: with View, Edit and CreateDelete all at 0, setting View to -1 sets Edit to
            // -1, and OnEditChange then sets CreateDelete to -1.
            if (View < 0)
            {
                Edit = View;
            }

            UpdateAllProperty();

            foreach (AdminRightsTreeNodeViewModel node in GetAllAdminRightsTypeChildNodes())
            {
                // Same filter as the edit loop: non-branch admin-right children with a value of -1
                // or 0 and a valid combination.
                if (node.IsBranch == false && node.View <= 0 && node.EntityRightCombinationValid(AdminRightsAttribute.VIEW))
                {
                    if (Loading || node.CurrentUserHasRight(AdminRightsAttribute.VIEW))
                    {
                        node.View = this.View;
                        node.ViewEnabled &= (this.View < 0);
                    }
                }
            }

            if (!IsBranchGroup && Parent != null && Parent.IsBranchGroup)
            {
                ((AdminRightsTreeNodeViewModel)Parent).SetRightTypeOnBranchOrBranchGroup(GetRightType(AdminRightsAttribute.VIEW), this.View);
            }
        }

        private void OnViewCheckedChange()
        {
            // Same conversion as the other two checked handlers: a kept group ID or 0 when
            // checked, -1 when unchecked.
            var groupID = (View > 0) ? View : 0;
            View = (ViewChecked) ? groupID : -1;
        }

        /// <summary>
        /// Recomputes the All checkbox: it is true when each right is either granted or not
        /// editable by the user. Example: CreateDelete unchecked but disabled, with Edit and View
        /// checked, gives All = true.
        /// </summary>
        private void UpdateAllProperty()
        {
            // Right Updates set All
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                // The AllAttribute lock makes the OnAllChange triggered by this assignment return
                // at once, so setting All here does not write back into the three rights.
                Lock = RightsUpdateLock.AllAttribute;
                All = ((CreateDeleteChecked || !CreateDeleteEnabled) && (EditChecked || !EditEnabled) && (ViewChecked || !ViewEnabled));
                // Released so that a later user change of All is handled normally.
                Lock = RightsUpdateLock.None;
            }
        }

        /// <summary>
        /// Applies a user change of All to every right the user may edit: true writes 0 and false
        /// writes -1. Disabled rights, such as group-granted ones, keep their value.
        /// </summary>
        protected override void OnAllChange()
        {
            // If we only update the All-Attribute (because the right attributes were changed) return and do nothing.
            if (Lock.Equals(RightsUpdateLock.AllAttribute))
            {
                return;
            }

            // Blocks UpdateAllProperty while the rights are written. Each assignment below fires a
            // handler that would otherwise recompute All from a half-updated state and overwrite
            // the user's choice.
            Lock = RightsUpdateLock.RightsAttribute;

            // When All turns true, CreateDelete = 0 already raises Edit and View through the
            // handlers, so the later assignments usually find equal values. When All turns false,
            // each enabled right is cleared in turn.
            if (CreateDeleteEnabled)
            {
                CreateDelete = (All) ? 0 : -1;
            }

            if (EditEnabled)
            {
                Edit = (All) ? 0 : -1;
            }

            if (ViewEnabled)
            {
                View = (All) ? 0 : -1;
            }

            // Released only after all three writes so that the next change recomputes All.
            Lock = RightsUpdateLock.None;
        }
        #endregion View handling

        #region Properties
        /// <summary>
        /// True only when a model exists and its type is BRANCH; branch groups without a model and
        /// admin-right nodes give false.
        /// </summary>
        private bool IsBranch
        {
            get
            {
                return (EntityModel != null) && (EntityModel.Type == EntityType.BRANCH);
            }
        }
        #endregion Properties

        #region Besondere Sichten Regeln
        /// <summary>
        /// Decides whether this node may carry the given right. Branch groups always pass; other
        /// nodes ask RightsCheck once per attribute and then answer from the cache.
        /// </summary>
        protected bool EntityRightCombinationValid(AdminRightsAttribute rightAttribute)
        {
            if (IsBranchGroup)
            {
                return true;
            }

            bool retValue = false;
            if (EntityRightCombinations.TryGetValue(rightAttribute, out retValue))
            {
                return retValue;
            }

            // Every node with a model is checked as BRANCH and a node without one as UNKNOWN; the
            // node's kind enters only through the right type from GetRightType.
            var entityType = EntityType.BRANCH;
            if (this.EntityModel == null)
            {
                entityType = EntityType.UNKNOWN;
            }
            var rightType = this.GetRightType(rightAttribute);

            retValue = RightsCheck.EntityRightCombinationValid(entityType, rightType);
            // The result is cached before returning, so RightsCheck is asked at most once per
            // attribute for this node.
            EntityRightCombinations.Add(rightAttribute, retValue);

            return retValue;
        }
        #endregion Besondere Sichten Regeln

        #region User Rights
        /// <summary>
        /// Decides whether the current user holds the right on the entity this node administers,
        /// with one cached answer per attribute. A branch is checked against its own ID, an
        /// admin-right node against its parent branch or parent branch group, and a model-less
        /// branch group against its group ID; any other node gets false.
        /// </summary>
        protected bool CurrentUserHasRight(AdminRightsAttribute rightAttribute)
        {
            bool retValue = false;
            if (!UserRights.TryGetValue(rightAttribute, out retValue))
            {
                var rightType = this.GetRightType(rightAttribute);
                long entityID = -1;

                // A node with a model of another type skips both checks and caches false.
                if (EntityModel != null)
                {
                    if (EntityModel.Type == EntityType.BRANCH)
                    {
                        entityID = EntityModel.ID;
                        retValue = RightsCheck.CurrentUserHasRight(InstallationID, entityID, rightType);
                    }
                    else if (EntityModel.Type == EntityType.ADMINRIGHT)
                    {
                        // Branch-group checks use the installation currently in configuration
                        // mode, while branch checks use this node's InstallationID.
                        if (Parent.IsBranchGroup)
                        {
                            retValue = RightsCheck.CurrentUserHasRightForBranchGroup(ApplicationViewModel.ViewModel.ConfigModeInstallationID, Parent.BranchGroupID, rightType);
                        }
                        else
                        {
                            entityID = Parent.ID;
                            retValue = RightsCheck.CurrentUserHasRight(InstallationID, entityID, rightType);
                        }
                    }
                }
                else
                {
                    if (IsBranchGroup)
                    {
                        retValue = RightsCheck.CurrentUserHasRightForBranchGroup(ApplicationViewModel.ViewModel.ConfigModeInstallationID, BranchGroupID, rightType);
                    }
                }
                // Cached even when false, so later calls for this attribute do not reach
                // RightsCheck again.
                UserRights.Add(rightAttribute, retValue);

            }
            return retValue;
        }
        #endregion User Rights

        #region Conversion for XML
        /// <summary>
        /// Maps this node and an attribute to a RightType, or NONE when nothing matches. The result
        /// drives the combination and user-right checks and the lookup of branch-group admin-right
        /// nodes.
        /// </summary>
        internal RightType GetRightType(AdminRightsAttribute attribute)
        {
            var rightType = RightType.NONE;

            // Branch groups and branches both use the branch-entity right types.
            if (IsBranchGroup)
            {
                if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                {
                    rightType = RightType.CREATE_ADMIN_RIGHT_BRANCH_ENTITY;
                }
                if (attribute.Equals(AdminRightsAttribute.EDIT))
                {
                    rightType = RightType.CONFIGURATION_ADMIN_RIGHT_BRANCH_ENTITY;
                }
                if (attribute.Equals(AdminRightsAttribute.VIEW))
                {
                    rightType = RightType.VIEWING_ADMIN_RIGHT_BRANCH_ENTITY;
                }
            }
            else if ((EntityModel != null) && (EntityModel.Type == EntityType.BRANCH))
            {
                if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                {
                    rightType = RightType.CREATE_ADMIN_RIGHT_BRANCH_ENTITY;
                }
                if (attribute.Equals(AdminRightsAttribute.EDIT))
                {
                    rightType = RightType.CONFIGURATION_ADMIN_RIGHT_BRANCH_ENTITY;
                }
                if (attribute.Equals(AdminRightsAttribute.VIEW))
                {
                    rightType = RightType.VIEWING_ADMIN_RIGHT_BRANCH_ENTITY;
                }
            }

            // get administrate-rights for user-types
            // get administrate-rights for group-types
            var adminAdminRight = this.EntityModel as AdminRightTypeLightweightEntity;
            // For an admin-right node, its category picks the rights that administer that category
            // and replaces anything set above; a category with no case leaves the earlier value.
            if (adminAdminRight != null)
            {
                switch (adminAdminRight.AdminRightCategory)
                {
                    case AdminRightsType.ADMINISTRATE_ACTION_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_ACTION_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_ACTION_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_ACTION_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_EVENT_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_EVENT_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_EVENT_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_EVENT_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_EXTENSION_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_TCE;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_TCE;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_TCE;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_GROUP_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_GROUP_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_GROUP_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_GROUP_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_PRESET_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_CAMERA_PRESETS;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_CAMERA_PRESETS;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_CAMERA_PRESETS;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_QUERY_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_INDICES_QUERY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_INDICES_QUERY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_INDICES_QUERY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_SCHEDULE_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_SCHEDULE_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_SCHEDULE_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_SCHEDULE_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_USER_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_USER_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_USER_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_USER_ENTITY;
                            }
                            break;
                        }
                    // The branch category maps to the same right types that a branch or branch
                    // group node uses for itself.
                    case AdminRightsType.ADMINISTRATE_BRANCH_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_BRANCH_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_BRANCH_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_BRANCH_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_DEVICE_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_DEVICE_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_DEVICE_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_DEVICE_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_SERVER_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_SERVER_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_SERVER_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_SERVER_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_LAYOUT_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_LAYOUT_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_LAYOUT_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_LAYOUT_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_PROFILE_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_PROFILE_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_PROFILE_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_PROFILE_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_ALARM_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_ALARM_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_ALARM_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_ALARM_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_MAP_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_MAP_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_MAP_ENTITY;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_MAP_ENTITY;
                            }
                            break;
                        }
                    case AdminRightsType.ADMINISTRATE_VIDEOWALL_MATRIX_ADMIN_RIGHT:
                        {
                            if (attribute.Equals(AdminRightsAttribute.CREATE_DELETE))
                            {
                                rightType = RightType.CREATE_ADMIN_RIGHT_EXTENSION_VIDEOWALL_MATRIX;
                            }
                            if (attribute.Equals(AdminRightsAttribute.EDIT))
                            {
                                rightType = RightType.CONFIGURATION_ADMIN_RIGHT_EXTENSION_VIDEOWALL_MATRIX;
                            }
                            if (attribute.Equals(AdminRightsAttribute.VIEW))
                            {
                                rightType = RightType.VIEWING_ADMIN_RIGHT_EXTENSION_VIDEOWALL_MATRIX;
                            }
                            break;
                        }
                }
            }

            return rightType;
        }
        #endregion Conversion for XML

        #region Neu erzeugen Controller
        /// <summary>
        /// Child nodes share this node's root list, color mapping and change callback.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new AdminRightsTreeNodeViewModel(RootList, GroupIDToColor, OnChangeCallback);
        }
        #endregion Neu erzeugen Controller

        #region Kind Elemente verarbeiten
        /// <summary>
        /// Once branch groups are applied, each branch group below this node receives its
        /// admin-right children.
        /// </summary>
        protected override void AfterApplyBranchGroup()
        {
            ProcessBranchGroupChildModels();
        }

        /// <summary>
        /// Walks the direct children and recurses only into branch groups, so nested groups at any
        /// depth get their admin-right nodes.
        /// </summary>
        protected void ProcessBranchGroupChildModels()
        {
            foreach (var node in this.Nodes)
            {
                var nodeModel = node as AdminRightsTreeNodeViewModel;
                if (nodeModel != null)
                {
                    if (nodeModel.IsBranchGroup)
                    {
                        nodeModel.AddRightTypesChildren();
                        nodeModel.ProcessBranchGroupChildModels();
                    }
                }
            }
        }

        /// <summary>
        /// The root, with model ID 0, gets admin-right children, and only its branch children are
        /// processed further; a branch gets its own admin-right children. Other entity types
        /// receive nothing here.
        /// </summary>
        protected override void ProcessChildModels()
        {
            if (this.EntityModel.ID == 0) // root element
            {
                AddRightTypesChildren();

                var children = this.EntityModel.GetLogicalChildren();
                foreach (var child in children)
                {
                    if (child.Type == EntityType.BRANCH)
                    {
                        this.ProcessChildModel(child, this);
                    }
                }
            }

            if (this.EntityModel.Type == EntityType.BRANCH)
            {
                AddRightTypesChildren();
            }
        }

        /// <summary>
        /// Adds one admin-right child per category in AllAdminRights, in list order with SortIndex
        /// 0, 1, 2 and so on. The flag turns repeat calls into no-ops, so a node reached from
        /// several paths does not get duplicates.
        /// </summary>
        protected void AddRightTypesChildren()
        {
            if (RightTypesAlreadyAdded)
            {
                return;
            }

            RightTypesAlreadyAdded = true;

            List<AdminRightsType> adminRightTypes = AdminRightsTypeExtensions.AllAdminRights;
            var installationID = ApplicationViewModel.ViewModel.ConfigModeInstallationID;
            var entityAgent = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent;
            int i = 0;
            foreach (var adminRight in adminRightTypes)
            {
                AdminRightsTreeNodeViewModel node = CreateNewTreeNodeViewModel() as AdminRightsTreeNodeViewModel;
                if (node != null)
                {
                    // Each child model takes the next ID from the entity agent of the installation
                    // in configuration mode.
                    long nextID = entityAgent.NextId;
                    var child = AdminRightTypeLightweightEntity.Create(installationID, nextID, adminRight);
                    child.SortIndex = i++;

                    // Making this node the parent is what IsRightTypeNodeForBranch and
                    // IsRightTypeNodeForBranchGroup rely on when they search by parent ID or group
                    // ID.
                    node.SetModel(child, this, LoadingLogic, VisibilityLogic);

                    this.AddNode(node);
                }
            }
        }

        /// <summary>
        /// Orders sibling nodes. Both with a BranchGroupingIndex: by that index; both admin-right
        /// nodes: by SortIndex; admin-right nodes before all others; nodes without a model before
        /// nodes with one; otherwise EntityComparer decides.
        /// </summary>
        private int Compare(EntityTreeNodeViewModel node1, EntityTreeNodeViewModel node2)
        {
            if (node1.BranchGroupingIndex > -1 && node2.BranchGroupingIndex > -1)
            {
                // Example: indices 2 and 5 give -3, so the first node sorts earlier.
                return (int)(node1.BranchGroupingIndex - node2.BranchGroupingIndex);
            }

            var modelNode1 = node1.EntityModel;
            var modelNode2 = node2.EntityModel;

            if (modelNode1 != null && modelNode2 != null && modelNode1.Type == EntityType.ADMINRIGHT && modelNode2.Type == EntityType.ADMINRIGHT)
            {
                return (modelNode1 as AdminRightTypeLightweightEntity).SortIndex - (modelNode2 as AdminRightTypeLightweightEntity).SortIndex;
            }
            // Here exactly one side is an admin-right node; returning 1 when it is node2 places
            // admin-right nodes ahead of every other kind.
            if (modelNode2 != null && modelNode2.Type == EntityType.ADMINRIGHT)
            {
                return 1;
            }
            if (modelNode1 != null && modelNode1.Type == EntityType.ADMINRIGHT)
            {
                return -1;
            }

            // A missing model sorts before a present one; when both are missing, EntityComparer
            // receives two nulls.
            if (modelNode1 != null && modelNode2 == null)
            {
                return 1;
            }
            if (modelNode1 == null && modelNode2 != null)
            {
                return -1;
            }

            return EntityComparer.Compare(modelNode1, modelNode2, this.ID, false);
        }
        #endregion Kind Elemente verarbeiten

        #region User Rights Check

        /// <summary>
        /// Sets which right columns apply and which ones the user may change. Available reflects
        /// only the valid combination, while Enabled also needs the user's right; this overwrites
        /// any Enabled value set by the change handlers.
        /// </summary>
        protected override void DoUserOrAdminRightsCheck()
        {
            CreateDeleteAvailable = EntityRightCombinationValid(AdminRightsAttribute.CREATE_DELETE);
            EditAvailable = EntityRightCombinationValid(AdminRightsAttribute.EDIT);
            ViewAvailable = EntityRightCombinationValid(AdminRightsAttribute.VIEW);

            CreateDeleteEnabled = EntityRightCombinationValid(AdminRightsAttribute.CREATE_DELETE) && CurrentUserHasRight(AdminRightsAttribute.CREATE_DELETE);
            EditEnabled = EntityRightCombinationValid(AdminRightsAttribute.EDIT) && CurrentUserHasRight(AdminRightsAttribute.EDIT);
            ViewEnabled = EntityRightCombinationValid(AdminRightsAttribute.VIEW) && CurrentUserHasRight(AdminRightsAttribute.VIEW);

            // Branches override both checks and show all three rights as available and editable.
            if (EntityModel != null && EntityModel.Type == EntityType.BRANCH)
            {
                CreateDeleteAvailable = true;
                EditAvailable = true;
                ViewAvailable = true;

                CreateDeleteEnabled = true;
                EditEnabled = true;
                ViewEnabled = true;
            }

            // The All checkbox is usable when at least one right is editable.
            AllAvailable = CreateDeleteEnabled || EditEnabled || ViewEnabled;
        }

        /// <summary>
        /// Clearing CreateDelete first and View last lets each handler cascade to children and
        /// parent groups; in the end all three values are -1.
        /// </summary>
        public void ResetRightsAttributes()
        {
            this.CreateDelete = -1;
            this.Edit = -1;
            this.View = -1;
        }
        #endregion User Rights Check

        #region Branch Group Administrate Rights Tree Handling
        /// <summary>
        /// Tells whether the branch group above already grants this right type; the change handlers
        /// then disable editing. Branches and groups start from themselves, and admin-right nodes
        /// start from their parent, so for them the group is two levels up.
        /// </summary>
        internal bool IsRightTypeSetOnParentBranchGroup(RightType rightType)
        {
            AdminRightsTreeNodeViewModel node;
            if (IsBranch || IsBranchGroup)
            {
                node = this;
            }
            else
            {
                node = this.Parent as AdminRightsTreeNodeViewModel;
            }

            if (node == null)
            {
                return false;
            }

            var parentNode = node.Parent as AdminRightsTreeNodeViewModel;
            if (parentNode == null || !parentNode.IsBranchGroup)
            {
                return false;
            }

            // Asked on the group itself, which looks up its own admin-right node for the category.
            return parentNode.IsRightTypeSet(rightType);
        }

        /// <summary>
        /// Finds this branch's or group's admin-right child for the category of rightType and reads
        /// the column that matches the right's kind; a value of 0 or more counts as set. Nodes that
        /// are neither a branch nor a group, or have a negative ID, report false.
        /// </summary>
        private bool IsRightTypeSet(RightType rightType)
        {
            long branchIDOrBranchGroupID = -1;
            Func<AdminRightsTreeNodeViewModel, long, AdminRightsType, bool> isSubNodeForRight = null;

            if (this.IsBranchGroup)
            {
                branchIDOrBranchGroupID = this.BranchGroupID;
                isSubNodeForRight = IsRightTypeNodeForBranchGroup;
            }
            else if (this.IsBranch)
            {
                branchIDOrBranchGroupID = this.ID;
                isSubNodeForRight = IsRightTypeNodeForBranch;
            }

            if (branchIDOrBranchGroupID < 0 || isSubNodeForRight == null)
            {
                return false;
            }

            // A branch group matches children by its BranchGroupID, and a branch matches by its
            // own ID.
            var adminRightTypeNode = (AdminRightsTreeNodeViewModel)this.FindNode(n => isSubNodeForRight((n as AdminRightsTreeNodeViewModel), branchIDOrBranchGroupID, rightType.GetCorrespontingAdminRightsType()), true);

            var groupID = -1L;

            // If none of these kind checks matches, groupID stays -1 and the result is false.
            if (rightType.IsCreateAdminRight())
            {
                groupID = adminRightTypeNode.CreateDelete;
            }

            if (rightType.IsConfigurationAdminRight())
            {
                groupID = adminRightTypeNode.Edit;
            }

            if (rightType.IsViewingAdminRight())
            {
                groupID = adminRightTypeNode.View;
            }

            return groupID >= 0;
        }

        /// <summary>
        /// Writes value into the matching admin-right child of this branch or group, then does the
        /// same on each direct branch and branch-group child, so the setting spreads down the tree.
        /// </summary>
        public void SetRightTypeOnBranchOrBranchGroup(RightType rightType, long value)
        {
            long branchIDOrBranchGroupID = -1;
            Func<AdminRightsTreeNodeViewModel, long, AdminRightsType, bool> isSubNodeForRight = null;

            if (this.IsBranchGroup)
            {
                branchIDOrBranchGroupID = this.BranchGroupID;
                isSubNodeForRight = IsRightTypeNodeForBranchGroup;
            }
            else if (this.IsBranch)
            {
                branchIDOrBranchGroupID = this.ID;
                isSubNodeForRight = IsRightTypeNodeForBranch;
            }

            if (branchIDOrBranchGroupID < 0 || isSubNodeForRight == null)
            {
                return;
            }

            // Collects the admin-right children for every category so that all of them are in
            // Loading mode while the value is written.
            var adminRightTypeNodes = new List<AdminRightsTreeNodeViewModel>();
            foreach (var adminRightType in AdminRightsTypeExtensions.AllAdminRights)
            {
                adminRightTypeNodes.Add((AdminRightsTreeNodeViewModel)this.FindNode(n => isSubNodeForRight((n as AdminRightsTreeNodeViewModel), branchIDOrBranchGroupID, adminRightType), true));
            }

            // Loading makes the change handlers push the value to admin-right children without the
            // per-user right check.
            adminRightTypeNodes.ForEach(n => n.Loading = true);

            // Assigning the value fires the child's change handler. With this node as a branch
            // group, that handler calls back into this method for the same right type, because the
            // child's parent is a branch group.
            var adminRightTypeNode = (AdminRightsTreeNodeViewModel)this.FindNode(n => isSubNodeForRight((n as AdminRightsTreeNodeViewModel), branchIDOrBranchGroupID, rightType.GetCorrespontingAdminRightsType()), true);

            if (rightType.IsCreateAdminRight())
            {
                adminRightTypeNode.CreateDelete = value;
            }

            if (rightType.IsConfigurationAdminRight())
            {
                adminRightTypeNode.Edit = value;
            }

            if (rightType.IsViewingAdminRight())
            {
                adminRightTypeNode.View = value;
            }

            // Cleared after the write so that later edits are checked against the user's rights
            // again.
            adminRightTypeNodes.ForEach(n => n.Loading = false);

            // Nodes auch darüber (BranchGroup fals ein Branch gesetzt wird, bzw Branch falls BranchGroup gesetzt wird)
            this.GetAllBranchChildNodes().ForEach(n => n.SetRightTypeOnBranchOrBranchGroup(rightType, value));
            // Branch groups nested in this one receive the same value too, so the setting reaches
            // every level below through both kinds of child.
            this.GetAllBranchGroupChildNodes().ForEach(n => n.SetRightTypeOnBranchOrBranchGroup(rightType, value));
        }

        /// <summary>
        /// Lazily yields the direct children that are admin-right tree nodes and satisfy the
        /// predicate; grandchildren are not visited.
        /// </summary>
        private IEnumerable<AdminRightsTreeNodeViewModel> GetAllSpecificChildNodes(Predicate<AdminRightsTreeNodeViewModel> predicate)
        {
            foreach (var node in this.Nodes)
            {
                var adminNode = node as AdminRightsTreeNodeViewModel;

                if (adminNode != null && predicate(adminNode))
                {
                    yield return adminNode;
                }
            }
        }

        /// <summary>
        /// Children whose model is an admin-right category entity, that is, the nodes added by
        /// AddRightTypesChildren.
        /// </summary>
        internal IEnumerable<AdminRightsTreeNodeViewModel> GetAllAdminRightsTypeChildNodes()
        {
            return GetAllSpecificChildNodes(node => (node.EntityModel != null && node.EntityModel as AdminRightTypeLightweightEntity != null));
        }

        private IEnumerable<AdminRightsTreeNodeViewModel> GetAllBranchChildNodes()
        {
            return GetAllSpecificChildNodes(node => node.IsBranch);
        }

        private IEnumerable<AdminRightsTreeNodeViewModel> GetAllBranchGroupChildNodes()
        {
            return GetAllSpecificChildNodes(node => node.IsBranchGroup);
        }

        /// <summary>
        /// Matches the admin-right node of the given category whose parent has the given ID.
        /// </summary>
        private bool IsRightTypeNodeForBranch(AdminRightsTreeNodeViewModel node, long branchID, AdminRightsType type)
        {
            if (node == null || node.EntityModel == null || node.Parent == null || node.Parent.ID != branchID)
            {
                return false;
            }

            var adminRightTypeModel = node.EntityModel as AdminRightTypeLightweightEntity;
            if (adminRightTypeModel == null)
            {
                return false;
            }

            return adminRightTypeModel.AdminRightCategory == type;
        }

        /// <summary>
        /// Like IsRightTypeNodeForBranch, but the parent must be a branch group and is matched by
        /// its BranchGroupID rather than its ID.
        /// </summary>
        private bool IsRightTypeNodeForBranchGroup(AdminRightsTreeNodeViewModel node, long branchGroupID, AdminRightsType type)
        {
            if (node == null || node.Parent == null || !node.Parent.IsBranchGroup || node.Parent.BranchGroupID != branchGroupID)
            {
                return false;
            }

            var adminRightTypeModel = node.EntityModel as AdminRightTypeLightweightEntity;
            if (adminRightTypeModel == null)
            {
                return false;
            }

            return adminRightTypeModel.AdminRightCategory == type;
        }
        #endregion Branch Group Administrate Rights Tree Handling

        #region Attributes
        /// <summary>
        /// Set by AddRightTypesChildren so that admin-right children are added at most once per
        /// node.
        /// </summary>
        private bool RightTypesAlreadyAdded = false;
        /// <summary>
        /// Root tree view model, passed unchanged to every child created by
        /// CreateNewTreeNodeViewModel.
        /// </summary>
        private AdminRightsTreeViewModel RootList;
        #endregion Attributes
    }
}
