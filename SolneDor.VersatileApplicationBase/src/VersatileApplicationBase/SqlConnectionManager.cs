/*
 * Keeps one SqlConnection per instance and hands it out open, creating it again when it is
 * missing, closed or broken. GetOpenConnection and the ConnectionString setter take the SyncObj
 * lock around their whole work, and ForceConnectionClose takes it around the close, so creating,
 * replacing and closing MyConnection do not interleave between threads. Setting a different
 * connection string closes the current connection, so the next GetOpenConnection opens one with
 * the new string. Handlers attached when the connection is created log state changes and server
 * messages. The Disposed handler clears the field, so a disposed connection is replaced on the
 * next call.
 */
using SolneDor.Base;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace SolneDor.VersatileApplicationBase
{
    public class SqlConnectionManager
    {
        /// <summary>
        /// Null until the first successful GetOpenConnection, and again after a failed open, after
        /// ForceConnectionClose or after the connection has been disposed.
        /// </summary>
        public SqlConnection MyConnection;

        private Logger Log = LoggerFactory.GetLogger(typeof(SQLConnector));
        private Logger SqlLog = LoggerFactory.GetLogger(typeof(SQLConnector));

        private object SyncObj = new object();

        private string ConnectionStringProperty = string.Empty;

        /// <summary>
        /// Counts GetOpenConnection calls, but only while Info logging is on; statistics are logged
        /// each time the count passes StatistikCounterMax.
        /// </summary>
        private int StatistikCounter = 0;
        private int StatistikCounterMax = 20;

        public SqlConnectionManager()
        {

        }


        /// <summary>
        /// Closes SQL-Connection on Destroying the whole Object!
        /// </summary>
        ~SqlConnectionManager()
        {
            // Runs on the finalizer thread without taking SyncObj; any exception is logged so that
            // none escapes the finalizer.
            try
            {
                if (MyConnection != null)
                {
                    MyConnection.Close();
                    MyConnection.Dispose();
                }
            }
            catch (Exception e)
            {
                SqlLog.Error("Shutting down.", e.Message);
            }
        }

        /// <summary>
        /// Returns Conenction and (re-)creates it if necessary
        /// </summary>
        public SqlConnection GetOpenConnection()
        {
            // The check, the creation and the statistics logging all run under one lock, so two
            // callers cannot each create a connection.
            lock (SyncObj)
            {
                // A closed or broken connection is disposed and nulled first, so the null check
                // below builds a new one; a connection in any other state is returned as it is.
                if (MyConnection != null && (MyConnection.State == System.Data.ConnectionState.Closed || MyConnection.State == System.Data.ConnectionState.Broken))
                {
                    ForceConnectionClose();
                }
                if (MyConnection == null)
                {
                    try
                    {
                        MyConnection = new SqlConnection(ConnectionStringProperty);

                        // With FireInfoMessageEventOnUserErrors set, low-severity server errors
                        // arrive through ConnectionInfoMessage instead of being thrown, which is
                        // why that handler logs at error level.
                        MyConnection.InfoMessage += ConnectionInfoMessage;
                        MyConnection.FireInfoMessageEventOnUserErrors = true;

                        MyConnection.StateChange += ConnectionStateChange;
                        MyConnection.Disposed += MyConnectionDisposed;

                        // Statistics must be enabled on the connection for RetrieveStatistics
                        // below to return collected counters.
                        MyConnection.StatisticsEnabled = true;
                        MyConnection.Open();
                        SqlLog.Debug("GetOpenConnection", "Connection to SQL DB established [" + GetLoggableConnectionString() + "].");
                    }
                    catch (SqlException e)
                    {
                        SqlLog.Error("GetOpenConnection", "Opening Connection [" + GetLoggableConnectionString() + "] : " + e.Message);
                        // On failure the half-built connection is dropped and the method returns
                        // null, so callers must check the result.
                        MyConnection = null;
                    }
                    catch (Exception e)
                    {
                        SqlLog.Error("GetOpenConnection", "Opening Connection [" + GetLoggableConnectionString() + "] : " + e.Message);
                        MyConnection = null;
                    }
                }

                if (Log.IsInfoEnabled())
                {
                    // The counter is incremented first and then wrapped. With a maximum of 20 it
                    // reaches 21 on the 21st call, becomes 21 % 20 = 1, and the statistics are
                    // logged; the next log comes 20 calls later, when it reaches 21 again.
                    if (++StatistikCounter > StatistikCounterMax)
                    {
                        StatistikCounter %= StatistikCounterMax;
                        try
                        {
                            Hashtable statistics = null; ;


                            try
                            {
                                if (MyConnection != null)
                                {
                                    statistics = (Hashtable)MyConnection.RetrieveStatistics();
                                }
                            }
                            catch (Exception e)
                            {
                                Log.Error("GetOpenConnection", "Retrieving Statistics: " + e.Message);
                            }

                            if (statistics != null)
                            {
                                foreach (object key in statistics.Keys)
                                {
                                    // Each key is left-aligned in 20 characters and each value
                                    // right-aligned in 6, so a 13-character key gets 7 spaces of
                                    // padding and a value of 512 is preceded by 3 spaces.
                                    Log.Info("GetOpenConnection", string.Format("[{0,-20} : {1,6}]", key, statistics[key]));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // An error while logging the statistics is logged and swallowed, so
                            // the connection is still returned.
                            Log.Error("GetOpenConnection", "Logging Statistics: " + e.Message);
                        }
                    }
                }
            }
            return MyConnection;
        }

        /// <summary>
        /// Returns the connection string with its password masked
        /// </summary>
        private string GetLoggableConnectionString()
        {
            // Parses the string with SqlConnectionStringBuilder and rewrites only a non-empty
            // Password, so the password does not reach the log; a string the builder cannot parse
            // gives an empty result instead of an exception.
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionStringProperty);
                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "*****";
                }
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Setting the same value keeps the open connection; a different value closes it under the
        /// lock before the new string is stored, so the old connection is not reused with the new
        /// string.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return ConnectionStringProperty;
            }

            set
            {
                lock (SyncObj)
                {
                    if (!ConnectionStringProperty.Equals(value))
                    {
                        ForceConnectionClose();

                        ConnectionStringProperty = value;
                    }
                }
            }
        }

        /// <summary>
        /// Forces Closure of current Connection
        /// </summary>
        public void ForceConnectionClose()
        {
            // Dispose raises the connection's Disposed event, so MyConnectionDisposed runs on this
            // thread before the next line, detaches the handlers and already nulls MyConnection.
            // The lock is reentrant, so calling this method from GetOpenConnection or from the
            // setter while holding SyncObj does not block.
            try
            {
                if (MyConnection != null)
                {
                    lock (SyncObj)
                    {
                        MyConnection.Close();
                        MyConnection.Dispose();
                        MyConnection = null;
                    }
                }
            }
            catch (Exception e)
            {
                SqlLog.Error("ForceConnectionClose", "Closing Connection: " + e.Message);
                // The field is cleared even when Close or Dispose throws, so the next
                // GetOpenConnection builds a fresh connection.
                MyConnection = null;
            }
        }

        /// <summary>
        /// Logs Connection Object has been Disposed (by MSSQL-Server for Instance)
        /// </summary>
        protected void MyConnectionDisposed(object sender, EventArgs e)
        {
            SqlLog.Debug("MyConnectionDisposed", "SQL Connection Disposed.");
            // The handlers are detached before the field is cleared, so the disposed object no
            // longer calls back into this manager.
            if (MyConnection != null)
            {
                MyConnection.InfoMessage -= ConnectionInfoMessage;
                MyConnection.StateChange -= ConnectionStateChange;
                MyConnection.Disposed -= MyConnectionDisposed;
            }
            MyConnection = null;
        }

        protected void ConnectionStateChange(object sender, StateChangeEventArgs e)
        {
            SqlLog.Debug("ConnectionStateChange", "ConnectionState changes from [" + e.OriginalState + "] to [" + e.CurrentState + "]");
        }

        protected void ConnectionInfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // Receives server messages, including the user errors routed here by
            // FireInfoMessageEventOnUserErrors; a summary line is followed by one line per
            // SqlError giving its number and procedure.
            SqlLog.Error("ConnectionInfoMessage", "[" + e.Source + "] - " + e.Message);
            foreach (SqlError sqlError in e.Errors)
            {
                SqlLog.Error("ConnectionInfoMessage", sqlError.Message + " [" + sqlError.Number + "] in " +
                             sqlError.Procedure);
            }
        }

    }
}
