/*
 * Keeps a TCP session to a central surveillance server and turns its XML messages into callbacks
 * and alerts. Start resets state and calls ConnectToSystem, whose BeginConnect completes in
 * OnConnected, which posts the first read. From then on OnReceive and OnSend drive a fixed
 * exchange: the server's first message triggers Login, and each reply triggers the next request,
 * with OnSend advancing m_state once a request is fully written. From the status list reply on,
 * every zero-terminated message goes through ParseAlert and ProcessBubble, which raise
 * OnEventReceived, fire the disk-space alert or refresh the alive time. A one-second watchdog
 * fires the connected and lost alerts and redials through Cleanup(true) after 12 seconds without
 * an alive message, until Stop sets the permanent-failure flag.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace NetDVMSAdapter
{
    // Class NetDVMSCentralListener
    // Holds the configuration for the NetDVMSCentralListener
    public class NetDVMSCentralListener
    {
        // The NetDVMSLogger
        private DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetDVMSAdapter", false);

        /// <summary>
        /// Protocol phase shared by OnSend and OnReceive. Once each request is fully sent, OnSend
        /// moves INITIAL to LOGIN, LOGIN to STATUS_LIST_OBJ and STATUS_LIST_OBJ to STATUS_LIST, so
        /// OnReceive reads each reply under the state of the request that caused it. ParseAlert
        /// itself moves STATUS_LIST to ALARMS.
        /// </summary>
        enum CommsState
        {
            INITIAL = 0,
            LOGIN = 1,
            STATUS_LIST_OBJ = 2,
            STATUS_LIST = 3, // Alarms are a subclass of StatusList
            ALARMS = 4,
            PERIODICS = 5,

        };

        public enum NetDVMSEventType
        {
            UNKNOWN = 0,
            MOTION = 1,
            MOTION_END = 2,
            ENABLED = 3,
            DISABLED = 4,
            NOT_RESPONDING = 5,
            GENERIC = 6,
            OTHER = 7,
        };

        // NetDVMS Central host
        private string m_strHost = "127.0.0.1";
        /// <summary>
        /// Only ConnectToSystem reads this, so a new value takes effect on the next connect or
        /// reconnect, not on a socket that is already open.
        /// </summary>
        public string Host
        {
            get { return m_strHost; }
            set
            {
                m_strHost = value;
            }
        }

        // NetDVMS Central connection port, default 1237
        private int m_iPort = 1237;
        /// <summary>
        /// Like Host, this is read only when ConnectToSystem dials.
        /// </summary>
        public int Port
        {
            get { return m_iPort; }
            set
            {
                m_iPort = value;
            }
        }

        private Socket m_connection = null;
        /// <summary>
        /// When true, Cleanup(true) closes the socket without dialing again. Stop sets it, and so
        /// does a connect call that throws at once; only Start clears it.
        /// </summary>
        private bool m_bPermanentFailure = false;

        // Username and pass for login
        private string m_strUsername = "Engine1";
        private string m_strPassword = "<password>";

        private bool m_bIsConnected = false;
        /// <summary>
        /// These two flags make the watchdog fire the connected and lost alerts once per change of
        /// m_bIsAlive rather than on every tick; firing one alert clears the other flag so the
        /// opposite alert can fire later.
        /// </summary>
        private bool m_bConnectedFired = false;
        private bool m_bDisconnectedFired = false;

        // Incoming message buffers
        private byte[] m_inBuffer = new byte[1024 * 5120];
        /// <summary>
        /// Count of received bytes not yet consumed. They sit at the start of m_inBuffer because
        /// OnReceive shifts leftovers down after each message and appends each new read at this
        /// offset.
        /// </summary>
        private int m_iBytesRead = 0;
        /// <summary>
        /// Bytes of the request in flight written so far. Each request method zeroes it before its
        /// BeginSend, and OnSend compares it with the buffer length to decide whether to keep
        /// sending.
        /// </summary>
        private int m_iBytesSent = 0;

        private CommsState m_state = CommsState.INITIAL;

        // XML Parsing
        XmlDocument m_docParser = new XmlDocument();

        public string m_strAppGuid = "";

        public string m_strName = "";

        /// <summary>
        /// Cleared by the watchdog after 12 silent seconds and set again only when a parsed message
        /// holds an alive element; it picks which alert the watchdog fires.
        /// </summary>
        private bool m_bIsAlive = true;

        /// <summary>
        /// Time of the last alive message, or of the last successful connect; the watchdog compares
        /// it with the clock on each tick.
        /// </summary>
        private DateTime m_dtLastAlive = DateTime.UtcNow;


        /// <summary>
        /// Limits event-log writes for connect failures to one per run of failures; it is reset
        /// whenever EndConnect returns without throwing.
        /// </summary>
        public bool m_bConnectFailedWritten = false;

        /// <summary>
        /// Static so that DumpToLog can use it without an instance; the constructor registers it as
        /// an event source.
        /// </summary>
        static public string m_strEventLogSource = "NetDVMSCentralListener";


        public NetDVMSCentralListener()
        {
            // This may run on the service thread. Failing to create the
            // event source is never fatal, so the error is only logged.
            try
            {
                if (EventLog.SourceExists(m_strEventLogSource) == false)
                {
                    EventLog.CreateEventSource(m_strEventLogSource, "ZaldaLia");
                }


            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }

            m_bIsConnected = false;

        }

        /// <summary>
        /// Writes one entry under the shared source name. It is used for the login failure, the
        /// first connect failure in a run, and receive or parsing exceptions.
        /// </summary>
        static public void DumpToLog(string strError)
        {
            try
            {
                EventLog.WriteEntry(NetDVMSCentralListener.m_strEventLogSource, strError);
            }
            catch (Exception)
            {
                // Just eat the exception - ugly I know but writing to the log is never fatal
                // so our troubleshooting can compensate.
            }

        }


        // See whether we are connected to NetDVMS Central and able to receive events
        public bool IsConnected()
        {
            // True from a successful connect in OnConnected until the next Cleanup or
            // ConnectToSystem. It turns true before login, so it does not mean events are already
            // flowing.
            return m_bIsConnected;
        }

        // Start trying to connect to the system
        public void Start(string strUser, string strPass)
        {
            // Cleared first so reconnects work again after a Stop or after an earlier connect
            // error.
            m_bPermanentFailure = false;

            // Closes any socket from an earlier session without redialing, so ConnectToSystem
            // below builds a new one.
            Cleanup(false);

            m_strUsername = strUser;
            m_strPassword = strPass;

            // Stop sets the buffer to null, so a Start after Stop needs a new one.
            if (m_inBuffer == null)
            {
                m_inBuffer = new byte[1024 * 5120];
            }

            // A new timer is made on every Start and is left disabled. OnReceive enables it on the
            // first status or alarm reply, so the 12-second check only starts once the session is
            // up. A failed connect in OnConnected enables it as well.
            m_watchDog = new System.Timers.Timer(1000.0);
            m_watchDog.Elapsed += m_watchDog_Elapsed;
            m_watchDog.AutoReset = true;

            ConnectToSystem();

        }

        /// <summary>
        /// Connect
        /// </summary>
        private void ConnectToSystem()
        {
            // Each dial restarts the exchange from INITIAL, so the server's first message after a
            // reconnect triggers Login again.
            m_state = CommsState.INITIAL;
            m_bIsConnected = false;

            if (m_connection == null)
            {
                // A socket is only made when none exists; Cleanup nulls the field, so every
                // reconnect gets a fresh socket.
                m_connection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
            }

            try
            {
                // The host may be a name or an address. Completion, success or failure, comes back
                // in OnConnected with this socket as the async state.
                m_connection.BeginConnect(m_strHost, m_iPort, new AsyncCallback(OnConnected), m_connection);

            }
            catch (Exception e)
            {
                // An error thrown here at once, not in the callback, is treated as final: the flag
                // stops both this Cleanup and later watchdog Cleanup calls from redialing until
                // Start runs again.
                m_bPermanentFailure = true;
                Cleanup(false);

                Logger.WriteLine(e);

            }
        }

        private System.Timers.Timer m_watchDog;

        /// <summary>
        /// Optional alerts set from outside; each is fired only when it is not null.
        /// </summary>
        public NetDVMSAlert m_outOfDiskSpaceAlert = null;
        public NetDVMSAlert m_lostConnectionAlert = null;
        public NetDVMSAlert m_gotConnectionAlert = null;

        /// <summary>
        /// Runs once a second on a timer thread. With the link alive it fires the connected alert
        /// once; with the link dead it fires the lost alert once. While no connect succeeds,
        /// m_dtLastAlive is not refreshed, so each tick past the 12-second mark redials again.
        /// </summary>
        private void m_watchDog_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (m_bIsAlive)
            {
                if (m_gotConnectionAlert != null && m_bConnectedFired == false)
                {
                    m_gotConnectionAlert.FireAlert();
                    m_bConnectedFired = true;
                    m_bDisconnectedFired = false;
                }
            }
            else if (m_lostConnectionAlert != null && m_bDisconnectedFired == false)
            {
                m_lostConnectionAlert.FireAlert();
                m_bDisconnectedFired = true;
                m_bConnectedFired = false;
            }

            // Example: last alive message at t = 0 and a tick at t = 12.5 gives 12.5, over 12, so
            // the link is marked dead and Cleanup(true) redials; the next tick fires the lost
            // alert. A tick at exactly 12.0 does nothing.
            if ((DateTime.UtcNow - m_dtLastAlive).TotalSeconds > 12)
            {
                m_bIsAlive = false;
                Cleanup(true);
            }

        }

        /// <summary>
        /// OnConnected
        /// </summary>
        /// <param name="res"></param>
        public void OnConnected(IAsyncResult res)
        {
            try
            {
                // A null field means Cleanup or Stop closed the socket meanwhile, so nothing more
                // is done.
                if (m_connection != null)
                {
                    Socket mine = (Socket)res.AsyncState;

                    // Throws when the connect failed; the catch below then logs it and starts the
                    // watchdog.
                    mine.EndConnect(res);

                    // Might have gotten unplugged at this point, check prior to issuing BeginReceive.
                    if (m_connection.Connected == true)
                    {
                        m_bIsConnected = true;

                        // The first read takes up to 128 bytes at offset 0. The server's first
                        // message arrives here, and OnReceive answers it with Login.
                        m_connection.BeginReceive(m_inBuffer, 0, 128, System.Net.Sockets.SocketFlags.None, new AsyncCallback(OnReceive), m_connection);

                        // Starts the 12-second window at the connect, so the watchdog gives the
                        // login exchange time before it redials.
                        m_dtLastAlive = DateTime.UtcNow;
                    }

                    m_bConnectFailedWritten = false;
                }

            }
            catch (Exception e)
            {
                if (m_bConnectFailedWritten == false)
                {
                    NetDVMSCentralListener.DumpToLog(e.Message);
                    m_bConnectFailedWritten = true;
                }

                Logger.WriteLine(e);

                // The watchdog drops the socket and dials again after 12 seconds without an alive message.
                // It is off when the first connect fails; it is started then, with the link counted dead.
                if (m_watchDog != null && m_watchDog.Enabled == false)
                {
                    m_bIsAlive = false;
                    m_watchDog.Enabled = true;
                }

            }

            Logger.WriteLine("m_lostConnectionAlert.FireAlert ", DortaVo.LogLevels.LOGGER_INFO);


        }

        /// <summary>
        /// Cleanup
        /// </summary>
        private void Cleanup(bool bReconnect)
        {
            // Closes and drops the socket, then resets the connected flag and the byte counters.
            // Pending callbacks on the closed socket then fail, and OnReceive returns quietly when
            // that failure is an ObjectDisposedException.
            try
            {
                // Get rid of local socket connection
                if (m_connection != null)
                {
                    if (m_connection.Connected == true)
                    {
                        m_connection.Disconnect(false);
                    }

                    m_connection.Close();
                    m_connection = null;
                }
            }
            catch (Exception e)
            {
                // Errors here are only traced, so the counters below are still reset and a
                // reconnect can still follow.
                Trace.WriteLine("Ex: " + e.Message);
            }

            m_bIsConnected = false;

            // Zeroing m_iBytesRead drops any partial message from the old session, so parsing in
            // the new session starts at the buffer start.
            m_iBytesSent = 0;
            m_iBytesRead = 0;

            // Redials only when the caller asks for it and neither Stop nor an immediate connect
            // error has set the permanent flag.
            if (bReconnect == true && m_bPermanentFailure == false)
            {
                // See if we have a configured system to connect to...
                ConnectToSystem();
            }
        }

        // Callback, data received
        public void OnReceive(IAsyncResult res)
        {
            // Receive callback and message splitter. Messages are ASCII text ended by a zero byte,
            // and bytes pile up in m_inBuffer until a terminator appears. Each message found is
            // handled under the current m_state, and the rest of the buffer is then shifted to its
            // start.
            int iRc = 0;
            bool bFirstPassHappened = false;
            byte[] lockedBuffer = null;

            try
            {
                // Flip on lock
                lockedBuffer = m_inBuffer;
                // The buffer reference is captured once, so Exit below unlocks the same object
                // even if Stop sets m_inBuffer to null meanwhile. The lock stops two callbacks
                // from editing the buffer and counters at once. bFirstPassHappened becomes true
                // only if the lock was actually taken.
                System.Threading.Monitor.Enter(lockedBuffer, ref bFirstPassHappened);

                //
                // We just want the amount (prefix is length)
                // Don't waste time copying into another buffer.
                try
                {
                    Socket sCurrent = (Socket)res.AsyncState;

                    iRc = sCurrent.EndReceive(res);
                }
                catch (System.ObjectDisposedException menobj)
                {
                    Trace.WriteLine("OnReceive - Obj Disp  Ex: " + menobj.Message);
                    // The socket was closed by Cleanup or Stop, so there is no reconnect and no
                    // new read.
                    return;
                }
                catch (Exception eseek)
                {
                    // Other receive errors are logged and leave iRc at 0, so the code below treats
                    // them like a closed connection.
                    NetDVMSCentralListener.DumpToLog("Exception: " + eseek.Message);
                    NetDVMSCentralListener.DumpToLog(eseek.StackTrace);

                    Logger.WriteLine(eseek);
                }

                // Zero bytes means the server closed the connection or the read failed above.
                // Cleanup(true) redials unless a stop is in force.
                if (iRc == 0)
                {
                    // Disconnect event - reconnect
                    Cleanup(true);
                    return;
                }

                // iMark is where this read's bytes begin. Bytes before it were scanned by an
                // earlier callback, so the scan starts here.
                int iMark = m_iBytesRead;
                m_iBytesRead += iRc;
                // A zero is written just past the data. The scan below stops before this index, so
                // this zero never counts as a message end.
                m_inBuffer[m_iBytesRead] = 0;

                // Callls come in as a string (arbitrary) followed by null.
                // Find these out rely on any kind of return size
                if (m_iBytesRead > 2)
                {
                    // Scanning only starts with more than 2 bytes buffered; with fewer, control
                    // falls through to the read at the end.
                    for (int i = iMark; i < m_iBytesRead; i++)
                    {
                        if (m_inBuffer[i] == 0)
                        {
                            // The message runs from the buffer start up to the zero. Example: a
                            // buffer holding a, b, c, zero, d, e (6 bytes read) gives i = 3 and
                            // the reply "abc".
                            string strReply = Encoding.ASCII.GetString(m_inBuffer, 0, i);

                            bool bContinue = false;

                            switch (m_state)
                            {
                                // The content of the first message is not inspected; its arrival
                                // alone starts the login.
                                case CommsState.INITIAL:
                                    {
                                        Console.WriteLine("Connected..Trying login...");

                                        // Start to log in
                                        Login();
                                    }
                                    break;
                                case CommsState.LOGIN:
                                    {
                                        Console.WriteLine("Got login reply..");

                                        // Only this substring is checked, and any other reply
                                        // counts as success. The throw reaches the outer catch,
                                        // which logs it and redials through Cleanup(true).
                                        if( strReply != null && strReply.Contains("Logon Failed") )
                                        {
                                            // Uh, login incorrect...
                                            NetDVMSCentralListener.DumpToLog("Logon to NetDVMS failed.");
                                            throw new Exception("Logon to NetDVMS failed.");
                                        }

                                        // OnSend moves the state to STATUS_LIST_OBJ once this
                                        // request is written, then posts the read for its reply.
                                        GetStatusListObj();
                                    }
                                    break;

                                case CommsState.STATUS_LIST_OBJ:
                                    {
                                        Console.WriteLine("Got status Object..");

                                        // Done hitting the status list condenser. Now hit the list itself
                                        GetStatusList();
                                    }
                                    break;

                                case CommsState.STATUS_LIST:
                                    {
                                        // ParseAlert switches the state to ALARMS itself, so later
                                        // messages are read as bubbles. From here on OnReceive
                                        // posts its own reads.
                                        ParseAlert(strReply);

                                        // Go into received Alerts state?
                                        {
                                            bContinue = true;
                                        }

                                    }

                                    break;

                                case CommsState.ALARMS:
                                    {
                                        // Any socket noise drives alarm processing
                                        ParseAlert(strReply);

                                        bContinue = true;
                                    }
                                    break;
                            }


                            // The reply was complete and we're left with data - right-justify it
                            if (i != m_iBytesRead - 1)
                            {
                                // Adjust buffer
                                for (int j = i; j < m_iBytesRead - 1; j++)
                                {
                                    // Bytes after the terminator move down to the buffer start.
                                    // Continuing the example, j runs from 3 to 4 and copies d and
                                    // e to indices 0 and 1.
                                    m_inBuffer[j - i] = m_inBuffer[j + 1];
                                }
                            }


                            // Drops the message and its terminator: 6 - (3 + 1) leaves 2 bytes.
                            m_iBytesRead -= (i + 1);

                            if (bContinue)
                            {
                                if (m_watchDog.Enabled == false)
                                {
                                    m_watchDog.Enabled = true;
                                }

                                // A further whole message already in the buffer is handled before reading more.
                                if (Array.IndexOf(m_inBuffer, (byte)0, 0, m_iBytesRead) >= 0)
                                {
                                    // Set to -1 because the loop's increment makes the next scan
                                    // start at index 0, using the reduced byte count.
                                    i = -1;
                                    continue;
                                }

                                //
                                // Got an alert - process and then set another BeginReceive for more sock noise
                                // Trusting here that C# behaves in a sane fashion with these arrays...
                                // Magic number #128 is effectively "whatever I'd like to do," it's not
                                // mere guesswork but could be refined in the future.
                                m_connection.BeginReceive(m_inBuffer, m_iBytesRead, Math.Min((m_inBuffer.Length - m_iBytesRead), 128), System.Net.Sockets.SocketFlags.None, new AsyncCallback(OnReceive), m_connection);
                            }

                            // In the earlier states only one message is handled per callback. Any
                            // further whole message left in the buffer waits for the next read.
                            return;

                        }
                    }
                }

                // Nothing to see yet
                m_connection.BeginReceive(m_inBuffer, m_iBytesRead, Math.Min((m_inBuffer.Length - m_iBytesRead), 128), System.Net.Sockets.SocketFlags.None, new AsyncCallback(OnReceive), m_connection);
            }
            catch (Exception e)
            {
                // Any error while handling a message ends the session, for example bad XML or a
                // failed login. The error is logged, and Cleanup(true) then redials.
                NetDVMSCentralListener.DumpToLog("Exception: " + e.Message);
                NetDVMSCentralListener.DumpToLog(e.StackTrace);

                Cleanup(true);

                Logger.WriteLine(e);

            }
            finally
            {
                if (bFirstPassHappened)
                {
                    System.Threading.Monitor.Exit(lockedBuffer);
                }
            }

        }

        /// <summary>
        /// Receives the upper-cased object GUID, with a status suffix for camera elements, and the
        /// raw status text.
        /// </summary>
        public delegate void EventReceived(string strSensorGuid, string strRule);
        /// <summary>
        /// Single callback run on the receive thread while the buffer lock is held, so a slow
        /// handler delays the next read. When it is null, events are dropped.
        /// </summary>
        public EventReceived OnEventReceived = null;

        /// <summary>
        /// Handles one object node. Each child object node becomes an OnEventReceived call, and a
        /// node with no child objects is checked for the disk-space status. A null node means the
        /// message was not a bubble, so the whole document is searched for an alive element
        /// instead.
        /// </summary>
        void ProcessBubble(XmlNode nodeObject)
        {
            XmlNodeList nl = null;

            if (nodeObject != null)
            {
                nl = nodeObject.SelectNodes("./object");

            }

            if (nl != null)
            {
                // Statuslisted top-level object?
                if (nl.Count == 0)
                {
                    try
                    {
                        if (m_outOfDiskSpaceAlert != null)
                        {
                            // Compare the raw status text of the object directly.
                            string strNormalStatusString = "Running Out of Disk Space";
                            string strGreenMachine = null;
                            XmlNode nodeStatus = nodeObject.SelectSingleNode("./status");

                            if (nodeStatus != null)
                            {
                                strGreenMachine = nodeStatus.InnerText;

                            }

                            // Whole-string, case-sensitive comparison of the status text; any
                            // other text fires nothing.
                            if (strGreenMachine != null && (strGreenMachine.CompareTo(strNormalStatusString) == 0))
                            {
                                m_outOfDiskSpaceAlert.FireAlert();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine(e);
                    }
                }

                foreach (XmlNode element in nl)
                {
                    XmlNode nodeClassification = element.SelectSingleNode("./classification");
                    XmlNode nodeID = element.SelectSingleNode("./id");
                    XmlNode nodeGUID = element.SelectSingleNode("./guid");
                    XmlNode nodeName = element.SelectSingleNode("./name");
                    XmlNode nodeStatus = element.SelectSingleNode("./status");

                    // Objects without a guid child are skipped.
                    if (nodeGUID != null)
                    {
                        // Example: a CameraElement with guid ab-12 and status Motion Ended gives
                        // AB-12_motion_end. Objects of other classifications pass the bare
                        // upper-cased GUID.
                        string normalizedMapping = nodeGUID.InnerText.ToUpper();

                        if (nodeClassification.InnerText.CompareTo("CameraElement") == 0)
                        {
                            switch (nodeStatus.InnerText)
                            {
                                case "Motion Detected":
                                    normalizedMapping = normalizedMapping + "_motion";
                                    break;
                                case "Motion Ended":
                                    normalizedMapping = normalizedMapping + "_motion_end";
                                    break;
                                case "Enabled":
                                    normalizedMapping = normalizedMapping + "_enabled";
                                    break;
                                case "Disabled":
                                    normalizedMapping = normalizedMapping + "_disabled";
                                    break;
                                case "Not Responding":
                                    normalizedMapping = normalizedMapping + "_not_responding";
                                    break;
                                case "Responding":
                                    normalizedMapping = normalizedMapping + "_responding";
                                    break;
                                // All unlisted camera statuses share one suffix, so subscribers
                                // can't tell them apart by key; the raw text still goes out as the
                                // second argument.
                                default:
                                    normalizedMapping = normalizedMapping + "_other";
                                    break;

                            }

                        }

                        // Just pass the alert on
                        if (OnEventReceived != null)
                        {
                            OnEventReceived(normalizedMapping, nodeStatus.InnerText);
                        }

                    }

                }

            }
            else
            {
                // Are we still alive?
                if (m_docParser.SelectSingleNode("//alive") != null)
                {
                    // m_docParser still holds the message ParseAlert just loaded. An alive element
                    // anywhere in it renews the watchdog window.
                    m_bIsAlive = true;
                    m_dtLastAlive = DateTime.UtcNow;
                }

            }

        }

        /// <summary>
        /// Loads one message into the shared m_docParser, replacing the previous one. A malformed
        /// message throws XmlException, which the catch in OnReceive turns into a reconnect.
        /// </summary>
        private void ParseAlert(string str)
        {
            // Process new bubbled(?) alerts

            // This loads each as a new document
            m_docParser.LoadXml(str);

            // In STATUS_LIST this message is the full status list. The state moves to ALARMS
            // before the objects are walked, so every later message is read as a bubble.
            if (m_state == CommsState.STATUS_LIST)
            {
                // Only way I could find to ensure that this was workable...
                m_state = CommsState.ALARMS;

                XmlNodeList nlStatusList = m_docParser.SelectNodes("/zaldaliaSurveillance/reply/object/statuslist/object");

                foreach (XmlNode element in nlStatusList)
                {
                    ProcessBubble(element);
                }

            }
            else
            {
                // A message without this path gives null, which ProcessBubble treats as a possible
                // alive message.
                XmlNode soureboge = m_docParser.SelectSingleNode("/zaldaliaSurveillance/bubble/source/object");

                ProcessBubble(soureboge);

            }

        }

        /// <summary>
        /// OnSend
        /// </summary>
        /// <param name="res"></param>
        void OnSend(IAsyncResult res)
        {
            // Send callback for every request. Partial writes continue from m_iBytesSent. Example:
            // a 500-byte request written as 300 and then 200 bytes reaches 500, and only then
            // moves the state and posts a read.
            try
            {
                // Send next  a message to NetDVMS NetDVMS Central
                int iSent = m_connection.EndSend(res);
                // Zero bytes written is treated as a closed connection.
                if (iSent == 0)
                {
                    // Disconnect event - reconnect
                    Cleanup(true);
                    return;
                }

                // The request bytes come back as the async state, so the remainder can be resent
                // from them.
                byte[] dataBuffer = (byte[])res.AsyncState;
                m_iBytesSent += iSent;
                if (m_iBytesSent != dataBuffer.Length)
                {
                    m_connection.BeginSend(dataBuffer, m_iBytesSent, dataBuffer.Length - m_iBytesSent, System.Net.Sockets.SocketFlags.None, new AsyncCallback(OnSend), dataBuffer);
                }
                else
                {
                    // Next action at this point
                    switch (m_state)
                    {
                        case CommsState.INITIAL:
                            m_state = CommsState.LOGIN;
                            break;
                        case CommsState.LOGIN:
                            m_state = CommsState.STATUS_LIST_OBJ;
                            break;
                        case CommsState.STATUS_LIST_OBJ:
                            m_state = CommsState.STATUS_LIST;
                            break;
                        case CommsState.STATUS_LIST:
                            m_state = CommsState.ALARMS;
                            break;
                        case CommsState.ALARMS:
                            // In ALARMS, OnReceive already keeps a read posted, so no second read
                            // is posted here.
                            return; // GO NO FARTHER
                    }

                    // Front up for the reply
                    m_connection.BeginReceive(m_inBuffer, 0, 128, System.Net.Sockets.SocketFlags.None, new AsyncCallback(OnReceive), m_connection);

                }

            }
            catch (Exception e)
            {
                Console.WriteLine("NetCentralListener::OnSend - Error :" + e.Message);
                Logger.WriteLine(e);
            }

        }

        /// <summary>
        /// Login
        /// </summary>
        private void Login()
        {
            // Zeroed before sending so OnSend counts this request from zero.
            m_iBytesSent = 0;

            StringBuilder sb = new StringBuilder();
            
            sb.Append("<?xml version=\"1.0\"?><zaldaliaSurveillance protocolVersion=\"2.0\"><command token=\"197001\"><base>XMLSignIn</base><action><commandName>Sign In</commandName><destinations><object><classification>UserLoginManager</classification><id>701</id></object></destinations></action><parameter><login><user>");
            // Escape turns XML special characters in the user name and password into entities, so
            // they cannot break the message. The ASCII encoding below turns non-ASCII characters
            // into question marks.
            sb.Append(System.Security.SecurityElement.Escape(m_strUsername));
            sb.Append("</user><pass>");
            sb.Append(System.Security.SecurityElement.Escape(m_strPassword));
            sb.Append("</pass></login></parameter></command></zaldaliaSurveillance>");

            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
            // Once this is written, OnSend moves INITIAL to LOGIN and posts the read for the login
            // reply.
            m_connection.BeginSend(buffer, 0, buffer.Length, System.Net.Sockets.SocketFlags.None, new AsyncCallback(OnSend), buffer);
        }

        // Not in use
        private void StartPeriodics()
        {
            // Okay, now subscribe to system info updates
            m_iBytesSent = 0;

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\"?><zaldaliaSurveillance protocolVersion=\"2.0\"><command><base>XMLSimpleCommand</base><action><commandName>Request Systeminfo</commandName><interval>10<interval></action></command></zaldaliaSurveillance>");

            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
            m_connection.BeginSend(buffer, 0, buffer.Length, System.Net.Sockets.SocketFlags.None, new AsyncCallback(OnSend), buffer);

        }

        /// <summary>
        /// GetStatusListsObj
        /// </summary>
        private void GetStatusListObj()
        {
            // Okay, now subscribe to system info updates
            m_iBytesSent = 0;

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\"?><zaldaliaSurveillance protocolVersion=\"2.0\"><command token=\"197002\"><base>XMLSimpleCommand</base><action><commandName>Request Status Condenser</commandName><destinations><object><classification>User</classification><id>702</id></object></destinations></action></command></zaldaliaSurveillance>");

            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
            // Once this is written, OnSend moves the state to STATUS_LIST_OBJ, whose reply then
            // triggers GetStatusList.
            m_connection.BeginSend(buffer, 0, buffer.Length, System.Net.Sockets.SocketFlags.None, new AsyncCallback(OnSend), buffer);

        }

        private void GetStatusList()
        {
            // Okay, now subscribe to system info updates
            m_iBytesSent = 0;

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\"?><zaldaliaSurveillance protocolVersion=\"2.0\"><command token=\"197003\"><base>XMLSimpleCommand</base><action><commandName>Request Status</commandName><destinations><object><classification>StatusList</classification><id>705</id></object></destinations></action></command></zaldaliaSurveillance>");

            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
            // Once this is written, OnSend sets STATUS_LIST, so the reply is parsed as the full
            // list of objects.
            m_connection.BeginSend(buffer, 0, buffer.Length, System.Net.Sockets.SocketFlags.None, new AsyncCallback(OnSend), buffer);

        }

        internal void Stop()
        {
            // Set first so that any Cleanup(true) caused by the shutdown below, for example from a
            // failing receive, does not redial.
            m_bPermanentFailure = true;

            if (m_watchDog != null)
            {
                // Unhooked and disposed so no further tick can redial or fire alerts.
                m_watchDog.Elapsed -= m_watchDog_Elapsed;
                m_watchDog.Close();
                m_watchDog.Dispose();
                m_watchDog = null;
            }
            

            // The receive thread's Cleanup may null the field once the socket is shut down: work on one reference.
            Socket connection = m_connection;
            if (connection != null)
            {
                try
                {
                    // Shutdown can throw when the socket is not connected. The error is logged,
                    // and Close still runs.
                    connection.Shutdown(SocketShutdown.Both);
                }
                catch (Exception e)
                {
                    Console.WriteLine("NetCentralListener::Stop - Error on socket shutdown routine :" + e.Message);
                    Logger.WriteLine(e);
                }

                connection.Close();
                m_connection = null;

                m_lostConnectionAlert = null;
            }

            // Start allocates a new buffer when it finds this null.
            m_inBuffer = null;
        }
    }
}
