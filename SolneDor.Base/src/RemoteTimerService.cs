/*
 * Drives many registered IRemoteTimer objects from a single System.Timers.Timer, 100 ms by
 * default. Registration hands out ids from 1 upward, with 0 meaning not registered, and the first
 * registration starts the timer. Unregistering clears the id and stops the timer once the list is
 * empty. Registration, removal and ticks all take the same lock.
 */
using System;
using System.Collections.Generic;
using System.Timers;

namespace SolneDor.Base
{
	/// <summary>
	/// Macht Objekte von außerhlab der UI zeitgesteuert über ein einziges System.Timers.Timers-Objekt.
	/// </summary>
	public class RemoteTimerService
	{
		public static readonly int UNKNOWN = 0;

		private int _idCounter;
		private object _thisLock = new object();
		private System.Timers.Timer _uniqueTimer = new Timer();
		private ulong _timeCounter;
		private List<IRemoteTimer> _remoteObjectList;

		public RemoteTimerService(int interval = 100)
		{
			_uniqueTimer.Interval = interval;
			_remoteObjectList = new List<IRemoteTimer>();
			_uniqueTimer.Elapsed += RaiseTimerEvent;

		}

		~RemoteTimerService()
		{
			_uniqueTimer.Elapsed -= RaiseTimerEvent;
		}

		public void Registry(IRemoteTimer remoteTimer)
		{
			lock (_thisLock)
			{
				// An object that already has an id is ignored, so registering it twice adds it
				// only once.
				if (remoteTimer.ObjectID == UNKNOWN)
				{
					_idCounter++;
					remoteTimer.ObjectID = _idCounter;
					_remoteObjectList.Add(remoteTimer);
					if (_remoteObjectList.Count == 1)
					{
						Start();
					}
				}
			}
		}

		public void UnRegistry(IRemoteTimer remoteTimer)
		{
			lock (_thisLock)
			{
				if (remoteTimer.ObjectID != UNKNOWN)
				{
					for (int i = 0; i < _remoteObjectList.Count; i++)
					{
						if (_remoteObjectList[i].ObjectID == remoteTimer.ObjectID)
						{
							_remoteObjectList[i].ObjectID = UNKNOWN;
							_remoteObjectList.RemoveAt(i);
							break;
						}
					}
				}

				if (_remoteObjectList.Count == 0)
				{
					Stop();
				}
			}
		}

		public void Start()
		{
			_uniqueTimer.Start();
		}

		public void Stop()
		{
			_uniqueTimer.Stop();
		}

		private void RaiseTimerEvent(Object sender, ElapsedEventArgs e)
		{
			lock (_thisLock)
			{
				_timeCounter++;
				if (_timeCounter == Int64.MaxValue)
				{
					_timeCounter = 0;
				}
				// The loop runs over a copy, and the lock is re-entrant, so a callback may
				// register or unregister on the same thread without breaking the enumeration. The
				// id check skips objects removed earlier in the same tick.
				foreach (var remoteTimer in _remoteObjectList.ToArray())
				{
					if (remoteTimer.ObjectID != UNKNOWN)
					{
						remoteTimer.TimerEvent(_timeCounter);
					}
				}
			}
		}
	}
}
