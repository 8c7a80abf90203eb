/*
 * Backs a tree-based configuration screen for the LogicalView table, whose rows link to their
 * parent through pid. FillTree loads the rows visible to the user's SOC list into a RadTreeView,
 * and Display, Insert, Update and Delete move single records between the database and a
 * LogicalViewFields control placed on the given panel. Insert and Update check parent and child
 * entity types against the parent row, then write the row. When a camera sits under a reader or
 * input, they copy a child row's id into that reader's or input's CameraID. Edit mode raised by
 * the fields control or by AddEntity reaches listeners through the EditMode event, and Display
 * sets the mode back to Display.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Database;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Telerik.WinControls.UI;


namespace ConfigView
{
    public class LogicalViewLogic: IConfigurationLogic
    {
        /// <summary>
        /// Working connection for every query. ConnectToDB closes it and replaces it with
        /// SourceConnection, so both refer to the object passed to the constructor.
        /// </summary>
        private DB _DBConnection= null;
        private DB SourceConnection;
        /// <summary>
        /// DataSet filled by FillTree and bound to the tree. UpdateTree reads it again, so it is
        /// null until FillTree has run.
        /// </summary>
        private DataSet reader =null;

        private enum RecordEditMode
        {
            Display = 1,
             Edit =2
        }
        public enum EntityType
        {
            Unknown=-1,
            Root=0,
            Area=1,
            Reader=2,
            Access=Reader, // the client's name for a reader, the source of access events
            Camera=3,
            Input=4,
            Controller=5,
        }

        private RadTreeView myTree;
        private SplitPanel myPanel;

        private RecordEditMode currentEditMode;

        DBDataAdapter myAdapter ;

        private LogicalViewFields fields;
        public event EventHandler EditMode;

        /// <summary>
        /// Builds the fields control from the camera name maps, pins it at the panel's top-left,
        /// forwards its edit signal, and opens the connection. Any failure is only logged, so the
        /// object can exist with a connection that never opened.
        /// </summary>
        public LogicalViewLogic(DB DBConnection,SplitPanel   panel,Dictionary<string, Dictionary<string, string>> cameraNames, Dictionary<string, string> camerasNVR)
        {
            try
            {
                _DBConnection = DBConnection;
                this.myPanel = panel;
                fields = new LogicalViewFields(DBConnection,cameraNames, camerasNVR);
                fields.EditMode += new EventHandler(fields_EditMode);
                fields.Location = new Point(2, 2);

                myPanel.Controls.Add(fields);

                SourceConnection = DBConnection;

                ConnectToDB();
            }
            catch (Exception ex)
            {
                Database.DB.log.Error("LogicalViewLogic::LogicalViewLogic::" + ex.Message);
            }
        }

        /// <summary>
        /// Closes and disposes the current connection, then re-initialises and connects
        /// SourceConnection. Delete calls this after working on a cloned connection. Errors are
        /// logged and not rethrown.
        /// </summary>
        private void ConnectToDB()
        {
            try
            {
                if (_DBConnection != null)
                {
                    _DBConnection.Close();
                    _DBConnection.Dispose();
                }

                _DBConnection = SourceConnection;
                _DBConnection.Init("");
                _DBConnection.Connect();
            }
            catch (Exception ex)
            {
                Database.DB.log.Error("LogicalViewLogic::ConnectToDB::" + ex.Message);
            }

        }

        /// <summary>
        /// Switches to Edit mode before raising EditMode, so listeners see the new state when they
        /// run.
        /// </summary>
        private void fields_EditMode(object sender, EventArgs e)
        {            
            currentEditMode = RecordEditMode.Edit;
            EditMode(this,new EventArgs ());
        }

        /// <summary>
        /// Rows match when their soc is in the user's SOC list or is null. The tree then builds its
        /// own hierarchy from the table: each row hangs under the row whose id equals its pid, and
        /// is labelled with its name.
        /// </summary>
        public bool FillTree(RadTreeView tree)
        {

            myTree = tree;

            bool result = false;

            try
            {
                myAdapter = _DBConnection.CreateDataAdapter("select  id, pid, name, entityType , soc from LogicalView where (soc in (" + ConfigViewControl.GetUserSOC() + ")) or (soc is null)");
                Trace.WriteLine("FillTree  Executing SQL");

                reader = new DataSet();
                // Fill returns the number of rows loaded, so an empty result still counts as
                // success and binds an empty table.
                int i = myAdapter.Fill(reader, "LogicalView");
                if (i >= 0)
                {
                    tree.DisplayMember = "name";
                    tree.ParentMember = "pid";
                    tree.ChildMember = "id";

                    DataTable x = reader.Tables["LogicalView"] ;


                    tree.DataSource = x;

                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                Database.DB.log.Error("LogicalViewLogic:: FillTree:: "+ex.Message);
                result = false;
            }

            return result;
        }

      

        /// <summary>
        /// Does not query again: it only repaints the tree over the DataSet from FillTree.
        /// Exceptions are ignored and the result is always true.
        /// </summary>
        public bool UpdateTree(RadTreeView tree)
        {
           const string tableName = "LogicalView";
            DataTable resultTable;
            
           try
           {
               resultTable = reader.Tables[tableName];

               tree.Refresh();
           }
           catch (Exception)
           {
           }
 
            return true;
        }
        /// <summary>
        /// Decides on the entity type alone. A Camera node may not have children, so cameras are
        /// always leaves; every other type, Unknown included, is allowed.
        /// </summary>
        public  bool  CanCreateNode(Int16 pid,  Int16  EntityType)
        {

            if (EntityType == (Int16)LogicalViewLogic.EntityType.Camera)
            {
                return false;
            }
            return true;
        }
  
        public Image GetEntityImage(short entityType)
        {
            return fields.GetEntityImage((EntityType)entityType);
        }

        /// <summary>
        /// NewNode(null) drops any pending new node before Clear empties the inputs, and only then
        /// is the new node attached. The screen is then in Edit mode, ready for Insert.
        /// </summary>
        public void  AddEntity(RadTreeNode node)
        {
            fields.NewNode(null);
            fields.Clear();
            fields.NewNode(node);

            currentEditMode = RecordEditMode.Edit;
            EditMode(this,new EventArgs ());
        }

        public void Exited()
        {
            fields.Exited();
        }
        /// <summary>
        /// Saves the values from the fields control as a new child of pid. Validation failures show
        /// a translated message and return false without calling fields.Exited. The end of the
        /// method is reached only on the success path or when the insert reports false.
        /// </summary>
        public bool Insert(Int16 pid)
        {
            bool result = false;
            string name = "";
            EntityType entitytype = EntityType.Unknown;
            string entityId = "";
            string description = "";
            string additionalDescription = "";
            int soc=0;

            try
            {

                bool validData = fields.GetValues(ref name, ref entitytype, ref entityId, ref description, ref additionalDescription, ref soc);
                if (validData)
                {
                    // An entity ID is required for every type except Area, and a SOC of 0 is
                    // always rejected.
                    if ( ((entityId==null || entityId=="") &&  entitytype != EntityType.Area ) ||  soc==0)
                    {
                        MessageBox.Show(ConfigViewControl.myTranslator.GetString("EmptyEntity"));

                        return false;
                    }
                    // The parent's type comes from the database. A missing parent or a failed
                    // lookup yields Unknown, which passes the next check.
                    EntityType tempEntity = GetParentEntity(pid);

                    string str;
                    // Under a Reader or Input, a Reader, Area or Input child is refused. For
                    // example, a Camera under an Input passes, while an Area under a Reader is
                    // refused with the parent's translated type name put in place of {0}.
                    if((tempEntity == EntityType.Reader || tempEntity == EntityType.Input)&& (entitytype == EntityType.Reader || entitytype == EntityType.Area || entitytype == EntityType.Input))
                    {
                        str = ConfigViewControl.myTranslator.GetString("Cant add to reader");
                        str = str.Replace("{0}", ConfigViewControl.myTranslator.GetString(tempEntity.ToString())); 
                        MessageBox.Show(str);
                        return false;
                    }


                    // Name, entity ID and description go in as parameters; pid, type and SOC are
                    // written into the SQL text directly.
                    DBCommand myCommand = _DBConnection.CreateCommand("Insert Into LogicalView (pid,name, EntityType, EntityID,  Description, SOC) values (" + pid +",@param1," + (Int16)(entitytype) + ",@entityId,@param2,"  + soc    +   ")");

                    myCommand.AddValue("@param1", name);
                    myCommand.AddValue("@entityId", entityId ?? "");
                    myCommand.AddValue("@param2", description);

                    result = myCommand.ExecuteNonQuery();

                    // A new camera under a reader or input is linked at once by copying a child
                    // row's id into the parent's CameraID.
                    if (entitytype == EntityType.Camera)
                    {
                        UpdateInputReaderTables( pid);
                    }

                }
                else
                {
                    MessageBox.Show(ConfigViewControl.myTranslator.GetString("BadParameters"));
                    return false;
                }

            }
            catch (Exception ex)
            {
                result = false;
                Database.DB.log.Error("LogicalViewLogic:: Insert :: " + ex.Message);
                return false;
            }
            fields.Exited();
            return result;
            
        }
        /// <summary>
        /// Joins the row pid with its children. From the first joined row only, it reads the
        /// parent's type, its EntityID parsed as an integer, and the child's LogicalView id. For
        /// example, Input row 5 with EntityID "12" and child row 40 gives entityID 12 and cameraID
        /// 40, then UpdateReaderInputTableByID(Input, 12, 40). If pid has no children, or its type
        /// is not Reader or Input, cameraID stays 0 and nothing is written.
        /// </summary>
        private void UpdateInputReaderTables(Int16 pid)
        {
            string sqlQuery = @"SELECT      LogicalView.EntityType, LogicalView.EntityID, LogicalView_1.ID  FROM   LogicalView INNER JOIN  LogicalView AS LogicalView_1 ON LogicalView.id = LogicalView_1.pid  WHERE     (LogicalView.id = "+ pid.ToString() +     ")";
               LogicalViewLogic.EntityType entity = LogicalViewLogic.EntityType.Unknown;
               int cameraID=0;
               int entityID=0;

            DBCommand myCommand = _DBConnection.CreateCommand(sqlQuery);
            try
            {
                DBDataReader reader = myCommand.ExecuteReader();
                if (reader != null)
                {
                   if (reader.Read())
                      {

                        entity = (EntityType)Convert.ToInt16(reader.GetInt16(0));
                        if (entity == EntityType.Reader || entity == EntityType.Input)
                        {
                           // EntityID is stored as text, so a non-numeric value throws here. The
                           // catch below then shows it in a message box.
                           entityID =   Convert.ToInt32(  reader.GetString(1));
                           cameraID = reader.GetInt32(2);
                        }
                      }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("LogicalViewLogic::" + ex.Message);

            }
            if(cameraID>0)
            {
                UpdateReaderInputTableByID(entity, entityID, cameraID );
            }
        }


        /// <summary>
        /// Writes the camera link into the Input or reader table row objectID. Access shares
        /// Reader's value, so it takes the reader branch. Any other type leaves the query empty, so
        /// nothing runs.
        /// </summary>
        private void UpdateReaderInputTableByID(EntityType objectType, int objectID , int cameraID)
        {
            {
                try
                {
                    string sqlQuery = "";
                    DBCommand myCommand  = _DBConnection.CreateCommand(sqlQuery);

                    switch(objectType)
                    {
                        case EntityType .Input :
        	                sqlQuery = "update [Input] set CameraID = " + cameraID + " where ID= " + objectID  ;

        	                break;
                        case EntityType.Reader :
                            sqlQuery = "update reader set CameraID = " + cameraID + " where ID= " + objectID;
	                       break;

                    }
                    if (sqlQuery != "")
                    {
                        myCommand = _DBConnection.CreateCommand(sqlQuery);
                        myCommand.ExecuteNonQuery();

                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show("LogicalViewLogic::UpdateReaderInputTableByID::" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Refreshes the camera link of the LogicalView row with this EntityID and type. If that
        /// row has a child, its id is used to run UpdateInputReaderTables again. Otherwise,
        /// including when no such row exists, CameraID of the matching Input or reader row is set
        /// to 0. Update calls this with the additionalDescription value from the fields control.
        /// </summary>
        private void UpdatePreviousReaderInput(string EntityID, EntityType myEntityType)
        {
            string  sql = " SELECT     LogicalView.EntityType, LogicalView_1.EntityID, LogicalView.id  FROM         LogicalView INNER JOIN  LogicalView AS LogicalView_1 ON LogicalView.id = LogicalView_1.pid  WHERE     (LogicalView.EntityID = @entityId) AND (LogicalView.EntityType = " + (Int16)myEntityType + ") ";                

            DBCommand myCommand = _DBConnection.CreateCommand(sql);
            myCommand.AddValue("@entityId", EntityID ?? "");
            try
            {
                DBDataReader reader = myCommand.ExecuteReader();

                if (reader != null)
                {
                    if (reader.Read())
                    {
                        // The id is narrowed to Int16, so ids above 32767 throw an overflow. The
                        // catch below shows it in a message box.
                        Int16 pid = Convert.ToInt16(reader.GetInt32(2));
                        // The reader is closed before the nested call, which runs its own query on
                        // the same connection.
                        reader.Close();
                        UpdateInputReaderTables(pid);
                        
                    }
                    else
                    {
                        reader.Close();
                        UpdateReaderInputTableByID(myEntityType, Convert.ToInt16( EntityID),0 );

                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("LogicalViewLogic::UpdatePreviousReaderInput::" + ex.Message);
            }



        }

        /// <summary>
        /// Returns Unknown when no row matches pid or the query fails. In the failure case a
        /// message box is shown first.
        /// </summary>
        private EntityType GetParentEntity(Int16 pid )
        {
            DBCommand myCommand = _DBConnection.CreateCommand("select  EntityType from LogicalView " +
                          "  where id = " + pid);
            try
            {

                DBDataReader reader = myCommand.ExecuteReader();

                if (reader.Read())
                {
                    EntityType parentEntity = (EntityType)Convert.ToInt16(reader.GetInt16(0));
                    reader.Close();
                    return parentEntity;
                }
                reader.Close();

            }
            catch (Exception ex)
            {
                MessageBox.Show("LogicalViewLogic::" + ex.Message);
            }
            return EntityType.Unknown;
        }
        /// <summary>
        /// Rewrites row id from the fields control, with pid as its parent. Any exception returns
        /// false without a message.
        /// </summary>
        public bool Update( Int16 id,Int16 pid)
        {
            string name="";
            EntityType entitytype= EntityType.Unknown;
            string entityId="";
            string description="";
            try
            {


                string additionalDescription = "";
                int soc = 0;
                bool result = false;

                result = fields.GetValues(ref name, ref entitytype, ref entityId, ref description, ref additionalDescription, ref soc);

                if (result)
                {
                    
                    // The parent check runs only when a SOC is given, and only for a Reader
                    // parent. Under it, a Reader or Area is refused; an Input is not checked here.
                    if ( soc>0)
                    {
                        EntityType tempEntity = GetParentEntity(pid);
                        if (tempEntity == EntityType.Reader )
                        {
                            if(entitytype == EntityType.Reader || entitytype == EntityType.Area )
                            {
                                MessageBox.Show(ConfigViewControl.myTranslator.GetString("Cant add to reader"));
                                return false;

                            }
                            
                        }

              

                    }


                    string sqlStr = "Update LogicalView set  name=@param1 , EntityType=" + (Int16)(entitytype) + "   , EntityID=@entityId    , Description=@param2 "   ;
                    
                    // With a SOC of 0, the stored SOC column is left unchanged.
                    if(soc >0)
                    {
                        sqlStr = sqlStr + "  , SOC = " + soc;
                    }

                  
                    DBCommand myCommand;


                    sqlStr = sqlStr +   "  where id = " + id;
                    myCommand = _DBConnection.CreateCommand(sqlStr);
                    myCommand.AddValue("@param1",  name);
                    myCommand.AddValue("@entityId", entityId ?? "");
                    myCommand.AddValue("@param2", description);

                    result = myCommand.ExecuteNonQuery();
                    if (result)
                    {
                        // A camera refreshes its parent's link. An input or reader refreshes its
                        // own link from its children, then the link of the entity named by
                        // additionalDescription.
                        if (entitytype == EntityType.Camera)
                        {
                            UpdateInputReaderTables( pid);
                        }

                        if(entitytype == EntityType.Input || entitytype == EntityType.Reader)
                        {
                            UpdateInputReaderTables(id);
                            UpdatePreviousReaderInput(additionalDescription, entitytype);

                        }
                       
                    }
                    else
                    {
                        return false;
                    }
                 }
                else
                {
                    return false;
                }
              
            }
            catch (Exception )
            {
                return false;
            }

            return true;
            
        }

        /// <summary>
        /// Drops any pending new node and reloads the saved values of id, discarding edits.
        /// </summary>
        public bool Cancel(Int16 id)
        {
            fields.NewNode(null);
            return Display(id);  
        }

        /// <summary>
        /// The node is stored on the fields control, and Display(id) passes it on to UpdateFields.
        /// </summary>
        public bool Display(Int16 id,RadTreeNode node)
        {
            fields.newnode = node;

            return Display(id);

        }
        /// <summary>
        /// Loads one row into the fields control and sets Display mode. When no row matches, the
        /// fields keep their old values but the result is still true; false comes from a null
        /// reader or an exception. SOC is read as a 32-bit integer, so the column must hold one.
        /// </summary>
        public bool Display(Int16 id)
        {
            bool result = false;

            try
            {
                DBCommand myCommand = _DBConnection.CreateCommand("select name, EntityType, EntityID, Description, SOC from LogicalView " +
                                      " where id = " + id);


                DBDataReader reader = myCommand.ExecuteReader();


                if (reader != null)
                {
                    if (reader.HasRows())
                    {
                        reader.Read();
                        string name = reader.GetString(0);

                        EntityType entitytype = (EntityType)reader.GetInt16(1);
                        string entityId = reader.GetString(2);
                        string description = reader.GetString(3);

                        int soc = 0;
                        soc = reader.GetInt32 (4);
                        

                        if (fields != null)
                        {    
                           fields.UpdateFields(name, entitytype, entityId, description, soc, fields.newnode);
                        }
                    }

                    reader.Close();
                    result = true;
                }
                else
                {
                    result= false;
                }
                currentEditMode = RecordEditMode.Display;
            }
            catch (Exception ex)
            {
                result = false;

                MessageBox.Show(" LogicalViewLogic::Display::Display:" + ex.Message);
            }

            return result;  

        }

        
        /// <summary>
        /// Works on a clone of the connection because RecursiveDelete keeps readers open on
        /// _DBConnection while it writes. The shared connection is reset afterwards either way. An
        /// exception before ConnectToDB is logged and leaves the connection as it was.
        /// </summary>
        public bool Delete(Int16 id)
        {
            bool result = false;
          DB  connection = _DBConnection.Clone();
            connection.Init("");

            try
            {

                connection.Connect();
                if (connection.Connected)
                {
                    RecursiveDelete(connection, id);
                    connection.Close();
                    result = true;
                }
                else
                {
                    result= false ;
                }
                ConnectToDB();
 
                return result;
            }
            catch (Exception ex)
            {
                Database.DB.log.Error("LogicalView.Delete:: Delete :: Exception ::" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes depth-first: every child subtree goes first, then Input rows whose CameraID
        /// equals this id get 0, then the row itself. For example, deleting Area 3 with Input 7 and
        /// Camera 9 under it removes 9, then 7, then 3. Failures inside the try show a message for
        /// that node only, and the caller's loop goes on.
        /// </summary>
        private void RecursiveDelete(DB connection, Int16 id)
        {
            
            DBCommand myCommand = _DBConnection.CreateCommand("select id from LogicalView  where pid = " + id);
            DBDataReader reader = myCommand.ExecuteReader();

            if (reader != null)
            {
                try
                {
                    if (reader.HasRows())
                    {
                        Int16 currentlyDeletedID;
                        while (reader.Read())
                        {
                            // Child ids are narrowed to Int16 to match the recursion parameter, so
                            // they must fit in that range.
                            currentlyDeletedID = Convert.ToInt16(reader.GetInt32(0));
                            RecursiveDelete(connection, currentlyDeletedID);
                        }

                    }
                    reader.Close();
                    DBCommand tempMyCommand;
                    string sqlstr = "update [input] set cameraID=0 where CameraID=" + id;

                    tempMyCommand = connection.CreateCommand(sqlstr);

                    tempMyCommand.ExecuteNonQuery();

                    tempMyCommand = connection.CreateCommand("Delete from LogicalView where ID=" + id);
                    tempMyCommand.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    MessageBox.Show("LogicalViewLogic::RecursiveDelete::" + ex.Message);
                }
            }

        }



    }
}
