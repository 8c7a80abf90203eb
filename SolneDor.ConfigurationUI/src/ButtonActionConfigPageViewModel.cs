/*
 * Backs a configuration page that edits what a button entity does: open a URL with optional
 * credentials, run a program with arguments, perform one or two chosen actions with a service,
 * start or end an alarm scenario, or start a patrol. UpdateViewModel reads the Button held in
 * LayerHeavyweightEntity into dependency properties and selection lists, and UpdateEntity writes
 * the checked options back to it. UpdateViewModel must therefore run first, because it creates the
 * select commands, action tuples and lists that the rest of the class reads. Property changes flow
 * through OnPagePropertyChanged, and the two action flags also refresh the CanExecute state of the
 * select commands. Actions are chosen in a modal dialog over a lazily built action tree, and the
 * URL test runs on a background task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Each option has a bool flag; each UpdateViewModel call sets one flag to true from the stored
    /// ButtonType, and UpdateEntity turns each flag that is set into a ButtonType write.
    /// </summary>
    public class ButtonActionConfigPageViewModel : ConfigPageViewModel
    {
        #region Fields

        /// <summary>
        /// Every flag and value property below reports changes through the base
        /// OnPagePropertyChanged callback; only ActionChecked and SecondActionChecked use
        /// OnActionChanged instead.
        /// </summary>
        public static readonly
            DependencyProperty UrlCheckedProperty =
            DependencyProperty.Register( "UrlChecked",
                                         typeof( bool ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        public static readonly
            DependencyProperty UrlProperty =
            DependencyProperty.Register( "Url",
                                         typeof( string ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        public static readonly
            DependencyProperty UrlAuthorizationProperty =
            DependencyProperty.Register( "UrlAuthorization",
                                         typeof( bool ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        public static readonly
            DependencyProperty UrlUserProperty =
            DependencyProperty.Register( "UrlUser",
                                         typeof( string ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        /// <summary>
        /// Held as a plain string and passed unchanged both to the URL test and to the Button
        /// entity.
        /// </summary>
        public static readonly
            DependencyProperty UrlPasswordProperty =
            DependencyProperty.Register( "UrlPassword",
                                         typeof( string ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        public static readonly
            DependencyProperty ExecuteProgramCheckedProperty =
            DependencyProperty.Register( "ExecuteProgramChecked",
                                         typeof( bool ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        public static readonly
            DependencyProperty ProgramNameProperty =
            DependencyProperty.Register( "ProgramName",
                                         typeof( string ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        public static readonly
            DependencyProperty ProgramArgsProperty =
            DependencyProperty.Register( "ProgramArgs",
                                         typeof( string ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        /// <summary>
        /// Uses OnActionChanged so that toggling it also refreshes both select commands, whose
        /// CanExecute conditions read this flag.
        /// </summary>
        public static readonly
            DependencyProperty ActionCheckedProperty =
            DependencyProperty.Register( "ActionChecked",
                                         typeof( bool ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnActionChanged ) );

        /// <summary>
        /// Item1 is the action entity and Item2 its service; UpdateViewModel builds the pair in
        /// that order from ActionID and ServiceID, and UpdateEntity reads it back the same way.
        /// </summary>
        public static readonly
            DependencyProperty ActionProperty =
            DependencyProperty.Register( "Action",
                                         typeof( Tuple<LightweightEntity, LightweightEntity> ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        /// <summary>
        /// SelectSecondAction can execute only while both this flag and ActionChecked are true, so
        /// it shares the OnActionChanged callback.
        /// </summary>
        public static readonly
            DependencyProperty SecondActionCheckedProperty =
            DependencyProperty.Register( "SecondActionChecked",
                                         typeof( bool ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnActionChanged ) );

        public static readonly
            DependencyProperty SecondActionProperty =
            DependencyProperty.Register( "SecondAction",
                                         typeof( Tuple<LightweightEntity, LightweightEntity> ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        public static readonly
            DependencyProperty StartAlarmCheckedProperty =
            DependencyProperty.Register( "StartAlarmChecked",
                                         typeof( bool ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        public static readonly
            DependencyProperty EndAlarmCheckedProperty =
            DependencyProperty.Register( "EndAlarmChecked",
                                         typeof( bool ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        public static readonly
            DependencyProperty StartPatrolCheckedProperty =
            DependencyProperty.Register( "StartPatrolChecked",
                                         typeof( bool ),
                                         typeof( ButtonActionConfigPageViewModel ),
                                         new UIPropertyMetadata( OnPagePropertyChanged ) );

        /// <summary>
        /// Built lazily by AvailableActions and shared by both action dialogs; Dispose releases it
        /// only if it was built.
        /// </summary>
        private ActionTreeViewModel _availableActionsProperty;
        private RelayCommand _selectAction;
        private RelayCommand _selectSecondAction;
        /// <summary>
        /// These three lists are created anew on each UpdateViewModel call and stay null until
        /// then; UpdateEntity reads their SelectedEntry.
        /// </summary>
        private EntitySelectionListViewModel _availableAlarmscenariosStart;
        private EntitySelectionListViewModel _availableAlarmscenariosStop;
        private EntitySelectionListViewModel _availablePatrols;

        #endregion Fields

        #region Event Handlers

        /// <summary>
        /// Runs the common page-change handling first and then refreshes the command states; the
        /// cast holds because the callback is registered only on this type.
        /// </summary>
        private static void OnActionChanged( DependencyObject source, DependencyPropertyChangedEventArgs e )
        {
            OnPagePropertyChanged( source, e );

            ( (ButtonActionConfigPageViewModel)source ).OnActionChange();
        }

        private void OnActionChange()
        {
            // Both commands are created in UpdateViewModel, so they must exist before either
            // action flag changes; UpdateViewModel creates them before its switch can set
            // ActionChecked.
            SelectAction.FireCanExecuteChanged();
            SelectSecondAction.FireCanExecuteChanged();
        }

        #endregion Event Handlers

        #region Properties

        public bool UrlChecked
        {
            get { return (bool)GetValue( UrlCheckedProperty ); }
            set { SetValue( UrlCheckedProperty, value ); }
        }

        public string Url
        {
            get { return (string)GetValue( UrlProperty ); }
            set { SetValue( UrlProperty, value ); }
        }

        public bool UrlAuthorization
        {
            get { return (bool)GetValue( UrlAuthorizationProperty ); }
            set { SetValue( UrlAuthorizationProperty, value ); }
        }

        public string UrlUser
        {
            get { return (string)GetValue( UrlUserProperty ); }
            set { SetValue( UrlUserProperty, value ); }
        }

        public string UrlPassword
        {
            get { return (string)GetValue( UrlPasswordProperty ); }
            set { SetValue( UrlPasswordProperty, value ); }
        }

        public bool ExecuteProgramChecked
        {
            get { return (bool)GetValue( ExecuteProgramCheckedProperty ); }
            set { SetValue( ExecuteProgramCheckedProperty, value ); }
        }

        public string ProgramName
        {
            get { return (string)GetValue( ProgramNameProperty ); }
            set { SetValue( ProgramNameProperty, value ); }
        }

        public string ProgramArgs
        {
            get { return (string)GetValue( ProgramArgsProperty ); }
            set { SetValue( ProgramArgsProperty, value ); }
        }

        /// <summary>
        /// Replaced on each UpdateViewModel call and announced through PropertyChanged, so bindings
        /// pick up the new command instance.
        /// </summary>
        public RelayCommand SelectAction
        {
            get { return _selectAction; }
            private set
            {
                if( !Equals( _selectAction, value ) )
                {
                    _selectAction = value;
                    RaisePropertyChanged(nameof(SelectAction));
                }
            }
        }

        public RelayCommand SelectSecondAction
        {
            get { return _selectSecondAction; }
            private set
            {
                if( !Equals( _selectSecondAction, value ) )
                {
                    _selectSecondAction = value;
                    RaisePropertyChanged(nameof(SelectSecondAction));
                }
            }
        }

        /// <summary>
        /// True when the layer entity, looked up again through EntityAgent, has branch ID 0. The
        /// value goes as the second constructor argument to both the tree and its root node.
        /// </summary>
        bool HideSubBranchesInAvailableActions
        {
            get
            {
                var layerId = LayerLightweightEntity.ID;
                return EntityAgent.GetLightweightEntity( layerId ).GetBranchID() == 0;
            }
        }

        /// <summary>
        /// Built on first access and cached. The root node is the layer's branch entity, loaded on
        /// demand, shown in full and expanded, with IsValidAction handed to both the tree and the
        /// root as their type check.
        /// </summary>
        public ActionTreeViewModel AvailableActions
        {
            get
            {
                if( _availableActionsProperty == null )
                {
                    _availableActionsProperty = new ActionTreeViewModel(false, HideSubBranchesInAvailableActions, IsValidAction);
                    ActionTreeNodeViewModel root = new ActionTreeNodeViewModel (_availableActionsProperty, HideSubBranchesInAvailableActions, IsValidAction);
                    // The branch entity is looked up through the installation named by the layer's
                    // InstallationID, not through EntityAgent.
                    root.SetModel( InstallationManager.GetInstance().GetInstallation( LayerLightweightEntity.InstallationID ).EntityAgent.GetLightweightEntity( LayerLightweightEntity.GetBranchID() ),
                                   TreeLoadingLogic.LoadOnDemand,
                                   TreeVisibilityLogic.ShowAll );
                    root.IsExpanded = true;
                        _availableActionsProperty.Roots.Add( root );
                }

                return _availableActionsProperty;
            }
        }

        public bool ActionChecked
        {
            get { return (bool)GetValue( ActionCheckedProperty ); }
            set { SetValue( ActionCheckedProperty, value ); }
        }

        public Tuple<LightweightEntity, LightweightEntity> Action
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue( ActionProperty ); }
            set { SetValue( ActionProperty, value ); }
        }

        public bool SecondActionChecked
        {
            get { return (bool)GetValue( SecondActionCheckedProperty ); }
            set { SetValue( SecondActionCheckedProperty, value ); }
        }

        public Tuple<LightweightEntity, LightweightEntity> SecondAction
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue( SecondActionProperty ); }
            set { SetValue( SecondActionProperty, value ); }
        }

        public bool StartAlarmChecked
        {
            get { return (bool)GetValue( StartAlarmCheckedProperty ); }
            set { SetValue( StartAlarmCheckedProperty, value ); }
        }

        public bool EndAlarmChecked
        {
            get { return (bool)GetValue( EndAlarmCheckedProperty ); }
            set { SetValue( EndAlarmCheckedProperty, value ); }
        }

        public bool StartPatrolChecked
        {
            get { return (bool)GetValue( StartPatrolCheckedProperty ); }
            set { SetValue( StartPatrolCheckedProperty, value ); }
        }

        public EntitySelectionListViewModel AvailableAlarmscenariosStart
        {
            get { return _availableAlarmscenariosStart; }
            private set
            {
                if( !Equals( _availableAlarmscenariosStart, value ) )
                {
                    _availableAlarmscenariosStart = value;
                    RaisePropertyChanged( nameof( AvailableAlarmscenariosStart ) );
                }
            }
        }

        /// <summary>
        /// Callback handed to the start-scenario list. No dependency property changed, so it passes
        /// an empty DependencyPropertyChangedEventArgs to the shared handler.
        /// </summary>
        private void AvailableAlarmscenariosStartChange()
        {
            OnPagePropertyChanged( this, new DependencyPropertyChangedEventArgs() );
        }

        public EntitySelectionListViewModel AvailableAlarmscenariosStop
        {
            get { return _availableAlarmscenariosStop; }
            private set
            {
                if( !Equals( _availableAlarmscenariosStop, value ) )
                {
                    _availableAlarmscenariosStop = value;
                    RaisePropertyChanged( nameof( AvailableAlarmscenariosStop ) );
                }
            }
        }

        /// <summary>
        /// Same page-change report as the start list, raised for the end-scenario list.
        /// </summary>
        private void AvailableAlarmscenariosStopChange()
        {
            OnPagePropertyChanged( this, new DependencyPropertyChangedEventArgs() );
        }

        public EntitySelectionListViewModel AvailablePatrols
        {
            get { return _availablePatrols; }
            private set
            {
                if( !Equals( _availablePatrols, value ) )
                {
                    _availablePatrols = value;
                    RaisePropertyChanged( nameof( AvailablePatrols ) );
                }
            }
        }

        /// <summary>
        /// Same page-change report, raised for the patrol list.
        /// </summary>
        private void AvailablePatrolsChange()
        {
            OnPagePropertyChanged( this, new DependencyPropertyChangedEventArgs() );
        }

        /// <summary>
        /// Created once in the constructor, unlike the select commands, and has no CanExecute
        /// condition.
        /// </summary>
        public RelayCommand UrlTest{ get; }

        #endregion Properties

        #region Construction

        /// <summary>
        /// Only the caption and the URL test command are set here; the commands, tuples and lists
        /// depend on the entity and come from UpdateViewModel.
        /// </summary>
        public ButtonActionConfigPageViewModel()
        {
            IgnoreModified = true;

            PageCaption = Resource1.Configuration_Button_Action;

            UrlTest = new RelayCommand( ( obj ) => { DoUrlTest(); } );

            IgnoreModified = false;
        }

        /// <summary>
        /// Disposes the action tree only if AvailableActions was read at least once.
        /// </summary>
        public override void Dispose()
        {
            if( _availableActionsProperty != null )
            {
                _availableActionsProperty.Dispose();
            }
        }

        /// <summary>
        /// Rejects six entity types. The tree uses this as its type check, and UpdateViewModel uses
        /// it to drop a stored action of those types; for example, a stored action of type Button
        /// leaves Action as (null, null).
        /// </summary>
        private bool IsValidAction( EntityType actionType )
        {
            return
                !actionType.Equals( EntityType.Panic ) &&
                !actionType.Equals( EntityType.PanicClear ) &&
                !actionType.Equals( EntityType.ObservationOperator ) &&
                !actionType.Equals( EntityType.ObservationOperatorStopper ) &&
                !actionType.Equals( EntityType.ObservationOperatorIncident ) &&
                !actionType.Equals( EntityType.Button );
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// Copies Url, UrlUser and UrlPassword into locals first, because WPF dependency properties
        /// can be read only on the thread that owns the object, while TestUrl runs on a thread-pool
        /// task.
        /// </summary>
        private void DoUrlTest()
        {
            string url = Url;
            string user = UrlUser;
            string password = UrlPassword;
            Task task = new Task( () =>
            {
                ButtonHelper.GetInstance().TestUrl( url, user, password );
            } );

            // The task is started and not awaited, so the info dialog below opens at once, without
            // the test's result.
            task.Start();

            VmsDialogs.ShowInfo( Resource1.ButtonActionConfigPage_URL_Test, "" );
        }

        /// <summary>
        /// Order matters here. The commands are created and both tuples are reset to (null, null)
        /// before the switch, because setting ActionChecked fires OnActionChange, which uses the
        /// commands, and later code reads Action and SecondAction as non-null tuples.
        /// </summary>
        public override void UpdateViewModel( IEntityAgent entityAgent, bool ignoreModified )
        {
            base.UpdateViewModel( entityAgent, ignoreModified );

            // Stays true until the end of the method, so every change callback raised while
            // loading sees it set.
            IgnoreModified = true;
            SelectAction = new RelayCommand( ( obj ) => { DoSelectAction(); },
                                             ( obj ) => { return ActionChecked; } );
            SelectSecondAction = new RelayCommand( ( obj ) => { DoSelectSecondAction(); },
                                                   ( obj ) => { return ActionChecked && SecondActionChecked; } );
            Action = new Tuple<LightweightEntity, LightweightEntity>( null, null );
            SecondAction = new Tuple<LightweightEntity, LightweightEntity>( null, null );

            // The layer's heavyweight entity is cast to Button throughout; if it is another type,
            // the cast throws.
            ButtonType buttonType = ( (Button)LayerHeavyweightEntity ).ButtonType;

            switch( buttonType )
            {
            case ButtonType.Url:
                {
                    UrlChecked = true;
                    Url = ( (Button)LayerHeavyweightEntity ).URL;
                    // Authorization shows as on when both stored credentials are non-null, even if
                    // one is empty; for example, user "" with password "x" shows it on.
                    UrlAuthorization = ( (Button)LayerHeavyweightEntity ).URLUser != null &&
                                       ( (Button)LayerHeavyweightEntity ).URLPassword != null;
                    UrlUser = ( (Button)LayerHeavyweightEntity ).URLUser;
                    UrlPassword = ( (Button)LayerHeavyweightEntity ).URLPassword;
                }
                break;

            case ButtonType.Program:
                {
                    ExecuteProgramChecked = true;
                    ProgramName = ( (Button)LayerHeavyweightEntity ).ProgramName;
                    ProgramArgs = ( (Button)LayerHeavyweightEntity ).ProgramArgs;
                }
                break;

            case ButtonType.Action:
                {
                    ActionChecked = true;
                    // Read before the lookups below, which fetch the second action only while this
                    // flag is true.
                    SecondActionChecked = ( (Button)LayerHeavyweightEntity ).UseSecondAction;

                    // If no Action is stored, both the action and its service are null. Otherwise
                    // both IDs are resolved in the installation of the layer entity.
                    LightweightEntity leAction = ( (Button)LayerHeavyweightEntity ).Action != null ? InstallationManager.GetLightweightEntity( LayerHeavyweightEntity.InstallationID, ( (Button)LayerHeavyweightEntity ).Action
                                                                                                                                                 .ActionID ) : null;
                    LightweightEntity leService = ( (Button)LayerHeavyweightEntity ).Action != null ? InstallationManager.GetLightweightEntity( LayerHeavyweightEntity.InstallationID, ( (Button)LayerHeavyweightEntity ).Action
                                                                                                                                                      .ServiceID ) : null;
                    // The pair is kept only when the action exists and its type passes
                    // IsValidAction; otherwise Action stays (null, null). The service is not
                    // checked, so it may be null inside a kept pair.
                    if( leAction != null && IsValidAction( leAction.Type ) )
                    {
                        Action = new Tuple<LightweightEntity, LightweightEntity>( leAction, leService );
                    }

                    LightweightEntity leSecondAction = SecondActionChecked && ( (Button)LayerHeavyweightEntity ).SecondAction != null ? InstallationManager.GetLightweightEntity( LayerHeavyweightEntity.InstallationID, ( (Button)LayerHeavyweightEntity ).SecondAction
                                                                                                                                                                .ActionID ) : null;
                    LightweightEntity leSecondService = SecondActionChecked && ( (Button)LayerHeavyweightEntity ).SecondAction != null ? InstallationManager.GetLightweightEntity( LayerHeavyweightEntity.InstallationID, ( (Button)LayerHeavyweightEntity ).SecondAction
                                                                                                                                                             .ServiceID ) : null;
                    // With the flag off, the second action is cleared even if one is stored. With
                    // it on, the looked-up pair is placed here and set again below when the
                    // action's type passes IsValidAction.
                    SecondAction = SecondActionChecked ? new Tuple<LightweightEntity, LightweightEntity>( leSecondAction, leSecondService ) : new Tuple<LightweightEntity, LightweightEntity>( null, null );

                    if( leSecondAction != null && IsValidAction( leSecondAction.Type ) )
                    {
                        SecondAction = new Tuple<LightweightEntity, LightweightEntity>( leSecondAction, leSecondService );
                    }
                }
                break;

            case ButtonType.StartAlarm:
                {
                    StartAlarmChecked = true;
                }
                break;

            case ButtonType.EndAlarm:
                {
                    EndAlarmChecked = true;
                }
                break;

            case ButtonType.StartPatrol:
                {
                    StartPatrolChecked = true;
                }
                break;

            // Any other ButtonType is shown as the URL option, and no URL data is loaded for it.
            default:
                {
                    UrlChecked = true;
                }
                break;
            }

            // Each list covers the layer's branch with IncludeBranch and a single entity type, and
            // receives its own change callback; the remaining predicate and flag arguments are
            // constants here.
            AvailableAlarmscenariosStart = new EntitySelectionListViewModel( entityAgent, LayerLightweightEntity.GetBranchID(), EntitySelectionBranches.IncludeBranch, new List<EntityType>() { EntityType.Alarmscenario }, ( a ) => false, ( a ) => true, false, AvailableAlarmscenariosStartChange, false );
            // Preselects the stored scenario only when StartAlarmChecked was set above. If the
            // flag is off, or no element's ID matches, no entry is found and nothing is selected.
            AvailableAlarmscenariosStart.SelectedEntry = AvailableAlarmscenariosStart.Elements.Find( ( a ) => { return StartAlarmChecked && ( (Button)LayerHeavyweightEntity ).StartAlarmID == a.ID; } );
            AvailableAlarmscenariosStop = new EntitySelectionListViewModel( entityAgent, LayerLightweightEntity.GetBranchID(), EntitySelectionBranches.IncludeBranch, new List<EntityType>() { EntityType.Alarmscenario }, ( a ) => false, ( a ) => true, false, AvailableAlarmscenariosStopChange, false );
            // Same rule as above, keyed on EndAlarmChecked and EndAlarmID.
            AvailableAlarmscenariosStop.SelectedEntry = AvailableAlarmscenariosStop.Elements.Find( ( a ) => { return EndAlarmChecked && ( (Button)LayerHeavyweightEntity ).EndAlarmID == a.ID; } );
            AvailablePatrols = new EntitySelectionListViewModel( entityAgent, LayerLightweightEntity.GetBranchID(), EntitySelectionBranches.IncludeBranch, new List<EntityType>() { EntityType.Patrol }, ( p ) => false, ( p ) => true, false, AvailablePatrolsChange, false );
            // Same rule as above, keyed on StartPatrolChecked and PatrolID.
            AvailablePatrols.SelectedEntry = AvailablePatrols.Elements.Find( ( p ) => { return StartPatrolChecked && ( (Button)LayerHeavyweightEntity ).PatrolID == p.ID; } );

            IgnoreModified = false;
        }

        /// <summary>
        /// Each checked flag writes its ButtonType and fields in turn, so if several flags are
        /// true, the last block decides the ButtonType. For example, ActionChecked and
        /// StartPatrolChecked both true leave StartPatrol, with the action fields also written.
        /// Fields of unchecked options keep their stored values.
        /// </summary>
        public override void UpdateEntity( IEntityAgent entityAgent )
        {
            if( UrlChecked )
            {
                // Credentials are stored only if authorization is on and both values are
                // non-blank. For example, user "op" with password " " stores null for both, which
                // UpdateViewModel later reads as authorization off.
                bool urlAuthorization = UrlAuthorization && !String.IsNullOrWhiteSpace( UrlUser ) && !String.IsNullOrWhiteSpace( UrlPassword );

                ( (Button)LayerHeavyweightEntity ).ButtonType = ButtonType.Url;
                ( (Button)LayerHeavyweightEntity ).URL = Url;
                ( (Button)LayerHeavyweightEntity ).URLUser = urlAuthorization ? UrlUser : null;
                ( (Button)LayerHeavyweightEntity ).URLPassword = urlAuthorization ? UrlPassword : null;
            }

            if( ExecuteProgramChecked )
            {
                ( (Button)LayerHeavyweightEntity ).ButtonType = ButtonType.Program;
                ( (Button)LayerHeavyweightEntity ).ProgramName = ProgramName;
                ( (Button)LayerHeavyweightEntity ).ProgramArgs = ProgramArgs;
            }

            // A tuple with a missing Item1 or Item2 is stored as no action (null). The tuples
            // start as (null, null) in UpdateViewModel, and a confirmed dialog with no selection
            // also yields (null, null).
            if( ActionChecked )
            {
                ( (Button)LayerHeavyweightEntity ).ButtonType = ButtonType.Action;
                ( (Button)LayerHeavyweightEntity ).UseSecondAction = SecondActionChecked;
                ( (Button)LayerHeavyweightEntity ).Action = Action != null && Action.Item1 != null && Action.Item2 != null ? new ServiceAction( Action.Item2.ID, Action.Item1.ID ) : null;
                ( (Button)LayerHeavyweightEntity ).SecondAction = SecondActionChecked && SecondAction != null && SecondAction.Item1 != null && SecondAction.Item2 != null ? new ServiceAction( SecondAction.Item2.ID, SecondAction.Item1.ID ) : null;
            }

            // Reads the list that UpdateViewModel created; if no scenario is selected, -1 is
            // stored as the ID.
            if( StartAlarmChecked )
            {
                ( (Button)LayerHeavyweightEntity ).ButtonType = ButtonType.StartAlarm;
                ( (Button)LayerHeavyweightEntity ).StartAlarmID = AvailableAlarmscenariosStart.SelectedEntry != null ? AvailableAlarmscenariosStart.SelectedEntry.ID : -1;
            }

            // Same as the start scenario: -1 is stored when nothing is selected in the
            // end-scenario list.
            if( EndAlarmChecked )
            {
                ( (Button)LayerHeavyweightEntity ).ButtonType = ButtonType.EndAlarm;
                ( (Button)LayerHeavyweightEntity ).EndAlarmID = AvailableAlarmscenariosStop.SelectedEntry != null ? AvailableAlarmscenariosStop.SelectedEntry.ID : -1;
            }

            // Same rule for the patrol list: -1 is stored when no patrol is selected.
            if( StartPatrolChecked )
            {
                ( (Button)LayerHeavyweightEntity ).ButtonType = ButtonType.StartPatrol;
                ( (Button)LayerHeavyweightEntity ).PatrolID = AvailablePatrols.SelectedEntry != null ? AvailablePatrols.SelectedEntry.ID : -1;
            }
        }

        /// <summary>
        /// Opens the modal action chooser with the current action preselected; Item1 may be null
        /// before any choice is made and is still added to the list. Cancelling or closing the
        /// dialog leaves Action unchanged.
        /// </summary>
        private void DoSelectAction()
        {
            LightweightEntity le = Action.Item1;
            List<LightweightEntity> actionList = new List<LightweightEntity>();
            actionList.Add( le );
            // Reuses the cached AvailableActions tree instead of building a new one for each
            // opening.
            ActivityChoiceViewModel avm = new ActivityChoiceViewModel( ConfigLayerViewModel, AvailableActions );
            avm.SetSelectedActivities( actionList );
            bool? result = new ActivityChoiceWindow { DataContext = avm, WindowStartupLocation = WindowStartupLocation.CenterScreen }.ShowDialog();

            if( result.HasValue && result.Value )
            {
                var selectedActions = avm.GetSelectedActivities();
                // Only the first selected pair is used; for example, picking three actions keeps
                // the first one.
                var actions = selectedActions.Count > 0 ? selectedActions[0] : new Tuple<LightweightEntity, LightweightEntity>( null, null );
                Action = new Tuple<LightweightEntity, LightweightEntity>(actions.Item1, actions.Item2);
            }
        }

        /// <summary>
        /// Mirrors DoSelectAction for SecondAction. Its command allows it only while both
        /// ActionChecked and SecondActionChecked are true.
        /// </summary>
        private void DoSelectSecondAction()
        {
            LightweightEntity le = SecondAction.Item1;
            List<LightweightEntity> actionList = new List<LightweightEntity>();
            actionList.Add( le );
            ActivityChoiceViewModel avm = new ActivityChoiceViewModel( ConfigLayerViewModel, AvailableActions );
            avm.SetSelectedActivities( actionList );
            bool? result = new ActivityChoiceWindow { DataContext = avm, WindowStartupLocation = WindowStartupLocation.CenterScreen }.ShowDialog();

            if( result.HasValue && result.Value )
            {
                var selectedActions = avm.GetSelectedActivities();
                // Only the first selected pair is used, and an empty selection gives (null, null),
                // as for the first action.
                var actions = selectedActions.Count > 0 ? selectedActions[0] : new Tuple<LightweightEntity, LightweightEntity>( null, null );
                SecondAction = new Tuple<LightweightEntity, LightweightEntity>(actions.Item1, actions.Item2);
            }
        }

        #endregion Methods
    }
}
