/*
 * Holds a tree of groups and the branches placed in them as two flat lists. Each group entry names
 * its parent group, and each branch entry names the group it sits in. Lookups by ID scan these
 * lists and return the first match. GetFullGroupPath climbs from a branch's group through its
 * parents. The climb stops at a group whose parent ID equals its own or is 0, or whose parent is
 * absent from GroupEntries.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using SolneDor.Base;
#endregion
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class BranchGroupRelation : HeavyweightEntity
    {
        #region ObjectsAndProperties
        public List<BranchGroupRelationGroupEntry> GroupEntries;
        public List<BranchGroupRelationBranchEntry> BranchEntries;
        #endregion
        
        #region ConstructorsAndDestructor
        /// <summary>
        /// Both lists start empty, so until entries are added every lookup returns null, 0 or an
        /// empty path.
        /// </summary>
        public BranchGroupRelation()
        {
            Type = EntityType.BranchGroupRelation;
            GroupEntries = new List<BranchGroupRelationGroupEntry>();
            BranchEntries = new List<BranchGroupRelationBranchEntry>();
        }

        #endregion

        #region Open Methods
        /// <summary>
        /// Returns the branch's own group first and then each ancestor in order. A null branch, or
        /// a group ID absent from GroupEntries, yields an empty list.
        /// </summary>
        public List<BranchGroupRelationGroupEntry> GetFullGroupPath(BranchGroupRelationBranchEntry branchEntry)
        {
            List<BranchGroupRelationGroupEntry> ret = new List<BranchGroupRelationGroupEntry>();
            BranchGroupRelationGroupEntry groupEntry = null;

            if (branchEntry != null) 
            {
                groupEntry = GroupEntries.Find(
                    delegate(BranchGroupRelationGroupEntry a)
                    {
                        return a.GroupID == branchEntry.GroupID;
                    });
            }

            if (groupEntry != null)
            {
                ret.Add(groupEntry);
                // For example, group 5 with parent 2, and group 2 with parent 2, gives the path
                // [5, 2].
                return GetGroupParentsRecursive(ret);
            }
            
            return ret;
        }

        /// <summary>
        /// Resolves the branch by BranchID. An unknown ID gives null, which the other overload
        /// turns into an empty list.
        /// </summary>
        public List<BranchGroupRelationGroupEntry> GetFullGroupPath(long id)
        {
            BranchGroupRelationBranchEntry b = BranchEntries.Find(
                delegate(BranchGroupRelationBranchEntry a)
                {
                    return a.BranchID == id;
                });

            return GetFullGroupPath(b);
        }

        /// <summary>
        /// Returns 0 when the branch is unknown or its group is not in GroupEntries. For example,
        /// branch 7 in existing group 3 returns 3.
        /// </summary>
        public long GetParentGroupIDForBranch(long branchID)
        {
            long ret = 0;

            BranchGroupRelationBranchEntry branchEntry = GetBranch(branchID);

            if (branchEntry != null && DoesGroupExist(branchEntry.GroupID))
            {
                ret = branchEntry.GroupID;
            }

            return ret;
        }

        /// <summary>
        /// Returns 0 when the group is unknown or its parent ID is not among GroupEntries. A root
        /// whose parent ID equals its own ID returns that same ID.
        /// </summary>
        public long GetParentGroupIDForGroup(long groupID)
        {
            long ret = 0;

            BranchGroupRelationGroupEntry groupEntry = GetGroup(groupID);

            if (groupEntry != null && DoesGroupExist(groupEntry.ParentGroupID))
            {
                ret = groupEntry.ParentGroupID;
            }

            return ret;
        }

        /// <summary>
        /// List.Find returns null when nothing matches, and the first entry when several share an
        /// ID.
        /// </summary>
        public BranchGroupRelationBranchEntry GetBranch(long id)
        {
            return BranchEntries.Find(
                delegate(BranchGroupRelationBranchEntry be)
                {
                    return be.BranchID == id;
                });
        }

        public BranchGroupRelationGroupEntry GetGroup(long id)
        {
            return GroupEntries.Find(
                delegate(BranchGroupRelationGroupEntry be)
                {
                    return be.GroupID == id;
                });
        }

        public bool DoesGroupExist(long groupID)
        {
            BranchGroupRelationGroupEntry groupEntry = GroupEntries.Find(
                delegate(BranchGroupRelationGroupEntry ge)
                {
                    return ge.GroupID == groupID;
                });

            return groupEntry != null;
        }
        #endregion

        #region InternalMethods
        private List<BranchGroupRelationGroupEntry> GetGroupParentsRecursive(List<BranchGroupRelationGroupEntry> groupList)
        {
            // The list's last entry is the highest ancestor found so far. Every caller passes a
            // list holding at least one entry.
            BranchGroupRelationGroupEntry topParent = groupList[groupList.Count - 1];

            if (topParent.GroupID == topParent.ParentGroupID)
            {
                return groupList; // found the root
            }

            if (topParent.ParentGroupID != 0)
            {
                BranchGroupRelationGroupEntry newTopParent = GroupEntries.Find(
                    delegate(BranchGroupRelationGroupEntry pp)
                    {
                        return pp.GroupID == topParent.ParentGroupID;
                    });

                if (newTopParent != null)
                {
                    groupList.Add(newTopParent);
                    // The result is not reassigned, because the same list instance is extended in
                    // place and returned.
                    GetGroupParentsRecursive(groupList);
                }
            }

            return groupList;
        }

        #endregion
    } //class

    /// <summary>
    /// Lets both entry types expose a shared Index value.
    /// </summary>
    public interface BranchGroupRelationSortable
    {
        long Index { get; set; }
    }

    public class BranchGroupRelationBranchEntry : BranchGroupRelationSortable
    {
        public long BranchID { get; set; }
        public long GroupID { get; set; }
        public long Index { get; set; }

        public BranchGroupRelationBranchEntry()
        {
            BranchID = -1;
            GroupID = -1;
            Index = 0;
        }
    }

    public class BranchGroupRelationGroupEntry : BranchGroupRelationSortable
    {
        public long GroupID { get; set; }
        public long ParentGroupID { get; set; }
        public long Index { get; set; }
        public string Name { get; set; }

        public BranchGroupRelationGroupEntry()
        {
            GroupID = -1;
            ParentGroupID = -1;
            Index = 0;
            Name = string.Empty;
        }
    }

} //namespace
