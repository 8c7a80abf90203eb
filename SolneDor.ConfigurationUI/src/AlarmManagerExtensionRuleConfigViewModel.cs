/*
 * Backs the configuration page for one complex alarm rule, which is built from a scenario canvas
 * and holds the rule's name, enabled flag, selected alarm and reset settings. The constructor
 * loads the installation's alarm entities, creates the settings and drop view models, and wires
 * the delete and export commands. Saving validates the canvas and turns it into counting
 * templates. It then replaces the rows stored under RuleNameOnDataBase. Export and delete instead
 * change COUNTING_TEMPLATES rows through SQL text. Each path announces a TemplateDataChanged
 * message through the installation found by the id set in the constructor.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using SolneDor.Base;
using System.Linq;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Counting;
using SolneDor.Controls.ViewModels.Counting.DialogViewModel;
using SolneDor.TextResources;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
  public class AlarmManagerExtensionRuleConfigViewModel : SolneDor.Controls.ViewModels.Configuration.ConfigPageViewModel
  {

    #region fields

    /// <summary>
    /// installation id
    /// </summary>
    private Guid InstallationId;

    /// <summary>
    /// Name of rule in database
    /// </summary>
    public string RuleNameOnDataBase = null;

    /// <summary>
    /// Backing store for RuleName. Its default is the empty string, which CheckSetting treats as a
    /// missing name and refuses to save.
    /// </summary>
    public static readonly System.Windows.DependencyProperty RuleNameProperty = System.Windows.DependencyProperty.Register(
      "RuleName", typeof(string), typeof(AlarmManagerExtensionRuleConfigViewModel), new System.Windows.UIPropertyMetadata(string.Empty));

    public static readonly System.Windows.DependencyProperty IsRuleEnabledProperty = System.Windows.DependencyProperty.Register(
      "IsRuleEnabled", typeof(bool), typeof(AlarmManagerExtensionRuleConfigViewModel), new System.Windows.UIPropertyMetadata(false));

    /// <summary>
    /// Backing store for SelectedAlarm. It starts as null, and saving is refused until an alarm is
    /// picked.
    /// </summary>
    public static readonly System.Windows.DependencyProperty SelectedAlarmProperty = System.Windows.DependencyProperty.Register(
      "SelectedAlarm", typeof(LightweightEntity), typeof(AlarmManagerExtensionRuleConfigViewModel), new System.Windows.UIPropertyMetadata(null));

    private SettingsExtendedAlarmManagerViewModel _settings;

    private ComplexScenarioDropViewModel _dropViewModel;

    private ObservableCollection<LightweightEntity> _alarmList;

    private ICommand _deleteRuleCommand;

    private ICommand _exportRuleCommand;

    #endregion




    #region public properties
    /// <summary>
    /// Name of the rule inside complex alarm scenario
    /// </summary>
    public string RuleName
    {
      get { return (string)GetValue(RuleNameProperty); }
      set
      {
        // The ordinal comparison skips both SetValue and the notification when the text is
        // identical. For example, "Rule" to "Rule" is ignored, but "rule" to "Rule" is still a
        // change.
        if (string.Equals(RuleName, value, StringComparison.Ordinal))
        {
          return;
        }

        SetValue(RuleNameProperty, value);
        this.OnPropertyChanged("RuleName");
      }
    }

    /// <summary>
    /// Returns the Entity Agent to use for this installation
    /// </summary>
    public IEntityAgent EntAgent
    {
      get
      {
        // Each read goes through the installation manager singleton, so the agent always belongs
        // to whatever installation is currently registered for the id.
        return InstallationManager.GetInstance().GetInstallation(this.InstallationId).EntityAgent;
      }
    }

    public bool IsRuleEnabled
    {
      get { return (bool)GetValue(IsRuleEnabledProperty); }
      set
      {
        if (IsRuleEnabled == value)
        {
          return;
        }

        SetValue(IsRuleEnabledProperty, value);
        this.OnPropertyChanged("IsRuleEnabled");
      }
    }

    public LightweightEntity SelectedAlarm
    {
      get { return (LightweightEntity)GetValue(SelectedAlarmProperty); }
      set
      {
        // Uses object.Equals, so a new entity that LightweightEntity's Equals treats as equal
        // raises no notification.
        if (object.Equals(this.SelectedAlarm, value))
        {
          return;
        }

        SetValue(SelectedAlarmProperty, value);
        this.OnPropertyChanged("SelectedAlarm");
      }
    }
    #region viewmodels

    /// <summary>
    /// Alarmmanager settings panel
    /// </summary>
    public SettingsExtendedAlarmManagerViewModel Settings
    {
      get { return this._settings; }

      protected set
      {
        if (object.Equals(this._settings, value))
        {
          return;
        }

        this._settings = value;
        this.OnPropertyChanged("Settings");
      }
    }

    /// <summary>
    /// Drop viewmodel
    /// </summary>
    public ComplexScenarioDropViewModel DropViewModel
    {
      get { return this._dropViewModel; }

      protected set
      {
        if (object.Equals(this._dropViewModel, value))
        {
          return;
        }

        this._dropViewModel = value;
        this.OnPropertyChanged("DropViewModel");
      }
    }
    #endregion viewmodels

    public IRecognitionAgent RecAgent
    {
      get
      {
        return InstallationManager.GetInstance().GetInstallation(this.InstallationId).RecognitionAgent;
      }
    }

    /// <summary>
    /// All alarms which are defined in the system
    /// </summary>
    public ObservableCollection<LightweightEntity> AlarmList
    {
      get { return this._alarmList; }

      protected set
      {
        if (object.Equals(this._alarmList, value))
        {
          return;
        }

        this._alarmList = value;
        this.OnPropertyChanged("AlarmList");
      }
    }


    /// <summary>
    /// Delete a the Complex Rule
    /// </summary>
    public ICommand DeleteRuleCommand
    {
      get { return this._deleteRuleCommand; }

      protected set
      {
        if (object.Equals(this._deleteRuleCommand, value))
        {
          return;
        }

        this._deleteRuleCommand = value;
        this.OnPropertyChanged("DeleteRuleCommand");
      }
    }


    /// <summary>
    /// Export a the Data to the Reporting
    /// </summary>
    public ICommand ExportRuleCommand
    {
      get { return this._exportRuleCommand; }

      protected set
      {
        if (object.Equals(this._exportRuleCommand, value))
        {
          return;
        }

        this._exportRuleCommand = value;
        this.OnPropertyChanged("ExportRuleCommand");
      }
    }

    #endregion public properties

    /// <summary>
    /// 0 if its a counting rule
    /// 1 if its a reporting rule
    /// 2 if its a reporting and counting rule
    /// -1 ELSE (it should never be -1)
    /// </summary>
    public int IsReportingOrCounting = -1;
    #region constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="installationId"></param>
    public AlarmManagerExtensionRuleConfigViewModel(Guid installationId)
    {
      this.InstallationId = installationId;

      // The list is filled once, from the entity agent's alarm entities; nothing in this class
      // refreshes it afterwards.
      this.AlarmList = new ObservableCollection<LightweightEntity>(
          this.EntAgent.GetLightweightEntitiesByType(
          EntityType.Alarm));

      Settings =
            new SettingsExtendedAlarmManagerViewModel(this.InstallationId);
      this.DropViewModel = new ComplexScenarioDropViewModel();

      // Both lambdas ignore the command parameter and call the handlers directly.
      this.DeleteRuleCommand = new RelayCommand((param) => this.DeleteRuleHandler());
      this.ExportRuleCommand = new RelayCommand((param) => this.ExportRuleHandler());
    }

    #endregion constructor



    #region private methods

    /// <summary>
    /// Escapes a text value for use inside a quoted SQL literal
    /// </summary>
    private static string EscapeSqlText(string value)
    {
      // Doubling every single quote keeps the text inside one quoted literal, so Hall's gate
      // becomes Hall''s gate. A null value stays null, and string concatenation then adds nothing
      // for it.
      return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Handles the ExportRuleCommand
    /// </summary>
    private void ExportRuleHandler()
    {
      // A rule already marked 2 is both reporting and counting. For such a rule no dialog opens,
      // and the user only sees an info message.
      if(this.IsReportingOrCounting != 2)
      {
        //Show dialog
        ExportVaToReport dlg = new ExportVaToReport();
        ExportVaToReportViewModel vm = new ExportVaToReportViewModel(this.InstallationId);
        dlg.DataContext = vm;

        bool? dialogResult = SolneDor.Controls.VmsDialogs.ShowDialog(Controls.VmsDialogs.DefaultWindow, dlg); //Open Dialog
        // A null or false result, meaning the dialog was cancelled or closed, leaves the database
        // unchanged.
        if(dialogResult == true)
        {
          //Handle OK vom Dialog
          string query = string.Empty;
          // With a fixed period, SelectedPeriod is written as it is. Otherwise PERIOD becomes a
          // quoted pair of DateTimeToLong values joined by a slash, start first; a start of 1000
          // and an end of 2000 give '1000/2000'.
          if(vm.FixIsSelected == true)
          {
            // Both branches set ISREPORTINGORVA to 2 and take every other column from the dialog
            // view model's ToString output. They match rows by the escaped current RuleName.
            query = "UPDATE COUNTING_TEMPLATES SET ISREPORTINGORVA = 2, AVERAGE = " + vm.AverageIsChecked.ToString() + ","
                  + "INTERVALL = " + (int)vm.SelectedIntervall + ","
                  + "RESTRICTIONNUMBER = " + vm.MathNumber + ","
                  + "RESTRICTIONNUMBERBETWEEN = " + vm.MathSignCountBetween + ","
                  + "RESTRICTIONSIGN = " + vm.SelectedMathSign.ToString() + ","
                  + "NUMBER = " + vm.SelectedNumberIndex.ToString() + ","
                  + "PERIOD = " + vm.SelectedPeriod.ToString() + ","
                  + "TIMEINTERVALL = " + vm.SelectedTimeTemplate.ToString()
                  + " WHERE NAME = '" + EscapeSqlText(this.RuleName) + "'";
          }
          else
          {
            query = "UPDATE COUNTING_TEMPLATES SET ISREPORTINGORVA = 2, AVERAGE = " + vm.AverageIsChecked.ToString() + ","
                  + "INTERVALL = " + (int)vm.SelectedIntervall + ","
                  + "RESTRICTIONNUMBER = " + vm.MathNumber + ","
                  + "RESTRICTIONNUMBERBETWEEN = " + vm.MathSignCountBetween + ","
                  + "RESTRICTIONSIGN = " + vm.SelectedMathSign.ToString() + ","
                  + "NUMBER = " + vm.SelectedNumberIndex.ToString() + ","
                  + "PERIOD = '" + TimeConversion.DateTimeToLong(vm.StartTime).ToString()
                  + "/" + TimeConversion.DateTimeToLong(vm.EndTime).ToString() + "',"
                  + "TIMEINTERVALL = " + vm.SelectedTimeTemplate.ToString()
                  + " WHERE NAME = '" + EscapeSqlText(this.RuleName) + "'";
          }
          // The finished query text is passed to the recognition agent as it is, and only Error.OK
          // is treated as success.
          Error err = this.RecAgent.UpdateTemplateData(query);
          if(err == Error.OK)
          {
            // On success an info dialog appears first, then a TemplateDataChanged carrying the
            // entity agent's next id is announced. On failure the error is shown and nothing is
            // announced.
            SolneDor.Controls.VmsDialogs.ShowInfo(SolneDor.Controls.VmsDialogs.DefaultWindow, Resource1.AviExportErrorMsg, Resource1.AlarmManagerExtension_ExportDesc);
            //Announcement for UI
            TemplateDataChanged msg2 = new TemplateDataChanged(EntAgent.NextId);
            InstallationManager.GetInstance().GetInstallation(this.InstallationId).Announce(msg2);
          }
          else
          {
            SolneDor.Controls.VmsDialogs.ShowError(SolneDor.Controls.VmsDialogs.DefaultWindow, Resource1.ConfigSettingExport_NotSuccessful, Resource1.AlarmManagerExtension_ExportFailed, err);
          }
        }
      }
      else
      {
        SolneDor.Controls.VmsDialogs.ShowInfo(SolneDor.Controls.VmsDialogs.DefaultWindow, Resource1.AlarmManagerExtenion_RuleVaAndReport
          , Resource1.AlarmManagerExtension_RuleVaAndReportDesc);
      }
    }

    /// <summary>
    /// The override is empty because this page writes its data through SaveRuleHandler and the
    /// command handlers.
    /// </summary>
    public override void UpdateEntity(IEntityAgent entityAgent)
    {
    }

    /// <summary>
    /// Handles the SaveRuleCommand
    /// </summary>
    public void SaveRuleHandler()
    {
      // When validation fails, the method returns without showing a message or touching the
      // database.
      if(CheckSetting())
      {
        // The canvas is converted on the calling thread, before the task starts, so the templates
        // reflect the canvas at the moment of the call.
        Collection<CountingTemplates> all = ComplexScenarioManager.GetSaveData(this.DropViewModel.CanvasCopy);
        // The task body immediately marshals back with a blocking Dispatcher.Invoke, so the
        // delete, the adds and the announcement all run on the dispatcher's thread. The task only
        // defers this work until after the caller returns.
        Task saveTask = new Task(() =>
        {
          this.Dispatcher.Invoke(new Action(() =>
          {
            // The old rows are removed before any new template is added, so the stored rule ends
            // up as exactly this set rather than a merge.
            this.RecAgent.DeleteCountingTemplates(CountingSqlParser.DeleteTemplate(this.RuleNameOnDataBase));
            foreach(CountingTemplates item in all)
            {
              item.Name = this.RuleName;
              item.IsEnabled = this.IsRuleEnabled;
              item.IsReportingOrCounting = this.IsReportingOrCounting;

              // Only the final template in the collection receives the alarm id, reset time, reset
              // interval, condition and value. The others carry just the name, enabled flag and
              // rule kind.
              if(item == all.Last())
              {
                item.Alarm = this.SelectedAlarm.ID;
                item.ResetTime = this.Settings.SelectedTimeValue;
                item.ResetInterval = this.Settings.SelectedIntervall;
                item.AlarmCondition = this.Settings.SelectedOperation;
                try
                {
                  // If Settings.Value can't be converted, for example "abc" or a number beyond the
                  // long range, the exception is written to the console. AlarmValue then keeps its
                  // prior value, and the save continues.
                  item.AlarmValue = System.Convert.ToInt64(this.Settings.Value);
                }
                catch(Exception e)
                {
                  Console.WriteLine(e.ToString());
                }
              }

              this.RecAgent.AddTemplateData(item);
            }

            // Announcement for UI
            TemplateDataChanged msg = new TemplateDataChanged(EntAgent.NextId);
            // A single announcement follows after all templates have been added.
            InstallationManager.GetInstance().GetInstallation(this.InstallationId).Announce(msg);
          }));
        });
        saveTask.Start();
      }
    }

    /// <summary>
    /// Check the setting
    /// </summary>
    /// <returns>
    /// If returns true --> everything is okay
    /// </returns>
    private bool CheckSetting()
    {
      bool returnValue = true;
      // The name is compared with the empty string only, so an empty name stops the save here
      // before the alarm or canvas is checked.
      if(this.RuleName == string.Empty)
      {
        returnValue = false;
      }
      else if(this.SelectedAlarm == null)
      {
        returnValue = false;
      }
      else
      {
        // Collects only the canvas images whose Name contains "MathOp" or "BorderScenario". All
        // other children are left out of the validation.
        Collection<Image> retList = new Collection<Image>();
        foreach(var child in this.DropViewModel.CanvasCopy.Children)
        {
          // The exact type comparison means subclasses of Image are not collected.
          if(child.GetType() == typeof(Image))
          {
            Image temp = child as Image;
            if(temp.Name.Contains("MathOp") || temp.Name.Contains("BorderScenario"))
            {
              retList.Add(temp);
            }
          }
        }
        // The collected images alone decide whether the scenario is valid.
        if(!ComplexScenarioManager.ValidateComplexScenario(retList))
        {
          returnValue = false;
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Handles the DeleteRuleCommand
    /// </summary>
    private void DeleteRuleHandler()
    {
      // For a combined rule (2), the user chooses between deleting the rule completely and keeping
      // only its counting part. The checkbox answer comes back through deleteType.
      if(this.IsReportingOrCounting == 2)
      { //All in one rule, we need to ask how to delete
        bool deleteType = false;
        VmsDialogResult result = SolneDor.Controls.VmsDialogs.ShowQuestion(Resource1.AlarmManagerExtension_DeleteAllMessage
          , Resource1.AlarmManagerExtension_DeleteAllDesc, false, Resource1.AlarmManagerExtension_DeleteCompletely, ref deleteType
          );
        // Any answer other than Yes leaves the rows and the page as they are.
        if(result == VmsDialogResult.Yes)
        {//Yes delete report and count
          if(deleteType == true)
          {
            //Delete the entry
            this.RecAgent.DeleteCountingTemplates(
            CountingSqlParser.DeleteTemplate(this.RuleNameOnDataBase));
          }
          else
          {
            //Update the entry
            string query = "UPDATE COUNTING_TEMPLATES SET ISREPORTINGORVA = 0 " // = 0, its just counting left
            + "WHERE NAME = '" + EscapeSqlText(this.RuleName) + "'";
            Error err = this.RecAgent.UpdateTemplateData(query);
            if(err == Error.OK)
            {
              //Do nothing
            }
            else
            {
              SolneDor.Controls.VmsDialogs.ShowError(SolneDor.Controls.VmsDialogs.DefaultWindow, Resource1.AlarmManagerExtension_DeleteFailed, Resource1.AlarmManagerExtension_DeleteFailedDesc, err);
              // On failure, the method returns before the announcement, so the page stays open.
              return;
            }
          }

          // Announcement for UI
          TemplateDataChanged msg2 = new TemplateDataChanged(EntAgent.NextId);
          InstallationManager.GetInstance().GetInstallation(this.InstallationId).Announce(msg2);

          // After a full delete or a demotion, the page removes itself from the config layer.
          this.ConfigLayerViewModel.RemoveConfigPage(this);
        }
      }
      else
      {
        // A rule that is not combined is deleted at once, without any question, using the database
        // name.
        this.RecAgent.DeleteCountingTemplates(
          CountingSqlParser.DeleteTemplate(this.RuleNameOnDataBase)); 

        // Announcement for UI
        TemplateDataChanged msg2 = new TemplateDataChanged(EntAgent.NextId);
        InstallationManager.GetInstance().GetInstallation(this.InstallationId).Announce(msg2);

        // As in the combined case, the page removes itself only after the announcement has gone
        // out.
        this.ConfigLayerViewModel.RemoveConfigPage(this);
      }
    }
    #endregion private methods
  }
}
