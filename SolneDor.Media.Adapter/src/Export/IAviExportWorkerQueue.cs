/*
 * Queues export handlers: Add returns an identifier for Cancel and reports progress and end
 * through callbacks.
 */
using System;
using Lanratra.Export.Contract.Interfaces;
using SolneDor.Base;

namespace SolneDor.Media.Adapter.Export
{
  public interface IAviExportWorkerQueue
  {
    object Add(IExportHandler handler, Action<IExportSummary> updateCallback, Action<ErrorCode> endedCallback);

    void Cancel(object identifier);
  }
}
