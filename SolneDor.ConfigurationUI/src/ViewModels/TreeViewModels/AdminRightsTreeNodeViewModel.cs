using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;
using RightType = SolneDor.Base.RightType;
using AdminRightsType = SolneDor.Base.AdminRightsType;
using EntityType = SolneDor.Base.EntityType;

namespace SolneDor.ConfigurationUI.ViewModels.TreeViewModels
{
    /// <summary>
    /// Nodes are branches, branch groups, or admin-right-type nodes created as children of those
    /// two; the right mapping, the user right check and the propagation rules differ between these
    /// kinds.
    /// </summary>
    public class AdminRightsTreeNodeViewModel : AbstractRightsTreeNodeViewModel
    {
        /// <summary>
        /// Set on the first call of AddRightTypesChildren so the category children are created once
        /// even if ProcessChildModels runs again.
        /// </summary>
        private bool _rightTypesAlreadyAdded;

        /// <summary>
        /// Plain fields rather than dependency properties; they start true, are narrowed by the
        /// change handlers and DoUserOrAdminRightsCheck, and raise PropertyChanged only on an
        /// actual change.
        /// </summary>
        private bool _createDeleteEnabled = true;
        private bool _editEnabled = true;
        private bool _viewEnabled = true;

        /// <summary>
        /// Right value: -1 (the default) unset, 0 set here, above 0 a group ID. WPF calls the
        /// change callback only when the stored value differs, so the handlers below can set each
        /// other's properties without looping forever.
        /// </summary>
        public static readonly DependencyProperty CreateDeleteProperty = DependencyProperty.Register("CreateDelete", typeof(long), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(-1L, (s, e) => ((AdminRightsTreeNodeViewModel)s).OnCreateDeleteChange()));
        /// <summary>
        /// Checkbox mirror of CreateDelete; toggling it rewrites CreateDelete through
        /// OnCreateDeleteCheckedChange, whose handler sets this flag back to the same value and so
        /// ends the round trip.
        /// </summary>
        public static readonly DependencyProperty CreateDeleteCheckedProperty = DependencyProperty.Register("CreateDeleteChecked", typeof(bool), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(false, (s, e) => ((AdminRightsTreeNodeViewModel)s).OnCreateDeleteCheckedChange()));
        /// <summary>
        /// Set from the entity/right combination in DoUserOrAdminRightsCheck; unlike the Enabled
        /// flag it does not depend on the current user.
        /// </summary>
        public static readonly DependencyProperty CreateDeleteAvailableProperty = DependencyProperty.Register("CreateDeleteAvailable", typeof(bool), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty CreateDeleteColorProperty = DependencyProperty.Register("CreateDeleteColor", typeof(Color), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(Color.Black));

        /// <summary>
        /// Same -1/0/group ID scheme as CreateDelete; a set Edit pulls View along and a cleared
        /// Edit clears CreateDelete.
        /// </summary>
        public static readonly DependencyProperty EditProperty = DependencyProperty.Register("Edit", typeof(long), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(-1L, (s, e) => ((AdminRightsTreeNodeViewModel)s).OnEditChange()));
        public static readonly DependencyProperty EditCheckedProperty = DependencyProperty.Register("EditChecked", typeof(bool), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(false, (s, e) => ((AdminRightsTreeNodeViewModel)s).OnEditCheckedChange()));
        public static readonly DependencyProperty EditAvailableProperty = DependencyProperty.Register("EditAvailable", typeof(bool), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty EditColorProperty = DependencyProperty.Register("EditColor", typeof(Color), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(Color.Black));

        /// <summary>
        /// Last right in the chain; clearing it clears Edit and, through Edit's handler,
        /// CreateDelete.
        /// </summary>
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(long), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(-1L, (s, e) => ((AdminRightsTreeNodeViewModel)s).OnViewChange()));
        public static readonly DependencyProperty ViewCheckedProperty = DependencyProperty.Register("ViewChecked", typeof(bool), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(false, (s, e) => ((AdminRightsTreeNodeViewModel)s).OnViewCheckedChange()));
        public static readonly DependencyProperty ViewAvailableProperty = DependencyProperty.Register("ViewAvailable", typeof(bool), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ViewColorProperty = DependencyProperty.Register("ViewColor", typeof(Color), typeof(AdminRightsTreeNodeViewModel), new UIPropertyMetadata(Color.Black));

        /// <summary>
        /// Kept only to be handed to the child nodes built by CreateNewTreeNodeViewModel.
        /// </summary>
        private AdminRightsTreeViewModel _rootList;
        public long CreateDelete { get { return (long)GetValue(CreateDeleteProperty); } set { SetValue(CreateDeleteProperty, value); } }
        public bool CreateDeleteChecked { get { return (bool)GetValue(CreateDeleteCheckedProperty); } set { SetValue(CreateDeleteCheckedProperty, value); } }
        public bool CreateDeleteEnabled { get { return _createDeleteEnabled; } set { if (value != _createDeleteEnabled) { _createDeleteEnabled = value; RaisePropertyChanged("CreateDeleteEnabled"); } } }
        public bool CreateDeleteAvailable { get { return (bool)GetValue(CreateDeleteAvailableProperty); } set { SetValue(CreateDeleteAvailableProperty, value); } }
        public Color CreateDeleteColor { get { return (Color)GetValue(CreateDeleteColorProperty); } set { SetValue(CreateDeleteColorProperty, value); } }
        public long Edit { get { return (long)GetValue(EditProperty); } set { SetValue(EditProperty, value); } }
        public bool EditChecked { get { return (bool)GetValue(EditCheckedProperty); } set { SetValue(EditCheckedProperty, value); } }
        public bool EditEnabled { get { return _editEnabled; } set { if (value != _editEnabled) { _editEnabled = value; RaisePropertyChanged("EditEnabled"); } } }
        public bool EditAvailable { get { return (bool)GetValue(EditAvailableProperty); } set { SetValue(EditAvailableProperty, value); } }
        public Color EditColor { get { return (Color)GetValue(EditColorProperty); } set { SetValue(EditColorProperty, value); } }
        public long View { get { return (long)GetValue(ViewProperty); } set { SetValue(ViewProperty, value); } }
        public bool ViewChecked { get { return (bool)GetValue(ViewCheckedProperty); } set { SetValue(ViewCheckedProperty, value); } }
        public bool ViewEnabled { get { return _viewEnabled; } set { if (value != _viewEnabled) { _viewEnabled = value; RaisePropertyChanged("ViewEnabled"); } } }
        public bool ViewAvailable { get { return (bool)GetValue(ViewAvailableProperty); } set { SetValue(ViewAvailableProperty, value); } }
        public Color ViewColor { get { return (Color)GetValue(ViewColorProperty); } set { SetValue(ViewColorProperty, value); } }

        /// <summary>
        /// Runs whenever CreateDelete changes, whether set by the checkbox, by All, by a parent
        /// pushing its value down or by a branch group mirroring a category.
        /// </summary>
        private void OnCreateDeleteChange()
        {
            // Runs before any derived state is updated, so the callback sees the new value while
            // checked, enabled and colour still hold their old state.
            if (OnChangeCallback != null)
                OnChangeCallback();

            // Both 0 and a group ID count as checked; only -1 is unchecked.
            CreateDeleteChecked = CreateDelete >= 0L;
            // Editable only when unset or set here (a group ID above 0 locks it), when the node
            // kind supports the right, when the current user holds it, and when the owning branch
            // group has not already set the same right type.
            CreateDeleteEnabled = CreateDelete <= 0L && EntityRightCombinationValid(AdminRightsAttribute.CREATE_DELETE) && CurrentUserHasRight(AdminRightsAttribute.CREATE_DELETE) && !IsRightTypeSetOnParentBranchGroup(GetRightType(AdminRightsAttribute.CREATE_DELETE));
            CreateDeleteColor = GroupIDToColor(CreateDelete);

            // Create/delete implies edit: CreateDelete 0 with Edit -1 gives Edit 0, whose handler
            // then pulls View to 0 the same way.
            if (CreateDelete >= 0L && Edit < 0L)
                Edit = CreateDelete;

            // Runs after the cascade so All reflects every right changed along the way.
            UpdateAllProperty();

            // Pushes the value to direct admin-right-type children only, and never overwrites a
            // child whose value is a group ID above 0.
            foreach (var childNode in GetAllAdminRightsTypeChildNodes())
            {
                if (childNode.CreateDelete <= 0L
                    && childNode.EntityRightCombinationValid(AdminRightsAttribute.CREATE_DELETE))
                {
                    // While Loading is set on this node, for example during
                    // SetRightTypeOnBranchOrBranchGroup, the child's user right check is bypassed.
                    if (Loading || childNode.CurrentUserHasRight(AdminRightsAttribute.CREATE_DELETE))
                    {
                        // This assignment runs the child's own handler, which recomputes the
                        // child's enabled flag before the lock below is applied.
                        childNode.CreateDelete = CreateDelete;

                        // A child whose category equals the category of this node's create/delete
                        // right type is locked while the value here is set, and keeps its
                        // recomputed enabled state once the value is -1.
                        if (((AdminRightTypeLightweightEntity)(childNode.EntityModel)).AdminRightCategory == GetRightType(AdminRightsAttribute.CREATE_DELETE).GetCorrespontingAdminRightsType())
                        {
                            childNode.CreateDeleteEnabled &= CreateDelete < 0L;
                        }
                    }
                }
            }

            // A category node directly under a branch group mirrors its value to the matching
            // category node of every branch and branch group below that group.
            if (!IsBranch && !IsBranchGroup && Parent != null && Parent.IsBranchGroup)
                ((AdminRightsTreeNodeViewModel)Parent).SetRightTypeOnBranchOrBranchGroup(GetRightType(AdminRightsAttribute.CREATE_DELETE), CreateDelete);
        }
        /// <summary>
        /// Checking keeps an existing group ID or otherwise sets 0, and unchecking sets -1; for
        /// example -1 checked gives 0, and 7 unchecked gives -1.
        /// </summary>
        private void OnCreateDeleteCheckedChange()
        {
            var newValue = CreateDelete > 0L ? CreateDelete : 0L;
            CreateDelete = CreateDeleteChecked ? newValue : -1L;
        }
        /// <summary>
        /// Edit counterpart of OnCreateDeleteChange, with the chain running both ways: a set Edit
        /// sets View, and a cleared Edit clears CreateDelete.
        /// </summary>
        private void OnEditChange()
        {
            if (OnChangeCallback != null)
                OnChangeCallback();

            EditChecked = Edit >= 0L;
            EditEnabled = Edit <= 0L && EntityRightCombinationValid(AdminRightsAttribute.EDIT) && CurrentUserHasRight(AdminRightsAttribute.EDIT) && !IsRightTypeSetOnParentBranchGroup(GetRightType(AdminRightsAttribute.EDIT));
            EditColor = GroupIDToColor(Edit);

            // Edit implies view: Edit 3 with View -1 gives View 3, carrying the same group ID.
            if (Edit >= 0L && View < 0L)
                View = Edit;

            // Clearing edit also clears create/delete, so create/delete is never left set while
            // edit is -1.
            if (Edit < 0L)
                CreateDelete = Edit;

            UpdateAllProperty();

            foreach (var childNode in GetAllAdminRightsTypeChildNodes())
            {
                if (childNode.Edit <= 0L
                    && childNode.EntityRightCombinationValid(AdminRightsAttribute.EDIT))
                {
                    if (Loading || childNode.CurrentUserHasRight(AdminRightsAttribute.EDIT))
                    {
                        childNode.Edit = Edit;

                        // The lock compares the child's category with the category of this node's
                        // view right type.
                        if (((AdminRightTypeLightweightEntity)(childNode.EntityModel)).AdminRightCategory == GetRightType(AdminRightsAttribute.VIEW).GetCorrespontingAdminRightsType())
                        {
                            childNode.EditEnabled &= Edit < 0L;
                        }
                    }
                }
            }
            if (!IsBranch && !IsBranchGroup && Parent != null && Parent.IsBranchGroup)
                ((AdminRightsTreeNodeViewModel)Parent).SetRightTypeOnBranchOrBranchGroup(GetRightType(AdminRightsAttribute.EDIT), Edit);
        }
        private void OnEditCheckedChange()
        {
            var newValue = Edit > 0L ? Edit : 0L;
            Edit = EditChecked ? newValue : -1L;
        }

        /// <summary>
        /// View counterpart of the other handlers; View is last in the chain, so it only pushes a
        /// cleared state upward to Edit.
        /// </summary>
        private void OnViewChange()
        {
            if (OnChangeCallback != null)
                OnChangeCallback();

            ViewChecked = View >= 0L;
            ViewEnabled = View <= 0L && EntityRightCombinationValid(AdminRightsAttribute.VIEW) && CurrentUserHasRight(AdminRightsAttribute.VIEW) && !IsRightTypeSetOnParentBranchGroup(GetRightType(AdminRightsAttribute.VIEW));
            ViewColor = GroupIDToColor(View);

            // Clearing view clears edit, which clears create/delete in OnEditChange, so a single
            // uncheck of View resets all three rights.
            if (View < 0L)
                Edit = View;

            UpdateAllProperty();

            foreach (var childNode in GetAllAdminRightsTypeChildNodes())
            {
                // Unlike the other two handlers, this condition also excludes branch children
                // explicitly.
                if (!childNode.IsBranch && childNode.View <= 0L
                    && childNode.EntityRightCombinationValid(AdminRightsAttribute.VIEW))
                {
                    if (Loading || childNode.CurrentUserHasRight(AdminRightsAttribute.VIEW))
                    {
                        childNode.View = View;

                        if (((AdminRightTypeLightweightEntity)(childNode.EntityModel)).AdminRightCategory == GetRightType(AdminRightsAttribute.VIEW).GetCorrespontingAdminRightsType())
                        {
                            childNode.ViewEnabled &= View < 0L;
                        }
                    }
                }
            }
            // Mirrors the view value to the group's descendants the same way as the other two
            // rights.
            if (!IsBranch && !IsBranchGroup && Parent != null && Parent.IsBranchGroup)
                ((AdminRightsTreeNodeViewModel)Parent).SetRightTypeOnBranchOrBranchGroup(GetRightType(AdminRightsAttribute.VIEW), View);
        }
        private void OnViewCheckedChange()
        {
            var newValue = View > 0L ? View : 0L;
            View = ViewChecked ? newValue : -1L;
        }

        /// <summary>
        /// All becomes true when each right is either checked or not editable, so disabled rights
        /// do not block it; for example, with create/delete disabled and Edit and View both 0, All
        /// is true.
        /// </summary>
        private void UpdateAllProperty()
        {
            // Returns while OnAllChange is writing the three rights, so the partly updated state
            // cannot flip All back mid-write.
            if (Lock.Equals(RightsUpdateLock.RightsAttribute))
                return;

            // Marks All as being written so the OnAllChange raised by the assignment below returns
            // at once.
            Lock = RightsUpdateLock.AllAttribute;

            All = ((CreateDeleteChecked || !CreateDeleteEnabled) && (EditChecked || !EditEnabled) && (ViewChecked || !ViewEnabled));

            Lock = RightsUpdateLock.None;
        }

        /// <summary>
        /// Applies the All checkbox to the three rights, writing 0 when All is set and -1 when it
        /// is cleared.
        /// </summary>
        protected override void OnAllChange()
        {
            if (Lock.Equals(RightsUpdateLock.AllAttribute))
                return;

            Lock = RightsUpdateLock.RightsAttribute;

            // A right is written when it is editable or when the parent node holds exactly 0 for
            // it; a null Parent makes the lifted comparison false, so only the enabled check
            // counts then.
            if (CreateDeleteEnabled || ((AdminRightsTreeNodeViewModel)Parent)?.CreateDelete == 0)
                CreateDelete = All ? 0 : -1;
            
            if (EditEnabled || ((AdminRightsTreeNodeViewModel)Parent)?.Edit == 0)
                Edit = All ? 0 : -1;
            
            if (ViewEnabled || ((AdminRightsTreeNodeViewModel)Parent)?.View == 0)
                View = All ? 0 : -1;

            Lock = RightsUpdateLock.None;
        }

        /// <summary>
        /// Per-attribute caches for EntityRightCombinationValid and CurrentUserHasRight; entries
        /// are only added, so the first answer for each attribute holds for the life of the node.
        /// </summary>
        private Dictionary<AdminRightsAttribute, bool> _entityRightCombinations = new Dictionary<AdminRightsAttribute, bool>();
        private Dictionary<AdminRightsAttribute, bool> _userRights = new Dictionary<AdminRightsAttribute, bool>();

        private bool IsBranch { get { return EntityModel != null && EntityModel.Type == EntityType.Branch; } }

        /// <summary>
        /// The colour mapper and change callback go to the base class; the root list is kept for
        /// child nodes.
        /// </summary>
        public AdminRightsTreeNodeViewModel(AdminRightsTreeViewModel rootList, Func<long, Color> groupIDToColor, Action onChangeCallback)
            : base(groupIDToColor, onChangeCallback)
        {
            _rootList = rootList;
        }

        /// <summary>
        /// Branch groups accept every right. Other nodes are checked as the Branch entity type with
        /// their own mapped right type, or as None/None when they have no model, and the answer is
        /// cached per attribute.
        /// </summary>
        protected bool EntityRightCombinationValid(AdminRightsAttribute rightAttribute)
        {
            if (IsBranchGroup)
                return true;

            bool rightAvailable;
            if (_entityRightCombinations.TryGetValue(rightAttribute, out rightAvailable))
                return rightAvailable;

            var entityType = EntityType.Branch;

            if (EntityModel == null)
                entityType = EntityType.None;

            var rightType = EntityModel == null ? RightType.None : GetRightType(rightAttribute);

            rightAvailable = RightsCheck.EntityRightCombinationValid(entityType, rightType);

            _entityRightCombinations.Add(rightAttribute, rightAvailable);
            return rightAvailable;
        }
        /// <summary>
        /// Category nodes ask about their parent's ID, since they stand for a category on that
        /// branch or group; branches and groups ask about their own ID. Any other entity type, or a
        /// missing model, yields false, and that false is cached as well.
        /// </summary>
        protected bool CurrentUserHasRight(AdminRightsAttribute rightAttribute)
        {
            bool rightAvailable;
            if (!_userRights.TryGetValue(rightAttribute, out rightAvailable))
            {
                if (EntityModel != null)
                {
                    var rightType = GetRightType(rightAttribute);
                    switch (EntityModel.Type)
                    {
                        case EntityType.AdminRightType:
                            var parentID = Parent.ID;
                            rightAvailable = RightsCheck.CurrentUserHasRight(InstallationID, parentID, rightType);
                            break;
                        case EntityType.Branch:
                        case EntityType.BranchGroup:
                            var id = EntityModel.ID;
                            rightAvailable = RightsCheck.CurrentUserHasRight(InstallationID, id, rightType);
                            break;
                    }
                }

                _userRights.Add(rightAttribute, rightAvailable);
            }
            return rightAvailable;
        }

        /// <summary>
        /// Maps a node and attribute to a concrete right type and needs a non-null EntityModel.
        /// Branch and branch group nodes both map to the branch rights, category nodes map by
        /// category (for example, a Report category with EDIT gives ReportEdit), and anything else
        /// stays None.
        /// </summary>
        internal RightType GetRightType(AdminRightsAttribute attribute)
        {
            var rightType = RightType.None;

            if (EntityModel.Type == EntityType.Branch || EntityModel.Type == EntityType.BranchGroup)
            {
                switch (attribute)
                {
                    case AdminRightsAttribute.CREATE_DELETE:
                        rightType = RightType.BranchCreateDelete;
                        break;
                    case AdminRightsAttribute.EDIT:
                        rightType = RightType.BranchEdit;
                        break;
                    case AdminRightsAttribute.VIEW:
                        rightType = RightType.BranchView;
                        break;
                }
            }
            else if (EntityModel is AdminRightTypeLightweightEntity)
            {
                var entity = (EntityModel as AdminRightTypeLightweightEntity);

                switch (entity.AdminRightCategory)
                {
                    case AdminRightsType.Query:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.QueryCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.QueryEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.QueryView;
                                break;
                        }
                        break;
                    case AdminRightsType.BranchGroupRights:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.BranchGroupCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.BranchGroupEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.BranchGroupView;
                                break;
                        }
                        break;
                    case AdminRightsType.BranchCategories:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.BranchCategoriesCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.BranchCategoriesEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.BranchCategoriesView;
                                break;
                        }
                        break;
                    case AdminRightsType.Branch:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.BranchCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.BranchEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.BranchView;
                                break;
                        }
                        break;
                    case AdminRightsType.MacroMng:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.MacroMngCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.MacroMngEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.MacroMngView;
                                break;
                        }
                        break;
                    case AdminRightsType.Bookmark:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.BookmarkCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.BookmarkEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.BookmarkView;
                                break;
                        }
                        break;
                    case AdminRightsType.EventLog:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.EventLogCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.EventLogEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.EventLogView;
                                break;
                        }
                        break;
                    case AdminRightsType.LiveView:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.LiveViewCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.LiveViewEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.LiveViewView;
                                break;
                        }
                        break;
                    case AdminRightsType.GroupDevice:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.GroupDeviceCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.GroupDeviceEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.GroupDeviceView;
                                break;
                        }
                        break;
                    case AdminRightsType.UserGroup:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.UserGroupCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.UserGroupEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.UserGroupView;
                                break;
                        }
                        break;
                    case AdminRightsType.Coding:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.CodingCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.CodingEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.CodingView;
                                break;
                        }
                        break;
                    case AdminRightsType.Device:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.DeviceCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.DeviceEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.DeviceView;
                                break;
                        }
                        break;
                    case AdminRightsType.Daemon:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.DaemonCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.DaemonEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.DaemonView;
                                break;
                        }
                        break;
                    case AdminRightsType.DomainUser:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.DomainUserCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.DomainUserEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.DomainUserView;
                                break;
                        }
                        break;
                    case AdminRightsType.Process:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.ProcessCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.ProcessEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.ProcessView;
                                break;
                        }
                        break;
                    case AdminRightsType.Report:
                        switch (attribute)
                        {
                            case AdminRightsAttribute.CREATE_DELETE:
                                rightType = RightType.ReportCreateDelete;
                                break;
                            case AdminRightsAttribute.EDIT:
                                rightType = RightType.ReportEdit;
                                break;
                            case AdminRightsAttribute.VIEW:
                                rightType = RightType.ReportView;
                                break;
                        }
                        break;
                }
            }

            return rightType;
        }

        /// <summary>
        /// Children share the root list, colour mapper and change callback, so a change anywhere in
        /// the tree reaches the same callback.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new AdminRightsTreeNodeViewModel(_rootList, GroupIDToColor, OnChangeCallback);
        }

        /// <summary>
        /// For branches and groups, the category children are added before the logical children; of
        /// the logical children, only branches and branch groups become nodes.
        /// </summary>
        protected override void ProcessChildModels()
        {
            if (EntityModel.Type == EntityType.Branch || EntityModel.Type == EntityType.BranchGroup)
            {
                AddRightTypesChildren();
            }

            foreach (var childModel in EntityModel.GetLogicalChildren())
            {
                if (childModel.Type == EntityType.Branch || childModel.Type == EntityType.BranchGroup)
                    ProcessChildModel(childModel, this);
            }
        }

        /// <summary>
        /// Creates one category child per entry of AllAdminRights, in that order, each backed by a
        /// new entity in the config-mode installation.
        /// </summary>
        protected void AddRightTypesChildren()
        {
            if (_rightTypesAlreadyAdded) return; //Just add types, once
            _rightTypesAlreadyAdded = true;

            IEnumerable<AdminRightsType> rights = AdminRightsTypeExtensions.AllAdminRights;

            Guid installationID = ApplicationViewModel.ViewModel.ConfigModeInstallationID;
            var entityAgent = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent;

            int i = 0;
            foreach (var right in rights)
            {
                var node = CreateNewTreeNodeViewModel() as AdminRightsTreeNodeViewModel;
                if (node != null)
                {
                    // Each category entity gets a fresh ID from the installation's entity agent,
                    // so two branches never share a category node ID.
                    var id = entityAgent.NextId;
                    var entity = AdminRightTypeLightweightEntity.Create(installationID, id, right);
                    // Numbers the categories 0, 1, 2 and so on in AllAdminRights order; Compare
                    // orders them by this index. A node of another view model type is skipped
                    // without using an index.
                    entity.SortIndex = i++;

                    // This node becomes the parent, so its ID is what CurrentUserHasRight and
                    // IsRightTypeNodeForBranchOrBranchGroup match the category node against.
                    node.SetModel(entity, this, LoadingLogic, VisibilityLogic);
                    AddNode(node);
                }
            }
        }

        /// <summary>
        /// Orders two category nodes by SortIndex difference; for example, indexes 3 and 1 give 2,
        /// so in ascending order index 1 comes first. A category node compared with any other node
        /// returns 1 or -1 by position. Between other nodes, a missing entity ranks before a
        /// present one, and two present or two missing entities are ranked by EntityComparer.
        /// </summary>
        private int Compare(EntityTreeNodeViewModel node1, EntityTreeNodeViewModel node2)
        {
            var entity1 = node1.EntityModel;
            var entity2 = node2.EntityModel;

            //Sonderfall AdminRightsTypes
            if (entity1 != null && entity2 != null && entity1.Type == EntityType.AdminRightType && entity2.Type == EntityType.AdminRightType)
            {
                return ((AdminRightTypeLightweightEntity)entity1).SortIndex - ((AdminRightTypeLightweightEntity)entity2).SortIndex;
            }
            else if (entity2 != null && entity2.Type == EntityType.AdminRightType) //AdminRightsTypes nach unten
            {
                return 1;
            }
            else if (entity1 != null && entity1.Type == EntityType.AdminRightType) //AdminRightsTypes nach unten
            {
                return -1;
            }
            else
            {
                if (entity1 != null && entity2 == null) return 1;
                else if (entity1 == null && entity2 != null) return -1;
            }

            return EntityComparer.Compare(entity1, entity2, ID, false);
        }

        /// <summary>
        /// Available reflects only whether the node kind supports the right, and Enabled
        /// additionally requires the current user to hold it.
        /// </summary>
        protected override void DoUserOrAdminRightsCheck()
        {
            CreateDeleteAvailable = EntityRightCombinationValid(AdminRightsAttribute.CREATE_DELETE);
            EditAvailable = EntityRightCombinationValid(AdminRightsAttribute.EDIT);
            ViewAvailable = EntityRightCombinationValid(AdminRightsAttribute.VIEW);

            CreateDeleteEnabled = EntityRightCombinationValid(AdminRightsAttribute.CREATE_DELETE) && CurrentUserHasRight(AdminRightsAttribute.CREATE_DELETE);
            EditEnabled = EntityRightCombinationValid(AdminRightsAttribute.EDIT) && CurrentUserHasRight(AdminRightsAttribute.EDIT);
            ViewEnabled = EntityRightCombinationValid(AdminRightsAttribute.VIEW) && CurrentUserHasRight(AdminRightsAttribute.VIEW);

            // Branch nodes get every right shown and editable, replacing the results computed
            // above.
            if (EntityModel != null && EntityModel.Type == EntityType.Branch)
            {
                CreateDeleteAvailable = true;
                EditAvailable = true;
                ViewAvailable = true;

                CreateDeleteEnabled = true;
                EditEnabled = true;
                ViewEnabled = true;
            }

            // All can be used when at least one right is editable.
            AllAvailable = CreateDeleteEnabled || EditEnabled || ViewEnabled;
        }

        /// <summary>
        /// Each assignment runs its handler when the value changes, so children follow and, for a
        /// category node under a group, so do the group's descendants.
        /// </summary>
        public void ResetRightsAttributes()
        {
            CreateDelete = -1L;
            Edit = -1L;
            View = -1L;
        }

        /// <summary>
        /// For a branch or group, checks its own parent; for a category node, checks the parent of
        /// the branch or group that owns it. Only a parent that is a branch group counts, and
        /// anything else gives false.
        /// </summary>
        internal bool IsRightTypeSetOnParentBranchGroup(RightType rightType)
        {
            AdminRightsTreeNodeViewModel node;

            if (IsBranch || IsBranchGroup)
                node = this;
            else
                node = Parent as AdminRightsTreeNodeViewModel;

            if (node == null) return false;

            var parentNode = node.Parent as AdminRightsTreeNodeViewModel;

            if (parentNode == null || !parentNode.IsBranchGroup)
                return false;

            return parentNode.IsRightTypeSet(rightType);
        }

        /// <summary>
        /// Looks up this node's category child for the right's category and reads the attribute
        /// matching the kind of right; the result is true when that value is 0 or a group ID. Nodes
        /// other than branches and groups give false.
        /// </summary>
        private bool IsRightTypeSet(RightType rightType)
        {
            long branchIDOrBranchGroupID = -1;

            Func<AdminRightsTreeNodeViewModel, long, AdminRightsType, bool> isSubNodeForRight = null;

            if (IsBranchGroup || IsBranch)
            {
                branchIDOrBranchGroupID = ID;
                isSubNodeForRight = IsRightTypeNodeForBranchOrBranchGroup;
            }

            if (branchIDOrBranchGroupID < 0 || isSubNodeForRight == null)
                return false;

            var subNode = (AdminRightsTreeNodeViewModel)this.FindNode(
                n => isSubNodeForRight(n as AdminRightsTreeNodeViewModel, branchIDOrBranchGroupID, rightType.GetCorrespontingAdminRightsType()), true);

            long rightValue = -1;

            // The three kind checks run in order, so if a right type matched more than one, the
            // view value read last would win.
            if (rightType.IsCreateAdminRight())
                rightValue = subNode.CreateDelete;

            if (rightType.IsConfigurationAdminRight())
                rightValue = subNode.Edit;

            if (rightType.IsViewingAdminRight())
                rightValue = subNode.View;

            return rightValue >= 0;
        }

        /// <summary>
        /// Writes a right value into this branch or group's matching category child and then
        /// repeats this on every child branch and branch group, so the value reaches the whole
        /// subtree.
        /// </summary>
        private void SetRightTypeOnBranchOrBranchGroup(RightType rightType, long value)
        {
            long branchIDOrBranchGroupID = -1;

            Func<AdminRightsTreeNodeViewModel, long, AdminRightsType, bool> isSubNodeForRight = null;

            if (IsBranch || IsBranchGroup)
            {
                branchIDOrBranchGroupID = ID;
                isSubNodeForRight = IsRightTypeNodeForBranchOrBranchGroup;
            }

            if (branchIDOrBranchGroupID < 0 || isSubNodeForRight == null)
                return;

            var subNodes = new List<AdminRightsTreeNodeViewModel>();

            // Collects the category child of every category, not only the one being written, so
            // all of them are flagged.
            foreach (var adminRightType in AdminRightsTypeExtensions.AllAdminRights)
            {
                subNodes.Add((AdminRightsTreeNodeViewModel)this.FindNode(n => isSubNodeForRight(n as AdminRightsTreeNodeViewModel, branchIDOrBranchGroupID, adminRightType), true));
            }

            // While flagged, the written category node pushes its value to its own children
            // without the current user's right check.
            subNodes.ForEach(n => n.Loading = true);

            var subNode = (AdminRightsTreeNodeViewModel)this.FindNode(
                n => isSubNodeForRight(n as AdminRightsTreeNodeViewModel, branchIDOrBranchGroupID, rightType.GetCorrespontingAdminRightsType()), true);

            if (rightType.IsCreateAdminRight())
                subNode.CreateDelete = value;

            if (rightType.IsConfigurationAdminRight())
                subNode.Edit = value;

            if (rightType.IsViewingAdminRight())
                subNode.View = value;

            // Cleared right after the write, so later user edits on these nodes go through the
            // normal user right check again.
            subNodes.ForEach(n => n.Loading = false);

            // Recurses through direct child branches and branch groups only; category children are
            // reached through the lookup above.
            GetAllBranchChildNodes().ForEach(n => n.SetRightTypeOnBranchOrBranchGroup(rightType, value));
            GetAllBranchGroupChildNodes().ForEach(n => n.SetRightTypeOnBranchOrBranchGroup(rightType, value));
        }


        /// <summary>
        /// Yields direct children only, lazily, and skips nodes that are not of this view model
        /// type.
        /// </summary>
        private IEnumerable<AdminRightsTreeNodeViewModel> GetAllSpecificChildNodes(Predicate<AdminRightsTreeNodeViewModel> predicate)
        {
            foreach (var node in Nodes)
            {
                var groupNode = node as AdminRightsTreeNodeViewModel;
                if (groupNode != null && predicate(groupNode))
                    yield return groupNode;
            }
        }

        internal IEnumerable<AdminRightsTreeNodeViewModel> GetAllAdminRightsTypeChildNodes()
        {
            return GetAllSpecificChildNodes(node => node.EntityModel != null && node.EntityModel is AdminRightTypeLightweightEntity);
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
        /// Matches a category node whose parent has the given ID and whose entity is a category
        /// entity of the given type; a null node, model or parent never matches.
        /// </summary>
        private bool IsRightTypeNodeForBranchOrBranchGroup(AdminRightsTreeNodeViewModel node, long branchID, AdminRightsType type)
        {
            if (node == null || node.EntityModel == null || node.Parent == null || node.Parent.ID != branchID)
                return false;

            var adminRight = node.EntityModel as AdminRightTypeLightweightEntity;

            if (adminRight == null)
                return false;

            return adminRight.AdminRightCategory == type;
        }
    }
}
