using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Provides all necessary data for the wait page in the alarm copy wizard
  /// </summary>
  public class AlarmCopyWizardWaitViewModel : DependencyObject
  {
    /// <summary>
    /// DP for the total number of alarms to copy
    /// </summary>
    public static readonly DependencyProperty NumberOfCopiedAlarmsProperty =
        DependencyProperty.Register("NumberOfCopiedAlarms", typeof(int), typeof(AlarmCopyWizardWaitViewModel));

    /// <summary>
    /// DP for the currently copied alarms
    /// </summary>
    public static readonly DependencyProperty ActualNumberOfCopiedAlarmsProperty =
        DependencyProperty.Register("ActualNumberOfCopiedAlarms", typeof(int), typeof(AlarmCopyWizardWaitViewModel));

    /// <summary>
    /// Property group used to load the camera tree
    /// </summary>
    private const int CameraPropertyGroup = 2;

    /// <summary>
    /// Property group used to load the device tree
    /// </summary>
    private const int DevicePropertyGroup = 2;

    private const long ProcessStatusEventType = 9813L;
    private const long UserInputType = 9809L;
    private const long MotionDetectionKeyType = 9808L;
    private const long DigitalInputHighType = 9801L;
    private const long DigitalInputLowType = 9802L;
    private const long MailActionType = 9903L;
    private const long PreAlarmActionType = 9904L;
    private const long SmsActionType = 9905L;
    private const long FtpActionType = 9906L;
    private const long ConfigurationActionType = 9907L;
    private const long CameraImageActionType = 9931L;
    private const long DigitalOutputHighType = 9911L;
    private const long DigitalOutputLowType = 9912L;
    private const long ForwardedServiceType = 791L;
    private const long OtherForwardedServiceType = 762L;

    /// <summary>
    /// Required data for copying alarms
    /// </summary>
    CopyAlarmInfo AlarmsToCopy;

    /// <summary>
    /// View which shows the progress of the alarm copy
    /// </summary>
    public AlarmCopyWizardWaitView View;

    /// <summary>
    /// BG worker, which handles the alarm copy step by step
    /// </summary>
    public BackgroundWorker Worker = new BackgroundWorker();

    /// <summary>
    /// Gets or sets the total number of alarms to copy
    /// </summary>
    public int NumberOfCopiedAlarms
    {
      get { return (int)this.GetValue(NumberOfCopiedAlarmsProperty); }
      set { this.SetValue(NumberOfCopiedAlarmsProperty, value); }
    }

    /// <summary>
    /// Gets or sets the number currently copied alarms
    /// </summary>
    public int ActualNumberOfCopiedAlarms
    {
      get { return (int)this.GetValue(ActualNumberOfCopiedAlarmsProperty); }
      set { this.SetValue(ActualNumberOfCopiedAlarmsProperty, value); }
    }

    /// <summary>
    /// List with informations of alarm copy process
    /// </summary>
    public List<string> ReportMessages = new List<string>();

    /// <summary>
    /// Initializes a new instance of the <see cref="AlarmCopyWizardWaitViewModel"/> class
    /// </summary>
    /// <param name="info">Required information for alarm copy</param>
    public AlarmCopyWizardWaitViewModel(CopyAlarmInfo info)
    {
      this.Worker.ProgressChanged += new ProgressChangedEventHandler(this.WorkerProgressChanged);
      this.Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.WorkerRunWorkerCompleted);
      this.Worker.DoWork += new DoWorkEventHandler(this.WorkerDoWork);
      this.Worker.WorkerReportsProgress = true;
      this.Worker.WorkerSupportsCancellation = true;
      AlarmsToCopy = info;

      // Each target camera gets exactly one copy of the alarm, so the total is the number of
      // cameras.
      this.NumberOfCopiedAlarms = info.AffectedCameras.Count;
      this.ActualNumberOfCopiedAlarms = 0;
      this.CancelCommand = new RelayCommand((object param) => { this.OnCancel(); });
    }

    /// <summary>
    /// Executes work
    /// </summary>
    /// <param name="sender">Object which the work was executed</param>
    /// <param name="e"> Ignored</param>
    private void WorkerDoWork(object sender, DoWorkEventArgs e)
    {
      this.ReportMessages.Clear();
      Error error = Error.OK;

      int progress = 0;
      IEntityAgent currentEntityAgent = InstallationManager.GetInstance().GetInstallation(AlarmsToCopy.AlarmToCopy.InstallationID).EntityAgent;
      foreach (LightweightEntity currentCamera in AlarmsToCopy.AffectedCameras)
      {
        // The camera tree is loaded first because every later step maps the source alarm's
        // triggers and actions onto the children of this camera (ret.ReturnValue). If it fails,
        // the whole job stops, and cameras not yet handled get no alarm and no report line.
        MethodResult<HeavyweightEntity> ret = currentEntityAgent.GetHeavyweightEntitiesAsTree(currentCamera.ID, new List<int>(), CameraPropertyGroup);
        if (ret.Result != Error.OK)
        {
          // Something went wrong while try to get camera
          return;
        }

        // Cancellation is checked once per camera, before its copy begins. A copy already under
        // way always finishes and is stored.
        if (this.Worker.CancellationPending)
        {
          // Escape from work 
          return;
        }

        // Progress is reported before the copy, with a counter that starts at 0. The handler
        // ignores that number and increments ActualNumberOfCopiedAlarms instead, so the bar counts
        // cameras that have been started. Example: with 3 cameras the count reads 1, 2, 3 as each
        // camera begins, not as each one ends.
        this.Worker.ReportProgress(progress);
        progress++;

        Alarm newAlarm = new Alarm();
        // The parent is read from the source alarm because the copy is placed under the same
        // logical parent as the original, not under the target camera.
        LightweightEntity oldParent = currentEntityAgent.GetLightweightEntity(AlarmsToCopy.AlarmToCopy.ID);

        // Copy alarm 
        XmlSerializer serializer = new XmlSerializer(typeof(Alarm));
        // Serializing and deserializing through XmlSerializer gives a deep copy, so clearing and
        // refilling the lists of the new alarm never touches the source alarm. Only members that
        // XmlSerializer writes out are carried over.
        using (MemoryStream memoryStream = new MemoryStream())
        {
          serializer.Serialize(memoryStream, AlarmsToCopy.AlarmToCopy);
          using (MemoryStream memoryCopy = new MemoryStream(memoryStream.ToArray()))
          {
            newAlarm = serializer.Deserialize(memoryCopy) as Alarm;
            memoryCopy.Close();
          }

          memoryStream.Close();
        }

        serializer = null;

        // Assign correct id and name
        newAlarm.ID = currentEntityAgent.NextId;
        // Example: Prefix "Copy" and camera "Gate" give the name "Copy - Gate".
        newAlarm.Name = AlarmsToCopy.Prefix + " - " + ret.ReturnValue.Name;

        // Remove old users
        newAlarm.ProfileIDs.Clear();

        // Add new users
        newAlarm.ProfileIDs.AddRange(AlarmsToCopy.AffectedUsersOrGroups.ConvertAll(p => p.ID));

        // Remove old client actions
        newAlarm.ClientActions.Clear();

        // Add all client actions to new camera, which are used by camera where alarm was copied
        if (AlarmsToCopy.AlarmToCopy.ClientActions.Count > 0)
        {
          // The loop only checks that some client action points at a camera that still exists. The
          // break means one action at most is created, always for the target camera, and it keeps
          // that source action's Mark and Popup.
          foreach (ClientAction currentClientAction in AlarmsToCopy.AlarmToCopy.ClientActions)
          {
            LightweightEntity camera = currentEntityAgent.GetLightweightEntity(currentClientAction.Cam);
            if (camera == null)
            {
              continue;
            }

            ClientAction newClientAction = new ClientAction(ret.ReturnValue.ID, currentClientAction.Mark, currentClientAction.Popup);
            newAlarm.ClientActions.Add(newClientAction);
            break;
          }
        }

        // Remove all client layer actions
        newAlarm.ClientLayerActions.Clear();

        // Add all client layer actions to new camera, which are used by camera where alarm was copied
        if (AlarmsToCopy.AlarmToCopy.ClientLayerActions.Count > 0)
        {
          foreach (ClientLayerAction currentClientLayerAction in AlarmsToCopy.AlarmToCopy.ClientLayerActions)
          {
            // Only entries with a positive CameraID and a negative LayerID are carried over, and
            // only the first one that qualifies, now pointing at the target camera.
            if (currentClientLayerAction.CameraID <= 0)
            {
              continue;
            }

            if (currentClientLayerAction.LayerID >= 0)
            {
              continue;
            }

            LightweightEntity camera = currentEntityAgent.GetLightweightEntity(currentClientLayerAction.CameraID);
            if (camera == null)
            {
              continue;
            }

            ClientLayerAction newClientLayerAction = new ClientLayerAction(currentClientLayerAction.LayerID, ret.ReturnValue.ID, currentClientLayerAction.PopupDisplay, currentClientLayerAction.Fullscreen, currentClientLayerAction.DetailedAlarmView);
            newAlarm.ClientLayerActions.Add(newClientLayerAction);
            break;
          }
        }

        // Complex triggers refer to entities of the source camera, so the copy drops them and uses
        // simple start and end triggers only.
        newAlarm.UseComplexTriggers = false;
        newAlarm.ComplexTriggerInfo = new ComplexTrigger();

        // Remove all email video sources
        newAlarm.EmailVideoSources.Clear();

        // Add new email video source
        if (AlarmsToCopy.AlarmToCopy.EmailVideoSources.Count > 0)
        {
          // When the source has any email video sources, they all collapse into a single entry for
          // the target camera.
          newAlarm.EmailVideoSources.Add(ret.ReturnValue.ID);
        }

        // Remove all start triggers
        newAlarm.StartTriggerIDs.Clear();
        foreach (long trigger in AlarmsToCopy.AlarmToCopy.StartTriggerIDs)
        {
          LightweightEntity currentTrigger = currentEntityAgent.GetLightweightEntity(trigger);
          if (currentTrigger == null)
          {
            continue;
          }

          // Check if it is an process status trigger
          if (currentTrigger.Type == ProcessStatusEventType)
          {
            // Get device where current trigger is assigned to
            MethodResult<HeavyweightEntity> device = currentEntityAgent.GetHeavyweightEntitiesAsTree(currentCamera.PhysicalParentID, new List<int>(), DevicePropertyGroup);
            if (device.Result != Error.OK)
            {
              // Something went wrong while try to get device
              continue;
            }

            // Try to find the correct process status trigger at the current camera
            List<HeavyweightEntity> processStatusTriggers = device.ReturnValue.Children.FindAll(p => p.Type == ProcessStatusEventType);
            if (processStatusTriggers != null && processStatusTriggers.Count > 0)
            {
              // The match is by name containment: every device trigger whose name contains the
              // source trigger's name is added. So one source trigger can yield zero or several
              // IDs, and the count check at the end then reports a difference.
              newAlarm.StartTriggerIDs.AddRange(processStatusTriggers.Where(p => p.Name.Contains(currentTrigger.Name)).ToList().ConvertAll(p => p.ID));
            }
          }

          // Check if it is an user trigger
          if (currentTrigger.Type == UserInputType)
          {
            // Get all user triggers at current camera
            List<HeavyweightEntity> userTriggers = ret.ReturnValue.Children.FindAll(p => p.Type == UserInputType);
            if (userTriggers != null && userTriggers.Count > 0)
            {
              // Every user input trigger on the target camera is added for a single source
              // trigger. If the camera has two, the start trigger count differs and the copy is
              // reported as partial.
              newAlarm.StartTriggerIDs.AddRange(userTriggers.ConvertAll(p => p.ID));
            }
          }

          // Check if it is an motion detection key
          if (currentTrigger.Type == MotionDetectionKeyType)
          {
            // Get motion detection key
            MethodResult<HWMotionDetectionInput> hwMotionDetectionInput = currentEntityAgent.GetHeavyweightEntityByID<HWMotionDetectionInput>(currentTrigger.ID);
            if (hwMotionDetectionInput != null && hwMotionDetectionInput.Result == Error.OK)
            {
              HWMotionDetectionInput inputCurrentTrigger = hwMotionDetectionInput.ReturnValue;

              // Try to find the correct motion detection key at the current camera
              List<HeavyweightEntity> motionTriggers = ret.ReturnValue.Children.FindAll(p => p.Type == MotionDetectionKeyType);
              if (motionTriggers != null && motionTriggers.Count > 0)
              {
                foreach (HeavyweightEntity currentHeavyweight in motionTriggers)
                {
                  HWMotionDetectionInput currentInput = currentHeavyweight as HWMotionDetectionInput;

                  // Is this the correct motion detection key ?
                  if (currentInput != null && currentInput.InputNumber == inputCurrentTrigger.InputNumber)
                  {
                    newAlarm.StartTriggerIDs.Add(currentInput.ID);
                    break;
                  }
                }
              }
            }
          }

          // Check if it is an digital input high
          if (currentTrigger.Type == DigitalInputHighType)
          {
            // Get digital input high
            MethodResult<DigitalInputHigh> digitalHigh = currentEntityAgent.GetHeavyweightEntityByID<DigitalInputHigh>(currentTrigger.ID);
            if (digitalHigh != null && digitalHigh.Result == Error.OK)
            {
              DigitalInputHigh inputCurrentTrigger = digitalHigh.ReturnValue;

              // Get current device
              MethodResult<HeavyweightEntity> device = currentEntityAgent.GetHeavyweightEntitiesAsTree(currentCamera.PhysicalParentID, new List<int>(), DevicePropertyGroup);
              if (device.Result != Error.OK)
              {
                // Something went wrong while try to get device
                continue;
              }

              // Try to find the correct digital input high
              List<HeavyweightEntity> digitalHighTriggers = device.ReturnValue.Children.FindAll(p => p.Type == DigitalInputHighType);
              if (digitalHighTriggers != null && digitalHighTriggers.Count > 0)
              {
                foreach (HeavyweightEntity currentHeavyweight in digitalHighTriggers)
                {
                  DigitalInputHigh currentInput = currentHeavyweight as DigitalInputHigh;

                  // Is this the correct digital input high ?
                  if (currentInput != null && currentInput.InputNumber == inputCurrentTrigger.InputNumber)
                  {
                    newAlarm.StartTriggerIDs.Add(currentInput.ID);
                    break;
                  }
                }
              }
            }
          }

          // Check if it is an digital input low
          if (currentTrigger.Type == DigitalInputLowType)
          {
            // Get digital input low
            MethodResult<DigitalInputLow> digitalLow = currentEntityAgent.GetHeavyweightEntityByID<DigitalInputLow>(currentTrigger.ID);
            if (digitalLow != null && digitalLow.Result == Error.OK)
            {
              DigitalInputLow inputCurrentTrigger = digitalLow.ReturnValue;

              // Get current device
              MethodResult<HeavyweightEntity> device = currentEntityAgent.GetHeavyweightEntitiesAsTree(currentCamera.PhysicalParentID, new List<int>(), DevicePropertyGroup);
              if (device.Result != Error.OK)
              {
                // Something went wrong while try to get device
                continue;
              }

              // Try to find the correct digital input low
              List<HeavyweightEntity> digitalLowList = device.ReturnValue.Children.FindAll(p => p.Type == DigitalInputLowType);
              if (digitalLowList != null && digitalLowList.Count > 0)
              {
                foreach (HeavyweightEntity currentHeavyweight in digitalLowList)
                {
                  DigitalInputLow currentInput = currentHeavyweight as DigitalInputLow;

                  // Is this the correct digital input low ?
                  if (currentInput != null && currentInput.InputNumber == inputCurrentTrigger.InputNumber)
                  {
                    newAlarm.StartTriggerIDs.Add(currentInput.ID);
                    break;
                  }
                }
              }
            }
          }
        }

        // Remove all end trigger
        newAlarm.EndTriggerIDs.Clear();
        // End triggers follow the same mapping as start triggers, except that process status
        // triggers are not carried over. Any of them in the source therefore always show up as a
        // count difference.
        foreach (long trigger in AlarmsToCopy.AlarmToCopy.EndTriggerIDs)
        {
          LightweightEntity currentTrigger = currentEntityAgent.GetLightweightEntity(trigger);
          if (currentTrigger == null)
          {
            continue;
          }

          // Check if it is an user trigger
          if (currentTrigger.Type == UserInputType)
          {
            // Get all user triggers at current camera
            List<HeavyweightEntity> userTriggers = ret.ReturnValue.Children.FindAll(p => p.Type == UserInputType);
            if (userTriggers != null && userTriggers.Count > 0)
            {
              newAlarm.EndTriggerIDs.AddRange(userTriggers.ConvertAll(p => p.ID));
            }
          }

          // Check if it is an motion detection key
          if (currentTrigger.Type == MotionDetectionKeyType)
          {
            // Get motion detection key
            MethodResult<HWMotionDetectionInput> hwMotionDetectionInput = currentEntityAgent.GetHeavyweightEntityByID<HWMotionDetectionInput>(currentTrigger.ID);
            if (hwMotionDetectionInput != null && hwMotionDetectionInput.Result == Error.OK)
            {
              HWMotionDetectionInput inputCurrentTrigger = hwMotionDetectionInput.ReturnValue;

              // Try to find the correct motion detection key at the current camera
              List<HeavyweightEntity> motionTriggers = ret.ReturnValue.Children.FindAll(p => p.Type == MotionDetectionKeyType);
              if (motionTriggers != null && motionTriggers.Count > 0)
              {
                foreach (HeavyweightEntity currentHeavyweight in motionTriggers)
                {
                  HWMotionDetectionInput currentInput = currentHeavyweight as HWMotionDetectionInput;
                  // Is this the correct motion detection key ?
                  if (currentInput != null && currentInput.InputNumber == inputCurrentTrigger.InputNumber)
                  {
                    newAlarm.EndTriggerIDs.Add(currentInput.ID);
                    break;
                  }
                }
              }
            }
          }

          // Check if it is an digital input high
          if (currentTrigger.Type == DigitalInputHighType)
          {
            // Get digital input high
            MethodResult<DigitalInputHigh> digitalHigh = currentEntityAgent.GetHeavyweightEntityByID<DigitalInputHigh>(currentTrigger.ID);
            if (digitalHigh != null && digitalHigh.Result == Error.OK)
            {
              DigitalInputHigh inputCurrentTrigger = digitalHigh.ReturnValue;

              // Get current device
              MethodResult<HeavyweightEntity> device = currentEntityAgent.GetHeavyweightEntitiesAsTree(currentCamera.PhysicalParentID, new List<int>(), DevicePropertyGroup);
              if (device.Result != Error.OK)
              {
                // Something went wrong while try to get device
                continue;
              }

              // Try to find the correct digital input high
              List<HeavyweightEntity> digitalHighTriggers = device.ReturnValue.Children.FindAll(p => p.Type == DigitalInputHighType);
              if (digitalHighTriggers != null && digitalHighTriggers.Count > 0)
              {
                foreach (HeavyweightEntity currentHeavyweight in digitalHighTriggers)
                {
                  DigitalInputHigh currentInput = currentHeavyweight as DigitalInputHigh;
                  // Is this the correct digital input high ?
                  if (currentInput != null && currentInput.InputNumber == inputCurrentTrigger.InputNumber)
                  {
                    newAlarm.EndTriggerIDs.Add(currentInput.ID);
                    break;
                  }
                }
              }
            }
          }

          // Check if it is an digital input low
          if (currentTrigger.Type == DigitalInputLowType)
          {
            // Get digital input low
            MethodResult<DigitalInputLow> digitalLow = currentEntityAgent.GetHeavyweightEntityByID<DigitalInputLow>(currentTrigger.ID);
            if (digitalLow != null && digitalLow.Result == Error.OK)
            {
              DigitalInputLow inputCurrentTrigger = digitalLow.ReturnValue;

              // Get current device
              MethodResult<HeavyweightEntity> device = currentEntityAgent.GetHeavyweightEntitiesAsTree(currentCamera.PhysicalParentID, new List<int>(), DevicePropertyGroup);
              if (device.Result != Error.OK)
              {
                // Something went wrong while try to get device
                continue;
              }

              // Try to find the correct digital input low
              List<HeavyweightEntity> DigitalLowTriggers = device.ReturnValue.Children.FindAll(p => p.Type == DigitalInputLowType);
              if (DigitalLowTriggers != null && DigitalLowTriggers.Count > 0)
              {
                foreach (HeavyweightEntity currentHeavyweight in DigitalLowTriggers)
                {
                  DigitalInputLow currentInput = currentHeavyweight as DigitalInputLow;
                  // Is this the correct digital input low ?
                  if (currentInput != null && currentInput.InputNumber == inputCurrentTrigger.InputNumber)
                  {
                    newAlarm.EndTriggerIDs.Add(currentInput.ID);
                    break;
                  }
                }
              }
            }
          }
        }

        // Remove all start service actions
        newAlarm.StartServiceActions.Clear();

        // Assign correct start actions
        foreach (ServiceAction currentServiceAction in AlarmsToCopy.AlarmToCopy.StartServiceActions)
        {
          LightweightEntity serviceEntity = currentEntityAgent.GetLightweightEntity(currentServiceAction.ServiceID);
          if (serviceEntity == null)
          {
            continue;
          }

          // An action is remapped by its type to the target camera's child of that same type.
          // Where a type is mapped, the first child of that type is used.
          LightweightEntity actionEntity = currentEntityAgent.GetLightweightEntity(currentServiceAction.ActionID);
          if (actionEntity != null)
          {
            // Check if it is an e-mail action
            if (actionEntity.Type == MailActionType)
            {
              List<HeavyweightEntity> mailActions = ret.ReturnValue.Children.FindAll(p => p.Type == MailActionType);
              if (mailActions != null && mailActions.Count > 0)
              {
                newAlarm.StartServiceActions.Add(new ServiceAction(ret.ReturnValue.ID, mailActions[0].ID));
              }
            }

            // Check if it is a pre alarm event
            if (actionEntity.Type == PreAlarmActionType)
            {
              List<HeavyweightEntity> preAlarmActions = ret.ReturnValue.Children.FindAll(p => p.Type == PreAlarmActionType);
              if (preAlarmActions != null && preAlarmActions.Count > 0)
              {
                newAlarm.StartServiceActions.Add(new ServiceAction(ret.ReturnValue.ID, preAlarmActions[0].ID));
              }
            }

            // Check if it is a ftp action
            if (actionEntity.Type == FtpActionType)
            {
              List<HeavyweightEntity> ftpActions = ret.ReturnValue.Children.FindAll(p => p.Type == FtpActionType);
              if (ftpActions != null && ftpActions.Count > 0)
              {
                newAlarm.StartServiceActions.Add(new ServiceAction(ret.ReturnValue.ID, ftpActions[0].ID));
              }
            }

            // Check if it is a configuration action
            if (actionEntity.Type == ConfigurationActionType)
            {
              List<HeavyweightEntity> configurationActions = ret.ReturnValue.Children.FindAll(p => p.Type == ConfigurationActionType);
              if (configurationActions != null && configurationActions.Count > 0)
              {
                newAlarm.StartServiceActions.Add(new ServiceAction(ret.ReturnValue.ID, configurationActions[0].ID));
              }
            }

            // Check if it is an action which uses the camera as video source
            if (actionEntity.Type == CameraImageActionType)
            {
              List<HeavyweightEntity> actionList = ret.ReturnValue.Children.FindAll(p => p.Type == CameraImageActionType);
              if (actionList != null && actionList.Count > 0)
              {
                // Does action already exist ?
                ServiceAction serviceAction = new ServiceAction(ret.ReturnValue.ID, actionList[0].ID);
                // Contains depends on how ServiceAction defines equality. This check keeps several
                // source camera image actions from adding the same target action more than once.
                if (!newAlarm.StartServiceActions.Contains(serviceAction))
                {
                  newAlarm.StartServiceActions.Add(serviceAction);
                }
              }
            }

            // Check if it is an SMS action
            if (actionEntity.Type == SmsActionType)
            {
              List<HeavyweightEntity> smsActions = ret.ReturnValue.Children.FindAll(p => p.Type == SmsActionType);
              if (smsActions != null && smsActions.Count > 0)
              {
                newAlarm.StartServiceActions.Add(new ServiceAction(ret.ReturnValue.ID, smsActions[0].ID));
              }
            }

            // Check if it is a digital output high
            if (actionEntity.Type == DigitalOutputHighType)
            {
              // A device load failure continues the outer loop. That also skips the forwarded
              // service check further down for this action.
              MethodResult<HeavyweightEntity> device = currentEntityAgent.GetHeavyweightEntitiesAsTree(currentCamera.PhysicalParentID, new List<int>(), DevicePropertyGroup);
              if (device.Result != Error.OK)
              {
                // Something went wrong while try to get device
                continue;
              }

              // Find all digital outputs
              List<HeavyweightEntity> digitalHighOutputs = device.ReturnValue.Children.FindAll(p => p.Type == DigitalOutputHighType);
              if (digitalHighOutputs != null && digitalHighOutputs.Count > 0)
              {
                foreach (HeavyweightEntity currentHeavyweight in digitalHighOutputs)
                {
                  DigitalOutputHigh currentOutput = currentHeavyweight as DigitalOutputHigh;
                  if (currentOutput == null)
                  {
                    continue;
                  }

                  // Get output from old camera
                  DigitalOutputHigh oldOutput = currentEntityAgent.GetHeavyweightEntityByID<DigitalOutputHigh>(currentServiceAction.ActionID).ReturnValue;

                  // Does output number from current and old camera match
                  if (currentOutput.OutputNumber == oldOutput.OutputNumber)
                  {
                    newAlarm.StartServiceActions.Add(new ServiceAction(ret.ReturnValue.GetHeavyweightParent<VideoServerEntity>().ReturnValue.ID, currentOutput.ID));
                    break;
                  }
                }
              }
            }

            // Check if it is a digital output low
            if (actionEntity.Type == DigitalOutputLowType)
            {
              MethodResult<HeavyweightEntity> device = currentEntityAgent.GetHeavyweightEntitiesAsTree(currentCamera.PhysicalParentID, new List<int>(), DevicePropertyGroup);
              if (device.Result != Error.OK)
              {
                // Something went wrong while try to get device
                continue;
              }

              List<HeavyweightEntity> digitalLowOutputs = device.ReturnValue.Children.FindAll(p => p.Type == DigitalOutputLowType);
              if (digitalLowOutputs != null && digitalLowOutputs.Count > 0)
              {
                // Find all digital outputs
                foreach (HeavyweightEntity currentHeavyweight in digitalLowOutputs)
                {
                  DigitalOutputLow currentOutput = currentHeavyweight as DigitalOutputLow;
                  if (currentOutput == null)
                  {
                    continue;
                  }

                  // Get output from old camera
                  DigitalOutputLow oldOutput = currentEntityAgent.GetHeavyweightEntityByID<DigitalOutputLow>(currentServiceAction.ActionID).ReturnValue;

                  // Does output number from current and old camera match
                  if (currentOutput.OutputNumber == oldOutput.OutputNumber)
                  {
                    newAlarm.StartServiceActions.Add(new ServiceAction(ret.ReturnValue.GetHeavyweightParent<VideoServerEntity>().ReturnValue.ID, currentOutput.ID));
                    break;
                  }
                }
              }
            }
          }

          // Actions of these services are taken over unchanged
          if (serviceEntity.Type == ForwardedServiceType)
          {
            newAlarm.StartServiceActions.Add(currentServiceAction);
          }

          if (serviceEntity.Type == OtherForwardedServiceType)
          {
            newAlarm.StartServiceActions.Add(currentServiceAction);
          }
        }

        // Remove all end service actions
        newAlarm.EndServiceActions.Clear();

        // Assign correct end actions
        foreach (ServiceAction currentServiceAction in AlarmsToCopy.AlarmToCopy.EndServiceActions)
        {
          LightweightEntity serviceEntity = currentEntityAgent.GetLightweightEntity(currentServiceAction.ServiceID);
          if (serviceEntity == null)
          {
            continue;
          }

          LightweightEntity actionEntity = currentEntityAgent.GetLightweightEntity(currentServiceAction.ActionID);
          if (actionEntity != null)
          {
            // Check if it is an e-mail action
            if (actionEntity.Type == MailActionType)
            {
              List<HeavyweightEntity> mailActions = ret.ReturnValue.Children.FindAll(p => p.Type == MailActionType);
              if (mailActions != null && mailActions.Count > 0)
              {
                newAlarm.EndServiceActions.Add(new ServiceAction(ret.ReturnValue.ID, mailActions[0].ID));
              }
            }

            // Check if it is a pre alarm event
            if (actionEntity.Type == PreAlarmActionType)
            {
              List<HeavyweightEntity> preAlarmActions = ret.ReturnValue.Children.FindAll(p => p.Type == PreAlarmActionType);
              if (preAlarmActions != null && preAlarmActions.Count > 0)
              {
                newAlarm.EndServiceActions.Add(new ServiceAction(ret.ReturnValue.ID, preAlarmActions[0].ID));
              }
            }

            // Check if it is an action which uses the camera as video source
            if (actionEntity.Type == CameraImageActionType)
            {
              List<HeavyweightEntity> actionList = ret.ReturnValue.Children.FindAll(p => p.Type == CameraImageActionType);
              if (actionList != null && actionList.Count > 0)
              {
                // Does action already exist ?
                ServiceAction serviceAction = new ServiceAction(ret.ReturnValue.ID, actionList[0].ID);
                if (!newAlarm.EndServiceActions.Contains(serviceAction))
                {
                  newAlarm.EndServiceActions.Add(serviceAction);
                }
              }
            }

            // Check if it is a digital output high
            if (actionEntity.Type == DigitalOutputHighType)
            {
              MethodResult<HeavyweightEntity> device = currentEntityAgent.GetHeavyweightEntitiesAsTree(currentCamera.PhysicalParentID, new List<int>(), DevicePropertyGroup);
              if (device.Result != Error.OK)
              {
                // Something went wrong while try to get device
                continue;
              }

              // Find all digital outputs
              List<HeavyweightEntity> digitalHighOutputs = device.ReturnValue.Children.FindAll(p => p.Type == DigitalOutputHighType);
              if (digitalHighOutputs != null && digitalHighOutputs.Count > 0)
              {
                foreach (HeavyweightEntity currentHeavyweight in digitalHighOutputs)
                {
                  DigitalOutputHigh currentOutput = currentHeavyweight as DigitalOutputHigh;
                  if (currentOutput == null)
                  {
                    continue;
                  }

                  // Get output from old camera
                  DigitalOutputHigh oldOutput = currentEntityAgent.GetHeavyweightEntityByID<DigitalOutputHigh>(currentServiceAction.ActionID).ReturnValue;

                  // Does output number from current and old camera match
                  if (currentOutput.OutputNumber == oldOutput.OutputNumber)
                  {
                    // As for the start actions, end digital output actions use the camera's video
                    // server parent as the ServiceID.
                    newAlarm.EndServiceActions.Add(new ServiceAction(ret.ReturnValue.GetHeavyweightParent<VideoServerEntity>().ReturnValue.ID, currentOutput.ID));
                    break;
                  }
                }
              }
            }

            // Check if it is a digital output low
            if (actionEntity.Type == DigitalOutputLowType)
            {
              MethodResult<HeavyweightEntity> device = currentEntityAgent.GetHeavyweightEntitiesAsTree(currentCamera.PhysicalParentID, new List<int>(), DevicePropertyGroup);
              if (device.Result != Error.OK)
              {
                // Something went wrong while try to get device
                continue;
              }

              List<HeavyweightEntity> digitalLowOutputs = device.ReturnValue.Children.FindAll(p => p.Type == DigitalOutputLowType);
              if (digitalLowOutputs != null && digitalLowOutputs.Count > 0)
              {
                // Here each output is loaded again by ID rather than cast, which the high branch
                // does not do.
                foreach (HeavyweightEntity device2 in digitalLowOutputs)
                {
                  MethodResult<DigitalOutputLow> currentOutput = currentEntityAgent.GetHeavyweightEntityByID<DigitalOutputLow>(device2.ID);
                  if (currentOutput != null)
                  {
                    DigitalOutputLow currentOutputDevice = currentOutput.ReturnValue;
                    if (currentOutputDevice != null)
                    {
                      // Get output from old camera
                      DigitalOutputLow oldOutput = currentEntityAgent.GetHeavyweightEntityByID<DigitalOutputLow>(currentServiceAction.ActionID).ReturnValue;

                      // Does output number from current and old camera match
                      if (currentOutputDevice.OutputNumber == oldOutput.OutputNumber)
                      {
                        newAlarm.EndServiceActions.Add(new ServiceAction(ret.ReturnValue.GetHeavyweightParent<VideoServerEntity>().ReturnValue.ID, currentOutputDevice.ID));
                        break;
                      }
                    }
                  }
                }
              }
            }
          }

          // Actions of these services are taken over unchanged
          if (serviceEntity.Type == ForwardedServiceType)
          {
            newAlarm.EndServiceActions.Add(currentServiceAction);
          }

          if (serviceEntity.Type == OtherForwardedServiceType)
          {
            newAlarm.EndServiceActions.Add(currentServiceAction);
          }
        }

        // Add new alarm to current camera
        error = currentEntityAgent.AddEntityWithoutPhysicalParent(newAlarm, oldParent.LogicalParentID, -1);
        if (error != Error.OK)
        {
          // Something went wrong while creating alarm
          List<string> report = new List<string>();
          report.Add(string.Format("{0}: ", newAlarm.Name));
          report.Add(string.Format("   - {0}", error.ToString()));
          this.ReportMessages.AddRange(report);
          return;
        }

        // Check if everything was copied
        List<string> localProtocol = new List<string>();
        localProtocol.Add(string.Format("{0}: ", newAlarm.Name));

        // The lists are compared by count only. Extra mappings can hide missing ones: two user
        // triggers for one lost digital input give equal counts.
        if (AlarmsToCopy.AlarmToCopy.StartTriggerIDs.Count != newAlarm.StartTriggerIDs.Count)
        {
          localProtocol.Add(string.Format("   - {0}", Resource1.AlarmWizardDifferentStartTriggers));
        }

        if (AlarmsToCopy.AlarmToCopy.EndTriggerIDs.Count != newAlarm.EndTriggerIDs.Count)
        {
          localProtocol.Add(string.Format("   - {0}", Resource1.AlarmWizardDifferentEndTriggers));
        }

        if (AlarmsToCopy.AlarmToCopy.StartServiceActions.Count != newAlarm.StartServiceActions.Count)
        {
          localProtocol.Add(string.Format("   - {0}", Resource1.AlarmWizardDifferentStartServiceTriggers));
        }

        if (AlarmsToCopy.AlarmToCopy.EndServiceActions.Count != newAlarm.EndServiceActions.Count)
        {
          localProtocol.Add(string.Format("   - {0}", Resource1.AlarmWizardDifferentEndServiceTriggers));
        }

        // The first entry is always the name line, so a count above 1 means at least one
        // difference was found. Alarms that were copied in full add nothing to the report.
        if (localProtocol.Count > 1)
        {
          localProtocol.Add(" ");
          this.ReportMessages.AddRange(localProtocol);
        }
      }
    }

    /// <summary>
    /// Work is done
    /// </summary>
    /// <param name="sender">Object which reports work is done</param>
    /// <param name="e">Ignored</param>
    private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // RunWorkerCompleted and ProgressChanged run on the thread that started the worker, which
      // need not be the dispatcher thread. Dependency properties and the view may only be touched
      // on the dispatcher thread, so the call is marshalled there.
      if (!this.CheckAccess())
      {
        // The dispatcher thread owns this UI object. 
        // Must use the dispatcher thread to invoke the update method.
        this.Dispatcher.Invoke(new Action(() =>
        {
          this.WorkerRunWorkerCompleted(sender, e);
        }));
        return;
      }

      if (View != null)
      {
        // The view is closed on every outcome, whether the copy finished, failed or was cancelled.
        // ReportMessages stays filled so it can be read afterwards.
        View.Close();
      }
    }

    /// <summary>
    /// Part of work was done
    /// </summary>
    /// <param name="sender">Object which reports work is done</param>
    /// <param name="e">Ignored</param>
    private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      if (!this.CheckAccess())
      {
        // The dispatcher thread owns this UI object. 
        // Must use the dispatcher thread to invoke the update method.
        this.Dispatcher.Invoke(new Action(() =>
        {
          this.WorkerProgressChanged(sender, e);
        }));
        return;
      }

      // The count goes up by one for each report, whatever percentage was passed in.
      this.ActualNumberOfCopiedAlarms++;
    }

    #region Commands

    /// <summary>
    /// Gets the command that cancels the alarm copy action
    /// </summary>
    public ICommand CancelCommand { get; private set; }

    /// <summary>
    /// Cancels the alarm copy action
    /// </summary>
    public virtual void OnCancel()
    {
      // This only sets CancellationPending. WorkerDoWork checks it once per camera, before that
      // camera's copy, so the camera being processed still completes.
      this.Worker.CancelAsync();
    }
    #endregion
  }
}
