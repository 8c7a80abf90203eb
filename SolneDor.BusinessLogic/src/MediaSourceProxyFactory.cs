/*
 * Creates a media source proxy for an entity by locating the service that hosts it, opening a
 * client protocol to that host and port, and replacing the caller's proxy with a new one
 * initialized on that connection. Dispose only raises a flag that aborts a creation in progress.
 */
using System;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic;

internal class MediaSourceProxyFactory : IDisposable
{
	private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaSourceProxyFactory));

	private readonly IInstallationFacade _installationFacade;

	private bool _isDisposing = false;

	internal MediaSourceProxyFactory(IInstallationFacade installationFacade)
	{
		_installationFacade = installationFacade;
	}

	public void Dispose()
	{
		_isDisposing = true;
	}

	public bool TryCreateProxy(long entityId, string? entityName, ref IMediaSourceProxy? proxy)
	{
		// Reset on entry, so only a Dispose that arrives during this call cancels it.
		_isDisposing = false;
		IEntityAgent? entityAgent = _installationFacade.EntityAgent;
		if (entityAgent == null)
		{
			return false;
		}
		MethodResult<LocateServiceResult> methodResult = entityAgent.LocateService(entityId);
		if (methodResult.Result != Error.OK)
		{
			return false;
		}
		MethodResult<ICommunicationProtocol> methodResult2 = _installationFacade.CommunicationProtocolFactory.CreateClientCommunicationProtocol(methodResult!.ReturnValue!.ServiceHost, methodResult!.ReturnValue!.ServicePort, entityId);
		if (methodResult2.Result != Error.OK)
		{
			return false;
		}
		// On cancellation the new connection is disposed and the caller's proxy is left unchanged.
		if (_isDisposing)
		{
			methodResult2.ReturnValue!.Dispose();
			return false;
		}
		Error error;
		try
		{
			// A failure while disposing the old proxy is logged and ignored.
			proxy?.Dispose();
			proxy = null;
		}
		catch (Exception ex)
		{
			Log.Info("TryCreateProxy", ex.Message);
		}
		MediaSourceProxy mediaSourceProxy = new MediaSourceProxy();
		mediaSourceProxy.ID = entityId;
		mediaSourceProxy.Name = entityName;
		// Assigned before Init, so on a failed Init the caller still holds the new proxy and gets
		// false.
		proxy = mediaSourceProxy;
		error = proxy!.Init(methodResult2!.ReturnValue!, _installationFacade.SrpcRequestNameRepository);
		return error == Error.OK;
	}
}
