/*
 * Keeps phone calls on a thread-safe stack and hands back the most recently added call that is
 * still in Setup state.
 */
using System.Collections.Concurrent;
using System.Linq;
using Ozeki.VoIP;

namespace SolneDor.Controls.SIP
{
    public class CallList
    {
        private readonly ConcurrentStack<IPhoneCall> _callStack = new ConcurrentStack<IPhoneCall>();

        public void Add(IPhoneCall call)
        {
            _callStack.Push(call);
        }

        public IPhoneCall GetNext()
        {
            while (_callStack.Any())
            {
                // Popped calls not in Setup are dropped for good, and a failed TryPop just retries
                // while items remain.
                if (_callStack.TryPop(out var phoneCall))
                    if (phoneCall.CallState == Ozeki.VoIP.CallState.Setup)
                        return phoneCall;
            }

            return null;
        }
    }
}
