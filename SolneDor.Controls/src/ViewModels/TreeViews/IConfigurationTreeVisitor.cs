/*
 * Contract that decides what a configuration tree allows and supplies its content. Capability
 * flags gate flat display, multi-select, create, delete, copy, drag and drop, and system-exclusive
 * control. The tree asks it to create folders and entities, delete or copy an entity and build the
 * root nodes. It offers create-new actions with a parameter, and a special button checked and run
 * on a list of nodes. Callers may also watch property changes and dispose it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.Helpers;
using Microsoft.Win32;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal interface IConfigurationTreeVisitor : IDisposable, INotifyPropertyChanged
    {
        bool IsFlat {get;}
        bool IsMultiEnabled {get;}
        bool IsCreateEnabled {get;}
        bool IsDeleteEnabled {get;}
        bool IsCopyEnabled {get;}
        bool IsDragDropEnabled { get; }
        bool IsSystemExclusiveControl { get;  }
        void CreateNewFolder();
        void CreateNewEntity();
        /// <summary>
        /// Returns a bool, so the caller learns whether the deletion went through.
        /// </summary>
        bool DeleteEntity(LightweightEntity entity);
        void CopyEntity(LightweightEntity entity, bool openConfigPage);
        IEnumerable<ConfigurationTreeNodeViewModel> CreateRoots();
        Action RootsChanged { get; set; }
        string CreateNewEntityParameter { get; set; }
        List<EntityActionItem> CreateNewEntityActions { get; }
        Action ShowCreateNewEntityActions { get; set; }
        /// <summary>
        /// The check and the action take the same node list, so enablement can be judged on exactly
        /// the selection the action will receive.
        /// </summary>
        bool IsSpecialButtonEnabled(List<EntityTreeNodeViewModel> viewModelList);
        void SpecialButtonAction(List<EntityTreeNodeViewModel> viewModelList);
        string SpecialButtonImage { get; }
        string SpecialButtonToolTip { get; }
        
    }
}
