/*
 * Writes number plate sightings to SQL Server without blocking the caller. Write picks one of two
 * paths. If Database is set, it builds a parameterized INSERT into DataTable; otherwise it calls a
 * stored procedure. On either path the command is prepared on a thread-pool thread through a
 * delegate's BeginInvoke. The prepare callback then starts asynchronous execution inside a
 * transaction, and the execute callback commits, or rolls back on error. Property setters rebuild
 * the connection string held by the shared connection manager, and every failure is logged rather
 * than thrown back to Write's caller.
 */
namespace SolneDor.VersatileApplicationBase.VaCommon
{
	using System;
	using System.Data.SqlClient;
	using System.Globalization;
	using SolneDor.Base;

	public class SQLConnector
	{
        private ILogger _log = LoggerFactory.GetLogger(typeof(SQLConnector));
		/// <summary>
		/// _sqlLog carries query text and row counts, while _log carries general errors; both
		/// loggers are obtained for the same type.
		/// </summary>
		private ILogger _sqlLog = LoggerFactory.GetLogger(typeof(SQLConnector));
		private string _serverProperty = "";
		private string _usernameProperty = "";
		private string _passwordProperty = "";
		private string _databaseProperty = "";
		private string _dataTableProperty = "";
		/// <summary>
		/// The connection manager holds the connection string built below and hands out the open
		/// connection for each prepared command.
		/// </summary>
		private SqlConnectionManager _connMgr = new SqlConnectionManager();

		/// <summary>
		/// Database starts empty here, so Write takes the stored-procedure path until Database is
		/// assigned.
		/// </summary>
		public SQLConnector() : this("", "", "") { }
		public SQLConnector(string server, string user, string pass)
		{
			_serverProperty = server;
			_usernameProperty = user;
			_passwordProperty = pass;
			UpdateConnectionString();

			if (_log.IsDebugEnabled())
			{
				_log.Debug("SQLConnector Constructor",
					 "Initialized with server|user|pass : [" +
					 server + "|" + user + "|***]");
			}
		}

		#region Config Properties
		public string Server
		{
			get { return _serverProperty; }
			set
			{
				string oldValue = _serverProperty;
				_serverProperty = value;
				if (_log.IsDebugEnabled())
				{
					_log.Debug("Server", "[Server] changed from [" +
						oldValue + "] to [" + _serverProperty + "].");
				}

				// The connection string is rebuilt only when the value actually changes; assigning
				// the same text only logs.
				if (!oldValue.Equals(value))
				{
					UpdateConnectionString();
				}
			}
		}
		public string Username
		{
			get { return _usernameProperty; }
			set
			{
				string oldValue = _usernameProperty;
				_usernameProperty = value;
				if (_log.IsDebugEnabled())
				{
					_log.Debug("Username", "[Username] changed from [" +
						oldValue + "] to [" + _usernameProperty + "].");
				}

				if (!oldValue.Equals(value))
				{
					UpdateConnectionString();
				}

			}
		}
		public string Password
		{
			get { return _passwordProperty; }
			set
			{
				string oldValue = _passwordProperty;
				_passwordProperty = value;
				if (_log.IsDebugEnabled())
				{
					_log.Debug("Password", "[Password] changed.");
				}

				if (!oldValue.Equals(value))
				{
					UpdateConnectionString();
				}
			}
		}
		public string Database
		{
			get { return _databaseProperty; }
			set
			{
				string oldValue = _databaseProperty;
				_databaseProperty = value;
				if (_log.IsDebugEnabled())
				{
					_log.Debug("Database", "[Database] changed from [" +
						oldValue + "] to [" + _databaseProperty + "].");
				}

				if (!oldValue.Equals(value))
				{
					UpdateConnectionString();
				}

			}
		}
		public string DataTable
		{
			get { return _dataTableProperty; }
			set
			{
				string oldValue = _dataTableProperty;
				_dataTableProperty = value;
				if (_log.IsDebugEnabled())
				{
					_log.Debug("DataTable", "[DataTable] changed from [" +
						oldValue + "] to [" + _dataTableProperty + "].");
				}

				if (!oldValue.Equals(value))
				{
					UpdateConnectionString();
				}

			}
		}
		#endregion

