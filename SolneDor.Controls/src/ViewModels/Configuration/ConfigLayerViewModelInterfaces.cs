/*
 * Two linked contracts for the configuration screen: a layer that owns a list and tree of pages,
 * and the pages themselves. Each page points back to its layer through ConfigLayerViewModel. The
 * layer supplies shared field validators and dialog delegates for errors, info, questions and
 * input. A page is initialised from an entity agent and validated with or without one. It moves
 * data between view model, GUI and entity, and is told when it is shown, hidden or about to be
 * saved. The layer adds, removes and selects pages, tracks a modified flag and raises Closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using JetBrains.Annotations;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.Controls.ViewModels.TreeViews;

using Binding = System.Windows.Data.Binding;
using Orientation = System.Windows.Controls.Orientation;

using SolneDor.Media;
using SolneDor.Media.Adapter;

namespace SolneDor.Controls.ViewModels.Configuration
{
    public interface IConfigPageViewModel : IDisposable, INotifyPropertyChanged
    {
        string PageCaption { get; }
        IConfigLayerViewModel ConfigLayerViewModel { get; set; }
        /// <summary>
        /// Set-only, so a page cannot be asked for its current edit state through this interface.
        /// </summary>
        bool IsEditEnabled { set; }

        void BeforeSave();
        /// <summary>
        /// Returns a Task yet fills error through an out parameter; C# forbids out parameters on
        /// async methods, so an implementation must assign error before it hands back the task, not
        /// after an await.
        /// </summary>
        Task Init(IEntityAgent entityAgent, out Error error);
        DataValidResult DataValid(IEntityAgent entityAgent);
        DataValidResult DataValid();
        void PageShow();
        void PageHide();
        List<DataValidResult> DataReasonable();
        void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified);
        void UpdateGUI();
        void UpdateEntity(IEntityAgent entityAgent);
        ScrollBarVisibility IsResizeable { get; }
        ScrollBarVisibility IsVerticalScrollable { get; }
    }

    public interface IConfigLayerViewModel
    {
        long ID { get; }
        Guid InstallationID { get; }
        LightweightEntity LightweightEntity { get; }
        HeavyweightEntity HeavyweightEntity { get; }
        bool IsModified { get; set; }
        List<IConfigPageViewModel> ConfigPages { get; }
        ConfigLayerNodeEntry ConfigPagesTreeRoot { get; }

        DataValidResult TextFieldValid(string text, string fieldName);
        DataValidResult NameValid(string name);
        DataValidResult PortValid(string text, string fieldName, bool preventZero);

        void CallShowErrorDelegate(Error err);
        void CallShowErrorDelegate(string msg, Error err, string desc);
        void CallShowInfoDelegate(string msg, string desc);
        VmsDialogResult CallShowQuestionDelegate(string msg, string desc, bool cancelOption);
        InputResult CallGetInputDelegate(string msg1, string msg2, string def);

        void AddConfigPageAndSelect(IConfigPageViewModel configPageVm);
        void RemoveConfigPage(IConfigPageViewModel configPageVm);
        void SelectConfigPage(IConfigPageViewModel configPageVm);

        event Action<IConfigLayerViewModel> Closed;

        /// <summary>
        /// Set-only: the layer receives the view for the selected page but does not expose it back.
        /// </summary>
        UserControl SelectedConfigPage { set; }
    }
}
