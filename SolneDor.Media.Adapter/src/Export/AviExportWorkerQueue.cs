/*
 * Worker queue, bounded by a given number of concurrent jobs, that wraps each export handler and
 * its callbacks in an AviExportAdapter before adding it. Whatever the base Add returns goes back
 * to the caller as the handle that Cancel later takes.
 */
using System;
using Lanratra.Export.Contract.Interfaces;
using SolneDor.Base;
using SolneDor.Base.Worker;

namespace SolneDor.Media.Adapter.Export
{
    public class AviExportWorkerQueue : WorkerQueue, IAviExportWorkerQueue
    {
        public AviExportWorkerQueue(int maximumConcurrentJobs) : base(maximumConcurrentJobs)
        {

        }

        object IAviExportWorkerQueue.Add(IExportHandler handler, Action<IExportSummary> updateCallback, Action<ErrorCode> endedCallback)
        {
            var worker = new AviExportAdapter(handler, updateCallback, endedCallback);

            return Add(worker);
        }

        void IAviExportWorkerQueue.Cancel(object identifier)
        {
            Cancel(identifier);
        }
    }
}
