using System;
using System.ServiceProcess;
using LANRINIX.Technology.Util;

namespace LANRINIX.Technology.ServiceMonitor
{
	/// <summary>
	/// Polls one service on a background thread, merges the service controller state with an
	/// optional custom check, and raises ServiceMonitorStatusChanged only when the merged status
	/// changes.
	/// </summary>
	public class ServiceMonitor : LogConsumer
	{

		#region Custom Polling
		public event CustomStatusPollHandler CustomStatusPoll;
		#endregion
		#region Status Event
		public event StatusChangedEventHandler ServiceMonitorStatusChanged;
		public delegate void StatusChangedEventHandler(object sender, StatusChangedArgs e);
		public class StatusChangedArgs : EventArgs
		{
			public StatusChangedArgs(ServiceStatus status)
			{
				Status = status;
			}

			public ServiceStatus Status { get; private set; }
		}
		#endregion

		#region Defaults

		public static bool DefaultAutoRestart = false;
		/// <summary>
		/// Used as the most the restart waits for the service to reach Stopped.
		/// </summary>
		public static TimeSpan DefaultAutoRestartWaitTimeout = new TimeSpan(0, 0, 10);

		#endregion

		#region Status enumeration

		public enum ServiceStatus { Pass, Fail, Unknown, Uninitialised }

		#endregion

		#region Properties and Fields

		/// <summary>
		/// Use this object to monitor the service status
		/// </summary>
		private ServiceController m_serviceController;

		/// <summary>
		/// Keeps track of the monitor status
		/// </summary>
		private ServiceStatus m_serviceStatus = ServiceStatus.Uninitialised;

		/// <summary>
		/// Returns the current status of the monitored service
		/// </summary>
		public ServiceStatus Status
		{
			get { return m_serviceStatus; }
			private set
			{
				// Repeated polls with the same result raise no event, so listeners see changes
				// only.
				if (value != m_serviceStatus)
				{
					m_serviceStatus = value;
					OnStatusChanged(new StatusChangedArgs(value));
				}
			}
		}

		/// <summary>
		/// Use this to check the status and restart the service if it is not ok
		/// </summary>
		private bool m_restartService = true;

		/// <summary>
		/// Worker thread - polls the service for status
		/// </summary>
		private BackgroundPollingThread m_workerThread;

		#endregion

		public ServiceMonitor(ILog logger, string machineName, string serviceName)
			: base(logger)
		{
			Initialise(logger, machineName, serviceName, DefaultAutoRestart, BackgroundPollingThread.DefaultPollInterval, BackgroundPollingThread.DefaultShutdownTimeout);
		}

		public ServiceMonitor(ILog logger, string machineName, string serviceName, bool autoRestart)
			: base(logger)
		{
			Initialise(logger, machineName, serviceName, autoRestart, BackgroundPollingThread.DefaultPollInterval, BackgroundPollingThread.DefaultShutdownTimeout);
		}

		public ServiceMonitor(ILog logger, string machineName, string serviceName, bool autoRestart, int pollInterval, int shutdownTimeout)
			: base(logger)
		{
			Initialise(logger, machineName, serviceName, autoRestart, pollInterval, shutdownTimeout);
		}

		private void Initialise(ILog logger, string machineName, string serviceName, bool autoRestart, int pollInterval, int shutdownTimeout)
		{
			// Initialise service controller
			m_serviceController = new ServiceController(serviceName, machineName);
			// Initialise settable parameters
			m_restartService = autoRestart;

			// Initialise polling thread
			m_workerThread = new BackgroundPollingThread(this);
			m_workerThread.PollInterval = pollInterval;
			m_workerThread.ShutdownTimeout = shutdownTimeout;
			m_workerThread.PollEvent += new PollEventHandler(WorkerThread_PollEvent);
		}

		/// <summary>
		/// Start monitoring for service status messages
		/// </summary>
		public void Start()
		{
			// Start worker thread
			m_workerThread.Start();
		}

