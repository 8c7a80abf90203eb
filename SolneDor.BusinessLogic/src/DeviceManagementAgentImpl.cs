using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Default implementation of the device management agent.
	/// </summary>
	public class DeviceManagementAgentImpl : IDeviceManagementAgent
	{
		private IDeviceManagementProxy _proxy;

		/// <summary>
		/// Gets the ID of the installation which holds the managed entity.
		/// </summary>
		public Guid InstallationID { get; }

		/// <summary>
		/// Gets the ID of the managed entity which corresponds to a physical device.
		/// </summary>
		public long EntityID { get; }

		/// <summary>
		/// Gets the name of the physical device.
		/// </summary>
		public string EntityName { get; }

		/// <summary>Constructor.</summary>
		/// <param name="installationID">The identifier for the installation.</param>
		/// <param name="id">The identifier for the entity.</param>
		public DeviceManagementAgentImpl(
			Guid installationID,
			long id)
		{
			InstallationID = installationID;
			EntityID = id;
			EntityName = GetDeviceManagementName();
		}

		/// <summary>Gets name, which identifies the physical device in the role of a managed entity.</summary>
		/// <returns>The name of the physical device.</returns>
		protected virtual string GetDeviceManagementName()
		{
			string name = null;

			InstallationFacade instFacade = InstallationManager.GetInstance().GetInstallation(InstallationID);
			if (instFacade != null)
			{
				IEntityAgent entityAgent = instFacade.EntityAgent;
				if (entityAgent != null)
				{
					LightweightEntity deviceManagement = entityAgent.GetLightweightEntity(this.EntityID);
					if (deviceManagement != null)
						name = deviceManagement.Name;
				}
			}

			return name;
		}
		
		/// <summary>Creates a proxy for accessing the service provided by the recording server.</summary>
		/// <returns>
		///    <c>True</c>, if the proxy has been successfully created, <c>false</c> otherwise.
		/// </returns>
		protected virtual bool CreateProxy()
		{
			var installationFacade = InstallationManager.GetInstance().GetInstallation(InstallationID);
			if (installationFacade == null)
				return false;

			var entityAgent = installationFacade.EntityAgent;
			if (entityAgent == null)
				return false;

			MethodResult<LocateServiceResult> resLocResult = entityAgent.LocateService(EntityID);
			if (resLocResult.Result != Error.OK)
				return false;

			MethodResult<ICommunicationProtocol> resCommProt = installationFacade.CommunicationProtocolFactory.CreateClientCommunicationProtocol(
				resLocResult.ReturnValue.ServiceHost,
				resLocResult.ReturnValue.ServicePort,
				EntityID);
			if (resCommProt.Result != Error.OK)
				return false;

			ICommunicationProtocol commProtocol = resCommProt.ReturnValue;
			_proxy = new DeviceManagementProxyImpl();
			Error err = _proxy.Init(commProtocol, installationFacade.SrpcRequestNameRepository);

			return (err == Error.OK);
		}

		/// <summary>Releases all unshared resources.</summary>
		public void Dispose()
		{
			_proxy?.Dispose();
		}

		/// <summary>Retrieves recording statistics for all cameras and matching filter conditions.</summary>
		/// <param name="cameraIDs">Optional. Either an enumeration of IDs of cameras to filter the result or empty.</param>
		/// <param name="userIDs">Optional. Either an enumeration of IDs accessing users to filter the result or empty.</param>
		/// <param name="activeDirectoryUserNames">Optional. Either an enumeration of Active Directory accessing users to filter the result or empty.</param>
		/// <param name="minTime">Please specify the begin of the time span for which to generate recording statistics.
		/// The time is represented in Unix time, i.e. the number of milliseconds since January, 1st 1970 UTC. A negative value means, that the time
		/// is calculated relative to the time of the call on the recording server. E.g. passing -60 000 as argument, the method would
		/// try to output the statistics for the last 60 seconds.</param>
		/// <param name="maxTime">Please specify the end of the time span for which to generate recording statistics.
		/// The time is represented in Unix time, i.e. the number of milliseconds since January, 1st 1970 UTC. A negative value means, that the time
		/// is calculated relative to the time of the call on the recording server. E.g. passing -60 000 as argument, the method would
		/// try to output the statistics for the last 60 seconds.</param>
		public MethodResult<IEnumerable<CameraUsageInfo>> GetLiveCameraUsage(IEnumerable<long> cameraIDs, IEnumerable<long> userIDs,
			IEnumerable<string> activeDirectoryUserNames, long minTime, long maxTime)
		{
			return GetLiveCameraUsage(cameraIDs, userIDs, activeDirectoryUserNames, minTime, maxTime, VmsTimeout.Default);
		}

		/// <summary>Retrieves recording statistics for all cameras and matching filter conditions.</summary>
		/// <param name="cameraIDs">Optional. Either an enumeration of IDs of cameras to filter the result or empty.</param>
		/// <param name="userIDs">Optional. Either an enumeration of IDs accessing users to filter the result or empty.</param>
		/// <param name="activeDirectoryUserNames">Optional. Either an enumeration of Active Directory accessing users to filter the result or empty.</param>
		/// <param name="minTime">Please specify the begin of the time span for which to generate recording statistics.
		/// The time is represented in Unix time, i.e. the number of milliseconds since January, 1st 1970 UTC. A negative value means, that the time
		/// is calculated relative to the time of the call on the recording server. E.g. passing -60 000 as argument, the method would
		/// try to output the statistics for the last 60 seconds.</param>
		/// <param name="maxTime">Please specify the end of the time span for which to generate recording statistics.
		/// The time is represented in Unix time, i.e. the number of milliseconds since January, 1st 1970 UTC. A negative value means, that the time
		/// is calculated relative to the time of the call on the recording server. E.g. passing -60 000 as argument, the method would
		/// try to output the statistics for the last 60 seconds.</param>
		/// <param name="timeout">The timeout of the service call.</param>
		/// <returns>
		/// The camera usage information.
		/// </returns>
		private MethodResult<IEnumerable<CameraUsageInfo>> GetLiveCameraUsage(IEnumerable<long> cameraIDs, IEnumerable<long> userIDs,
			IEnumerable<string> activeDirectoryUserNames, long minTime, long maxTime, VmsTimeout timeout)
		{
			if (!CreateProxy())
			{
				return new MethodResult<IEnumerable<CameraUsageInfo>>(new Error(ErrorCode.DM_AGENT_NO_PROXY));
			}

			var res = _proxy.GetLiveCameraUsage(
				cameraIDs.ToArray(),
				userIDs.ToArray(),
				activeDirectoryUserNames,
				minTime, 
				maxTime,
				timeout);

			_proxy.Dispose();

			if (res.Result != Error.OK)
				return new MethodResult<IEnumerable<CameraUsageInfo>>(res.Result);

			return res;
		}

		/// <summary>
		/// Checks for installed firmware version of a video server.
		/// </summary>
		/// <param name="videoServerEntity">A class containing all information required for connection and authorization.</param>
		/// <returns>
		/// <see cref="MethodResult{Error}"/> containing the <see cref="Error"/> code.
		/// </returns>
		public MethodResult<Error> CheckDeviceInfos(VideoServerEntity videoServerEntity)
		{
			if (!CreateProxy())
			{
				return new MethodResult<Error>(new Error(ErrorCode.DM_AGENT_NO_PROXY));
			}
			var res = _proxy.CheckDeviceInfos(videoServerEntity.Type, videoServerEntity.HardwareHost, videoServerEntity.HardwarePort, videoServerEntity.UseAuthorization,
				videoServerEntity.User, videoServerEntity.Password, VmsTimeout.FromSeconds(10));
			_proxy.Dispose();
			return res;
		}

		/// <summary>
		/// Retrieves camera recording statistics.
		/// </summary>
		/// <param name="timeSpan">Defines the number of milliseconds to graph.</param>
		/// <param name="timeout">The timeout of the service call.</param>
		/// <returns>
		/// strongly typed dataset
		/// </returns>
		public virtual MethodResult<CameraRecordingStatistic> GetCameraRecordingStatistic(long timeSpan, VmsTimeout timeout)
		{
			if (!CreateProxy())
			{
				return new MethodResult<DataAccess.CameraRecordingStatistic>(new Error(ErrorCode.DM_AGENT_NO_PROXY));
			}
			MethodResult<DataAccess.CameraRecordingStatistic> res = _proxy.GetCameraRecordingStatistics(timeSpan, timeout);
			_proxy.Dispose();
			return res;
		}

		/// <summary>
		/// Sets a new password for a device.
		/// </summary>
		/// <param name="id">The entity id of the device.</param>
		/// <param name="newPassword">new password for the device</param>
		/// <returns>
		/// <see cref="Error"/> code
		/// </returns>
		public Error ChangeDevicePassword(long id, string newPassword)
		{
			if (!CreateProxy())
			{
				return new MethodResult<Error>(new Error(ErrorCode.DM_AGENT_NO_PROXY));
			}
			Error err = _proxy.ChangeDevicePassword(id, newPassword, VmsTimeout.FromSeconds(30));
			_proxy.Dispose();
			return err;
		}

		/// <summary>
		/// Requests information from the server whether the firmware <paramref name="filename"/> is available.
		/// </summary>
		/// <param name="filename">The name of the firmware.</param>
		/// <returns><c>True</c> if the firmware is available.</returns>
		public MethodResult<bool> IsFirmwareAvailable(string filename)
		{
			if (!CreateProxy())
			{
				return new MethodResult<bool>((new Error(ErrorCode.DM_AGENT_NO_PROXY)));
			}

			var methodResult = _proxy.IsFirmwareAvailable(filename, VmsTimeout.FromSeconds(30));
			_proxy.Dispose();
			return methodResult;
		}

		/// <summary>
		/// Deletes the firmare with <paramref name="filename"/> from the server's firmware pool.
		/// </summary>
		/// <param name="filename">The name of the firmware which server has to remove from the memory.</param>
		/// <returns>Error object specifying whether the deletion was successful.</returns>
		public Error DeleteFirmware(string filename)
		{
			if (!CreateProxy())
			{
				return new MethodResult<Error>(new Error(ErrorCode.DM_AGENT_NO_PROXY));
			}

			var res = _proxy.DeleteFirmware(filename, VmsTimeout.FromSeconds(30));
			_proxy.Dispose();
			return res;
		}

		public Error SendFirmware(string filename, byte[] firmwareData)
		{
			if (!CreateProxy())
			{
				return new MethodResult<Error>(new Error(ErrorCode.DM_AGENT_NO_PROXY));
			}

			var res = _proxy.SendFirmware(filename, firmwareData, VmsTimeout.FromSeconds(600));
			_proxy.Dispose();
			return res;
		}

		/// <summary>
		/// Upgrades the firmware of a device.
		/// </summary>
		/// <param name="id">The entity id of the device.</param>
		/// <param name="filename">string containing the firmware file</param>
		/// <returns><see cref="Error"/> object</returns>
		public Error UpgradeDeviceFirmware(long id, string filename)
		{
			if (!CreateProxy())
			{
				return new MethodResult<Error>(new Error(ErrorCode.DM_AGENT_NO_PROXY));
			}

			var err = _proxy.UpgradeDeviceFirmware(id, filename, VmsTimeout.FromSeconds(600));
			_proxy.Dispose();
			return err;
		}
	}
}
