/*
 * Shows access events or active alarms from the database in a Telerik RadGridView and turns the
 * rows into EventFields for listeners and drag-and-drop. The constructor opens a private database
 * connection. PrepareGrid builds the column layout for the document type, and PopulateGrid then
 * fills the rows, either fully or only with records newer than the highest ID read so far.
 * Population is sent to the owner's UI thread when called from elsewhere. Rows read incrementally
 * raise NewRow. The nested grid behavior starts a copy drag carrying the row's EventFields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.Data;

using Telerik.WinControls.UI.Localization;
using Telerik.WinControls.Localization;
using System.IO;
using System.Data;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// One instance serves one grid and one document type; the grid's Tag points back to it so the
    /// nested behavior can reach PopulateEvent.
    /// </summary>
    public class LogicalGrid
    {       
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private RadGridView _myRadGridView;
        private DocumentTask.DocumentType _myDocType;
        private DocumentTask Father;
        /// <summary>
        /// Highest log or alarm ID seen in any populate call; incremental queries fetch only IDs
        /// above it. ClearEvents does not reset it.
        /// </summary>
        private int _LastReadLogID;

        /// <summary>
        /// Compared with each alarm row's InputID during population, and again by
        /// SearchForRowByInputID afterwards, to choose which row becomes current.
        /// </summary>
        public int currentRowInputID = 0;    //for setting the current row as current when alarm evnent come

        /// <summary>
        /// Only the event limit is used in the shown queries: a positive value becomes "TOP n" in
        /// the monitoring SELECT, and 0 means no limit.
        /// </summary>
        public int DisplayLastEvents = 0;    //amount of events to display in the grid
        public int DisplayLastAlarms = 0;    //amount of alarms to display in the grid

        /// <summary>
        /// When set, both queries add a CameraID &gt; 0 condition, so only rows with a linked
        /// camera are loaded.
        /// </summary>
        private bool bFilterWithVideo = false;

        /// <summary>
        /// True while PopulateAlarmGrid runs, so the row-changed handler does not fire
        /// CurrentRowChanged for rows that are made current in code.
        /// </summary>
        private bool populatingGrid = false;

        /// <summary>
        /// Private connection created and opened in the constructor, used by every query here and
        /// released in Dispose.
        /// </summary>
        private Database.DB myDB;

        public bool FilterWithVideo
        {
            get { return bFilterWithVideo; }
            // Changing the filter forces a full reload, because rows already in the grid were
            // loaded under the old filter.
            set
            {
                bFilterWithVideo = value;
                bool fromLast = false;
                PopulateGrid(fromLast);
            }
        }

        /// <summary>
        /// Binds the grid and opens the connection; any failure is only logged, so the object is
        /// still returned and later calls depend on how far setup got.
        /// </summary>
        public LogicalGrid(RadGridView grid, DocumentTask.DocumentType docType,DocumentTask father)
        {
            
            try
            {
                _myDocType = docType;
                grid.Tag = this;
                _myRadGridView = grid;
                Father = father;

                // The provider is process-wide, so every RadGridView in the application uses the
                // same localized strings after this runs.
                Telerik.WinControls.Localization.LocalizationProvider<RadGridLocalizationProvider>.CurrentProvider = new LanguageRadGridLocalizationProvider();

                // A separate connection per grid lets each grid keep its own readers without
                // sharing command state with other users of the manager.
                myDB = MainForm.myDBManager.DBGetNewConnection();
                myDB.Init("LogicalGrid");
                myDB.Connect();

              
            }
            catch (Exception ex)
            {
                log.Error("LogicaGrid::LogicalGrid:: " + ex.Message);
            }

        }


        /// <summary>
        /// Closes and disposes the connection opened in the constructor; the grid must not be
        /// populated after this.
        /// </summary>
        public void Dispose()
        {
            myDB.Close();
            myDB.Dispose();
        }

        public delegate void NewRowDelegate(object sender, EventFields rowInfo);
        /// <summary>
        /// Raised only for rows added by an incremental (fromLast) populate, one call per row, with
        /// fields built by PopulateEvent.
        /// </summary>
        public event NewRowDelegate NewRow;

        public delegate void CurrentRowChangedDelegate(object sender, string state);
        /// <summary>
        /// Carries the State cell text of the new current row, or an empty string when that cell
        /// holds null.
        /// </summary>
        public event CurrentRowChangedDelegate CurrentRowChanged;

        /// <summary>
        /// Matches both populate methods so they can be posted through BeginInvoke with their
        /// fromLast argument.
        /// </summary>
        private delegate void PopulateDelagate(bool fromLast);

        #region event fields

        /// <summary>
        /// Fills an EventFields from one grid row by reading cells by column name, so it only works
        /// on rows built with the layouts from PrepareGrid. Errors are logged and leave the fields
        /// partly filled.
        /// </summary>
        public void PopulateEvent(EventFields _Fields, GridViewRowInfo RowInfo)
        {
            // The kind is inferred from the row layout: only the monitoring layout defines a
            // FirstName column, so alarm rows fall through to Alarm.
            _Fields.EventType = RowInfo.Cells["FirstName"] != null ? DocumentTask.EventType.Access : DocumentTask.EventType.Alarm;


            #region access event data

            try
            {
                switch (_Fields.EventType)
                {
                    #region access event data

                    case DocumentTask.EventType.Access:

                        _Fields.EventName = RowInfo.Cells["EventName"].Value as string;
                        _Fields.Cardholder_FirstName = RowInfo.Cells["FirstName"].Value as string;
                        _Fields.Cardholder_LastName = RowInfo.Cells["LastName"].Value as string;
                        _Fields.Reader_Name = RowInfo.Cells["Reader"].Value as string;
                        _Fields.PhotoFilename = RowInfo.Cells["ImageFilename"].Value as string;
                        // The unboxing cast requires the Date cell to hold a DateTime; both
                        // populate methods store one there.
                        _Fields.EventDate = (DateTime)RowInfo.Cells["Date"].Value;
                        _Fields.TrnType = Convert.ToInt32(RowInfo.Cells["TrnType"].Value);
                        _Fields.hasImage = RowInfo.Cells["image"].Value != null;
                        _Fields.CardholderID = Convert.ToInt32(RowInfo.Cells["CardholderID"].Value);

                        break;
                    #endregion

                    #region alarm event data

                    case DocumentTask.EventType.Alarm:

                        _Fields.AlarmName = RowInfo.Cells["Alarm"].Value as string;
                        _Fields.InputName = RowInfo.Cells["Input"].Value as string;
                        _Fields.AlarmDate = (DateTime)RowInfo.Cells["Date"].Value;

                        break;
                    #endregion
                }

                // Camera lookup is shared by both kinds; a CameraID of 0 or less leaves
                // CameraUniqueID untouched.
                int iCameraID = Convert.ToInt32(RowInfo.Cells["CameraID"].Value);  //camera ID
                if (iCameraID > 0)
                {
                    // Access rows are linked to cameras through their reader, alarm rows through
                    // their input.
                    int eventobjectID = _Fields.EventType == DocumentTask.EventType.Access ?
                        Convert.ToInt32(RowInfo.Cells["ReaderID"].Value) :    //reader ID
                        Convert.ToInt32(RowInfo.Cells["InputID"].Value);       //input id

                    _Fields.CameraUniqueID = GetListOfCameras(_Fields.EventType, eventobjectID);
                }

                _Fields.EventSource = EventSourceType.Gird;
            }
            catch (Exception ex)
            {
                log.Error("PopulateEvent::" + ex.Message);
            }

            #endregion
        }

        /// <summary>
        /// Returns the EntityID values of entity type 3 children under the logical-view node
        /// matching the given reader or input ID. The list is empty when nothing matches or the
        /// query fails.
        /// </summary>
        private List<string> GetListOfCameras(DocumentTask.EventType eventType, int objectID)
        {
            List<string> listOfUniqueIDs = new List<string>();
            try
            {
                // The event kind picks which parent entity type the node must have, cast to byte
                // when it is put into the SQL.
                ConfigView.LogicalViewLogic.EntityType subEntityType = eventType == DocumentTask.EventType.Access ?
                     ConfigView.LogicalViewLogic.EntityType.Access :
                     ConfigView.LogicalViewLogic.EntityType.Input;

                string cmd = " SELECT     LogicalView.EntityID " +
                                " FROM         LogicalView INNER JOIN " +
                                      " LogicalView AS LogicalView_1 ON LogicalView.pid = LogicalView_1.id " +
                                  " WHERE     (LogicalView.EntityType = 3) AND ";

                // The Access branch quotes the ID as a string literal while the other branch
                // compares it as a number, so the same lookup works on both database types.
                if (MainForm.myDBManager.databaseType == Database.DatabaseType.Access)
                {
                    cmd +=
                          "  ((LogicalView_1.EntityID) = '" + objectID + "') AND (LogicalView_1.EntityType = " + (byte)subEntityType + ") ";
                }
                else
                {
                    cmd +=
                    "  (LogicalView_1.EntityID = " + objectID + ") AND (LogicalView_1.EntityType = " + (byte)subEntityType + ") ";
                }

                // Grouping by view ID and entity ID collapses duplicate rows produced by the
                // self-join.
                cmd += " GROUP BY LogicalView.ID ,LogicalView.EntityID";

                Database.DBCommand mySqlCommand = myDB.CreateCommand(cmd);
                Database.DBDataReader iDataReader = mySqlCommand.ExecuteReader();

                // A null reader is treated as no results, so the empty list is returned.
                if (iDataReader != null)
                {
                    while (iDataReader.Read())
                    {
                        listOfUniqueIDs.Add(iDataReader.GetString(0));
                    }
                    iDataReader.Close();
                }

            }
            catch (Exception ex)
            {

                log.Error("GetListOfCameras::" + ex.Message);
            }


            return listOfUniqueIDs;
        }


        #endregion

        #region Preparation

        /// <summary>
        /// Must run before any populate call, because the populate methods write cells by column
        /// names that only exist after the layout is built.
        /// </summary>
        public void PrepareGrid()
        {
            try
            {
                switch (_myDocType)
                {
                    case DocumentTask.DocumentType.Monitoring:
                        PrepareGridMonitoring();
                        break;
                    case DocumentTask.DocumentType.AlarmMonitoring:
                        PrepareGridAlarm();
                        break;
                }

                _myRadGridView.MasterTemplate.EnableSorting = true;
                this._myRadGridView.Font = new Font("Courier", 10);

                // Rows are shown in ascending Date order whatever order the query returns, so the
                // newest row ends up at the bottom.
                SortDescriptor sortDescriptor = new SortDescriptor();
                sortDescriptor.PropertyName = "Date";
                sortDescriptor.Direction = ListSortDirection.Ascending;

                _myRadGridView.MasterTemplate.SortDescriptors.Add(sortDescriptor);
            }
            catch (Exception ex)
            {
                log.Error("PrepareGrid::" + ex.Message);
            }

        }

        /// <summary>
        /// Only removes rows; _LastReadLogID is kept, so a later incremental load still skips
        /// records already read.
        /// </summary>
        public void ClearEvents()
        {
            _myRadGridView.Rows.Clear();
        }

        /// <summary>
        /// Builds the access-event layout. The first constructor argument of each column is the
        /// name used as the cell key by PopulateEvent and PopulateMonitoringGrid.
        /// </summary>
        private void PrepareGridMonitoring()
        {
            try
            {
                GridViewTextBoxColumn eventColumn = new GridViewTextBoxColumn("EventName", "EventCaption");
                eventColumn.HeaderText = MainForm.lang.GetString("Event");
                eventColumn.Width = 70;



                GridViewTextBoxColumn cardholderFnColumn = new GridViewTextBoxColumn("FirstName", "FirstName");
                cardholderFnColumn.HeaderText = MainForm.lang.GetString("First Name");
                cardholderFnColumn.Width = 70;



                GridViewTextBoxColumn cardholderLnColumn = new GridViewTextBoxColumn("LastName", "LastName");
                cardholderLnColumn.HeaderText = MainForm.lang.GetString("Last Name");
                cardholderLnColumn.Width = 90;


                // The hidden ID, filename and type columns carry values PopulateEvent needs but
                // the user does not see.
                GridViewTextBoxColumn cardholderIDColumn = new GridViewTextBoxColumn("CardholderID", "CardholderID");
                cardholderIDColumn.IsVisible = false;


                GridViewTextBoxColumn readerColumn = new GridViewTextBoxColumn("Reader", "From");
                readerColumn.HeaderText = MainForm.lang.GetString("Reader");
                readerColumn.Width = 90;


                GridViewDecimalColumn readerIDColumn = new GridViewDecimalColumn("ReaderID", "ReaderID");
                readerIDColumn.IsVisible = false;


                GridViewDateTimeColumn dateTimeColumn = new GridViewDateTimeColumn("Date", "tDate");
                dateTimeColumn.HeaderText = MainForm.lang.GetString("Date");
                dateTimeColumn.Width = 90;



                GridViewImageColumn photoCoulmn = new GridViewImageColumn("Image", "myPhoto");
                photoCoulmn.Width = 25;

                GridViewDecimalColumn cameraIDColumn = new GridViewDecimalColumn("CameraID", "CamaerID");
                cameraIDColumn.IsVisible = false;



                GridViewTextBoxColumn imageFilenameColumn = new GridViewTextBoxColumn("ImageFilename", "ImageFilename");
                imageFilenameColumn.IsVisible = false;

                GridViewDecimalColumn trnTypeColumn = new GridViewDecimalColumn("TrnType", "TrnType");
                trnTypeColumn.IsVisible = false;

                GridViewImageColumn videoImageCoulmn = new GridViewImageColumn("VideoImage", "VideoImage");
                videoImageCoulmn.HeaderText = "";
                videoImageCoulmn.Width = 20;

                photoCoulmn.HeaderText = string.Empty;


                // Replaces default mouse handling so a left-button drag on a row starts a
                // drag-and-drop of its event.
                _myRadGridView.GridBehavior = new MyGridBehavior();

                // The order of Add calls sets the order of the columns on screen.
                _myRadGridView.Columns.Add(eventColumn);
                _myRadGridView.Columns.Add(readerColumn);
                _myRadGridView.Columns.Add(readerIDColumn);
                _myRadGridView.Columns.Add(cardholderFnColumn);
                _myRadGridView.Columns.Add(cardholderLnColumn);
                _myRadGridView.Columns.Add(cardholderIDColumn);
                _myRadGridView.Columns.Add(dateTimeColumn);
                _myRadGridView.Columns.Add(photoCoulmn);
                _myRadGridView.Columns.Add(cameraIDColumn);
                _myRadGridView.Columns.Add(imageFilenameColumn);
                _myRadGridView.Columns.Add(trnTypeColumn);
                _myRadGridView.Columns.Add(videoImageCoulmn);

                // Tall rows make room for the 40x45 cardholder thumbnails placed in the Image
                // column.
                _myRadGridView.TableElement.RowHeight = 50;
                _myRadGridView.MasterTemplate.AllowRowReorder = false;
                _myRadGridView.ReadOnly = true;
                _myRadGridView.MultiSelect = true;
                _myRadGridView.MasterTemplate.AutoSizeColumnsMode = GridViewAutoSizeColumnsMode.Fill;
            }
            catch (Exception ex)
            {
                log.Error("LogicalGrid::PrepareGridMonitoring::" + ex.Message);
            }


        }

        /// <summary>
        /// Builds the active-alarm layout, with hidden InputID, CameraID, Acknowledged and mode
        /// columns read later by PopulateEvent and GetSelectedAlarm.
        /// </summary>
        private void PrepareGridAlarm()
        {
            try
            {
                GridViewTextBoxColumn eventTypeColumn = new GridViewTextBoxColumn("Alarm", "Alarm");
                eventTypeColumn.HeaderText = MainForm.lang.GetString("AlarmType");
                eventTypeColumn.Width = 70;


                GridViewDateTimeColumn dateTimeColumn = new GridViewDateTimeColumn("Date", "Date");
                dateTimeColumn.HeaderText = MainForm.lang.GetString("Alarm Date");
                dateTimeColumn.Width = 90;



                GridViewTextBoxColumn inputColumn = new GridViewTextBoxColumn("Input", "Input");
                inputColumn.HeaderText = MainForm.lang.GetString("InputName");
                inputColumn.Width = 70;


                GridViewDecimalColumn inputIDColumn = new GridViewDecimalColumn("InputID", "InputID");
                inputIDColumn.IsVisible = false;

                GridViewImageColumn photoCoulmn = new GridViewImageColumn("Image", "Image");
                photoCoulmn.HeaderText = "";
                photoCoulmn.Width = 30;

                GridViewTextBoxColumn stateColumn = new GridViewTextBoxColumn("State", "State");
                stateColumn.HeaderText = MainForm.lang.GetString("State");
                stateColumn.Width = 70;

                // Keeps the raw acknowledged byte that GetSelectedAlarm turns back into a bool.
                GridViewDecimalColumn acknowledgedColumn = new GridViewDecimalColumn("Acknowledged", "Acknowledged");
                acknowledgedColumn.IsVisible = false;
                acknowledgedColumn.Width = 70;

                GridViewDecimalColumn cameraIDColumn = new GridViewDecimalColumn("CameraID", "CameraID");
                stateColumn.Width = 70;


                GridViewImageColumn videoImageCoulmn = new GridViewImageColumn("VideoImage", "VideoImage");
                videoImageCoulmn.HeaderText = "";
                videoImageCoulmn.Width = 30;

                cameraIDColumn.IsVisible = false;

                // Holds the mode value from usersoc for each alarm, returned to callers by
                // GetSelectedAlarm.
                GridViewDecimalColumn modeColumn = new GridViewDecimalColumn("mode", "mode");
                modeColumn.IsVisible = false;

                _myRadGridView.GridBehavior = new MyGridBehavior();

                _myRadGridView.Columns.Add(eventTypeColumn);
                _myRadGridView.Columns.Add(dateTimeColumn);
                _myRadGridView.Columns.Add(inputColumn);
                _myRadGridView.Columns.Add(photoCoulmn);
                _myRadGridView.Columns.Add(stateColumn);
                _myRadGridView.Columns.Add(cameraIDColumn);
                _myRadGridView.Columns.Add(inputIDColumn);
                _myRadGridView.Columns.Add(videoImageCoulmn);
                _myRadGridView.Columns.Add(acknowledgedColumn);
                _myRadGridView.Columns.Add(modeColumn);


                // Shorter rows than the monitoring layout, since alarm rows carry only state and
                // camera icons.
                _myRadGridView.TableElement.RowHeight = 35;
                _myRadGridView.MasterTemplate.AllowRowReorder = false;
                _myRadGridView.ReadOnly = true;
                _myRadGridView.MultiSelect = true;
                _myRadGridView.MasterTemplate.AutoSizeColumnsMode = GridViewAutoSizeColumnsMode.Fill;
            }
            catch (Exception ex)
            {
                log.Error("LogicalGrid::PrepareGridAlarm::" + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a change of current row to listeners, except while the alarm grid is being
        /// populated.
        /// </summary>
        void _myRadGridView_CurrentRowChanged(object sender, CurrentRowChangedEventArgs e)
        {
            if (e.CurrentRow != null)
            {
                if (populatingGrid == false)
                {
                    FireCurrentRowStatus(e.CurrentRow);
                }
            }

        }

        /// <summary>
        /// Any exception, including one raised by a listener, is logged and not passed on.
        /// </summary>
        private void FireCurrentRowStatus(GridViewRowInfo currentRow)
        {
            string stateCell = "";

            try
            {
                if (currentRow != null)
                {
                    if (currentRow.Cells["State"].Value != null)
                    {
                        stateCell = currentRow.Cells["State"].Value.ToString();
                    }
                }

                CurrentRowChanged(this, stateCell);
            }
            catch (Exception ex)
            {
                log.Error("LogicalGrid::FireCurrentRowStatus::" + ex.Message);
            }
        }

        #endregion

        #region data population

        /// <summary>
        /// Sends the call to the populate method for this grid's document type; other document
        /// types do nothing.
        /// </summary>
        public void PopulateGrid(bool fromLast)
        {
            try
            {
                log.Debug("PopulateGrid::Entered");

                switch (_myDocType)
                {
                    case DocumentTask.DocumentType.AlarmMonitoring:
                        PopulateAlarmGrid(fromLast);
                        break;
                    case DocumentTask.DocumentType.Monitoring:
                        PopulateMonitoringGrid(fromLast);
                        break;
                }

                log.Debug("PopulateGrid::Exited");
            }
            catch (Exception ex)
            {
                log.Error("LogicalGrid::PopulateGrid::" + ex.Message);
            }
        }

        /// <summary>
        /// Selects the last row and scrolls it into view; with ascending date sorting that is the
        /// newest event.
        /// </summary>
        private void GotoLastRow()
        {
            try
            {
                this._myRadGridView.GridNavigator.SelectLastRow();
                GridTableElement element = this._myRadGridView.CurrentView as GridTableElement;
                GridViewRowInfo current = this._myRadGridView.CurrentRow;
                if (element != null && current != null)
                {
                    element.ScrollToRow(current);
                }

            }
            catch (Exception ex)
            {

                log.Error("LogicalGrid::GotoLastRow::" + ex.Message);
            }

        }

        /// <summary>
        /// Convenience entry for incremental loading, used after an initial full load has set
        /// _LastReadLogID.
        /// </summary>
        public void PopulateGridFromLast()
        {
            bool fromLast = true;
            PopulateGrid(fromLast);
        }

        /// <summary>
        /// Loads active alarms for the current user. A full load clears the grid; an incremental
        /// load appends only alarms with ID above _LastReadLogID and raises NewRow for each one.
        /// </summary>
        private void PopulateAlarmGrid(bool fromLast)
        {
            // Posts itself to the owner's UI thread and returns at once, so rows are added
            // asynchronously when called from another thread.
            if (_myRadGridView.InvokeRequired)
            {
                Father.BeginInvoke(new PopulateDelagate(PopulateAlarmGrid), new object[] { fromLast });                
                return;
            }

            log.Debug("LogicalGrid::PopulateAlarmGrid::Entered " +
                "LastReadLogID:" + _LastReadLogID + " bFilterWithVideo:" + bFilterWithVideo);

            // Set before the lock so row-current changes made below do not raise
            // CurrentRowChanged.
            populatingGrid = true;
            
            log.Debug("before lock");
            // Serializes alarm loads that reach this point on the same instance, so two loads
            // cannot interleave rows or updates of _LastReadLogID.
            lock (this)
            {
                log.Debug("after lock");

                string select = "";

                string selectSql;

                // The two variants differ in the integer conversion function and in qualifying
                // msoc, so the same columns come back from either database type.
                if (myDB.myDBType == Database.DatabaseType.SQL)
                {
                    selectSql = "select " + select + " EventDate, EventCaption, [from], Acknowledged, input_name, CameraID, mSoc, ID, InputID, convert(int,usersoc.mode) as mode from rptActiveAlarm " +
                        " inner join usersoc " +
                        " on  msoc= usersoc.soc_ID ";
                }
                else
                {
                    selectSql = "select " + select + " EventDate, EventCaption, [from], Acknowledged, input_name, CameraID, mSoc, ID, InputID, Cint(usersoc.mode) as mode from rptActiveAlarm " +
                        " inner join usersoc " +
                        " on  rptActiveAlarm.msoc= usersoc.soc_ID ";
                }

                // Example: with user 5 and _LastReadLogID 40, the query becomes "... where
                // (user_ID=5) and ID>40 and msoc in (...) order by EventDate asc".
                if (fromLast)
                {
                    selectSql += " where (user_ID=" + MainForm.userID + ") and ID>" + Convert.ToString(_LastReadLogID);
                }
                else
                {
                    selectSql += " where  (user_ID=" + MainForm.userID + ") ";

                    if (_myRadGridView.Rows.Count > 0)
                        _myRadGridView.Rows.Clear();
                }

                if (bFilterWithVideo)
                {
                    selectSql += " and cameraID>0";
                }

                // Restricts rows to the socs returned by MainForm.getUserSoc, joined into an IN
                // list.
                selectSql += " and msoc in (" + MainForm.getUserSoc() + ") ";

                selectSql += " order by EventDate asc";

                _myRadGridView.Update();
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentTask));

                Database.DBDataReader myReader = null;
                try
                {
                    log.Debug("logicalGrid::PopulateAlarmGrid::SQL:" + selectSql);

                    Database.DBCommand mySqlCommand = myDB.CreateCommand(selectSql);
                    myReader = mySqlCommand.ExecuteReader();

                    Image alarmActive = (Image)resources.GetObject("Alarm active");
                    Image alarmAcknowledged = (Image)resources.GetObject("Alarm acknoledged");

                    if (myReader != null)
                    {
                        while (myReader.Read())
                        {
                            // Column 3 is the acknowledged byte: 0 shows the active icon and text,
                            // and any other value shows the acknowledged ones.
                            bool bIsAcknowledged = myReader.GetByte(3) == 0 ? false : true;

                            Image imageState;
                            string state;

                            if (bIsAcknowledged == false)
                            {
                                imageState = alarmActive;
                                state = MainForm.lang.GetString("Active");
                            }
                            else
                            {
                                imageState = alarmAcknowledged;
                                state = MainForm.lang.GetString("Acknowledge");
                            }

                            int iCameraID = myReader.GetInt32(5);
                            Image cameraImage;
                            if (iCameraID > 0)
                                cameraImage = (Image)resources.GetObject("video");
                            else
                                cameraImage = null;


                            GridViewDataRowInfo info = new GridViewDataRowInfo(_myRadGridView.MasterView);

                            info.Cells["Alarm"].Value = myReader.GetString(1).ToString();
                            info.Cells["Date"].Value = myReader.GetDateTime(0);
                            info.Cells["Input"].Value = myReader.GetString(4).ToString();
                            info.Cells["Image"].Value = imageState;
                            info.Cells["State"].Value = state;
                            info.Cells["Acknowledged"].Value = Convert.ToByte(myReader.GetByte(3));
                            info.Cells["CameraID"].Value = Convert.ToInt32(iCameraID);

                            // Example: reading IDs 41, 45 and 43 leaves _LastReadLogID at 45, so
                            // the next incremental query asks for ID>45.
                            _LastReadLogID = Math.Max(myReader.GetInt32(7), _LastReadLogID);
                            info.Cells["InputID"].Value = myReader.GetInt32(8);

                            // The non-SQL branch reads column 9 as a 16-bit value to match the
                            // Access conversion, while the SQL branch reads a 32-bit int.
                            if (myDB.myDBType == Database.DatabaseType.SQL)
                                info.Cells["mode"].Value = myReader.GetInt32(9);
                            else
                                info.Cells["mode"].Value = myReader.GetInt16(9);

                            // The row for the remembered input is made current while
                            // populatingGrid is still true, so no CurrentRowChanged is raised.
                            if (Convert.ToInt32(info.Cells["InputID"].Value) == currentRowInputID)
                            {
                                info.IsCurrent = true;
                            }

                            info.Cells["VideoImage"].Value = cameraImage;

                            AddToGrid(info);

                            // Listeners are only told about alarms new since the previous load,
                            // not about rows reloaded by a full populate.
                            if (fromLast)
                            {
                                EventFields eventFields = new EventFields();
                                PopulateEvent(eventFields, info);
                                NewRow(this, eventFields);
                            }
                        }
                        myReader.Close();
                        myReader = null;
                    }

                    // Runs after all rows are added, so the current row is chosen among the rows
                    // the grid now holds.
                    SearchForRowByInputID();
                }
                catch (Exception e1)
                {
                    // The reader is closed on failure so the connection can run later commands;
                    // rows added before the error stay in the grid.
                    if (myReader != null)
                        myReader.Close();
                    log.Error(e1.Message);
                }
                // Cleared after both success and failure, but only on the UI-thread path that set
                // it.
                populatingGrid = false;
            }
        }

        /// <summary>
        /// Makes the first visible row whose InputID equals currentRowInputID current; if none
        /// matches, the current row is left as it is.
        /// </summary>
        private void SearchForRowByInputID()
        {
            for (int i = 0; i < _myRadGridView.RowCount; i++)
            {
                if (Convert.ToInt16(_myRadGridView.Rows[i].Cells["InputID"].Value) == currentRowInputID)
                {
                    _myRadGridView.Rows[i].IsCurrent = true;
                    return;
                }
            }
        }

        private void AddToGrid(GridViewDataRowInfo info)
        {
            _myRadGridView.Rows.Add(info);
        }


        /// <summary>
        /// Loads access events from the door-pass view for the user's socs. A full load clears rows
        /// first; an incremental load appends only LogIDs above _LastReadLogID and raises NewRow
        /// per row. It ends by moving to the last row.
        /// </summary>
        private void PopulateMonitoringGrid(bool fromLast)
        {
            // Same thread marshalling as the alarm loader; unlike it, this method takes no lock
            // and does not set populatingGrid.
            if (_myRadGridView.InvokeRequired)
            {
                Father.BeginInvoke(new PopulateDelagate(PopulateMonitoringGrid), new object[] { fromLast });                
                return;
            }


            Database.DBDataReader myReader = null;
            try
            {
                Database.DBCommand mySqlCommand;

                string select = "";

                // Example: DisplayLastEvents = 50 turns the query into "select TOP 50 LogId,
                // EventCaption, ...".
                if (DisplayLastEvents > 0)
                {
                    select = "TOP " + DisplayLastEvents;
                }

                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentTask));

                string selectSql = "select " + select + " LogId, EventCaption, [from], last_name, first_name, EventDate, myphoto, CameraID, Trn_type, isID , Reader_ID from rptdoorpass4V";

                selectSql += " where msoc2 in (" + MainForm.getUserSoc() + ")";


                if (fromLast)
                {
                    selectSql += "  and  LogID>" + Convert.ToString(_LastReadLogID);
                }
                else
                {
                    _myRadGridView.Rows.Clear();
                }

                if (bFilterWithVideo)
                {
                    selectSql += " and CameraID>0";
                }

                // Descending order combined with TOP keeps the newest events; the grid's Date sort
                // then shows them oldest first.
                selectSql += " order by EventDate desc";

                log.Debug("PopulateMonitoringGrid:: SQL: " + selectSql);

                
                log.Debug("Before CreateCommand");
                mySqlCommand = myDB.CreateCommand(selectSql);
                log.Debug("Before  ExecuteReader");
                myReader = mySqlCommand.ExecuteReader();


                if (myReader != null)
                {
    

                    log.Debug("myReader is not null");
                    // When there are no rows the loop is skipped but the reader is still closed
                    // below.
                    if (myReader.HasRows())
                    {
                        log.Debug("PopulateMonitoringGrid:: SQL Has rows");

                        while (myReader.Read())
                        {
                            
                            Bitmap cardholderImage;
                            Image thumbnailImage;
                            string filename = "";

                            string strImageFilename = myReader.GetString(6);
                            // An empty photo name leaves both the image and the stored filename
                            // empty; otherwise the name is appended to MainForm.portraitsDirPath.
                            if (strImageFilename != "")
                            {
                                filename = MainForm.portraitsDirPath + myReader.GetString(6);
                                FileInfo TheFile = new FileInfo(filename);

                                if (TheFile.Exists)
                                {
                                    cardholderImage = new Bitmap(filename);
                                    Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                                    // A 40x45 thumbnail is kept and the full bitmap is disposed at
                                    // once, so the grid does not hold the full-size image.
                                    thumbnailImage = cardholderImage.GetThumbnailImage(40, 45, myCallback, IntPtr.Zero);
                                    cardholderImage.Dispose();
                                }
                                else
                                {
                                    DebuggerSupport.Debugger.OutputDebugStringVarArg("Path {0} not found.\n", filename);
                                    thumbnailImage = null;
                                }
                            }
                            else
                            {
                                filename = "";
                                thumbnailImage = null;
                            }

                           
                            string firstName = myReader.GetString(3);
                            string lastName = myReader.GetString(4);

                            byte trnType = myReader.GetByte(8);
                            int iCameraID = myReader.GetInt32(7);

                            Image camImage;
                            if (iCameraID > 0)
                            {
                                camImage = (Image)resources.GetObject("video");
                            }
                            else
                            {
                                camImage = null;
                            }

                            GridViewDataRowInfo info = new GridViewDataRowInfo(_myRadGridView.MasterView);

                            info.Cells["EventName"].Value = myReader.GetString(1);
                            info.Cells["Reader"].Value = myReader.GetString(2);
                            info.Cells["FirstName"].Value = myReader.GetString(4);
                            info.Cells["LastName"].Value = myReader.GetString(3);
                            info.Cells["Date"].Value = (DateTime)myReader.GetDateTime(5);
                            info.Cells["Image"].Value = thumbnailImage;
                            info.Cells["CameraID"].Value = iCameraID;

                            info.Cells["ImageFilename"].Value = filename;
                            info.Cells["TrnType"].Value = trnType;
                            info.Cells["VideoImage"].Value = camImage;

                            // Stored as text; PopulateEvent converts it back with Convert.ToInt32.
                            info.Cells["CardholderID"].Value = myReader.GetInt32(9).ToString();


                            info.Cells["ReaderID"].Value = myReader.GetInt32(10);

                            _myRadGridView.Rows.Add(info);
                            log.Verbose("row added");

                            // Refreshes the table after each added row, so rows appear while the
                            // loop is still running.
                            _myRadGridView.TableElement.Update(GridUINotifyAction.DataChanged);

                            // Keeps the highest LogId read, the same way as the alarm loader, to
                            // mark where the next incremental load starts.
                            _LastReadLogID = Math.Max(myReader.GetInt32(0), _LastReadLogID);



                            if (fromLast)
                            {
                                EventFields eventFields = new EventFields();
                                PopulateEvent(eventFields, info);

                                NewRow(this, eventFields);
                            }
                        }
                    }

                    myReader.Close();
                }

                log.Debug("PopulateMonitoringGrid::Before GotoLastRow\n");
                // Runs after every monitoring load, full or incremental, so the view follows the
                // newest event.
                GotoLastRow();

            }
            catch (Exception ex)
            {
                if (myReader != null)
                    myReader.Close();
                log.Error("PopulateMonitoringGrid:" + ex.Message);
            }
        }

        #endregion

        #region alarm info fetching

        /// <summary>
        /// Copies the current alarm row's values into the ref parameters and returns true; returns
        /// false when no row is current and selected.
        /// </summary>
        public bool GetSelectedAlarm(ref short inputID, ref string InputName, ref string alarmType, ref bool acknowledged, ref int mode)
        {
            bool bHasInput = false;
            try
            {
                // A current row alone is not enough; it must also be selected, so a row left
                // current after the selection was cleared returns false.
                if (_myRadGridView.CurrentRow != null && _myRadGridView.CurrentRow.IsSelected && _myRadGridView.RowCount > 0)
                {
                    InputName = _myRadGridView.CurrentRow.Cells["Input"].Value.ToString();
                    inputID = Convert.ToInt16(_myRadGridView.CurrentRow.Cells["Inputid"].Value);
                    mode = Convert.ToInt16(_myRadGridView.CurrentRow.Cells["mode"].Value);

                    alarmType = _myRadGridView.CurrentRow.Cells["Alarm"].Value.ToString();

                    // Only an acknowledged byte equal to 1 gives true.
                    acknowledged = Convert.ToByte(_myRadGridView.CurrentRow.Cells["Acknowledged"].Value) == 1 ? true : false;
                    bHasInput = true;
                }
                else
                {
                    // Only acknowledged is reset here; the other ref arguments keep whatever
                    // values the caller passed in.
                    acknowledged = false;
                    bHasInput = false;
                }
            }
            catch (Exception ex)
            {

                log.Error("LogicalGrid::GetSelectedAlarm::" + ex.Message);
            }

            return bHasInput;
        }



        /// <summary>
        /// Supplied as the abort callback that GetThumbnailImage requires; returning true is its
        /// whole behavior.
        /// </summary>
        public bool ThumbnailCallback()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Grid behavior that turns a left-button drag on the current cell or a row header into a
        /// copy drag carrying the row's EventFields.
        /// </summary>
        private class MyGridBehavior : BaseGridBehavior
        {

            /// <summary>
            /// Where the left button went down; reset to Point.Empty whenever the mouse moves
            /// without the left button held.
            /// </summary>
            Point mouseDownPoint = Point.Empty;
            /// <summary>
            /// Records the press position before the default handling, which still runs for every
            /// button.
            /// </summary>
            public override bool OnMouseDown(System.Windows.Forms.MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    this.mouseDownPoint = e.Location;
                }
                return base.OnMouseDown(e);
            }

            public override bool OnMouseMove(System.Windows.Forms.MouseEventArgs e)
            {
                try
                {
                    // Moves without the left button clear the stored point and fall back to the
                    // default handling.
                    if (e.Button != MouseButtons.Left)
                    {
                        this.mouseDownPoint = Point.Empty;
                        return base.OnMouseMove(e);
                    }

                    // No drag starts while a cell is being edited, so editing gestures are not
                    // taken over by drag-and-drop.
                    if (!this.GridViewElement.IsInEditMode && this.ShouldBeginDrag(mouseDownPoint, e.Location))
                    {
                        RadElement element = this.GridControl.ElementTree.GetElementAtPoint(e.Location);
                        GridCellElement cell = element as GridCellElement;
                        // Only the current cell or a row header cell starts a drag; checking the
                        // type name lets row header cells qualify without referring to their type
                        // directly.
                        if (cell != null && (cell == this.GridViewElement.CurrentCell || cell.GetType().Name == "GridRowHeaderCellElement"))
                        {
                            DragObject dragObject = new DragObject();

                            EventFields eventFields = new EventFields();


                            // The grid's Tag was set to its LogicalGrid in the constructor, so the
                            // drag payload is built by the same PopulateEvent used for NewRow.
                            LogicalGrid logicalGrid = (LogicalGrid)GridControl.Tag;
                            logicalGrid.PopulateEvent(eventFields, cell.RowInfo);


                            dragObject.myEventField = eventFields;


                            // DoDragDrop blocks until the drop ends; returning true afterwards
                            // tells the grid the move was handled.
                            this.GridViewElement.ElementTree.Control.DoDragDrop(dragObject, DragDropEffects.Copy);

                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("LogicaGrid::OnMouseMove:: " + ex.Message);
                }

                return base.OnMouseMove(e);
            }

            private bool ShouldBeginDrag(Point current, Point capture)
            {
                Size dragSize = SystemInformation.DragSize;
                return true;
            }
        }
    }
}
