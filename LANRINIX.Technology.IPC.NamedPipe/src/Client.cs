using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using LANRINIX.Technology.Util;
using Newtonsoft.Json;

namespace LANRINIX.Technology.IPC.NamedPipe
{
	/// <summary>
	/// Named Pipe client: connects to a Server of the same T and raises ObjectReceived for each object
	/// it sends. From its construction it tries to connect every pollInterval ms, reads until the pipe
	/// closes, then tries again, until Stop.
	/// </summary>
	/// <typeparam name="T">The type deserialized from the received JSON</typeparam>
	public class Client<T> : Base, IDisposable
	{
		private readonly object m_sync = new object();
		private readonly int m_connectTimeout;
		private readonly BackgroundPollingThread m_pollingThread;
		private string m_serverName;
		private string m_pipeName;
		private NamedPipeClientStream m_stream;
		private volatile bool m_stopped;

		/// <summary>
		/// Raised on the client's polling thread for every object received
		/// </summary>
		public event ObjectReceivedEventHandler<T> ObjectReceived;

		/// <summary>
		/// Create a new NamedPipe Client and start connecting to serverName\pipeName
		/// </summary>
		/// <param name="serverName">The machine of the server, "." for this one</param>
		/// <param name="connectTimeout">The most one connection attempt waits, in ms</param>
		/// <param name="pollInterval">The wait between connection attempts, in ms</param>
		public Client(ILog logger, string serverName, string pipeName, int connectTimeout, int pollInterval)
			: base(logger)
		{
			m_serverName = serverName;
			m_pipeName = pipeName;
			m_connectTimeout = connectTimeout;

			m_pollingThread = new BackgroundPollingThread(this);
			m_pollingThread.PollInterval = pollInterval;
			m_pollingThread.ShutdownTimeout = connectTimeout + pollInterval;
			m_pollingThread.PollEvent += PollingThread_PollEvent;
			m_pollingThread.Start();
		}

		/// <summary>
		/// Connects to serverName\pipeName, waiting at most the connect timeout
		/// </summary>
		/// <param name="reconnect">false keeps an open connection to the same pipe; true always opens a new one</param>
		/// <returns>true if the client is connected</returns>
		public bool Connect(string serverName, string pipeName, bool reconnect)
		{
			lock (m_sync)
			{
				if (!reconnect && m_stream != null && serverName == m_serverName && pipeName == m_pipeName)
				{
					return true;
				}

				CloseStream();
				m_serverName = serverName;
				m_pipeName = pipeName;

				NamedPipeClientStream stream = new NamedPipeClientStream(serverName, pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
				try
				{
					stream.Connect(m_connectTimeout);
				}
				catch (Exception ex)
				{
					stream.Dispose();
					Log(string.Format("Could not connect to pipe '{0}\\{1}': {2}", serverName, pipeName, ex.Message), LogMessageType.Debug);
					return false;
				}

				m_stream = stream;
				Log(string.Format("Connected to pipe '{0}\\{1}'.", serverName, pipeName), LogMessageType.Debug);
				return true;
			}
		}

		/// <summary>
		/// Closes the pipe and stops connecting
		/// </summary>
		public void Stop()
		{
			m_stopped = true;
			lock (m_sync)
			{
				CloseStream();
			}
			m_pollingThread.Stop();
		}

		public void Dispose()
		{
			Stop();
		}

		protected virtual void OnObjectReceived(ObjectReceivedEventArgs<T> e)
		{
			if (ObjectReceived != null)
			{
				ObjectReceived(this, e);
			}
		}

		private void CloseStream()
		{
			if (m_stream != null)
			{
				m_stream.Dispose();
				m_stream = null;
			}
		}

		private void PollingThread_PollEvent(object sender, EventArgs e)
		{
			NamedPipeClientStream stream;
			lock (m_sync)
			{
				if (m_stopped || !Connect(m_serverName, m_pipeName, false))
				{
					return;
				}
				stream = m_stream;
			}

			try
			{
				StreamReader reader = new StreamReader(stream, Encoding.UTF8);
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					OnObjectReceived(new ObjectReceivedEventArgs<T>(JsonConvert.DeserializeObject<T>(line)));
				}
			}
			catch (Exception ex)
			{
				if (!m_stopped)
				{
					Log(string.Format("Error reading pipe '{0}\\{1}': {2}", m_serverName, m_pipeName, ex), LogMessageType.Error);
				}
			}

			// The pipe has closed: the next poll connects again
			lock (m_sync)
			{
				if (m_stream == stream)
				{
					CloseStream();
				}
			}
		}
	}
}
