/*
 * Carries out what a configured button is set to do. DoButtonAction first announces a
 * ClientButtonPressed event to the button's installation. Then, by ButtonType, it calls a URL,
 * triggers an entity action, starts or ends an alarm, runs a program, or asks the StartPatrol
 * callback to start a patrol. A URL call either sends a WebRequest with credentials on a
 * background task or writes a bare HTTP GET over its own socket. Installations and alarms are
 * reached through the InstallationManager and AlarmManager instances, and GetInstance hands out
 * one shared ButtonHelper.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Provides all methods to perform an action that is linked to a button push.
	/// This class is a singleton.
	/// </summary>
	public class ButtonHelper : IButtonHelper
	{
		private readonly ILogger _log = LoggerFactory.GetLogger(typeof(ButtonHelper));

		public void DoButtonAction(Button button)
		{
			// A null button is ignored without logging.
			if (button == null) return;

			try
			{
				var installationID = button.InstallationID;
				var installationFacade = InstallationManager.GetInstance().GetInstallation(installationID);

				// The event is announced before any action runs, with the current user as cause
				// and a fresh ID from the entity agent.
				var buttonPressedEvent = new HeavyweightEvents.ClientButtonPressed
				{
					InstallationID = installationID,
					EventID = installationFacade.EntityAgent.NextId,
					SourceID = button.ID,
					CauseID = installationFacade.AuthAgent.CurrentUserID,
					Time = DateTime.Now,
					ActiveDirectoryUser = installationFacade.AuthAgent.CurrentUserActiveDirectoryName
				};
				installationFacade.Announce(buttonPressedEvent);

				// Each type check is separate, but a button has one ButtonType, so at most one
				// branch runs.
				if (button.ButtonType == ButtonType.URL)
				{
					PerformHttpRequest(button.URL, button.URLUser, button.URLPassword);
				}

				if (button.ButtonType == ButtonType.Action)
				{
					if (button.Action != null)
					{
						DoAction(button.InstallationID, button.Action.ActionID);
					}
					else
					{
						_log.Warn(nameof(DoButtonAction), $"ButtonType is {nameof(ButtonType.Action)}, but Action is null");
					}
				}

				if (button.ButtonType == ButtonType.StartAlarm)
				{
					DoStartAlarm(button.InstallationID, button.ID, button.StartAlarmID);
				}

				if (button.ButtonType == ButtonType.EndAlarm)
				{
					DoEndAlarm(button.InstallationID, button.ID, button.EndAlarmID);
				}

				if (button.ButtonType == ButtonType.ExecuteProgram)
				{
					DoExecuteProgram(button.ProgramName, button.ProgramArgs);
				}

				if (button.ButtonType == ButtonType.StartPatrol)
				{
					DoStartPatrol(button.InstallationID, button.PatrolID);
				}
			}
			catch (Exception ex)
			{
				// Any exception, including a missing installation facade, is logged by its message
				// only and not rethrown.
				_log.Error(nameof(DoButtonAction), ex.Message);
			}
		}

		public void TestUrl(string url,string user, string password)
		{
			PerformHttpRequest(url, user, password);
		}

		private void PerformHttpRequest(string url,string user, string password)
		{
			if (string.IsNullOrWhiteSpace(url))
			{
				_log.Warn(nameof(PerformHttpRequest), "empty url");
				return;
			}
            _log.Info(nameof(PerformHttpRequest), "url=" + url);
			// With both user and password set, the request goes through WebRequest on a task
			// started here and not awaited. The response is closed unread, and failures are only
			// logged.
			if (!string.IsNullOrWhiteSpace(user) && !string.IsNullOrWhiteSpace(password))
			{
				var req = new Task(() =>
				                   {
				                   	try
				                   	{
				                   		var request = WebRequest.Create(url);
				                   		request.Credentials = new NetworkCredential(user, password);
				                   		WebResponse response = request.GetResponse();
				                   		response.Close();
				                   	}
				                   	catch (Exception ex)
				                   	{
				                   		_log.Warn(nameof(PerformHttpRequest), "failed to perform request to url " + url);
				                   		_log.Warn(nameof(PerformHttpRequest),  ex.Message);
				                   	}
				                   }
					);
				req.Start();
				return;
			}

			// Without credentials the GET is written by hand and blocks the caller until it is
			// flushed. No response is read.
			try
			{
				var uri = new Uri(url);
				var socket = new Socket(AddressFamily.Unspecified, SocketType.Stream, ProtocolType.Tcp) { Blocking = true };

				IPAddress ipAddress;
				try
				{
					_log.Info(nameof(PerformHttpRequest), uri.Host + " is dotted notation, do not use dns");
					// A host that is not a literal IP address makes Parse throw, and the first
					// address DNS returns is used instead.
					ipAddress = IPAddress.Parse(uri.Host);
				}
				catch (Exception)
				{
					_log.Info(nameof(PerformHttpRequest), "DNSResolve " + uri.Host);
					ipAddress = Dns.GetHostEntry(uri.Host).AddressList[0];
				}

				var endpoint = new IPEndPoint(ipAddress, uri.Port);
				socket.Connect(endpoint);

				Stream baseStream = new NetworkStream(socket, FileAccess.ReadWrite);
				// For https the socket stream is wrapped in SslStream, and the server is
				// authenticated against the URI host before anything is written.
				if (uri.Scheme == Uri.UriSchemeHttps)
				{
					var sslStream = new SslStream(baseStream);
					sslStream.AuthenticateAsClient(uri.Host);
					baseStream = sslStream;
				}
				var stream = new BufferedStream(baseStream);
				var writer = new StreamWriter(stream);
				// Escaped backslashes in the path are written back as literal backslashes.
				writer.Write("GET {0} HTTP/1.1\r\n", uri.PathAndQuery.Replace("%5C", "\\"));
				writer.Write("Host: {0}\r\n", uri.Host);
				// User info from the URL (user:password) is sent Base64-encoded as a Basic
				// authorization header.
				if (!string.IsNullOrEmpty(uri.UserInfo))
				{
					var authentication = Convert.ToBase64String((new UTF8Encoding()).GetBytes(uri.UserInfo));
					_log.Debug(nameof(PerformHttpRequest), "Added basic authorization header");
					writer.Write("Authorization: Basic {0}\r\n", authentication);
				}
				// The empty line ends the header block, and then the stream is flushed and both
				// stream and socket are closed.
				writer.Write("\r\n");
				writer.Flush();
				stream.Close();
				socket.Close();
			}
			catch (Exception ex)
			{
				_log.Warn(nameof(PerformHttpRequest), "failed to perform request to url " + url);
				_log.Warn(nameof(PerformHttpRequest), ex.Message);
			}
		}

		public void DoAction(Guid installationID, long id)
		{
			_log.Info(nameof(DoAction), "");
			var installation = InstallationManager.GetInstance().GetInstallation(installationID);
			// Runs on a task that is not awaited, so the method returns before the action is
			// triggered. The current token is passed along with the action ID.
			var actionTask = new Task(() => installation.EntityAgent.TriggerAction(id, ((ITokenProvider)installation.TokenAgent).Token));
			actionTask.Start();
		}

		private void DoStartAlarm(Guid installationID, long buttonID, long alarmID)
		{
			_log.Info(nameof(DoStartAlarm), "");
			AlarmManager.GetInstance().TriggerAlarmStart(installationID, alarmID, buttonID);
		}

		private void DoEndAlarm(Guid installationID, long buttonID, long alarmID)
		{
			_log.Info(nameof(DoEndAlarm), "");
			AlarmManager.GetInstance().TriggerAlarmEnd(installationID, alarmID, buttonID);
		}

		private void DoExecuteProgram(string name, string args)
		{
			_log.Info(nameof(DoExecuteProgram), "");
			EnvironmentUtils.ExecuteCommand(name, args);
		}

        private void DoStartPatrol(Guid installationID, long buttonID)
        {
            _log.Info(nameof(DoStartPatrol), "");
            // Nothing happens when no StartPatrol handler is set.
            StartPatrol?.Invoke(installationID, buttonID);
        }

		/// <summary>
		/// Can be set from outside, but only read inside this class.
		/// </summary>
		public Action<Guid, long> StartPatrol { private get; set; }
		
		private static ButtonHelper Instance = null;

		private ButtonHelper()
		{
		}

		/// <summary>
		/// Created on the first call and reused afterwards.
		/// </summary>
		public static ButtonHelper GetInstance()
		{
			if (Instance == null)
				Instance = new ButtonHelper();
			return Instance;
		}

	}
}
