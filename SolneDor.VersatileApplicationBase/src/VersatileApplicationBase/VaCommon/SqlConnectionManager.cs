/*
 * Keeps one SqlConnection per instance, opened lazily and shared by its callers, with _syncObj
 * guarding the connection and the connection string. GetOpenConnection replaces a closed or broken
 * connection, attaches logging handlers and opens it; while info logging is on, it also logs
 * connection statistics at intervals. Setting a different ConnectionString closes the held
 * connection, so the next GetOpenConnection opens one with the new string. When the connection is
 * disposed, MyConnectionDisposed detaches the handlers and clears the field, and the finalizer
 * closes any connection still held.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    /// <summary>
    /// Manage the Connection to the SQL DB of the parent class
    /// </summary>
    public class SqlConnectionManager
    {
        #region private Attributes
        private ILogger _log = LoggerFactory.GetLogger(typeof(SQLConnector));

        private ILogger _sqlLog = LoggerFactory.GetLogger(typeof(SQLConnector));

        private object _syncObj = new object();

        private string _connectionStringProperty = string.Empty;

        /// <summary>
        /// Counts GetOpenConnection calls made while info logging is on; statistics are logged each
        /// time the count passes _statisticCounterMax.
        /// </summary>
        private int _statisticCounter;

        private int _statisticCounterMax = 20;

        #endregion


        #region public Attributes

        /// <summary>
        /// May be null before the first GetOpenConnection, after a failed open or after a close; a
        /// live connection is obtained through GetOpenConnection.
        /// </summary>
        public SqlConnection MyConnection;

        public string ConnectionString
        {
            get
            {
                return _connectionStringProperty;
            }
            set
            {
                lock (_syncObj)
                {
                    // Setting the same string again keeps the current connection.
                    // ForceConnectionClose takes _syncObj again, which works because a lock can be
                    // re-entered by the thread that already holds it.
                    if (!_connectionStringProperty.Equals(value))
                    {
                        // close old connection
                        ForceConnectionClose();
                        _connectionStringProperty = value;
                    }
                }
            }
        }

        #endregion


        #region CTOR
        /// <summary>
        /// Constructor
        /// </summary> 
        public SqlConnectionManager()
        {
        }

        /// <summary>
        /// Probably the destructor will not be called after a simple 'NULL'
        /// so in any event we close the connection.
        /// </summary>
        ~SqlConnectionManager()
        {
            // Runs on the finalizer thread without taking _syncObj; any failure is logged and
            // swallowed.
            try
            {
                if (MyConnection != null)
                {
                    MyConnection.Close();
                    MyConnection.Dispose();
                }
            }
            catch (Exception ex)
            {
                _sqlLog.Error("Shutting down.", ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Opens the SolneDor SQL DB Connection if not yet allready opened.
        /// </summary>
        /// <returns>the open connection; null on error</returns>
        public SqlConnection GetOpenConnection()
        {
            // A connection is created when none is held or the held one is closed or broken; any
            // other instance is returned as it stands. If opening fails, the field is reset and null is returned.
            lock (_syncObj)
            {
                // Only Closed and Broken connections are replaced; states such as Connecting or
                // Executing are returned as they are.
                if (MyConnection != null && (MyConnection.State == System.Data.ConnectionState.Closed || MyConnection.State == System.Data.ConnectionState.Broken))
                {
                    ForceConnectionClose();
                }
                if (MyConnection == null)
                {
                    try
                    {
                        MyConnection = new SqlConnection(_connectionStringProperty);
                        // Handlers are attached before Open so that the Closed-to-Open state
                        // change is logged. StatisticsEnabled must be true for RetrieveStatistics
                        // to report values.
                        MyConnection.InfoMessage += ConnectionInfoMessage;
                        MyConnection.FireInfoMessageEventOnUserErrors = true;
                        MyConnection.StateChange += ConnectionStateChange;
                        MyConnection.Disposed += MyConnectionDisposed;
                        MyConnection.StatisticsEnabled = true;
                        MyConnection.Open();
                        _sqlLog.Debug("GetOpenConnection", "Connection to SQL DB established.");
                    }
                    catch (SqlException sqex)
                    {
                        // On failure the field is reset, so this call returns null and the next
                        // call tries to open again.
                        _sqlLog.Error("GetOpenConnection", "Opening Connection : " + sqex.Message);
                        MyConnection = null;
                    }
                    catch (Exception ex)
                    {
                        _sqlLog.Error("GetOpenConnection", "Opening Connection : " + ex.Message);
                        MyConnection = null;
                    }
                }
                if (_log.IsInfoEnabled())
                {
                    if (++_statisticCounter > _statisticCounterMax)
                    {
                        // Example: the counter starts at 0 and reaches 21 on the 21st call, which
                        // logs and wraps it to 21 % 20 = 1. It next exceeds 20 after 20 more
                        // calls, so statistics are logged on calls 21, 41, 61 and so on.
                        _statisticCounter %= _statisticCounterMax;
                        try
                        {
                            Hashtable hashtable = null;
                            try
                            {
                                if (MyConnection != null)
                                {
                                    hashtable = (Hashtable)MyConnection.RetrieveStatistics();
                                }
                            }
                            catch (Exception e)
                            {
                                _log.Error("GetOpenConnection", "Retrieving Statistics: " + e.Message);
                            }

                            if (hashtable != null)
                            {
                                foreach (object key in hashtable.Keys)
                                {
                                    // Each statistic is logged with its name left-aligned in 20
                                    // characters and its value right-aligned in 6.
                                    _log.Info("GetOpenConnection", string.Format("[{0,-20} : {1,6}]", key, hashtable[key]));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            _log.Error("GetOpenConnection", "Logging Statistics: " + e.Message);
                        }
                    }
                }
            }
            return MyConnection;
        }

        /// <summary>
        /// Closes the SolneDor SQL Connection by force.
        /// </summary>
        public void ForceConnectionClose()
        {
            try
            {
                // _syncObj is taken only when a connection is held; if Close or Dispose throws,
                // the error is logged and the field is still cleared.
                if (MyConnection != null)
                {
                    lock (_syncObj)
                    {
                        MyConnection.Close();
                        // Dispose raises the Disposed event, so MyConnectionDisposed runs here on
                        // the same thread and has already detached the handlers and cleared the
                        // field.
                        MyConnection.Dispose();
                        MyConnection = null;
                    }
                }
            }
            catch (Exception ex)
            {
                _sqlLog.Error("ForceConnectionClose", "Closing Connection: " + ex.Message);
                MyConnection = null;
            }
        }

        /// <summary>
        /// Detaches the event handlers when the connection is disposed.
        /// </summary>
        protected void MyConnectionDisposed(object sender, EventArgs e)
        {
            _sqlLog.Debug("MyConnectionDisposed", "SQL Connection Disposed.");
            // Detaches from the connection held in the field, not from sender, and then clears the
            // field.
            if (MyConnection != null)
            {
                MyConnection.InfoMessage -= ConnectionInfoMessage;
                MyConnection.StateChange -= ConnectionStateChange;
                MyConnection.Disposed -= MyConnectionDisposed;
            }
            MyConnection = null;
        }

        /// <summary>
        /// Logs a State Change on Debug
        /// </summary>
        protected void ConnectionStateChange(object sender, StateChangeEventArgs e)
        {
            _sqlLog.Debug("ConnectionStateChange", "ConnectionState changes from [" + e.OriginalState.ToString() + "] to [" + e.CurrentState.ToString() + "]");
        }

        /// <summary>
        /// Logs an ConnectionInfoMessage
        /// </summary>
        protected void ConnectionInfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // Because FireInfoMessageEventOnUserErrors is set on open, lower-severity server
            // errors arrive here instead of as exceptions. The message and each SqlError with its
            // number and procedure are logged at Error level.
            _sqlLog.Error("ConnectionInfoMessage", "[" + e.Source + "] - " + e.Message);
            foreach (SqlError sqlerr in e.Errors)
            {
                _sqlLog.Error("ConnectionInfoMessage", sqlerr.Message + " [" + sqlerr.Number.ToString() + "] in " + sqlerr.Procedure);
            }
        }
    }
}
