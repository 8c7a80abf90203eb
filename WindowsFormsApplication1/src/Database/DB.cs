/*
 * Gives the rest of the program one set of types for working with either an Access file or SQL
 * Server, and fails over between a primary and a secondary SQL Server. A DBConnectionManager holds
 * the connection strings and the current source. DBGetNewConnection hands out DB instances that,
 * after Init, subscribe to its DatabaseSwitched event and reconnect when the manager's source
 * changes. When a DB cannot open its source, it tries the other one and reports the outcome
 * through SwitchDatabase, which can start a timer that keeps probing the primary until it opens.
 * DBCommand, DBDataReader and DBDataAdapter each hold a SqlClient object or a generic provider
 * object and route most calls by the stored DatabaseType.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Database
{
    /*
     * Class for managing DB connection.
     * Each instance of the class is a connection to the specified DB.

       AccessDatabaseDirPath  - Path to directory with the Access database
       DatabaseName - Full pather to Access db file, or SQL DB name
       DatabaseUser -  SQL user name
       DatabasePassword - SQL user password
       DatabaseServerName - for SQL only - name of the sql server instance
       
       Connected - true if the connection is established
     */
     
    public class DBConnectionManager
    {
        /// <summary>
        /// none means that no source is reachable or that none has been chosen yet; because it is
        /// 0, an unset field of this type reads as none.
        /// </summary>
        public enum DatabaseSwitchType {none=0,primary,secondary};
        /// <summary>
        /// dbSource is the source the manager now points at, or, from the else branch of
        /// SwitchDatabase, the source that was requested.
        /// </summary>
        public delegate void DatabaseSwitchEvent(object sender,DatabaseSwitchType dbSource);
        /// <summary>
        /// A default for the interval the constructor takes; StartTestingPrimary treats that
        /// interval as seconds.
        /// </summary>
        public static int DefaultCheckDBInterval = 30;
        /// <summary>
        /// Raised by SwitchDatabase and SwitchConnectionStrings; each SQL DB that ran Init with
        /// this manager set subscribes here and calls Reconnect(false) when it fires.
        /// </summary>
        public event DatabaseSwitchEvent DatabaseSwitched;


        /// <summary>
        /// Set by Init and copied into every Access DB made by DBGetNewConnection; oem becomes
        /// DatabaseName, to which DB.Init appends .mdb.
        /// </summary>
        private string ACDirPath;
        private string oem;
        public DatabaseType databaseType;
        /// <summary>
        /// Reset to zero by Init and incremented for each instance DBGetNewConnection hands out;
        /// Dispose does not decrement it.
        /// </summary>
        private int DBConnectionCounter;
        /// <summary>
        /// Primary SQL string in a form OleDbConnectionStringBuilder can parse (Data Source,
        /// Initial Catalog, and optionally User ID and Password); when it is empty, new DB
        /// instances are left unparsed.
        /// </summary>
        public string connectionString;
        public string appDB;
        public string journalDB;
        /// <summary>
        /// Created on first use by StartTestingPrimary and reused after that; as a
        /// System.Timers.Timer, its Elapsed handler runs on a thread-pool thread, not the UI
        /// thread.
        /// </summary>
        private System.Timers.Timer primaryChecker;
        /// <summary>
        /// The source the manager believes is online; it starts as none and is turned into primary
        /// on the first GetCurrentSource call.
        /// </summary>
        public DatabaseSwitchType currentDatabase;
        /// <summary>
        /// Same format as connectionString; an empty value means no failover, so SwitchDatabase
        /// neither records a new source nor starts probing.
        /// </summary>
        public string secondaryconnectionString;
        /// <summary>
        /// Seconds between probes of the primary; for example, 30 gives a 30000 ms timer.
        /// </summary>
        private int checkDBInterval;
        /// <summary>
        /// Null until SetPinger is called; while it is null, PingThirdParty reports true, so
        /// failover is not held back.
        /// </summary>
        private Pinger myPinger;

        /// <summary>
        /// Only stores the probe interval; the database type, connection strings and Init must
        /// still be set before DBGetNewConnection yields usable instances.
        /// </summary>
        public DBConnectionManager(int myCheckDBInteval)
        {
            checkDBInterval = myCheckDBInteval;
        }

        /// <summary>
        /// Swaps the two strings so that DB instances created later parse the other server as
        /// primary; currentDatabase is not changed, and the event carries its existing value.
        /// </summary>
        public void SwitchConnectionStrings()
        {
            string temp = connectionString;
            connectionString = secondaryconnectionString;
            secondaryconnectionString = temp;
            DatabaseSwitched(this, currentDatabase); //send the event in case someone needs to check the new connection
        }
        /// <summary>
        /// Later PingThirdParty calls go to a Pinger built with this address; calling again
        /// replaces the previous one.
        /// </summary>
        public void SetPinger(string myThirdParyIP)
        {
            myPinger = new Pinger(myThirdParyIP);
        }

        /// <summary>
        /// DB.Reconnect calls this as a gate before trying the other server after a failure; a
        /// false result skips the failover attempt.
        /// </summary>
        public bool PingThirdParty()
        {
            if (myPinger != null)
            {
                return myPinger.Ping();
            }
            return true;
        }

        /// <summary>
        /// Because none is turned into primary here, this never returns none, and a source that a
        /// failed reconnect set to none is tried again as primary on the next Reconnect.
        /// </summary>
        public DatabaseSwitchType GetCurrentSource()
        {
            if (currentDatabase == DatabaseSwitchType.none)
            {
                currentDatabase = DatabaseSwitchType.primary; //set to primary on first request
            }
            return currentDatabase;
        }
        /// <summary>
        /// Must run before DBGetNewConnection is used for Access, because the directory and file
        /// name are copied from the fields set here.
        /// </summary>
        public void Init(String myACDirPath, string myoem)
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
        /// For Access, this copies the directory and file name; for SQL, it parses both strings
        /// into the new instance unless the primary string is empty. The caller must still call
        /// Init, which builds the connection strings and subscribes to DatabaseSwitched, and then
        /// Connect.
        /// </summary>
        public DB DBGetNewConnection()
        {
            DB retVal = new DB(databaseType);
            if (databaseType == DatabaseType.Access)
            {
                retVal.AccessDatabaseDirPath = ACDirPath;
                retVal.DatabaseName = oem;
            }
            else
            {
                if (connectionString != "")
                {
                    retVal.ParseConnectionString(connectionString, secondaryconnectionString);
                }
            }
            // Set before the caller runs Init, which subscribes to this manager's event only when
            // myManager is not null.
            retVal.myManager = this;
            DBConnectionCounter++;
            return retVal;

        }
        /// <summary>
        /// When a secondary is configured and the source really changes, this records the source
        /// and starts primary checking for secondary or none. It then raises DatabaseSwitched
        /// unless the new source is none. In every other case the event is raised with the
        /// requested value even though nothing changed, unless it is none. Subscribed instances reconnect only when
        /// their own source differs from the manager's.
        /// </summary>
        public void SwitchDatabase(DatabaseSwitchType sourceDB)
        {
            DB.log.Debug("SwitchDatabase Enterd, switching to : "+sourceDB.ToString());
            if (secondaryconnectionString != "" && currentDatabase != sourceDB)
            {
                currentDatabase = sourceDB;             
                // none also starts the probe, so after both servers have failed, the primary keeps
                // being tried at every interval.
                if (sourceDB == DatabaseSwitchType.secondary || sourceDB==DatabaseSwitchType.none)
                {
                    StartTestingPrimary();
                }
                if (sourceDB != DatabaseSwitchType.none)
                {
                    DatabaseSwitched(this, currentDatabase); //send the event in case someone needs to check the new connection
                }

            }
            else if (sourceDB != DatabaseSwitchType.none)
            {
                DatabaseSwitched(this, sourceDB);
            }

        }

        /// <summary>
        /// The timer and its Elapsed handler are set up only on the first call, so repeated calls
        /// attach no extra handlers; the interval is in milliseconds, for example 30 seconds gives
        /// 30000.
        /// </summary>
        private void StartTestingPrimary()
        {
            DB.log.Debug("DB::StartTestingPrimary Enterd");
            if (primaryChecker == null)
            {
                primaryChecker = new System.Timers.Timer((checkDBInterval) * 1000);
                primaryChecker.Elapsed += primaryChecker_Elapsed;
            }
            primaryChecker.Enabled = true;
        }

        /// <summary>
        /// Probes only the primary with a throwaway DB: with TestPrimaryOnly set, Reconnect neither
        /// falls back to the secondary, raises StatusChanged nor calls SwitchDatabase on failure,
        /// so only this handler decides whether to switch back.
        /// </summary>
        private void primaryChecker_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            DB.log.Debug("primaryChecker_Elapsed::enterd ");
            // Stopped first so that the next tick cannot start a second probe while a slow
            // connection attempt is still running.
            primaryChecker.Enabled = false;
            DB myDB = DBGetNewConnection();
            myDB.TestPrimaryOnly = true;
            // Init builds the connection strings from the fields DBGetNewConnection parsed;
            // without it, Connect would have no connection string.
            myDB.Init("primaryConnectionTester");

            try
            {
                myDB.Connect();
                if (myDB.Connected)
                {
                    // The timer stays off after a success; it restarts only when SwitchDatabase
                    // later moves to secondary or none.
                    primaryChecker.Enabled = false;
                    SwitchDatabase(DatabaseSwitchType.primary);
                    DB.log.Debug("primaryChecker_Elapsed::Switching back to  primary");
                }
                else
                {
                    DB.log.Debug("primary still not up");
                    // Re-armed so the primary is tried again after another interval.
                    primaryChecker.Enabled = true;
                }
            }
            catch (Exception )
            {
                DB.log.Debug("primary still not up");
                primaryChecker.Enabled = true;
            }
            finally
            {
                // Dispose also removes the DatabaseSwitched handler that Init added for the probe
                // instance; without it, each probe would leave a handler on the manager.
                myDB.Dispose();
            }

        }

    }

 


    /// <summary>
    /// Holds one connection to either an Access file or a SQL Server, plus the details of a
    /// secondary SQL Server to fall back to. currentDatabaseSource records which server this
    /// instance is on, and it is compared with the manager's source to decide whether a reconnect
    /// is needed.
    /// </summary>
    public class DB
    {
        /// <summary>
        /// invoked whenever connection status has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="status"></param>
        public delegate void StatusEvent(object sender, DBConnectionManager.DatabaseSwitchType status);
        public event StatusEvent StatusChanged;
        /// <summary>
        /// Shared logger; the other classes here write through DB.log as well.
        /// </summary>
        public static readonly ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private String connString;
        /// <summary>
        /// Chooses between the Access path and the SQL path in each method; the constructor sets
        /// it.
        /// </summary>
        public DatabaseType myDBType;
        /// <summary>
        /// Null until Reconnect opens an Access connection; while it is null, CreateCommand uses a
        /// factory command with no connection attached.
        /// </summary>
        private DbConnection AccessConnection;
        /// <summary>
        /// Jet's OLE DB provider exists only on Windows; elsewhere the Access files are opened
        /// through the Jet stand-in.
        /// </summary>
        public static DbProviderFactory AccessFactory = Type.GetType("Mono.Runtime") == null ? (DbProviderFactory)OleDbFactory.Instance : new Microsoft.Jet.OLEDB.JetFactory();
        /// <summary>
        /// Every Reconnect attempt replaces this with a new SqlConnection.
        /// </summary>
        private SqlConnection SQLConnection;
        public static int CheckDBIntervalDefault = 120;
        /// <summary>
        /// Set by DBConnectionManager.DBGetNewConnection; when it is null, Reconnect assumes
        /// primary and Init does not subscribe to switch events.
        /// </summary>
        public DBConnectionManager myManager;
        public bool TestPrimaryOnly; //in some cases we only need to know if the primary DB is online, for example, when checkin is conducted over internet
        //and the secondary is defined for vendor only


        /// <summary>
        /// Path to directory with the access database file
        /// </summary>
        public String AccessDatabaseDirPath { get; set; }

        /// <summary>
        /// SQL server name
        /// </summary>
        public String DatabaseServerName { get; set; }

        /// <summary>
        /// SQL database name
        /// </summary>
        public String DatabaseName { get; set; }

        /// <summary>
        /// Name of database user (optional, can be empty)
        /// </summary>
        public String DatabaseUser { get; set; }

        /// <summary>
        /// Database password (optional, mandatory of a user is specified)
        /// </summary>
        public String DatabasePassword { get; set; }

        /// <summary>
        /// Host part of DatabaseServerName, filled by ParseConnectionString; for example,
        /// srv\SQLEXPRESS gives srv.
        /// </summary>
        public string DatabaseServerAddress { get; set; }

        /// <summary>
        /// Set by Init and used only in log messages.
        /// </summary>
        private string instanceName;
        /// <summary>
        /// True if connected
        /// </summary>
        public bool Connected { get; set; }

        /// <summary>
        /// The source this instance is connected to. It defaults to none, and GetCurrentSource
        /// never returns none, so the first Reconnect(false) never takes the early return.
        /// </summary>
        public DBConnectionManager.DatabaseSwitchType currentDatabaseSource;

        /// <summary>
        /// The secondary server details are filled only when ParseConnectionString receives a
        /// non-empty second string.
        /// </summary>
        public string secDatabaseServerName { get; set; }
        public string secDatabaseName { get; set; }
        public string secDatabaseUser { get; set; }
        public string secDatabasePassword { get; set; }
        /// <summary>
        /// Built by Init from the sec* properties; it is used when the source is secondary, and as
        /// the fallback when the primary fails.
        /// </summary>
        string secConnString = "";

        /// <summary>
        /// secDatabaseName starts empty because Reconnect treats an empty secondary name as meaning
        /// no failover is configured.
        /// </summary>
        public DB(DatabaseType databaseType)
        {
            log.Debug("DB:Constructor:databaseType"+databaseType.ToString());
            myDBType = databaseType;
            secDatabaseName = "";
        }

        /// <summary>
        /// Builds both connection strings from the current properties, so a property changed after
        /// Init has no effect until Init runs again. For SQL it also subscribes to the manager's
        /// DatabaseSwitched; each call adds another handler, and Dispose removes one.
        /// </summary>
        public void Init(string myName = "")
        {
            try
            {
                log.Debug("DB:Init Entered, with Name:"+myName);
                instanceName = myName;
                if (myDBType == DatabaseType.Access)
                {
                    // For example, AccessDatabaseDirPath D:\db and DatabaseName site give the data
                    // source D:\db\site.mdb.
                    connString = "Provider=Microsoft.Jet.OLEDB.4.0;Data source=" +
                                 AccessDatabaseDirPath + "\\" + DatabaseName + ".mdb";
                }
                else
                {
                    connString = GetSQLConnString(DatabaseServerName, DatabaseName, DatabaseUser, DatabasePassword);
                    // Built even when no secondary is configured; with unset sec* values, the
                    // resulting string names no server.
                    secConnString = GetSQLConnString(secDatabaseServerName, secDatabaseName, secDatabaseUser,
                                                     secDatabasePassword);
               
                    if (myManager != null)
                    {
                        // Lets a switch across the whole manager move this instance as well;
                        // Access instances never subscribe, so switches do not affect them.
                        myManager.DatabaseSwitched += myManager_DatabaseSwitched;
                    }
                }
                log.Debug("DB:Init Exited");
            }
            catch (Exception ex)
            {
                log.Error("DB::Init::Exception " + ex.Message);
            }

        }

        /// <summary>
        /// The event's value is not used: Reconnect reads the manager's source again, returns early
        /// if this instance is already on it, and otherwise reconnects with SendEvents false.
        /// </summary>
        void myManager_DatabaseSwitched(object sender, DBConnectionManager.DatabaseSwitchType args)
        {
            log.Debug("DB::myManager_DatabaseSwitched enetered for instance:" + instanceName);
            
            Reconnect(false);

        }

        
        /// <summary>
        /// Uses SQL authentication when a user is given and Windows integrated security otherwise.
        /// For example, server S, database D, user U and password P give server=S;database=D;User
        /// Id=U;Password=P;Integrated Security=false;MultipleActiveResultSets=True;
        /// </summary>
        private string GetSQLConnString(string myDatabaseServerName, string myDatabaseName, string myDatabaseUser,
                                        string myDatabasePassword)
        {
            string myConnString = "server=" + myDatabaseServerName +
                                  ";database=" + myDatabaseName;
            if (myDatabaseUser != "" && myDatabaseUser != null)
            {
                myConnString += ";User Id=" + myDatabaseUser + ";Password=" + myDatabasePassword + ";Integrated Security=false;";
            }
            else
            {
                myConnString += ";Integrated Security=true;";
            }
            // Both branches above end in a semicolon, so this key appends cleanly; MARS lets
            // several readers stay open at once on the single SQL connection.
            myConnString += "MultipleActiveResultSets=True;";
            return myConnString;
          
        }

        /// <summary>
        /// This procedure takes connection string received as input and parses it, extracting DatabaseName 
        /// DatabaseUser,DatabasePassword and DatabaseServerName
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="secConnectionString"></param>
        public void ParseConnectionString(string connectionString, string secConnectionString)
        {
            try
            {
                // The builder serves only as a key/value parser, so the input must use the names
                // Data Source and Initial Catalog; a lookup that throws is caught below, and the
                // properties after it stay unset.
                var builder = new OleDbConnectionStringBuilder(connectionString);
                DatabaseName = builder["Initial Catalog"].ToString();
                // Without a User ID, both credentials become empty, which GetSQLConnString turns
                // into integrated security.
                if (builder.ContainsKey("User ID"))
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

                // Only a backslash after the first character splits the name; a leading backslash,
                // or no backslash at all, keeps the whole name as the address.
                int backSlashPos = DatabaseServerName.IndexOf("\\");
                if (backSlashPos > 0)
                {
                    DatabaseServerAddress = DatabaseServerName.Substring(0, backSlashPos);
                }
                else
                {
                    DatabaseServerAddress = DatabaseServerName;
                }
                log.Debug("DatabaseName:" + DatabaseName + " DatabaseUser:" + DatabaseUser + " DatabaseServerName:" + DatabaseServerName);
                if (secConnectionString != "" && secConnectionString != null) //test vaid connection string
                {
                    builder = new OleDbConnectionStringBuilder(secConnectionString);
                    secDatabaseName = builder["Initial Catalog"].ToString();
                    // Unlike the primary branch, User ID and Password are read here with no
                    // ContainsKey check, and secDatabaseName is assigned before them; a lookup
                    // that throws lands in the catch, and the fields already set are kept.
                    secDatabasePassword = builder["Password"].ToString();
                    secDatabaseUser = builder["User ID"].ToString();
                    secDatabaseServerName = builder["Data Source"].ToString();
                }

            }
            catch (Exception ex)
            {
                // Parse failures are logged only at Debug level.
                log.Debug("DB::ParseConnectionString:: Exception ex " + ex.Message);
            }


        }

        /// <summary>
        /// Connect to DB on success Connected will be set to true, fail == false
        /// </summary>
        public void Connect()
        {
            log.Debug("DB::Connect, instance:" + instanceName);
            // SendEvents true skips the early return for a matching source, so Connect always
            // opens a new connection and lets the failover path raise StatusChanged.
            Reconnect(true);
        }

        /// <summary>
        /// Picks the source from the manager (primary when there is no manager) and opens it. If
        /// that fails, it tries the other SQL source when a secondary name exists, the instance is
        /// not a probe and PingThirdParty succeeds. The outcome goes to the manager through
        /// SwitchDatabase, which raises DatabaseSwitched to every subscriber, this instance
        /// included; its handler calls Reconnect(false), and the early return below ends that round
        /// trip once the sources match.
        /// </summary>
        private void Reconnect(bool SendEvents)
        {
            
            DBConnectionManager.DatabaseSwitchType sourceDB = DBConnectionManager.DatabaseSwitchType.primary;
            if (myManager != null)
            {
                sourceDB = myManager.GetCurrentSource(); //get the source that the manager thinks is online
            }

            // For example, when the manager says secondary and this instance is already on
            // secondary, a switch event returns here and leaves the connection as it is.
            if (currentDatabaseSource == sourceDB && SendEvents==false) //already connected to that
            {
                return; 
            }
            if (TestPrimaryOnly)  //only attempts to connect to prmary
            {
                sourceDB = DBConnectionManager.DatabaseSwitchType.primary;
            }
            log.Debug("DB::Reconnect:: source " + sourceDB.ToString()+ " for instance:" + instanceName);
            string myConnString;
            try
            {
                if (myDBType == DatabaseType.Access)
                {
                    log.Debug("DB::Reconnect:: Trying to open connection to : " + connString);

                    // The Access path has no fallback and raises no StatusChanged; it records
                    // whatever source the manager reported.
                    AccessConnection = AccessFactory.CreateConnection();
                    AccessConnection.ConnectionString = connString;
                    AccessConnection.Open();
                    currentDatabaseSource = sourceDB;
                    Connected = true;
                }
                else
                {
                    if (sourceDB == DBConnectionManager.DatabaseSwitchType.primary)
                    {
                        myConnString = connString;
                    }
                    else
                    {
                        // GetCurrentSource never yields none, so this branch is reached only for
                        // secondary.
                        myConnString = secConnString;
                    }
                    log.Debug("Connectig to SQL, source:" + sourceDB.ToString());
                    SQLConnection = new SqlConnection(myConnString);
                    log.Debug("DB::Reconnect::Trying to open connection " + sourceDB.ToString() + " for instance:" + instanceName);
                    SQLConnection.Open();
                    log.Debug("DB::Reconnect::Connection succeeded for: " + instanceName);
                    Connected = true;

                    // Recorded only after Open succeeds, so a failed open leaves the earlier
                    // source in place until the catch changes it.
                    currentDatabaseSource = sourceDB;

                    // Probe instances stay silent, so a background check of the primary is not
                    // reported to listeners as a status change.
                    if (StatusChanged != null && TestPrimaryOnly==false)
                    {
                        log.Debug("DB::Reconnect:Updating status for  " + instanceName);
                        StatusChanged(this, sourceDB);
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error("DB::Reconnect:: " + ex.Message);
                log.Debug("DB::Reconnect:: First connection attempt failed, secDatabaseName:"  +secDatabaseName+
                    " TestPrimaryOnly: "+TestPrimaryOnly.ToString());
                // Failover needs a parsed secondary name, an instance that is not a probe, and a
                // successful ping. Access instances never parse a secondary, so their
                // secDatabaseName stays empty and a failure goes to the else branch.
                if ((secDatabaseName != "") && (TestPrimaryOnly==false) && (myManager.PingThirdParty()))
                {
                    //try to take the secondary connection
                    if (StatusChanged != null)
                    {
                        if (SendEvents)
                        {
                            // With SendEvents set, listeners get none first, before the result of
                            // the second attempt.
                            StatusChanged(this, DBConnectionManager.DatabaseSwitchType.none);
                        }
                    }
                    try
                    {
                        // The other source is whichever one was not just tried: a failed primary
                        // leads to the secondary, and a failed secondary leads back to the
                        // primary.
                        if (sourceDB == DBConnectionManager.DatabaseSwitchType.primary)
                        {
                            // Set before Open, so that on success the DatabaseSwitched round trip
                            // raised by SwitchDatabase finds this instance already on that source
                            // and returns early.
                            currentDatabaseSource = DBConnectionManager.DatabaseSwitchType.secondary;
                            //trying secondary
                            myConnString = secConnString;
                        }
                        else
                        {
                            currentDatabaseSource = DBConnectionManager.DatabaseSwitchType.primary;
                            //trying primary
                            myConnString = connString;
                        }
                        SQLConnection = new SqlConnection(myConnString);
                        log.Debug("DB::Reconnect:: Try second connection:: "+currentDatabaseSource.ToString());
                        SQLConnection.Open();
                        log.Debug("DB::Reconnect::  second connection succesfull ");
                        // Moves every subscribed instance to the source that worked; when that is
                        // the secondary, SwitchDatabase can also start probing the primary.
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
                    catch (Exception )
                    {
                        DB.log.Error("Connect::" + ex.Message);
                        Connected = false;
                        // Both sources failed. Recording none makes the manager's next
                        // GetCurrentSource answer primary again, and SwitchDatabase(none) raises
                        // no DatabaseSwitched.
                        currentDatabaseSource = DBConnectionManager.DatabaseSwitchType.none;
                        myManager.SwitchDatabase(currentDatabaseSource);

                        //pass the event only over the SQL db
                        if (StatusChanged != null)
                        {
                            if (SendEvents)
                            {
                                StatusChanged(this, DBConnectionManager.DatabaseSwitchType.none);
                            }
                        }
                    }
                }
                else //no attemt to switch DB found
                {
                    log.Debug("DB::Reconnect:Connection failed");
                    Connected = false;
                    // Access failures and primary-only probes stop here with Connected false and
                    // no change of source or event.
                    if (!TestPrimaryOnly && myDBType != DatabaseType.Access)
                    {
                        log.Debug("DB::Reconnect:Trying to Switch to secondary database");
                        // Reached for SQL when no secondary name exists or the ping failed.
                        // SwitchDatabase(none) starts probing the primary only when the manager
                        // has a secondary string; without one, it changes nothing and raises no
                        // event.
                        currentDatabaseSource = DBConnectionManager.DatabaseSwitchType.none;
                        if (myManager != null)
                        {
                            myManager.SwitchDatabase(currentDatabaseSource);
                        }

                        //pass the event only over the SQL db
                        if (StatusChanged != null)
                        {
                            log.Debug("DB::Reconnect:Sending event  StatusChanged");
                            // Raised whatever SendEvents is, unlike in the failover branch, so
                            // even a Reconnect(false) from a switch event reports the loss.
                            StatusChanged(this, DBConnectionManager.DatabaseSwitchType.none);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Close DB connection
        /// </summary>
        public void Close()
        {
            // Connected ends false on every path; a later CreateCommand sees the closed SQL
            // connection and reconnects with a new one.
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
            catch (Exception) 
            {
                MessageBox.Show("DB::Connect::Failed to connect to data source");
                Connected = false;
            }
        }

        /// <summary>
        /// Copies only the type and the primary settings. The manager link, secondary details,
        /// connection and source are not copied, so the copy needs its own Init and Connect and
        /// does not follow database switches.
        /// </summary>
        public DB Clone()
        {
            DB retVAL = new DB(myDBType);

            retVAL.DatabaseServerName = DatabaseServerName;
            retVAL.DatabasePassword = DatabasePassword;
            retVAL.DatabaseServerName = DatabaseServerName;
            retVAL.DatabaseUser = DatabaseUser;
            retVAL.DatabaseName = DatabaseName;
            retVAL.AccessDatabaseDirPath = AccessDatabaseDirPath;
            return retVAL;
        }
        /// <summary>
        /// For SQL, a closed or broken connection is reopened through Connect, which may fail over
        /// and replace SQLConnection; the command is built afterwards so it binds to the current
        /// connection object.
        /// </summary>
        public DBCommand CreateCommand(string myCommand)
        {
            if (myDBType == DatabaseType.SQL)
            {
                //if the connection is closed or broken try to recover it
                if (SQLConnection.State == ConnectionState.Closed || (SQLConnection.State == ConnectionState.Broken))
                {
                    Connect();
                    return new DBCommand(new SqlCommand(myCommand, SQLConnection));
                }
                else
                {
                    return new DBCommand(new SqlCommand(myCommand, SQLConnection));
                }

            }
            else
            {
                // Access commands come from the open connection when there is one; otherwise they
                // come from the factory with no connection attached.
                DbCommand command = AccessConnection != null ? AccessConnection.CreateCommand() : AccessFactory.CreateCommand();
                command.CommandText = myCommand;
                return new DBCommand(command);
            }
        }

        /// <summary>
        /// SQL adapters bind to the current SQLConnection as it is, without the reconnect step
        /// CreateCommand performs; the Access path goes through CreateCommand and uses its provider
        /// command as SelectCommand.
        /// </summary>
        public DBDataAdapter CreateDataAdapter(string myCommand)
        {
            if (myDBType == DatabaseType.SQL)
            {
                return new DBDataAdapter(new SqlDataAdapter(myCommand , SQLConnection));
            }
            DbDataAdapter adapter = AccessFactory.CreateDataAdapter();
            adapter.SelectCommand = CreateCommand(myCommand).myOleDBCommand;
            return new DBDataAdapter(adapter);
        }


        /// <summary>
        /// Removes the DatabaseSwitched handler first, so the manager stops calling into this
        /// instance, and then disposes the connection that matches this instance's type.
        /// </summary>
        public void Dispose()
        {
            if (myManager != null)
            {
                myManager.DatabaseSwitched -= myManager_DatabaseSwitched;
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
    /// Wraps either one SqlCommand or one provider DbCommand; the constructor that ran fixes the
    /// type and sets only the matching field.
    /// </summary>
    public class DBCommand
    {
        public SqlCommand mySQLCommand;
        public DbCommand myOleDBCommand;
        DatabaseType _myDatabaseType;
        public DBCommand(SqlCommand command)
        {
            this.mySQLCommand = command;
            _myDatabaseType = DatabaseType.SQL;
        }
        /// <summary>
        /// Values are always passed as strings; for SQL, AddWithValue infers the parameter type
        /// from the .NET string type.
        /// </summary>
        public void AddValue(string param, string value)
        {
            if (_myDatabaseType == DatabaseType.SQL)
            {
                mySQLCommand.Parameters.AddWithValue(param, value);
            }
            // For the OleDb provider, parameters bind by position rather than by name, so AddValue
            // calls must follow the order of the placeholders.
            if (_myDatabaseType == DatabaseType.Access)
            {
                DbParameter parameter = myOleDBCommand.CreateParameter();
                parameter.ParameterName = param;
                parameter.Value = value;
                myOleDBCommand.Parameters.Add(parameter);
            }
        }

        public DBCommand(DbCommand command)
        {
            this.myOleDBCommand = command;
            _myDatabaseType = DatabaseType.Access;
        }
        /// <summary>
        /// Returns null instead of throwing when execution fails, so callers must check the result
        /// before using it.
        /// </summary>
        public DBDataReader ExecuteReader()
        {
            try
            {
                if (_myDatabaseType == DatabaseType.Access)
                {
                    return new DBDataReader(myOleDBCommand.ExecuteReader());
                }
                return new DBDataReader(mySQLCommand.ExecuteReader());
            }
            catch (Exception ex)
            {
                DB.log.Error("DB::ExecuteReader:: Exception " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns success as a bool and logs any exception; the affected-row count is discarded.
        /// </summary>
        public bool ExecuteNonQuery()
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
    /// <summary>
    /// Forwards each read to whichever reader the constructor received, choosing it by the stored
    /// type.
    /// </summary>
    public class DBDataReader
    {
        private DatabaseType _myDBType;
        private SqlDataReader _mySQLDataReader;
        private DbDataReader _myOLEDBDataReader;
        public DBDataReader(DbDataReader myreader)
        {
            _myDBType = DatabaseType.Access;
            _myOLEDBDataReader = myreader;
        }

        public DBDataReader(SqlDataReader myreader)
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
            return _mySQLDataReader.RecordsAffected;
        }

        public bool Read()
        {
            if (_myDBType == DatabaseType.Access)
            {
                return _myOLEDBDataReader.Read();
            }
            return _mySQLDataReader.Read();

        }

        /// <summary>
        /// Any failure, including a DBNull value or a column that is not a string, yields an empty
        /// string.
        /// </summary>
        public string GetString(int i)
        {
            try
            {
                if (_myDBType == DatabaseType.Access)
                {
                    return _myOLEDBDataReader.GetString(i);
                }
                return _mySQLDataReader.GetString(i);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// DBNull is not handled here, so it throws to the caller, unlike in GetString, GetInt32
        /// and GetGuid.
        /// </summary>
        public DateTime GetDateTime(int i)
        {
            if (_myDBType == DatabaseType.Access)
            {
                return _myOLEDBDataReader.GetDateTime(i);
            }
            return _mySQLDataReader.GetDateTime(i);
        }

        /// <summary>
        /// DBNull maps to 0 through a GetValue check first, and any other failure also returns 0,
        /// so a 0 result cannot tell null from a stored zero.
        /// </summary>
        public Int32 GetInt32(int i)
        {
            try
            {
                if (_myDBType == DatabaseType.Access)
                {
                    Int32 retVal;
                    retVal = Convert.IsDBNull(_myOLEDBDataReader.GetValue(i)) ? 0 : _myOLEDBDataReader.GetInt32(i);
                    return retVal;

                }
                return Convert.IsDBNull( _mySQLDataReader.GetValue(i))? 0:_mySQLDataReader.GetInt32(i);
               
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Any failure, DBNull included, returns Guid.Empty.
        /// </summary>
        public Guid GetGuid(int i)
        {
            try
            {
                if (_myDBType == DatabaseType.Access)
                {
                    return _myOLEDBDataReader.GetGuid(i);

                }

                return _mySQLDataReader.GetGuid(i);

            }
            catch (Exception )
            {
                return Guid.Empty;
            }
        }
        public Boolean GetBoolean(int i)
        {
            return _mySQLDataReader.GetBoolean(i);
        }
        public System.Data.SqlTypes.SqlBinary GetSqlBinary(int i)
        {
            return _mySQLDataReader.GetSqlBinary(i);
        }
        public Int16 GetInt16(int i)
        {
            if (_myDBType == DatabaseType.Access)
            {
                return _myOLEDBDataReader.GetInt16(i);
            }
            return _mySQLDataReader.GetInt16(i);
        }

        public Int64 GetInt64(int i)
        {
            if (_myDBType == DatabaseType.Access)
            {
                return _myOLEDBDataReader.GetInt64(i);
            }
            return _mySQLDataReader.GetInt64(i);
        }

        public Byte GetByte(int i)
        {
            if (_myDBType == DatabaseType.Access)
            {
                return _myOLEDBDataReader.GetByte(i);
            }
            return _mySQLDataReader.GetByte(i);
        }

        /// <summary>
        /// Closes only the reader; the DB connection stays open.
        /// </summary>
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

    /// <summary>
    /// Wraps a SqlDataAdapter or a provider DbDataAdapter. Update copies the matching inner command
    /// of DeleteCommand into the adapter, so DeleteCommand must be set before Update is called.
    /// </summary>
    public class DBDataAdapter
    {
        private DatabaseType _myDatabaseType;
        private SqlDataAdapter _mySQLDataAdapter;
        private DbDataAdapter _myOLEDBDataAdapter;
        private DBCommand myDeleteCommand;
        private DB myConnection;
        public DBCommand DeleteCommand
        {
            get { return myDeleteCommand; }
            set { myDeleteCommand = value; }
        }
        public DBDataAdapter(SqlDataAdapter myAdapter)
        {
            _mySQLDataAdapter = myAdapter;
            _myDatabaseType = DatabaseType.SQL;

        }

        public DBDataAdapter(DbDataAdapter myAdapter)
        {
            _myOLEDBDataAdapter = myAdapter;
            _myDatabaseType = DatabaseType.Access;

        }

        /// <summary>
        /// Returns the adapter's row count, or -1 after logging when Fill throws.
        /// </summary>
        public Int32 Fill(DataSet ds, string table)
        {
            try
            {
            if (_myDatabaseType == DatabaseType.SQL)
            {
                return _mySQLDataAdapter.Fill(ds, table);
            }
            return _myOLEDBDataAdapter.Fill(ds, table);
            }
            catch (Exception ex)
            {
                DB.log.Error("Fill Failed with exception: "+ex.Message);

            }
            return -1;
        }

        /// <summary>
        /// Exceptions from Update reach the caller, unlike in Fill.
        /// </summary>
        public Int32 Update(DataSet ds, String table)
        {
           
            if (_myDatabaseType == DatabaseType.SQL)
            {
                _mySQLDataAdapter.DeleteCommand = myDeleteCommand.mySQLCommand;
                return _mySQLDataAdapter.Update(ds, table);
            }
            _myOLEDBDataAdapter.DeleteCommand = myDeleteCommand.myOleDBCommand;
            return _myOLEDBDataAdapter.Update(ds, table);
        }

        /// <summary>
        /// Disposes only the inner adapter, not the DB connection it uses.
        /// </summary>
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
