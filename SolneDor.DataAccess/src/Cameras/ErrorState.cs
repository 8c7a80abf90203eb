/*
 * Event arguments that carry one Error, given directly or built from an ErrorCode through the
 * Error constructor.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess.Cameras
{
    public class ErrorState : EventArgs
    {
        public Error Result { get; }

        public ErrorState(Error error)
        {
            Result = error;
        }

        public ErrorState(ErrorCode code) : this(new Error(code))
        {
        }
    }
}
