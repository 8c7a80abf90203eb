/*
 * Device-level operations for one entity in one installation. They cover live camera usage
 * filtered by cameras, users and Active Directory names between a minimum and maximum time, device
 * info checks, and recording statistics over a time span. Device passwords can be changed.
 * Firmware is handled in separate steps: checking, sending or deleting a file by name, then
 * upgrading a device by id.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic
{
	public interface IDeviceManagementAgent
	{
		Guid InstallationID { get; }

		long EntityID { get; }
		string EntityName { get; }

		MethodResult<IEnumerable<CameraUsageInfo>> GetLiveCameraUsage(IEnumerable<long> cameraIDs, IEnumerable<long> userIDs, IEnumerable<string> activeDirectoryUserNames, long minTime, long maxTime);
		/// <summary>
		/// The MethodResult carries an Error as its value, so the call and the device check each
		/// report their own error.
		/// </summary>
		MethodResult<Error> CheckDeviceInfos(VideoServerEntity videoServerEntity);
		MethodResult<SolneDor.DataAccess.CameraRecordingStatistic> GetCameraRecordingStatistic(long timeSpan, VmsTimeout timeout);
		Error ChangeDevicePassword(long id, string newPassword);
		MethodResult<bool> IsFirmwareAvailable(string filename);
		Error DeleteFirmware(string filename);
		Error SendFirmware(string filename, byte[] firmwareData);
		Error UpgradeDeviceFirmware(long id, string filename);
	}
}