		/// <summary>
		/// Example: server db1, user u, database Plates gives "Data Source=db1;User
		/// ID=u;Password=…;Initial Catalog=Plates;Asynchronous Processing=true". Initial Catalog is
		/// left out when Database is empty. Asynchronous Processing enables the Begin/End execute
		/// calls used below.
		/// </summary>
		private void UpdateConnectionString()
		{
			string connStr = "";
			connStr += "Data Source=" + _serverProperty;
			connStr += ";User ID=" + _usernameProperty;
			connStr += ";Password=" + _passwordProperty;
			if (_databaseProperty.Length > 0)
			{
				connStr += ";Initial Catalog=" + _databaseProperty;
			}
			connStr += ";Asynchronous Processing=true";

			_connMgr.ConnectionString = connStr;
		}

		private bool TransactStart(SqlCommand cmd)
		{
			bool result = true;
			SqlTransaction cmdtransaction = null;
			try
			{
				// The transaction name is the first 32 characters of the GUID's 36-character
				// hyphenated text. Attaching the transaction to the command lets the End callbacks
				// reach it through cmd.Transaction.
				cmdtransaction = cmd.Connection.BeginTransaction(Guid.NewGuid().ToString().Substring(0, 32));
				cmd.Transaction = cmdtransaction;
			}
			catch (Exception ex)
			{
				_log.Error("TransactStart", "Starting Transaction [" + cmdtransaction + "]: " + ex.Message);
				result = false;
			}
			// false tells the caller that no transaction exists, so the command must not be
			// executed.
			return result;
		}

		private void TransactCommit(SqlTransaction t)
		{
			try
			{
				t.Commit();
			}
			catch (Exception e)
			{
				_log.Error("TransactCommit", "Committing Transaction: " + e.Message);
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
				_log.Error("TransactRollback", "Rolling Back Transaction: " + e.Message);
			}
		}

		private void BeginNonQueryExecute(SqlCommand cmd)
		{
			// PrepareQuery returns null when no open connection was available; that case ends here
			// silently.
			if (cmd == null)
			{
				return;
			}
			if (TransactStart(cmd))
			{
				try
				{
					if (_sqlLog.IsDebugEnabled())
					{
						_sqlLog.Debug("BeginNonQueryExecute",
										"Beginning SQL-Query with Query-String:\n[" +
										cmd.CommandText + "]");
					}

					// Execution continues in EndNonQueryExecute. The command is passed as async
					// state so the callback can read its text and transaction.
					cmd.BeginExecuteNonQuery(new AsyncCallback(EndNonQueryExecute), cmd);
				}
				catch (SqlException se)
				{
					TransactRollback(cmd.Transaction);
					if (_sqlLog.IsErrorEnabled())
						_sqlLog.Error("BeginNonQueryExecute", se.Message);
					else _log.Error("BeginNonQueryExecute", se.Message);
				}
				catch (Exception e)
				{
					TransactRollback(cmd.Transaction);
					_log.Error("BeginNonQueryExecute", e.Message);
				}
			}
			else { _connMgr.ForceConnectionClose(); }
		}

