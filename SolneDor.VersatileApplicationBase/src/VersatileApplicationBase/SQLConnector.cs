/*
 * Writes one record per call to SQL Server, either as a parameterized INSERT into a configurable
 * table or through a fixed stored procedure, and everything after Write runs asynchronously. Write
 * picks the path: an empty Database selects the stored procedure and a non-empty one selects the
 * INSERT. Each path builds its SqlCommand on a thread-pool thread through an asynchronous delegate
 * and takes an open connection from the shared SqlConnectionManager. It then starts a transaction,
 * begins an asynchronous execute, and commits or rolls back in the completion callback. The
 * Server, Username, Password and Database setters keep the manager's connection string current.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public class SQLConnector
    {
        #region Delegates

        /// <summary>
        /// Matches PrepareQuery so that it can run through BeginInvoke; the delegate instance also
        /// travels as the async state, so EndPrepareQuery can call EndInvoke on it.
        /// </summary>
        private delegate SqlCommand PrepareQueryDelegate(string lp, DateTime time, int ctype);

        /// <summary>
        /// Matches PrepareStoredProcedure and is used the same way, with
        /// EndPrepareConnectionForStoredProcedure as the callback.
        /// </summary>
        private delegate SqlCommand PrepareStoredProcedureDelegate(string numberplate, string lastseen);

        #endregion

        /// <summary>
        /// Server, user and password start empty, so the first connection string is built from
        /// empty values until the properties are set.
        /// </summary>
        public SQLConnector() : this("", "", "")
        {
        }

        private Logger Log = LoggerFactory.GetLogger(typeof(SQLConnector));
        private Logger SqlLog = LoggerFactory.GetLogger(typeof(SQLConnector));
        /// <summary>
        /// Holds the connection string and hands out open connections to both command paths;
        /// UpdateConnectionString is where its ConnectionString is written.
        /// </summary>
        private SqlConnectionManager connMgr = new SqlConnectionManager();
        private string ServerProperty = "";
        private string UsernameProperty = "";
        private string PasswordProperty = "";
        /// <summary>
        /// An empty value leaves Initial Catalog out of the connection string and sends Write down
        /// the stored procedure path.
        /// </summary>
        private string DatabaseProperty = "";
        /// <summary>
        /// Table name placed into the INSERT text by PrepareQuery; it is not part of the connection
        /// string.
        /// </summary>
        private string DataTableProperty = "";

        /// <summary>
        /// The constructor builds the connection string from the given values; a later property
        /// change rebuilds it only when it actually alters a value.
        /// </summary>
        public SQLConnector(string server, string user, string pass)
        {
            ServerProperty = server;
            UsernameProperty = user;
            PasswordProperty = pass;
            // The fields are assigned directly rather than through the setters, so this explicit
            // call is what builds the first connection string.
            UpdateConnectionString();

            if (Log.IsDebugEnabled())
            {
                // The password is left out of this log line.
                Log.Debug("SQLConnector Constructor", "Initialized with server|user : [" + server + "|" + user + "]");
            }
        }


        public string Server
        {
            get { return ServerProperty; }
            set
            {
                string old = ServerProperty;
                ServerProperty = value;

                if (Log.IsDebugEnabled()) Log.Debug("Server", "[Server] changed from [" + old + "] to [" + ServerProperty + "].");

                // Assigning the same value again skips the rebuild; string.Equals compares
                // ordinally, so a change in letter case counts as a change.
                if (!old.Equals(value))
                    UpdateConnectionString();
            }
        }

        public string Username
        {
            get { return UsernameProperty; }
            set
            {
                string old = UsernameProperty;
                UsernameProperty = value;

                if (Log.IsDebugEnabled()) Log.Debug("Username", "[Username] changed from [" + old + "] to [" + UsernameProperty + "].");

                if (!old.Equals(value))
                    UpdateConnectionString();
            }
        }

        public string Password
        {
            get { return PasswordProperty; }
            set
            {
                string old = PasswordProperty;
                PasswordProperty = value;

                // Unlike the other setters, this log line carries neither the old nor the new
                // value.
                if (Log.IsDebugEnabled()) Log.Debug("Password", "[Password] changed.");

                if (!old.Equals(value))
                    UpdateConnectionString();
            }
        }

        public string Database
        {
            get { return DatabaseProperty; }
            set
            {
                string old = DatabaseProperty;
                DatabaseProperty = value;

                if (Log.IsDebugEnabled()) Log.Debug("Database", "[Database] changed from [" + old + "] to [" + DatabaseProperty + "].");

                if (!old.Equals(value))
                    UpdateConnectionString();
            }
        }

        public string DataTable
        {
            get { return DataTableProperty; }
            set
            {
                string old = DataTableProperty;
                DataTableProperty = value;

                if (Log.IsDebugEnabled()) Log.Debug("DataTable", "[DataTable] changed from [" + old + "] to [" + DataTableProperty + "].");

                // The rebuild yields the same string, because DataTable does not take part in it.
                if (!old.Equals(value))
                    UpdateConnectionString();
            }
        }

        /// <summary>
        /// Opens its own SqlConnection outside the manager, building the same string as
        /// UpdateConnectionString, and attaches the logging handlers only after Open has succeeded.
        /// </summary>
        [Obsolete]
        private SqlConnection OpenConnection()
        {
            SqlConnection conn = null;
            String connStr = "";

            connStr += ("Data Source=" + ServerProperty + ";");
            connStr += ("User ID=" + UsernameProperty + ";");
            connStr += ("Password=" + PasswordProperty);


            if (DatabaseProperty.Length > 0)
            {
                connStr += (";Initial Catalog=" + DatabaseProperty);
            }
            //To allow asynchronus database pumping
            connStr += ";Asynchronous Processing=true";

            conn = new SqlConnection(connStr);

            try
            {
                conn.Open();

                conn.InfoMessage += ConnectionInfoMessage;
                conn.StateChange += Connection_StateChange;
            }
            catch (SqlException se)
            {
                if (SqlLog.IsErrorEnabled())
                {
                    SqlLog.Error("OpenConnection", se.Message);
                }
                else
                {
                    Log.Error("OpenConnection", se.Message);
                }
            }
            catch (Exception e)
            {
                Log.Error("OpenConnection", e.Message);
                CloseConnection(conn);
            }

            return conn;
        }

        /// <summary>
        /// Logs each state transition at debug level while attached, without checking
        /// IsDebugEnabled first.
        /// </summary>
        protected void Connection_StateChange(object sender, StateChangeEventArgs e)
        {
            SqlLog.Debug("OpenConnection", "ConnectionState changes from [" + e.OriginalState + "] to [" + e.CurrentState + "]");
        }

        /// <summary>
        /// Writes the info message, and then each SqlError it carries with its number and
        /// procedure, all at error level.
        /// </summary>
        protected void ConnectionInfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            SqlLog.Error("ConnectionInfoMessage", "[" + e.Source + "] - " + e.Message);

            foreach (SqlError se in e.Errors)
            {
                SqlLog.Error("ConnectionInfoMessage",
                    se.Message + " [" + se.Number + "] in " + se.Procedure);
            }
        }

        /// <summary>
        /// Both handlers are detached before Close, so the final transition to Closed is not
        /// logged; Dispose sits after the try block, so it runs even when Close throws.
        /// </summary>
        private void CloseConnection(SqlConnection conn)
        {
            if (conn != null)
            {
                try
                {
                    conn.InfoMessage -= ConnectionInfoMessage;
                    conn.StateChange -= Connection_StateChange;
                    conn.Close();
                }
                catch (Exception e)
                {
                    if (SqlLog.IsErrorEnabled())
                    {
                        SqlLog.Error("", e.Message);
                    }
                    else
                    {
                        Log.Error("", e.Message);
                    }
                }

                conn.Dispose();
                conn = null;
            }
        }

        /// <summary>
        /// Example: Server "srv", Username "u", Password "p" and Database "db" give Data
        /// Source=srv;User ID=u;Password=p;Initial Catalog=db;Asynchronous Processing=true, and
        /// with an empty Database the Initial Catalog part is left out.
        /// </summary>
        private void UpdateConnectionString()
        {
            String connStr = "";

            connStr += ("Data Source=" + ServerProperty);
            connStr += (";User ID=" + UsernameProperty);
            connStr += (";Password=" + PasswordProperty);

            if (DatabaseProperty.Length > 0)
            {
                connStr += (";Initial Catalog=" + DatabaseProperty);
            }
            //To allow asynchronus database pumping
            connStr += ";Asynchronous Processing=true";

            connMgr.ConnectionString = connStr;
        }

        /// <summary>
        /// Begins a named transaction on the command's connection and binds it to the command.
        /// SqlClient refuses to execute a command on a connection with a pending local transaction
        /// unless the command carries that transaction. Returns false after logging if the
        /// connection is null, closed or refuses the transaction.
        /// </summary>
        private bool TransactStart(SqlCommand cmd)
        {
            bool rv = true;
            SqlTransaction t = null;
            try
            {
                // Guid.ToString() gives 36 characters including hyphens, and the first 32 of them
                // become the name.
                String name = Guid.NewGuid().ToString().Substring(0, 32);
                t = cmd.Connection.BeginTransaction(name);
                cmd.Transaction = t;
            }
            catch (Exception e)
            {
                // t is still null when BeginTransaction itself threw, so the brackets are then
                // empty.
                Log.Error("TransactStart", "Starting Transaction [" + t + "]: " + e.Message);
                rv = false;
            }

            return rv;
        }

        /// <summary>
        /// Commit and rollback failures are logged, not rethrown, so the completion callbacks that
        /// call these finish normally.
        /// </summary>
        private void TransactCommit(SqlTransaction t)
        {
            try
            {
                t.Commit();
            }
            catch (Exception e)
            {
                Log.Error("TransactCommit", "Committing Transaction: " + e.Message);
            }
        }

        private void TransactRollback(SqlTransaction t)
        {
            try
            {
                t.Rollback();
            }
            catch (Exception e)
            {
                Log.Error("TransactRollback", "Rolling Back Transaction: " + e.Message);
            }
        }

        #region SQL

        /// <summary>
        /// Null commands, which the prepare steps return when no open connection was available, are
        /// ignored. Only the start of the execute happens here, so the exceptions caught are those
        /// raised synchronously by BeginExecuteNonQuery; server errors surface later in
        /// EndNonQueryExecute.
        /// </summary>
        private void BeginNonQueryExecute(SqlCommand cmd)
        {
            if (cmd != null)
            {
                if (TransactStart(cmd))
                {
                    try
                    {
                        if (SqlLog.IsDebugEnabled())
                        {
                            SqlLog.Debug("BeginNonQueryExecute", "Beginning SQL-Query with Query-String:\n[" + cmd.CommandText + "]");
                        }
                        cmd.BeginExecuteNonQuery(EndNonQueryExecute, cmd);
                    }
                    catch (SqlException se)
                    {
                        TransactRollback(cmd.Transaction);
                        if (SqlLog.IsErrorEnabled())
                        {
                            SqlLog.Error("BeginNonQueryExecute", se.Message);
                        }
                        else
                        {
                            Log.Error("BeginNonQueryExecute", se.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        TransactRollback(cmd.Transaction);
                        Log.Error("BeginNonQueryExecute", e.Message);
                    }
                }
                else
                {
                    // When no transaction could be started, the manager's connection is
                    // force-closed and the command is dropped without writing anything.
                    connMgr.ForceConnectionClose();
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The commit happens only after EndExecuteNonQuery succeeds;
        /// if it throws, the error is logged and the transaction is rolled back.
        /// </summary>
        private void EndNonQueryExecute(IAsyncResult ar)
        {
            SqlCommand cmd = (SqlCommand)ar.AsyncState;

            try
            {
                // EndExecuteNonQuery rethrows any error from the execution, which sends control to
                // the catch block.
                int rowsAffected = cmd.EndExecuteNonQuery(ar);
                TransactCommit(cmd.Transaction);

                if (SqlLog.IsDebugEnabled())
                {
                    SqlLog.Debug("EndNonQueryExecute",
                        "[" + rowsAffected + "] row - SQL-Query with Query-String:\n[" + cmd.CommandText + "]");
                }
                else
                {
                    // At levels above debug, a short summary is logged at Info instead of the full
                    // command text.
                    SqlLog.Info("EndNonQueryExecute", "Transaction committed. Affected [" + rowsAffected + "] records.");
                }
            }
            catch (Exception e)
            {
                TransactRollback(cmd.Transaction);
                SqlLog.Error("EndNonQueryExecute", "End Sql Transaction: " + e.Message);
            }
        }

        /// <summary>
        /// Returns at once: PrepareQuery runs on a thread-pool thread, and EndPrepareQuery is
        /// called when it finishes.
        /// </summary>
        private void BeginPrepareQuery(string lp, DateTime time, int ctype)
        {
            PrepareQueryDelegate pqd = PrepareQuery;
            pqd.BeginInvoke(lp, time, ctype, EndPrepareQuery, pqd);
        }

        private SqlCommand PrepareQuery(string lp, DateTime time, int ctype)
        {
            // With no open connection the method returns null, and the chain stops in
            // BeginNonQueryExecute.
            SqlConnection conn = connMgr.GetOpenConnection();
            SqlCommand cmd = null;

            if (conn != null)
            {
                cmd = conn.CreateCommand();
                cmd.Connection = conn;

                string country = "fail";
                try
                {

                    // If the lookup throws, the Country column receives the literal "fail".
                    country = CountryCodeUtils.GetCountryCodeFromArh(ctype).ToString();
                }
                catch {
                    Log.Error("PrepareQuery", $"Get Country Code Failure");
                }

                // The three values go in as parameters, while the table name comes from the
                // DataTable property.
                cmd.CommandText = "Insert into "+DataTable + " (NumberPlate, LastSeen, Country) VALUES (@NumberPlate, @LastSeen, @Country)";
                // A null plate is stored as an empty string.
                cmd.Parameters.AddWithValue("@NumberPlate", lp ?? "");
                // LastSeen is sent as day-month-year text with seconds precision rather than as a
                // DateTime, so milliseconds are dropped.
                cmd.Parameters.AddWithValue("@LastSeen", time.ToString("dd-MM-yyyy HH:mm:ss"));
                cmd.Parameters.AddWithValue("@Country", country);
            }

            return cmd;
        }

        private void EndPrepareQuery(IAsyncResult ar)
        {
            PrepareQueryDelegate cmd = ar.AsyncState as PrepareQueryDelegate;

            if (cmd != null)
            {
                // EndInvoke returns the command built by PrepareQuery, or rethrows an exception
                // PrepareQuery raised; a null command is passed on and ignored by
                // BeginNonQueryExecute.
                SqlCommand c = cmd.EndInvoke(ar);
                BeginNonQueryExecute(c);
            }
        }

        private void SendSqlCommand(string lp, DateTime time, int ctype)
        {
            BeginPrepareQuery(lp, time, ctype);
        }

        #endregion

        #region SP

        /// <summary>
        /// Unlike BeginNonQueryExecute, this method does not check for a null command;
        /// EndPrepareConnectionForStoredProcedure filters null out before calling it.
        /// </summary>
        private void BeginExecute(SqlCommand cmd)
        {
            if (TransactStart(cmd))
            {
                try
                {
                    if (SqlLog.IsDebugEnabled())
                    {
                        SqlLog.Debug("BeginExecute", "Beginning Stored Procedure with Query-String:\n[" + cmd.CommandText + "]");
                    }
                    cmd.BeginExecuteReader(EndExecute, cmd);
                }
                catch (SqlException se)
                {
                    TransactRollback(cmd.Transaction);
                    if (SqlLog.IsErrorEnabled())
                    {
                        SqlLog.Error("BeginExecute", se.Message);
                    }
                    else
                    {
                        Log.Error("BeginExecute", se.Message);
                    }
                }
                catch (Exception e)
                {
                    TransactRollback(cmd.Transaction);
                    Log.Error("BeginExecute", e.Message);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; an exception from EndExecuteReader is logged in this
        /// method. The reader is closed before the commit.
        /// </summary>
        private void EndExecute(IAsyncResult ar)
        {
            SqlCommand cmd = (SqlCommand)ar.AsyncState;
            try
            {
                SqlDataReader sdr = cmd.EndExecuteReader(ar);
                sdr.Close();
                TransactCommit(cmd.Transaction);

                // RecordsAffected can still be read after the reader has been closed.
                SqlLog.Info("EndExecute", "Transaction committed. Affected [" + sdr.RecordsAffected + "] records.");
            }
            catch (Exception e)
            {
                TransactRollback(cmd.Transaction);
                SqlLog.Error("EndExecute", "End Stored Procedure: " + e.Message);
            }
        }


        /// <summary>
        /// Same asynchronous hand-off as BeginPrepareQuery, here for the stored procedure path.
        /// </summary>
        private void BeginPrepareConnectionForStoredProcedure(
                string numberplate,
                string lastseen)
        {
            PrepareStoredProcedureDelegate pspd = PrepareStoredProcedure;
            pspd.BeginInvoke(numberplate, lastseen, EndPrepareConnectionForStoredProcedure, pspd);
        }

        private SqlCommand PrepareStoredProcedure(
                string numberplate,
                string lastseen)
        {
            SqlConnection conn = null;
            conn = connMgr.GetOpenConnection();
            SqlCommand cmd = null;

            if (conn != null)
            {
                cmd = conn.CreateCommand();
                cmd.Connection = conn;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "sp_insCameraCarPassingEntry";

                cmd.Parameters.Add("@NumberPlate", SqlDbType.NVarChar);
                cmd.Parameters.Add("@LastSeen", SqlDbType.DateTime);
                // @Output keeps the default Input direction and is sent with the value 0.
                cmd.Parameters.Add("@Output", SqlDbType.Int);

                cmd.Parameters["@NumberPlate"].Value = numberplate;
                // LastSeen arrives as a "dd-MM-yyyy HH:mm:ss" string and is parsed to DateTime
                // with that exact format, independent of the current culture.
                cmd.Parameters["@LastSeen"].Value = DateTime.ParseExact(lastseen, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                cmd.Parameters["@Output"].Value = 0;
            }

            return cmd;
        }

        private void EndPrepareConnectionForStoredProcedure(IAsyncResult ar)
        {
            PrepareStoredProcedureDelegate cmd = ar.AsyncState as PrepareStoredProcedureDelegate;

            if (cmd != null)
            {
                SqlCommand c = cmd.EndInvoke(ar);
                // A null command means the manager had no open connection, so nothing is executed.
                if (c != null)
                {
                    BeginExecute(c);
                }
            }
        }

        private void SendStoredProcedure(string numberplate, string lastseen)
        {
            BeginPrepareConnectionForStoredProcedure(numberplate, lastseen);
        }

        #endregion

        #region Write (Entry)

        /// <summary>
        /// Passes ctype 0; only the INSERT path reads ctype, for its country lookup.
        /// </summary>
        public void Write(string lp, DateTime time)
        {
            Write(lp, time, 0);
        }

        /// <summary>
        /// Returns before anything is written, so the outcome shows only in the logs. Example: with
        /// Database "" the time goes out as dd-MM-yyyy HH:mm:ss text in the invariant culture and
        /// is parsed back with the same format by PrepareStoredProcedure, so milliseconds are lost
        /// and ctype is unused.
        /// </summary>
        public void Write(string lp, DateTime time, int ctype)
        {
            if (DatabaseProperty.Length == 0)
            {
                SendStoredProcedure(lp, time.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            }
            else
            {
                SendSqlCommand(lp, time, ctype);
            }
        }

        #endregion
    }
}
