/*
 * Loads from the database which controller owns each input and each reader, and whether each
 * controller is active, then answers activity checks from those in-memory maps. The constructor
 * initialises and connects the database before the first Refresh. Refresh rebuilds all three maps,
 * and IsActive resolves an entity to its controller and tests that controller's active flag.
 */
namespace WindowsFormsApplication1
{
    using ConfigView;
    using Database;
    using log4net;
    using log4net.Config;
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class ACObjects
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Input ID to owning controller ID; ReaderController maps reader IDs the same way.
        /// </summary>
        private Dictionary<int, int> InputController;
        private Dictionary<int, int> ReaderController;
        /// <summary>
        /// Controller ID to the Active value from the controller table.
        /// </summary>
        private Dictionary<int, ControllerInfo> ControllersInfo;
        private class ControllerInfo
        {
            public short active;
        }
        private DB mDB;
        public ACObjects(DB myDB)
        {
            mDB = myDB;
            mDB.Init("ACObjects");
            myDB.Connect();
            Refresh();
        }
        public void Refresh()
        {
            // New maps are created before querying, so if a query throws partway through, the maps
            // hold only the rows read up to that point.
            InputController = new Dictionary<int, int>();
            ReaderController = new Dictionary<int, int>();
            ControllersInfo = new Dictionary<int, ControllerInfo>();
            string sql = "select ID, Controller from [input] ";
            try
            {
                DBCommand command = mDB.CreateCommand(sql);
                DBDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    int id = reader.GetInt32(0); //Inputs
                    int controller = reader.GetInt32(1);
                    // Add throws on a duplicate ID, and the catch below then skips every remaining
                    // row and table.
                    InputController.Add(id, controller);
                }
                reader.Close();

                sql = "select ID, Controller from reader ";
                command = mDB.CreateCommand(sql);
                reader = command.ExecuteReader();
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        int id = reader.GetInt32(0);
                        int controller = reader.GetInt32(1);
                        ReaderController.Add(id, controller);
                    }
                    reader.Close();
                }

                sql = "select ID, Active from controller ";
                command = mDB.CreateCommand(sql);
                reader = command.ExecuteReader();
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        int id = reader.GetInt32(0);
                        // Active is read as a byte; IsActive counts only the value 1 as active.
                        short active = reader.GetByte(1);
                        ControllerInfo ci = new ControllerInfo();
                        ci.active = active;
                        ControllersInfo.Add(id, ci);
                    }
                    reader.Close();
                }



            }
            catch (Exception e)
            {
                log.Error("Refresh::" + e.Message);
            }
        }
        /// <summary>
        /// Returns true only when the entity's controller has Active equal to 1. Example: reader 7
        /// maps to controller 3, whose Active is 1, so the result is true.
        /// </summary>
        public bool IsActive(int entityID, LogicalViewLogic.EntityType entityType)
        {
            try
            {
                int ID_Controller=0;
                if (entityType == LogicalViewLogic.EntityType.Reader)
                {
                    ID_Controller = ReaderController[entityID];
                }
                if (entityType == LogicalViewLogic.EntityType.Input)
                {
                    ID_Controller = InputController[entityID];
                }
                if (entityType == LogicalViewLogic.EntityType.Controller)
                {
                    ID_Controller = entityID;
                }
                // This check runs after the lookups, so for a reader or input the dictionary
                // lookup happens first; an ID of 0 never reports active.
                if (entityID == 0)
                {
                    return false;
                }
                // An unknown entity or controller ID throws KeyNotFoundException, which the catch
                // logs and turns into false; any other entity type leaves ID_Controller at 0 and
                // looks up controller 0.
                return ControllersInfo[ID_Controller].active == 1;
            }
            catch (Exception ex)
            {
                log.Error("IsActive::" + ex.Message);
                return false;
            }
        }
    }
}
