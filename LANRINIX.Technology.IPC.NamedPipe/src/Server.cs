using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using LANRINIX.Technology.Util;
using Newtonsoft.Json;

namespace LANRINIX.Technology.IPC.NamedPipe
{
	/// <summary>
	/// Named Pipe server: accepts any number of clients on one pipe name and sends them objects of
	/// type T as JSON, one object a line
	/// </summary>
	/// <typeparam name="T">The type serialized to JSON for the clients</typeparam>
	public class Server<T> : Base, IDisposable
	{
		private readonly string m_pipeName;
		private readonly List<PipeStream> m_clients = new List<PipeStream>();
		private NamedPipeServerStream m_listeningStream;
		private Thread m_listenThread;
		private volatile bool m_active;

		/// <summary>
		/// Raised on the listening thread each time a client connects, with the stream of that client
		/// </summary>
		public event ConnectedEventHandler PipeConnected;

		/// <summary>
		/// Create a new NamedPipe Server on the local pipe pipeName
		/// </summary>
		public Server(ILog logger, string pipeName)
			: base(logger)
		{
			m_pipeName = pipeName;
		}

		/// <summary>
		/// Starts listening for clients on a background thread
		/// </summary>
		public void Start()
		{
			m_active = true;
			m_listenThread = new Thread(Listen);
			m_listenThread.IsBackground = true;
			m_listenThread.Start();
		}

		/// <summary>
		/// Stops listening and closes the pipes of all connected clients
		/// </summary>
		public void Stop()
		{
			lock (m_clients)
			{
				m_active = false;
				// Closing the waiting pipe ends the wait for a connection
				if (m_listeningStream != null)
				{
					m_listeningStream.Dispose();
				}

				foreach (PipeStream stream in m_clients)
				{
					stream.Dispose();
				}
				m_clients.Clear();
			}

			if (m_listenThread != null)
			{
				m_listenThread.Join();
				m_listenThread = null;
			}
		}

		public void Dispose()
		{
			Stop();
		}

		/// <summary>
		/// Sends obj to one client. A client that has gone is dropped from the clients of this server.
		/// </summary>
		public void Write(PipeStream stream, T obj)
		{
			byte[] line = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj) + "\n");
			try
			{
				lock (stream)
				{
					stream.Write(line, 0, line.Length);
					stream.Flush();
				}
			}
			catch (Exception ex)
			{
				Log(string.Format("Pipe client of '{0}' dropped: {1}", m_pipeName, ex.Message), LogMessageType.Debug);
				lock (m_clients)
				{
					m_clients.Remove(stream);
				}
				stream.Dispose();
			}
		}

		/// <summary>
		/// Sends obj to every connected client
		/// </summary>
		public void Broadcast(T obj)
		{
			List<PipeStream> clients;
			lock (m_clients)
			{
				clients = new List<PipeStream>(m_clients);
			}

			foreach (PipeStream stream in clients)
			{
				Write(stream, obj);
			}
		}

		protected virtual void OnPipeConnected(ConnectedEventArgs e)
		{
			if (PipeConnected != null)
			{
				PipeConnected(this, e);
			}
		}

		private void Listen()
		{
			while (m_active)
			{
				NamedPipeServerStream stream = null;
				try
				{
					lock (m_clients)
					{
						if (!m_active)
						{
							return;
						}
						stream = m_listeningStream = new NamedPipeServerStream(m_pipeName, PipeDirection.InOut,
							NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
					}

					stream.WaitForConnection();

					lock (m_clients)
					{
						m_listeningStream = null;
						if (!m_active)
						{
							stream.Dispose();
							return;
						}
						m_clients.Add(stream);
					}

					OnPipeConnected(new ConnectedEventArgs(stream));
				}
				catch (Exception ex)
				{
					if (m_active)
					{
						Log(string.Format("Error on pipe '{0}': {1}", m_pipeName, ex), LogMessageType.Error);
					}
				}
			}
		}
	}
}
