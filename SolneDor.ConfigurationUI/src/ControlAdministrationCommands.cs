/*
 * Provides one shared set of bindable commands, one per configuration area, each paired with a
 * dependency property that decides whether that area's entry is shown. The constructor binds every
 * command to a private handler and subscribes to authorization, license and view-model property
 * changes. Those events lead, when they concern the active installation or its branch, to
 * UpdateVisible, which recomputes all flags from the current user's create, edit and view rights,
 * a maps license flag and the SSI-version switch. Each handler sets the config-mode title, limits
 * the configuration tree to one entity type list and selects a category on the main window. Every
 * flag starts as true and stays so until the first update.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;
using System.ComponentModel;
using System.Windows;
using License = SolneDor.BusinessLogic.License.License;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Derives from DependencyObject so each visibility flag can be a dependency property with change
  /// notification for bindings; it also supplies the Dispatcher that InstallationChanged uses to
  /// get back onto the owning thread.
  /// </summary>
  public class ControlAdministrationCommands : DependencyObject
  {
    #region properties

    /// <summary>
    /// Created once in the constructor and only replaceable from inside the class; every command
    /// below follows the same pattern and runs a private handler of the same area.
    /// </summary>
    public RelayCommand CamerasCommand { get; private set; }

    public Boolean CamerasVisible
    {
      get { return (Boolean)GetValue(CamerasVisibleProperty); }
      set { SetValue(CamerasVisibleProperty, value); }
    }

    /// <summary>
    /// The default of true means the area is shown until UpdateVisible has run once; every other
    /// flag registered here uses the same default.
    /// </summary>
    public static readonly DependencyProperty CamerasVisibleProperty =
    DependencyProperty.Register("CamerasVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand OtherHardwareCommand { get; private set; }

    public Boolean OtherHardwareVisible
    {
      get { return (Boolean)GetValue(OtherHardwareVisibleProperty); }
      set { SetValue(OtherHardwareVisibleProperty, value); }
    }

    public static readonly DependencyProperty OtherHardwareVisibleProperty =
    DependencyProperty.Register("OtherHardwareVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand EventInterfacesCommand { get; private set; }

    /// <summary>
    /// Unlike its siblings this flag carries "Command" in its name, so bindings must use
    /// EventInterfacesCommandVisible exactly as registered here.
    /// </summary>
    public Boolean EventInterfacesCommandVisible
    {
      get { return (Boolean)GetValue(EventInterfacesCommandVisibleProperty); }
      set { SetValue(EventInterfacesCommandVisibleProperty, value); }
    }

    public static readonly DependencyProperty EventInterfacesCommandVisibleProperty =
    DependencyProperty.Register("EventInterfacesCommandVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand LicensPlateGroupsCommand { get; private set; }

    public Boolean LicensPlateGroupsVisible
    {
      get { return (Boolean)GetValue(LicensPlateGroupsVisibleProperty); }
      set { SetValue(LicensPlateGroupsVisibleProperty, value); }
    }

    public static readonly DependencyProperty LicensPlateGroupsVisibleProperty =
    DependencyProperty.Register("LicensPlateGroupsVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand TimerangesCommand { get; private set; }

    public Boolean TimerangesVisible
    {
      get { return (Boolean)GetValue(TimerangesVisibleProperty); }
      set { SetValue(TimerangesVisibleProperty, value); }
    }

    public static readonly DependencyProperty TimerangesVisibleProperty =
    DependencyProperty.Register("TimerangesVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand ButtonsCommand { get; private set; }

    public Boolean ButtonsVisible
    {
      get { return (Boolean)GetValue(ButtonsVisibleProperty); }
      set { SetValue(ButtonsVisibleProperty, value); }
    }

    public static readonly DependencyProperty ButtonsVisibleProperty =
    DependencyProperty.Register("ButtonsVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand WebpagesCommand { get; private set; }

    public Boolean WebpagesVisible
    {
      get { return (Boolean)GetValue(WebpagesVisibleProperty); }
      set { SetValue(WebpagesVisibleProperty, value); }
    }

    public static readonly DependencyProperty WebpagesVisibleProperty =
    DependencyProperty.Register("WebpagesVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand MapsCommand { get; private set; }

    public Boolean MapsVisible
    {
      get { return (Boolean)GetValue(MapsVisibleProperty); }
      set { SetValue(MapsVisibleProperty, value); }
    }

    public static readonly DependencyProperty MapsVisibleProperty =
    DependencyProperty.Register("MapsVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand VideowallsCommand { get; private set; }

    public Boolean VideowallsVisible
    {
      get { return (Boolean)GetValue(VideowallsVisibleProperty); }
      set { SetValue(VideowallsVisibleProperty, value); }
    }

    public static readonly DependencyProperty VideowallsVisibleProperty =
    DependencyProperty.Register("VideowallsVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand LayersCommand { get; private set; }

    public Boolean LayersVisible
    {
      get { return (Boolean)GetValue(LayersVisibleProperty); }
      set { SetValue(LayersVisibleProperty, value); }
    }

    public static readonly DependencyProperty LayersVisibleProperty =
    DependencyProperty.Register("LayersVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand UsersCommand { get; private set; }

    public Boolean UsersVisible
    {
      get { return (Boolean)GetValue(UsersVisibleProperty); }
      set { SetValue(UsersVisibleProperty, value); }
    }

    public static readonly DependencyProperty UsersVisibleProperty =
    DependencyProperty.Register("UsersVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand GroupsCommand { get; private set; }

    public Boolean GroupsVisible
    {
      get { return (Boolean)GetValue(GroupsVisibleProperty); }
      set { SetValue(GroupsVisibleProperty, value); }
    }

    public static readonly DependencyProperty GroupsVisibleProperty =
    DependencyProperty.Register("GroupsVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand ProfilesCommand { get; private set; }

    public Boolean ProfilesVisible
    {
      get { return (Boolean)GetValue(ProfilesVisibleProperty); }
      set { SetValue(ProfilesVisibleProperty, value); }
    }

    public static readonly DependencyProperty ProfilesVisibleProperty =
    DependencyProperty.Register("ProfilesVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand AlarmsCommand { get; private set; }

    public Boolean AlarmsVisible
    {
      get { return (Boolean)GetValue(AlarmsVisibleProperty); }
      set { SetValue(AlarmsVisibleProperty, value); }
    }

    public static readonly DependencyProperty AlarmsVisibleProperty =
    DependencyProperty.Register("AlarmsVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand PatrolsCommand { get; private set; }

    public Boolean PatrolsVisible
    {
      get { return (Boolean)GetValue(PatrolsVisibleProperty); }
      set { SetValue(PatrolsVisibleProperty, value); }
    }

    public static readonly DependencyProperty PatrolsVisibleProperty =
    DependencyProperty.Register("PatrolsVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand SequencesCommand { get; private set; }

    public Boolean SequencesVisible
    {
      get { return (Boolean)GetValue(SequencesVisibleProperty); }
      set { SetValue(SequencesVisibleProperty, value); }
    }

    public static readonly DependencyProperty SequencesVisibleProperty =
    DependencyProperty.Register("SequencesVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand ServersCommand { get; private set; }

    public Boolean ServersVisible
    {
      get { return (Boolean)GetValue(ServersVisibleProperty); }
      set { SetValue(ServersVisibleProperty, value); }
    }

    public static readonly DependencyProperty ServersVisibleProperty =
    DependencyProperty.Register("ServersVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));


    public RelayCommand SystemCommand { get; private set; }

    public Boolean SystemVisible
    {
      get { return (Boolean)GetValue(SystemVisibleProperty); }
      set { SetValue(SystemVisibleProperty, value); }
    }

    public static readonly DependencyProperty SystemVisibleProperty =
    DependencyProperty.Register("SystemVisible", typeof(Boolean), typeof(ControlAdministrationCommands), new UIPropertyMetadata(true));

    #endregion

    #region constructor

    /// <summary>
    /// Backing field for Instance; stays null until the first read of Instance.
    /// </summary>
    static ControlAdministrationCommands instanceProperty;
    /// <summary>
    /// The first read constructs the object and attaches all event handlers; later reads return
    /// that same object. The object's Dispatcher belongs to the thread that made that first read.
    /// </summary>
    public static ControlAdministrationCommands Instance
    {
      get
      {
        if (instanceProperty == null)
        {
          instanceProperty = new ControlAdministrationCommands();
        }
        return instanceProperty;
      }
    }

    /// <summary>
    /// Private so the only instance is the one created through Instance. The constructor does not
    /// call UpdateVisible, so all flags keep their default true until one of the subscribed events
    /// fires.
    /// </summary>
    private ControlAdministrationCommands()
    {
      // Each RelayCommand receives only an execute action, so the command itself applies no
      // can-execute rule; hiding an area is left to the matching visibility flag.
      CamerasCommand = new RelayCommand(Cameras);
      OtherHardwareCommand = new RelayCommand(OtherHardware);
      EventInterfacesCommand = new RelayCommand(EventInterfaces);
      LicensPlateGroupsCommand = new RelayCommand(LicensPlateGroups);
      TimerangesCommand = new RelayCommand(Timeranges);
      ButtonsCommand = new RelayCommand(Buttons);
      // WebpagesCommand runs the handler named Webpage, in the singular.
      WebpagesCommand = new RelayCommand(Webpage);
      MapsCommand = new RelayCommand(Maps);
      VideowallsCommand = new RelayCommand(Videowalls);
      LayersCommand = new RelayCommand(Layers);
      UsersCommand = new RelayCommand(Users);
      GroupsCommand = new RelayCommand(Groups);
      ProfilesCommand = new RelayCommand(Profiles);
      AlarmsCommand = new RelayCommand(Alarms);
      PatrolsCommand = new RelayCommand(Patrols);
      SequencesCommand = new RelayCommand(Sequences);
      ServersCommand = new RelayCommand(Servers);
      SystemCommand = new RelayCommand(System);

      // Authorization and license changes share one handler because both only report an
      // installation ID, and both can change what the current user may see.
      InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
      Controls.LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;

      // When no view model exists yet, no property-change subscription is made, and visibility
      // then follows only the authorization and license events.
      if (ApplicationViewModel.ViewModel != null)
      {
        ApplicationViewModel.ViewModel.PropertyChanged += ApplicationViewModelPropertyChanged;
      }
    }

    /// <summary>
    /// May be raised on a thread other than the one that owns this object; in that case it
    /// re-invokes itself on the owning thread before touching any dependency property.
    /// </summary>
    private void InstallationChanged(Guid installationID)
    {
      if(!Dispatcher.CheckAccess())
      {
        // Dispatcher.Invoke is synchronous, so the raising thread waits until the recursive call
        // has finished updating the flags.
        Dispatcher.Invoke(new Action<Guid>(InstallationChanged), installationID);
      }
      else
      {
        // Changes for any other installation are ignored; for example, a license change for
        // installation B while config mode shows installation A leaves every flag as it is.
        if (installationID.Equals(ApplicationViewModel.ViewModel.ConfigModeInstallationID))
        {
          // The branch is read from the view model at this moment, because the event supplies only
          // the installation ID.
          Int64 branchID = ApplicationViewModel.ViewModel.ConfigModeBranchID;
          UpdateVisible(installationID, branchID);
        }
      }
    }

    /// <summary>
    /// Reacts only when the config-mode installation or branch changes; nameof yields just the
    /// member name, such as "ConfigModeBranchID", which is what PropertyName is compared to.
    /// </summary>
    private void ApplicationViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals(nameof(ApplicationViewModel.ViewModel.ConfigModeInstallationID)) || e.PropertyName.Equals(nameof(ApplicationViewModel.ViewModel.ConfigModeBranchID)))
      {
        // Both values are read fresh from the view model, so a branch change is always evaluated
        // against the installation that is current at that moment.
        Guid installationID = ApplicationViewModel.ViewModel.ConfigModeInstallationID;
        Int64 branchID = ApplicationViewModel.ViewModel.ConfigModeBranchID;
        UpdateVisible(installationID, branchID);
      }
    }

    /// <summary>
    /// Recomputes all eighteen visibility flags for the given installation and branch. Each
    /// assignment goes through SetValue, so bound UI elements update as soon as their own flag
    /// changes.
    /// </summary>
    private void UpdateVisible(Guid installationID, Int64 branchID)
    {
      // Most areas are visible when the user has at least one of the area's create, edit or view
      // rights; the rule is in the five-argument Check.
      CamerasVisible = Check(installationID, branchID, RightType.CreateCamera, RightType.EditCamera, RightType.ViewCamera);
      OtherHardwareVisible = Check(installationID, branchID, RightType.CreateGenericController, RightType.EditGenericController, RightType.ViewGenericController);
      LicensPlateGroupsVisible = Check(installationID, branchID, RightType.CreateLPRGroup, RightType.EditLPRGroup, RightType.ViewLPRGroup);
      TimerangesVisible = Check(installationID, branchID, RightType.CreateTimeRange, RightType.EditTimeRange, RightType.ViewTimeRange);
      ButtonsVisible = Check(installationID, branchID, RightType.CreateButton, RightType.EditButton, RightType.ViewButton);
      UsersVisible = Check(installationID, branchID, RightType.CreateUser, RightType.EditUser, RightType.ViewUser);
      // Groups have no rights of their own; on every version they are gated by the same user
      // rights as the Users area.
      GroupsVisible = Check(installationID, branchID, RightType.CreateUser, RightType.EditUser, RightType.ViewUser);
      // On the SSI version these six areas are hidden whatever rights the user holds, and their
      // rights are not queried at all.
      if (OemResources.IsOnSSIVersion)
      {
        WebpagesVisible = false;
        LayersVisible = false;
        MapsVisible = false;
        ProfilesVisible = false;
        PatrolsVisible = false;
        VideowallsVisible = false;
      }
      else
      {
        WebpagesVisible = Check(installationID, branchID, RightType.CreateWebPage, RightType.EditWebPage, RightType.ViewWebPage);
        LayersVisible = Check(installationID, branchID, RightType.CreateLayer, RightType.EditLayer, RightType.ViewLayer);
        // Maps needs both the EnableMaps license flag and a matching right; because &&
        // short-circuits, no rights are looked up when the license for this installation lacks
        // maps.
        MapsVisible = Check(installationID, (l)=>l.EnableMaps) && Check(installationID, branchID, RightType.CreateMap, RightType.EditMap, RightType.ViewMap);
        // Profiles have no rights of their own either; they are gated by the same user rights as
        // the Users area.
        ProfilesVisible = Check(installationID, branchID, RightType.CreateUser, RightType.EditUser, RightType.ViewUser);
        PatrolsVisible = Check(installationID, branchID, RightType.CreatePatrol, RightType.EditPatrol, RightType.ViewPatrol);
        VideowallsVisible = Check(installationID, branchID, RightType.CreateVideoWall, RightType.EditVideoWall, RightType.ViewVideoWall);
      }
      // Alarms, sequences, servers, system and event interfaces are evaluated the same way on
      // every version.
      AlarmsVisible = Check(installationID, branchID, RightType.CreateAlarm, RightType.EditAlarm, RightType.ViewAlarm);
      SequencesVisible = Check(installationID, branchID, RightType.CreateSequence, RightType.EditSequence, RightType.ViewSequence);
      ServersVisible = Check(installationID, branchID, RightType.CreateServer, RightType.EditServer, RightType.ViewServer);
      // System can only be shown when branchID is 0; for example, with branchID 5 the flag becomes
      // false and, through the short-circuit, no system rights are looked up.
      SystemVisible = branchID == 0 && Check(installationID, branchID, RightType.CreateSystem, RightType.EditSystem, RightType.ViewSystem);
      EventInterfacesCommandVisible = Check(installationID, branchID, RightType.CreateEventInterface, RightType.EditEventInterface, RightType.ViewEventInterface);
    }

    /// <summary>
    /// License overload: hands the predicate to a new LicenseCheck for the given installation and
    /// returns its answer unchanged.
    /// </summary>
    private Boolean Check(Guid installationID, Func<License, Boolean> check)
    {
      Boolean isLicensed = new LicenseCheck().IsLicensed(installationID, check);
      return isLicensed;
    }

    /// <summary>
    /// Rights overload: returns true when any of the three rights is both a valid right for
    /// ControlAdministration and held by the current user in this installation and branch. All six
    /// lookups run on every call, since they are computed before the result is combined.
    /// </summary>
    private Boolean Check(Guid installationID, Int64 branchID, RightType createRightType, RightType editRightType, RightType viewRightType)
    {
      // Don't show ControlAdministration at all if RightType is not valid for
      // EntityType or user does not have rights for it
      Boolean isCreateRightTypeValid = RightsCheck.EntityRightCombinationValid(EntityType.ControlAdministration, createRightType);
      Boolean isCreateRightTypeActive = RightsCheck.CurrentUserHasRight(installationID, branchID, createRightType);
      Boolean isEditRightTypeValid = RightsCheck.EntityRightCombinationValid(EntityType.ControlAdministration, editRightType);
      Boolean isEditRightTypeActive = RightsCheck.CurrentUserHasRight(installationID, branchID, editRightType);
      Boolean isViewRightTypeValid = RightsCheck.EntityRightCombinationValid(EntityType.ControlAdministration, viewRightType);
      Boolean isViewRightTypeActive = RightsCheck.CurrentUserHasRight(installationID, branchID, viewRightType);

      // Example: create right not valid for ControlAdministration, edit right valid but not held,
      // view right valid and held gives false, false and true, so the result is true.
      return (isCreateRightTypeValid && isCreateRightTypeActive) ||
             (isEditRightTypeValid && isEditRightTypeActive) ||
             (isViewRightTypeValid && isViewRightTypeActive);
    }

    #endregion

    #region command methods

    /// <summary>
    /// Every handler below ignores its state argument and takes the same three steps: set the
    /// config-mode title, limit the configuration tree to one entity type list, then select the
    /// matching category on the main window.
    /// </summary>
    private void Cameras(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationCameras);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Video);

      // The category name does not always match the area name; cameras select VideoInputs here,
      // and timeranges below select Timeframes.
      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.VideoInputs;
    }

    private void OtherHardware(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationHardware);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.OtherHardware);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.OtherHardware;
    }

    private void EventInterfaces(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationEventInterfaces);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.EventInterfaces);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.EventInterfaces;
    }

    private void LicensPlateGroups(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationLicensePlateGroups);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.LPR);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.LPR;
    }

    private void Timeranges(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationTimeranges);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.TimeRange);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Timeframes;
    }

    private void Buttons(object state)
    {
      // On the SSI version this area carries the triggers title, but the entity list and category
      // stay the same as for buttons.
      if (OemResources.IsOnSSIVersion)
      {
        ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationTriggers);
      }
      else
      {
        ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationButtons);
      }
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Button);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Buttons;
    }

    private void Webpage(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationWebpages);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.WebPage);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.WebPages;
    }

    private void Maps(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationMaps);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Map);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Maps;
    }

    private void Videowalls(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationVideowalls);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.VideoWall);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.VideoWalls;
    }

    private void Layers(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationLayers);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Layer);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Layers;
    }

    private void Users(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationUsers);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.User);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Users;
    }

    /// <summary>
    /// Groups get their own entity list and category, even though their visibility uses the user
    /// rights.
    /// </summary>
    private void Groups(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationGroups);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Group);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Groups;
    }

    /// <summary>
    /// Profiles get their own entity list and category, even though their visibility uses the user
    /// rights.
    /// </summary>
    private void Profiles(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationProfiles);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Profile);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Profiles;

    }

    private void Alarms(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationAlarms);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Alarm);
      
      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Alarms;
    }

    private void Patrols(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationPatrols);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Patrol);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Patrols;
    }

    private void Sequences(object state)
    {
      // On the SSI version the sequences area takes the patrols title; the patrols area itself is
      // hidden there by UpdateVisible, so the two titles do not appear together.
      if (OemResources.IsOnSSIVersion)
      {
        ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationPatrols);
      }
      else
      {
        ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationSequences);
      }
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Sequence);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Sequences;
    }

    private void Servers(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationServers);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Server);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Servers;
    }

    /// <summary>
    /// Opens the system area, which UpdateVisible only shows when branchID is 0.
    /// </summary>
    private void System(object state)
    {
      ApplicationViewModel.ViewModel.SetConfigModeTypeName(TextResources.Resource1.ControlAdministrationSystem);
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.System);

      ApplicationViewModel.ViewModel.MainWindow.CurrentSelectedEntityCategory = ConfigModeCategories.Systems;
    }

    #endregion
  }
}
