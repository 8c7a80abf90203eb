/*
 * Backs the general settings page of a group: it copies the group's enabled flag, name,
 * description, time range, trigger, background color and user membership into bindable properties,
 * and writes the edited values back. UpdateViewModel loads the values with IgnoreModified raised,
 * so loading is not counted as an edit by the page. UpdateEntity writes the values back and
 * records in ChangedUsers each user whose membership flipped. Edits reach
 * ConfigPageViewModel.OnPagePropertyChanged through property callbacks or through the callbacks of
 * the time range and user lists. The trigger is picked in a modal dialog over a trigger tree that
 * is built on first use and disposed with the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
  public class GroupGeneralConfigPageViewModel : GroupConfigPageViewModel
  {
    #region public properties
    /// <summary>
    /// The default is true, and each change is reported to the page through OnPagePropertyChanged.
    /// </summary>
    public static readonly DependencyProperty IsActivatedProperty =
      DependencyProperty.Register("IsActivated", typeof(Boolean), typeof(GroupGeneralConfigPageViewModel),
                                    new UIPropertyMetadata(true, ConfigPageViewModel.OnPagePropertyChanged));

    /// <summary>
    /// Unlike the other registered properties this one has no change callback, so switching it
    /// never marks the page as modified.
    /// </summary>
    public static readonly DependencyProperty IsActivatedEnabledProperty =
      DependencyProperty.Register("IsActivatedEnabled", typeof(Boolean), typeof(GroupGeneralConfigPageViewModel),
                                    new UIPropertyMetadata(true));

    public static readonly DependencyProperty NameProperty =
      DependencyProperty.Register("Name", typeof(String), typeof(GroupGeneralConfigPageViewModel),
                                  new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

    public static readonly DependencyProperty DescriptionProperty =
      DependencyProperty.Register("Description", typeof(String), typeof(GroupGeneralConfigPageViewModel),
                                  new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

    public static readonly DependencyProperty TimeRangeProperty =
      DependencyProperty.Register("TimeRange", typeof(LightweightEntity), typeof(GroupGeneralConfigPageViewModel),
                                  new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

    /// <summary>
    /// Item1 is the chosen trigger entity and Item2 its logical parent; only Item1 is written back,
    /// as DigitalInputID.
    /// </summary>
    public static readonly DependencyProperty TriggerProperty =
      DependencyProperty.Register("Trigger", typeof(Tuple<LightweightEntity, LightweightEntity>), typeof(GroupGeneralConfigPageViewModel),
                                  new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

    /// <summary>
    /// The default is Black until UpdateViewModel picks a color from the palette.
    /// </summary>
    public static readonly DependencyProperty BackgroundColorProperty =
      DependencyProperty.Register("BackgroundColor", typeof(System.Drawing.Color), typeof(GroupGeneralConfigPageViewModel),
                                  new UIPropertyMetadata(System.Drawing.Color.Black, ConfigPageViewModel.OnPagePropertyChanged));

    public Boolean IsActivated
    {
      get { return (Boolean)GetValue(IsActivatedProperty); }
      set { SetValue(IsActivatedProperty, value); }
    }

    public Boolean IsActivatedEnabled
    {
      get { return (Boolean)GetValue(IsActivatedEnabledProperty); }
      set { SetValue(IsActivatedEnabledProperty, value); }
    }

    public String Name
    {
      get { return (String)GetValue(NameProperty); }
      set { SetValue(NameProperty, value); }
    }

    public String Description
    {
      get { return (String)GetValue(DescriptionProperty); }
      set { SetValue(DescriptionProperty, value); }
    }

    public LightweightEntity TimeRange
    {
      get { return (LightweightEntity)GetValue(TimeRangeProperty); }
      set { SetValue(TimeRangeProperty, value); }
    }

    public TimeRangeListViewModel TimeRanges { get; private set; }

    public Tuple<LightweightEntity,LightweightEntity> Trigger
    {
      get { return (Tuple<LightweightEntity,LightweightEntity>)GetValue(TriggerProperty); }
      set { SetValue(TriggerProperty, value); }
    }

    public ObservableCollection<Color> AvailableBackgroundColors { get; private set; }

    public System.Drawing.Color BackgroundColor
    {
      get { return (System.Drawing.Color)GetValue(BackgroundColorProperty); }
      set { SetValue(BackgroundColorProperty, value); }
    }

    public UserListViewModel Users { get; private set; }
    
    public RelayCommand SelectTrigger { get; private set; }

    private Boolean HideSubBranchesInAvailableTriggers
    {
      get
      {
        // Sub branches are hidden only when the layer's branch ID is 0.
        return (LayerLightweightEntity.GetBranchID() == 0);
      }
    }

    private TriggerTreeViewModel AvailableTriggersProperty;
    public TriggerTreeViewModel AvailableTriggers
    {
      get
      {
        // The tree is built once and cached, so every dialog opened by DoSelectTrigger reuses it.
        // Its root is the branch entity of the layer's installation, loaded on demand and
        // expanded. The tree and the root both get the IsValidTrigger filter.
        if (AvailableTriggersProperty == null)
        {
          AvailableTriggersProperty = new TriggerTreeViewModel(false, HideSubBranchesInAvailableTriggers, IsValidTrigger);
          var rootTreeViewModel = new TriggerTreeNodeViewModel(AvailableTriggersProperty, HideSubBranchesInAvailableTriggers, IsValidTrigger);
          rootTreeViewModel.SetModel(InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID()),
                                     TreeLoadingLogic.LoadOnDemand, TreeVisibilityLogic.ShowAll);
          rootTreeViewModel.IsExpanded = true;
          AvailableTriggersProperty.Roots.Add(rootTreeViewModel);
        }
        return AvailableTriggersProperty;
      }
    }
    #endregion

    #region constructor and destructor
    public GroupGeneralConfigPageViewModel()
    {
      // The caption is set with IgnoreModified raised so that building the page does not count as
      // an edit.
      IgnoreModified = true;
      PageCaption = Resource1.Common_General;
      IgnoreModified = false;
    }

    public override void Dispose()
    {
      // The trigger tree exists only if AvailableTriggers was read, so it is disposed only in that
      // case.
      if (AvailableTriggersProperty != null)
      {
        AvailableTriggersProperty.Dispose();
      }
      
      base.Dispose();
    }
    #endregion

    #region public methods

    private bool IsValidTrigger(EntityType triggerType)
    {
      // Only these six entity types can be chosen as a trigger; any other type gives false.
      if (triggerType.Equals(EntityType.Watchdog) ||
              triggerType.Equals(EntityType.Timer) ||
              triggerType.Equals(EntityType.DigitalInput) ||
              triggerType.Equals(EntityType.MotionDetectionGroup) ||
              triggerType.Equals(EntityType.ExceptionDetectionGroup) ||
              triggerType.Equals(EntityType.DigitalLinkGroup))
        return true;

      return false;
    }

    public override void UpdateViewModel()
    {
      base.UpdateViewModel();

      IgnoreModified = true;

      // The command is built again on each call of UpdateViewModel.
      SelectTrigger = new RelayCommand(
        (obj) =>
        {
          DoSelectTrigger();
        });

      // is activated property
      IsActivated = LayerHeavyweightEntity.Enabled;
      // An administrator group's activation cannot be switched from this page.
      IsActivatedEnabled = !IsAdministratorGroup;

      // name property
      Name = LayerHeavyweightEntity.Name;

      // description property
      Description = ((Group)LayerHeavyweightEntity).Description;

      // time range property
      TimeRanges = new TimeRangeListViewModel(LayerHeavyweightEntity.InstallationID, LayerLightweightEntity.GetBranchID(), TimeRangesChange);
      // A TimeID of zero or less selects the first list entry, so Elements must hold at least one
      // entry here.
      if (((Group)LayerHeavyweightEntity).TimeID <= 0)
      {
        TimeRanges.SelectedEntry = TimeRanges.Elements[0];
        TimeRange = TimeRanges.SelectedEntry.Entity;
      }
      else
      {
        // If no entry matches TimeID, the selection and TimeRange are left as they were.
        foreach (EntitySelectionViewModel timeRange in TimeRanges.Elements)
        {
          if (((Group)LayerHeavyweightEntity).TimeID == timeRange.Entity.ID)
          {
            TimeRanges.SelectedEntry = timeRange;
            TimeRange = TimeRanges.SelectedEntry.Entity;
          }
        }
      }

      // trigger property
      long inputGroup = ((Group)LayerHeavyweightEntity).DigitalInputID;
      LightweightEntity inputGroupLight = EntityAgent.GetLightweightEntity(inputGroup);
      // The logical parent of the input entity becomes the second item of the trigger pair.
      LightweightEntity subInputGroupLight = inputGroupLight != null ? inputGroupLight.GetLogicalParent():null;

      // If either entity is missing, both items become null. For example, a DigitalInputID that
      // resolves to no entity shows as no trigger.
      if (inputGroupLight != null && subInputGroupLight != null)
      {
        Trigger = new Tuple<LightweightEntity, LightweightEntity>(inputGroupLight, subInputGroupLight);
      }
      else
      {
        Trigger = new Tuple<LightweightEntity, LightweightEntity>(null, null);
      }

      // background color property
      AvailableBackgroundColors = new ObservableCollection<System.Drawing.Color>();
      AvailableBackgroundColors.AddRange(GroupViewModel.GroupBackgroundColors);
      // A stored color that is not in the palette is shown as the default group color.
      BackgroundColor = AvailableBackgroundColors.Contains(((Group)LayerHeavyweightEntity).BackgroundColor) ? ((Group)LayerHeavyweightEntity).BackgroundColor : GroupViewModel.GroupBackgroundColorDefault;

      // users property
      Users = new UserListViewModel((Group)LayerHeavyweightEntity, UsersChange);
      // Lowered only after every property is loaded, so later edits mark the page as modified
      // again.
      IgnoreModified = false;
    }

    public override void UpdateEntity()
    {
      base.UpdateEntity();

      LayerHeavyweightEntity.Enabled = IsActivated;
      LayerHeavyweightEntity.Name = Name;
      ((Group)LayerHeavyweightEntity).Description = Description;
      ((Group)LayerHeavyweightEntity).TimeID = TimeRange == null || TimeRange.ID < 0 ? -1 : TimeRange.ID;
      ((Group)LayerHeavyweightEntity).DigitalInputID = (Trigger.Item1 != null) ? Trigger.Item1.ID : -1;
      ((Group)LayerHeavyweightEntity).BackgroundColor = BackgroundColor;

      // ChangedUsers holds only the users changed by this call. For example, a selected user who
      // is not yet a member is added and listed, and a selected user who is already a member is
      // neither added nor listed.
      ChangedUsers.Clear();
      foreach (UserViewModel user in Users.Elements)
      {
        if (user.IsSelected && !((Group)LayerHeavyweightEntity).Users.Contains(user.User.ID))
        {
          ((Group) LayerHeavyweightEntity).Users.Add(user.User.ID);
          ChangedUsers.Add(user.User);
        }
        if (!user.IsSelected && ((Group)LayerHeavyweightEntity).Users.Contains(user.User.ID))
        {
          ((Group) LayerHeavyweightEntity).Users.Remove(user.User.ID);
          ChangedUsers.Add(user.User);
        }
      }
    }
    #endregion

    #region private methods
    private void TimeRangesChange()
    {
      // A dependency property callback runs only when the value differs, so the explicit call
      // below reports the change even when the same entity is chosen again.
      TimeRange = TimeRanges.SelectedEntry.Entity;
      ConfigPageViewModel.OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
    }

    /// <summary>
    /// Called by the user list whenever a selection changes, so membership edits mark the page as
    /// modified.
    /// </summary>
    private void UsersChange()
    {
      ConfigPageViewModel.OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
    }

    /// <summary>
    /// Internal, filled by UpdateEntity and cleared at the start of each of its calls.
    /// </summary>
    internal List<User> ChangedUsers = new List<User>();

    private void DoSelectTrigger()
    {
      LightweightEntity lightweightEntity = Trigger.Item1;
      // The list is seeded with the current trigger, which may be null when none is set.
      var lightweightEntities = new List<LightweightEntity> { lightweightEntity };

      var selectionViewModel = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableTriggers);
      selectionViewModel.SetSelectedActivities(lightweightEntities);

      var choiceWindow = new ActivityChoiceWindow { DataContext = selectionViewModel, WindowStartupLocation = WindowStartupLocation.CenterScreen };
      var result = choiceWindow.ShowDialog();
      // ShowDialog returns a nullable bool; only true applies the selection, and a cancelled
      // dialog leaves Trigger unchanged.
      if (result.HasValue && result.Value)
      {
        var selectedTriggerList = selectionViewModel.GetSelectedActivities();
        // An empty selection clears the trigger to (null, null), which UpdateEntity stores as
        // DigitalInputID -1.
        Tuple<LightweightEntity, LightweightEntity> selectedTrigger = selectedTriggerList.Count > 0 ?  selectedTriggerList[0] : new Tuple<LightweightEntity, LightweightEntity>(null,null);
        Trigger = new Tuple<LightweightEntity, LightweightEntity>(selectedTrigger.Item1, selectedTrigger.Item2);
      }
    }

    public override DataValidResult DataValid()
    {
      // check group name
      DataValidResult checkNameResult = NameValid(Name);
      
      if (!checkNameResult.IsValid)
      {
        // A failed name check with a null or empty message gets the not-unique group text,
        // formatted with the name.
        bool checkNameResultMessageEmpty = checkNameResult.Message == null || checkNameResult.Message.Equals(String.Empty);
        String messageText = String.Format(Resource1.AddEntityNameNotUniqueGroup, Name);
        String resultMessage = checkNameResultMessageEmpty ? messageText : checkNameResult.Message;
        return new DataValidResult(false, resultMessage);
      }
      // The base checks run only after the name check has passed.
      return base.DataValid();
    }
    #endregion
  }
}
