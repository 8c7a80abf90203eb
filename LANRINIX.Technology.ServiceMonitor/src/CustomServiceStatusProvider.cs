/*
 * Lets callers supply the custom half of each health poll by handling CustomStatusPoll; the
 * override passes the monitor's poll args on unchanged, so any Status a handler writes is what the
 * monitor combines with the service state.
 */
using LANRINIX.Technology.Util;

namespace LANRINIX.Technology.ServiceMonitor
{
	public class CustomServiceStatusProvider : ServiceStatusProvider
	{
		public event CustomStatusPollHandler CustomStatusPoll;
		
		public CustomServiceStatusProvider(ILog logger, string statusProviderPipeName, string serviceHost, string serviceName, bool autoRestart, int pollInterval, int shutdownTimeout)
			: base(logger, statusProviderPipeName, serviceHost, serviceName, autoRestart, pollInterval, shutdownTimeout)
		{
			// Do nothing
		}

		public override void OnPollEvent(object sender, CustomStatusPollArgs e)
		{
			Log("Executing custom poll event handler..", LogMessageType.Debug);
			
			if (CustomStatusPoll != null)
			{
				CustomStatusPoll(this, e);
			}
		}
	}
}
