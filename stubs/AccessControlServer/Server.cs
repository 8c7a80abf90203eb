// Stand-in for the access-control server that Video+ clients talk to over TCP. It listens on 127.0.0.1
// at the port of the access-control folder's <oem>.ini ([video] VideoPlusPort) and speaks the client's
// framing: the client sends "#<xml/>%" (and "#<ENDSESSION/>@" when it leaves), the server answers
// "#<command type>,<xml/>%". It answers from what it is sent and what it holds: its users, alarms and
// doors are those of the access-control database (<DbsFolder>/<oem>.mdb, through the Jet stand-in), and
// it keeps the I/O string of each controller (inputs at Num - 1, relays at Num + 15).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Microsoft.Jet.OLEDB;

namespace AccessControlServer
{
    public class Server
    {
        // The client's command types (MainForm.CommandType).
        const int RefreshLogicalView = 8, AllAlarm = 9, AuthorizationOK = 12, AuthorizationNOK = 13, Bye = 14, RefreshIO = 16, RefreshIOComplete = 17;

        private readonly TcpListener listener;
        private readonly string database;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly Dictionary<int, char[]> io = new Dictionary<int, char[]>();

        /// <summary>Every frame received, in order.</summary>
        public readonly List<string> Received = new List<string>();

        /// <summary>The server of the access-control folder (the one holding the .nam and .ini).</summary>
        public Server(string folder)
        {
            string oem = Path.GetFileNameWithoutExtension(Directory.GetFiles(folder, "*.nam")[0]);
            var ini = File.ReadAllLines(Path.Combine(folder, oem + ".ini")).Select(l => l.Split('=')).Where(p => p.Length == 2)
                          .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
            database = Path.Combine(ini["DbsFolder"].Replace('\\', '/'), oem + ".mdb");
            listener = new TcpListener(IPAddress.Loopback, int.Parse(ini["VideoPlusPort"]));
        }

        public static void Main(string[] args)
        {
            var server = new Server(args.Length > 0 ? args[0] : "AccessControl");
            server.Start();
            Console.WriteLine("Access-control server stand-in listening; Enter stops it.");
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            server.Stop();
        }

        public void Start()
        {
            foreach (var row in Query("select Controller.ID from Controller"))
                io[Convert.ToInt32(row[0])] = new string('0', 48).ToCharArray();
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients) foreach (TcpClient client in clients) client.Close();
        }

