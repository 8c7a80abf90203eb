/*
 * Main window of the video client. The constructor picks the primary or secondary access-control
 * server by ping, finds the parameter folder and its .nam and .ini files, and sets up the database
 * manager, language strings, UI and TCP client. MainForm_Load starts the DBRead thread, connects
 * and opens the login dialog. Server messages from tcpClient_DataReceived and rows from the
 * VideoCommands table both reach ExecuteCommand, which updates the status panel and each
 * DocumentTask tab. SendCommand frames outgoing XML for TCP and stores alarm and relay commands in
 * VideoCommands with an expiry. The timer drives heartbeat, reconnect and failover.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using VideoPlusInterface;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Docking;
using Telerik.WinControls.UI.Localization;


using System.Runtime.InteropServices;
using Database;
using ConfigView;
using LanguageSupport;
using System.IO;
using System.Xml;
using System.Xml.Linq;



namespace WindowsFormsApplication1
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Static logger named after the declaring type; shared by every MainForm instance.
        /// </summary>
        private static readonly log4net.ILog log
    = log4net.LogManager.GetLogger
    (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        #region Dialogs Delegates
        /// <summary>
        /// The four private delegates let AfterAuthorization, CloseAuthorizationWindow,
        /// AuthorizeUser and LoadLayout post themselves to the UI thread with BeginInvoke when they
        /// are called from another thread, such as the DBRead thread that runs ExecuteCommand.
        /// </summary>
        private delegate void AfterAuthorizationDelegate();
        private delegate void CloseAuthorizationDelegate();
        private delegate void AuthorizeUserDelegate(string user, string password);
        private delegate void LoadLayoutDelegate(string e);
        /// <summary>
        /// Delegate type of the public MyUpdateStatus field.
        /// </summary>
        public delegate void UpdateStatusDelegate(string e);
        #endregion Dialogs Delegates

        #region Mainform Variables

        #region Constants
        private static readonly int SW_SHOWMAXIMIZED = 3;
        /// <summary>
        /// CreateNewDockWindow refuses a new tab only when radDock1.DockWindows.Count is already
        /// greater than this value. With 15 windows the check passes, so up to 16 windows can
        /// exist, the logical view tab included.
        /// </summary>
        private static readonly int MAXIMUM_TABS = 15;
        #endregion Constants

        /// <summary>
        /// Running number appended to new tab titles. It is incremented before the tab limit is
        /// checked, so a refused request still uses up a number: after two tabs and one refusal,
        /// the next tab is titled with 4.
        /// </summary>
        private int counter = 0;
        
        /// <summary>
        /// Video provider used to connect NVRs, fetch cameras, read camera status and start or stop
        /// recording. It raises the CameraEvent that ConfigureNVR subscribes to.
        /// </summary>
        private VideoPlusInterface.INVRProvider _myProvider;
        /// <summary>
        /// Camera table ID mapped to the camera's UniqueID, filled once by LoadData. Static, so
        /// other classes can read it without a MainForm reference.
        /// </summary>
        public static Dictionary<int, string> Am5ID2UniqueID = new Dictionary<int, string>();

        /// <summary>
        /// Set in the constructor from the primary accesscontroldirpath, even when the secondary
        /// server folder is the active parameter folder.
        /// </summary>
        public static string portraitsDirPath;

        /// <summary>
        /// Colours applied to the top panel and to document tab headers.
        /// radDock1_ActiveWindowChanging paints the tab being left with
        /// UnSelectedTabBackgroundColor; radDock1_ActiveWindowChanged paints the new tab with
        /// SelectedTabBackgroundColor.
        /// </summary>
        private Color topPanelBackgroundColor = Color.FromArgb(191, 219, 255);
        public static Color UnSelectedTabBackgroundColor = Color.FromArgb(159, 187, 223);
        private Color SelectedTabBackgroundColor = Color.FromArgb(101, 147, 207);
        
        /// <summary>
        /// Login dialog currently shown. Set by AuthorizeUser, answered by the "authorize" and
        /// "notauthorize" cases of ExecuteCommand.
        /// </summary>
        private authorize myAuthorization;

        /// <summary>
        /// Replaced with a new instance by every InitializeCommunication call, so Reconnect
        /// rebuilds the client against the current host and port.
        /// </summary>
        private TCPTesting.AsyncTcpClient tcpClient;
        /// <summary>
        /// Reconnect calls since the last successful TCP connect; tcpClient_Connected resets it to
        /// 0. Reconnect compares it with the redundancynumretry global parameter to decide on
        /// failover.
        /// </summary>
        private short numTCPRetries = 0;

        /// <summary>
        /// Connection data for one NVR, read from one row of the matrix table by GetNVRData and
        /// handed to frmNVRConnection.
        /// </summary>
        public class AuthenticationParams
        {
            public string ServerIP;
            public string UserName;
            public string Password;
            public string Domain;
            public string Authentication;
            /// <summary>
            /// SOC of the matrix row; ConnectToNVR pairs it with the NVR name in its result list.
            /// </summary>
            public int soc;
            
        }
        /// <summary>
        /// Set by SendAuthorization before the server answers, then written into ConfAlarm,
        /// AckAlarm and ConfirmAll commands and shown by panelStatus1.SetUser.
        /// </summary>
        private string authorizedUser = "";
        public MainForm.UpdateStatusDelegate MyUpdateStatus;
        /// <summary>
        /// Keyed by the matrix row name. Dictionary.Add throws on a repeated name, which
        /// GetNVRData's catch turns into a false result.
        /// </summary>
        private Dictionary<string, AuthenticationParams> NVRServers = new Dictionary<string, AuthenticationParams>();
        
        /// <summary>
        /// When true, CheckConnectionToServer returns at once; Reconnect clears it before
        /// connecting again.
        /// </summary>
        public bool ConnectedToServer = false;
        public bool isFullScreen = false;

        /// <summary>
        /// Auto-reset event that wakes the DBRead loop. It is set by incoming TCP data, by each
        /// timer tick and on form closing. Several sets before DBRead waits collapse into one
        /// wake-up; commands left over then wait for the next signal, at the latest the next timer
        /// tick.
        /// </summary>
        private AutoResetEvent CommandReaderSemaphore = new AutoResetEvent(false);
        private Stopwatch myStopWatch = new Stopwatch();
        private bool FirstTimeConnection = true;

        /// <summary>
        /// Reconnect shows the connection failure message only when FailedConnectionsCount equals
        /// this value exactly and no secondary address is configured, so the message appears once.
        /// </summary>
        private short MAX_CONNECTIONS_RETRIES = 2;

        /// <summary>
        /// Set from the UserID attribute of the server's authorize reply. getUserSoc1 puts it into
        /// every SOC subquery, so queries built before login use 0.
        /// </summary>
        public static long userID = 0;
        /// <summary>
        /// myIniFile is read from the primary folder; secondaryIniFile exists only when
        /// secondaryaccesscontroldirpath is a global parameter. Both are named after the oem value
        /// found by getOEM.
        /// </summary>
        public IniFile.IniFile myIniFile;
        public IniFile.IniFile secondaryIniFile;
        private DBCommand getCommands;

        /// <summary>
        /// "VCLIENT:" plus this machine's IPv4 address, set in MainForm_Load before the DBRead
        /// thread starts. DBRead selects only VideoCommands rows whose Target equals this value.
        /// </summary>
        private string myName;

        /// <summary>
        /// Set by MainForm_FormClosing; the DBRead loop ends after the pass in which it sees the
        /// flag.
        /// </summary>
        private bool isClosing = false;

        /// <summary>
        /// Time of the last "bye" heartbeat reply. timeDBReader_Tick marks communication down when
        /// it is more than checkConnectionPeriod seconds old.
        /// </summary>
        private DateTime LastBye;

        /// <summary>
        /// Connection used by SendCommand. After each stored command it is closed and opened again
        /// through EstablishInsertCommand.
        /// </summary>
        private DB insertCommandsConnection;

        /// <summary>
        /// Seconds a stored command stays valid; EstablishInsertCommand uses the commandexpire
        /// global parameter when present, otherwise this default of 10.
        /// </summary>
        private int DefaultCommandExpirationInSeconds = 10;
        private int CommandExpirationInSeconds;

        /// <summary>
        /// Incremented by every Reconnect call and compared with MAX_CONNECTIONS_RETRIES.
        /// </summary>
        private short FailedConnectionsCount = 0;
        /// <summary>
        /// Shared by IOXml and RefreshControllerInfo for controller, door and logical view updates.
        /// </summary>
        private DB ioXmlConnection;

        private CommandLineParser myParser;

        /// <summary>
        /// True while CheckConnectionToServer is running StartClient. Reconnect only builds a new
        /// client when it is false, so a slow connect attempt is not replaced by a second one.
        /// </summary>
        private bool TryingToConnect = false;
        /// <summary>
        /// hostIP and secondaryHostIP hold the configured addresses; currentHostIP and
        /// currentHostPort are what InitializeCommunication hands to the TCP client and what
        /// SwitchACServer toggles.
        /// </summary>
        private string hostIP;
        private string secondaryHostIP;
        private string currentHostIP;
        private short hostPort;
        private short secondaryHostPort;
        private short currentHostPort;

        /// <summary>
        /// First IPv4 address of this machine, written as the source column of stored commands.
        /// </summary>
        private string myIP;
        /// <summary>
        /// Shared parameter table with lower-case keys. This class adds the "oem", "dbsfolder",
        /// "databasetype" and "userid" keys with Add, so each must be absent beforehand.
        /// </summary>
        public static Dictionary<string, string> globalParams;
        /// <summary>
        /// Camera unique ID mapped to the name of the NVR that serves it. Filled by
        /// BuildCamerasNVReference and read by AllowedToSeeCamera and the logical view tab.
        /// </summary>
        public Dictionary<string, string> camerasNVR = new Dictionary<string, string>();
        public static Dictionary<string, string> cameraSettings;
        public string Authentication;
        public static DBConnectionManager myDBManager;
        /// <summary>
        /// Base name of the first .nam file in the chosen parameter folder; it names the .ini
        /// files, e.g. "site.nam" gives "site.ini".
        /// </summary>
        private static string oem;
        /// <summary>
        /// Database folder from the ini file, or the parameter folder when the ini value is empty.
        /// </summary>
        private static string dbsFolder;

        /// <summary>
        /// Server messages waiting for DBRead. Producer and consumer both lock on the queue itself,
        /// and at most one entry per CommandType is kept.
        /// </summary>
        private Queue<CommandToExecute> waitingCommands = new Queue<CommandToExecute>();

        private List<KeyValuePair<string, int>> connectedNVR = new List<KeyValuePair<string, int>>();

        public static Languages lang;

        /// <summary>
        /// Created only when the thirdpartyip global parameter exists. A null value means no
        /// third-party reachability check is made before start-up or failover.
        /// </summary>
        private Pinger myPinger = null;

        /// <summary>
        /// Static, so DocumentTask code can reach the IO data without a MainForm reference.
        /// </summary>
        public static IOXml myIOXml;

        /// <summary>
        /// Created on the first HasAlarms call. The alarm query text is built at that moment, so
        /// its SOC filter uses the userID current then.
        /// </summary>
        private DB checkAlarmsConnection;
        private DBCommand selectAlarmsCommand;
        /// <summary>
        /// Set when start-up or NVR configuration fails, so the code that created the form can tell
        /// that it should not be shown.
        /// </summary>
        public bool FailedConstructor = false;
        public static ACObjects m_ACObjects;
        /// <summary>
        /// Heartbeat timeout in seconds, compared with the time since LastBye.
        /// </summary>
        private int checkConnectionPeriod = 40;

        /// <summary>
        /// Chosen by CheckSwitchToSecondary; ReadIniFiles then reads the secondary ini instead of
        /// the primary one.
        /// </summary>
        private static bool useSecondaryServer = false;
        private static int DBConnectionCounter = 0;

        /// <summary>
        /// myStringWriter holds the dock layout saved when a document enters full screen and is
        /// read back when it leaves. renamedTabStrip remembers the tab strip whose context menu was
        /// opened, for the Rename item.
        /// </summary>
        private StringWriter myStringWriter;
        private StringReader myStringReader;
        private DockTabStrip renamedTabStrip;

        /// <summary>
        /// Underlying values follow declaration order, RelayCommand 0 up to RefreshControllerInfo
        /// 21. They appear as the numeric prefix of incoming messages and in the commandType column
        /// of VideoCommands, so inserting or reordering members changes what is sent and
        /// understood.
        /// </summary>
        private enum CommandType
        {
            RelayCommand = 0,
            InputCommand,
            ConfirmAlarm,
            AckAlarm,
            Ack,
            Authorize,
            ConfirmAll,
            DisplayCardholder,
            RefreshLogicalView,
            AllAlarm,
            NewEvent,
            NewAlarm,
            AuthorizationOK,
            AuthorizationNOK,
            Bye,
            DisplayCamera,
            RefreshIO,
            RefreshIOComplete,
            RequestIO,
            Record,
            StopRecord,
            RefreshControllerInfo
        };
        /// <summary>
        /// One queued server message: its type, taken from the numeric prefix, and the XML text
        /// after the comma.
        /// </summary>
        private class CommandToExecute
        {
            public CommandType m_commandType;
            public string command;
            public CommandToExecute(CommandType commandType, string strcommand)
            {
                command = strcommand;
                m_commandType = commandType;
            }
        }

        /// <summary>
        /// Access-control folder chosen by CheckSwitchToSecondary; the language files are read from
        /// it and it stands in for an empty database folder.
        /// </summary>
        private static string paramFolder = "";
        #endregion Mainform Variables




        /// <summary>
        /// Start-up is done in a fixed order: pinger, server choice, ini files, database manager,
        /// language, ini checks, controls, single-instance check, database connections, TCP client.
        /// Each failure sets FailedConstructor; all but the database failure also call
        /// Application.Exit.
        /// </summary>
        public MainForm(VideoPlusInterface.INVRProvider myProvider, Dictionary<string, string> DicglobalParams, Dictionary<string, string> myCameraSettings, CommandLineParser clParser)
        {
            log.Info("Mainform Started");
            try
            {
                globalParams = DicglobalParams;
                cameraSettings = myCameraSettings;
                myParser = clParser;
                // Interval for the database manager's reconnection checks: checkdbinterval when
                // given, else DB.CheckDBIntervalDefault.
                int dbReconnectionRetry = globalParams.ContainsKey("checkdbinterval")?Convert.ToInt32(globalParams["checkdbinterval"]):DB.CheckDBIntervalDefault;
                myDBManager = new DBConnectionManager(dbReconnectionRetry );

                // The pinger must be set before CheckSwitchToSecondary, which refuses to start
                // when the third-party address does not answer.
                if (globalParams.ContainsKey("thirdpartyip"))
                {
                    myDBManager.SetPinger(globalParams["thirdpartyip"]);
                    myPinger = new Pinger(globalParams["thirdpartyip"]);
                }

                // Must run before InitIniFiles, because getOEM sets oem (the ini file name) and
                // the server choice decides paramFolder.
                if (!CheckSwitchToSecondary())
                {
                    FailedConstructor = true;
                    System.Windows.Forms.Application.Exit();
                    return;
                }

                // A failure inside InitIniFiles is only logged; ReadIniFiles then meets a null or
                // invalid ini and the start-up is aborted below or in the catch.
                InitIniFiles();

                if (!ReadIniFiles())
                {
                    MessageBox.Show(oem + ".ini file is not valid");
                    FailedConstructor = true;
                    System.Windows.Forms.Application.Exit();
                    return;
                }

                // if database folder is not specified in ini file, it will be parametrized by action server.
                if (dbsFolder == "")
                {
                    dbsFolder = paramFolder;
                }
                
                // The database manager needs the final folder and the oem name before any
                // connection is requested.
                myDBManager.Init(dbsFolder, oem);

                globalParams.Add("dbsfolder", dbsFolder);
                log.Debug("Connecting to Param ");
                string language = globalParams["language"].ToString();
                log.Debug("Chosen language: " + language);
                // Language strings are loaded from the chosen parameter folder, so the primary and
                // secondary folders must both hold them.
                lang = new Languages(paramFolder, language);
                log.Debug("After  Languages contruction ");
                if (!lang.Init())
                {
                    FailedConstructor = true;
                    System.Windows.Forms.Application.Exit();
                    return;
                }

                log.Debug("Before Reading ini values");
                // The active site must have Video+ set to "1" in its ini; with a secondary ini,
                // that one must allow it as well.
                string connectToAmIni = myIniFile.IniReadValue("video", "Video+");
                if (connectToAmIni != "1")
                {
                    MessageBox.Show(lang.GetString("VPlusNotInIni"));
                    FailedConstructor = true;
                    System.Windows.Forms.Application.Exit();
                    return;
                }

                if (secondaryIniFile != null)
                {
                    connectToAmIni = secondaryIniFile.IniReadValue("video", "Video+");
                    if (connectToAmIni != "1")
                    {
                        MessageBox.Show(lang.GetString("VPlusNotInSecIni"));
                        FailedConstructor = true;
                        System.Windows.Forms.Application.Exit();
                        return;
                    }
                }
               

                log.Debug("Mainform::before InitializeComponent");
                // Controls exist only from here on; the earlier checks report through MessageBox,
                // and panelStatus1 and panel1 may be used only after this call.
                InitializeComponent();

                

                panelStatus1.Active = true;
                log.Debug("Mainform::before SetControlsCaptions\n");

                SetControlsCaptions();
                this.WindowState = FormWindowState.Maximized;
                // Portrait files are expected under <accesscontroldirpath>\Media\Portraits\.
                portraitsDirPath = globalParams["accesscontroldirpath"] + "\\Media\\Portraits\\";


                panel1.BackColor = topPanelBackgroundColor;
            }
            catch (Exception e)
            {
                log.Error("MainForm::MainForm::" + e.Message);
                FailedConstructor = true;
                System.Windows.Forms.Application.Exit();
                return;
            }
            string strCurrentProg = System.Reflection.Assembly.GetEntryAssembly().Location;
            string strProgName = Path.GetFileNameWithoutExtension(strCurrentProg);
            // The running process is counted too, so more than one process with this executable's
            // name means another copy is already open.
            int numberProcesses = Process.GetProcessesByName(strProgName).Count();
            bool isAnotherInstance = (numberProcesses > 1);
            if (isAnotherInstance)
            {
                MessageBox.Show(lang.GetString(this, "AlreadyInstance"));
                FailedConstructor = true;
                System.Windows.Forms.Application.Exit();
                return;
            }
            StringBuilder m_sbCameraNames = new StringBuilder();
            _myProvider = myProvider;

            // Unlike the earlier checks, this failure only sets FailedConstructor and returns,
            // without calling Application.Exit.
            if (!EstablishInsertCommand())
            {
                MessageBox.Show(lang.GetString(this, "DBConnectionFailed"));
                FailedConstructor = true;
                return;
            }

            log.Debug("Mainform::Before ConfigureEvents\n");
            ConfigureEvents();

            // ACObjects, IOXml and the later readers each get their own connection from the
            // manager, so their commands do not share one connection.
            m_ACObjects = new ACObjects(myDBManager.DBGetNewConnection());

            ioXmlConnection = myDBManager.DBGetNewConnection();
            ioXmlConnection.Init("ioXmlConnection");
            ioXmlConnection.Connect();

            myIOXml = new IOXml(ioXmlConnection);

            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();

            // Only prepares the TCP client; MainForm_Load opens the connection.
            InitializeCommunication();

            // Replaces the dock's built-in strings with the application's language provider.
            Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.RadDockLocalizationProvider>.CurrentProvider = new LanguageDockLocalizatiion();

            PrepareLogo();
        }

        /// <summary>
        /// Raised by the provider for camera state changes. Any non-empty mode refreshes tile
        /// overlays, and also the logical view panes when the updatestatus parameter is true. A
        /// mode containing "SIGNAL" in any case rebuilds the disconnected list; "STOP" is matched
        /// case-sensitively, so "SIGNAL STOP" sets Disconnected and "signal stop" leaves the status
        /// unchanged.
        /// </summary>
        private void _myProvider_CameraEvent(object sender, DateTime currentTime, string cameraID, string cameraMode)
        {
            try
            {
                log.Debug("_myProvider_CameraEvent");
                bool updateLogicalView = false;
                if (globalParams.ContainsKey("updatestatus") && Convert.ToBoolean(globalParams["updatestatus"]))
                {
                    updateLogicalView = true;
                }
                
                if (cameraMode != "")
                {
                    RefrehLogicalView(updateLogicalView, false);
                }
                if (cameraMode.ToUpper().Contains("SIGNAL"))
                {
                    panelStatus1.DisconnectedCameras = GetListOfDisconnectedCameras();
                    if (cameraMode.Contains("STOP"))
                    {
                        panelStatus1.CameraStatus = panelStatus.CameraStatusType.Disconnected;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("MainForm::_myProvider_CameraEvent:: " + ex.Message);
            }
        }

        /// <summary>
        /// Walks every camera of every connected NVR and adds the name of each camera the provider
        /// reports as not healthy, one per line; two such cameras "Gate" and "Lobby" give
        /// "Gate\nLobby\n". An exception stops the walk and returns what was collected.
        /// </summary>
        private string GetListOfDisconnectedCameras()
        {
            string list_of_disconnected_cameras = "";
            bool isactive = false;
            bool ishealthy = false;

            try
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> nvr in _myProvider.ConnectionCameraNames)
                {
                    foreach (KeyValuePair<string, string> camera in nvr.Value)
                    {
                        string cameraid = camera.Key;
                        _myProvider.GetCameraStatus(cameraid, ref isactive, ref ishealthy);
                        if (!ishealthy)
                        {
                            list_of_disconnected_cameras += camera.Value + "\n";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("MainForm::GetListOfDisconnectedCameras:: " + ex.Message);
            }
            return list_of_disconnected_cameras;
        }

        /// <summary>
        /// Returns false, after telling the user, when the third-party address does not answer,
        /// when neither server answers, or when the chosen folder has no .nam file. The secondary
        /// server is used only if the primary does not answer a ping and a non-empty
        /// secondarytcpaddress is given; otherwise the primary folder is checked, even when the
        /// primary also failed its ping and no secondary exists.
        /// </summary>
        private bool CheckSwitchToSecondary()
        {
            if (myPinger != null && !myPinger.Ping())
            {
                MessageBox.Show("V+ station third party ping failed. Check connection to network");
                return false;
            }

            Pinger myPingerPrimary = new Pinger(globalParams["tcpaddress"]);
            if (!myPingerPrimary.Ping() && globalParams.ContainsKey("secondarytcpaddress") && globalParams["secondarytcpaddress"] != "") // we are not attached to primary server and we have secondary server
            {
                Pinger myPingerSecondary = new Pinger(globalParams["secondarytcpaddress"]);
                if (myPingerSecondary.Ping()) // we are attached to secondary server
                {
                    currentHostIP = globalParams["secondarytcpaddress"];
                    // getOEM returns 1 only when it found a .nam file; 0 (none found) and -1 (IO
                    // error) both stop start-up.
                    if (getOEM(globalParams["secondaryaccesscontroldirpath"]) != 1)
                    {
                        MessageBox.Show("V+ station failed to access the secondary Access Control application path : "+ globalParams["secondaryaccesscontroldirpath"] + "\"\n Check permissions on network access to folder");
                        return false;
                    }
                    useSecondaryServer = true;
                    paramFolder = globalParams["secondaryaccesscontroldirpath"];
                }
                else
                {
                    MessageBox.Show("V+ station failed to ping both primary and secondary server. Check connection to network");
                    return false;
                }
            }
            else
            {
                if (getOEM(globalParams["accesscontroldirpath"]) != 1)
                {
                    MessageBox.Show("V+ station failed to access the Access Control application path : " + globalParams["accesscontroldirpath"] + "\"\n Check permissions on network access to folder");
                    return false;
                }
                paramFolder = globalParams["accesscontroldirpath"];
            }
            return true;
        }

        /// <summary>
        /// Reads database and TCP settings from the ini of the active site. The same VideoPlusPort
        /// value is used for primary, secondary and current port. A non-numeric dbtype or port
        /// makes Convert.ToInt16 throw, which the constructor's catch turns into an exit.
        /// </summary>
        private bool ReadIniFiles()
        {
            IniFile.IniFile tempIni = useSecondaryServer?secondaryIniFile:myIniFile;
            if (!tempIni.Valid())
            {
                return false;
            }
            short databaseType = Convert.ToInt16(tempIni.IniReadValue("database", "dbtype"));
            dbsFolder = tempIni.IniReadValue("database", "DbsFolder");
            currentHostPort = Convert.ToInt16(tempIni.IniReadValue("video", "VideoPlusPort"));
            
            Authentication= tempIni.IniReadValue("video", "VideoPlusAuthentication ");
            // ReadIniFiles resets currentHostIP to the primary address and switches it back to the
            // secondary one below when useSecondaryServer is set, so the address chosen in
            // CheckSwitchToSecondary survives.
            hostIP = globalParams["tcpaddress"];
            hostPort = Convert.ToInt16(tempIni.IniReadValue("video", "VideoPlusPort"));
            currentHostIP = hostIP;
            currentHostPort = hostPort;
            if (globalParams.ContainsKey("secondarytcpaddress"))
            {
                secondaryHostIP = globalParams["secondarytcpaddress"];
                secondaryHostPort = Convert.ToInt16(tempIni.IniReadValue("video", "VideoPlusPort"));
                if (useSecondaryServer)
                {
                    currentHostPort = secondaryHostPort;
                    currentHostIP = secondaryHostIP;
                }
            }
            myDBManager.databaseType = (DatabaseType)databaseType;
            // Stored for other code as text: "1" for Access, "2" for any other database type.
            string databaseTypeString = (myDBManager.databaseType == DatabaseType.Access ? 1 : 2).ToString();
            
            if (globalParams.ContainsKey("databasetype"))
            {
                globalParams["databasetype"] = databaseTypeString;
            }
            else
            {
                globalParams.Add("databasetype", databaseTypeString);
            }
            if (myDBManager.databaseType == DatabaseType.SQL)
            {
                myDBManager.connectionString = tempIni.IniReadValue("database", "SQL_Connect");
                // Back up is available only if found under ini file of active server
                if (secondaryIniFile != null)
                {
                    myDBManager.secondaryconnectionString = tempIni.IniReadValue("database", "SQL_Connect_Backup");
                }
            }
            return true;
        }
        /// <summary>
        /// Builds "&lt;folder&gt;\&lt;oem&gt;.ini" for the primary folder and, when configured, the
        /// secondary folder. A failure, such as an existing "oem" key, is logged and leaves the ini
        /// fields unset.
        /// </summary>
        private void InitIniFiles()
        {
            try
            {
                globalParams.Add("oem", oem);
                string paramPrimaryFolderName = "";
                paramPrimaryFolderName = globalParams["accesscontroldirpath"].ToString();
                myIniFile = new IniFile.IniFile(paramPrimaryFolderName + @"\" + oem + ".ini");
                if (globalParams.ContainsKey("secondaryaccesscontroldirpath"))
                {
                    secondaryIniFile = new IniFile.IniFile(globalParams["secondaryaccesscontroldirpath"].ToString() + @"\" + oem + ".ini");
                }
            }
            catch (Exception e)
            {
                log.Error("MainForm::ReadIniFiles:: exception " + e.Message);
            }
        }
        /// <summary>
        /// Fills NVRServers from active matrix rows whose name, param1 or param5 matches
        /// companyname and whose SOC belongs to the user. Returns true only when at least one row
        /// was read. The Access query compares with LIKE and no wildcards, while the SQL query
        /// wraps the name in %, so there a part of the name is enough.
        /// </summary>
        private bool GetNVRData()
        {
            log.Debug("GetNVRData::Before first DB Connection\n");
            try
            {
                DB myDB = myDBManager.DBGetNewConnection();

                myDB.StatusChanged += this.NVRData_StatusChanged;
                myDB.Init("NVRData");
                myDB.Connect();
                if (myDB.Connected)
                {
                    log.Debug("Connected to database");
                    // companyname is escaped because it is placed inside quoted SQL literals.
                    string companyName = SqlEscape(globalParams["companyname"]);
                    string commandText = "select param2, param3, param4 , [domain] ,  name , soc  from matrix ";
                    if (myDBManager.databaseType == DatabaseType.Access)
                    {
                        commandText += " where  active = 1  and  ([name] like '" + companyName + "' or param5='" + companyName + "' or [param1] like '" + companyName + "') and soc in (" + getUserSoc() + ")";
                    }
                    else
                    {
                        commandText += " where  active = 1 and  (Param1 like '%" + companyName + "%' or  param5='" + companyName + "'   or        name like  '%" + companyName + "%' ) and soc in (" + getUserSoc() + ")";
                    }
                    DBCommand myCommand = myDB.CreateCommand(commandText);
                    DBDataReader myDataReader = myCommand.ExecuteReader();
                    if (myDataReader != null)
                    {
                        bool bReturn;
                        if (myDataReader.HasRows())
                        {
                            while (myDataReader.Read())
                            {

                                AuthenticationParams authenticationParams = new AuthenticationParams();
                                log.Debug("Reading fields");
                                // Column order follows the select list: 0 param2 (server IP), 1
                                // param3 (user), 2 param4 (password), 3 domain, 4 name (dictionary
                                // key), 5 soc.
                                string registerName = myDataReader.GetString(4);
                                
                                authenticationParams.ServerIP = myDataReader.GetString(0);
                                authenticationParams.UserName = myDataReader.GetString(1);
                                authenticationParams.Password = myDataReader.GetString(2);
                                authenticationParams.Domain = myDataReader.GetString(3);
                                authenticationParams.soc = myDataReader.GetInt32(5);
                                // empty domain is possible only if access is windows authentication

                                if (authenticationParams.Domain == "" && Authentication.ToLower() == "windows")
                                {
                                    // With Windows authentication configured, a row without a
                                    // domain is switched to Basic authentication; every other row
                                    // uses the ini value.
                                    authenticationParams.Authentication = "Basic";
                                }
                                else
                                {
                                    authenticationParams.Authentication = Authentication;
                                }
                                NVRServers.Add(registerName, authenticationParams);
                            }
                            bReturn = true;
                        }
                        else
                            bReturn = false;

                        myDataReader.Close();
                        return bReturn;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception e)
            {
                log.Error("MainForm::GetNVRData:: exception " + e.Message);
                return false;
            }

        }

        /// <summary>
        /// Doubles single quotes for SQL string literals, e.g. it's becomes it''s; null is returned
        /// unchanged.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Replaces the XML special characters with entities so values can sit inside quoted XML
        /// attributes; null is returned unchanged.
        /// </summary>
        private static string XmlEscape(string value)
        {
            return value == null ? value : System.Security.SecurityElement.Escape(value);
        }

        public static string getUserSoc()
        {
            return getUserSoc1(0);
        }
        /// <summary>
        /// Get list of SOCs for the current user.
        /// </summary>
        /// <param name="mode">0=Any,1=operational</param>
        /// <returns></returns>
        public static string getUserSoc1(short mode)
        {
            // Returns subquery text, not a result, for use inside "soc in (...)". With userID 7
            // and mode 0 it yields "select SOC_ID from USERSOC where USER_ID = 7 and mode<>0".
            string soc = "select SOC_ID from USERSOC where  USER_ID = " + userID + " and ";
            if (mode == 0)
            {
                soc += " mode<>0 ";
            }
            if (mode == 1)
            {
                soc += " mode=1 ";
            }

            return soc;
        }
        /// <summary>
        /// Handler for database status change event. it will update the mainform ui with database associated element (database type and connection status)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="status"></param>
        private void NVRData_StatusChanged(object sender, DBConnectionManager.DatabaseSwitchType status)
        {
            panelStatus1.DatabaseStatusChanged(status);
        }
        /// <summary>
        /// Returns null, after a message, when no matrix rows were found. Otherwise shows a modal
        /// connection dialog for each NVR and returns the name and SOC of those that ended with OK;
        /// the list is empty when none did. errorMessage keeps growing, so a later failure message
        /// also repeats earlier lines.
        /// </summary>
        private List<KeyValuePair<string, int>> ConnectToNVR()
        {
            if (!GetNVRData())
            {
                string message = lang.GetString("NoNVRParameters");
                message = message.Replace("%s", globalParams["companyname"]);
                MessageBox.Show(message);
                return null;
            }
            StringBuilder errorMessage = new StringBuilder();
            bool bReturn = true;
            List<KeyValuePair<string, int>> namesocs = new List<KeyValuePair<string, int>>();

            foreach (KeyValuePair<string, AuthenticationParams> nvr in NVRServers)
            {
                AuthenticationParams tempParams = nvr.Value;
                
                frmNVRConnection NVRConnection = new frmNVRConnection();
                NVRConnection.set(_myProvider, nvr.Key, tempParams);
                NVRConnection.ShowDialog();

                bReturn = (NVRConnection.DialogResult == DialogResult.OK);
                
                if (!bReturn)
                {
                    errorMessage.AppendFormat(lang.GetString(this,"FailConnect")+"\n", tempParams.ServerIP);
                    MessageBox.Show(errorMessage.ToString());
                    continue;
                }
                namesocs.Add(new KeyValuePair<string, int>(nvr.Key, tempParams.soc));
                errorMessage.AppendFormat("Connected to {0}\n", tempParams.ServerIP);

            }
            return namesocs;
        }

        /// <summary>
        /// Closes and disposes any previous connection, opens a new one and reloads the command
        /// expiry. Returns false when the connection does not come up or an exception occurs.
        /// </summary>
        private bool EstablishInsertCommand()
        {
            log.Debug("EstablishInsertCommand::Entered\n");
            try
            {
                if (insertCommandsConnection != null)
                {
                    insertCommandsConnection.Close();
                    insertCommandsConnection.Dispose();
                }
                insertCommandsConnection = myDBManager.DBGetNewConnection();
                insertCommandsConnection.Init("insertCommandsConnection");
                insertCommandsConnection.Connect();
                if (!insertCommandsConnection.Connected)
                {
                    return false;
                }

                if (globalParams.ContainsKey("commandexpire"))
                {
                    CommandExpirationInSeconds = Convert.ToInt32(globalParams["commandexpire"]);
                }
                else
                {
                    CommandExpirationInSeconds = DefaultCommandExpirationInSeconds;
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("MainForm::EstablishInsertCommand:: " + e.Message);
                return false;
            }
        }

        private void SetControlsCaptions()
        {
        }
        /// <summary>
        /// Handlers wired here in code rather than in InitializeComponent: dock tab colouring and
        /// the alarm monitoring menu item.
        /// </summary>
        private void ConfigureEvents()
        {
            this.radDock1.ActiveWindowChanged += new Telerik.WinControls.UI.Docking.DockWindowEventHandler(this.radDock1_ActiveWindowChanged);
            this.radDock1.ActiveWindowChanging += new Telerik.WinControls.UI.Docking.DockWindowCancelEventHandler(this.radDock1_ActiveWindowChanging);
            this.radMenuItem2.Click += new System.EventHandler(this.radMenuItem2_Click);
        }
        /// <summary>
        /// Every call creates a new client bound to currentHostIP and currentHostPort, so calling
        /// SwitchACServer first changes the target of the next connect.
        /// </summary>
        private void InitializeCommunication()
        {
            tcpClient = new TCPTesting.AsyncTcpClient();
            tcpClient.DataReceived += new TCPTesting.AsyncTcpClient.DataRecievedEventHandler(tcpClient_DataReceived);
            tcpClient.host = currentHostIP;
            tcpClient.hostPort = currentHostPort;
            tcpClient.CommError += tcpClient_CommError;
            tcpClient.Connected += tcpClient_Connected;
        }
        void tcpClient_Connected(object sender, EventArgs e)
        {
            log.Debug("tcpClient_Connected::Connected to Server");
            // Opening handshake; the server's replies feed the heartbeat in ExecuteCommand.
            // Resetting numTCPRetries restarts the failover count.
            SendCommand("<Hi/>", CommandType.Ack);
            numTCPRetries = 0;
        }
        private void tcpClient_CommError(object sender, EventArgs e)
        {
            // Marking communication down makes the next timer tick call Reconnect.
            panelStatus1.CommunicationState = panelStatus.CommunicationStateType.Down;
        }

        /// <summary>
        /// The logo is taken from logo.png in the working folder, else from Media\Bin\900_Logo.png
        /// under the access-control path; the picture box width follows the image. The
        /// access-control button image is looked up the same way with AC_Button.png and
        /// 1_Application.png.
        /// </summary>
        private void PrepareLogo()
        {
            System.Drawing.Image img = null;
            string myPath = globalParams["accesscontroldirpath"].ToString() + @"\Media\Bin\";
            if (System.IO.File.Exists("logo.png"))
            {
                img = Image.FromFile("logo.png");
            }
            else if (System.IO.File.Exists(myPath + @"900_Logo.png"))
            {
                img = Image.FromFile(myPath + @"900_Logo.png");
            }
            else
            {
                pictureBox1.Image = null;
            }
            if (img != null)
            {
                pictureBox1.Width = img.Width;
                pictureBox1.Image = img;
            }
            if (System.IO.File.Exists("AC_Button.png"))
            {
                panelStatus1.SetACButton(System.Drawing.Image.FromFile("AC_Button.png"));
            }
            else if (System.IO.File.Exists(myPath + @"1_Application.png"))
            {
                Image acButtonImge = System.Drawing.Image.FromFile(myPath + @"1_Application.png");
                panelStatus1.SetACButton(acButtonImge);
            }
            else
            {
                pictureBox1.Image = null;
            }
        }

        /// <summary>
        /// Takes whichever .nam file Directory.GetFiles lists first, drops its four-character
        /// extension and stores the rest in oem. Returns 1 when found, 0 when the folder has none,
        /// -1 on an IOException, which includes a missing directory.
        /// </summary>
        private int getOEM(string path)
        {

            string mask = "*.nam";
            int ret;
            string[] filesname;

            try
            {

                filesname = System.IO.Directory.GetFiles(path, mask);
                foreach (string file in filesname)
                {
                    FileInfo nam = new FileInfo(file);
                    string s1 = nam.Name;
                    s1 = s1.Substring(0, s1.Length - 4);
                    oem = s1;
                    ret = 1;
                    return ret;
                }
                ret = 0;
                return ret;
            }
            catch (System.IO.IOException)
            {
                ret = -1;
                return ret;
            }
                     
        }
        /// <summary>
        /// Returns the first IPv4 address of this host, or "?" when it has none.
        /// </summary>
        string GetMyIP()
        {
            IPHostEntry host;
            string localIP = "?";
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    if (localIP == "?")
                        localIP = ip.ToString();
                }
            }
            return localIP;
        }
        /// <summary>
        /// True when any unacknowledged ActiveAlarm row exists in the user's SOCs. A null reader or
        /// any exception gives false.
        /// </summary>
        private bool HasAlarms()
        {

            try
            {
                log.Debug("HasAlarms Entered");
                if (checkAlarmsConnection == null)
                {
                    checkAlarmsConnection = myDBManager.DBGetNewConnection();
                    checkAlarmsConnection.Init("checkAlarmsConnection");
                    checkAlarmsConnection.Connect();

                    selectAlarmsCommand = checkAlarmsConnection.CreateCommand("select Date from ActiveAlarm  where acknowledged=0 and soc in (" + getUserSoc() + ")");

                }

                DBDataReader dataReader = selectAlarmsCommand.ExecuteReader();
                bool bReturn = false;

                if (dataReader != null)
                {
                    bReturn = dataReader.HasRows();
                    dataReader.Close();
                }
                else
                {
                    bReturn = false;
                }
                log.Debug("HasAlarms exited");
                return bReturn;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void radDock1_ActiveWindowChanging(object sender, DockWindowCancelEventArgs e)
        {
            // The tab being left gets the unselected colour before the dock switches windows.
            SizeAndColorSelectedDocWindowTab(e.OldWindow.TabStripItem, UnSelectedTabBackgroundColor, SelectedTabBackgroundColor);
        }
        private void radDock1_ActiveWindowChanged(object sender, DockWindowEventArgs e)
        {
            SizeAndColorUnSelectedDocWindowTab(e.DockWindow.TabStripItem, UnSelectedTabBackgroundColor, SelectedTabBackgroundColor);

            // The type is compared by full name, so only DocumentTask itself matches. Viewing an
            // alarm monitoring tab clears its unseen-alarms mark.
            if (e.DockWindow.GetType().ToString() == "WindowsFormsApplication1.DocumentTask")
            {
                if ((e.DockWindow as DocumentTask).ActiveAlarmsNotViewed)
                {
                    (e.DockWindow as DocumentTask).ActiveAlarmsNotViewed = false;
                }
            }
        }
        /// <summary>
        /// This method is for changing colours of the document tab header based on wether the tab is active or not.
        /// </summary>
        /// <param name="myTabStrip"></param>
        /// <param name="lightColour"></param>
        /// <param name="darkColour"></param>
        private void SizeAndColorSelectedDocWindowTab(Telerik.WinControls.UI.TabStripItem myTabStrip, Color lightColour, Color darkColour)
        {
            // All four gradient colours get the same value with the Solid style, so the tab shows
            // one flat colour.
            myTabStrip.BackColor = lightColour;
            myTabStrip.BackColor2 = lightColour;
            myTabStrip.BackColor3 = lightColour;
            myTabStrip.BackColor4 = lightColour;
            myTabStrip.GradientStyle = Telerik.WinControls.GradientStyles.Solid;
        }

        /// <summary>
        /// This method is for changing colours of the document tab header based on wether the tab is active or not.
        /// </summary>
        /// <param name="myTabStrip"></param>
        /// <param name="lightColour"></param>
        /// <param name="darkColour"></param>
        private void SizeAndColorUnSelectedDocWindowTab(Telerik.WinControls.UI.TabStripItem myTabStrip, Color lightColour, Color darkColour)
        {
            // Same flat fill as the method above, using the second colour, which the caller passes
            // as SelectedTabBackgroundColor.
            myTabStrip.BackColor = darkColour;
            myTabStrip.BackColor2 = darkColour;
            myTabStrip.BackColor3 = darkColour;
            myTabStrip.BackColor4 = darkColour;
            myTabStrip.GradientStyle = Telerik.WinControls.GradientStyles.Solid;
        }
        /// <summary>
        /// "#NEWCOMMAND%" only wakes DBRead to poll the table. Other messages lose their first and
        /// last characters and are split at the first comma into a byte type and XML:
        /// "#11,&lt;NewAlarm/&gt;%" becomes NewAlarm with "&lt;NewAlarm/&gt;". Messages of two
        /// characters or fewer, or without a comma, are dropped.
        /// </summary>
        private void tcpClient_DataReceived(object sender, String AmCommand)
        {
            log.Verbose("tcpClient_DataReceived::Received Commmand:" + AmCommand);
            FirstTimeConnection = false;
            if (AmCommand == "#NEWCOMMAND%")
            {
                // The timer is enabled in MainForm_Load, so messages before that are queued but do
                // not wake DBRead.
                if (timeDBReader.Enabled)
                {
                    CommandReaderSemaphore.Set();
                }
            }
            else if (AmCommand.Length > 2)
            {
                AmCommand = AmCommand.Substring(1, AmCommand.Length - 2);
                int index = AmCommand.IndexOf(",");
                if (index >= 0)
                {
                    try
                    {

                        CommandType commandID = (CommandType)Convert.ToByte(AmCommand.Substring(0, index));
                        AmCommand = AmCommand.Substring(index + 1);
                        bool ignoreCommand = false;

                        lock (waitingCommands)
                        {
                            // A message whose type is already queued is dropped, so the older
                            // payload of that type is the one executed.
                            foreach (CommandToExecute ctxe in waitingCommands)
                            {
                                if (ctxe.m_commandType == commandID)
                                {
                                    ignoreCommand = true;
                                    break;
                                }
                            }
                            if (!ignoreCommand)
                            {
                                waitingCommands.Enqueue(new CommandToExecute(commandID, AmCommand));
                            }
                        }
                        if (!ignoreCommand)
                        {
                            if (timeDBReader.Enabled)
                            {
                                CommandReaderSemaphore.Set();
                                log.Verbose("Release CommandReaderSemaphore");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("MainForm::tcpClient_DataReceived:: " + e.Message);
                    }
                }
            }
        }
        #region Dialogs Handlers


        /// <summary>
        /// Runs after the server accepts the login. ConfigureNVR shows modal NVR dialogs, then
        /// alarm state, an IO snapshot request and the optional defaultlayout file from
        /// &lt;StartupPath&gt;\Layouts\&lt;name&gt;.xml follow.
        /// </summary>
        private void AfterAuthorization()
        {
            try
            {
                if (this.radMenu1.InvokeRequired)
                {
                    // It's on a different thread, so use Invoke
                    this.BeginInvoke(new AfterAuthorizationDelegate(AfterAuthorization));
                    return;
                }

                ConfigureNVR();

                panelStatus1.ActiveAlarms = HasAlarms();
                RefershIoXml();
                if (globalParams.ContainsKey("defaultlayout") && globalParams["defaultlayout"] != "")
                 {
                     string layoutlocation = Application.StartupPath + "\\Layouts\\" + globalParams["defaultlayout"] + ".xml";
                         LoadLayout(layoutlocation);
                 }
            }
            catch (Exception e)
            {
                log.Error("AfterAuthorization ::" + e.Message);
            }

        }

        /// <summary>
        /// Asks the server for the full IO state; also called when communication comes back after
        /// an outage.
        /// </summary>
        public void RefershIoXml()
        {
            try
            {
                SendCommand("<RequestIO/>", CommandType.RequestIO);
            }
            catch (Exception e)
            {
                MessageBox.Show("Mainform::RefershIOXML:: " + e.Message);
            }
        }
        /// <summary>
        /// Setting DialogResult to Abort before disposing means myForm_FormClosing takes neither
        /// its Cancel nor its OK branch, so the application keeps running and no new login is sent.
        /// </summary>
        private void CloseAuthorizationWindow()
        {
            if (this.myAuthorization.InvokeRequired)
            {
                // It's on a different thread, so use Invoke
                this.BeginInvoke(new CloseAuthorizationDelegate(CloseAuthorizationWindow));
                return;
            }
            myAuthorization.DialogResult = DialogResult.Abort;
            myAuthorization.Dispose();
        }

        /// <summary>
        /// Updates controller-to-door data, then copies current reader names (EntityType 2) and
        /// input names (EntityType 4) into LogicalView, and refreshes every DocumentTask including
        /// its logical view pane.
        /// </summary>
        private void RefreshControllerInfo()
        {
            try
            {
                myIOXml.UpdateControllerToDoor(ioXmlConnection);
                String commandText = "";
                if (myDBManager.databaseType == DatabaseType.SQL)
                {
                    commandText = "UPDATE    LogicalView " +
                        " SET LogicalView.name = Reader.Name " +
                        " FROM         (LogicalView INNER JOIN " +
                        "  Reader ON LogicalView.EntityID = Reader.ID) " +
                        " WHERE     (LogicalView.EntityType = 2) ";
                }
                else
                {
                    commandText = "UPDATE    LogicalView  INNER JOIN Reader ON cint(LogicalView.EntityID) = Reader.ID  " +
                        "SET LogicalView.name = Reader.Name  WHERE     (LogicalView.EntityType = 2) ";
                }
                DBCommand tmCommand = ioXmlConnection.CreateCommand(commandText);
                tmCommand.ExecuteNonQuery();

                commandText = "UPDATE    LogicalView  INNER JOIN [Input] ON cint(LogicalView.EntityID) = [Input].ID  " +
                     "SET LogicalView.name = [Input].Name  WHERE     (LogicalView.EntityType = 4) ";

                tmCommand = ioXmlConnection.CreateCommand(commandText);
                tmCommand.ExecuteNonQuery();



                bool includingLogicalViewTab = true;

                RefrehLogicalView(includingLogicalViewTab);
            }
            catch (Exception e)
            {
                log.Error("RefreshControllerInfo ::" + e.Message);
            }
        }

        /// <summary>
        /// Called from the DBRead thread for queued messages and table rows. The first switch
        /// handles application-level commands, some returning at once; the rest fall through to the
        /// loop that passes the command to each DocumentTask.
        /// </summary>
        private void ExecuteCommand(CommandType commandID, string AmCommand)
        {

            List<string> newEvents = null;

            try
            {
                XmlDocument Doc = new XmlDocument();
                // A null resolver stops the parser from fetching external resources named in the
                // XML.
                Doc.XmlResolver = null;

                Doc.InnerXml = AmCommand;
                log.Debug("AmCommand: " + AmCommand);
                String CommandHeader;
                // For RefreshIO and RefreshIOComplete the header comes from the command type's
                // name rather than the XML root, which is what the "refreshio" and
                // "refreshiocomplete" cases match.
                if (commandID == CommandType.RefreshIOComplete || commandID == CommandType.RefreshIO)
                {
                    CommandHeader = commandID.ToString().ToLower();
                }
                else
                {
                    CommandHeader = Doc.DocumentElement.Name.ToLower();
                }
                log.Debug("CommandHeader:" + CommandHeader + " AmCommand: " + AmCommand  );
                switch (CommandHeader)
                {
                    case "bye":
                        if (panelStatus1.CommunicationState == panelStatus.CommunicationStateType.Down)
                        {
                            CommunicationRegained();
                        }
                        // Heartbeat reply: Up while connected to the primary address, Redundant
                        // while on the secondary. A reply while Down first requests a fresh IO
                        // snapshot.
                        panelStatus1.CommunicationState = (currentHostIP == hostIP)?panelStatus.CommunicationStateType.Up: panelStatus.CommunicationStateType.Redundant;
                        LastBye = DateTime.Now;
                        return;

                    case "authorize":
                        {
                            if (myAuthorization != null)
                            {
                                CloseAuthorizationWindow();
                            }
                            // Mode and UserID attributes come from the server's reply; userID is
                            // stored before AfterAuthorization, whose queries use it.
                            panelStatus1.SetUser(this.authorizedUser, Convert.ToInt16(Doc.DocumentElement.Attributes["Mode"].Value));
                            userID = Convert.ToInt16(Doc.DocumentElement.Attributes["UserID"].Value);
                            globalParams.Add("userid", userID.ToString());
                            AfterAuthorization();
                            return;
                        }
                    case "notauthorize":
                        if (myAuthorization != null)
                        {
                            myAuthorization.NotAuthorized();
                        }
                        else
                        {
                            // Without an open dialog, a refusal reopens the login dialog with
                            // empty credentials.
                            AuthorizeUser("", "");
                        }

                        return;
                    case "actionnotauthorize":
                        String notAut = Doc.DocumentElement.Attributes["Action"].Value;
                        String message = lang.GetString(this, "ActionNotAuthorized");
                        message = message.Replace("%s", lang.GetString(this, notAut));
                        MessageBox.Show(message);
                        break;
                    case "refreshlogicalview":
                        bool includingLogicalViewTab = true;
                        RefrehLogicalView(includingLogicalViewTab);
                        return;
                    case "newalarm":
                        panelStatus1.ActiveAlarms = HasAlarms();
                        break;
                    case "refreshiocomplete":
                        // Both IO cases keep the returned list of new events and hand it to the
                        // Monitoring and AlarmMonitoring tabs in the loop below.
                        newEvents = myIOXml.RefreshIOXml(AmCommand);
                        break;
                    case "refreshio":
                        newEvents = myIOXml.UpdateXml(AmCommand, false);
                        break;
                    case "record":
                        string cameraID = Doc.DocumentElement.Attributes["CameraID"].Value;
                        _myProvider.StartRecording(cameraID);
                        break;
                    case "stoprecord":
                        string cameraIDStop = Doc.DocumentElement.Attributes["CameraID"].Value;
                        _myProvider.StopRecording(cameraIDStop);
                        return;
                    case "refreshcontrollerinfo":
                        RefreshControllerInfo();
                        // The header is rewritten in upper case, and the per-document switch below
                        // has only lower-case labels, so nothing further happens for this command.
                        CommandHeader = CommandType.RefreshIO.ToString().ToUpper();
                        newEvents = null;
                        break;
                    case "displaycamera":
                        // A camera the user may not see ends the command here; otherwise only the
                        // active tab receives it below.
                        if (!AllowedToSeeCamera(Doc))
                        {
                            return;
                        }
                        break;
                    case "exitvideoplus":
                        MessageBox.Show(lang.GetString("ChangesRequire"));
                        Application.Exit();
                        break;

                }
                log.Debug("Now handling each window seperatly");
                foreach (DocumentWindow window in this.radDock1.GetWindows<Telerik.WinControls.UI.Docking.DocumentWindow>())
                {
                    Type type = window.GetType();
                    if (type.FullName == "WindowsFormsApplication1.DocumentTask")
                    {
                        DocumentTask currentDocument = (DocumentTask)window;
                        switch (CommandHeader)
                        {
                            case "newalarm":
                                this.panelStatus1.ActiveAlarms = HasAlarms();
                                // Alarm tabs that are not active get the unseen mark; new alarms
                                // load only new rows, while "allalarm" reloads all rows.
                                if (currentDocument.documentType == DocumentTask.DocumentType.AlarmMonitoring)
                                {
                                    if (currentDocument != radDock1.ActiveWindow)
                                    {
                                        currentDocument.ActiveAlarmsNotViewed = this.panelStatus1.ActiveAlarms;
                                    }
                                    currentDocument.DoCommand(DocumentTask.dbRefreshType.onlynew);
                                }
                                break;
                            case "allalarm":
                                this.panelStatus1.ActiveAlarms = HasAlarms();
                                if (currentDocument.documentType == DocumentTask.DocumentType.AlarmMonitoring)
                                {
                                    if (currentDocument != radDock1.ActiveWindow)
                                    {
                                        currentDocument.ActiveAlarmsNotViewed = this.panelStatus1.ActiveAlarms;
                                    }
                                    log.Debug("Calling DOCommand");
                                    currentDocument.DoCommand(DocumentTask.dbRefreshType.all);
                                }
                                break;
                            case "event":
                                if (currentDocument.documentType == DocumentTask.DocumentType.Monitoring)
                                {
                                    currentDocument.DoCommand(DocumentTask.dbRefreshType.onlynew);
                                }
                                break;
                            case "newcommand":
                                if (currentDocument.documentType == DocumentTask.DocumentType.Monitoring)
                                {
                                    // Monitoring tabs are only marked as needing a refresh of new
                                    // rows; no reload happens here.
                                    currentDocument.NeedDBRefresh = DocumentTask.dbRefreshType.onlynew;
                                }
                                break;
                            case "displaycamera":
                                if (currentDocument == this.radDock1.ActiveWindow)
                                {
                                    currentDocument.DoCommand(Doc);
                                }
                                break;
                            case "refreshiocomplete":
                            case "refreshio":
                                if (currentDocument.documentType == DocumentTask.DocumentType.Monitoring ||
                                    currentDocument.documentType == DocumentTask.DocumentType.AlarmMonitoring)
                                {
                                    currentDocument.RefreshIO(newEvents);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Execute Command::" + e.Message);
                MessageBox.Show("MainForm::ExecuteComand::" + e.Message);
            }
        }

        /// <summary>
        /// True when a matrix row for the camera's NVR lies in the user's SOCs. A camera missing
        /// from camerasNVR throws and gives false. The query runs on checkAlarmsConnection, so
        /// HasAlarms must have run first; AfterAuthorization does that. newDB is closed in finally.
        /// </summary>
        private bool AllowedToSeeCamera(XmlDocument xmlCommand)
        {
            string camUniqueID = "";
            bool allowed = false;
            DB newDB = null;
            try
            {
                DBCommand tempCommand = null;
                XmlElement rootNode = (XmlElement)xmlCommand.FirstChild;
                camUniqueID = rootNode.Attributes["CameraID"].Value.ToString();
                string nvrName = this.camerasNVR[camUniqueID];
                string commandText = "select * from Matrix where name='" + SqlEscape(nvrName) + "' and soc in (" + getUserSoc() + ")";
                newDB = myDBManager.DBGetNewConnection();
                newDB.Init("checkMatrix");
                newDB.Connect();

                tempCommand = checkAlarmsConnection.CreateCommand(commandText);
                DBDataReader tmpDBReader = tempCommand.ExecuteReader();
                if (tmpDBReader != null)
                {
                    allowed = tmpDBReader.HasRows();
                    tmpDBReader.Close();
                }
            }
            catch (Exception e)
            {
                log.Error("MainForm::AllowedToSeeCamera:: " + e.Message);
            }
            finally
            {
                if (newDB != null)
                {
                    newDB.Close();
                    newDB.Dispose();
                }
            }
            return allowed;
        }

        private void radMenuItem2_Click(object sender, EventArgs e)
        {
            CreateNewDockWindow(DocumentTask.DocumentType.AlarmMonitoring);
        }

        /// <summary>
        /// Sends the confirmation with escaped attributes; the input ID is the object ID, so a
        /// newer confirmation for the same input replaces a pending stored one.
        /// </summary>
        private void myDocumentTask_ConfAlarm(object sender, short inputID, string inputName, DateTime currentTime, string comment)
        {
            string command = "<ConfAlarm Input=\"" + XmlEscape(inputName) + "\" User=\""
              + XmlEscape(this.authorizedUser) + "\" InputID=\"" + inputID + "\" currentTime=\"" + XmlEscape(currentTime.ToString()) + "\" comment=\"" + XmlEscape(comment) + "\"></ConfAlarm>";
            SendCommand(command, CommandType.ConfirmAlarm, inputID.ToString());

        }

        /// <summary>
        /// Same as a confirmation: the input ID keys the stored row, so repeated acknowledgements
        /// of one input share one VideoCommands row.
        /// </summary>
        private void myDocumentTask_AckAlarm(object sender, String InputName, short InputID)
        {
            string command = "<AckAlarm Input=\"" + XmlEscape(InputName) + "\"   User=\""
                   + XmlEscape(this.authorizedUser) + "\" InputID=\"" + InputID + "\"></AckAlarm>";
            SendCommand(command, CommandType.AckAlarm, InputID.ToString());
        }
        /// <summary>
        /// Does nothing while connected. StartClient's result is read back through
        /// ConnectionStatus; TryingToConnect is raised around the attempt for Reconnect.
        /// </summary>
        private void CheckConnectionToServer()
        {
            if (ConnectedToServer)
                return;
            TryingToConnect = true;
            tcpClient.StartClient();
            ConnectedToServer = tcpClient.ConnectionStatus;
            TryingToConnect = false;
        }

        /// <summary>
        /// Toggles between tcpaddress and secondarytcpaddress, takes the port from the matching ini
        /// and switches the database manager's connection strings with it. It reads
        /// secondaryIniFile, so it needs secondaryaccesscontroldirpath to be configured.
        /// </summary>
        private void SwitchACServer()
        {
            if (currentHostIP == globalParams["tcpaddress"])
            {
                currentHostIP = globalParams["secondarytcpaddress"];
                currentHostPort = Convert.ToInt16(secondaryIniFile.IniReadValue("video", "VideoPlusPort"));
                myDBManager.SwitchConnectionStrings();
            }
            else
            {
                currentHostIP = globalParams["tcpaddress"];
                currentHostPort = Convert.ToInt16(myIniFile.IniReadValue("video", "VideoPlusPort"));
                myDBManager.SwitchConnectionStrings();

            }

        }
        private void radMenuItem1_Click(object sender, EventArgs e)
        {
            CreateNewDockWindow(DocumentTask.DocumentType.Monitoring);
        }
        /// <summary>
        /// Rebuilds one tab from a SingleLayout element of Param children with Name and Value
        /// attributes. Unknown names are ignored and missing ones keep the DocumentParams defaults;
        /// a conversion error shows a message and no tab is made.
        /// </summary>
        private void CreateDockWindow(XElement SingleDocument)
        {
            var documentParams = from param in SingleDocument.Descendants("Param")
                          select param;

            DocumentTask.DocumentParams docParams = new DocumentTask.DocumentParams();
                       try
            {
                foreach (XElement param in documentParams)
                {
                    string param_name = (string)param.Attribute("Name");
                    switch (param_name)
                    {
                        case "Name":
                            docParams.Name = param.Attribute("Value").Value.ToString();
                            break;
                        case "DocumentType":
                            docParams.DocType = (DocumentTask.DocumentType)Convert.ToInt16(param.Attribute("Value").Value);
                            break;
                        case "CanvasLayout":
                            docParams.CanvasLayout = Convert.ToInt16(param.Attribute("Value").Value);
                            break;
                        case "EntityList":
                            docParams.EntityList = param;
                            break;
                        case "SplitterHeight":
                            docParams.SplitterHeight = Convert.ToInt32(param.Attribute("Value").Value);
                            break;
                        case "LogicalViewPaneWidth":
                            docParams.LogicalViewPaneWidth = Convert.ToInt32(param.Attribute("Value").Value);
                            break;
                        case "LogicalViewVisibility":
                            docParams.LogicalViewVisibility = Convert.ToBoolean(param.Attribute("Value").Value);
                            break;
                        case "GridVisibility":
                            docParams.GridVisibility = Convert.ToBoolean(param.Attribute("Value").Value);
                            break;
                        case "DashboardVisibility":
                            docParams.DashboardVisibilty = Convert.ToBoolean(param.Attribute("Value").Value);
                            break;
                        case "EventView":
                            docParams.EventView = param.Attribute("Value").Value;
                            break;
                        case "Fullscreen":
                            docParams.isFullscreen = Convert.ToBoolean(param.Attribute("Value").Value);
                            break;
                        case "DisplayPhotoMode":
                            docParams.DisplayPhotoMode = (VideoCanvas.DisplayPhotoModeType)Enum.Parse(typeof (VideoCanvas.DisplayPhotoModeType), param.Attribute("Value").Value);
                            break;
                    }
                }
                bool enableFullScreen = true;
                CreateDockWindow(docParams, enableFullScreen);
            }
            catch (Exception e)
            {
                MessageBox.Show("CreateDockWindow::" + e.Message);
            }

        }
        /// <summary>
        /// Opens a blank Monitoring or AlarmMonitoring tab with canvas layout 2, all panes visible
        /// and photos shown as overlay; with counter at 4 a monitoring tab is titled with the
        /// translated "Monitoring" followed by " 4".
        /// </summary>
        private void CreateNewDockWindow(DocumentTask.DocumentType myDocumentType)
        {
            Guid newID = new Guid();
            counter++;
            if (this.radDock1.DockWindows.Count > MAXIMUM_TABS)
            {
                MessageBox.Show(lang.GetString(this, "MaximumTabs"));
                return;
            }
            DocumentTask.DocumentParams docParams = new DocumentTask.DocumentParams();
            switch (myDocumentType)
            {
                case DocumentTask.DocumentType.Monitoring:
                    docParams.Name = lang.GetString(this, "Monitoring") + " " + counter.ToString();
                    break;
                case DocumentTask.DocumentType.AlarmMonitoring:
                    docParams.Name = lang.GetString(this, "Alarm Monitoring") + " " + counter.ToString();
                    break;
            }
            docParams.UniqueID = newID.ToString();
            docParams.CanvasLayout = 2;
            docParams.DocType = myDocumentType;
            docParams.LogicalViewVisibility = true;
            docParams.GridVisibility = true ;
            docParams.DashboardVisibilty = true;
            docParams.DisplayPhotoMode= VideoCanvas.DisplayPhotoModeType.Overlay;
            bool enableFullScreen = true;
            CreateDockWindow(docParams, enableFullScreen);
        }

        /// <summary>
        /// A DocumentTask whose constructor reports failure is dropped silently. Monitoring tabs
        /// get confirmation, relay, arm and cardholder events; alarm tabs get acknowledgement,
        /// confirmation, relay, arm and confirm-all events; other types get only full screen.
        /// </summary>
        private void CreateDockWindow(DocumentTask.DocumentParams docParams, bool enableFullScreen)
        {
            try
            {
                DocumentTask tmpDocument = new DocumentTask(_myProvider, docParams);
                if (tmpDocument.DocumentTaskFailed)
                {
                    return;
                }
                tmpDocument.Text = docParams.Name;
                tmpDocument.FullScreen += myDocumentTask_FullScreen;
                switch (docParams.DocType)
                {
                    case DocumentTask.DocumentType.Monitoring:
                        tmpDocument.ConfAlarm += new DocumentTask.ConfAlarmDelegate(myDocumentTask_ConfAlarm);
                        tmpDocument.RelayCommand += new DocumentTask.RelayCommandDelegate(myDocumentTask_RelayCommand);
                        tmpDocument.ArmCommand += new DocumentTask.ArmCommandDelegate(myDocumentTask_ArmCommand);
                        tmpDocument.DisplayCardholer += new DocumentTask.DisplayCardholerEvent(myDocumentTask_DisplayCardholer);
                        break;
                    case DocumentTask.DocumentType.AlarmMonitoring:
                        tmpDocument.AckAlarm += new DocumentTask.AckAlarmDelegate(myDocumentTask_AckAlarm);
                        tmpDocument.ConfAlarm += new DocumentTask.ConfAlarmDelegate(myDocumentTask_ConfAlarm);
                        tmpDocument.RelayCommand += new DocumentTask.RelayCommandDelegate(myDocumentTask_RelayCommand);
                        tmpDocument.ArmCommand += new DocumentTask.ArmCommandDelegate(myDocumentTask_ArmCommand);
                        tmpDocument.ConifrmAll += new DocumentTask.ConfirmAllDelegate(myDocumentTask_ConifrmAll);
                        break;
                }
                // Init runs after the tab is added to the dock and before it is activated.
                radDock1.AddDocument(tmpDocument);
                tmpDocument.Init(enableFullScreen);
                radDock1.ActivateWindow(tmpDocument);

                // Update Document Tabs with better styling and position
                tmpDocument.TabStrip.Refresh();
                tmpDocument.TabStrip.TabIndex = 2;
                tmpDocument.TabStripItem.Padding = new Padding(25, 0, 0, 0);
                tmpDocument.TabStripItem.Size = new Size(tmpDocument.TabStripItem.Size.Width, 10);
                tmpDocument.TabStripItem.TabPanel.Location = new Point(30, 30);
                tmpDocument.TabStrip.SizeInfo.AbsoluteSize = new Size(tmpDocument.TabStripItem.Size.Width, 10);
            }
            catch (Exception e)
            {
                log.Error("Mainform::CreateDockWindow:: exception " + e.Message);
            }

        }
        /// <summary>
        /// Entering full screen hides the top panel, fills the form with the dock, saves the dock
        /// layout and hides the other tabbed documents with a Hide close action, which
        /// radDock1_DockWindowClosing leaves alone. Leaving shows them again, restores the Close
        /// action, reloads the saved layout and clears the snapshot.
        /// </summary>
        private void myDocumentTask_FullScreen(object sender, bool bFullScreen)
        {
            panel1.Visible = !bFullScreen;
            radDock1.Location = new Point(0, 0);
            if (bFullScreen)
            {
                radDock1.Dock = DockStyle.Fill;
            }
            else
            {
                radDock1.Dock = DockStyle.Bottom;
            }

            DockWindow[] otherDocuments;
            if (bFullScreen)
            {
                otherDocuments = radDock1.DockWindows.GetWindows(DockState.TabbedDocument);
                myStringWriter = new StringWriter();

                radDock1.SaveToXml(myStringWriter);


            }
            else
            {
                otherDocuments = radDock1.DockWindows.GetWindows(DockState.Hidden);
            }
            foreach (var dw in otherDocuments)
            {
                DocumentWindow doc = (DocumentWindow)dw;
                if (doc != sender)
                {
                    if (bFullScreen)
                    {
                        doc.CloseAction = DockWindowCloseAction.Hide;
                        doc.Hide();
                    }
                    else
                    {
                        doc.Show();
                        doc.CloseAction = DockWindowCloseAction.Close;
                    }
                }
            }
            if (!bFullScreen && myStringWriter != null)
            {

                myStringReader = new StringReader(myStringWriter.ToString());
                radDock1.LoadFromXml(myStringReader);

                myStringWriter = null;

            }
            radDock1.ActiveWindow = (DocumentTask)sender;
            // handling display of tabstrip of documents
            if ((sender as DocumentWindow).TabStrip != null)
            {
                (sender as DocumentWindow).TabStrip.TabStripVisible = !bFullScreen;
            }
            IEnumerable<DockWindow> docWindows = radDock1.DockWindows;
        }

        /// <summary>
        /// Sends the display request only when crdhld holds the ID with a type other than 3;
        /// otherwise a message shows. DisplayCardholder is not among the commands SendCommand
        /// stores, so it goes over TCP only.
        /// </summary>
        private void myDocumentTask_DisplayCardholer(int CardholderID)
        {
            DB new_DB = myDBManager.DBGetNewConnection();
            new_DB.Init("myDocumentTask_DisplayCardholer");
            new_DB.Connect();
                string commandText = "select id from crdhld where type<>3 and id=" + CardholderID;
                if (new_DB.Connected)
                {
                    DBCommand myCommand = new_DB.CreateCommand(commandText);
                    DBDataReader myDataReader = myCommand.ExecuteReader();
                    if (myDataReader.HasRows())
                    {
                        String command = "<DisplayCardholder CardholderID=\"" + CardholderID + "\"></DisplayCardholder>";
                        SendCommand(command, CommandType.DisplayCardholder, CardholderID.ToString());
                    }
                    else
                    {
                        MessageBox.Show(lang.GetString(this, "CardholderNotExist"));
                    }
                    myDataReader.Close();
                    new_DB.Close();
                }
                else
                {
                    MessageBox.Show(lang.GetString("NoDBConnection"));
                }
                new_DB.Dispose();

        }

        /// <summary>
        /// Uses the default object ID "0", so a pending stored ConfirmAll is updated rather than
        /// added again.
        /// </summary>
        private void myDocumentTask_ConifrmAll(object sender, DateTime currentTime)
        {
            string command = "<ConfirmAll User=\"" + XmlEscape(this.authorizedUser) + "\" ConfirmTime=\"" + XmlEscape(currentTime.ToString()) + "\"></ConfirmAll>";
            SendCommand(command, CommandType.ConfirmAll);
        }
        /// <summary>
        /// Sent as InputCommand with the input group ID as object ID; the arm command enum goes out
        /// as its number.
        /// </summary>
        private void myDocumentTask_ArmCommand(object sender, string cameraUniqueID, string IG_ID, DocumentTask.ArmCommands command, int duration)
        {
            string commandString = "<ArmCommand CameraUniqueID=\"" + XmlEscape(cameraUniqueID) + "\" IG_ID=\"" + XmlEscape(IG_ID) + "\""
            + " ArmCommand=\"" + (short)command + "\"" + " Duration=\"" + duration.ToString() + "\"></ArmCommand>";
            SendCommand(commandString, CommandType.InputCommand, IG_ID);
        }
        /// <summary>
        /// The user attribute comes from the accesscontrolusername parameter, not the logged-in
        /// user. The camera ID is the object ID, so one pending relay row is kept per camera
        /// whatever the reader.
        /// </summary>
        private void myDocumentTask_RelayCommand(object sender, string cameraUniqueID, int ReaderID, DocumentTask.RelayCommands command, int duration)
        {
            String commandString = "<RelayCommand CameraUniqueID=\"" + XmlEscape(cameraUniqueID) + "\"" + " ReaderID=\"" + ReaderID.ToString() + "\""
                       + " User=\"" + XmlEscape(globalParams["accesscontrolusername"]) + "\""
            + " RelayCommand=\"" + (short)command + "\"" + " Duration=\"" + duration.ToString() + "\"></RelayCommand>";
            SendCommand(commandString, CommandType.RelayCommand, cameraUniqueID);
        }

        /// <summary>
        /// Sends "#" + XML + "%" over TCP and returns whether the send succeeded; exceptions give
        /// false. Before that, commands whose text contains confalarm, ackalarm, confirmall,
        /// armcommand or relaycommand are also stored in VideoCommands.
        /// </summary>
        private bool SendCommand(string xmlCommand, CommandType myCommandType, string ObjectID = "0")
        {
            DBCommand tmpCommand = null;

            bool bReturn = false;
            try
            {
                DateTime mydt = DateTime.Now;
                string tmpLowCaseXmlEvent = xmlCommand.ToLower();
                // IndexOf > 0 works because the names follow the opening "<", e.g. "<ConfAlarm"
                // gives index 1.
                if ((tmpLowCaseXmlEvent.IndexOf("confalarm") > 0) || 
                    (tmpLowCaseXmlEvent.IndexOf("ackalarm") > 0) ||
                     (tmpLowCaseXmlEvent.IndexOf("confirmall") > 0) ||
                      (tmpLowCaseXmlEvent.IndexOf("armcommand") > 0) ||
                      (tmpLowCaseXmlEvent.IndexOf("relaycommand") > 0))
                {
                    mydt = mydt.AddSeconds(CommandExpirationInSeconds);
                    string expireDtStr = mydt.ToString("MM/dd/yyyy") + " " + mydt.ToLongTimeString();
                    if (myDBManager.databaseType == DatabaseType.SQL)
                    {
                        expireDtStr = mydt.ToString("yyyyMMdd") + " " + mydt.ToLongTimeString();
                    }
                    string sqlCommand = SqlEscape(xmlCommand);
                    string sqlObjectID = SqlEscape(ObjectID);

                    // An existing row with the same object ID and type is updated, otherwise a row
                    // is inserted. The expiry is computed by the database, now plus
                    // CommandExpirationInSeconds, and the target is "SERVER:" plus the current
                    // host.
                    string commandText = "select ObjectID from VideoCommands where ObjectID='"
                        + sqlObjectID + "' and commandType=" + (int)myCommandType;
                    tmpCommand = insertCommandsConnection.CreateCommand(commandText);
                    DBDataReader myDataReader = tmpCommand.ExecuteReader();
                    if (myDataReader != null)
                    {
                        string insertString;
                        if (myDBManager.databaseType == DatabaseType.Access)
                        {
                            if (myDataReader.HasRows())
                            {
                                insertString = "Update VideoCommands Set command = '"
                                    + sqlCommand + "',  Expires = DateAdd(\"s\", " + CommandExpirationInSeconds + ", Now()) , Target ='" + "SERVER:" + currentHostIP + "', source ='"
                                    + this.myIP + "' where commandType= "
                                    + (int)myCommandType + " and objectID = '" + sqlObjectID + "'";
                            }
                            else
                            {
                                insertString = "Insert Into VideoCommands (command, commandType, objectID, Expires, Target, source) values ('"
                                    + sqlCommand + "','" + (int)myCommandType + "','" + sqlObjectID + "', DateAdd(\"s\", "
                                    + CommandExpirationInSeconds + ",  Now()),'" + "SERVER:" + currentHostIP + "', '" + this.myIP + "')";
                            }
                        }
                        else
                        {
                            if (myDataReader.HasRows())
                            {
                                insertString = "Update VideoCommands Set command = '"
                                    + sqlCommand + "',  Expires = DateAdd(ss, " + CommandExpirationInSeconds + ", GetDate()) , Target ='" + "SERVER:" + currentHostIP + "', source ='"
                                    + this.myIP + "' where commandType= "
                                    + (int)myCommandType + " and objectID = '" + sqlObjectID + "'";
                            }
                            else
                            {
                                insertString = "Insert Into VideoCommands (command, commandType, objectID, Expires, Target, source) values ('"
                                    + sqlCommand + "','" + (int)myCommandType + "','" + sqlObjectID + "',DateAdd(ss, "
                                    + CommandExpirationInSeconds + ", GetDate()) ,'" + "SERVER:" + currentHostIP + "', '" + this.myIP + "')";
                            }
                        }
                        myDataReader.Close();

                        tmpCommand = insertCommandsConnection.CreateCommand(insertString);
                        tmpCommand.ExecuteNonQuery();
                        // The connection is replaced after each write, so every stored command
                        // starts on a fresh connection.
                        insertCommandsConnection.Close();
                        insertCommandsConnection.Dispose();
                        EstablishInsertCommand();
                    }
                    else
                    {
                        // Without a reader the user is told the database is unreachable, but the
                        // TCP send below still happens.
                        MessageBox.Show(lang.GetString("NoDBConnection"));
                    }
                }
                // Authorization requests are logged without their text so the password does not
                // reach the log.
                if (myCommandType == CommandType.Authorize)
                {
                    log.Verbose("Send command to server: authorization request");
                }
                else
                {
                    log.Verbose("Send command to server:" + xmlCommand);
                }
                bReturn = tcpClient.SendData("#" + xmlCommand + "%");
                return bReturn;
            }
            catch (Exception e)
            {
                log.Error("SendCommand::" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// myName must be set before the DBRead thread starts, since its query filters on it. The
        /// timer is enabled before connecting so incoming data can wake DBRead. Credentials come
        /// from the global parameters, each empty one replaced by the command line value, and
        /// AuthorizeUser then shows the modal login dialog.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
            string currentVersion = fvi.FileVersion;
            this.Text = "Video+   " + currentVersion;
            LoadData();

            myIP = GetMyIP();
            myName = "VCLIENT:" + myIP;
            lang.SetToolTip(this, miLogicalView);
            lang.SetToolTip(this, radMenuItem1);
            lang.SetToolTip(this, radMenuItem2);
            lang.SetToolTip(this, miLoad);
            lang.SetToolTip(this, miSave);
            lang.SetToolTip(this, miExit);
            timeDBReader.Enabled = true;



            
            ContextMenuService menuService = this.radDock1.GetService<ContextMenuService>();
            menuService.ContextMenuDisplaying += new ContextMenuDisplayingEventHandler(menuService_ContextMenuDisplaying);
            panelStatus1.AuthModeChanged += new EventHandler(panelStatus1_AuthModeChanged);

            myStopWatch.Start();
            TryingToConnect = true;
            new System.Threading.Thread(new System.Threading.ThreadStart(DBRead)).Start();

            CheckConnectionToServer();
            string username = globalParams["accesscontrolusername"];
            string password = globalParams["accesscontrolpassword"];
            if (username == "")
            {
                username = myParser.GetValue("username");
            }
            if (password == "")
            {
                password = myParser.GetValue("password");
            }

            string list_of_disconnected_cameras = "";
            if (globalParams.ContainsKey("updatestatus") && Convert.ToBoolean(globalParams["updatestatus"]))                     
            {
                list_of_disconnected_cameras = GetListOfDisconnectedCameras();
            }
            if (list_of_disconnected_cameras != "")
            {
                panelStatus1.DisconnectedCameras = list_of_disconnected_cameras;
                panelStatus1.CameraStatus = panelStatus.CameraStatusType.DisconnectedAck;
            }
            AuthorizeUser(username, password);
        }

        /// <summary>
        /// Subscribes to camera events, connects the NVRs and, for each connected one, fetches its
        /// cameras and records which NVR owns each camera. With no NVR connected it sets
        /// FailedConstructor and fetches nothing.
        /// </summary>
        private void ConfigureNVR()
        {
            log.Debug("Mainform::Before FetchCamerasFromServer\n");
            this._myProvider.CameraEvent += new VideoPlusInterface.CameraEventDelegate(_myProvider_CameraEvent);
            this.connectedNVR = this.ConnectToNVR();
            if (this.connectedNVR == null || this.connectedNVR.Count == 0)
            {
                FailedConstructor = true;
                return;
            }
            foreach (KeyValuePair<string, int> namesoc in this.connectedNVR)
            {
                _myProvider.FetchCamerasFromServer(namesoc.Key);
                this.BuildCamerasNVReference(namesoc.Key);
            }
        }

        /// <summary>
        /// camerasNVR.Add throws when a camera ID is already known, so camera unique IDs must
        /// differ across NVRs.
        /// </summary>
        private void BuildCamerasNVReference(string NVRName)
        {
            Dictionary<string, string> myNVR = _myProvider.ConnectionCameraNames[NVRName];
            foreach (KeyValuePair<string, string> myCamera in myNVR)
            {
                this.camerasNVR.Add(myCamera.Key, NVRName);
            }
        }

        /// <summary>
        /// Read-only users cannot open the logical view.
        /// </summary>
        void panelStatus1_AuthModeChanged(object sender, EventArgs e)
        {
            if (panelStatus1.AuthenticationMode == panelStatus.AuthenticationModeType.ReadOnly)
            {
                miLogicalView.Enabled = false;
            }
            else
            {
                miLogicalView.Enabled = true;
            }
        }
        /// <summary>
        /// Adds Rename and three pane toggles to the context menu of document tabs other than the
        /// logical view. A check mark shows on each pane that is currently hidden; the visibility
        /// is read from radDock1.ActiveWindow, not from the clicked window.
        /// </summary>
        void menuService_ContextMenuDisplaying(object sender, ContextMenuDisplayingEventArgs e)
        {
            if (e.MenuType == ContextMenuType.DockWindow && e.DockWindow.DockTabStrip is DocumentTabStrip && e.DockWindow.GetType().ToString() != "WindowsFormsApplication1.ConfigTask")
            {
                renamedTabStrip = e.DockWindow.DockTabStrip;
                RadMenuItem menuItem = new RadMenuItem(lang.GetString(this, "Rename"));
                menuItem.Click += new EventHandler(this.menuItem_Click);
                RadMenuItem hideLogicalView = new RadMenuItem(lang.GetString(this, "Hide LogicalView"));
                hideLogicalView.Click += new EventHandler(this.miLogicalViewPane_Click);
                RadMenuItem hideGridView = new RadMenuItem(lang.GetString(this, "Hide Events"));
                hideGridView.Click += new EventHandler(this.miGridViewPane_Click);
                RadMenuItem hideDashboard = new RadMenuItem(lang.GetString(this, "Hide Dashboard"));
                hideDashboard.Click += new EventHandler(this.miDashboardPane_Click);
                RadMenuSeparatorItem separatorItem = new RadMenuSeparatorItem();

                bool logicalViewVisible=false;
                bool gridViewVisible=false;
                bool dashboardVisible=false;


                DockWindow activeWindow = this.radDock1.ActiveWindow;
                ((DocumentTask)activeWindow).GetPanelsVisability(ref logicalViewVisible, ref gridViewVisible, ref dashboardVisible);
                if (!dashboardVisible)
                {
                    hideDashboard.Image = WindowsFormsApplication1.Properties.Resources.check;
                    ((Telerik.WinControls.Primitives.ImagePrimitive)hideDashboard.LeftColumnElement).ImageScaling = Telerik.WinControls.Enumerations.ImageScaling.SizeToFit;
                }
                if (!gridViewVisible)
                {
                    hideGridView.Image = WindowsFormsApplication1.Properties.Resources.check;
                    ((Telerik.WinControls.Primitives.ImagePrimitive)hideGridView.LeftColumnElement).ImageScaling = Telerik.WinControls.Enumerations.ImageScaling.SizeToFit;
                }
                if (!logicalViewVisible)
                {
                    hideLogicalView.Image = WindowsFormsApplication1.Properties.Resources.check;
                    ((Telerik.WinControls.Primitives.ImagePrimitive)hideLogicalView.LeftColumnElement).ImageScaling = Telerik.WinControls.Enumerations.ImageScaling.SizeToFit;
                }
                e.MenuItems.Add(separatorItem);
                e.MenuItems.Add(menuItem);
                e.MenuItems.Add(hideLogicalView);
                e.MenuItems.Add(hideGridView);
                e.MenuItems.Add(hideDashboard);
                
            }
        }
        /// <summary>
        /// The three pane handlers act on the active window cast to DocumentTask, matching the
        /// window whose state the context menu showed.
        /// </summary>
        private void miDashboardPane_Click(object sender, EventArgs e)
        {

            DockWindow activeWindow = this.radDock1.ActiveWindow;
            ((DocumentTask)activeWindow).DashboardHide();
        }
        private void miGridViewPane_Click(object sender, EventArgs e)
        {
            DockWindow activeWindow = this.radDock1.ActiveWindow;
            ((DocumentTask)activeWindow).GridViewHide();
        }
        private void miLogicalViewPane_Click(object sender, EventArgs e)
        {
            DockWindow activeWindow = this.radDock1.ActiveWindow;
            ((DocumentTask)activeWindow).LogicalViewHide();
        }
        /// <summary>
        /// The DockWindows indexer is used as the existence test: if it returns a window the
        /// duplicate-name message shows; if it throws, the inner catch renames the active window
        /// and the remembered tab. Any error there shows the illegal-name message.
        /// </summary>
        private void menuItem_Click(object sender, EventArgs e)
        {
            RenameTab renameTab = new RenameTab(this.renamedTabStrip.SelectedTab.TabStripItem.Text);
            renameTab.ShowDialog();
            if (renameTab.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    try
                    {
                        if (this.radDock1.DockWindows[renameTab.tabName] != null)
                        {
                            MessageBox.Show(lang.GetString(this,"NameAlreadyExist"));
                        }
                    }
                    catch
                    {
                        this.radDock1.ActiveWindow.Name = renameTab.tabName;
                        this.renamedTabStrip.SelectedTab.TabStripItem.Text = renameTab.tabName;
                        this.renamedTabStrip.SelectedTab.Text = renameTab.tabName;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(lang.GetString(this, "NameIllegal"));

                }
            }
        }
        /// <summary>
        /// ReEnter credentials using asynchronous delegate mechanism 
        /// </summary>
        private void AuthorizeUser(string user, string password)
        {
            if (this.radMenu1.InvokeRequired)
            {
                // It's on a different thread, so use Invoke
                this.BeginInvoke(new AuthorizeUserDelegate(AuthorizeUser), new object[] { user, password });
                return;
            }
            // ShowDialog blocks until the dialog closes; myForm_FormClosing keeps it open after OK
            // until the server's reply closes it.
            myAuthorization = new authorize();
            myAuthorization.FormClosing += new FormClosingEventHandler(myForm_FormClosing);
            myAuthorization.user = user;
            myAuthorization.password = password;
            myAuthorization.ShowDialog();

        }

        /// <summary>
        /// Cancel exits the application. OK sends the credentials and cancels the close so the
        /// dialog waits for the reply. secondaryHostIP stays null when no secondary address is
        /// configured, and null does not equal "", so the failure message shows only when the key
        /// exists with an empty value.
        /// </summary>
        private void myForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            authorize tmp = (authorize)sender;
            if (tmp.DialogResult == DialogResult.Cancel)
            {
                e.Cancel = false;
                Application.Exit();
            }
            if (tmp.DialogResult == DialogResult.OK)
            {
                bool ok = false;
                ok = SendAuthorization(tmp.user, tmp.password);
                if (!ok && secondaryHostIP == "")
                {
                    MessageBox.Show(lang.GetString(this, "SendAuthorizationFailed"));
                }
                e.Cancel = true;
            }
        }
        /// <summary>
        /// The user name is kept before the reply so the authorize case can show it; both values
        /// are XML-escaped.
        /// </summary>
        private bool SendAuthorization(string user, string password)
        {
            authorizedUser = user;
            string authorizeRequest = "<Authorize User=\"" + XmlEscape(user) + "\" Password=\"" + XmlEscape(password) + "\"/>";

            return SendCommand(authorizeRequest, CommandType.Authorize);
        }

        /// <summary>
        /// Keeps the dock below the top panel: a form height of 800 with a 73-pixel panel gives a
        /// dock height of 697. The active DocumentTask then redraws its canvas for the new size.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            if (radDock1 != null)
            {
                radDock1.Height = this.Height - panel1.Height - 30;
                DockWindow activeWin = this.radDock1.ActiveWindow;
                if (activeWin != null)
                {
                    if (activeWin.GetType().Name == "DocumentTask")
                    {
                        DocumentTask myCurrentDoc = (DocumentTask)activeWin;
                        if (myCurrentDoc != null)
                        {
                            myCurrentDoc.RedrawCanvas();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills Am5ID2UniqueID from the Camera table. A repeated ID makes Add throw, which shows
        /// the message and skips the remaining rows.
        /// </summary>
        private void LoadData()
        {
            string commandText = "select ID, UniqueID from Camera";
            DB myDB = myDBManager.DBGetNewConnection();
            myDB.Init("LoadData");
            myDB.Connect();
            if (myDB.Connected)
            {
                try
                {
                    DBCommand myDBCommand = myDB.CreateCommand(commandText);
                    DBDataReader myDataReader = myDBCommand.ExecuteReader();
                    if (myDataReader != null)
                    {
                        while (myDataReader.Read())
                        {
                            int ID = myDataReader.GetInt32(0);
                            string UID = myDataReader.GetString(1);
                            Am5ID2UniqueID.Add(ID, UID);
                            string test = Am5ID2UniqueID[ID];
                        }

                        myDataReader.Close();
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }

                myDB.Close();
                myDB.Dispose();
            }

        }

        /// <summary>
        /// Tells the server the session ends when connected, then sets isClosing before waking
        /// DBRead so its loop stops after that pass. Errors during shutdown are ignored.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (tcpClient.ConnectionStatus == true)
                {
                    tcpClient.SendData("#<ENDSESSION/>@");
                }
                isClosing = true;
                CommandReaderSemaphore.Set();
                tcpClient.Disconnect();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Fires every 30 seconds as set in the designer. Each tick wakes DBRead so stored commands
        /// are polled without a TCP notice. Since a handshake goes out every 30 seconds and the
        /// timeout is 40, a single missing reply marks communication down on the following tick.
        /// </summary>
        private void timeDBReader_Tick(object sender, EventArgs e)
        {
            CommandReaderSemaphore.Set();

            if (panelStatus1.CommunicationState == panelStatus.CommunicationStateType.Down)
            {
                Reconnect();
            }
            else
            {

                DateTime n = DateTime.Now;

                if ((n - LastBye).TotalSeconds > checkConnectionPeriod)
                {
                    panelStatus1.CommunicationState = panelStatus.CommunicationStateType.Down;
                    log.Info("Communication Down");
                }


                // The handshake is sent when disablehandshake is absent or "false"; any other
                // value, such as "true", turns it off.
                if (!(globalParams.ContainsKey("disablehandshake"))|| (globalParams["disablehandshake"]=="false"))
                {
                    SendCommand("<Hi/>",CommandType.Ack); // Ask the server to send handshaking
                }

            }
        }
        /// <summary>
        /// After more than redundancynumretry failed attempts, with a secondary address configured
        /// and the third-party address reachable or not configured, the server is switched. With
        /// redundancynumretry 3 the fourth call switches, and each later call switches back until a
        /// connect resets numTCPRetries.
        /// </summary>
        private void Reconnect()
        {
            log.Info("Reconnect Entered");
            FailedConnectionsCount++;
            numTCPRetries++;
            if (globalParams.ContainsKey("secondarytcpaddress") && numTCPRetries > Convert.ToInt16(globalParams["redundancynumretry"]))
            {
                if (myPinger == null || myPinger.Ping())
                {
                    SwitchACServer();
                }
            }
            if (!TryingToConnect)
            {
                InitializeCommunication();
                ConnectedToServer = false;
                CheckConnectionToServer();
                return;
            }
            else
            {
                if (FailedConnectionsCount == MAX_CONNECTIONS_RETRIES && !globalParams.ContainsKey("secondarytcpaddress"))
                {
                    MessageBox.Show(lang.GetString(this, "FaildConnect"));
                }
            }
        }
        /// <summary>
        /// Background loop. After each wake-up it runs at most 5 queued server messages, then at
        /// most 5 VideoCommands rows addressed to this client in ID order, deleting each handled
        /// row; rows beyond 5 wait for the next wake-up.
        /// </summary>
        private void DBRead()
        {

            DB newDB = myDBManager.DBGetNewConnection();
            newDB.Init("DBRead");
            newDB.Connect();
            newDB.StatusChanged += this.myDB_StatusChanged;

            do
            {
                
                CommandReaderSemaphore.WaitOne();
                log.Verbose("DBRead::CommandReaderSemaphore Released");
                int count;
                int curRow = 0;
                int AmId = 0;
                if (waitingCommands.Count > 0)
                {
                    count = waitingCommands.Count;
                    while (curRow < count && curRow < 5)
                    {
                        CommandToExecute ctxe;
                        lock (waitingCommands)
                        {
                            ctxe = waitingCommands.Dequeue();
                        }
                        
                        AmId = (int)ctxe.m_commandType;
                        string command = ctxe.command;
                        ExecuteCommand(ctxe.m_commandType, command);
                        curRow++;
                    }
                }
                curRow = 0;
                // A new adapter and data set are built on every pass, so the table is read fresh
                // each time.
                DBDataAdapter dbAdapter = newDB.CreateDataAdapter("select  ID, Command from VideoCommands where Target = '" + myName + "' order by ID");

                
                
                DataSet homeDataSet = new DataSet();
                int noOfRecords = dbAdapter.Fill(homeDataSet, "Commands");
                log.Debug("DBRead::" + noOfRecords.ToString());
                if (noOfRecords > 0)
                {


                    DataTable myTable = homeDataSet.Tables["Commands"];
                    if (myTable != null)
                    {
                        count = homeDataSet.Tables["Commands"].Rows.Count;
                    }
                    else
                    {
                        count = 0;
                    }
                    try
                    {
                        while (curRow < count && curRow < 5)
                        {
                            // Row 0 is read each time because deleting a row and updating the
                            // adapter removes it from the table, moving the next row to the front.
                            DataRow tempRow = homeDataSet.Tables["Commands"].Rows[0];
                            AmId = (int)tempRow.ItemArray.GetValue(0);
                            string AmCommand = (string)tempRow.ItemArray.GetValue(1);
                            ExecuteCommand((CommandType)AmId, AmCommand);
                            if (AmId > 0)
                            {
                                tempRow.Delete();
                                DBCommand dbCommand = newDB.CreateCommand("Delete from VideoCommands where Id=" + AmId);
                                dbAdapter.DeleteCommand = dbCommand;
                                dbAdapter.Update(homeDataSet, "Commands");
                            }
                            curRow++;
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("DBReader_Tick::" + e.Message);
                    }
                }
                else if (noOfRecords < 0)
                {
                    log.Debug("DBRead:: trying to reconnect because bad connection");
                    newDB.Connect();
                }

            } while (!isClosing);
        }
        /// <summary>
        /// Forwards database switch states to the logical view tab, if open, and to the status
        /// panel.
        /// </summary>
        private void myDB_StatusChanged(object sender, DBConnectionManager.DatabaseSwitchType status)
        {
            log.Debug("MainForm::myDB_StatusChanged:: status = " +status.ToString());
            ConfigTask tmpDocument = GetLogicalViewInstance();
            if ( tmpDocument != null)
            {
                tmpDocument.DatabaseStatusChanged(status);
            }
            panelStatus1.DatabaseStatusChanged(status);

        }


        /// <summary>
        /// Only one logical view tab exists; a second click activates it. A new one gets the
        /// provider's cameras, the camera-to-NVR map and both connection strings; a failed Init
        /// shows the database message.
        /// </summary>
        private void miLogicalView_Click(object sender, EventArgs e)
        {
            Guid newID = new Guid();
            ConfigTask tmpDocument = GetLogicalViewInstance();
            if (tmpDocument == null)
            {
                try
                {

                    DB newDB = myDBManager.DBGetNewConnection();
                    ConfigTask confTask = new ConfigTask(ConfigView.ConfigViewControl.ConfigurationTaskType.NVR,globalParams, _myProvider.ConnectionCameraNames, this.camerasNVR, myDBManager.connectionString,myDBManager.secondaryconnectionString);
                    if (confTask.Init())
                    {
                        confTask.Tag = newID.ToString();
                        confTask.Text = lang.GetString(this, "miLogicalView");
                        radDock1.AddDocument(confTask);
                        radDock1.ActivateWindow(confTask);
                        confTask.TabStripItem.Padding = new Padding(30, 2, 13, 2);
                        confTask.LogicalViewChanged += myConfigTask_LogicalViewChanged;
                    }
                    else
                    {
                        MessageBox.Show(lang.GetString("NoDBConnection"));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("MainForm::miLogicalView_Click::" + ex.Message);
                }
            }
            else
            {
                radDock1.ActivateWindow(tmpDocument);
            }

        }

        /// <summary>
        /// Found by type name; returns the first match or null.
        /// </summary>
        private ConfigTask GetLogicalViewInstance()
        {
            foreach (DocumentWindow window in this.radDock1.GetWindows<Telerik.WinControls.UI.Docking.DocumentWindow>())
            {
                
                if (window.GetType().Name == "ConfigTask")
                {
                    return (ConfigTask)window;
                }
            }
            return null;
        }
        /// <summary>
        /// After a logical view edit the reader-to-camera data is updated, every tab refreshes, and
        /// the server is told with LogicalViewRefreshed.
        /// </summary>
        private void myConfigTask_LogicalViewChanged(object sender, EventArgs e)
        {
            log.Debug("myConfigTask_LogicalViewChanged Entered");
            myIOXml.UpdateReaderToCameras(ioXmlConnection);
            bool includingLogicalViewTab = true;
            bool refreshAm5 = true;
            RefrehLogicalView(includingLogicalViewTab,refreshAm5);
        }

        /// <summary>
        /// ACObjects is refreshed first so the tabs read current data. Tile overlays always
        /// refresh; logical view panes only when asked. Only refreshAm5 sends a notice to the
        /// server, so camera events never send one.
        /// </summary>
        private void RefrehLogicalView(bool includingLogicalViewTab, bool refreshAm5 = false)
        {
            log.Debug("RefrehLogicalView Entered includingLogicalViewTab" + includingLogicalViewTab.ToString() + " refreshAm5:" + refreshAm5.ToString());
            try
            {
                m_ACObjects.Refresh();
                foreach (DocumentWindow window in this.radDock1.GetWindows<Telerik.WinControls.UI.Docking.DocumentWindow>())
                {
                    if (window.GetType().Name == "DocumentTask")
                    {
                        DocumentTask tmpDocument = (DocumentTask)window;
                        if (includingLogicalViewTab)
                        {
                            tmpDocument.RefreshLogicalView();
                        }
                        tmpDocument.RefreshTilesOverlay();
                    }
                }
                if (refreshAm5) {
                    string command = "<LogicalViewRefreshed/>"; //Signal the server
                    SendCommand(command, CommandType.RefreshLogicalView);
                }

            }
            catch (Exception e)
            {
                log.Error("RefrehLogicalView:: " + e.Message);
            }
        }

        /// <summary>
        /// Returns "" for a missing key instead of throwing.
        /// </summary>
        public string getGlobalParam(string paramName)
        {
            if (globalParams.ContainsKey(paramName))
            {
                return globalParams[paramName];
            }
            return "";
        }

        /// <summary>
        /// DocumentTask.Closing runs only for a real close; documents hidden by full screen use the
        /// Hide action and are skipped.
        /// </summary>
        private void radDock1_DockWindowClosing(object sender, DockWindowCancelEventArgs e)
        {
            if (e.NewWindow.GetType().Name == "DocumentTask" && e.NewWindow.CloseAction != DockWindowCloseAction.Hide)
            {
                ((DocumentTask)e.NewWindow).Closing();
            }
        }

        /// <summary>
        /// Serialises the dock and returns the outer XML of the second top-level node of the
        /// result. On failure a message shows and the null element makes the return line throw,
        /// which miSave_Click's catch reports.
        /// </summary>
        private string GetRadDockLayout()
        {
            StringWriter swLayout = new StringWriter();

            System.Xml.XmlElement newElement = null;
            try
            {
                radDock1.SaveToXml(swLayout);
                System.Xml.XmlDocument newDoc = new System.Xml.XmlDocument();

                newDoc.LoadXml(swLayout.ToString());
                newElement = (XmlElement)newDoc.ChildNodes[1];
            }
            catch (Exception e)
            {
                MessageBox.Show(this.Name + "::GetRadDockLayout::" + e.Message);
            }
            return newElement.OuterXml;
        }
        /// <summary>
        /// Refused while the logical view tab is open. The file holds a Layout root with one
        /// element per DocumentTask from GetLayout, followed by the dock layout; LoadLayout reads
        /// back the SingleLayout and RadDock elements.
        /// </summary>
        private void miSave_Click(object sender, EventArgs e)
        {
            if (logicalViewTabOpen())
            {
                MessageBox.Show(lang.GetString("CloseLogicalView"));
                return;
            }
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "XML files|*.xml|All files|*.*";
            saveFileDialog.FileName = "";
            saveFileDialog.InitialDirectory = Application.StartupPath + "\\Layouts\\";
            StringWriter swLayout = new StringWriter();
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                XmlDocument xmlLayout = new XmlDocument();
                System.Xml.XmlElement layoutElement = xmlLayout.CreateElement("Layout");
                xmlLayout.AppendChild(layoutElement);
                try
                {
                    foreach (DocumentWindow window in this.radDock1.GetWindows<Telerik.WinControls.UI.Docking.DocumentWindow>())
                    {
                        log.Debug("looping through document : "+window.Name);
                        if (window.GetType().Name == "DocumentTask")
                        {
                            DocumentTask doc = (DocumentTask)window;
                            XmlElement myxmlLayout = doc.GetLayout(xmlLayout);
                            layoutElement.AppendChild(myxmlLayout);

                        }
                    }
                    XmlDocumentFragment xmlDockingLayout = xmlLayout.CreateDocumentFragment();
                    xmlDockingLayout.InnerXml = GetRadDockLayout();
                    layoutElement.AppendChild(xmlDockingLayout);
                    log.Debug("saving: "+saveFileDialog.FileName);
                    xmlLayout.Save(saveFileDialog.FileName);
                }
                catch (Exception e1)
                {
                    MessageBox.Show("MainfForm::miSave_Click::" + e1.Message);
                }
            }
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(lang.GetString(this, "Exit?"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                System.Windows.Forms.Application.Exit();
            }
        }
        /// <summary>
        /// Offers to save through the Save item's own handler, then replaces all tabs with one new
        /// monitoring tab.
        /// </summary>
        private void miNew_Click(object sender, EventArgs e)
        {
            if (logicalViewTabOpen())
            {
                MessageBox.Show(lang.GetString("CloseLogicalView"));
                return;
            }
            if (MessageBox.Show(lang.GetString(this, "SaveBeforeClose"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                miSave.PerformClick();
            }
            radDock1.RemoveAllDocumentWindows();
            CreateNewDockWindow(DocumentTask.DocumentType.Monitoring);
        }

        private void miLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "XML files|*.xml|All files|*.*";
            openFileDialog.InitialDirectory = Application.StartupPath + "\\Layouts\\";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                LoadLayout(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// All tabs are removed before the file is checked, so a missing file leaves an empty dock.
        /// The file is parsed with a null resolver and handed over as an XDocument.
        /// </summary>
        private void LoadLayout(string layoutLocation)
        {
            if (this.InvokeRequired)
            {
                // It's on a different thread, so use Invoke
                this.BeginInvoke(new LoadLayoutDelegate(LoadLayout), new object[] { layoutLocation });
                return;
            }
            radDock1.RemoveAllDocumentWindows();
            if (System.IO.File.Exists(layoutLocation))
            {

                XmlDocument layoutDocument = new XmlDocument();
                layoutDocument.XmlResolver = null;
                layoutDocument.Load(layoutLocation);
                XDocument layout = new XDocument();

                layout = XDocument.Parse(layoutDocument.OuterXml);
                CreateDocumentWindows(layout);
            }
            else
            {
                string message = lang.GetString("LayoutNotFound");
                message = message.Replace("%s", "\"" + layoutLocation + "\"");
                MessageBox.Show(message);
            }

        }
        /// <summary>
        /// Tabs are created from every SingleLayout element first; each RadDock element then
        /// arranges them. If arranging fails a message shows, but the created tabs stay.
        /// </summary>
        private void CreateDocumentWindows(XDocument layout)
        {
            var singlelayoutsassending = from singleLayout in layout.Descendants("SingleLayout")
                                  select singleLayout;
            foreach (XElement singleDocument in singlelayoutsassending)
            {
                this.CreateDockWindow(singleDocument);
            }
            var singlelayoutsdescending = from singleLayout in layout.Descendants("RadDock")
                                          select singleLayout;
            try
            {
                foreach (XElement singleDocument in singlelayoutsdescending)
                {
                    System.IO.StringReader rdr_xml_request = new System.IO.StringReader(singleDocument.ToString());
                    radDock1.LoadFromXml(rdr_xml_request);

                }
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to order layout as saved");
            }
        }
        #endregion Ribbon Handlers


        private void radMenuItem5_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Looks for a top-level window titled "AccessControl" and brings it to the front when
        /// found; nothing happens otherwise.
        /// </summary>
        private void panelStatus1_AccessControlView(object sender, EventArgs e)
        {
            string windowtosearch = "AccessControl";
            IntPtr mHandle = FindWindow(null, windowtosearch);
            if (mHandle != System.IntPtr.Zero)
            {
                SetForegroundWindow(mHandle);
                ShowWindow(mHandle, 1);
            }
        }

        /// <summary>
        /// Native calls used by panelStatus1_AccessControlView; a null class name makes FindWindow
        /// match on the title alone.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool ShowWindow(System.IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// True when any document window is a ConfigTask, matched by type name.
        /// </summary>
        private bool logicalViewTabOpen()
        {
            bool answer = false;
            foreach (DocumentWindow window in this.radDock1.GetWindows<Telerik.WinControls.UI.Docking.DocumentWindow>())
            {
                if (window.GetType().Name == "ConfigTask")
                {
                    answer = true;
                    break;
                }
            }
            return answer;
        }

        /// <summary>
        /// Shows image 5 ("Monitoring on.png") while the monitoring button is pressed and image 0
        /// again on release.
        /// </summary>
        private void radMenuItem1_MouseDown(object sender, MouseEventArgs e)
        {
            this.radMenuItem1.ImageIndex = 5;
        }

        private void radMenuItem1_MouseUp(object sender, MouseEventArgs e)
        {
            this.radMenuItem1.ImageIndex = 0;
        }

        private void panelStatus1_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Called when a heartbeat arrives while communication was down; requests a full IO
        /// snapshot so the tabs catch up.
        /// </summary>
        private void CommunicationRegained()
        {
            log.Info("Communication Regained");
            RefershIoXml();
        }
        /// <summary>
        /// Hides only the top panel; the dock position and the tabs are left as they are.
        /// </summary>
        public void FullScreen()
        {
            this.panel1.Visible = false;
        }


    }


}
