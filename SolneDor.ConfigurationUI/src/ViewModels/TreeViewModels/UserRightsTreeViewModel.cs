/*
 * Builds an entity tree under one branch in which every node holds one value per right type. It
 * fills those values from a user's rights plus the rights of that user's groups, or from the
 * rights of a single group, and turns the edited values back into a flat list of rights. Values
 * follow one encoding: 0 means the right is held directly by the user or group being edited, a
 * group ID means it comes from that group, and LoadRightAttribute returns -1 when there is no
 * right. Init must run before saving, because SaveRightAttributes reads the installation from the
 * roots. LoadRightAttributes stores the user and groups that the later lookups and the save rely
 * on.
 */
using GalaSoft.MvvmLight.CommandWpf;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SolneDor.ConfigurationUI.ViewModels.TreeViewModels
{
    // The entity types, not the configuration pages' namespaces of the same names.
    using Group = SolneDor.BusinessLogic.HeavyweightEntities.Group;
    using User = SolneDor.BusinessLogic.HeavyweightEntities.User;

    /// <summary>
    /// Tree view model for editing the rights of one user or one group.
    /// </summary>
    public class UserRightsTreeViewModel : ExtendedEntityTreeViewModel
    {
        #region Fields

        /// <summary>
        /// Groups whose rights are shown next to the user's own, or the single group being edited
        /// when _user is null; replaced on every LoadRightAttributes call.
        /// </summary>
        private readonly List<Group> _groups = new List<Group>();
        /// <summary>
        /// Null while a group is edited on its own, which switches the load, lookup and save paths
        /// to the single-group branch.
        /// </summary>
        private User _user;
        private readonly Func<long, Color> _groupIDToColor;
        private readonly Action _onChangeCallback;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Both delegates are only stored here and handed to every node built by
        /// CreateEntityTreeNodeViewModel.
        /// </summary>
        public UserRightsTreeViewModel(Func<long, Color> groupIDToColor, Action onChangeCallback)
        {
            _groupIDToColor = groupIDToColor;
            _onChangeCallback = onChangeCallback;
        }

        #endregion Constructors

        #region Methods

        public void Init(Guid installationID, long branchID)
        {
            // The branch entity becomes the single root; it is loaded expanded with
            // TreeVisibilityLogic.HideAll, and calling Init again adds a further root instead of
            // replacing this one.
            var node = CreateEntityTreeNodeViewModel();

            node.SetModel(
                InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(branchID),
                TreeLoadingLogic.LoadExpanded, TreeVisibilityLogic.HideAll);

            Roots.Add(node);
        }

        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            // Overridden so that every node in the tree is a UserRightsTreeNodeViewModel; the
            // casts further down rely on this.
            return new UserRightsTreeNodeViewModel(this, _groupIDToColor, _onChangeCallback);
        }

        public void ResetRightsAttributes()
        {
            foreach (UserRightsTreeNodeViewModel node in Roots)
            {
                node.ResetRightsAttributes();
            }
        }

        /// <summary>
        /// Editing a group alone is the user path without a user: the group's own rights load with
        /// value 0.
        /// </summary>
        public void LoadRightAttributes(Group group)
        {
            LoadRightAttributes(null, new List<Group> { group });
        }

        public void LoadRightAttributes(User user, List<Group> groups)
        {
            _user = user;

            // The list is copied into _groups, so later changes to the caller's list do not affect
            // this tree.
            _groups.Clear();
            _groups.AddRange(groups);

            if (_user != null)
            {
                // User rights load first with 0, then each group's rights overwrite matching
                // values with that group's ID. For example, if the user and group 7 both hold
                // LiveCamAccess on one camera, the node ends with CameraLive 7; with several
                // groups, the last one in the list wins.
                LoadRightAttributes(_user.Rights, 0);

                foreach (var group in _groups)
                {
                    LoadRightAttributes(group.Rights, group.ID);
                }
            }
            else if (_groups.Count == 1)
            {
                LoadRightAttributes(_groups[0].Rights, 0);
            }
        }

        private void LoadRightAttributes(List<Right> rights, long initialValue)
        {
            foreach (var right in rights)
            {
                // Rights whose entity has no node in this tree are skipped.
                var node = (UserRightsTreeNodeViewModel)this.FindNode(n => n.ID == right.EntityID, false);

                if (node != null
                    && (!node.EntityModel.Type.Equals(EntityType.ClientWeb)
                        || RightsCheck.EntityRightCombinationValid(EntityType.ClientWeb, right.Type)))
                {
                    // Loading stays true for the duration of the assignments below and is cleared
                    // afterwards.
                    node.Loading = true;

                    // Each of the 25 handled right types sets exactly one node property; any other
                    // right type leaves the node unchanged.
                    if (right.Type.Equals(RightType.LiveCamAccess))
                        node.CameraLive = initialValue;
                    if (right.Type.Equals(RightType.RecordedCamAccess))
                        node.CameraRecorded = initialValue;
                    if (right.Type.Equals(RightType.RecordedCamAccess_Delete))
                        node.CameraRecordedDelete = initialValue;
                    if (right.Type.Equals(RightType.Write_Protection))
                        node.CameraWriteProtection = initialValue;
                    if (right.Type.Equals(RightType.PTZAccess))
                        node.CameraPTZ = initialValue;
                    if (right.Type.Equals(RightType.PTZ_Priority))
                        node.CameraPTZPriority = initialValue;
                    if (right.Type.Equals(RightType.PresetAccess))
                        node.CameraPreset = initialValue;
                    if (right.Type.Equals(RightType.Create_Preset_Image))
                        node.CameraPresetCreate = initialValue;
                    if (right.Type.Equals(RightType.ExportSgtAccess))
                        node.CameraExportSolneDor = initialValue;
                    if (right.Type.Equals(RightType.ExportAviAccess))
                        node.CameraExportAVI = initialValue;
                    if (right.Type.Equals(RightType.PrivacyMasksUse))
                        node.PrivacyZones = initialValue;
                    if (right.Type.Equals(RightType.Play_Mpeg))
                        node.MpegAudio = initialValue;
                    if (right.Type.Equals(RightType.Create_Reference_Image))
                        node.ReferenceImageCreate = initialValue;
                    if (right.Type.Equals(RightType.Create_Motion_Test_Image))
                        node.IntrusionDetection = initialValue;
                    if (right.Type.Equals(RightType.MapAccess))
                        node.MapUse = initialValue;
                    if (right.Type.Equals(RightType.LayerAccess))
                        node.LayerUse = initialValue;
                    if (right.Type.Equals(RightType.ButtonAccess))
                        node.ButtonUse = initialValue;
                    if (right.Type.Equals(RightType.ReportCamAccess))
                        node.ReportMode = initialValue;
                    if (right.Type.Equals(RightType.ReportCamAccess_Manage_Templates))
                        node.ReportModeTemplates = initialValue;
                    if (right.Type.Equals(RightType.Counting_Data_Interpretation))
                        node.CountingDataInterpretation = initialValue;
                    if (right.Type.Equals(RightType.LicensePlateGroup_Use))
                        node.LPGroupUse = initialValue;
                    if (right.Type.Equals(RightType.LicensePlateGroup_Change))
                        node.LPGroupChange = initialValue;

                    if (right.Type.Equals(RightType.RuleEvents))
                        node.EventInterface = initialValue;

                    if (right.Type.Equals(RightType.AccessControlUseDataEditor))
                        node.AccessControlUseDataEditor = initialValue;

                    if (right.Type.Equals(RightType.RuleActions))
                        node.EventInterfaceCommands = initialValue;

                    node.Loading = false;
                }
            }
        }

        /// <summary>
        /// Looks up the value for a single node and right type straight from the stored rights,
        /// using the same encoding as LoadRightAttributes.
        /// </summary>
        public long LoadRightAttribute(UserRightsTreeNodeViewModel node, RightType rightType)
        {
            return LoadRightAttribute(node.ID, rightType);
        }

        public long LoadRightAttribute(long entityID, RightType rightType)
        {
            // The entity is resolved in the configuration-mode installation, not in the
            // installation given to Init.
            var entity = InstallationManager.GetLightweightEntity(SolneDor.Controls.ApplicationViewModel.ViewModel.ConfigModeInstallationID, entityID);

            // Rights that ClientWeb entities cannot hold report -1 before any lookup. An entity
            // that cannot be found skips this check.
            if (entity != null
                && entity.Type.Equals(EntityType.ClientWeb)
                && !RightsCheck.EntityRightCombinationValid(entity.Type, rightType))
            {
                return -1;
            }

            if (_user != null)
            {
                long retVal = -1;

                // The user's own right gives 0; a group holding the same right then replaces it
                // with that group's ID, and the last matching group wins, as in
                // LoadRightAttributes.
                if (_user.Rights.Find(r => r.EntityID == entityID && r.Type == rightType) != null)
                {
                    retVal = 0;
                }

                foreach (var group in _groups)
                {
                    if (group.Rights.Find(r => r.EntityID == entityID && r.Type == rightType) != null)
                    {
                        retVal = group.ID;
                    }
                }

                return retVal;
            }
            else if (_groups.Count == 1)
            {
                if (_groups[0].Rights.Exists(r => r.EntityID == entityID && r.Type == rightType))
                    return 0;
            }

            return -1;
        }

        /// <summary>
        /// True exactly for the 25 right types that this tree loads and saves.
        /// </summary>
        public bool IsRemovable(Right r)
        {
            return (r.Type.Equals(RightType.LiveCamAccess)
                 || r.Type.Equals(RightType.RecordedCamAccess)
                 || r.Type.Equals(RightType.RecordedCamAccess_Delete)
                 || r.Type.Equals(RightType.Write_Protection)
                 || r.Type.Equals(RightType.PTZAccess)
                 || r.Type.Equals(RightType.PTZ_Priority)
                 || r.Type.Equals(RightType.PresetAccess)
                 || r.Type.Equals(RightType.Create_Preset_Image)
                 || r.Type.Equals(RightType.ExportSgtAccess)
                 || r.Type.Equals(RightType.ExportAviAccess)
                 || r.Type.Equals(RightType.PrivacyMasksUse)
                 || r.Type.Equals(RightType.Play_Mpeg)
                 || r.Type.Equals(RightType.Create_Reference_Image)
                 || r.Type.Equals(RightType.Create_Motion_Test_Image)
                 || r.Type.Equals(RightType.MapAccess)
                 || r.Type.Equals(RightType.LayerAccess)
                 || r.Type.Equals(RightType.ButtonAccess)
                 || r.Type.Equals(RightType.ReportCamAccess)
                 || r.Type.Equals(RightType.ReportCamAccess_Manage_Templates)
                 || r.Type.Equals(RightType.Counting_Data_Interpretation)
                 || r.Type.Equals(RightType.LicensePlateGroup_Use)
                 || r.Type.Equals(RightType.LicensePlateGroup_Change)
                 || r.Type.Equals(RightType.RuleEvents)
                 || r.Type.Equals(RightType.AccessControlUseDataEditor)
                 || r.Type.Equals(RightType.RuleActions));
        }

        public List<Right> SaveRightAttributes()
        {
            var allRights = new List<Right>();

            if (_user != null)
            {
                // Starts from the stored rights of the user or the single group; in every other
                // case it starts empty.
                allRights.AddRange(_user.Rights);
            }
            else if (_groups.Count == 1)
            {
                allRights.AddRange(_groups[0].Rights);
            }

            var newRights = new List<Right>();

            // Every right on an entity shown in the tree is dropped, whatever its type, and
            // rebuilt from the node values, so only the 25 handled types survive for those
            // entities.
            foreach (UserRightsTreeNodeViewModel node in this.FindAllNodes(n => true, false))
            {
                allRights.RemoveAll(r => r.EntityID == node.ID);

                // Only values of 0 become rights. Values that name a group, and every other value,
                // are not saved, so rights that come from groups stay with those groups.
                AddRightTypeToListIfNeeded(newRights, node, RightType.LiveCamAccess, () => node.CameraLive);
                AddRightTypeToListIfNeeded(newRights, node, RightType.RecordedCamAccess, () => node.CameraRecorded);
                AddRightTypeToListIfNeeded(newRights, node, RightType.RecordedCamAccess_Delete, () => node.CameraRecordedDelete);
                AddRightTypeToListIfNeeded(newRights, node, RightType.Write_Protection, () => node.CameraWriteProtection);
                AddRightTypeToListIfNeeded(newRights, node, RightType.PTZAccess, () => node.CameraPTZ);
                AddRightTypeToListIfNeeded(newRights, node, RightType.PTZ_Priority, () => node.CameraPTZPriority);
                AddRightTypeToListIfNeeded(newRights, node, RightType.PresetAccess, () => node.CameraPreset);
                AddRightTypeToListIfNeeded(newRights, node, RightType.Create_Preset_Image, () => node.CameraPresetCreate);
                AddRightTypeToListIfNeeded(newRights, node, RightType.ExportSgtAccess, () => node.CameraExportSolneDor);
                AddRightTypeToListIfNeeded(newRights, node, RightType.ExportAviAccess, () => node.CameraExportAVI);
                AddRightTypeToListIfNeeded(newRights, node, RightType.PrivacyMasksUse, () => node.PrivacyZones);
                AddRightTypeToListIfNeeded(newRights, node, RightType.Play_Mpeg, () => node.MpegAudio);
                AddRightTypeToListIfNeeded(newRights, node, RightType.Create_Reference_Image, () => node.ReferenceImageCreate);
                AddRightTypeToListIfNeeded(newRights, node, RightType.Create_Motion_Test_Image, () => node.IntrusionDetection);
                AddRightTypeToListIfNeeded(newRights, node, RightType.MapAccess, () => node.MapUse);
                AddRightTypeToListIfNeeded(newRights, node, RightType.LayerAccess, () => node.LayerUse);
                AddRightTypeToListIfNeeded(newRights, node, RightType.ButtonAccess, () => node.ButtonUse);
                AddRightTypeToListIfNeeded(newRights, node, RightType.ReportCamAccess, () => node.ReportMode);
                AddRightTypeToListIfNeeded(newRights, node, RightType.ReportCamAccess_Manage_Templates, () => node.ReportModeTemplates);
                AddRightTypeToListIfNeeded(newRights, node, RightType.Counting_Data_Interpretation, () => node.CountingDataInterpretation);
                AddRightTypeToListIfNeeded(newRights, node, RightType.LicensePlateGroup_Use, () => node.LPGroupUse);
                AddRightTypeToListIfNeeded(newRights, node, RightType.LicensePlateGroup_Change, () => node.LPGroupChange);
                AddRightTypeToListIfNeeded(newRights, node, RightType.RuleEvents, () => node.EventInterface);
                AddRightTypeToListIfNeeded(newRights, node, RightType.AccessControlUseDataEditor, () => node.AccessControlUseDataEditor);
                AddRightTypeToListIfNeeded(newRights, node, RightType.RuleActions, () => node.EventInterfaceCommands);
            }

            // Takes the installation of the first root. With no roots, the [0] index throws, so
            // Init must have run.
            var installationID = Roots.ToList().ConvertAll(r => r.EntityModel.InstallationID).Distinct().ToList()[0];

            // Kept rights are on entities outside the tree. Each is dropped if the same type is
            // already granted on its entity or on any logical ancestor of it.
            foreach (var right in allRights)
            {
                // newRights grows inside this loop, so of two identical kept rights the second is
                // found on its own entity and dropped.
                if (!IsObsolete(installationID, right.EntityID, right.Type, newRights))
                    newRights.Add(right);
            }

            return newRights;
        }

        private Right CreateRight(UserRightsTreeNodeViewModel treeNodeViewModel, RightType type)
        {
            return new Right(type, treeNodeViewModel.ID);
        }

        /// <summary>
        /// Adds a right of the given type for the node when its value is 0 and no ancestor node
        /// already has that type in the list. For example, if a camera and its parent both have
        /// CameraLive 0, only the parent's right is kept.
        /// </summary>
        private void AddRightTypeToListIfNeeded(List<Right> rights, UserRightsTreeNodeViewModel treeNodeViewModel, RightType type, Func<long> getRight)
        {
            var isNotDefinedOnParent = true;
            // Walks every ancestor up to the root, whose Parent is null. Ancestors are checked
            // only against rights added so far, so an ancestor counts only if its node was handled
            // earlier in the save loop.
            for(var parentNode = (UserRightsTreeNodeViewModel)treeNodeViewModel.Parent; parentNode != null; parentNode = (UserRightsTreeNodeViewModel)parentNode.Parent)
            {
                isNotDefinedOnParent &= !IsRightTypeDefinedOnTreeNodeViewModel(parentNode, type, rights);
            }

            // getRight runs after the ancestor walk, so the node value is read only once per right
            // type.
            if (getRight() == 0 && isNotDefinedOnParent)
                rights.Add(CreateRight(treeNodeViewModel, type));
        }

        private bool IsRightTypeDefinedOnTreeNodeViewModel(UserRightsTreeNodeViewModel treeNodeViewModel, RightType type, List<Right> rights)
        {
                // True if the list holds a right of this type on this node's entity.
                return rights.Exists(r => IsRightTypeDefinedOnTreeNodeViewModel(treeNodeViewModel, type, r));
        }

        /// <summary>
        /// A right matches only when both its type and its entity ID equal the requested type and
        /// the node's ID.
        /// </summary>
        private bool IsRightTypeDefinedOnTreeNodeViewModel(UserRightsTreeNodeViewModel treeNodeViewModel, RightType type, Right right)
        {
            if (!right.Type.Equals(type))
                return false;

            return right.EntityID == treeNodeViewModel.ID;
        }

        /// <summary>
        /// Climbs the logical-parent chain from the entity, itself included. An entity that cannot
        /// be found gives null, so the right is never treated as obsolete.
        /// </summary>
        private bool IsObsolete(Guid installationID, long entityID, RightType rightType, List<Right> rights)
        {
            var entity = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(entityID);

            while (entity != null)
            {
                if (rights.Exists(r => r.EntityID == entity.ID && r.Type == rightType))
                {
                    return true;
                }

                entity = entity.GetLogicalParent();
            }

            return false;
        }

        #endregion Methods
    }
}
