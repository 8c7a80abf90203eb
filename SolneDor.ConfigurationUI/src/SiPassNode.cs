/*
 * Mirrors a hierarchy of SiPass objects as an in-memory tree. Populate asks the shared static
 * COMClient for each object's relatives and builds child nodes recursively, skipping several
 * object types. PopulateTestData builds a fixed synthetic tree without touching the client. Each
 * node records its parent and its depth, and a static Empty node with its one-entry EmptyList
 * stands for "no selection".
 */
using System;
using System.Collections.Generic;
using COMClientAPILib;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    internal class SiPassNode
    {
        protected static COMClient ComClient;

        public static SiPassNode Empty;

        /// <summary>
        /// Runs once before the type is first used, so Empty and EmptyList are ready before any
        /// caller reads them. Empty is a root with no parent and level 0, has ObjectID -1 and an
        /// undefined type, and its name is the localized no-selection text.
        /// </summary>
        static SiPassNode()
        {
            Empty               = new SiPassNode();
            Empty.Parent        = null;
            Empty.Level         = 0;
            Empty.ObjectID      = -1;
            Empty.ObjType       = EObjType.OT_Undefined;
            Empty.Name          = Resource1.SiPass_NoSelection;
            
            // EmptyList holds exactly the Empty node, giving a one-element list when no real tree
            // exists.
            EmptyList = new List<SiPassNode>();
            EmptyList.Add(Empty);
        }

        public static List<SiPassNode> EmptyList;

        #region Interface

        /// The underlying SiPass object
        public IGenericObj GenericObject { get; set; }

        /// The identifier, including ObjType and ObjectID
        public SiPassNodeIdentifier Identifier => new SiPassNodeIdentifier(ObjType, ObjectID);

        /// The type of the SiPass object
        public EObjType ObjType { get; set; }

        /// ID number of the object
        public int ObjectID { get; set; }

        /// Name of the object - prepared for UI use
        public string Name { get; set; }

        /// Level inside the tree. SiPass root has level 0
        public int Level { get; set; }

        /// Reference to parent node, null if root
        public SiPassNode Parent { get; set; }

        /// Children object, may be empty
        public List<SiPassNode> Children { get; set; }

        #endregion

        #region Construction

        /// Constructor
        public SiPassNode()
        {
            Children = new List<SiPassNode>();
        }

        #endregion

        #region Implementation

        /// Checks whether this node holds an object we are not interested in
        private bool SkipUninterestingType(EObjType type)
        {
            // Objects of these five types are left out of the tree. Populate skips them before
            // recursing, so none of their relatives are visited either.
            switch (type)
            {
                case EObjType.OT_Device:
                case EObjType.OT_LogicFilter:
                case EObjType.OT_TraceProfile:
                case EObjType.OT_Trigger:
                case EObjType.OT_UserGroup:
                    return true;

                default:
                    return false;
            }
        }

        #endregion


        /// Populate this node and subnodes recursively
        public bool Populate()
        {
            Array relationObjects;

            try
            {
                // Asks for the relatives of this node's own object, so GenericObject must be set
                // before this is called.
                relationObjects = ComClient.GetRelatives(GenericObject.Type, GenericObject.ID, ERelation.R_Relations, null);
            }
            catch
            {
                // Any exception from the COM call is swallowed and reported only as false, and the
                // recursion below passes that false up to the top.
                return false;
            }

            // A null result means a leaf: nothing is added and the branch counts as a success.
            if (relationObjects == null) return true;

            foreach (IGenericObj obj in relationObjects)
            {
                if (SkipUninterestingType(obj.Type)) continue;

                var childNode = new SiPassNode();
                childNode.Parent = this;
                childNode.Level = Level + 1;
                childNode.GenericObject = obj;
                childNode.ObjectID = obj.ID;
                childNode.ObjType = obj.Type;
                childNode.Name = obj.Name;

                // The child's subtree is built before the child is attached. On failure the whole
                // populate stops and returns false, but children already added in this loop stay
                // in Children, so the tree can be partial.
                if (!childNode.Populate()) return false;

                Children.Add(childNode);
            }
            return true;
        }


        public bool PopulateTestData(ref int id)
        {

            int count = 3;
            // Children per node by depth are one at levels 0 and 1, six at level 2, thirty at
            // level 3 and eighty at level 4. For a root at level 0 this gives 1, 1, 6, 180 and
            // 14400 nodes on levels 1 to 5.
            switch (Level)
            {
                case 0: count = 1; break;
                case 1: count = 1; break;
                case 2: count = 6; break;
                case 3: count = 30; break;
                case 4: count = 80; break;
            }

            // Nodes at level 5 or deeper get no children, which ends the recursion.
            if (Level < 5)
            {

                for (int i=0; i < count; i++)
                {
                    var childNode = new SiPassNode();
                    childNode.Parent = this;
                    childNode.Level = Level + 1;
                    // id is shared by reference across the whole recursion, so IDs are unique and
                    // assigned in depth-first order: a child gets its ID before any of its own
                    // children.
                    childNode.ObjectID = id++;
                    childNode.ObjType = EObjType.OT_Relation;
                    childNode.Name = "Level " + childNode.Level + ", ID " + childNode.ObjectID;
                    Children.Add(childNode);

                    childNode.PopulateTestData(ref id);
                }
            }

            return true;
        }


    }
}
