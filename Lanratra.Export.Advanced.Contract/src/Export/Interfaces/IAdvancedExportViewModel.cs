/*
 * Disposable export view model that also reports whether it can be disposed.
 */
using System;

namespace Lanratra.Export.Advanced.Contract.Export.Interfaces
{
    public interface IAdvancedExportViewModel : IDisposable
    {
        bool CanDispose();
    }
}
