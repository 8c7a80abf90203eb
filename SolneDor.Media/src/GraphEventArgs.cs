/*
 * Carries a DirectShow event code in Result to handlers of graph events.
 */
using System;
using DirectShowLib;

namespace SolneDor.Media
{
    public class GraphEventArgs : EventArgs
    {
        public EventCode Result;

        internal GraphEventArgs(EventCode ec)
        {
            Result = ec;
        }
    }
}
