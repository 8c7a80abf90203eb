using System;

namespace VMS.Contract.Controller
{
    /// <summary>
    /// The time window a user may see of a camera's recordings.
    /// </summary>
    public interface IAccessRestrictions
    {
        DateTime From { get; }
        DateTime To { get; }
    }

    public class AccessRestrictions : IAccessRestrictions
    {
        public AccessRestrictions(DateTime from, DateTime to)
        {
            From = from;
            To = to;
        }

        public DateTime From { get; }
        public DateTime To { get; }
    }
}