		private void EndNonQueryExecute(IAsyncResult ar)
		{
			SqlCommand cmd = (SqlCommand)ar.AsyncState;
			try
			{
				// EndExecuteNonQuery rethrows any execution error, which sends control to the
				// rollback branch; commit happens only after it returns.
				int rows = cmd.EndExecuteNonQuery(ar);

				TransactCommit(cmd.Transaction);

				if (_sqlLog.IsDebugEnabled())
				{
					_sqlLog.Debug("EndNonQueryExecute", "[" + rows.ToString() +
						 "] row - SQL-Query with Query-String:\n[" + cmd.CommandText + "]");
				}
				else
				{
					_sqlLog.Info("EndNonQueryExecute", "Transaction committed. Affected [" +
						 rows.ToString() + "] records.");
				}
			}
			catch (Exception e)
			{
				// A failure here is logged and the transaction is rolled back in this path.
				TransactRollback(cmd.Transaction);
				_sqlLog.Error("EndNonQueryExecute", "End Sql Transaction: " + e.Message);
			}
		}

		private delegate SqlCommand PrepareQueryDelegate(string lp, DateTime time, int ctype);
		/// <summary>
		/// The delegate is passed as its own async state so EndPrepareQuery can call EndInvoke on
		/// it; Write returns before the connection is even opened.
		/// </summary>
		private void BeginPrepareQuery(string lp, DateTime time, int ctype)
		{
			
			PrepareQueryDelegate del = new PrepareQueryDelegate(PrepareQuery);
			del.BeginInvoke(lp, time, ctype, new AsyncCallback(EndPrepareQuery), del);

		}
		private SqlCommand PrepareQuery(string lp, DateTime time, int ctype)
		{
			SqlConnection conn = _connMgr.GetOpenConnection();
			SqlCommand retVal = null;
			if (conn != null)
			{
				retVal = conn.CreateCommand();
				retVal.Connection = conn;
				// If the country lookup throws, country keeps "fail" and the row is still inserted
				// with that value.
				string country = "fail";
				try
				{
					country = CountryCodeUtils.GetCountryCodeFromArh(ctype).ToString();
				}
				catch
				{
					_log.Error("PrepareQuery", "Get Country Code Failure");
				}
				// The table name is concatenated from DataTable, while the plate, time and country
				// values travel as parameters.
				retVal.CommandText = "Insert into " + DataTable + " (NumberPlate, LastSeen, Country) VALUES (@NumberPlate, @LastSeen, @Country)";
				retVal.Parameters.Add("@NumberPlate", System.Data.SqlDbType.NVarChar).Value = lp ?? "";
				// LastSeen is sent as day-first text. This formatting uses the current culture,
				// which supplies the time separator for ':', unlike the invariant formatting on
				// Write's stored-procedure path.
				retVal.Parameters.Add("@LastSeen", System.Data.SqlDbType.NVarChar).Value = time.ToString("dd-MM-yyyy HH:mm:ss");
				retVal.Parameters.Add("@Country", System.Data.SqlDbType.NVarChar).Value = country ?? "";

			}
			return retVal;

		}
		private void EndPrepareQuery(IAsyncResult ar)
		{
			PrepareQueryDelegate del = ar.AsyncState as PrepareQueryDelegate;
			if (del != null)
			{
				// EndInvoke hands back the prepared command, or null, which BeginNonQueryExecute
				// ignores.
				SqlCommand cmd = del.EndInvoke(ar);
				BeginNonQueryExecute(cmd);

			}
		}

		private void SendSqlCommand(string lp, DateTime time, int ctype)
		{
			BeginPrepareQuery(lp, time, ctype);
		}

		/// <summary>
		/// Same transaction pattern as BeginNonQueryExecute, but it runs a reader for the stored
		/// procedure. It has no null check and does not force the connection closed when no
		/// transaction starts.
		/// </summary>
		private void BeginExecute(SqlCommand cmd)
		{
			if (TransactStart(cmd))
			{
				try
				{
					if (_sqlLog.IsDebugEnabled())
					{
						_sqlLog.Debug("BeginExecute",
										"Beginning Stored Procedure with Query-String:\n[" +
										cmd.CommandText + "]");
					}

					cmd.BeginExecuteReader(new AsyncCallback(EndExecute), cmd);
				}
				catch (SqlException se)
				{
					TransactRollback(cmd.Transaction);
					if (_sqlLog.IsErrorEnabled())
						_sqlLog.Error("BeginExecute", se.Message);
					else _log.Error("BeginExecute", se.Message);
				}
				catch (Exception e)
				{
					TransactRollback(cmd.Transaction);
					_log.Error("BeginExecute", e.Message);
				}
			}
		}

