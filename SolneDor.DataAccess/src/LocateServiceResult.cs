/*
 * Holds a service's id, host and port; the parameterless constructor fills in -1, an empty host
 * and -1.
 */
namespace SolneDor.DataAccess;

public class LocateServiceResult
{
	public long ServiceId;

	public string ServiceHost;

	public int ServicePort;

	public LocateServiceResult(long serviceId, string serviceHost, int servicePort)
	{
		ServiceId = serviceId;
		ServiceHost = serviceHost;
		ServicePort = servicePort;
	}

	public LocateServiceResult()
		: this(-1L, string.Empty, -1)
	{
	}
}
