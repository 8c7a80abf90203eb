/*
 * Throttles log messages repeated with identical text. The first four occurrences are written as
 * they are, the fifth is written with a notice that cumulation starts, and later ones are only
 * counted. On each timer tick, counted messages are summarized, messages that stopped occurring
 * are reported once and dropped, and entries below five are forgotten. The static lock is shared
 * by all instances.
 */
using System.Collections.Generic;

namespace SolneDor.Base
{
    public class MessageCumulator
    {
        // ReSharper disable MemberCanBePrivate.Global
        public const int CUMULATION_THRESHOLD = 5;
        public const string START_CUMULATING_INFO = "Message occurs often and therefore will be cumulated.";
        public const string MESSAGE_NO_LONGER_OCCURES_INFO = "Message did no longer occur. Total #occurences:";
        public const string OCCURED_INFO = "#occurences:";
        public const string FIRST_OCCURENCE_INFO = "First occured:";
        public const string LAST_OCCURENCE_INFO = "Last occured:";
        // ReSharper restore MemberCanBePrivate.Global

        private readonly Dictionary<string, MessageInfo> _messages;
        private readonly System.Action<string> _output;
        private readonly ITimeService _timeService;

        private static object Lock = new object();

        /// <summary>
        /// The timer service's Elapsed event drives the summary, so the tick interval is the
        /// summary period.
        /// </summary>
        public MessageCumulator(System.Action<string> output, ITimerService timerService, ITimeService timeService)
        {
            _output = output;
            _timeService = timeService;
            timerService.Elapsed += TimerServiceOnElapsed;
            _messages = new Dictionary<string, MessageInfo>();
        }

        private void TimerServiceOnElapsed()
        {
            lock (Lock)
            {
                // Keys are collected and removed after the loop because a Dictionary cannot be
                // changed while its keys are enumerated.
                List<string> removeKeys = new List<string>();

                foreach (string key in _messages.Keys)
                {
                    MessageInfo tmpMessageInfo = _messages[key];
                    // Example: a message printed seven times since the last tick has Count 7 and
                    // TotalCount 7, so "#occurences: 7" is written and the entry stays. On a later
                    // tick with no prints, Count is 0, so the no-longer-occurs line with total 7
                    // is written and the entry removed.
                    if (tmpMessageInfo.Count == 0)
                    {
                        _output.Invoke(key + " " + MESSAGE_NO_LONGER_OCCURES_INFO + " " + tmpMessageInfo.TotalCount + " | "
                                       + LAST_OCCURENCE_INFO + " " + tmpMessageInfo.LastOccurrence.ToString("yyyyMMdd HH:mm:ss"));

                        removeKeys.Add(key);
                    }
                    else if (tmpMessageInfo.TotalCount > CUMULATION_THRESHOLD)
                    {
                        _output.Invoke(key + " " + OCCURED_INFO + " " + tmpMessageInfo.Count + " | "
                                       + FIRST_OCCURENCE_INFO + " " + tmpMessageInfo.FirstOccurrence.ToString("yyyyMMdd HH:mm:ss"));
                    }

                    tmpMessageInfo.Count = 0;

                    // Entries below the threshold are dropped each tick, so a message must reach
                    // five occurrences between its first print and the next tick to be cumulated;
                    // otherwise counting restarts at one.
                    if (tmpMessageInfo.TotalCount < CUMULATION_THRESHOLD)
                    {
                        removeKeys.Add(key);
                    }
                }

                foreach (string key in removeKeys)
                {
                    _messages.Remove(key);
                }
            }
        }

        public void Print(string message)
        {
            lock (Lock)
            {
                if (!_messages.ContainsKey(message))
                {
                    _messages.Add(
                        message,
                        new MessageInfo
                        {
                            Count = 0,
                            TotalCount = 0,
                            FirstOccurrence = _timeService.Now
                        }
                    );
                }

                MessageInfo tmpMessageInfo = _messages[message];
                tmpMessageInfo.Count++;
                tmpMessageInfo.TotalCount++;
                tmpMessageInfo.LastOccurrence = _timeService.Now;

                // A TotalCount of 1 to 4 writes the message, exactly 5 writes it with the start
                // notice, and above 5 writes nothing until the timer summary.
                if (tmpMessageInfo.TotalCount < CUMULATION_THRESHOLD)
                {
                    _output.Invoke(message);
                }
                else if (tmpMessageInfo.TotalCount == CUMULATION_THRESHOLD)
                {
                    _output.Invoke(message + " " + START_CUMULATING_INFO);
                }
            }
        }
    }
}