		private void EndExecute(IAsyncResult ar)
		{
			SqlCommand cmd = (SqlCommand)ar.AsyncState;
			try
			{
				SqlDataReader rdr = cmd.EndExecuteReader(ar);
				// The reader is closed before commit; RecordsAffected can still be read after
				// Close for the log line below.
				rdr.Close();

				TransactCommit(cmd.Transaction);

				_sqlLog.Info("EndExecute", "Transaction committed. Affected [" +
					 rdr.RecordsAffected.ToString() + "] records.");
			}
			catch (Exception e)
			{
				TransactRollback(cmd.Transaction);
				_sqlLog.Error("EndExecute", "End Stored Procedure: " + e.Message);
			}
		}

		private delegate SqlCommand PrepareStoredProcedureDelegate(string numberplate, string lastseen);
		private void BeginPrepareConnectionForStoredProcedure(string numberplate, string lastseen)
		{
			
			PrepareStoredProcedureDelegate del = new PrepareStoredProcedureDelegate(PrepareStoredProcedure);
			del.BeginInvoke(numberplate, lastseen, new AsyncCallback(EndPrepareConnectionForStoredProcedure), del);

		}
		private SqlCommand PrepareStoredProcedure(string numberplate, string lastseen)
		{

			SqlConnection conn = _connMgr.GetOpenConnection();
			SqlCommand retVal = null;
			if (conn != null)
			{
                retVal = conn.CreateCommand();
				retVal.Connection = conn;
				retVal.CommandType = System.Data.CommandType.StoredProcedure;
				retVal.CommandText = "sp_insCameraCarPassingEntry";
				retVal.Parameters.Add("@NumberPlate", System.Data.SqlDbType.NVarChar);
				retVal.Parameters.Add("@LastSeen", System.Data.SqlDbType.DateTime);
				// @Output keeps the default Input direction, so it is sent as 0 and nothing is
				// read back from it.
				retVal.Parameters.Add("@Output", System.Data.SqlDbType.Int);

				
				retVal.Parameters["@NumberPlate"].Value = numberplate;
				// The day-first text is parsed into a DateTime, so the conversion does not depend
				// on the current culture.
				retVal.Parameters["@LastSeen"].Value = DateTime.ParseExact(lastseen, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
				retVal.Parameters["@Output"].Value = 0;
			}
			return retVal;
		}
		private void EndPrepareConnectionForStoredProcedure(IAsyncResult ar)
		{
			
			PrepareStoredProcedureDelegate del = ar.AsyncState as PrepareStoredProcedureDelegate;
			if (del != null)
			{
				SqlCommand cmd = del.EndInvoke(ar);
				// A null command means no open connection was available, so nothing is executed.
				if (cmd != null)
				{
					BeginExecute(cmd);
				}
			}
		}
		private void SendStoredProcedure(string numberplate, string lastseen)
		{
			BeginPrepareConnectionForStoredProcedure(numberplate, lastseen);
		}

		/// <summary>
		/// The path depends only on whether Database is non-empty. With Database set, the row goes
		/// through the INSERT into DataTable; with it empty, the stored procedure is called. Either
		/// way the call returns at once and any outcome shows up only in the log.
		/// </summary>
		public void Write(string lp, DateTime time, int ctype)
		{
			if (_databaseProperty.Length > 0)
			{
				SendSqlCommand(lp, time, ctype);
			}
			else
			{
				// The invariant-culture text is parsed back with the same pattern in
				// PrepareStoredProcedure, so both ends agree regardless of the machine's culture.
				SendStoredProcedure(lp, time.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
			}
		}
	}
}
