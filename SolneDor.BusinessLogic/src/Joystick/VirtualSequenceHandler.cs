/*
 * Builds button-code sequences from single presses and passes each finished one to a callback.
 * Digit buttons below 10 build up a multi-digit number, which is added to the list when a code of
 * 10 or above arrives; a source code ends the sequence. A pause between presses longer than the
 * timeout throws away the partial sequence. AddWindow and AddTile insert id and type pairs
 * directly.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Joystick
{
    public class VirtualSequenceHandler
    {
        private const long PREDEFINED_LAYER = 12;

        private const long CAMERA = 13;

        private const long TEMPORARY_LAYER = 15;

        private const long MAP = 16;

        private const long WEBPAGE = 21;

        private readonly ITimeService _timeService;

        private readonly TimeSpan _timeout;

        private readonly Action<List<long>> _onVirtualSequenceCompleted;

        private List<long> _sequence = new List<long>();

        private long _tempNumberInSequence = -1;

        /// <summary>
        /// Starts at the minimum date, so the first press normally counts as timed out and begins
        /// with an empty list.
        /// </summary>
        private DateTime _previousButtonDownTime = DateTime.MinValue;

        public VirtualSequenceHandler(ITimeService timeService, TimeSpan timeout, Action<List<long>> onVirtualSequenceCompleted)
        {
            _timeService = timeService;
            _timeout = timeout;
            _onVirtualSequenceCompleted = onVirtualSequenceCompleted;
        }

        public void ButtonDown(long buttonId)
        {
            if (IsTimeoutExpired())
            {
                _sequence = new List<long>();
                _tempNumberInSequence = -1;
            }

            // AddWindow and AddTile do not update this time, so the timeout is measured from the
            // last real press.
            _previousButtonDownTime = _timeService.Now;
            if (buttonId < 10)
            {
                UpdateTempNumberInSequence(buttonId);
            }
            else
            {
                if (_tempNumberInSequence >= 0)
                {
                    _sequence.Add(_tempNumberInSequence);
                    _tempNumberInSequence = -1;
                }

                _sequence.Add(buttonId);
            }

            // Example: presses 1, 2, 17, 3, 16 give [12, 17, 3, 16], which completes on 16.
            if (IsSequenceFinished(buttonId))
            {
                _onVirtualSequenceCompleted(_sequence);
                // A new list is started instead of clearing the old one, so later presses do not
                // change the list handed to the callback.
                _sequence = new List<long>();
            }
        }

        public void AddWindow(long index, long targetType)
        {
            _sequence = new List<long>();
            _tempNumberInSequence = -1;
            _sequence.Add(index);
            _sequence.Add(targetType);
        }

        public void AddTile(long index, long targetType)
        {
            _sequence.Add(index);
            _sequence.Add(targetType);
        }

        private bool IsTimeoutExpired()
        {
            return (_timeService.Now - _previousButtonDownTime) > _timeout;
        }

        private static bool IsSequenceFinished(long buttonId)
        {
            return buttonId == PREDEFINED_LAYER || buttonId == CAMERA || buttonId == TEMPORARY_LAYER || buttonId == MAP || buttonId == WEBPAGE;
        }

        private void UpdateTempNumberInSequence(long buttonId)
        {
            if (_tempNumberInSequence < 0)
            {
                _tempNumberInSequence = buttonId;
            }
            else
            {
                _tempNumberInSequence = 10 * _tempNumberInSequence + buttonId;
            }
        }
    }
}
