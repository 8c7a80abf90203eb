/*
 * Disposable factory that returns an advanced export view model from Create.
 */
using System;

namespace Lanratra.Export.Advanced.Contract.Export.Interfaces
{
    public interface IAdvancedExportViewModelFactory : IDisposable
    {
        IAdvancedExportViewModel Create();
    }
}
