/*
 * Shows a configuration hierarchy in a Telerik tree and lets the user add, edit, delete and step
 * between its nodes. The constructor only stores the global parameters, camera maps and connection
 * strings and prepares a database connection manager; init() must run afterwards to build the
 * controls, translate them, open a connection and, for the LogicalView task, create a
 * LogicalViewLogic that fills the tree and draws the selected node's details into splitPanel5. The
 * field currentEditingMode is shared by the tree events, the picture buttons and the logic's
 * EditMode event to track whether an unsaved new node or pending edits exist. Apply and Delete
 * write through the logic object, refill the tree, reapply the saved expansion state and reselect
 * a node by full path or id, then raise LogicalViewChanged.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using Telerik.WinControls.UI;
using Languages = LanguageSupport.Languages;

namespace ConfigView
{
    public partial class ConfigViewControl : UserControl
    {
        #region Enums

        /// <summary>
        /// init builds a logic object only for LogicalView (which NVR also names); any other value
        /// leaves configurationLogic unset.
        /// </summary>
        public enum ConfigurationTaskType
        {
            // The client names the logical-view task NVR, and Configuration is its "none yet".
            Configuration = 0,
            LogicalView = 1,
            NVR = LogicalView
        }

        /// <summary>
        /// Delete is declared, but no code in this class assigns it.
        /// </summary>
        enum EditingMode
        {
            None = 0,
            New = 1,
            Update = 2,
            Delete = 3
        }

        #endregion //Enums

        #region Properties

        /// <summary>
        /// Static, so it is shared by every instance and replaced by each call to init.
        /// </summary>
        static public Languages myTranslator = null;
        /// <summary>
        /// Set from globalParams["userid"] by init for LogicalView and read by GetUserSOC; it stays
        /// 0 until then.
        /// </summary>
        static public int userID;
        static public string providerName;

        /// <summary>
        /// Raised only after a successful insert, update or delete, so the host can reload its own
        /// view of the data.
        /// </summary>
        public event EventHandler LogicalViewChanged;

        #endregion // Properties

        /// <summary>
        /// New while an unsaved child node is in the tree, Update once the logic reports an edit,
        /// None otherwise.
        /// </summary>
        private EditingMode currentEditingMode = EditingMode.None;

        private ConfigurationTaskType configType;      
        /// <summary>
        /// Null until init creates it for LogicalView; nearly every handler below calls into it.
        /// </summary>
        private IConfigurationLogic configurationLogic;        
        /// <summary>
        /// Keys read here: checkdbinterval and thirdpartyip are optional; dbsfolder, oem,
        /// databasetype, accesscontroldirpath, language, userid and companyname are looked up
        /// directly, so a missing one throws.
        /// </summary>
        public Dictionary<string, string> globalParams;

        private string myConnectionString;
        private string mySecondaryConnectionString;
        private ConfigurationTaskType ConfType;

        /// <summary>
        /// Parent id for Insert; AddOnSelectedNode sets it from the selected row's id, the Update
        /// branch of ApplyNode from the row's pid.
        /// </summary>
        private short pid;
        /// <summary>
        /// Id of the node last shown; passed to Display, Update and Cancel.
        /// </summary>
        private short currentID;

        /// <summary>
        /// Expanded state keyed by node id. Refilling the tree builds new nodes, so UpdateExpand
        /// reapplies these values afterwards.
        /// </summary>
        private Dictionary<int, bool> NodeExpandedStatus = new Dictionary<int, bool>();
        /// <summary>
        /// Node being left after the user agreed to drop changes; set in SelectedNodeChanging and
        /// consumed in SelectedNodeChanged.
        /// </summary>
        private RadTreeNode prevNode = null;

        Database.DBConnectionManager myDBManager;
        Database.DB DBConnection;

        /// <summary>
        /// Same colour as the designer's tree BackColor; init also applies it to the
        /// TreeViewElement.
        /// </summary>
        Color TreeViewBackgroundColor = System.Drawing.Color.FromArgb(227, 239, 253);

        /// <summary>
        /// Both camera maps are handed unchanged to LogicalViewLogic.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> myCameraNames = null;
        Dictionary<string, string> myCamerasNVR = null;

        #region Ctor's
        /// <summary>
        /// Sets nothing, so globalParams stays null and init's first lookup throws; init then shows
        /// the message and returns false.
        /// </summary>
        public ConfigViewControl()
        {
        }


        /// <summary>
        /// Prepares state only; the controls are not created until init runs.
        /// </summary>
        public ConfigViewControl(ConfigurationTaskType myType, Dictionary<string, string> myGlobalParams, Dictionary<string, Dictionary<string, string>> cameraNames,
                                Dictionary<string, string> camerasNVR, string connectionString, string secondaryConnectionString)
        {
            globalParams = myGlobalParams;

            myConnectionString = connectionString;

            // Uses the DB default interval when checkdbinterval is absent.
            int checkDBInterval = (globalParams.ContainsKey("checkdbinterval") ? Convert.ToInt32(globalParams["checkdbinterval"]) : Database.DB.CheckDBIntervalDefault);

            myDBManager = new Database.DBConnectionManager(checkDBInterval);

            // A pinger is set only when a thirdpartyip entry exists.
            if (globalParams.ContainsKey("thirdpartyip"))
            {
                myDBManager.SetPinger(globalParams["thirdpartyip"]);
            }
            
            string DBTemplatesPath = globalParams["dbsfolder"];
            myDBManager.Init(DBTemplatesPath,globalParams["oem"].ToString());
            myDBManager.connectionString = connectionString;
            myDBManager.secondaryconnectionString = secondaryConnectionString;

            // A value of 1 selects MSAccess; any other number, for example 2, selects SQLServer.
            Int16 databaseType = Convert.ToInt16(globalParams["databasetype"]);
            myDBManager.databaseType = databaseType == 1 ? Database.DatabaseType.MSAccess : Database.DatabaseType.SQLServer;

            mySecondaryConnectionString = secondaryConnectionString;
            // init copies this into configType and switches on it.
            ConfType = myType;

            myCameraNames = cameraNames;
            myCamerasNVR = camerasNVR;

        }
        #endregion

        /// <summary>
        /// Only builds the query text from the static userID; it does not run it.
        /// </summary>
        static public string GetUserSOC()
        {
            string _SOC_query = "select SOC_ID from USERSOC where mode=1 and USER_ID = " + userID;

            return _SOC_query;

        }

        #region public methods

        /// <summary>
        /// The int must match a DatabaseSwitchType value, because it is cast straight to that enum.
        /// </summary>
        public void DatabaseStatusChanged(int status)
        {
            Database.DB.log.Debug("DatabaseStatusChanged:: status is :" + status);

            myDBManager.SwitchDatabase((Database.DBConnectionManager.DatabaseSwitchType)status);
        }


        /// <summary>
        /// Returns true only when the LogicalView logic filled the tree; other task types return
        /// false, and any exception is shown and also gives false.
        /// </summary>
        public bool init()
        {
            bool success = false;

            try
            {
                // The translator must exist before TranslateForm and SetToolTip run below.
                myTranslator = new Languages(globalParams["accesscontroldirpath"].ToString(), globalParams["language"].ToString());
                myTranslator.Init();

                // Controls are created here rather than in the constructor, so no control field is
                // usable before init.
                InitializeComponent();
                this.radTreeView1.TreeViewElement.BackColor = TreeViewBackgroundColor;

                myTranslator.TranslateForm(this);
                myTranslator.SetToolTip(this, pictAdd);
                myTranslator.SetToolTip(this, pictApply);
                myTranslator.SetToolTip(this, pictCancel);
                myTranslator.SetToolTip(this, pictDelete);
                myTranslator.SetToolTip(this, pictDelete);
                myTranslator.SetToolTip(this, pictPrevNode);
                myTranslator.SetToolTip(this, pictNextNode);

                configType = ConfType; 
                // One connection is fetched here and shared with the logic object for the life of
                // the control.
                DBConnection = myDBManager.DBGetNewConnection();

                switch ((ConfigurationTaskType)ConfType)
                {
                    case ConfigurationTaskType.LogicalView:
                        {
                            userID = Convert.ToInt32(globalParams["userid"]);
                            providerName = globalParams["companyname"];
                            
                            // splitPanel5 is passed as the area where the logic renders the
                            // selected entity's fields.
                            configurationLogic = new LogicalViewLogic(
                                                                        DBConnection,
                                                                        splitPanel5,
                                                                        myCameraNames,
                                                                        myCamerasNVR
                                                                    );
                            // The logic raises EditMode when the user starts changing a displayed
                            // node.
                            configurationLogic.EditMode += new EventHandler(configurationLogic_EditMode);
                            success = configurationLogic.FillTree(radTreeView1);
                            break;
                        }
                }
                radTreeView1.ExpandAll();
                if (radTreeView1.Nodes.Count > 0)
                    radTreeView1.Nodes[0].Selected = true;
                // Forces None after the first selection, whatever the selection handlers set.
                currentEditingMode = EditingMode.None;

            }
            catch (Exception ex)
            {
                success = false;
                MessageBox.Show(this.Name + "::ConfigViewControl::" + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Only moves None to Update, so an unsaved New node keeps its New state.
        /// </summary>
        void configurationLogic_EditMode(object sender, EventArgs e)
        {
            if (currentEditingMode == EditingMode.None)
            {
                currentEditingMode = EditingMode.Update;
            }
        }


        /// <summary>
        /// radSplitContainer1 is docked Bottom, so it is placed by hand under radPanel1; for
        /// example a 585-pixel container with a 67-pixel panel leaves it 518 pixels high.
        /// </summary>
        private void ConfigViewControl_Resize(object sender, EventArgs e)
        {
            radSplitContainer1.Top = radPanel1.Height; 
            radSplitContainer1.Left = 0;
            radSplitContainer1.Width = this.Width;
            radSplitContainer1.Height = radSplitContainer2.Height - radPanel1.Height;
        }

        #endregion

        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddOnSelectedNode();
        }

        /// <summary>
        /// Refuses while a New or Update edit is pending. Otherwise it asks the logic whether the
        /// selected entity type may have a child, appends a blank node, selects it, enters New and
        /// lets the logic fill it. Add and Delete stay disabled until Apply succeeds or a selection
        /// change re-enables them.
        /// </summary>
        private void AddOnSelectedNode()
        {
            try
            {
                // The selected node must be bound to a DataRowView; with no selection this throws
                // and the outer catch shows the message.
                DataRowView drv = radTreeView1.SelectedNode.DataBoundItem as System.Data.DataRowView;
                // Stored as the parent id that ApplyNode later passes to Insert.
                pid = Convert.ToInt16(drv.Row["id"]);
                short entityType = Convert.ToInt16(drv.Row["EntityType"]);
                
                if (currentEditingMode != EditingMode.Update && currentEditingMode != EditingMode.New)
                {
                    
                    if (configurationLogic.CanCreateNode(pid,entityType))
                    {
                        pictAdd.Enabled = false;
                        pictDelete.Enabled = false;

                        RadTreeNode newNode;

                        RadTreeNodeCollection tnc;
                        bool newNodeValid = true;

                        newNode = new RadTreeNode();

                        // Reading Nodes is probed first; an exception marks the add as invalid.
                        try
                        {
                            tnc = radTreeView1.SelectedNode.Nodes;
                        }
                        catch (Exception)
                        {
                            newNodeValid = false;
                        }

                        if (newNodeValid)
                        {
                            tnc = radTreeView1.SelectedNode.Nodes;
                            tnc.Add(newNode);
                            newNode.Selected = true;
                            currentEditingMode = EditingMode.New;

                            radTreeView1.Refresh();
                            // The logic initialises the entity that belongs to the new node.
                            configurationLogic.AddEntity(newNode);
                        }
                        else
                        {
                            MessageBox.Show("You must select a node before adding a new one");
                        }
                    }
                    else
                    {
                        MessageBox.Show(myTranslator.GetString("NoChildForEntity"));
                    }
                }
                else
                {
                    MessageBox.Show(myTranslator.GetString(this, "SaveBeforeNew"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this.Name + "::AddOnSelectedNode::" + ex.Message);
            }
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            ApplyNode();
        }

        /// <summary>
        /// New inserts under pid and Update saves currentID under the row's pid. On failure the
        /// NoDBConnection message is shown and the mode is kept, so the user can retry. On success
        /// the tree is resynchronised and Add and Delete are enabled again.
        /// </summary>
        private void ApplyNode()
        {
            int id = 0;
            bool success = false;

            switch (currentEditingMode)
            {
                case EditingMode.New:
                  
                    success = configurationLogic.Insert(pid);

                    if (success == false)
                    {
                        MessageBox.Show(myTranslator.GetString("NoDBConnection"));
                    }
                    else if (LogicalViewChanged != null)
                    {
                        if (success)
                            LogicalViewChanged(this, new EventArgs());
                    }
                    break;
                case EditingMode.Update:
                    // The row's id is kept so the node can be found again after the update.
                    DataRowView drv = radTreeView1.SelectedNode.DataBoundItem as System.Data.DataRowView;
                    pid = Convert.ToInt16(drv.Row["pid"]);
                    id = Convert.ToInt16(drv.Row["id"]);

                    // result is preset to Yes, so Update is the branch that runs.
                    DialogResult result = DialogResult.Yes;
                    
                    if (result == DialogResult.Yes)
                    {
                        success = configurationLogic.Update(currentID, pid);

                        if (success)
                        {
                            if (LogicalViewChanged != null)
                            {
                                LogicalViewChanged(this, new EventArgs());
                            }
                        }
                        else
                        {
                            MessageBox.Show(myTranslator.GetString("NoDBConnection"));
                        }
                    }
                    else
                    {
                        configurationLogic.Cancel(currentID);
                    }
                    break;
            }
            if (success)
            {
                // The path is read before FillTree replaces the nodes, so it can be used to find
                // the equivalent node afterwards.
                string prevPath = radTreeView1.SelectedNode.FullPath;

                if (currentEditingMode == EditingMode.New)
                {
                    // Set to None before refilling so that selection changes during refill and
                    // reselection do not meet the lose-changes prompt.
                    currentEditingMode = EditingMode.None;
                    configurationLogic.FillTree(radTreeView1);
                    UpdateExpand();
                    FindandSelectRecursive(radTreeView1.Nodes[0], prevPath);
                }
                // The tree is not refilled here; the node whose first row column, read as int,
                // equals id is selected again.
                if (currentEditingMode == EditingMode.Update)
                {
                    UpdateExpand();
                    Predicate<RadTreeNode> match = node =>
                    {
                        DataRowView nodeHelper = (System.Data.DataRowView)node.DataBoundItem;
                        System.Data.DataRow row = nodeHelper.Row;
                        if ((int)row.ItemArray[0] != id)
                        {
                            return false;
                        }
                        return true;
                    };
                    var list = radTreeView1.FindNodes(match);
                    list[0].Selected = true;
                }
                currentEditingMode = EditingMode.None;
                pictDelete.Enabled = true;
                pictAdd.Enabled = true;
            }
        }

        
        /// <summary>
        /// Depth-first search from treeNode that selects every node whose FullPath equals NodePath.
        /// It keeps searching after a match, so with duplicate paths more than one node is selected
        /// in turn.
        /// </summary>
        private void FindandSelectRecursive(RadTreeNode treeNode, string NodePath)
        {
            if (treeNode.FullPath == NodePath)
            {
                treeNode.Selected = true;
                return;
            }
            foreach (RadTreeNode subNode in treeNode.Nodes)
            {
                if (subNode.FullPath == NodePath)
                {
                    subNode.Selected = true;
                }

                FindandSelectRecursive(subNode, NodePath);
            }
        }
               
    /// <summary>
    /// Walks the tree from the first root with an explicit stack and sets each node's Expanded from
    /// NodeExpandedStatus. It only descends into nodes whose id has a stored entry, and it skips
    /// nodes with a null id together with their children, so those subtrees keep the state FillTree
    /// gave them.
    /// </summary>
    private void UpdateExpand()
    {
        try
        {
            Stack<RadTreeNode> nodeStack = new Stack<RadTreeNode>();
            nodeStack.Push(radTreeView1.Nodes[0]);
            while (nodeStack.Count > 0)
            {
                RadTreeNode tempNode = nodeStack.Pop();
                // A null entry ends the whole walk, not just this branch.
                if (tempNode == null)
                {
                    break;
                }
                DataRowView drv = tempNode.DataBoundItem as System.Data.DataRowView;
                if (!Convert.IsDBNull(drv.Row["id"]))
                {
                    short tempVal = Convert.ToInt16(drv.Row["id"]);
                    if (NodeExpandedStatus.ContainsKey(tempVal))
                    {
                        tempNode.Expanded = NodeExpandedStatus[tempVal];
                        foreach (RadTreeNode childNode in tempNode.Nodes)
                        {
                            nodeStack.Push(childNode);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(this.Name + "::UpdateExpand::" +ex.Message);
        }
    }
    /// <summary>
    /// First settles the node being left: outside New it redisplays that node's stored data to drop
    /// edits; in New it removes the unsaved placeholder. Then it shows the new selection. A saved
    /// row sets None and displays by id; a row with a null id is an unsaved node, so it sets New
    /// and displays with id 0.
    /// </summary>
    private void radTreeView1_SelectedNodeChanged(object sender, RadTreeViewEventArgs e)
    {
        DataRowView drv = radTreeView1.SelectedNode.DataBoundItem as System.Data.DataRowView;
        try
        {
            if (currentEditingMode != EditingMode.New)
            {
                if (prevNode != null)
                {
                    // If the redisplay fails, it returns early and keeps prevNode and the current
                    // mode.
                    if (!configurationLogic.Display(currentID, prevNode))
                    {
                        MessageBox.Show(myTranslator.GetString("NoDBConnection"));
                        return;
                    }
                    prevNode = null;
                    currentEditingMode = EditingMode.None;
                }
            }
            else
            {
                if (prevNode != null)
                {
                    prevNode.Remove();
                    prevNode = null;
                    currentEditingMode = EditingMode.None;
                }
            }
            if (!Convert.IsDBNull(drv.Row["id"]))
            {
                currentID = Convert.ToInt16(drv.Row["id"]);
                currentEditingMode = EditingMode.None;
                // Display is called only after currentID is updated, so later Apply, Cancel and
                // leave-redisplay calls use this node's id.
                if (!configurationLogic.Display(currentID, radTreeView1.SelectedNode))
                {
                    MessageBox.Show(myTranslator.GetString("NoDBConnection"));
                }
                txtNodeName.Text = radTreeView1.SelectedNode.Name;
            }
            else
            {
                currentEditingMode = EditingMode.New;
                if (!configurationLogic.Display((Int16)0, radTreeView1.SelectedNode))
                {
                    MessageBox.Show(myTranslator.GetString("NoDBConnection"));
                }
            }
        }

        catch (Exception ex)
        {
            MessageBox.Show("ConfigViewControl::radTreeView1_SelectedNodeChanged::" + ex.Message);
        }
        // Add and Delete stay disabled while an unsaved node is selected.
        if (currentEditingMode != EditingMode.New)
        {
            pictDelete.Enabled = true;
            pictAdd.Enabled = true;
        }
    }

    private void button4_Click(object sender, EventArgs e)
    {
        DeleteSelectedNode();
    }

    /// <summary>
    /// A row with pid 0 counts as the root and is refused. After confirmation it records the path
    /// of the previous sibling, or the parent if there is none, deletes through the logic, refills
    /// the tree, restores expansion, reselects that path and raises LogicalViewChanged.
    /// </summary>
    private void DeleteSelectedNode()
    {
        DataRowView drv = radTreeView1.SelectedNode.DataBoundItem as System.Data.DataRowView;
        if (Convert.ToInt16(drv.Row["pid"]) != 0)
        {
            DialogResult result = MessageBox.Show(myTranslator.GetString(this, "DeleteNode"), "", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                Int16 currentid = Convert.ToInt16(drv.Row["id"]);

                RadTreeNode selectedNode = radTreeView1.SelectedNode.PrevSiblingNode;

                if (selectedNode == null)
                {
                    selectedNode = radTreeView1.SelectedNode.Parent;
                }

                // Read before the refill, because FillTree replaces the node objects.
                string nodePath = selectedNode.FullPath;

                configurationLogic.Delete(currentid);
                configurationLogic.FillTree(radTreeView1);
                UpdateExpand();
                FindandSelectRecursive(radTreeView1.Nodes[0], nodePath);
                if (LogicalViewChanged != null)
                {
                    LogicalViewChanged(this, new EventArgs());
                }
            }
        }
        else
        {
            // This literal is passed as the lookup key for the translated text.
            MessageBox.Show(myTranslator.GetString("Can not delete root node"));
        }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        CancelNode();
    }

    /// <summary>
    /// In Update it redisplays the stored data for currentID, discarding edits, and returns to
    /// None. In New it selects the parent and leaves the mode as New, so that the selection
    /// handlers treat the child as an unsaved placeholder and remove it.
    /// </summary>
    private void CancelNode()
    {
        if (currentEditingMode == EditingMode.Update)
        {
            if (!configurationLogic.Display(currentID))
            {
                MessageBox.Show(myTranslator.GetString("NoDBConnection"));
                return;
            }
        }
        else if (currentEditingMode == EditingMode.New)
        {
            RadTreeNode tn = radTreeView1.SelectedNode.Parent;
            tn.Selected = true;
        }
        
        if(currentEditingMode != EditingMode.New)
        {
            currentEditingMode = EditingMode.None;
        }
    }

    /// <summary>
    /// Records the new state by id so UpdateExpand can restore it; unsaved nodes with a null id are
    /// not recorded.
    /// </summary>
    private void radTreeView1_NodeExpandedChanged(object sender, RadTreeViewEventArgs e)
    {
        RadTreeNode node = e.Node;
        DataRowView drv = node.DataBoundItem as System.Data.DataRowView;

        short nodeID = 0;
        if (!Convert.IsDBNull(drv.Row["id"]))
        {
            nodeID = Convert.ToInt16(drv.Row["id"]);
            NodeExpandedStatus[nodeID] = node.Expanded;
        }
    }

    /// <summary>
    /// With edits pending, No cancels the selection change. Yes tells the logic the edit was left
    /// and stores the current node in prevNode for SelectedNodeChanged.
    /// </summary>
    private void radTreeView1_SelectedNodeChanging(object sender, RadTreeViewCancelEventArgs e)
    {
        if (currentEditingMode != EditingMode.None)
        {
            DialogResult mb = MessageBox.Show(myTranslator.GetString("Loose Changes"), myTranslator.GetString("Attention"), MessageBoxButtons.YesNo);
            if (mb == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
            else
            {
                if (currentEditingMode == EditingMode.New || currentEditingMode == EditingMode.Update)
                {
                    configurationLogic.Exited();
                    prevNode = radTreeView1.SelectedNode;
                    e.Cancel = false;
                }
            }

        }
    }

    /// <summary>
    /// Steps to the next visible node and does nothing at the last one.
    /// </summary>
    private void btnNextNode_Click(object sender, EventArgs e)
    {
        if (radTreeView1.SelectedNode.NextVisibleNode != null)
        {
            radTreeView1.SelectedNode = radTreeView1.SelectedNode.NextVisibleNode;
        }
    }

    private void btnPrevNode_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Sets each node's icon from the logic by EntityType. Detached rows and rows with a null
    /// EntityType keep their current image.
    /// </summary>
    private void radTreeView1_NodeFormatting(object sender, TreeNodeFormattingEventArgs e)
    {
        DataRowView drv = e.Node.DataBoundItem as System.Data.DataRowView;

        try
        {
            if ((drv.Row.RowState != DataRowState.Detached) && (!Convert.IsDBNull(drv.Row["EntityType"])))
            {
                short entityType = Convert.ToInt16(drv.Row["EntityType"]);
                e.NodeElement.ImageElement.Image = configurationLogic.GetEntityImage(entityType);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("ConfigViewControl:: radTreeView1_NodeFormatting:: " + ex.Message);
        }
    }

    private void radTreeView1_NodeRemoved(object sender, RadTreeViewEventArgs e)
    {
    }

    /// <summary>
    /// Removes the default Delete, Edit and New entries and relabels ExpandCollapse. For a saved
    /// node it then adds a Delete entry unless its entity type is 0, and an Add entry when the
    /// logic allows a child.
    /// </summary>
    private void radTreeView1_ContextMenuOpening(object sender, TreeViewContextMenuOpeningEventArgs e)
    {
        try
        {
            DataRowView drv = (System.Data.DataRowView)e.Node.DataBoundItem;
            System.Data.DataRow row = drv.Row;

            // The loop runs backwards so removing an item does not shift the indices still to be
            // visited.
            for (int ind = e.Menu.Items.Count - 1; ind >= 0; ind--)
            {
                if (e.Menu.Items[ind].Name == "Delete" || e.Menu.Items[ind].Name == "Edit" || e.Menu.Items[ind].Name == "New")
                {
                    e.Menu.Items.Remove(e.Menu.Items[ind]);
                    continue;
                }
                if (e.Menu.Items[ind].Name == "ExpandCollapse")
                {
                    // The label follows the selected node's state, not that of e.Node.
                    if (e.TreeView.SelectedNode.Expanded)
                    {
                        ((e.Menu.Items[ind])).Text = myTranslator.GetString(this, "Collapse");
                    }
                    else
                    { ((e.Menu.Items[ind])).Text = myTranslator.GetString(this, "Expand"); }
                }
            }
            if (!Convert.IsDBNull(row["id"]))
            {
                short nodeId = Convert.ToInt16(row["id"]);
                short entityType = Convert.ToInt16(row["EntityType"]);
                if (entityType != 0)
                {
                    RadMenuItem mi_delete = new RadMenuItem(myTranslator.GetString(this, "pictDelete"));
                    e.Menu.Items.Add(mi_delete);
                    mi_delete.Click += new EventHandler(miDelete_Click);
                }

                if (configurationLogic.CanCreateNode(nodeId, entityType))
                {
                    RadMenuItem mi_add = new RadMenuItem(myTranslator.GetString(this, "pictAdd"));
                    e.Menu.Items.Add(mi_add);
                    mi_add.Click += new EventHandler(miAdd_Click);
                }
            }
        }
        catch (Exception tvex)
        {
            MessageBox.Show(this.Name + "::radTreeView1_ContextMenuOpening::" + tvex.Message);
        }
    }

    /// <summary>
    /// Acts on the selected node, which may differ from the node that was right-clicked.
    /// </summary>
    private void miAdd_Click(object sender, EventArgs e)
    {
        AddOnSelectedNode();
    }

    private void miDelete_Click(object sender, EventArgs e)
    {
        DeleteSelectedNode();
    }

    /// <summary>
    /// Steps to the previous visible node and does nothing at the first one.
    /// </summary>
    private void pictPrevNode_Click(object sender, EventArgs e)
    {
        if (radTreeView1.SelectedNode.PrevVisibleNode != null)
        {
            radTreeView1.SelectedNode = radTreeView1.SelectedNode.PrevVisibleNode;
        }
    }

    /// <summary>
    /// Green while pressed and blue on release; Refresh repaints at once so the change shows during
    /// the click.
    /// </summary>
    private void pictPrevNode_MouseDown(object sender, MouseEventArgs e)
    {
        pictPrevNode.Image = Properties.Resources.up_green_button;
        this.Refresh();
    }

    private void pictPrevNode_MouseUp(object sender, MouseEventArgs e)
    {
        pictPrevNode.Image = Properties.Resources.up_blue_button;
        this.Refresh();
    }

    private void pictNextNode_Click(object sender, EventArgs e)
    {
        if (radTreeView1.SelectedNode.NextVisibleNode != null)
        {
            radTreeView1.SelectedNode = radTreeView1.SelectedNode.NextVisibleNode;
        }
    }

    private void pictNextNode_MouseUp(object sender, MouseEventArgs e)
    {
        pictNextNode.Image = Properties.Resources.down_blue_button;
        this.Refresh();
    }

    private void pictNextNode_MouseDown(object sender, MouseEventArgs e)
    {
        pictNextNode.Image = Properties.Resources.down_green_button;
        this.Refresh();
    }

    private void pictAdd_Click(object sender, EventArgs e)
    {
        AddOnSelectedNode();
    }

    private void pictAdd_MouseUp(object sender, MouseEventArgs e)
    {
        pictAdd.Image = Properties.Resources.add_blue_button;
        this.Refresh();
    }

    private void pictAdd_MouseDown(object sender, MouseEventArgs e)
    {
        pictAdd.Image = Properties.Resources.add_green_button;
        this.Refresh();
    }

    private void pictDelete_Click(object sender, EventArgs e)
    {
        DeleteSelectedNode();
    }

    private void pictDelete_MouseDown(object sender, MouseEventArgs e)
    {
        pictDelete.Image = Properties.Resources.delete_green_button;
        this.Refresh();
    }

    private void pictDelete_MouseUp(object sender, MouseEventArgs e)
    {
        pictDelete.Image = Properties.Resources.delete_blue_button;
        this.Refresh();
    }

    private void pictCancel_Click(object sender, EventArgs e)
    {
        CancelNode();
    }

    private void pictApply_Click(object sender, EventArgs e)
    {
        ApplyNode();
    }

    /// <summary>
    /// The Apply and Cancel images are swapped without an explicit Refresh.
    /// </summary>
    private void pictApply_MouseDown(object sender, MouseEventArgs e)
    {
        pictApply.Image = Properties.Resources.save_green_button;
    }

    private void pictApply_MouseUp(object sender, MouseEventArgs e)
    {
        pictApply.Image = Properties.Resources.save_blue_button;
    }

    private void pictCancel_MouseDown(object sender, MouseEventArgs e)
    {
        pictCancel.Image = Properties.Resources.cancel_green_button;
    }

    private void pictCancel_MouseUp(object sender, MouseEventArgs e)
    {
        pictCancel.Image = Properties.Resources.cancel_blue_button;
    }
    #region Functional Methods

    /// <summary>
    /// When called from another thread it posts itself to the UI thread with BeginInvoke; the call
    /// made on the UI thread takes no further action.
    /// </summary>
    public void RefreshTree()
    {
        if (radTreeView1.InvokeRequired)
        {
            this.BeginInvoke(new RefreshTreeDelegate(RefreshTree));
        }
    }

    #endregion //Functional Methods

    #region Delegates

    /// <summary>
    /// Matches RefreshTree's signature so it can be passed to BeginInvoke.
    /// </summary>
    delegate void RefreshTreeDelegate();

    #endregion //Delegates
    }
}
