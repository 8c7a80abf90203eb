/*
 * Builds and edits a tree of entity nodes whose right values show, for each right type, whether
 * the edited user or group holds the right directly, gets it through one of the user's groups, or
 * lacks it. Init adds a branch root, and node creation is overridden so that every node is a
 * UserRightsTreeNodeViewModel, which the casts throughout rely on. LoadRightAttributes stores the
 * user and groups and writes values into the nodes. The LoadRightAttribute lookups answer single
 * queries from that same stored state, and SaveRightAttributes turns node values back into a Right
 * list. Values use one encoding: -1 for not held, 0 for held by the edited user or single group,
 * and a group ID for held through that group.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    public class UserRightsTreeViewModel : ExtendedEntityTreeViewModel
    {
        /// <summary>
        /// The user being edited; null when a single group is edited or nothing has been loaded.
        /// Its rights take the value 0 in the tree.
        /// </summary>
        private User User;
        /// <summary>
        /// With a user, these are the user's groups and supply their IDs as values; without one,
        /// the edited group is the only entry. It is cleared and refilled on every load, so the
        /// caller's list is not kept.
        /// </summary>
        private List<Group> Groups = new List<Group>();
        /// <summary>
        /// Both delegates are handed unchanged to each node created by
        /// CreateEntityTreeNodeViewModel.
        /// </summary>
        private Func<long, Color> GroupIDToColor;
        private Action OnChangeCallback;

        public UserRightsTreeViewModel(Func<long, Color> groupIDToColor, Action onChangeCallback)
        {
            GroupIDToColor = groupIDToColor;
            OnChangeCallback = onChangeCallback;
        }

        /// <summary>
        /// Resolves the branch entity in the given installation and adds it as a root that loads
        /// its descendants, with all nodes visible. Calling it again adds another root rather than
        /// replacing the first.
        /// </summary>
        public void Init(Guid installationID, long branchID)
        {
            EntityTreeNodeViewModel node = CreateEntityTreeNodeViewModel();
            node.SetModel(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(branchID), TreeLoadingLogic.DescendantsWithNoAncestors, TreeVisibilityLogic.AllNodes);
            Roots.Add(node);
        }

        /// <summary>
        /// The base class calls this whenever it builds a node, which is why every node can be cast
        /// to UserRightsTreeNodeViewModel.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new UserRightsTreeNodeViewModel(this, GroupIDToColor, OnChangeCallback);
        }

        /// <summary>
        /// Only the roots are called here; resetting below them is left to the node type.
        /// </summary>
        public void ResetRightsAttributes()
        {
            foreach (EntityTreeNodeViewModel node in Roots)
            {
                ((UserRightsTreeNodeViewModel)node).ResetRightsAttributes();
            }
        }

        /// <summary>
        /// Editing a single group means no user and one group, so the group's rights load with the
        /// value 0.
        /// </summary>
        public void LoadRightAttributes(Group group)
        {
            LoadRightAttributes(null, new List<Group>() { group});
        }

        /// <summary>
        /// Order matters: the user's rights get 0 first, then each group writes its ID. For a right
        /// held by the user and by groups 4 and 7 in that order, the node ends at 7. Without a
        /// user, only exactly one group loads anything; with zero or several groups the state is
        /// stored but no node changes.
        /// </summary>
        public void LoadRightAttributes(User user, List<Group> groups)
        {
            this.User = user;
            Groups.Clear();
            Groups.AddRange(groups);

            if (User != null)
            {
                LoadRightAttributes(User.Rights, 0);
                foreach (Group g in Groups)
                {
                    LoadRightAttributes(g.Rights, g.ID);
                }
            }
            else if (Groups.Count == 1)
            {
                LoadRightAttributes(Groups[0].Rights, 0);
            }
        }

        /// <summary>
        /// Rights whose entity has no node in the tree are ignored, and camera nodes skip rights
        /// that RightsCheck rejects for cameras. Each right sets at most one matching property; a
        /// type outside these 25 sets nothing. Loading is true only while the assignments run.
        /// </summary>
        private void LoadRightAttributes(List<Right> rights, long initialValue)
        {
            foreach (Right right in rights)
            {
                UserRightsTreeNodeViewModel node = (UserRightsTreeNodeViewModel)this.FindNode(n => n.ID == right.EntityID);
                if (node != null)
                {
                    if (node.EntityModel.Type == (long)EntityType.Camera && !RightsCheck.EntityRightCombinationValid(EntityType.Camera, right.Type))
                    {
                        continue;
                    }

                    node.Loading = true;
                    if (right.Type.Equals(RightType.CameraLive)) { node.CameraLive = initialValue; }
                    if (right.Type.Equals(RightType.CameraRecorded)) { node.CameraRecorded = initialValue; }
                    if (right.Type.Equals(RightType.CameraRecordedDelete)) { node.CameraRecordedDelete = initialValue; }
                    if (right.Type.Equals(RightType.CameraWriteProtection)) { node.CameraWriteProtection = initialValue; }
                    if (right.Type.Equals(RightType.CameraPTZ)) { node.CameraPTZ = initialValue; }
                    if (right.Type.Equals(RightType.CameraPTZPriority)) { node.CameraPTZPriority = initialValue; }
                    if (right.Type.Equals(RightType.CameraPreset)) { node.CameraPreset = initialValue; }
                    if (right.Type.Equals(RightType.CameraPresetCreate)) { node.CameraPresetCreate = initialValue; }
                    if (right.Type.Equals(RightType.CameraExportSolneDor)) { node.CameraExportSolneDor = initialValue; }
                    if (right.Type.Equals(RightType.CameraExportAVI)) { node.CameraExportAVI = initialValue; }
                    if (right.Type.Equals(RightType.PrivacyZones)) { node.PrivacyZones = initialValue; }
                    if (right.Type.Equals(RightType.MpegAudio)) { node.MpegAudio = initialValue; }
                    if (right.Type.Equals(RightType.ReferenceImageCreate)) { node.ReferenceImageCreate = initialValue; }
                    if (right.Type.Equals(RightType.IntrusionDetection)) { node.IntrusionDetection = initialValue; }
                    if (right.Type.Equals(RightType.MapUse)) { node.MapUse = initialValue; }
                    if (right.Type.Equals(RightType.LayerUse)) { node.LayerUse = initialValue; }
                    if (right.Type.Equals(RightType.ButtonUse)) { node.ButtonUse = initialValue; }
                    if (right.Type.Equals(RightType.ReportMode)) { node.ReportMode = initialValue; }
                    if (right.Type.Equals(RightType.ReportModeTemplates)) { node.ReportModeTemplates = initialValue; }
                    if (right.Type.Equals(RightType.CountingDataInterpretation)) { node.CountingDataInterpretation = initialValue; }
                    if (right.Type.Equals(RightType.LPGroupUse)) { node.LPGroupUse = initialValue; }
                    if (right.Type.Equals(RightType.LPGroupChange)) { node.LPGroupChange = initialValue; }
                    if (right.Type.Equals(RightType.AccessControl)) { node.AccessControl = initialValue; }
                    if (right.Type.Equals(RightType.AccessControlUseDataEditor)) { node.AccessControlUseDataEditor = initialValue; }
                    if (right.Type.Equals(RightType.AccessControlTriggerCommands)) { node.AccessControlTriggerCommands = initialValue; }

                    node.Loading = false;
                }
            }
        }

        /// <summary>
        /// A BranchGroupID of zero or more marks a branch-group node, which is looked up by branch
        /// group; a negative value means a plain entity, which is looked up by node ID.
        /// </summary>
        public long LoadRightAttribute(UserRightsTreeNodeViewModel node, RightType rightType)
        {
            if (node.BranchGroupID >= 0)
            {
                return LoadRightAttributeForBranchGroup(node.BranchGroupID, rightType);
            }
            else
            {
                return LoadRightAttribute(node.ID, rightType);
            }
        }

        /// <summary>
        /// Same precedence as loading: -1 if nobody holds the right, 0 if the user does, and the ID
        /// of the last group in Groups that holds it overrides both. Example: the user holds it and
        /// groups 3 and 8 are stored in that order, with only 3 holding it, so the result is 3.
        /// </summary>
        public long LoadRightAttributeForBranchGroup(long branchGroupId, RightType rightType)
        {
            if (User != null)
            {
                long result = -1;
                if (User.Rights.Find(r => r.BranchGroupId == branchGroupId && r.Type.Equals(rightType)) != null)
                {
                    result = 0;
                }
                foreach (Group g in Groups)
                {
                    if (g.Rights.Find(r => r.BranchGroupId == branchGroupId && r.Type.Equals(rightType)) != null)
                    {
                        result = g.ID;
                    }
                }
                return result;
            }
            else
            {
                // Without a user the answer can only be 0 or -1, and 0 only when exactly one group
                // is stored.
                if (Groups.Count == 1 && Groups[0].Rights.Exists(r => r.BranchGroupId == branchGroupId && r.Type.Equals(rightType)))
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// A camera gets -1 for any right invalid on cameras, before the holders are searched. The
        /// entity is resolved in the installation currently in config mode; if it is not found, the
        /// camera check is skipped. Matching then works like LoadRightAttributeForBranchGroup, but
        /// by EntityID.
        /// </summary>
        public long LoadRightAttribute(long entityID, RightType rightType)
        {
            LightweightEntity e = InstallationManager.GetLightweightEntity(ApplicationViewModel.ViewModel.ConfigModeInstallationID, entityID);
            if (e != null && e.Type == (long)EntityType.Camera && !RightsCheck.EntityRightCombinationValid(EntityType.Camera, rightType))
            {
                return -1;
            }

            if (User != null)
            {
                long result = -1;
                if (User.Rights.Find(r => r.EntityID == entityID && r.Type.Equals(rightType)) != null)
                {
                    result = 0;
                }
                foreach (Group g in Groups)
                {
                    if (g.Rights.Find(r => r.EntityID == entityID && r.Type.Equals(rightType)) != null)
                    {
                        result = g.ID;
                    }
                }
                return result;
            }
            else
            {
                if (Groups.Count == 1 && Groups[0].Rights.Exists(r => r.EntityID == entityID && r.Type.Equals(rightType)))
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// True for exactly the 25 right types that the tree loads and saves per node.
        /// </summary>
        public bool IsRemovable(Right r)
        {
            return r.Type.Equals(RightType.CameraLive)
                || r.Type.Equals(RightType.CameraRecorded)
                || r.Type.Equals(RightType.CameraRecordedDelete)
                || r.Type.Equals(RightType.CameraWriteProtection)
                || r.Type.Equals(RightType.CameraPTZ)
                || r.Type.Equals(RightType.CameraPTZPriority)
                || r.Type.Equals(RightType.CameraPreset)
                || r.Type.Equals(RightType.CameraPresetCreate)
                || r.Type.Equals(RightType.CameraExportSolneDor)
                || r.Type.Equals(RightType.CameraExportAVI)
                || r.Type.Equals(RightType.PrivacyZones)
                || r.Type.Equals(RightType.MpegAudio)
                || r.Type.Equals(RightType.ReferenceImageCreate)
                || r.Type.Equals(RightType.IntrusionDetection)
                || r.Type.Equals(RightType.MapUse)
                || r.Type.Equals(RightType.LayerUse)
                || r.Type.Equals(RightType.ButtonUse)
                || r.Type.Equals(RightType.ReportMode)
                || r.Type.Equals(RightType.ReportModeTemplates)
                || r.Type.Equals(RightType.CountingDataInterpretation)
                || r.Type.Equals(RightType.LPGroupUse)
                || r.Type.Equals(RightType.LPGroupChange)
                || r.Type.Equals(RightType.AccessControl)
                || r.Type.Equals(RightType.AccessControlUseDataEditor)
                || r.Type.Equals(RightType.AccessControlTriggerCommands);
        }

        /// <summary>
        /// Starts from a copy of the stored rights of the user or of the single group (empty
        /// otherwise), so RemoveAll below leaves the stored lists untouched. Each node then adds
        /// rights only for values of 0; a group ID or -1 produces nothing.
        /// </summary>
        public List<Right> SaveRightAttributes()
        {
            List<Right> rights = new List<Right>();
            if (User != null)
            {
                rights.AddRange(User.Rights);
            }
            else if (Groups.Count == 1)
            {
                rights.AddRange(Groups[0].Rights);
            }

            List<Right> result = new List<Right>();
            Guid installationID;

            foreach (UserRightsTreeNodeViewModel node in FindAllNodes(n => true))
            {
                // Any stored right whose entity is a node in this tree is dropped here and rebuilt
                // from the node's values below. The rights left in the list at the end belong to
                // entities that are not in the tree. Branch-group rights are also matched by
                // BranchGroupId in this step.
                rights.RemoveAll(r => r.EntityID == node.ID || (node.IsBranchGroup && r.BranchGroupId == node.BranchGroupID));

                // The ancestor check in AddRightTypeToListIfNeeded sees only rights already in
                // result, so whether a child's right is left out depends on the order in which
                // FindAllNodes returns nodes.
                AddRightTypeToListIfNeeded(result, node, RightType.CameraLive, () => node.CameraLive);
                AddRightTypeToListIfNeeded(result, node, RightType.CameraRecorded, () => node.CameraRecorded);
                AddRightTypeToListIfNeeded(result, node, RightType.CameraRecordedDelete, () => node.CameraRecordedDelete);
                AddRightTypeToListIfNeeded(result, node, RightType.CameraWriteProtection, () => node.CameraWriteProtection);
                AddRightTypeToListIfNeeded(result, node, RightType.CameraPTZ, () => node.CameraPTZ);
                AddRightTypeToListIfNeeded(result, node, RightType.CameraPTZPriority, () => node.CameraPTZPriority);
                AddRightTypeToListIfNeeded(result, node, RightType.CameraPreset, () => node.CameraPreset);
                AddRightTypeToListIfNeeded(result, node, RightType.CameraPresetCreate, () => node.CameraPresetCreate);
                AddRightTypeToListIfNeeded(result, node, RightType.CameraExportSolneDor, () => node.CameraExportSolneDor);
                AddRightTypeToListIfNeeded(result, node, RightType.CameraExportAVI, () => node.CameraExportAVI);
                AddRightTypeToListIfNeeded(result, node, RightType.PrivacyZones, () => node.PrivacyZones);
                AddRightTypeToListIfNeeded(result, node, RightType.MpegAudio, () => node.MpegAudio);
                AddRightTypeToListIfNeeded(result, node, RightType.ReferenceImageCreate, () => node.ReferenceImageCreate);
                AddRightTypeToListIfNeeded(result, node, RightType.IntrusionDetection, () => node.IntrusionDetection);
                AddRightTypeToListIfNeeded(result, node, RightType.MapUse, () => node.MapUse);
                AddRightTypeToListIfNeeded(result, node, RightType.LayerUse, () => node.LayerUse);
                AddRightTypeToListIfNeeded(result, node, RightType.ButtonUse, () => node.ButtonUse);
                AddRightTypeToListIfNeeded(result, node, RightType.ReportMode, () => node.ReportMode);
                AddRightTypeToListIfNeeded(result, node, RightType.ReportModeTemplates, () => node.ReportModeTemplates);
                AddRightTypeToListIfNeeded(result, node, RightType.CountingDataInterpretation, () => node.CountingDataInterpretation);
                AddRightTypeToListIfNeeded(result, node, RightType.LPGroupUse, () => node.LPGroupUse);
                AddRightTypeToListIfNeeded(result, node, RightType.LPGroupChange, () => node.LPGroupChange);
                AddRightTypeToListIfNeeded(result, node, RightType.AccessControl, () => node.AccessControl);
                AddRightTypeToListIfNeeded(result, node, RightType.AccessControlUseDataEditor, () => node.AccessControlUseDataEditor);
                AddRightTypeToListIfNeeded(result, node, RightType.AccessControlTriggerCommands, () => node.AccessControlTriggerCommands);
            }

            // Distinct keeps the first root's installation first, so that installation is used.
            // With no roots, indexing [0] throws ArgumentOutOfRangeException.
            installationID = Roots.ToList().ConvertAll(r => r.EntityModel.InstallationID).Distinct().ToList()[0];
                         
            // Rights left over for entities outside the tree are kept unless the entity or one of
            // its logical ancestors already has that type in result. Because result grows inside
            // this loop, a second leftover right with the same entity and type finds the first one
            // and is dropped.
            foreach(Right r in rights)
            {
                if(!IsObsolete(installationID, r.EntityID, r.Type, result))
                {
                    result.Add(r);
                }
            }

            return result;
        }

        /// <summary>
        /// The third argument is true for a branch-group node, whose BranchGroupID is used as the
        /// id; other nodes use their entity ID.
        /// </summary>
        private Right CreateRight(UserRightsTreeNodeViewModel treeNodeViewModel, RightType type)
        {
            if (treeNodeViewModel.IsBranchGroup)
            {
                return new Right(type,treeNodeViewModel.BranchGroupID,true);
            }
            else
            {
                return new Right(type, treeNodeViewModel.ID, false);
            }
        }

        /// <summary>
        /// Adds a right only when the node holds it directly (value 0) and no ancestor node already
        /// has the same type in the list. Example: a folder's CameraLive of 0 was added earlier, so
        /// a camera below it with CameraLive 0 adds nothing.
        /// </summary>
        private void AddRightTypeToListIfNeeded(List<Right> rights, UserRightsTreeNodeViewModel treeNodeViewModel, RightType type, Func<long> getRight)
        {
            bool cancel = true;
            for (UserRightsTreeNodeViewModel node = (UserRightsTreeNodeViewModel)treeNodeViewModel.Parent; node != null; node = (UserRightsTreeNodeViewModel)node.Parent)
            {
                // For bool operands, &= does not short-circuit, so every ancestor up to the root
                // is checked even after a match.
                cancel &= !IsRightTypeDefinedOnTreeNodeViewModel(node, type, rights);
            }
            
            if (getRight() == 0 && cancel)
            {
                rights.Add(CreateRight(treeNodeViewModel, type));
            }
        }

        /// <summary>
        /// True if any right in the list matches the node and the type.
        /// </summary>
        private bool IsRightTypeDefinedOnTreeNodeViewModel(UserRightsTreeNodeViewModel treeNodeViewModel, RightType type, List<Right> rights)
        {
            return rights.Exists(r => IsRightTypeDefinedOnTreeNodeViewModel(treeNodeViewModel, type, r));
        }

        /// <summary>
        /// The type must match first. Branch-group nodes then match on BranchGroupId and other
        /// nodes on EntityID.
        /// </summary>
        private bool IsRightTypeDefinedOnTreeNodeViewModel(UserRightsTreeNodeViewModel treeNodeViewModel, RightType type, Right right)
        {
            if (!right.Type.Equals(type))
            {
                return false;
            }

            if (treeNodeViewModel.IsBranchGroup)
            {
                return right.BranchGroupId == treeNodeViewModel.BranchGroupID;
            }
            else
            {
                return right.EntityID == treeNodeViewModel.ID;
            }
        }

        /// <summary>
        /// Resolves the entity in the installation and walks it and its logical parents. An entity
        /// that cannot be resolved is never obsolete, and matching is by EntityID only.
        /// </summary>
        private bool IsObsolete(Guid installationID, long entityID, RightType rightType, List<Right> rights)
        {
            LightweightEntity entity = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(entityID);

            while (entity != null)
            {
                if (rights.Exists(r => r.EntityID == entity.ID && r.Type.Equals(rightType))) { return true; }
                entity = entity.GetLogicalParent();
            }

            return false;
        }
    }
}
