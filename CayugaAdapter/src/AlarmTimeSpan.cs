/*
 * Holds a start and end DateTime as two public, mutable fields, with no check that start comes
 * before end.
 */
using System;

using Lanratra.Media.Contract;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media;

namespace CayugaAdapter
{
    /// <summary>
    /// AlarmTimeSpan
    /// </summary>
    public struct AlarmTimeSpan
    {
        public DateTime _dtStartTime;
        public DateTime _dtEndTime;
    }
}
