/*
 * Returns recording ranges split into alarm and normal lists, both created empty rather than null.
 */
using SolneDor.Base;
using System.Collections.Generic;

namespace SolneDor.DataAccess
{
    public class GetRecordingInfosResult
    {
        public List<Range> AlarmRanges = new List<Range>();
        public List<Range> NormalRanges = new List<Range>();
    }
}
