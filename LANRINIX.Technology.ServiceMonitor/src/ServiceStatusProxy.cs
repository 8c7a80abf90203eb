/*
 * Funnels status messages from several ServiceStatusConsumer instances into one local named pipe
 * server, so clients of that pipe see every relayed service. AddConsumer attaches OnStatusChanged
 * to a consumer, and each message that consumer receives is logged and passed to ProvideStatus for
 * broadcast. Start must run before messages can be forwarded; until then, and after Stop, they are
 * dropped with a warning.
 */
using System;
using System.Collections.Generic;
using LANRINIX.Technology.IPC.NamedPipe;
using LANRINIX.Technology.Util;

namespace LANRINIX.Technology.ServiceMonitor
{
	public class ServiceStatusProxy : LogConsumer, IStatusProvider
	{
		private Server<ServiceStatusMessage> m_statusProvider;
		private string m_statusProviderPipeName;

		private List<ServiceStatusConsumer> m_consumers = new List<ServiceStatusConsumer>();

		public ServiceStatusProxy(ILog logger, string statusProviderPipeName)
			: base(logger)
		{
			m_statusProviderPipeName = statusProviderPipeName;
		}

		public void Start()
		{
			Log(string.Format("ServiceStatusProxy starting on '.\\{0}'..", m_statusProviderPipeName), LogMessageType.Debug);
			m_statusProvider = new Server<ServiceStatusMessage>(this, m_statusProviderPipeName);
			m_statusProvider.Start();
		}

		public void Stop()
		{
			// Give the proxy a chance to unplug itself from its consumers
			Log(string.Format("ServiceStatusProxy on '.\\{0}' stopping..", m_statusProviderPipeName), LogMessageType.Debug);
			// Stop only detaches its handlers; the consumers keep running and stay with whoever
			// created them.
			foreach (ServiceStatusConsumer consumer in m_consumers)
			{
				consumer.StatusChanged -= OnStatusChanged;
			}
			m_consumers.Clear();

			// Stop communicating
			m_statusProvider.Stop();
			m_statusProvider.Dispose();
			m_statusProvider = null;
		}

		public void ProvideStatus(ServiceStatusMessage statusMessage)
		{
			if (null == m_statusProvider)
			{
				Log("A consumer attempted to communicate status to a stopped proxy.", LogMessageType.Warning);
				return;
			}

			// Broadcast the status change
			m_statusProvider.Broadcast(statusMessage);
		}

		public void AddConsumer(ServiceStatusConsumer consumer)
		{
			Log(string.Format("Adding ServiceStatusConsumer on '{0}\\{1}' to ServiceStatusProxy..", consumer.Host, consumer.Pipe), LogMessageType.Debug);
			// Adding the same consumer twice subscribes it twice, so each of its messages is
			// broadcast twice; Stop removes both subscriptions because it visits each list entry.
			m_consumers.Add(consumer);
			consumer.StatusChanged += OnStatusChanged;
		}

		public void OnStatusChanged(object sender, ServiceStatusConsumer.StatusChangedArgs e)
		{
			Log(string.Format("ServiceStatusProxy received an object:{0}{1}{0}{2}{0}{3}{0}{4}",
				Environment.NewLine,
				string.Format("Host:      {0}", e.Status.Host),
				string.Format("Service:   {0}", e.Status.Service),
				string.Format("Status:    {0}", e.Status.Status),
				string.Format("Timestamp: {0} {1}", e.Status.TimeStamp.ToShortDateString(), e.Status.TimeStamp.ToLongTimeString())),
				LogMessageType.Information);
			ProvideStatus(e.Status);
		}
	}
}
