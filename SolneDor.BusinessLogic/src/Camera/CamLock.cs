/*
 * Immutable snapshot of a camera lock within one installation. It names the locking client and
 * user alongside the caller's own client id.
 */
using System;

namespace SolneDor.BusinessLogic.Camera
{
	public class CamLock
	{
		public Guid InstallationID { get; private set; }
		public long EntityID { get; private set; }      //Entity ID of the camera
		public long MyClientID { get; private set; }
		public long LockingClientID { get; private set; }
		public string LockingUserName { get; private set; }

		public bool IsLocked
		{
			get
			{
				// A holder id of zero or less means no holder. A lock held by this same client
				// never blocks it.
				return LockingClientID > 0 && LockingClientID != MyClientID;
			}
		}


		public CamLock(Guid installationID, long entityID, long myClientID, long lockingClientID, string lockingUserName)
		{ 
			InstallationID = installationID;
			EntityID = entityID;
			MyClientID = myClientID;
			LockingClientID = lockingClientID;
			LockingUserName = lockingUserName;
		}
	}
}
