/*
 * Builds the navigation tree returned to a gateway session. The tree has a root node holding, in
 * LogicalIndex order, the cameras, layers, web pages and maps the user may see, plus the folders
 * and tree branches that contain such items. Request_Entity_Tree pulls lightweight entities from
 * Installation.EntityAgent and asks GetEntitiesByTypeForUser for each container's permitted direct
 * leaves. It then nests folders by LogicalParentID and drops containers whose whole subtree holds
 * no leaf, using HasNoValidChildren and its recursive helpers. The tree is rebuilt on every call
 * and nothing is kept between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.GatewayService
{
    internal class EntityTreeHandling : Handling
    {
        public EntityTreeHandling( IGatewayServiceLogic gatewayServiceLogic ) : base( gatewayServiceLogic )
        {
        }

        /// <summary>
        /// Builds the tree for one session. If there is no root entity, or the root is not a
        /// TreeBranch, it returns an empty result and never sets an error code. Any exception
        /// inside yields GENERAL_ERROR with Entities set to null.
        /// </summary>
        public GeneralEntities Request_Entity_Tree( SessionContext session )
        {
            var entityReturn = new GeneralEntities();
            try
            {
                var root = Installation.EntityAgent.GetRootEntity();
                // Every node below hangs off root_gh, so a missing or non-branch root skips the
                // whole build.
                if(root != null && root.Type == EntityType.TreeBranch)
                {
                    var root_gh = new GeneralEntityInfo(root.Name, root.ID, GeneralEntityType.PathRoot, root.Status, root.MediaID, root.LogicalParentID, root.LogicalIndex, session.Culture);
                    entityReturn.Entities.Add(root_gh);
                        
                    // Entities holds only root_gh at this point, so this loop fills just the
                    // root's own direct leaves.
                    foreach (var e in entityReturn.Entities)
                    {
                        var gh1 = GetEntitiesByTypeForUser(EntityType.Camera, e.EntityID, session);
                        e.SubEntities.AddRange(gh1);
                        var gh2 = GetEntitiesByTypeForUser(EntityType.Layer, e.EntityID, session);
                        e.SubEntities.AddRange(gh2);
                        var gh3 = GetEntitiesByTypeForUser(EntityType.WebPage, e.EntityID, session);
                        e.SubEntities.AddRange(gh3);
                        var gh4 = GetEntitiesByTypeForUser(EntityType.Map, e.EntityID, session);
                        e.SubEntities.AddRange(gh4);
                        e.SubEntities.Sort((a, b) => a.LogicalIndex - b.LogicalIndex);
                    }

                    // Folders are read twice as separate node objects, branchFolders and
                    // treeFolders. Nesting done in one list must not change the other.
                    var foldersLevel1 = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.Folder);
                    // Only folder
                    foldersLevel1.RemoveAll(p => p.Type != EntityType.Folder);

                    var branchFolders = new List<GeneralEntityInfo>();
                    var treeFolders = new List<GeneralEntityInfo>();

                    // Both copies get the same leaves. treeFolders is used only to decide which
                    // folders are empty, while branchFolders becomes the tree that is returned.
                    foreach (var e in foldersLevel1)
                    {
                        branchFolders.Add(new GeneralEntityInfo(e.Name, e.ID, GeneralEntityType.PathFolder, e.Status, e.MediaID, e.LogicalParentID, e.LogicalIndex, session.Culture));
                        treeFolders.Add(new GeneralEntityInfo(e.Name, e.ID, GeneralEntityType.PathFolder, e.Status, e.MediaID, e.LogicalParentID, e.LogicalIndex, session.Culture));
                    }

                    foreach (var e in branchFolders)
                    {
                        var gh1 = GetEntitiesByTypeForUser(EntityType.Camera, e.EntityID, session);
                        e.SubEntities.AddRange(gh1);
                        var gh2 = GetEntitiesByTypeForUser(EntityType.Layer, e.EntityID, session);
                        e.SubEntities.AddRange(gh2);
                        var gh3 = GetEntitiesByTypeForUser(EntityType.WebPage, e.EntityID, session);
                        e.SubEntities.AddRange(gh3);
                        var gh4 = GetEntitiesByTypeForUser(EntityType.Map, e.EntityID, session);
                        e.SubEntities.AddRange(gh4);
                        e.SubEntities.Sort((a, b) => a.LogicalIndex - b.LogicalIndex);
                    }
                    foreach (var e in treeFolders)
                    {
                        var gh1 = GetEntitiesByTypeForUser(EntityType.Camera, e.EntityID, session);
                        e.SubEntities.AddRange(gh1);
                        var gh2 = GetEntitiesByTypeForUser(EntityType.Layer, e.EntityID, session);
                        e.SubEntities.AddRange(gh2);
                        var gh3 = GetEntitiesByTypeForUser(EntityType.WebPage, e.EntityID, session);
                        e.SubEntities.AddRange(gh3);
                        var gh4 = GetEntitiesByTypeForUser(EntityType.Map, e.EntityID, session);
                        e.SubEntities.AddRange(gh4);
                        e.SubEntities.Sort((a, b) => a.LogicalIndex - b.LogicalIndex);
                    }

                    var treeFoldersToBeRemoved = new List<long>();
                    // Nests every folder under its parent inside treeFolders, so the emptiness
                    // check below sees the full subtree. For example, if A holds B and only B has
                    // a camera, A still counts as non-empty.
                    foreach (var treeBranchFolder in treeFolders)
                    {
                        foreach (var folder in treeFolders)
                        {
                            if (folder.LogicalParentID == treeBranchFolder.EntityID)
                            {
                                treeBranchFolder.SubEntities.Add(folder);
                            }
                        }
                    }

                    // Marks folders whose entire nested subtree contains no camera, layer, web
                    // page or map. HasNoValidChildren follows the nesting built just above.
                    foreach (var folder in treeFolders)
                    {
                        if (HasNoValidChildren(folder))
                        {
                            treeFoldersToBeRemoved.Add(folder.EntityID);
                        }
                    }

                    // first put folders fodler into main folder
                    foreach (var fl in branchFolders)
                    {
                        // Nests child folders into their parent in branchFolders, skipping
                        // children already marked as empty. Each nested child is then marked as
                        // well, so it is taken out of the top-level list and appears only once,
                        // inside its parent.
                        foreach (var ff in branchFolders)
                        {
                            if (ff.LogicalParentID == fl.EntityID && !(treeFoldersToBeRemoved.Contains(ff.EntityID)))
                            {
                                fl.SubEntities.Add(ff);
                                treeFoldersToBeRemoved.Add(ff.EntityID);
                            }
                        }
                    }

                    if (branchFolders.Count > 0)
                    {
                        branchFolders.RemoveAll(p => treeFoldersToBeRemoved.Contains(p.EntityID));
                        branchFolders.RemoveAll(HasNoValidChildren);

                        branchFolders.Sort((a, b) => a.LogicalIndex - b.LogicalIndex);
                        // put fodlers folder into root
                        root_gh.SubEntities.AddRange(branchFolders.FindAll(p => p.LogicalParentID == root_gh.EntityID));
                        // Folders whose parent is the root are attached to it and removed here.
                        // What remains can only be placed under a tree branch further down.
                        branchFolders.RemoveAll(p => p.LogicalParentID == root_gh.EntityID);

                    }

                    var treeBranchesLevel1 = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.TreeBranch);
                    var treeBranches = new List<GeneralEntityInfo>();

                    foreach (var e in treeBranchesLevel1)
                    {
                        // Entities with ID 0 are skipped.
                        if (e.ID != 0)
                        {
                            treeBranches.Add(new GeneralEntityInfo(e.Name, e.ID, GeneralEntityType.PathBranch, e.Status, e.MediaID, 0, e.LogicalIndex, session.Culture));
                        }
                    }

                    foreach (var e in treeBranches)
                    {

                        var gh1 = GetEntitiesByTypeForUser(EntityType.Camera, e.EntityID, session);
                        e.SubEntities.AddRange(gh1);
                        var gh2 = GetEntitiesByTypeForUser(EntityType.Layer, e.EntityID, session);
                        e.SubEntities.AddRange(gh2);
                        var gh3 = GetEntitiesByTypeForUser(EntityType.WebPage, e.EntityID, session);
                        e.SubEntities.AddRange(gh3);
                        var gh4 = GetEntitiesByTypeForUser(EntityType.Map, e.EntityID, session);
                        e.SubEntities.AddRange(gh4);
                        if (branchFolders.Count > 0)
                        {
                            branchFolders.Sort((a, b) => a.LogicalIndex - b.LogicalIndex);
                            // Moves the remaining folders owned by this branch into it and removes
                            // them from branchFolders, so no folder is placed twice. Folders whose
                            // parent is neither the root nor a branch are never attached.
                            e.SubEntities.AddRange(branchFolders.FindAll(p => p.LogicalParentID == e.EntityID));
                            branchFolders.RemoveAll(p => p.LogicalParentID == e.EntityID);
                        }

                        e.SubEntities.Sort((a, b) => a.LogicalIndex - b.LogicalIndex);
                    }

                    if (treeBranches.Count > 0)
                    {
                        treeBranches.Sort((a, b) => a.LogicalIndex - b.LogicalIndex);
                        // Drops branches whose whole subtree, including attached folders, holds no
                        // valid leaf.
                        treeBranches.RemoveAll(HasNoValidChildren);

                        root_gh.SubEntities.AddRange(treeBranches.FindAll(p => p.LogicalParentID == root_gh.EntityID));

                    }

                    // Final ordering of the root's mixed children: its leaves, folders and
                    // branches together by LogicalIndex.
                    root_gh.SubEntities.Sort((a, b) => a.LogicalIndex - b.LogicalIndex);
                    entityReturn.SetError(ErrorCode.OKAY, session.Culture);
                    Log.Info("Request_Entity_Tree", " Sent entity tree to session with session ID: " + session.SessionID);
                }

            }
            catch (Exception e)
            {
                Log.Error("Request_Entity_Tree", " Exception occured: " + e.Message);
                entityReturn.SetError(ErrorCode.GENERAL_ERROR);
                // Clearing Entities tells the caller to discard any partly built tree. The error
                // is set without a culture, unlike the success path.
                entityReturn.Entities = null;
                return entityReturn;
            }
            return entityReturn;
        }

        /// <summary>
        /// Inverse of HasValidChildren, in a form that can be passed straight to RemoveAll.
        /// </summary>
        private bool HasNoValidChildren(GeneralEntityInfo generalEntityInfo)
        {
            if (!HasValidChildren(generalEntityInfo))
                return true;
            else
                return false;
        }

        private bool HasValidChildren(GeneralEntityInfo generalEntityInfo)
        {
            // The node itself is part of GetAllChildren, so a leaf node counts as valid by itself.
            // A folder or branch counts only through its descendants.
            return GetAllChildren(generalEntityInfo).Any(IsValidChild);
        }

        /// <summary>
        /// These four types are the leaves that GetEntitiesByTypeForUser can produce. Path nodes
        /// never count as valid.
        /// </summary>
        private static bool IsValidChild(GeneralEntityInfo generalEntityInfo)
        {
            return generalEntityInfo.EntityType == GeneralEntityType.Camera ||
                generalEntityInfo.EntityType == GeneralEntityType.WebPage ||
                generalEntityInfo.EntityType == GeneralEntityType.Map ||
                generalEntityInfo.EntityType == GeneralEntityType.Layer;
        }

        /// <summary>
        /// Flattens the subtree depth first, parent before children, and the starting node is
        /// included.
        /// </summary>
        private static IEnumerable<GeneralEntityInfo> GetAllChildren(GeneralEntityInfo generalEntityInfo)
        {
            List<GeneralEntityInfo> children = new List<GeneralEntityInfo>() { generalEntityInfo };
            generalEntityInfo.SubEntities.ForEach(child => children.AddRange(GetAllChildren(child)));
            return children;
        }

        /// <summary>
        /// Returns the leaves of one type that sit directly under branchID and that this session
        /// may access, sorted by LogicalIndex. Any other type gives an empty list.
        /// </summary>
        private List<GeneralEntityInfo> GetEntitiesByTypeForUser(EntityType type, long branchID, SessionContext context)
        {
            var entGen = new List<GeneralEntityInfo>();
            // Filter entity types because we are only intressted in those.
            if (type != EntityType.Camera && type != EntityType.WebPage && type != EntityType.Map && type != EntityType.Layer)
                return entGen;
            var entities = Installation.EntityAgent.GetLightweightEntitiesByTypeInBranch(type, branchID);
            foreach (LightweightEntity e in entities)
            {
                // The branch query can return deeper entities, so only direct children are kept.
                // Both the entity's own enabled flag and its inherited enabled flag must be set.
                if (e.LogicalParentID == branchID && e.Enabled && e.InheritedEnabled)
                {
                    switch (type)
                    {
                        case EntityType.WebPage:
                            // A failed rights check uses continue, which moves the foreach on to
                            // the next entity, not just out of the switch.
                            if (!GatewayServiceLogic.CheckUserRights(context, e.ID, RightType.View)) continue;
                            var entGenWebPage = new GeneralEntityInfo(e.Name, e.ID, GeneralEntityType.WebPage, e.InheritedStatus, LightweightEntity.GetDefaultMediaID(e.Type, e.MediaID), e.LogicalParentID, e.LogicalIndex, context.Culture);
                            entGen.Add(entGenWebPage);
                            break;
                        case EntityType.Camera:
                            if (!GatewayServiceLogic.CheckUserRights(context, e.ID, RightType.View)) continue;
                            var entGenCam = new GeneralEntityInfo(e.Name, e.ID, GeneralEntityType.Camera, e.InheritedStatus, LightweightEntity.GetDefaultMediaID(e.Type, e.MediaID), e.LogicalParentID, e.LogicalIndex, context.Culture);
                            entGen.Add(entGenCam);
                            break;
                        case EntityType.Map:
                            // Maps also have their actual Type checked, and they need
                            // ViewEntityHidden instead of View.
                            if (e.Type != EntityType.Map || !GatewayServiceLogic.CheckUserRights(context, e.ID, RightType.ViewEntityHidden)) continue;
                            var entGenMap = new GeneralEntityInfo(e.Name, e.ID, GeneralEntityType.Map, e.InheritedStatus, LightweightEntity.GetDefaultMediaID(e.Type, e.MediaID), e.LogicalParentID, e.LogicalIndex, context.Culture);
                            entGen.Add(entGenMap);
                            break;
                        case EntityType.Layer:
                            // Layers require Monitor rights.
                            if (!GatewayServiceLogic.CheckUserRights(context, e.ID, RightType.Monitor)) continue;
                            var entGenLayer = new GeneralEntityInfo(e.Name, e.ID, GeneralEntityType.Layer, e.InheritedStatus, LightweightEntity.GetDefaultMediaID(e.Type, e.MediaID), e.LogicalParentID, e.LogicalIndex, context.Culture);
                            entGen.Add(entGenLayer);
                            break;
                    }
                }
            }
            entGen.Sort((a, b) => a.LogicalIndex - b.LogicalIndex);
            return entGen;
        }
    }
}
