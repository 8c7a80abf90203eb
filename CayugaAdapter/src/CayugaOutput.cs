/*
 * Drives one relay through two entity actions: Open triggers the high entity's action and Close
 * the low one's, each with the adapter's current token and with exceptions ignored. Pulse opens
 * the relay and starts a one-second timer that closes it once the off time has passed. Further
 * pulses while it is on push the off time out. The ID joins both entity IDs.
 */
using Ocularis;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace CayugaAdapter
{
    [ComVisible(true)]
    public class CayugaOutput : IRelay
    {
        internal LightweightEntity _high = null;
        internal LightweightEntity _low = null;
        internal CayugaAdapter _adapter = null;

        public void Close()
        {
            try
            {
                if (_low != null)
                    _adapter.Install.EntityAgent.TriggerAction(_low.ID, _adapter.Install.TokenAgent.Token);
            }
            catch (Exception)
            {

            }
        }

        public void Open()
        {
            try
            {
                if (_high != null)
                    _adapter.Install.EntityAgent.TriggerAction(_high.ID, _adapter.Install.TokenAgent.Token);
            }
            catch (Exception)
            {
            }
        }

        Timer _pingPongTimer = null;
        DateTime _offTime = DateTime.MinValue;
        public void Pulse(TimeSpan ts)
        {
            lock (this)
            {
                // A pulse during a running pulse extends the off time by its length instead of
                // reopening. For example, 10 s pulses at 0 s and 3 s close the relay on the first
                // tick after 20 s.
                if (_pingPongTimer != null)
                {
                    _offTime += ts;
                }
                else
                {
                    Open();
                _offTime = DateTime.UtcNow +ts;

                    _pingPongTimer = new Timer(onTimer, this, 1000, 1000);
                }
            }
        }

        private void onTimer(object context)
        {
            // The context is this object, so the tick shares the lock with Pulse. The null check
            // skips ticks that arrive after the timer was cleared.
            lock (context)
            {
                if (_pingPongTimer == null)
                {
                    return;
                }
                if (DateTime.UtcNow > _offTime)
                {
                    Close();
                    // Stops further ticks, then disposes and clears the timer, so the next Pulse
                    // opens the relay again.
                    _pingPongTimer.Change(-1, -1);
                    _pingPongTimer.Dispose();
                    _pingPongTimer = null;
                }
            }
        }


        public void Pulse()
        {
            Pulse(TimeSpan.FromSeconds(10));
        }

        public string Sanitize(string name)
        {
            // Strips a leading "CLOSE: " or "OPEN: " from an entity name for display.
            if (name.StartsWith("CLOSE: "))
                return name.Substring("CLOSE: ".Length);
            else if (name.StartsWith("OPEN: "))
                return name.Substring("OPEN: ".Length);
            else return name;
        }

        public string GetDisplayName()
        {
            if (_high != null)
                return Sanitize(_high.Name);

            if (_low != null)
                return Sanitize(_low.Name);

            return "No name";
        }

        public string GetID()
        {
            // Either entity can be missing, giving for example "12-34", "12" or "-34" before the
            // adapter builds the output ID from it.
            string id = "";
            if (_high != null)
                id = _high.ID.ToString();

            if (_low != null)
                id = id + "-" + _low.ID.ToString();

            return _adapter.CreateOutputID(id);
        }

        public bool IsClosed()
        {
            return false;
        }

        public bool IsOpen()
        {
            return false;
        }
    }
}
