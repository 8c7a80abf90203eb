/*
 * Backs the alarm configuration page that edits which triggers start an alarm. There are two
 * modes: a flat trigger list, or complex mode with start preconditions, up to three trigger groups
 * and a delta value. UpdateViewModel reads the Alarm entity, builds the commands and collections,
 * and fills either the flat list or the complex-mode lists. Each Select command opens an
 * ActivityChoiceWindow over a lazily built trigger tree and replaces the matching collection with
 * the chosen entries. UpdateEntity writes the collections back. It first clears every stored
 * trigger field, so only the active mode's data survives. The page also lists the alarm-type
 * buttons whose start alarm is this alarm.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;
using SolneDor.BusinessLogic.License;
using Button = SolneDor.BusinessLogic.HeavyweightEntities.Button;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// The view model for the alarm's start triggers.
  /// </summary>
  public class AlarmStartConfigPageViewModel : ConfigPageViewModel
  {
    /// <summary>
    /// Hides the base logger so that this class's messages are logged under this class's own type,
    /// which comes from reflection.
    /// </summary>
    private static new readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Number of complex-mode trigger groups. The page has exactly three group collections, and
    /// both the load and save loops are bounded by this value and switch on index 0 to 2.
    /// </summary>
    private const int MAX_GROUPS = 3;

    /// <summary>
    /// Set by CanComplexMode each time the ComplexMode command's can-execute check runs, so
    /// bindings can show whether the license allows complex mode.
    /// </summary>
    public static readonly DependencyProperty ComplexModeAvailableProperty = DependencyProperty.Register("ComplexModeAvailable",
      typeof(bool), typeof(AlarmStartConfigPageViewModel), new UIPropertyMetadata(false));

    #region ComplexMode

    private RelayCommand _complexMode;

    public RelayCommand ComplexMode
    {
      get { return _complexMode; }
      private set
      {
        if (Equals(_complexMode, value))
          return;

        _complexMode = value;
        RaisePropertyChanged("ComplexMode");
      }
    }

    public bool ComplexModeAvailable
    {
      get { return (bool)GetValue(ComplexModeAvailableProperty); }
      set { SetValue(ComplexModeAvailableProperty, value); }
    }

    /// <summary>
    /// After the user confirms, switches the page to complex mode and clears the flat trigger list.
    /// The complex-mode collections are left as they are, and a cancelled dialog changes nothing.
    /// </summary>
    private void DoComplexMode()
    {
      VmsDialogResult result = VmsDialogs.ShowQuestion(Resource1.Configuration_Alarm_ComplexMode_Confirmation);
      if (result.Equals(VmsDialogResult.Yes))
      {
        UseComplexMode = true;
        // Clearing raises CollectionChanged, which goes through TriggersChanged to the
        // page-changed handler.
        Triggers.Clear();
      }
    }
    /// <summary>
    /// Used as the can-execute predicate of the ComplexMode command. It returns true only when the
    /// installation has a current license with EnableComplexAlarmTriggers set. It also copies that
    /// answer into ComplexModeAvailable as a side effect.
    /// </summary>
    private bool CanComplexMode()
    {
      bool result = false;

      // Looks up the installation that owns this page's layer entity to reach its license agent.
      IInstallationFacade installation = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID);
      License license = installation.LicenseAgent.CurrentLicense;
      if (license != null && license.EnableComplexAlarmTriggers)
        result = true;

      ComplexModeAvailable = result;
      return result;
    }

    public bool UseComplexMode
    {
      get { return (bool)GetValue(UseComplexModeProperty); }
      set { SetValue(UseComplexModeProperty, value); }
    }

    /// <summary>
    /// Registered with OnPagePropertyChanged, so toggling the mode goes through the same
    /// page-changed path as the trigger collections.
    /// </summary>
    public static readonly DependencyProperty UseComplexModeProperty = DependencyProperty.Register("UseComplexMode",
      typeof(bool), typeof(AlarmStartConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));

    /// <summary>
    /// Command set in UpdateViewModel that opens the chooser for the flat trigger list.
    /// </summary>
    private RelayCommand _selectTriggers;

    public RelayCommand SelectTriggers
    {
      get { return _selectTriggers; }
      private set
      {
        if (Equals(_selectTriggers, value))
          return;

        _selectTriggers = value;
        RaisePropertyChanged("SelectTriggers");
      }
    }

    /// <summary>
    /// Command that opens the chooser for complex-mode preconditions, which draws on the narrower
    /// init-trigger tree.
    /// </summary>
    private RelayCommand _selectComplexModeInitTriggers;

    public RelayCommand SelectComplexModeInitTriggers
    {
      get { return _selectComplexModeInitTriggers; }
      private set
      {
        if (Equals(_selectComplexModeInitTriggers, value))
          return;

        _selectComplexModeInitTriggers = value;
        RaisePropertyChanged("SelectComplexModeInitTriggers");
      }
    }

    /// <summary>
    /// Group commands 1 to 3 all use the ComplexModeAvailableTriggers tree. Each one edits only its
    /// own group collection.
    /// </summary>
    private RelayCommand _selectComplexModeGroupTriggers1;

    public RelayCommand SelectComplexModeGroupTriggers1
    {
      get { return _selectComplexModeGroupTriggers1; }
      private set
      {
        if (Equals(_selectComplexModeGroupTriggers1, value))
          return;

        _selectComplexModeGroupTriggers1 = value;
        RaisePropertyChanged("SelectComplexModeGroupTriggers1");
      }
    }

    private RelayCommand _selectComplexModeGroupTriggers2;

    public RelayCommand SelectComplexModeGroupTriggers2
    {
      get { return _selectComplexModeGroupTriggers2; }
      private set
      {
        if (Equals(_selectComplexModeGroupTriggers2, value))
          return;

        _selectComplexModeGroupTriggers2 = value;
        RaisePropertyChanged("SelectComplexModeGroupTriggers2");
      }
    }

    private RelayCommand _selectComplexModeGroupTriggers3;

    public RelayCommand SelectComplexModeGroupTriggers3
    {
      get { return _selectComplexModeGroupTriggers3; }
      private set
      {
        if (Equals(_selectComplexModeGroupTriggers3, value))
          return;

        _selectComplexModeGroupTriggers3 = value;
        RaisePropertyChanged("SelectComplexModeGroupTriggers3");
      }
    }
    #endregion

    /// <summary>
    /// Passed to every trigger tree and its root node when the trees are built.
    /// </summary>
    private readonly bool _hideSubBranchesInAvailableTriggers;

    #region Triggers

    /// <summary>
    /// Tree for the flat trigger chooser, filtered by IsValidTrigger. It stays null until first
    /// read, and Dispose checks for that.
    /// </summary>
    private TriggerTreeViewModel _availableTriggersProperty;

    /// <summary>
    /// The available triggers.
    /// </summary>
    public TriggerTreeViewModel AvailableTriggers
    {
      get
      {
        if (_availableTriggersProperty == null)
        {
          // The tree and its root node share the same filter, so nodes of excluded entity types
          // are left out at every level.
          _availableTriggersProperty = new TriggerTreeViewModel(true, _hideSubBranchesInAvailableTriggers, IsValidTrigger);
          var rootNode = new TriggerTreeNodeViewModel(_availableTriggersProperty, _hideSubBranchesInAvailableTriggers, IsValidTrigger);
          // The root is the branch entity of this page's layer. Its children are loaded, and it
          // starts visible and expanded so the first level shows at once.
          rootNode.SetModel(InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID()), TreeLoadingLogic.Children, TreeVisibilityLogic.Visible);
          rootNode.IsExpanded = true;
          _availableTriggersProperty.Roots.Add(rootNode);
        }

        return _availableTriggersProperty;
      }
    }
    /// <summary>
    /// Tree for complex-mode preconditions, filtered by IsValidComplexModeInitTrigger, so only the
    /// listed input and state types can be picked. It is built on first read.
    /// </summary>
    private TriggerTreeViewModel _complexModeAvailableInitTriggersProperty;

    /// <summary>
    /// The available triggers.
    /// </summary>
    public TriggerTreeViewModel ComplexModeAvailableInitTriggers
    {
      get
      {
        if (_complexModeAvailableInitTriggersProperty == null)
        {
          // Built the same way as AvailableTriggers; only the filter delegate differs.
          _complexModeAvailableInitTriggersProperty = new TriggerTreeViewModel(true, _hideSubBranchesInAvailableTriggers, IsValidComplexModeInitTrigger);
          var rootNode = new TriggerTreeNodeViewModel(_complexModeAvailableInitTriggersProperty, _hideSubBranchesInAvailableTriggers, IsValidComplexModeInitTrigger);
          rootNode.SetModel(InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID()), TreeLoadingLogic.Children, TreeVisibilityLogic.Visible);
          rootNode.IsExpanded = true;
          _complexModeAvailableInitTriggersProperty.Roots.Add(rootNode);
        }

        return _complexModeAvailableInitTriggersProperty;
      }
    }
    /// <summary>
    /// Tree shared by all three complex-mode groups, filtered by IsValidComplexModeTrigger. It is
    /// built on first read.
    /// </summary>
    private TriggerTreeViewModel _complexModeAvailableTriggersProperty;

    /// <summary>
    /// The available triggers.
    /// </summary>
    public TriggerTreeViewModel ComplexModeAvailableTriggers
    {
      get
      {
        if (_complexModeAvailableTriggersProperty == null)
        {
          _complexModeAvailableTriggersProperty = new TriggerTreeViewModel(true, _hideSubBranchesInAvailableTriggers, IsValidComplexModeTrigger);
          var rootNode = new TriggerTreeNodeViewModel(_complexModeAvailableTriggersProperty, _hideSubBranchesInAvailableTriggers, IsValidComplexModeTrigger);
          rootNode.SetModel(InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID()), TreeLoadingLogic.Children, TreeVisibilityLogic.Visible);
          rootNode.IsExpanded = true;
          _complexModeAvailableTriggersProperty.Roots.Add(rootNode);
        }

        return _complexModeAvailableTriggersProperty;
      }
    }

    /// <summary>
    /// Flat-mode start triggers. Item1 is the trigger entity, whose ID is what gets saved. Item2 is
    /// its logical parent, which is kept for display. The collection is replaced on each
    /// UpdateViewModel.
    /// </summary>
    private ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> _triggers;

    /// <summary>
    /// The current triggers.
    /// </summary>
    public ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> Triggers
    {
      get { return _triggers; }
      private set
      {
        if (Equals(_triggers, value))
          return;

        _triggers = value;
        RaisePropertyChanged("Triggers");
      }
    }

    /// <summary>
    /// Complex-mode preconditions in the same trigger/parent pair form. UpdateEntity turns each
    /// entry into a StatusPreCondition.
    /// </summary>
    private ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> _complexModeInitTriggers;

    /// <summary>
    /// The current triggers.
    /// </summary>
    public ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> ComplexModeInitTriggers
    {
      get { return _complexModeInitTriggers; }
      private set
      {
        if (Equals(_complexModeInitTriggers, value))
          return;

        _complexModeInitTriggers = value;
        RaisePropertyChanged("ComplexModeInitTriggers");
      }
    }

    /// <summary>
    /// Entries of complex-mode group 1, which is saved as a TriggerGroup. Groups 2 and 3 below
    /// follow the same pattern.
    /// </summary>
    private ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> _complexModeGroupTriggers1;

    /// <summary>
    /// The current triggers.
    /// </summary>
    public ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> ComplexModeGroupTriggers1
    {
      get { return _complexModeGroupTriggers1; }
      private set
      {
        if (Equals(_complexModeGroupTriggers1, value))
          return;

        _complexModeGroupTriggers1 = value;
        RaisePropertyChanged("ComplexModeGroupTriggers1");
      }
    }

    private ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> _complexModeGroupTriggers2;

    /// <summary>
    /// The current triggers.
    /// </summary>
    public ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> ComplexModeGroupTriggers2
    {
      get { return _complexModeGroupTriggers2; }
      private set
      {
        if (Equals(_complexModeGroupTriggers2, value))
          return;

        _complexModeGroupTriggers2 = value;
        RaisePropertyChanged("ComplexModeGroupTriggers2");
      }
    }

    private ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> _complexModeGroupTriggers3;

    /// <summary>
    /// The current triggers.
    /// </summary>
    public ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> ComplexModeGroupTriggers3
    {
      get { return _complexModeGroupTriggers3; }
      private set
      {
        if (Equals(_complexModeGroupTriggers3, value))
          return;

        _complexModeGroupTriggers3 = value;
        RaisePropertyChanged("ComplexModeGroupTriggers3");
      }
    }

    /// <summary>
    /// Subscribed to all five trigger collections. Every add, remove or clear is forwarded to the
    /// page-changed handler with empty event args, just like a dependency property change.
    /// </summary>
    private void TriggersChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      ConfigPageViewModel.OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
    }
    /// <summary>
    /// Integer value shown on the page. The stored Delta is 1000 times this value: UpdateEntity
    /// multiplies by 1000 and InitComplexModeTriggers divides by 1000. For example, a stored 3000
    /// shows as 3 and is saved back as 3000.
    /// </summary>
    public long ComplexModeDelta
    {
      get { return (long)GetValue(ComplexModeDeltaProperty); }
      set { SetValue(ComplexModeDeltaProperty, value); }
    }

    public static readonly DependencyProperty ComplexModeDeltaProperty = DependencyProperty.Register("ComplexModeDelta",
      typeof(long), typeof(AlarmStartConfigPageViewModel), new UIPropertyMetadata(0L, OnPagePropertyChanged));
    #endregion

    /// <summary>
    /// Alarm-type buttons that start this alarm. They are filled by UpdateViewModel and are not
    /// edited or saved by this page.
    /// </summary>
    private ObservableCollection<LightweightEntity> _buttons;
    public ObservableCollection<LightweightEntity> Buttons
    {
      get { return _buttons; }
      private set
      {
        if (Equals(_buttons, value))
          return;

        _buttons = value;
        RaisePropertyChanged("Buttons");
      }
    }


    #region Construction

    /// <summary>
    /// Constructor.
    /// </summary>
    public AlarmStartConfigPageViewModel()
    {
      // The caption is set while IgnoreModified is raised, then the flag is dropped again.
      IgnoreModified = true;
      PageCaption = Resource1.Configuration_Alarm_Start;
      IgnoreModified = false;
    }
    #endregion

    #region Dispose
    /// <inheritdoc />
    /// <summary>
    /// Free resources.
    /// </summary>
    public override void Dispose()
    {
      // Dispose triggers.
      if (_availableTriggersProperty != null)
        _availableTriggersProperty.Dispose();
      // Each tree is disposed only if its getter was ever read, because the trees are created
      // lazily.
      if (_complexModeAvailableInitTriggersProperty != null)
        _complexModeAvailableInitTriggersProperty.Dispose();
      if (_complexModeAvailableTriggersProperty != null)
        _complexModeAvailableTriggersProperty.Dispose();

      // And the base resources.
      base.Dispose();
    }
    #endregion

    #region Validity checks

    /// <summary>
    /// Filter for the flat-mode tree: every entity type is accepted except the mapping-alarm types
    /// and the older trigger types listed.
    /// </summary>
    private bool IsValidTrigger(EntityType triggerType)
    {
      return !triggerType.Equals(EntityType.ExtendedMappingAlarm)
          && !triggerType.Equals(EntityType.MappingAlarm)
          && !triggerType.Equals(EntityType.SystemConnectionMappingAlarm)
          // The next entity types are old triggers and should not appear.
          && !triggerType.Equals(EntityType.AlarmTrigger)
          && !triggerType.Equals(EntityType.DigitalInputTrigger)
          && !triggerType.Equals(EntityType.VideoMotionTrigger)
          && !triggerType.Equals(EntityType.VlcTrigger);
    }
    /// <summary>
    /// Filter for precondition candidates. Unlike the other two filters this one is a whitelist, so
    /// any type not named here is rejected.
    /// </summary>
    private bool IsValidComplexModeInitTrigger(EntityType triggerType)
    {
      return triggerType.Equals(EntityType.AlarmInput)
          || triggerType.Equals(EntityType.SystemStateAlarm)
          || triggerType.Equals(EntityType.MediaServerIsRecording)
          || triggerType.Equals(EntityType.MediaServerIsNotRecording)
          || triggerType.Equals(EntityType.AlarmLocked)
          || triggerType.Equals(EntityType.AlarmUnlocked)
          || triggerType.Equals(EntityType.SystemState);
    }
    /// <summary>
    /// Filter for the complex-mode group tree. It excludes the same entity types as IsValidTrigger.
    /// </summary>
    private bool IsValidComplexModeTrigger(EntityType triggerType)
    {
      return !triggerType.Equals(EntityType.ExtendedMappingAlarm)
          && !triggerType.Equals(EntityType.MappingAlarm)
          && !triggerType.Equals(EntityType.SystemConnectionMappingAlarm)
          // The next entity types are old triggers and should not appear.
          && !triggerType.Equals(EntityType.AlarmTrigger)
          && !triggerType.Equals(EntityType.DigitalInputTrigger)
          && !triggerType.Equals(EntityType.VideoMotionTrigger)
          && !triggerType.Equals(EntityType.VlcTrigger);
    }


    #endregion

    #region Update

    /// <summary>
    /// Reloads the page from the layer's Alarm entity. It returns right after the base update if
    /// the entity is not an Alarm, leaving the commands and collections unset.
    /// </summary>
    public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
    {
      base.UpdateViewModel(entityAgent, ignoreModified);
      Alarm entity = LayerHeavyweightEntity as Alarm;
      if (entity == null)
      {
        Log.Info("UpdateViewModel", "LayerHeavyweightEntity is no Alarm");
        return;
      }

      // Raised for the whole reload and cleared at the end. While it is set, filling the
      // collections still fires TriggersChanged.
      IgnoreModified = true;

      // The commands are recreated on every reload. Only ComplexMode has a can-execute check,
      // which is the license test in CanComplexMode.
      ComplexMode = new RelayCommand(obj => DoComplexMode(), obj => CanComplexMode());
      SelectTriggers = new RelayCommand(obj => DoSelectTriggers());
      SelectComplexModeInitTriggers = new RelayCommand(obj => DoSelectComplexModeInitTriggers());
      SelectComplexModeGroupTriggers1 = new RelayCommand(obj => DoSelectComplexModeGroupTriggers1());
      SelectComplexModeGroupTriggers2 = new RelayCommand(obj => DoSelectComplexModeGroupTriggers2());
      SelectComplexModeGroupTriggers3 = new RelayCommand(obj => DoSelectComplexModeGroupTriggers3());

      // The mode is read first because it decides which set of collections is filled below.
      UseComplexMode = entity.UseComplexTriggers;

      // Fresh collections are created and their handlers attached before InitNormalModeTriggers or
      // InitComplexModeTriggers add to them. Without this order those methods would add to null
      // collections or to the previous load's entries.
      Triggers = new ObservableCollection<Tuple<LightweightEntity, LightweightEntity>>();
      Triggers.CollectionChanged += TriggersChanged;

      ComplexModeInitTriggers = new ObservableCollection<Tuple<LightweightEntity, LightweightEntity>>();
      ComplexModeInitTriggers.CollectionChanged += TriggersChanged;

      ComplexModeGroupTriggers1 = new ObservableCollection<Tuple<LightweightEntity, LightweightEntity>>();
      ComplexModeGroupTriggers1.CollectionChanged += TriggersChanged;

      ComplexModeGroupTriggers2 = new ObservableCollection<Tuple<LightweightEntity, LightweightEntity>>();
      ComplexModeGroupTriggers2.CollectionChanged += TriggersChanged;

      ComplexModeGroupTriggers3 = new ObservableCollection<Tuple<LightweightEntity, LightweightEntity>>();
      ComplexModeGroupTriggers3.CollectionChanged += TriggersChanged;

      // Reset here so that a flat-mode alarm shows 0. In complex mode it is overwritten from the
      // stored Delta.
      ComplexModeDelta = 0;

      // Only one mode's collections are filled. The others stay empty, which matches what
      // UpdateEntity saves for the inactive mode.
      if (!UseComplexMode)
        InitNormalModeTriggers();
      else
        InitComplexModeTriggers();

      // A button is listed only if it meets three conditions. It is a heavyweight Button of alarm
      // type, its StartAlarmID equals this alarm's ID, and it has a lightweight counterpart in the
      // layer's branch.
      Buttons = new ObservableCollection<LightweightEntity>();
      // Lightweight button entities in this layer's branch. They serve as the lookup table for the
      // heavyweight buttons below.
      List<LightweightEntity> entities = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.TriggerTypeButton, LayerLightweightEntity.GetBranchID());
      // All heavyweight buttons of the installation. If the call does not return Error.OK, the
      // Buttons list stays empty.
      MethodResult<List<Button>> res = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetHeavyweightEntitiesByType<Button>(EntityType.TriggerTypeButton);
      if (Error.OK == res.Result)
      {
        // Sorting the heavyweight list by name before the loop makes Buttons appear in name order.
        List<Button> allButtons = res.ReturnValue;
        // Buttons need to be sorted by their respective names.
        allButtons.Sort(delegate (Button entry1, Button entry2)
        {
          return string.Compare(entry1.Name, entry2.Name);
        });

        foreach (Button allButton in allButtons)
        {
          // The lightweight match must have the same installation ID and the same entity ID. If
          // there is none, the button is skipped.
          LightweightEntity button = entities.Find(delegate (LightweightEntity b) { return allButton.InstallationID.Equals(b.InstallationID) && allButton.ID == b.ID; });
          if (allButton.ButtonType.Equals(ButtonType.Alarm) && allButton.StartAlarmID == LayerHeavyweightEntity.ID && button != null)
            Buttons.Add(button);
        }
      }
      // Loading is finished, so later edits to the collections and properties count as user
      // changes again.
      IgnoreModified = false;
    }

    /// <summary>
    /// Writes the page back into the Alarm. It does nothing if the layer entity is not an Alarm.
    /// </summary>
    public override void UpdateEntity(IEntityAgent entityAgent)
    {
      Alarm entity = LayerHeavyweightEntity as Alarm;
      if (entity == null)
      {
        Log.Info("UpdateEntity", "LayerHeavyweightEntity is no Alarm");
        return;
      }

      entity.UseComplexTriggers = UseComplexMode;

      // Clears both representations before refilling one of them. For example, saving in flat mode
      // leaves no preconditions, no groups and a Delta of 0 on the entity.
      entity.StartTriggerIDs.Clear();
      entity.ComplexTriggerInfo.PreConditions.Clear();
      entity.ComplexTriggerInfo.TriggerGroups.Clear();
      entity.ComplexTriggerInfo.Delta = 0;

      // Flat mode stores only the IDs of the chosen triggers, taken from Item1. The parent in
      // Item2 is used for display only.
      if (!UseComplexMode)
      {

        foreach (Tuple<LightweightEntity, LightweightEntity> tuple in Triggers)
          ((Alarm)LayerHeavyweightEntity).StartTriggerIDs.Add(tuple.Item1.ID);
      }
      else
      {
        // Each precondition pairs the entity ID with the input state that InputValidator treats as
        // valid for that entity. That state is resolved through the supplied entity agent.
        foreach (Tuple<LightweightEntity, LightweightEntity> tuple in ComplexModeInitTriggers)
        {
          StatusPreCondition sPC = new StatusPreCondition(tuple.Item1.ID, new InputValidator().GetStateOfInputThatIsConsideredValid(tuple.Item1, new EventInterfaceValidInputState(entityAgent)));
          entity.ComplexTriggerInfo.PreConditions.Add(sPC);
        }

        // Maps group collections 1, 2 and 3 to loop indexes 0, 1 and 2. The default branch is
        // never reached while MAX_GROUPS is 3.
        for (int i = 0; i < MAX_GROUPS; i++)
        {
          TriggerGroup tg = new TriggerGroup();

          List<Tuple<LightweightEntity, LightweightEntity>> mutualGroupTriggerList = new List<Tuple<LightweightEntity, LightweightEntity>>();
          switch (i)
          {
            case 0:
              mutualGroupTriggerList.AddRange(ComplexModeGroupTriggers1);
              break;
            case 1:
              mutualGroupTriggerList.AddRange(ComplexModeGroupTriggers2);
              break;
            case 2:
              mutualGroupTriggerList.AddRange(ComplexModeGroupTriggers3);
              break;
            default:
              break;
          }

          // Empty groups are not stored, so the stored groups shift down. For example, if only
          // group collections 2 and 3 have entries, they are saved as groups 0 and 1 and reload
          // into group collections 1 and 2.
          if (mutualGroupTriggerList.Count > 0)
          {

            foreach (Tuple<LightweightEntity, LightweightEntity> mgt in mutualGroupTriggerList)
              tg.Triggers.Add(mgt.Item1.ID);

            ((Alarm)LayerHeavyweightEntity).ComplexTriggerInfo.TriggerGroups.Add(tg);
          }
        }
        // Scales the page value by 1000 for storage. The reverse division is in
        // InitComplexModeTriggers.
        entity.ComplexTriggerInfo.Delta = (ComplexModeDelta * 1000);
      }
    }

    /// <summary>
    /// Fills Triggers from the alarm's StartTriggerIDs. Any ID whose entity is not found, has no
    /// logical parent, or is a button trigger type is not shown. Because UpdateEntity saves only
    /// what is shown, such IDs are dropped on the next save.
    /// </summary>
    private void InitNormalModeTriggers()
    {

      foreach (long triggerID in ((Alarm)LayerHeavyweightEntity).StartTriggerIDs)
      {
        LightweightEntity Trigger = EntityAgent.GetLightweightEntity(triggerID);
        var triggerParent = Trigger?.GetLogicalParent();

        // Button triggers are not shown here. Buttons tied to the alarm appear in the separate
        // Buttons list instead.
        if (Trigger != null && triggerParent != null && !Trigger.IsEqualOrSubtypeOf(EntityType.TriggerTypeButton))
            Triggers.Add(new Tuple<LightweightEntity, LightweightEntity>(Trigger, triggerParent));
      }
    }

    /// <summary>
    /// Fills the precondition list, up to MAX_GROUPS group collections and the delta from the
    /// alarm's ComplexTriggerInfo. It uses the same entity, parent and button filter as flat mode.
    /// </summary>
    private void InitComplexModeTriggers()
    {
      if (!(LayerHeavyweightEntity is Alarm entity))
      {
        Log.Info("InitComplexModeTriggers", "LayerHeavyweightEntity is no Alarm");
        return;
      }

      // Only the entity IDs are read back from the stored preconditions. Their stored states are
      // recomputed by InputValidator on save.
      List<long> ids = entity.ComplexTriggerInfo.PreConditions.ConvertAll(pc => pc.EntityID);

      foreach (long id in ids)
      {
        LightweightEntity pc = EntityAgent.GetLightweightEntity(id);
        var pcParent = pc?.GetLogicalParent();

        if (pc != null && pcParent != null && !pc.IsEqualOrSubtypeOf(EntityType.TriggerTypeButton))
            ComplexModeInitTriggers.Add(new Tuple<LightweightEntity, LightweightEntity>(pc, pcParent));
      }

      // Stored groups beyond the third are not loaded, and a missing group leaves its collection
      // empty. For example, with one stored group only ComplexModeGroupTriggers1 is filled.
      for (int i = 0; i < MAX_GROUPS && i < entity.ComplexTriggerInfo.TriggerGroups.Count; i++)
      {
        TriggerGroup tg = entity.ComplexTriggerInfo.TriggerGroups[i];
        List<Tuple<LightweightEntity, LightweightEntity>> mutualGroup = new List<Tuple<LightweightEntity, LightweightEntity>>();
        foreach (long triggerId in tg.Triggers)
        {
          LightweightEntity trigger = EntityAgent.GetLightweightEntity(triggerId);
          var triggerParent = trigger?.GetLogicalParent();

          if (trigger != null && triggerParent != null && !trigger.IsEqualOrSubtypeOf(EntityType.TriggerTypeButton))
              mutualGroup.Add(new Tuple<LightweightEntity, LightweightEntity>(trigger, triggerParent));
        }

        // Each group is gathered into a list first and then added to its own collection in one
        // step.
        switch (i)
        {
          case 0:
            ComplexModeGroupTriggers1.AddRange(mutualGroup);
            break;
          case 1:
            ComplexModeGroupTriggers2.AddRange(mutualGroup);
            break;
          case 2:
            ComplexModeGroupTriggers3.AddRange(mutualGroup);
            break;
          default:
            break;
        }
      }

      // Integer division by 1000. For example, a stored Delta of 5000 shows as 5.
      ComplexModeDelta = entity.ComplexTriggerInfo.Delta / 1000;
    }

    /// <summary>
    /// Opens the trigger chooser preselected with the current triggers. The list is replaced only
    /// when ShowDialog returns true.
    /// </summary>
    private void DoSelectTriggers()
    {
      // The chooser is seeded with the trigger entities only. It hands back full trigger/parent
      // pairs from GetSelectedActivities.
      List<LightweightEntity> activities = new List<LightweightEntity>();
      foreach (Tuple<LightweightEntity, LightweightEntity> t in Triggers)
      {
        activities.Add(t.Item1);
      }
      // Uses the lazily built flat-mode tree, so the first call here creates it.
      var vm = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableTriggers);
      vm.SetSelectedActivities(activities);

      var choiceWindow = new ActivityChoiceWindow()
      {
        DataContext = vm,
        WindowStartupLocation = WindowStartupLocation.CenterScreen
      };

      // Modal call. The page waits here until the window closes.
      var dialogResult = choiceWindow.ShowDialog();

      // A null or false result, such as a cancelled dialog, leaves Triggers unchanged.
      if (dialogResult != null && (bool)dialogResult)
      {
        var result = vm.GetSelectedActivities();
        // Clearing and then adding one item at a time raises a CollectionChanged event, and so a
        // TriggersChanged call, for every step.
        Triggers.Clear();
        foreach (var r in result)
        {
          Triggers.Add(r);
        }
      }
    }

    /// <summary>
    /// Same flow as DoSelectTriggers, but for preconditions, using the whitelist-filtered init
    /// tree.
    /// </summary>
    private void DoSelectComplexModeInitTriggers()
    {
      List<LightweightEntity> activities = new List<LightweightEntity>();
      foreach (Tuple<LightweightEntity, LightweightEntity> t in ComplexModeInitTriggers)
      {
        activities.Add(t.Item1);
      }
      // Only types accepted by IsValidComplexModeInitTrigger can be offered here.
      var vm = new ActivityChoiceViewModel(ConfigLayerViewModel, ComplexModeAvailableInitTriggers);
      vm.SetSelectedActivities(activities);

      var choiceWindow = new ActivityChoiceWindow()
      {
        DataContext = vm,
        WindowStartupLocation = WindowStartupLocation.CenterScreen
      };

      var dialogResult = choiceWindow.ShowDialog();

      if (dialogResult != null && (bool)dialogResult)
      {
        var result = vm.GetSelectedActivities();
        ComplexModeInitTriggers.Clear();
        foreach (var r in result)
        {
          ComplexModeInitTriggers.Add(r);
        }
      }
    }

    /// <summary>
    /// Same flow for group 1. The chooser's starting selection and the replaced collection are both
    /// ComplexModeGroupTriggers1.
    /// </summary>
    private void DoSelectComplexModeGroupTriggers1()
    {
      List<LightweightEntity> activities = new List<LightweightEntity>();
      foreach (Tuple<LightweightEntity, LightweightEntity> t in ComplexModeGroupTriggers1)
      {
        activities.Add(t.Item1);
      }
      // All three groups share the same tree instance. Each chooser gets its own
      // ActivityChoiceViewModel with that group's selection.
      var vm = new ActivityChoiceViewModel(ConfigLayerViewModel, ComplexModeAvailableTriggers);
      vm.SetSelectedActivities(activities);

      var choiceWindow = new ActivityChoiceWindow()
      {
        DataContext = vm,
        WindowStartupLocation = WindowStartupLocation.CenterScreen
      };

      var dialogResult = choiceWindow.ShowDialog();

      if (dialogResult != null && (bool)dialogResult)
      {
        var result = vm.GetSelectedActivities();
        ComplexModeGroupTriggers1.Clear();
        foreach (var r in result)
        {
          ComplexModeGroupTriggers1.Add(r);
        }
      }
    }

    /// <summary>
    /// Same flow for group 2. It reads and replaces only ComplexModeGroupTriggers2.
    /// </summary>
    private void DoSelectComplexModeGroupTriggers2()
    {
      List<LightweightEntity> activities = new List<LightweightEntity>();
      foreach (Tuple<LightweightEntity, LightweightEntity> t in ComplexModeGroupTriggers2)
      {
        activities.Add(t.Item1);
      }
      var vm = new ActivityChoiceViewModel(ConfigLayerViewModel, ComplexModeAvailableTriggers);
      vm.SetSelectedActivities(activities);

      var choiceWindow = new ActivityChoiceWindow()
      {
        DataContext = vm,
        WindowStartupLocation = WindowStartupLocation.CenterScreen
      };

      var dialogResult = choiceWindow.ShowDialog();

      if (dialogResult != null && (bool)dialogResult)
      {
        var result = vm.GetSelectedActivities();
        ComplexModeGroupTriggers2.Clear();
        foreach (var r in result)
        {
          ComplexModeGroupTriggers2.Add(r);
        }
      }
    }

    /// <summary>
    /// Same flow for group 3. It reads and replaces only ComplexModeGroupTriggers3.
    /// </summary>
    private void DoSelectComplexModeGroupTriggers3()
    {
      List<LightweightEntity> activities = new List<LightweightEntity>();
      foreach (Tuple<LightweightEntity, LightweightEntity> t in ComplexModeGroupTriggers3)
      {
        activities.Add(t.Item1);
      }
      var vm = new ActivityChoiceViewModel(ConfigLayerViewModel, ComplexModeAvailableTriggers);
      vm.SetSelectedActivities(activities);

      var choiceWindow = new ActivityChoiceWindow()
      {
        DataContext = vm,
        WindowStartupLocation = WindowStartupLocation.CenterScreen
      };

      var dialogResult = choiceWindow.ShowDialog();

      if (dialogResult != null && (bool)dialogResult)
      {
        var result = vm.GetSelectedActivities();
        ComplexModeGroupTriggers3.Clear();
        foreach (var r in result)
        {
          ComplexModeGroupTriggers3.Add(r);
        }
      }
    }
    #endregion
  }
}
