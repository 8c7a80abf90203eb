/*
 * Provides the configuration layer for a SiPass device. It builds the general, event group and
 * door pages, and Init starts a background connection using the device's stored user and password.
 * When the connection succeeds, the callback on the UI thread adds and fills the trigger page and
 * records the connected state; a dialog reports success or failure. Saving runs the base save
 * first. Then, only if connected, it reconciles the device's trigger children with the trigger
 * page by ID through deletes, adds and updates. Closing the layer disconnects the tree.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using TextResources = SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
  class SiPassConfigLayerViewModel : ConfigLayerViewModel
  {
    private static ILogger    Log = LoggerFactory.GetLogger(typeof(SiPassConfigLayerViewModel));

    private SiPassGeneralConfigPageViewModel    _generalConfigPage;
    private SiPassEventGroupsConfigPageViewModel _eventGroupsConfigPage;
    private SiPassTriggerConfigPageViewModel _triggerConfigPage;
    private SiPassDoorsConfigPageViewModel _doorsConfigPage;
    internal SiPassTree            SiPassTree;
    private bool              _isConnected;

    public SiPassConfigLayerViewModel() : base(null)
    {
      IsVerticalScrollableDisabledForLayer = true;
      IsResizeable = ScrollBarVisibility.Disabled;
      SiPassTree = new SiPassTree();
    }

    protected override void CreateConfigPages()
    {
      ConfigModeType = TextResources.Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

      _generalConfigPage = new SiPassGeneralConfigPageViewModel();
      AddConfigPage(_generalConfigPage);

      _eventGroupsConfigPage = new SiPassEventGroupsConfigPageViewModel();
      AddConfigPage(_eventGroupsConfigPage);

      // The trigger page is built here but added only in ConnectCallback after a successful
      // connection; it is given the event groups page.
      _triggerConfigPage = new SiPassTriggerConfigPageViewModel(_eventGroupsConfigPage);

      // The cast uses as, so the doors page receives null when the entity property is not a
      // SiPassDevice.
      _doorsConfigPage = new SiPassDoorsConfigPageViewModel(HeavyweightEntityProperty as SiPassDevice);
      AddConfigPage(_doorsConfigPage);

      IsVerticalScrollableDisabledForLayer = true;
      IsResizeable = ScrollBarVisibility.Disabled;
    }

    protected override Tuple<RightType, RightType, RightType> GetRightTypes()
    {
      return new Tuple<RightType, RightType, RightType>(RightType.IO_CHANGE, RightType.IO_EDIT, RightType.GENERIC);
    }

    public override Error Init(LightweightEntity entity)
    {
      var error = base.Init(entity);
      if (error != Error.OK) return error;

      // The hard cast throws if the entity is not a SiPassDevice; Init returns before the
      // connection finishes, and the outcome arrives through ConnectCallback.
      var it = (SiPassDevice)Entity;
      ConnectAsync(it.User, it.Pass);
      return error;
    }

    // Might be a long running operation, so we don't block the entire UI
    // for connecting to the SIPass service.
    internal void ConnectAsync(string user, string pass)
    {
      DelegateUtils.SetWaitCursor();

      // The continuation runs on a pool thread, which is why ConnectCallback and
      // ShowConnectedMessage marshal to the dispatcher.
      var task = new Task<bool>(() => Connect(user, pass));
      task.ContinueWith(ConnectCallback);
      task.Start();
    }

    private void ConnectCallback(Task<bool> task)
    {
      // The callback re-invokes itself synchronously on the UI thread before it touches the
      // cursor, the pages or dialogs.
      if (!Application.Current.Dispatcher.CheckAccess())
      {
        Application.Current.Dispatcher.Invoke(new Action<Task<bool>>(ConnectCallback), task);
        return;
      }

      DelegateUtils.ResetWaitCursor();

      // A faulted task is only logged by exception type name: _isConnected is not updated, no
      // dialog appears, and Result is never read, since reading it would rethrow.
      if (task.Exception != null)
      {
        Log.Info(nameof(ConnectCallback), "Cannot connect to SiPass: " + task.Exception.GetType().Name);
        return;
      }

      // Because the trigger page is added only on success, a failed connection leaves no trigger
      // page, and SaveConfiguration skips trigger reconciliation while _isConnected is false.
      if (task.Result)
      {
        AddConfigPage(_triggerConfigPage);
        _triggerConfigPage.UpdateViewModel(EntityAgent, false);
        _triggerConfigPage.UpdateTriggers();
      }

      _isConnected = task.Result;
      ShowConnectedMessage(task.Result);
    }

    private void ShowConnectedMessage(bool isConnected)
    {
      // When called from another thread, the message is shown via a synchronous dispatcher call.
      if (!Application.Current.Dispatcher.CheckAccess())
      {
        Application.Current.Dispatcher.Invoke(new Action<bool>(ShowConnectedMessage), isConnected);
        return;
      }

      if (isConnected)
        VmsDialogs.ShowInfo(TextResources.Resource1.SiPass_Connected, string.Empty);
      else
        VmsDialogs.ShowInfo(TextResources.Resource1.SiPass_ConnectionError, string.Empty);
    }

    private bool Connect(string user, string pass)
    {
      return SiPassTree.Connect(user, pass);
    }

    protected override Error SaveConfiguration()
    {
      // When called off the UI thread, the whole save reruns on the dispatcher thread and its
      // Error is returned unchanged.
      if (Application.Current.Dispatcher != null && !Application.Current.Dispatcher.CheckAccess())
        return Application.Current.Dispatcher.Invoke(() => SaveConfiguration());

      var error = base.SaveConfiguration();
      if (error != Error.OK) return error;

      // Trigger reconciliation happens only after a successful connection; otherwise the base save
      // alone is done.
      if (_isConnected)
      {
        var device = (SiPassDevice)HeavyweightEntityProperty;
        var existingTriggers = device.Children.FindAll(e => e is SiPassTrigger).ConvertAll(e => (SiPassTrigger)e);
        // Existing and configured triggers are matched only by ID. For example, existing IDs {1,2}
        // and configured {2,3} delete 1, add 3, and update 2 if the two versions are not Equal.
        var configuredTriggers = new List<SiPassTriggerViewModel>(_triggerConfigPage.Triggers).ConvertAll(t => t.ToTrigger());

        foreach (var trigger in FindTriggersToDelete(existingTriggers, configuredTriggers))
          EntityAgent.DeleteEntity(trigger.ID);

        foreach (var trigger in FindTriggersToAdd(existingTriggers, configuredTriggers))
        {
          EntityAgent.AddEntity(trigger, HeavyweightEntityProperty.ID);
          device.AddChild(trigger);
        }

        // Each updated trigger replaces its old child object: the existing one with the same ID is
        // removed and the configured one added.
        foreach (var trigger in FindTriggersToUpdate(existingTriggers, configuredTriggers))
        {
          EntityAgent.SetEntity(trigger);
          device.Children.Remove(existingTriggers.Find(t => t.ID == trigger.ID));
          device.AddChild(trigger);
        }
      }

      return Error.OK;
    }

    /// <summary>
    /// This lazily yields existing triggers whose ID is absent from the configured list, scanning
    /// that list once per existing trigger.
    /// </summary>
    private IEnumerable<SiPassTrigger> FindTriggersToDelete(List<SiPassTrigger> exisitingTriggers, List<SiPassTrigger> configuredTriggers)
    {
      foreach (var trigger in exisitingTriggers)
      {
        if (configuredTriggers.FindIndex(t => t.ID == trigger.ID) < 0)
          yield return trigger;
      }
    }

    /// <summary>
    /// This yields configured triggers whose ID is not among the existing children, which makes
    /// them new entities.
    /// </summary>
    private IEnumerable<SiPassTrigger> FindTriggersToAdd(List<SiPassTrigger> exisitingTriggers, List<SiPassTrigger> configuredTriggers)
    {
      foreach (var trigger in configuredTriggers)
      {
        if (exisitingTriggers.FindIndex(t => t.ID == trigger.ID) < 0)
          yield return trigger;
      }
    }

    /// <summary>
    /// This yields the configured version for IDs present in both lists where Equals reports a
    /// difference, so unchanged triggers are not written.
    /// </summary>
    private IEnumerable<SiPassTrigger> FindTriggersToUpdate(List<SiPassTrigger> exisitingTriggers, List<SiPassTrigger> configuredTriggers)
    {
      foreach (var exisitingTrigger in exisitingTriggers)
      {
        var trigger = configuredTriggers.Find(t => t.ID == exisitingTrigger.ID);
        if (trigger != null &&
            !exisitingTrigger.Equals(trigger))
          yield return trigger;
      }
    }

    protected override void CloseLayer()
    {
      base.CloseLayer();
      // The SiPass connection is closed after the base layer has been closed.
      SiPassTree.Disconnect();
    }
  }
}
