/*
 * Receives status messages from a provider's named pipe on a given host and re-raises each one as
 * a StatusChanged event, logging its contents on the way. Start builds the pipe client from the
 * stored host, pipe name, timeout and poll interval, then hooks its ObjectReceived event. Stop
 * stops and drops the client, so a later Start creates a fresh one. Each received message raises
 * one event, whether or not its status differs from the previous one.
 */
using System;
using LANRINIX.Technology.IPC.NamedPipe;
using LANRINIX.Technology.Util;

namespace LANRINIX.Technology.ServiceMonitor
{
	public class ServiceStatusConsumer : LogConsumer
	{
		private Client<ServiceStatusMessage> m_pipeClient;
		private string m_hostName;

		/// <summary>
		/// Host and Pipe are read by ServiceStatusProxy.AddConsumer for its log line.
		/// </summary>
		public string Host
		{
			get { return m_hostName; }
		}

		private string m_pipeName;
		public string Pipe
		{
			get { return m_pipeName; }
		}
		private int m_connectTimeout;
		private int m_pollInterval;

		public event StatusChangedEventHandler StatusChanged;
		public delegate void StatusChangedEventHandler(object sender, StatusChangedArgs e);
		/// <summary>
		/// Carries the whole received message, so handlers such as the proxy can rebroadcast it
		/// unchanged.
		/// </summary>
		public class StatusChangedArgs : EventArgs
		{
			public StatusChangedArgs(ServiceStatusMessage status)
			{
				Status = status;
			}

			public ServiceStatusMessage Status { get; private set; }
		}

		public ServiceStatusConsumer(ILog logger, string hostName, string pipeName, int connectTimeout, int pollInterval)
			: base(logger)
		{
			m_hostName = hostName;
			m_pipeName = pipeName;
			m_connectTimeout = connectTimeout;
			m_pollInterval = pollInterval;
		}

		public void Start()
		{
			Log(
				string.Format("ServiceStatusConsumer starting with configuration:{0}{1}{0}{2}{0}{3}{0}{4}",
					Environment.NewLine,
					string.Format("Host:               {0}", m_hostName),
					string.Format("Pipe:               {0}", m_pipeName),
					string.Format("Connection Timeout: {0}", m_connectTimeout),
					string.Format("Poll Interval:      {0}", m_pollInterval)),
				LogMessageType.Information);

			// Create client to connect to remote pipe server, and listen for status messages
			m_pipeClient = new Client<ServiceStatusMessage>(this, m_hostName, m_pipeName, m_connectTimeout, m_pollInterval);
			// The handler only logs and forwards each message, so any filtering is left to
			// StatusChanged subscribers.
			m_pipeClient.ObjectReceived += PipeClient_ObjectReceived;
		}

		public void Stop()
		{
			Log(string.Format("ServiceStatusConsumer on '{0}\\{1}' stopping..", m_hostName, m_pipeName), LogMessageType.Debug);
			m_pipeClient.Stop();
			m_pipeClient = null;
		}

		private void PipeClient_ObjectReceived(object sender, ObjectReceivedEventArgs<ServiceStatusMessage> e)
		{
			Log(string.Format("ServiceStatusConsumer received an object:{0}{1}{0}{2}{0}{3}{0}{4}",
				Environment.NewLine,
				string.Format("Host:      {0}", e.obj.Host),
				string.Format("Service:   {0}", e.obj.Service),
				string.Format("Status:    {0}", e.obj.Status),
				string.Format("Timestamp: {0} {1}", e.obj.TimeStamp.ToShortDateString(), e.obj.TimeStamp.ToLongTimeString())),
				LogMessageType.Information);
			OnStatusChanged(new StatusChangedArgs(e.obj));
		}

		protected virtual void OnStatusChanged(StatusChangedArgs e)
		{
			if (StatusChanged != null)
			{
				StatusChanged(this, e);
			}
		}
	}
}
