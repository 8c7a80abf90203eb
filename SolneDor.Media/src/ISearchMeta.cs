/*
 * Implements ISearch with only progress and range reporting working: Init, Start, Stop and Dispose
 * all throw NotSupportedException. ActualSearchRange always returns (-1, -1, -1), and GetProgress
 * returns one fixed progress object that no member of this class updates.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Media
{
    public class ISearchMeta : ISearch
    {
        public Tuple<long, long, long> ActualSearchRange()
        {
            return new Tuple<long, long, long>(-1, -1, -1);
        }

        public void Init(
            long cameraID, 
            long startTime, 
            long endTime, 
            UniversalShapeCollection areasOfInterests, 
            ISearchPreferences prefs, 
            IEntityAgent entityAgent)
        {
            throw new NotSupportedException();
        }

        public List<MediaFrame> Start()
        {
            throw new NotSupportedException();
        }

        public void Stop()
        {
            throw new NotSupportedException();
        }

        private readonly VaProgressInformation Progress = new VaProgressInformation();
        
        public VaProgressInformation GetProgress()
        {
            return Progress;
        }

        public void Dispose()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A plain settable callback; nothing in this class invokes it.
        /// </summary>
        public Action<long> JumpToPointInArchive {
            get;
            set;
        }
    }
}
