/*
 * Contract for a disposable object that builds the root nodes of a configuration tree and offers
 * folder and entity creation, entity deletion and copying. Flag properties report which of these
 * operations and display modes apply, and RootsChanged is a settable callback.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    interface ConfigurationTreeVisitor : IDisposable
    {
        bool IsFlat { get; }
        bool IsMultiEnabled { get; }
        bool IsCreateEnabled { get; }
        bool IsDeleteEnabled { get; }
        bool IsCopyEnabled { get; }
        bool IsDragDropEnabled { get; }
        bool IsSystemExclusiveControl { get; }
        void CreateNewFolder();
        void CreateNewEntity();
        bool DeleteEntity(LightweightEntity entity);
        void CopyEntity(LightweightEntity entity, bool openConfigPage);
        IEnumerable<ConfigurationTreeNodeViewModel> CreateRoots();
        Action RootsChanged { get; set; }
    }
}
