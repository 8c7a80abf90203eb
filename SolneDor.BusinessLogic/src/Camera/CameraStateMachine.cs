/*
 * Runs a table-driven state machine that looks up an action by the current state and an incoming
 * event, then runs it. Setting SmEvent takes a lock for at most 25 ms, stores the event, picks the
 * table cell, clears the event and releases the lock before the action runs. State is written
 * directly and only read during the lookup. Both state and event count from 1, and 0 means idle.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Camera
{
    public class CameraStateMachine
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CameraStateMachine));

        private readonly object _lock = new object();
        private int _stateProperty;

        private int _smEventProperty;
        /// <summary>
        /// Rows are states and columns are events, both indexed from 1 by the lookup; a null cell
        /// means the event does nothing in that state.
        /// </summary>
        private Action[,] _stateTableProperty;

        private CameraStateMachine()
        {
        }

        /// <summary>
        /// State and event start at 0, so no action fires until State is set to a nonzero value.
        /// </summary>
        internal static CameraStateMachine GetInstance(Action[,] stateTable)
        {
            var sm = new CameraStateMachine();
            sm._stateTableProperty = stateTable;
            sm._stateProperty = 0;
            sm._smEventProperty = 0;
            return sm;
        }

        internal int State
        {
            get => _stateProperty;
            set => _stateProperty = value;
        }

        internal int SmEvent
        {
            get => _smEventProperty;
            set
            {
                // If the lock is not won within 25 ms, the event is dropped and only logged.
                var ok = SetSmEvent(value, TimeSpan.FromMilliseconds(25));
                if (!ok)
                {
                    Log.Info("SmEvent.set", "SetSmEvent not successfull, ignoring new value [" + value + "]");
                }
            }
        }

        /// <summary>
        /// Returns whether the lock was acquired, not whether an action ran or succeeded.
        /// </summary>
        private bool SetSmEvent(int newValue, TimeSpan timeout)
        {
            var isLocked = false;
            Action action = null;
            System.Threading.Monitor.TryEnter(_lock, timeout, ref isLocked);
            if (isLocked)
            {
                try
                {
                    _smEventProperty = newValue;
                    action = GetNextAction();
                }
                finally
                {
                    System.Threading.Monitor.Exit(_lock);
                }
            }

            // The action runs after the lock is released, so other threads setting SmEvent are not
            // held up while it runs.
            if (action != null)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // Exceptions from the action are logged and swallowed, and the caller still
                    // gets true.
                    Log.Info("SetSmEvent", "Exception in " + action.Method.Name + ": " + ex.GetType().Name + " / " + ex.Message);
                }
            }

            return isLocked;
        }

        internal Action[,] StateTable => _stateTableProperty;

        private Action GetNextAction()
        {
            var tempEvent = _smEventProperty;
            // The event is consumed before any check, so a rejected or unmatched event is lost and
            // reading SmEvent afterwards yields 0.
            _smEventProperty = 0;
            if (_stateTableProperty == null)
            {
                if (Log.IsErrorEnabled())
                {
                    Log.Error("ExecStateMachine", "no state table definied");
                }

                return null;
            }

            // Because states are 1-based, a state equal to the row count passes and maps to the
            // last row.
            if (_stateProperty > _stateTableProperty.GetLength(0))
            {
                if (Log.IsErrorEnabled())
                {
                    Log.Error("ExecStateMachine", "illegal state: " + _stateProperty);
                }

                return null;
            }

            if (tempEvent > _stateTableProperty.GetLength(1))
            {
                if (Log.IsErrorEnabled())
                {
                    Log.Error("ExecStateMachine", "illegal event: " + tempEvent);
                }

                return null;
            }

            if (_stateProperty == 0)
            {
                return null;
            }

            if (0 == tempEvent)
            {
                return null;
            }

            if(null == _stateTableProperty[_stateProperty - 1, tempEvent - 1])
            {
                return null;
            }
            if (Log.IsDebugEnabled())
            {
                Log.Debug("ExecStateMachine",
                    "StateMachine: State:" + _stateProperty + " Event: " + tempEvent + " Function: " + _stateTableProperty[_stateProperty - 1, tempEvent - 1].Method);
            }
            // Example: with State 2 and event 3 this returns the cell at row index 1, column index
            // 2.
            return _stateTableProperty[_stateProperty - 1, tempEvent - 1];
        }
    }
}