        /// <summary>The I/O string the server holds for a controller.</summary>
        public string IO(int controller)
        {
            lock (io) return new string(io[controller]);
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            var pending = new StringBuilder();
            var buffer = new byte[1024];
            try
            {
                NetworkStream stream = client.GetStream();
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    Match frame;
                    while ((frame = Regex.Match(pending.ToString(), "#(.*?)[%@]", RegexOptions.Singleline)).Success)
                    {
                        pending.Remove(0, frame.Index + frame.Length);
                        lock (Received) Received.Add(frame.Groups[1].Value);
                        if (!Handle(client, frame.Groups[1].Value)) { client.Close(); return; }
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                lock (clients) clients.Remove(client);
            }
        }

        /// <summary>Acts on one command; false ends the session.</summary>
        private bool Handle(TcpClient client, string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement command = doc.DocumentElement;
            Func<string, string> attribute = name => command.GetAttribute(name);
            switch (command.Name)
            {
                case "ENDSESSION":
                    return false;
                case "Hi":
                    Send(client, Bye, "<Bye/>");
                    break;
                case "Authorize":
                    var user = Query("select ID, Mode from USERS where Name = @p0 and Password = @p1", attribute("User"), attribute("Password")).FirstOrDefault();
                    if (user == null) Send(client, AuthorizationNOK, "<NotAuthorize/>");
                    else Send(client, AuthorizationOK, "<Authorize UserID=\"" + user[0] + "\" Mode=\"" + user[1] + "\"/>");
                    break;
                case "RequestIO":
                    Send(client, RefreshIOComplete, IOXml());
                    break;
                case "AckAlarm":
                    Execute("update ActiveAlarm set Acknowledged = 1 where InputID = @p0", attribute("InputID"));
                    Broadcast(AllAlarm, "<AllAlarm/>");
                    break;
                case "ConfAlarm":
                    Execute("delete from ActiveAlarm where InputID = @p0 and Acknowledged = 1", attribute("InputID"));
                    Broadcast(AllAlarm, "<AllAlarm/>");
                    break;
                case "ConfirmAll":
                    Execute("delete from ActiveAlarm where Acknowledged = 1");
                    Broadcast(AllAlarm, "<AllAlarm/>");
                    break;
                case "RelayCommand":
                    Relay(attribute("CameraUniqueID"), int.Parse(attribute("ReaderID")), int.Parse(attribute("RelayCommand")), int.Parse(attribute("Duration")));
                    break;
                case "LogicalViewRefreshed":
                    Broadcast(RefreshLogicalView, "<RefreshLogicalView/>", client);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Sets the relay of the reader (or, for reader 0, of every reader above the camera in the
        /// logical view): Unlock (6) and OpenTemp (12) open it, OpenTemp for duration seconds; Lock
        /// (7) and Normal (1) close it.
        /// </summary>
        private void Relay(string cameraID, int readerID, int command, int duration)
        {
            var relays = readerID != 0
                ? Query("select Reader.Controller, [Output].Num from Reader inner join [Output] on Reader.Adr_Relay1 = [Output].ID where Reader.ID = @p0", readerID)
                : Query("select Reader.Controller, [Output].Num from ((LogicalView inner join LogicalView as Parent on LogicalView.pid = Parent.id) inner join Reader on Parent.EntityID = Reader.ID) inner join [Output] on Reader.Adr_Relay1 = [Output].ID where LogicalView.EntityType = 3 and Parent.EntityType = 2 and LogicalView.EntityID = @p0", cameraID);
            char state = command == 6 || command == 12 ? '1' : '0';
            SetRelays(relays, state);
            if (command == 12 && duration > 0)
                new Timer(_ => SetRelays(relays, '0'), null, duration * 1000, Timeout.Infinite);
        }

        private void SetRelays(List<object[]> relays, char state)
        {
            lock (io)
                foreach (object[] relay in relays)
                    io[Convert.ToInt32(relay[0])][Convert.ToInt32(relay[1]) + 15] = state;
            Broadcast(RefreshIO, IOXml());
        }

        private string IOXml()
        {
            lock (io) return "<io>" + string.Concat(io.Select(c => "<ctr" + c.Key + " io=\"" + new string(c.Value) + "\"/>")) + "</io>";
        }

        private void Send(TcpClient client, int type, string xml)
        {
            byte[] frame = Encoding.ASCII.GetBytes("#" + type + "," + xml + "%");
            try { client.GetStream().Write(frame, 0, frame.Length); }
            catch (IOException) { }
            catch (InvalidOperationException) { }
        }

        private void Broadcast(int type, string xml, TcpClient except = null)
        {
            List<TcpClient> all;
            lock (clients) all = clients.Where(c => c != except).ToList();
            foreach (TcpClient client in all) Send(client, type, xml);
        }

        private DbCommand Command(DbConnection connection, string sql, object[] values)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private DbConnection Open()
        {
            DbConnection connection = new JetFactory().CreateConnection();
            connection.ConnectionString = "Data Source=" + database;
            connection.Open();
            return connection;
        }

        private List<object[]> Query(string sql, params object[] values)
        {
            var rows = new List<object[]>();
            using (DbConnection connection = Open())
            using (DbDataReader reader = Command(connection, sql, values).ExecuteReader())
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            return rows;
        }

        private void Execute(string sql, params object[] values)
        {
            using (DbConnection connection = Open())
                Command(connection, sql, values).ExecuteNonQuery();
        }
    }
}
