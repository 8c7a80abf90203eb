/*
 * Watches one Windows service through a ServiceMonitor and publishes its state over a named pipe
 * server. Start creates the pipe server first, then the monitor. Each status change flows through
 * EventCoordinatorServiceMonitor_StatusChanged into ProvideStatus, which broadcasts it to every
 * connected client. OnPipeConnected sends the current status only to the client that just joined.
 * The monitor raises an event only when the combined status differs from the last one, so a late
 * client learns the state from that connect-time message. Stop tears down in reverse order and
 * expects Start to have run.
 */
using System;
using LANRINIX.Technology.IPC.NamedPipe;
using LANRINIX.Technology.Util;
using System.Net;

namespace LANRINIX.Technology.ServiceMonitor
{
	public delegate void CustomStatusPollHandler(object sender, CustomStatusPollArgs e);

	public interface IStatusProvider
	{
		void ProvideStatus(ServiceStatusMessage statusMessage);
	}

	public interface ICustomServiceStatusMonitor
	{
		void OnPollEvent(object sender, CustomStatusPollArgs e);
	}

	[Serializable]
	public class ServiceStatusMessage
	{
		public string Host { get; set; }
		public string Service { get; set; }
		public ServiceMonitor.ServiceStatus Status { get; set; }
		public DateTime TimeStamp { get; set; }
	}

	/// <summary>
	/// Status starts at Pass, the enum's default value. A poll whose handlers leave it unset
	/// therefore counts the custom check as passing, and the result depends only on the service
	/// controller.
	/// </summary>
	public class CustomStatusPollArgs : EventArgs
	{
		public ServiceMonitor.ServiceStatus Status { get; set; }
	}

	public class ServiceStatusProvider : LogConsumer, IStatusProvider, ICustomServiceStatusMonitor
	{
		private ServiceMonitor m_eventCoordinatorServiceMonitor;
		private Server<ServiceStatusMessage> m_eventCoordinatorServiceStatusProvider;

		private string m_statusProviderPipeName;
		private string m_serviceHost;
		private string m_serviceName;
		private bool m_autoRestart;
		private int m_pollInterval;
		private int m_shutdownTimeout;

		/// <summary>
		/// Taken from the local machine at construction, not from m_serviceHost, so every message
		/// names the host running this provider even when the monitored service is remote.
		/// </summary>
		private string m_hostName;

		public ServiceStatusProvider(ILog logger, string statusProviderPipeName, string serviceHost, string serviceName, bool autoRestart, int pollInterval, int shutdownTimeout)
			: base(logger)
		{
			m_statusProviderPipeName = statusProviderPipeName;
			m_serviceHost = serviceHost;
			m_serviceName = serviceName;
			m_autoRestart = autoRestart;
			m_pollInterval = pollInterval;
			m_shutdownTimeout = shutdownTimeout;
			m_hostName = Dns.GetHostName();
		}

		public void Start()
		{
			Log("ServiceStatusProvider startng..", LogMessageType.Debug);
			// Create the xmit pipe server
			m_eventCoordinatorServiceStatusProvider = new Server<ServiceStatusMessage>(this, m_statusProviderPipeName);
			m_eventCoordinatorServiceStatusProvider.Start();
			m_eventCoordinatorServiceStatusProvider.PipeConnected += new ConnectedEventHandler(OnPipeConnected);

			// Create the EventCoordinatorService monitor
			m_eventCoordinatorServiceMonitor = new ServiceMonitor(this, m_serviceHost, m_serviceName, m_autoRestart, m_pollInterval, m_shutdownTimeout);
			// Subscribing the virtual OnPollEvent lets a subclass decide the custom half of every
			// poll; the base version does nothing and leaves the args at Pass.
			m_eventCoordinatorServiceMonitor.CustomStatusPoll += new CustomStatusPollHandler(OnPollEvent);
			m_eventCoordinatorServiceMonitor.ServiceMonitorStatusChanged += new ServiceMonitor.StatusChangedEventHandler(EventCoordinatorServiceMonitor_StatusChanged);
			m_eventCoordinatorServiceMonitor.Start();
		}

		public void Stop()
		{
			Log("ServiceStatusProvider stopping..", LogMessageType.Debug);
			// Stop monitoring the EventCoordinator Service
			m_eventCoordinatorServiceMonitor.Stop();
			m_eventCoordinatorServiceMonitor = null;

			// Stop broadcasting status messages
			m_eventCoordinatorServiceStatusProvider.Stop();
			m_eventCoordinatorServiceStatusProvider.Dispose();
			m_eventCoordinatorServiceStatusProvider = null;
		}

		/// <summary>
		/// Before the first poll the monitor still reports Uninitialised, so an early client
		/// receives that value.
		/// </summary>
		public void OnPipeConnected(object sender, ConnectedEventArgs e)
		{
			// When a client connects, send the current status to the one client that just connected
			ServiceStatusMessage statusMessage = new ServiceStatusMessage()
			{
				Host = m_hostName,
				Service = m_serviceName,
				Status = m_eventCoordinatorServiceMonitor.Status,
				TimeStamp = DateTime.Now
			};

			// Send status message to the one client that just connected
			m_eventCoordinatorServiceStatusProvider.Write(e.Stream, statusMessage);
		}

		public virtual void OnPollEvent(object sender, CustomStatusPollArgs e)
		{
			// Do nothing.. and that's why it should be overridden
		}

		/// <summary>
		/// Called inside the monitor's poll lock, and only when the combined status actually
		/// changes, for example from Pass to Fail.
		/// </summary>
		public void EventCoordinatorServiceMonitor_StatusChanged(object sender, ServiceMonitor.StatusChangedArgs e)
		{
			Log(string.Format("Service '{0}\\{1}' status changed to '{2}'.", m_hostName, m_serviceName, e.Status.ToString()), LogMessageType.Information);
			ServiceStatusMessage statusMessage = new ServiceStatusMessage()
				{
					Host = m_hostName,
					Service = m_serviceName,
					Status = e.Status,
					TimeStamp = DateTime.Now
				};

			// Provide the status
			ProvideStatus(statusMessage);
		}

		public void ProvideStatus(ServiceStatusMessage statusMessage)
		{
			// Broadcast the status change
			m_eventCoordinatorServiceStatusProvider.Broadcast(statusMessage);
		}
	}
}
