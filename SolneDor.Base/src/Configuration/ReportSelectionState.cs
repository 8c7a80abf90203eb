/*
 * Records which alarms, users, cameras and system event sources a report covers; the constructor
 * gives every list an empty instance, so a new state reports zero counts.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Base.Configuration
{
	[Serializable]
	public class ReportSelectionState
	{
		#region Public Members

		public List<long> AlarmIDs;

		public List<long> UserIDs;

		public List<long> CamUsageUserIDs;

		public List<long> CamUsageCamIDs;
		
		public string CamUsageUserAD;

		public bool CoreSystemEvents;

		public bool RESystemEvents;

		#endregion Public Members

		#region Constructors

		public ReportSelectionState()
		{
			AlarmIDs = new List<long>();
			UserIDs = new List<long>();
			CamUsageUserIDs = new List<long>();
			CamUsageCamIDs = new List<long>();
			CoreSystemEvents = false;
			RESystemEvents = false;
		}

		#endregion Constructors

		#region Public methods

		public override string ToString()
		{
			// Shows only the alarm and user counts and the two event flags, for example
			// "ReportSelectionState [ 2, 0, True, False ]".
			return $"ReportSelectionState [ {AlarmIDs.Count}, {UserIDs.Count}, {CoreSystemEvents}, {RESystemEvents} ]";
		}

		#endregion Public methods
	}
}
