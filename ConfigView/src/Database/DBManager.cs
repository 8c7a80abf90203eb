/*
 * Opens SqlClient or OLE DB connections and fails over between a primary and a secondary SQL
 * database. DBConnectionManager keeps both connection strings and the shared current source.
 * DBGetNewConnection hands out DB objects that subscribe to its DatabaseSwitched event once Init
 * has run, and Connect opens whichever source the manager reports. When an open fails, the DB
 * tries the other source and calls SwitchDatabase, which records the result, raises
 * DatabaseSwitched so subscribed DBs on a different source reopen, and, on leaving the primary,
 * starts a timer that polls it and switches back once it opens. DBCommand, DBDataReader and
 * DBDataAdapter wrap the matching provider object behind one API.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace Database
{
	public class DBConnectionManager
	{
		public enum DatabaseSwitchType
		{
			none,
			primary,
			secondary
		}

		public delegate void DatabaseSwitchEvent(object sender, DatabaseSwitchType dbSource);

		public static int DefaultCheckDBInterval = 30;
		public DatabaseType databaseType;
		/// <summary>
		/// Both strings use Data Source, Initial Catalog and optional User ID and Password keys,
		/// which DB.ParseConnectionString reads into separate fields.
		/// </summary>
		public string connectionString;
		public string appDB;
		public string journalDB;
		public string secondaryconnectionString;
		private string ACDirPath;
		private string oem;
		private int DBConnectionCounter;
		private System.Timers.Timer primaryChecker;
		public event DatabaseSwitchEvent DatabaseSwitched;
		public DatabaseSwitchType currentDatabase;
		/// <summary>
		/// Seconds between primary polls; StartTestingPrimary multiplies it by 1000, so 30 gives a
		/// 30000 ms timer.
		/// </summary>
		private int checkDBInterval;
		private Pinger myPinger;
		public DBConnectionManager(int myCheckDBInteval)
		{
			checkDBInterval = myCheckDBInteval;
		}
		/// <summary>
		/// Swaps the two strings for DB objects created afterwards and raises DatabaseSwitched with
		/// the unchanged currentDatabase. Existing DB objects keep the strings built in their Init,
		/// and their Reconnect(false) returns at once while their source matches currentDatabase.
		/// </summary>
		public void SwitchConnectionStrings()
		{
			string temp = connectionString;
			connectionString = secondaryconnectionString;
			secondaryconnectionString = temp;

			DatabaseSwitched(this, currentDatabase);
			
		}

		public void SetPinger(string myThirdParyIP)
		{
			myPinger = new Pinger(myThirdParyIP);

		}
		/// <summary>
		/// Gates the fallback in DB.Reconnect; with no pinger set by SetPinger it returns true, so
		/// the fallback is never blocked by it.
		/// </summary>
		public bool PingThirdParty()
		{
			if (myPinger != null)
			{
				return myPinger.Ping();
			}
			else
			{

				return true;
			}
		}

		/// <summary>
		/// Lazily maps none to primary, so after every source has failed, the next Reconnect in any
		/// DB, including the poller's, retries the primary first.
		/// </summary>
		public DatabaseSwitchType GetCurrentSource()
		{
			if (currentDatabase == DatabaseSwitchType.none)
			{
				currentDatabase = DatabaseSwitchType.primary;
			}
			return currentDatabase;
		}
		/// <summary>
		/// Only the Access path uses these: DBGetNewConnection copies ACDirPath into each DB's
		/// directory and oem into its database name, which DB.Init turns into a .mdb file path.
		/// </summary>
		public void Init(string myACDirPath, string myoem)
		{
			try
			{
				ACDirPath = myACDirPath;
				DBConnectionCounter = 0;
				oem = myoem;
			}
			catch (Exception ex)
			{
				DB.log.Error("DBConnectionManager::init::" + ex.Message);
			}


		}
		/// <summary>
		/// Returns an unopened DB. The caller must call Init, which builds its connection strings
		/// and subscribes it to DatabaseSwitched, then Connect, and finally Dispose to remove the
		/// subscription.
		/// </summary>
		public DB DBGetNewConnection()
		{

			DB myConnection = new DB(databaseType);
			if (databaseType == DatabaseType.Access)
			{
				myConnection.AccessDatabaseDirPath = ACDirPath;
				myConnection.DatabaseName = oem;
			}
			else
			{
				if (connectionString != "")
				{
					myConnection.ParseConnectionString(connectionString, secondaryconnectionString);
				}
			}

			// Must be set before Init: Init subscribes only when myManager is non-null, and
			// Reconnect reads the current source and calls SwitchDatabase through it.
			myConnection.myManager = this;
			DBConnectionCounter++;

			return myConnection;


		}

		/// <summary>
		/// Acts only when a secondary string exists and the source really changes. Moving to
		/// secondary or none starts polling the primary, and none is recorded without raising the
		/// event. When nothing changes, the event still fires with the requested source, unless it
		/// is none, so that subscribers reconnect.
		/// </summary>
		public void SwitchDatabase(DatabaseSwitchType sourceDB)
		{
			DB.log.Debug("SwitchDatabase Enterd, switching to : " + sourceDB.ToString());

			if (secondaryconnectionString != "" && currentDatabase != sourceDB)
			{

				// Recorded before the event is raised because each handler's Reconnect(false)
				// compares its own source with GetCurrentSource to decide whether to reopen.
				currentDatabase = sourceDB;
				if (sourceDB == DatabaseSwitchType.secondary || sourceDB == DatabaseSwitchType.none)
				{
					//Start Testing for Primary
					StartTestingPrimary();
				}
				//Note: Don't send event if there is only one DB available the DB object must handle that
				if (sourceDB != DatabaseSwitchType.none)
				{
					DatabaseSwitched(this, currentDatabase);
				}
			}
			else if (sourceDB != DatabaseSwitchType.none)
			{

				DatabaseSwitched(this, sourceDB); // or ping event to force reconnect
			}

		}



		/// <summary>
		/// Creates the timer once and reuses it, so repeated switches away from the primary keep a
		/// single timer.
		/// </summary>
		private void StartTestingPrimary()
		{
			DB.log.Debug("DB::StartTestingPrimary Enterd");
			if (primaryChecker == null)
			{
				primaryChecker = new System.Timers.Timer(checkDBInterval * 1000);
				primaryChecker.Elapsed += new ElapsedEventHandler(primaryChecker_Elapsed);

			}
			primaryChecker.Enabled = true;
		}
		/// <summary>
		/// Runs on a thread-pool thread, as System.Timers.Timer does without a SynchronizingObject,
		/// so switch handlers also run there when the primary returns. The timer is disabled first
		/// so no tick starts during a slow open, and it is re-enabled only on failure.
		/// </summary>
		void primaryChecker_Elapsed(object sender, ElapsedEventArgs e)
		{
			DB.log.Debug("primaryChecker_Elapsed::enterd ");
			primaryChecker.Enabled = false;
			DB myDB = DBGetNewConnection();
			// A tester DB opens only the primary, raises no StatusChanged and never calls
			// SwitchDatabase on failure, so a failed poll leaves the manager untouched.
			myDB.TestPrimaryOnly = true;
			// Init subscribes the tester too; when SwitchDatabase fires below, its source is
			// already primary, so its handler returns at once, and Dispose removes it.
			myDB.Init("primaryConnectionTester");
			try
			{

				// Connect swallows open failures and reports them through Connected, so the else
				// branch, not the catch, is the usual failure path.
				myDB.Connect();
				if (myDB.Connected)
				{
					primaryChecker.Enabled = false;
					SwitchDatabase(DatabaseSwitchType.primary);
					DB.log.Debug("primaryChecker_Elapsed::Switching back to  primary");
				}
				else
				{
					DB.log.Debug("primary still not up");
					primaryChecker.Enabled = true;
				}
			}
			catch (Exception ex)
			{

				DB.log.Debug("primary still not up");
				primaryChecker.Enabled = true;

			}
			finally
			{
				myDB.Dispose();
			}

		}
	}
	/// <summary>
	/// Wraps one connection whose kind is fixed by myDBType. Server fields come from
	/// ParseConnectionString or direct assignment, Init turns them into connection strings, and
	/// Connect opens one of them.
	/// </summary>
	public class DB
	{
		public class alog
		{
			public void Debug(string logstring)
			{

			}
			public void Error(string logstring)
			{
			}

		}

		public string AccessDatabaseDirPath { get; set; }
		public string DatabaseServerName { get; set; }
		public string DatabaseName { get; set; }
		public string DatabaseUser { get; set; }
		public string DatabasePassword { get; set; }
		public string DatabaseServerAddress { get; set; } //used to reach server to find name or ip
		//secondary

		public string secDatabaseServerName { get; set; }
		/// <summary>
		/// secDatabaseName stays empty unless a secondary string was parsed, and Reconnect skips
		/// the fallback while it is empty.
		/// </summary>
		public string secDatabaseName { get; set; }
		public string secDatabaseUser { get; set; }
		public string secDatabasePassword { get; set; }


		private string connString;
		public delegate void StatusEvent(object sender, DBConnectionManager.DatabaseSwitchType status);
		public event StatusEvent StatusChanged;
		private string secConnString = "";//except from DatabaseType.Access

		public bool Connected { get; set; }

		public static alog log = new alog();
		public DatabaseType myDBType;


		private OleDbConnection AccessConnection;
		private SqlConnection SQLConnection;
		public static int CheckDBIntervalDefault = 120;
		public DBConnectionManager myManager;
		public bool TestPrimaryOnly = false;
		string instanceName;
		public DB(DatabaseType databaseType)
		{
			log.Debug("DB:Constructor:databaseType" + databaseType.ToString());
			myDBType = databaseType;
			secDatabaseName = "";
		}
		/// <summary>
		/// The source this instance has open. It starts as none, the enum's first value, so the
		/// first Reconnect(false) from a switch event always opens, since GetCurrentSource never
		/// returns none.
		/// </summary>
		public DBConnectionManager.DatabaseSwitchType currentDatabaseSource;
		/// <summary>
		/// For Access, builds one path-based string; otherwise builds the primary and secondary SQL
		/// strings and subscribes to the manager's switch event. Each call adds another
		/// subscription, and Dispose removes one.
		/// </summary>
		public void Init(string myName = "")
		{
			try
			{
				log.Debug("DB:Init Entered, with Name:" + myName);
				instanceName = myName;
				if (myDBType == DatabaseType.Access)
				{
					connString = "Provider=Microsoft.Jet.OLEDB.4.0;Data source=" + AccessDatabaseDirPath + "\\" + DatabaseName + ".mdb";
				}
				else
				{
					connString = GetSQLConnString(DatabaseServerName, DatabaseName, DatabaseUser, DatabasePassword);
					secConnString = GetSQLConnString(secDatabaseServerName, secDatabaseName, secDatabaseUser, secDatabasePassword);
					if (myManager != null)
					{

						myManager.DatabaseSwitched += new DBConnectionManager.DatabaseSwitchEvent(myManager_DatabaseSwitched);
					}
				}
				log.Debug("DB:Init Exited");

			}
			catch (Exception ex)
			{
				log.Error("DB::Init::Exception " + ex.Message);
			}

		}

		void myManager_DatabaseSwitched(object sender, DBConnectionManager.DatabaseSwitchType args)
		{
			log.Debug("DB::myManager_DatabaseSwitched enetered for instance:" + instanceName);
			Reconnect(false);
		}

		/// <summary>
		/// Example: server h, database d and an empty or null user give
		/// server=h;database=d;Integrated Security=true;MultipleActiveResultSets=True;. Null server
		/// or database values concatenate as empty text.
		/// </summary>
		private string GetSQLConnString(string myDatabaseServerName, string myDatabaseName, string myDatabaseUser, string myDatabasePassword)
		{
			string myString = "server=" + myDatabaseServerName + ";database=" + myDatabaseName;
			if (myDatabaseUser != "" && myDatabaseUser != null)
			{
				myString = myString + ";User Id=" + myDatabaseUser + ";Password=" + myDatabasePassword + ";Integrated Security=false;";
			}
			else
			{
				myString = myString + ";Integrated Security=true;";
			}

			myString = myString + "MultipleActiveResultSets=True;";

			return myString;
		}
		/// <summary>
		/// Reads keys with OleDbConnectionStringBuilder. Any exception is logged and swallowed, so
		/// properties assigned before it keep their new values and the rest keep their old ones.
		/// </summary>
		public void ParseConnectionString(string connectionString, string secConnectionString)
		{
			try
			{
				OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder(connectionString);



				DatabaseName = builder["Initial Catalog"].ToString();
				if (builder.ContainsKey("User ID")) //if not integrated security
				{
					DatabaseUser = builder["User ID"].ToString();
					DatabasePassword = builder["Password"].ToString();
				}
				else
				{
					DatabaseUser = "";
					DatabasePassword = "";
				}

				DatabaseServerName = builder["Data Source"].ToString();
				// Keeps the host part of a named instance: host\inst gives index 4 and
				// DatabaseServerAddress host. With no backslash, or one at position 0, the whole
				// name is used.
				int index = DatabaseServerName.IndexOf("\\");
				if (index > 0)
				{
					DatabaseServerAddress = DatabaseServerName.Substring(0, index);
				}
				else
				{
					DatabaseServerAddress = DatabaseServerName;
				}


				log.Debug("DatabaseName:" + DatabaseName + " DatabaseUser:" + DatabaseUser + " DatabaseServerName:" + DatabaseServerName);
				if (secConnectionString != "" && secConnectionString != null)
				{
					//second
					builder = new OleDbConnectionStringBuilder(secConnectionString);
					secDatabaseName = builder["Initial Catalog"].ToString();
					secDatabasePassword = builder["Password"].ToString();
					secDatabaseUser = builder["User ID"].ToString();
					secDatabaseServerName = builder["Data Source"].ToString();
				}



			}
			catch (Exception ex)
			{
				log.Debug("DB::ParseConnectionString:: Exception ex " + ex.Message);
			}
		}
		public void Connect()
		{
			log.Debug("DB::Connect, instance:" + instanceName);

			Reconnect(true);
		}
		/// <summary>
		/// Opens the manager's current source and falls back to the other one on failure.
		/// SendEvents is false only for switch events. It then skips the reopen when the source is
		/// unchanged and suppresses StatusChanged in the fallback branch, but not in the final
		/// branch.
		/// </summary>
		private void Reconnect(bool SendEvents)
		{
			DBConnectionManager.DatabaseSwitchType newDatabaseSource = DBConnectionManager.DatabaseSwitchType.primary;
			if (myManager != null)
			{
				newDatabaseSource = myManager.GetCurrentSource();

			}
			// Switch events reach every subscribed DB, so those already on the new source,
			// including the one that triggered the switch, stop here.
			if (this.currentDatabaseSource == newDatabaseSource && !SendEvents)
			{
				return;//Database is already connected
			}

			if (TestPrimaryOnly)
			{
				newDatabaseSource = DBConnectionManager.DatabaseSwitchType.primary;
			}

			log.Debug("DB::Reconnect:: source " + newDatabaseSource.ToString() + " for instance:" + instanceName);

			string newConnecionString;
			try
			{
				if (myDBType == DatabaseType.Access)
				{
					log.Debug("DB::Reconnect:: Trying to open connection to : " + connString);
					AccessConnection = new OleDbConnection(connString);
					AccessConnection.Open();
					currentDatabaseSource = newDatabaseSource;
					Connected = true;
				}
				else
				{
					// currentDatabaseSource is updated only after Open succeeds, so a failed open
					// never records the source it tried.
					if (newDatabaseSource == DBConnectionManager.DatabaseSwitchType.primary)
					{
						newConnecionString = connString;
					}
					else
					{
						newConnecionString = secConnString;
					}
					log.Debug("Connectig to SQL for instance:" + instanceName);
					SQLConnection = new SqlConnection(newConnecionString);
					log.Debug("DB::Reconnect::Trying to open connection " + newDatabaseSource.ToString() + " for instance:" + instanceName);
					SQLConnection.Open();
					log.Debug("DB::Reconnect::Connection succeeded for: " + instanceName);
					Connected = true;
					currentDatabaseSource = newDatabaseSource;

					if (StatusChanged != null && !TestPrimaryOnly)
					{
						log.Debug("DB::Reconnect:Updating status for  " + instanceName);
						StatusChanged(this, newDatabaseSource);
					}
				}

			}
			catch (Exception ex)
			{

				log.Error("DB::Reconnect:: " + ex.Message);
				log.Debug("DB::Reconnect:: First connection attempt failed, secDatabaseName:"+secDatabaseName + " TestPrimaryOnly: " +TestPrimaryOnly.ToString());

				// Fallback needs a parsed secondary, a non-tester DB and a positive
				// PingThirdParty; otherwise control goes to the final else.
				if (secDatabaseName != "" && !TestPrimaryOnly && myManager.PingThirdParty())//Secondary test Database was specified
				{
					if (StatusChanged != null)
					{
						if (SendEvents)
						{

							StatusChanged(this, DBConnectionManager.DatabaseSwitchType.none);

						}
					}


					try
					{
						

						// newDatabaseSource is primary or secondary here, since GetCurrentSource
						// never returns none, so the attempt goes to the opposite source.
						if (newDatabaseSource == DBConnectionManager.DatabaseSwitchType.primary)
						{
							// Set before SwitchDatabase so this instance's own switch handler
							// finds its source already matching and returns without reopening.
							currentDatabaseSource = DBConnectionManager.DatabaseSwitchType.secondary;
							newConnecionString = secConnString;
						}
						else
						{
							currentDatabaseSource = DBConnectionManager.DatabaseSwitchType.primary;
							newConnecionString = connString;
						}
						SQLConnection = new SqlConnection(newConnecionString);
						log.Debug("DB::Reconnect:: Try second connection:: " + currentDatabaseSource.ToString());
						SQLConnection.Open();
						log.Debug("DB::Reconnect::  second connection succesfull ");

						// Raises DatabaseSwitched so other subscribed DBs reopen on this source,
						// and starts the primary poll when it is secondary.
						myManager.SwitchDatabase(currentDatabaseSource);

						Connected = true;
						if (StatusChanged != null)
						{
							if (SendEvents)
							{

								StatusChanged(this, DBConnectionManager.DatabaseSwitchType.secondary);

							}
						}
					}
					catch (Exception ex1)
					{
						log.Error("Connect::" + ex.Message);
						Connected = false;
						currentDatabaseSource = DBConnectionManager.DatabaseSwitchType.none;
						myManager.SwitchDatabase(currentDatabaseSource);
						if (StatusChanged != null)
						{
							if (SendEvents)
							{
								StatusChanged(this, DBConnectionManager.DatabaseSwitchType.none);
							}
						}
					}

				}
				else
				{
					log.Debug("DB::Reconnect:Connection failed");
					Connected = false;
					// Access DBs and the tester end here with only Connected set to false. Other
					// DBs record none, which starts the primary poll when a secondary string
					// exists, and they report none even when SendEvents is false.
					if (!TestPrimaryOnly && myDBType != DatabaseType.Access)
					{
						log.Debug("DB::Reconnect:Trying to Switch to secondary database");
						currentDatabaseSource = DBConnectionManager.DatabaseSwitchType.none;
						if (myManager != null)
						{
							myManager.SwitchDatabase(currentDatabaseSource);
						}
						if (StatusChanged != null)
						{
							log.Debug("DB::Reconnect:Sending event  StatusChanged");
							StatusChanged(this, DBConnectionManager.DatabaseSwitchType.none);
						}

					}

				}
			}




		}
		/// <summary>
		/// Closes without unsubscribing, so a later switch event can still reopen the connection;
		/// Dispose ends the subscription.
		/// </summary>
		public void Close()
		{
			try
			{
				if (myDBType == DatabaseType.Access)
				{
					if (AccessConnection != null)
					{
						AccessConnection.Close();
					}
					Connected = false;
				}
				else
				{
					if (SQLConnection != null)
					{
						SQLConnection.Close();
					}
					Connected = false;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("DB::Connect::Failed to connect to data source");
				Connected = false;
			}


		}
		/// <summary>
		/// Copies only the primary settings. The clone has no manager or secondary, needs Init and
		/// Connect, and takes no part in source switching.
		/// </summary>
		public DB Clone()
		{
			DB myClone = new DB(myDBType);
			myClone.DatabaseServerName = DatabaseServerName;
			myClone.DatabasePassword = DatabasePassword;
			myClone.DatabaseServerName = DatabaseServerName;
			myClone.DatabaseUser = DatabaseUser;
			myClone.DatabaseName = DatabaseName;
			myClone.AccessDatabaseDirPath = AccessDatabaseDirPath;
			return myClone;
		}

		/// <summary>
		/// Needs a prior Connect so the connection field is set. A closed or broken SQL connection
		/// triggers one Connect, and the command is built afterwards so it binds to the connection
		/// Reconnect just assigned. If that open failed, DBCommand's execute methods log the error
		/// and return null or false.
		/// </summary>
		public DBCommand CreateCommand(string myCommand)
		{

			if (myDBType == DatabaseType.SQL)
			{
				if (SQLConnection.State == ConnectionState.Closed || (SQLConnection.State == System.Data.ConnectionState.Broken))
				{
					Connect();//Will try reconnect once
					return new DBCommand(new SqlCommand(myCommand, SQLConnection));
				}

				else
				{
					return new DBCommand(new SqlCommand(myCommand, SQLConnection));
				}
			}
			else
			{
				return new DBCommand(new OleDbCommand(myCommand, AccessConnection));
			}

		}

		public DBDataAdapter CreateDataAdapter(string myCommand)
		{
			if (myDBType == DatabaseType.SQL)
			{
				return new DBDataAdapter(new SqlDataAdapter(myCommand, SQLConnection));
			}
			else
			{
				return new DBDataAdapter(new OleDbDataAdapter(myCommand, AccessConnection));
			}

		}
		/// <summary>
		/// Removes the subscription Init added; delegates compare by target and method, so the new
		/// delegate matches it. Without this, the manager's event keeps the DB referenced and may
		/// reopen it on later switches.
		/// </summary>
		public void Dispose()
		{
			if (myManager != null)
			{
				myManager.DatabaseSwitched -= new DBConnectionManager.DatabaseSwitchEvent(myManager_DatabaseSwitched);
			}
			if (myDBType == DatabaseType.SQL)
			{
				if (SQLConnection != null)
				{

					SQLConnection.Dispose();
				}
			}
			else
			{
				if (AccessConnection != null)
				{
					AccessConnection.Dispose();
				}


			}

		}

	}
	/// <summary>
	/// Holds one of the two provider commands, chosen by the constructor used; _myDatabaseType
	/// records which, and every method dispatches on it.
	/// </summary>
	public class DBCommand
	{
		public SqlCommand mySQLCommand;
		public OleDbCommand myOleDBCommand;
		DatabaseType _myDatabaseType;
		public DBCommand(System.Data.SqlClient.SqlCommand command)
		{
			mySQLCommand = command;
			_myDatabaseType = DatabaseType.SQL;
		}
		/// <summary>
		/// The value is always bound as a string. OLE DB commands bind parameters by position to ?
		/// markers, so there the order of AddValue calls matters and the name is ignored.
		/// </summary>
		public void AddValue(string param, string value)
		{

			if (_myDatabaseType == DatabaseType.SQL)
			{
				mySQLCommand.Parameters.AddWithValue(param, value);
			}
			if (_myDatabaseType == DatabaseType.Access)
			{
				myOleDBCommand.Parameters.AddWithValue(param, value);
			}

		}

		public DBCommand(System.Data.OleDb.OleDbCommand command)
		{
			myOleDBCommand = command;

			_myDatabaseType = DatabaseType.Access;
		}
		public DBDataReader ExecuteReader()
		{
			try
			{
				if (_myDatabaseType == DatabaseType.Access)
				{
					return new DBDataReader(myOleDBCommand.ExecuteReader());
				}
				else
				{
					return new DBDataReader(mySQLCommand.ExecuteReader());
				}
			}
			catch (Exception ex)
			{

				DB.log.Error("DB::ExecuteReader:: Exception " + ex.Message);
				return null;
			}
		}
		public Boolean ExecuteNonQuery()
		{
			try
			{
				if (_myDatabaseType == DatabaseType.Access)
				{
					myOleDBCommand.ExecuteNonQuery();
				}
				else
				{
					mySQLCommand.ExecuteNonQuery();
				}
				return true;
			}
			catch (Exception ex)
			{

				DB.log.Error("DB::ExecuteNonQuery:: Exception " + ex.Message);
				return false;
			}
		}
	}
	public class DBDataReader
	{
		DatabaseType _myDBType;
		private SqlDataReader _mySQLDataReader;
		private OleDbDataReader _myOLEDBDataReader;
		public DBDataReader(System.Data.OleDb.OleDbDataReader myreader)
		{
			_myDBType = DatabaseType.Access;
			_myOLEDBDataReader = myreader;
		}

		public DBDataReader(System.Data.SqlClient.SqlDataReader myreader)
		{
			_myDBType = DatabaseType.SQL;
			_mySQLDataReader = myreader;
		}

		public bool HasRows()
		{
			if (_myDBType == DatabaseType.Access)
			{
				return _myOLEDBDataReader.HasRows;
			}
			else
			{
				return _mySQLDataReader.HasRows;
			}


		}
		public int RecordsAffected()
		{
			if (_myDBType == DatabaseType.Access)
			{
				return _myOLEDBDataReader.RecordsAffected;
			}
			else
			{
				return _mySQLDataReader.RecordsAffected;
			}


		}
		public Boolean Read()
		{
			if (_myDBType == DatabaseType.Access)
			{
				return _myOLEDBDataReader.Read();
			}
			else
			{
				return _mySQLDataReader.Read();
			}
		}
		/// <summary>
		/// Any exception yields an empty string, so a NULL column or a non-string value reads as
		/// "".
		/// </summary>
		public string GetString(int i)
		{
			try
			{
				if (_myDBType == DatabaseType.Access)
				{
					return _myOLEDBDataReader.GetString(i);
				}
				else
				{
					return _mySQLDataReader.GetString(i);
				}
			}
			catch (Exception ex)
			{

				return "";
			}
		}
		public DateTime GetDateTime(int i)
		{
			if (_myDBType == DatabaseType.Access)
			{
				return _myOLEDBDataReader.GetDateTime(i);
			}
			else
			{
				return _mySQLDataReader.GetDateTime(i);
			}
		}
		/// <summary>
		/// GetValue is read first so a DBNull column returns 0 instead of throwing from GetInt32.
		/// </summary>
		public int GetInt32(int i)
		{
			try
			{
				if (_myDBType == DatabaseType.Access)
				{
					int val = Convert.IsDBNull(_myOLEDBDataReader.GetValue(i)) ? 0 : _myOLEDBDataReader.GetInt32(i);
					return val;

				}
				else
				{
					return Convert.IsDBNull(_mySQLDataReader.GetValue(i)) ? 0 : _mySQLDataReader.GetInt32(i);

				}
			}
			catch (System.ExecutionEngineException ex)
			{
				return 0;
			}
		}
		public Guid GetGuid(int i)
		{
			try
			{
				if (_myDBType == DatabaseType.Access)
				{
					return _myOLEDBDataReader.GetGuid(i);
				}
				else
				{
					return _mySQLDataReader.GetGuid(i);
				}
			}
			catch (Exception ex)
			{

				return Guid.Empty;
			}
		}
		/// <summary>
		/// GetBoolean and GetSqlBinary read the SQL reader only, so they need a reader built from a
		/// SqlDataReader.
		/// </summary>
		public Boolean GetBoolean(int i)
		{
			return _mySQLDataReader.GetBoolean(i);
		}
		public System.Data.SqlTypes.SqlBinary GetSqlBinary(int i)
		{
			return _mySQLDataReader.GetSqlBinary(i);
		}
		/// <summary>
		/// Unlike GetInt32, the Int16, Int64, Byte and DateTime getters do not check for DBNull, so
		/// a NULL column throws from the provider reader.
		/// </summary>
		public Int16 GetInt16(int i)
		{
			if (_myDBType == DatabaseType.Access)
			{
				return _myOLEDBDataReader.GetInt16(i);
			}
			else
			{
				return _mySQLDataReader.GetInt16(i);
			}
		}
		public Int64 GetInt64(int i)
		{
			if (_myDBType == DatabaseType.Access)
			{
				return _myOLEDBDataReader.GetInt64(i);
			}
			else
			{
				return _mySQLDataReader.GetInt64(i);
			}
		}
		public Byte GetByte(int i)
		{
			if (_myDBType == DatabaseType.Access)
			{
				return _myOLEDBDataReader.GetByte(i);
			}
			else
			{
				return _mySQLDataReader.GetByte(i);
			}
		}
		public void Close()
		{
			if (_myDBType == DatabaseType.Access)
			{
				_myOLEDBDataReader.Close();
			}
			else
			{
				_mySQLDataReader.Close();
			}
		}
	}
	public class DBDataAdapter
	{
		private SqlDataAdapter _mySQLDataAdapter;
		private OleDbDataAdapter _myOLEDBDataAdapter;
		DatabaseType _myDatabaseType;
		DBCommand myDeleteCommand;
		DB myConnection;
		public DBCommand DeleteCommand
		{
			get
			{
				return myDeleteCommand;
			}
			set
			{
				myDeleteCommand = value;

			}

		}
		public DBDataAdapter(SqlDataAdapter myAdapter)
		{
			_mySQLDataAdapter = myAdapter;
			_myDatabaseType = DatabaseType.SQL;
		}
		public DBDataAdapter(OleDbDataAdapter myAdapter)
		{

			_myOLEDBDataAdapter = myAdapter;
			_myDatabaseType = DatabaseType.Access;
		}
		/// <summary>
		/// Returns the rows added, or -1 after logging any exception, which callers can tell apart
		/// from an empty result of 0.
		/// </summary>
		public int Fill(DataSet ds, string table)
		{
			try
			{
				if (_myDatabaseType == DatabaseType.SQL)
				{
					return _mySQLDataAdapter.Fill(ds, table);
				}
				else
				{
					return _myOLEDBDataAdapter.Fill(ds, table);
				}
			}
			catch (Exception ex)
			{

				DB.log.Error("Fill Failed with exception: " + ex.Message);
				return -1;
			}
		}
		/// <summary>
		/// Only the delete command reaches the inner adapter, copied from DeleteCommand, which must
		/// be set first with a command of the same provider.
		/// </summary>
		public int Update(DataSet ds, string table)
		{
			if (_myDatabaseType == DatabaseType.SQL)
			{
				_mySQLDataAdapter.DeleteCommand = myDeleteCommand.mySQLCommand;
				return _mySQLDataAdapter.Update(ds, table);
			}
			else
			{
				_myOLEDBDataAdapter.DeleteCommand = myDeleteCommand.myOleDBCommand;
				return _myOLEDBDataAdapter.Update(ds, table);

			}
		}
		public void Dispose()
		{
			if (_myDatabaseType == DatabaseType.SQL)
			{
				_mySQLDataAdapter.Dispose();
			}
			else
			{
				_myOLEDBDataAdapter.Dispose();
			}

		}
	}
}
