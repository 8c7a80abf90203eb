/*
 * Shows where the service for a host entity runs and lets the user delete that entity. When
 * UpdateViewModel runs with ShouldLocate set, BeginLocateService calls EntityAgent.LocateService
 * on a worker task. LocateServiceCallback then returns to the UI thread, writes "host:port" into
 * HostInfo, stores the outcome in LocalizeErrorCode and refreshes the Delete command, whose
 * enabled state CanExecuteDelete reads from that code. ExecuteDelete follows the same pattern: it
 * asks for confirmation, runs DeleteEntity on a task and reports the result in DeleteCallback.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.DataAccess;

namespace SolneDor.ConfigurationUI
{
  public class HostInfoConfigPageViewModel : ConfigPageViewModel
  {
    public static readonly DependencyProperty HostInfoProperty =
      DependencyProperty.Register(
        "HostInfo",
        typeof(string),
        typeof(HostInfoConfigPageViewModel)
      );

    public string HostInfo
    {
      get { return (string)GetValue(HostInfoProperty); }
      set { SetValue(HostInfoProperty, value); }
    }

    public ICommand DeleteCommand { get; private set; }

    public string HostInfoDisplayText { get; private set; }

    public string DeleteDisplayText { get; private set; }

    /// <summary>
    /// Defaults to the page's lightweight entity, and both the locate call and the delete call use
    /// this ID.
    /// </summary>
    protected virtual long HostEntityID => LayerLightweightEntity.ID;

    protected virtual string HostEntityName => LayerLightweightEntity.LocalizedName;

    protected virtual ErrorCode LocalizeErrorCode { get; set; }

    /// <summary>
    /// The constructor sets this to true, and a subclass can clear it so that UpdateViewModel skips
    /// the locate call.
    /// </summary>
    protected bool ShouldLocate { get; set; }

    public HostInfoConfigPageViewModel()
    {
      ShouldLocate = true;
      // Until a locate call finishes, whether Delete is enabled depends on this starting value.
      LocalizeErrorCode = ErrorCode.Unknown;

      DeleteCommand = new RelayCommand(ExecuteDelete, CanExecuteDelete);

      HostInfo = TextResources.Resource1.Unknown;
      HostInfoDisplayText = TextResources.Resource1.Configuration_DeviceManagement_Server;
      DeleteDisplayText = TextResources.Resource1.ConfigurationDeleteDevice;
    }

    public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
    {
      base.UpdateViewModel(entityAgent, ignoreModified);

      if (ShouldLocate) {
        BeginLocateService();
      }
    }

    /// <summary>
    /// This page writes nothing back to the entity.
    /// </summary>
    public override void UpdateEntity(IEntityAgent entityAgent)
    {
    }

    protected void BeginLocateService()
    {
      var task =
        new Task<MethodResult<LocateServiceResult>>(
          () => EntityAgent.LocateService(HostEntityID)
        );

      // The continuation may run off the UI thread, so the callback dispatches itself back before
      // it touches any property.
      task.ContinueWith(LocateServiceCallback);
      task.Start();            
    }

    protected virtual void LocateServiceCallback(Task<MethodResult<LocateServiceResult>> task)
    {
      // The callback re-enters itself through Dispatcher.Invoke, so every write below happens on
      // the UI thread.
      if (!Dispatcher.CheckAccess()) {
        Dispatcher.Invoke(new Action<Task<MethodResult<LocateServiceResult>>>(LocateServiceCallback), task);
        return;
      }

      IgnoreModified = true;

      // A faulted task (the locate call threw) counts as a failed locate, like a thrown delete
      // below, so Delete is enabled.
      LocalizeErrorCode = task.Exception == null ? task.Result.Result.Code : ErrorCode.InvalidOperation;

      // task.Result is read only when the task did not fault, because reading it on a faulted task
      // would throw.
      if (task.Exception == null) { 
        if (task.Result.Result == Error.OK) {
          // For example, host "srv" and port 8080 give "srv:8080"; on any result other than OK,
          // HostInfo keeps its previous text.
          HostInfo = string.Format("{0}:{1}", task.Result.ReturnValue.ServiceHost, task.Result.ReturnValue.ServicePort);
        }

        AfterLocateService(task.Result);
      }

      RaiseDeleteCommandCanExecuteChanged();

      IgnoreModified = false;
    }

    protected virtual void AfterLocateService(MethodResult<LocateServiceResult> result)
    {
    }

    protected void RaiseDeleteCommandCanExecuteChanged()
    {
      var relayCommand = DeleteCommand as RelayCommand;

      if (relayCommand != null) {
        relayCommand.FireCanExecuteChanged();
      }
    }

    protected virtual void ExecuteDelete(object obj)
    {
      var result = 
        VmsDialogs.ShowQuestion(
          string.Format(
            TextResources.Resource1.WarningDeleteEntityMsg, 
            HostEntityName
          ), 
          string.Empty,
          false
        );

      // Only an explicit Yes goes ahead, and DeleteCallback resets the wait cursor set here on
      // both of its paths.
      if (result == VmsDialogResult.Yes) { 
        DelegateUtils.SetWaitCursor();

        var task =
          new Task<Error>(
            () => EntityAgent.DeleteEntity(HostEntityID)
          );

        task.ContinueWith(DeleteCallback);
        task.Start();
      }
    }

    protected virtual void DeleteCallback(Task<Error> task)
    {
      if (!Dispatcher.CheckAccess()) {
        Dispatcher.Invoke(new Action<Task<Error>>(DeleteCallback), task);
        return;
      }

      DelegateUtils.ResetWaitCursor();

      // A delete that threw is shown as a generic InvalidOperation error, while a successful
      // delete shows nothing.
      if (task.Exception != null) {
        ShowError(new Error(ErrorCode.InvalidOperation));
        return;
      }

      if (task.Result != Error.OK) {
        ShowError(
          TextResources.Resource1.DeleteEntityError, 
          task.Result, 
          string.Empty
        );

      }
    }

    protected virtual bool CanExecuteDelete(object obj)
    {
      // The literal 0 converts to the enum's zero-valued member, so Delete is enabled whenever the
      // stored code is any other value.
      return LocalizeErrorCode != 0;
    }
  }
}
