/*
 * Wraps one relay output as a manual alert whose mode chooses what Trigger does: open, close or
 * pulse the output. The mode name is appended to the output's display name and ID, so one output
 * can back three distinct alerts. The alert keeps no history.
 */
using Ocularis;
using System;
using System.Collections.Generic;

namespace CayugaAdapter
{
    internal class CayugaOutputAlert : IOutputAlert
    {
        internal CayugaOutput _output = null;
        internal CayugaAdapter _adapter = null;

        internal enum Mode { On, Off, Pulse }

        internal Mode _mode = Mode.On;

        private string PostFix
        {
            get
            {
                return _mode.ToString();
            }
        }

        public string GetDisplayName()
        {
            return _output.GetDisplayName() + " " + PostFix;
        }

        public string GetID()
        {
            // For example, an output ID followed by ":Pulse", so each mode of the same output gets
            // its own ID.
            return _output.GetID() + ":" + PostFix;
        }

        public bool IsOutput { get { return true; } }


        public AlertCategory GetAlertCategory()
        {
            return AlertCategory.Manual;
        }

        public IEnumerable<DateTime> GetHistory(DateTime dtStart, DateTime dtStop, int iMaxEvents)
        {
            return new List<DateTime>();
        }

        public bool HasHistory()
        {
            return false;
        }

        public bool IsManual()
        {
            return true;
        }

        public bool IsRealtime()
        {
            return false;
        }

        public event AlertReceived OnAlertReceived;

        public void Trigger()
        {
            switch (_mode)
            {
                case Mode.On:
                    _output.Open();
                    break;
                case Mode.Off:
                    _output.Close();
                    break;
                case Mode.Pulse:
                    // Uses the output's ten-second pulse, which extends the off time when a pulse
                    // is already running.
                    _output.Pulse();
                    break;

            }
        }

        public string GetTimelineUrl()
        {
            return "";
        }
    }
}
