/*
 * Keeps door states and their cameras in step with the I/O strings reported for each controller.
 * The constructor loads two mappings from the database: one from controller-and-index keys to the
 * master and slave readers of a door, and one from readers to the cameras listed under them.
 * RefreshIOXml or UpdateXml then merges io strings into a cached XML document of ctr elements. For
 * each position in those strings they recompute the state of the readers mapped to it and return
 * the IDs of those readers' cameras. Both mapping loaders clear their collections and rebuild
 * them, so they can be called again to reload.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Database;


namespace WindowsFormsApplication1
{
    public class IOXml
    {
        /// <summary>
        /// Cached merge of every io string received. It stays empty until the first RefreshIOXml,
        /// and its root element must be io because all lookups use /io/ctrN paths.
        /// </summary>
        private XmlDocument myDoc = new System.Xml.XmlDocument();
        /// <summary>
        /// Each key is "controller!index", where index is a position in that controller's io
        /// string. Each value holds the master reader ID as Key and the slave reader ID as Value,
        /// with 0 meaning none. Example: controller 3 with input Num 1 and relay Num 1 gives keys
        /// "3!0" and "3!16".
        /// </summary>
        private Dictionary<string, KeyValuePair<int, int>>  ControllerToDoor = new Dictionary<string, KeyValuePair<int, int>>(); //<Controller Num,IN>, <DoorReader, doorSlaveReader>
        private Dictionary<int, List<string>> ReaderToCameras = new Dictionary<int, List<string>>(); //Reader ID to all Cameras from Logical view
        public Dictionary<string, int> CameraToReader = new Dictionary<string, int>(); //Camera ID, Reader ID 
        public Dictionary<int, ReaderInfo> ReadersInfo = new Dictionary<int, ReaderInfo>();   //KEY == reader ID ,VALUE == info about reader input and relay and controller

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


       /// <summary>
       /// myDoc is still empty at this point, so UpdateControllerToDoor finds no ctr nodes and sets
       /// no door states. Door states are first set by RefreshIOXml.
       /// </summary>
       public IOXml(DB connection )
        {
            try
            {
               UpdateControllerToDoor(connection);
               UpdateReaderToCameras(connection);
            }
            catch (Exception exc)
            {
                MessageBox.Show("IOXML::IOXML::"+exc.Message);
            }
        }

        /// <summary>
        /// Rebuilds ReadersInfo and ControllerToDoor from readers joined to their door-contact
        /// input and their first relay output. The inner joins leave out any reader that lacks
        /// either one. If an error occurs, the collections keep whatever rows were read before it.
        /// </summary>
        public void UpdateControllerToDoor(DB connection)
        {
            string query = "";
            ReadersInfo.Clear();
            ControllerToDoor.Clear();
            try
            {
                if (MainForm.myDBManager.databaseType == DatabaseType.SQL)
                {
                    query = "SELECT     Output.Num AS OutputNum, Input.Num AS InputNum, Reader.Controller, Reader.Name, Reader.ID, Reader.IsSlave  " +
                                     "FROM         Output INNER JOIN " +
                   " Reader ON Output.ID = Reader.Adr_Relay1 INNER JOIN " +
                    " Input ON Reader.DOOR_Contact = Input.ID ";

                }
                else
                {
                    query = "SELECT [Output].Num AS OutputNum, [Input].Num AS InputNum, Reader.Controller, Reader.Name, Reader.ID, Reader.IsSlave  " + 
                                    "FROM (Reader INNER JOIN [Output] ON Reader.Adr_Relay1 = [Output].ID) INNER JOIN " +
                                      " [Input] ON Reader.DOOR_Contact = [Input].ID; ";
                }

                DBCommand cmd = connection.CreateCommand(query);
                DBDataReader reader = cmd.ExecuteReader();

                if (reader != null)
                {
                    if (reader.HasRows())
                    {
                        while (reader.Read())
                        {
                            int controllerNumber = reader.GetInt32(2);
                            int inputNum = reader.GetInt32(1) - 1;  //dec for compatibility with IO String
                            // The relay position sits 15 past the raw Num, so Output.Num 1 maps to
                            // index 16 of the io string.
                            int outputNum = reader.GetInt32(0) + 15;
                            string readerName = reader.GetString(3);
                            int readerID = reader.GetInt32(4);
                            // Only a byte value of 1 marks a slave reader.
                            bool isSlave = (reader.GetByte(5) == 1 ? true : false);

                            // Each reader is registered under both its input index and its relay
                            // index, so a change at either position reaches it.
                            string key = controllerNumber + "!" + inputNum;
                            AddDoorToColletion(key, readerID, isSlave);

                            key = controllerNumber + "!" + outputNum;
                           AddDoorToColletion(key, readerID, isSlave);
                          

                            // Only the first row for each reader fills ReadersInfo. Later rows for
                            // the same ID still add their keys above.
                            if (!ReadersInfo.ContainsKey(readerID))
                            {
                                ReadersInfo.Add(readerID, new ReaderInfo(readerName, controllerNumber, inputNum, outputNum)); //fill readerInfo for further logic
                                //Get Strings from IOXml
                                XmlElement childNode = (XmlElement)myDoc.SelectSingleNode("/io/ctr" + controllerNumber);
                                {
                                    // When this runs as a reload after the io document has been
                                    // filled, it seeds the new ReaderInfo's state from the cached
                                    // string right away.
                                    if (childNode != null)
                                    {
                                        string ioString = childNode.GetAttribute("io");
                                        if (ioString != "")
                                        {
                                            SetReaderState(readerID, ioString);
                                        }
                                    }
                                }
                            }


                        }
                    }
                }
            }

            catch (Exception exc)
            {
                log.Error("UpdateControllerToReader::" + exc.Message);
            }
        }

        /// <summary>
        /// Master readers fill Key and slave readers fill Value of a shared pair, so a master and a
        /// slave on the same controller position share one entry. A second reader of the same kind
        /// replaces the earlier one. 0 marks an empty side, and UpdateReader skips IDs of 0 or
        /// less.
        /// </summary>
        private void AddDoorToColletion(string key, int readerID, bool isSlave)
        {
            KeyValuePair<int, int> kvp;
            if (ControllerToDoor.ContainsKey(key))
            {
                kvp = ControllerToDoor[key];
                if (isSlave)
                {
                    kvp = new KeyValuePair<int, int>(kvp.Key, readerID);
                }
                else
                {
                    kvp = new KeyValuePair<int, int>(readerID, kvp.Value);
                }
                ControllerToDoor[key] = kvp;
            }
            else
            {
                if(isSlave)
                {
                    kvp = new KeyValuePair<int, int>(0, readerID);
                }
                else
                {
                    kvp = new KeyValuePair<int, int>(readerID, 0);
                }
                ControllerToDoor.Add(key, kvp);
            }
        }



        #region updateReaderToCameras

        /// <summary>
        /// Rebuilds both camera mappings from LogicalView rows of entity type 3 whose parent row
        /// has entity type 2 and whose parent EntityID matches a reader ID.
        /// </summary>
        public void UpdateReaderToCameras(DB connection)
        {
            string query = "";
            CameraToReader.Clear();
            ReaderToCameras.Clear();
            try
            {
                if (MainForm.myDBManager.databaseType == DatabaseType.SQL)
                {
                    query = " SELECT     LogicalView.EntityID, Reader.ID " +
                        " FROM         LogicalView INNER JOIN " +
                                           " LogicalView AS LogicalView_1 ON LogicalView.pid = LogicalView_1.id INNER JOIN " +
                                           " Reader ON LogicalView_1.EntityID = Reader.ID " +
                        " WHERE     (LogicalView.EntityType = 3) and (LogicalView_1.EntityType = 2) " +
                        " ORDER BY LogicalView.id ";
                }
                else
                {
                    // cint converts the parent EntityID to an integer before it is compared with
                    // Reader.ID.
                    query = " SELECT     LogicalView.EntityID, Reader.ID " +
                       " FROM        ( LogicalView INNER JOIN " +
                                          " LogicalView AS LogicalView_1 ON LogicalView.pid = LogicalView_1.id) INNER JOIN " +
                                          "  Reader ON cint( LogicalView_1.EntityID) = Reader.ID " +
                       " WHERE     (LogicalView.EntityType = 3) and (LogicalView_1.EntityType=2)" +
                       " ORDER BY LogicalView.id;";
                }

                DBCommand cmd = connection.CreateCommand(query);
                DBDataReader reader = cmd.ExecuteReader();

                if (reader != null)
                {
                    if (reader.HasRows())
                    {
                        while (reader.Read())
                        {
                            string cameraID = reader.GetString(0);
                            int readerID = reader.GetInt32(1);

                            //Update ReaderTo Cameras collection
                            if (ReaderToCameras.ContainsKey(readerID))
                            {
                                // A camera listed more than once under the same reader is stored
                                // only once.
                                List<string> cameras = ReaderToCameras[readerID];
                                if (!cameras.Contains(cameraID))
                                {
                                    cameras.Add(cameraID);
                                }
                            }
                            else
                            {
                                List<string> cameras = new List<string>();
                                cameras.Add(cameraID);
                                ReaderToCameras.Add(readerID, cameras);
                            }


                            //Update CameraToReader collection
                            if (!CameraToReader.ContainsKey(cameraID))
                            {
                                // A camera listed under several readers keeps the first one in
                                // LogicalView.id order.
                                CameraToReader.Add(cameraID, readerID);
                            }

                        }
                    }
                }

            }

            catch (Exception exc)
            {
                log.Error("UpdateReaderToCameras::" + exc.Message);
            }
        }

        #endregion

        public bool CameraHasReader(string cameraID)
        {
            return ( (CameraToReader != null) && (CameraToReader.ContainsKey(cameraID) ) );
        }


        /// <summary>
        /// Returns the cached io string for one controller, or "" if that ctr element is absent. If
        /// the element has no io attribute, the resulting exception is caught and logged, and "" is
        /// returned.
        /// </summary>
        public string GetIOState(int ControllerID)
        {
            string ioString = "";
            try
            {
                //Get Strings from IOXml
                XmlElement childNode = (XmlElement)myDoc.SelectSingleNode("/io/ctr" + ControllerID.ToString());
                if (childNode != null)
                {
                    ioString = childNode.Attributes["io"].Value;
                }

            }
            catch (Exception exc)
            {
                log.Error("GetIOState::" + exc.Message);
            }

            return ioString;
        }

        /// <summary>
        /// On the first call the whole string becomes the cached document. Every call then merges
        /// the string with UpdateWOCompare set to true, so each index of each known ctr element is
        /// treated as changed and all mapped doors are recomputed. Returns null if parsing fails.
        /// </summary>
        public List<string> RefreshIOXml(string IOXmlString)
        {
            try
            {
                //initial fill of XML
                if (myDoc.InnerXml == "")
                {
                    myDoc.InnerXml = IOXmlString;
                }

                if (myDoc.HasChildNodes)
                {
                    bool updateWOCompare = true; //not first time
                    return UpdateXml(IOXmlString,updateWOCompare);
                }
                else
                {
                   
                    return null;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }

            return null;
        }

        /// <summary>
        /// partial has one root element whose children are ctr elements carrying an io attribute.
        /// Returns the camera IDs of every reader touched, possibly with repeats. Returns null if
        /// partial has no nodes or an error occurs before the list is created, and a partly filled
        /// list if an error stops the loop.
        /// </summary>
        public List<string> UpdateXml(string partial, bool UpdateWOCompare = false)
        {
            List<string> updatedCam = null;
            XmlDocument xdocPartial = new System.Xml.XmlDocument();
            string oldIO = "";
            string newIO = "";

            try
            {
                log.Debug("UpdateXML::Entered");
                xdocPartial.InnerXml = partial;

                if (xdocPartial.HasChildNodes)
                {
                    XmlNode ndOrg = xdocPartial.ChildNodes[0];
                    XmlNodeList ndlCtr = ndOrg.ChildNodes;
                    updatedCam = new List<string>();

                    foreach (XmlNode item in ndlCtr)
                    {

                        XmlElement element = (XmlElement)myDoc.SelectSingleNode("/io/" + item.Name);
                        // A controller seen here for the first time is only added to the cache.
                        // Its doors get no state update in this call because there is no old
                        // string to compare against.
                        if (element == null)
                        {
                            // Create the ctr? node
                            element = myDoc.CreateElement(item.Name);
                            if (item.Attributes["io"].Value != "")
                            {
                                XmlAttribute attr = myDoc.CreateAttribute("io");
                                attr.Value = item.Attributes["io"].Value;
                                element.Attributes.Append(attr);
                            }
                            myDoc.DocumentElement.AppendChild(element);
                        }
                        else
                        {
                            if (element.Attributes.Count > 0)
                            {
                                // The old string must be read before SetAttribute overwrites it.
                                oldIO = element.Attributes["io"].Value;
                            }
                            else
                            {
                                oldIO = "";
                            }
                            newIO = item.Attributes["io"].Value;
                            element.SetAttribute("io", newIO);

                            // Now that we have xml objects and strings, compare them byte by byte.
                            int ctrNumber = Convert.ToInt16(item.Name.Substring(3));
                            // Substring(3) drops the three-letter prefix, so "ctr12" gives 12.
                            // Only the common length of the two strings is compared. Example: old
                            // "0100" and new "0110" on ctr5 differ only at index 2, so only key
                            // "5!2" is looked up unless a full refresh is forced.
                            for (int i = 0; i < Math.Min(oldIO.Length, newIO.Length); i++)
                            {
                                if ((oldIO[i] != newIO[i]) | UpdateWOCompare)
                                {
                                    // Only indexes 0 to 39 are looked up in ControllerToDoor.
                                    if (i < 40)
                                    {
                                        string key = ctrNumber + "!" + i;
                                        if (ControllerToDoor.ContainsKey(key))
                                        {
                                            KeyValuePair<int, int> t_kvp = ControllerToDoor[key];
                                            UpdateDoorCams(t_kvp, newIO, ref updatedCam);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                log.Debug("UpdateXML::Exited");
            }
             catch (Exception exc)
            {
                log.Error("IOXML::UpdateXML::" + exc.Message);
                MessageBox.Show("IOXML::UpdateXML::" + exc.Message);
            }
            
            return updatedCam;
        }

        /// <summary>
        /// Updates the slave reader first, then the master. UpdateReader skips whichever side is 0.
        /// </summary>
        private void UpdateDoorCams(KeyValuePair<int, int> DoorReaders,string newIO,ref List<string> updatedCam)
        {
            int readerID = (Int32)DoorReaders.Value;  //for slave in
            UpdateReader(readerID, newIO, ref updatedCam);

            readerID = (Int32)DoorReaders.Key; //for door normal in
            UpdateReader(readerID, newIO, ref updatedCam);
        }

        /// <summary>
        /// Recomputes the reader's state from the full new string and appends all of its cameras. A
        /// camera is added once per changed index of its reader, so input and relay changes in one
        /// update add it twice.
        /// </summary>
        private void UpdateReader(int readerID,string newIO,ref List<string> updatedCam)
        {
            if (readerID > 0)
            {
                SetReaderState(readerID, newIO);
                
                //update list of changed cameras for further use
                if (ReaderToCameras.ContainsKey(readerID))
                {
                    foreach (string cameraID in ReaderToCameras[readerID])
                    {
                        updatedCam.Add(cameraID);
                    }
                }
            }
        }

        /// <summary>
        /// readerID must already be in ReadersInfo. The lookup sits outside the try, so a missing
        /// ID throws to the caller.
        /// </summary>
        public void SetReaderState(int readerID, string newIO)
        {
            int inputNum,  outputNum;

            ReaderInfo ri = ReadersInfo[readerID]; //it is reader info
            inputNum = ri.inputNum;
            outputNum = ri.outputNum;

            try
            {
                // The input character adds 1 and the relay character adds 2 when each is '1', and
                // the sum is then cast. Input '1' with relay '0' gives 1, and both '1' gives 3. A
                // string too short for either index throws; the error is logged with the string
                // and the previous state is kept.
                DoorState doorState = (DoorState)((Int16)((newIO[inputNum] == '1') ? 1 : 0) + (Int16)((newIO[outputNum] == '1') ? 2 : 0));
                ri.DoorState = doorState;
            }
           catch(Exception exc)
            {
                log.Error("SetReaderState::" + exc.Message + " newIO:" + newIO);      
            }

        }
    }
}
