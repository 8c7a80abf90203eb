/*
 * Carries an alarm to copy, a Prefix string that starts empty, and lists of affected cameras and
 * users or groups.
 */
using System;
using System.Collections.Generic;

using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public class CopyAlarmInfo
	{
		public HeavyweightEntities.Alarm AlarmToCopy;

		public string Prefix = String.Empty;

		public List<LightweightEntity> AffectedCameras = new List<LightweightEntity>();

		public List<LightweightEntity> AffectedUsersOrGroups = new List<LightweightEntity>();
	}
}
