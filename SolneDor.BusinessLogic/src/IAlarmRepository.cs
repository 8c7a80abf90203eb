/*
 * Disposable source of alarm scenarios. It returns one scenario by id, all scenarios, or the
 * running alarms, and gets the triggered alarms for a profile with a timeout inside a
 * MethodResult.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
	public interface IAlarmRepository : IDisposable
	{
		Alarm GetAlarmScenario(long id);
		List<Alarm> GetAllAlarmScenarios();
		MethodResult<List<ITriggeredAlarm>> GetTriggeredAlarms(long profileID, VmsTimeout timeout);
		IEnumerable<Alarm> GetRunningAlarms();
	}
}