		/// <summary>
		/// Stop monitoring
		/// </summary>
		public void Stop()
		{
			// Stop worker thread
			m_workerThread.Stop();
		}

		protected virtual void OnPollEvent(CustomStatusPollArgs e)
		{
			if (CustomStatusPoll != null)
			{
				CustomStatusPoll(this, e);
			}
		}
		
		/// <summary>
		/// What to do when polling thread ticks - combines the custom status and the service controller status :
		/// Fail if either reports a failure
		/// Unknown if either could not be determined
		/// Uninitialised if neither has been set
		/// Pass otherwise
		/// </summary>
		private void WorkerThread_PollEvent(object sender, EventArgs e)
		{
			// Serialises poll ticks on this instance so status merging and restart attempts do not
			// overlap.
			lock (this)
			{
				// Local fields
				ServiceStatus serviceStatus;
				ServiceStatus customStatus;
				
				#region Poll Service

				serviceStatus = ServiceStatus.Uninitialised;
				// With no CustomStatusPoll handler the args keep the enum default, which is Pass,
				// so the merged status follows the service controller alone.
				customStatus = ServiceStatus.Uninitialised;

				// Get the custom status
				try
				{
					CustomStatusPollArgs args = new CustomStatusPollArgs();
					// Only InvalidOperationException from a handler is turned into Unknown; any
					// other exception leaves this method.
					OnPollEvent(args);
					customStatus = args.Status;
				}
				catch (InvalidOperationException ex)
				{
					Log(ex.ToString(), LogMessageType.Error);
					customStatus = ServiceStatus.Unknown;
				}

				// Get the service status
				try
				{
					// Refresh is needed because ServiceController caches Status from the last
					// query.
					m_serviceController.Refresh();
					if (ServiceControllerStatus.Running == m_serviceController.Status)
					{
						serviceStatus = ServiceStatus.Pass;
					}
					else
					{
						// Any state other than Running, including StartPending or Paused, counts
						// as Fail.
						serviceStatus = ServiceStatus.Fail;
					}
				}
				catch (InvalidOperationException ex)
				{
					Log(ex.ToString(), LogMessageType.Error);
					serviceStatus = ServiceStatus.Unknown;
				}

				// Evaluate the status
				if (ServiceStatus.Fail == customStatus || ServiceStatus.Fail == serviceStatus)
				{
					Status = ServiceStatus.Fail;
				}
				else if (ServiceStatus.Unknown == customStatus || ServiceStatus.Unknown == serviceStatus)
				{
					Status = ServiceStatus.Unknown;
				}
				else if (ServiceStatus.Uninitialised == customStatus && ServiceStatus.Uninitialised == serviceStatus)
				{
					Status = ServiceStatus.Uninitialised;
				}
				else
				{
					Status = ServiceStatus.Pass;
				}
				#endregion
				#region Check Status
				// Auto restart the service
				if (ServiceStatus.Fail == Status && m_restartService)
				{
					Log(string.Format("Attempting to restart service '{0}\\{1}'..", m_serviceController.MachineName, m_serviceController.ServiceName), LogMessageType.Debug);
					try
					{
						// A custom check can report Fail while the service is still running, so it
						// is stopped first and then started again.
						if (ServiceControllerStatus.Running == m_serviceController.Status)
						{
							m_serviceController.Stop();
							m_serviceController.WaitForStatus(ServiceControllerStatus.Stopped, DefaultAutoRestartWaitTimeout);
						}

						// If the stop did not finish within the timeout, the service is not
						// Stopped and no start is tried; the next failing poll tries again.
						if (ServiceControllerStatus.Stopped == m_serviceController.Status)
						{
							m_serviceController.Start();
						}
					}
					catch (Exception ex)
					{
						// Restart errors are only logged so that polling keeps going.
						Log(ex.ToString(), LogMessageType.Error);
					}
				}
				#endregion
			}
		}

		protected virtual void OnStatusChanged(StatusChangedArgs e)
		{
			if (ServiceMonitorStatusChanged != null)
			{
				ServiceMonitorStatusChanged(this, e);
			}
		}
	}
}
