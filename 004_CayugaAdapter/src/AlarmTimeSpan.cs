using System;

using Lanratra.Export.Providers.File.Extensions;
using Lanratra.Media.Contract;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media;
using SolneDor.Utils.IO.TargetFolder;
using SolneDor.BusinessLogic.Export;
using SolneDor.BusinessLogic.Playback;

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
