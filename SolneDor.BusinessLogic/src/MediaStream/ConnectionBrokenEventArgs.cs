/*
 * Event data for a broken connection, carrying a message that stays the empty string when the
 * parameterless constructor is used.
 */
using System;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class ConnectionBrokenEventArgs: EventArgs
    {
        public string SolneDorMessage = "";

        public ConnectionBrokenEventArgs()
        {

        }

        public ConnectionBrokenEventArgs(string message)
        {
            this.SolneDorMessage = message;
        }

    }
}
