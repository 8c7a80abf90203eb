/*
 * WPF view model for an editor window that shows and edits one access-control person: their
 * contact data, validity period, photo, group, workgroup, tokens, licence plates and rules.
 * UpdateViewModel copies the person into dependency properties and child collections, with
 * IgnorePropertyChanged raised so that loading does not count as an edit. Later user changes reach
 * the shared OnPropertyChanged callback, which sets IsModified. The Okay and Save commands then
 * copy everything back with UpdatePerson. Person.Updated notifications are marshalled to the UI
 * thread and reload the view, and the window position is read from and written back to the
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using SolneDor.BusinessLogic;
using System.IO;
using SolneDor.TextResources;
using System.Linq;
using System.Windows.Media;
using System.Threading.Tasks;

namespace SolneDor.Controls
{
    /// <summary>
    /// Holds the editor state for one person. The constructor needs the editor view model to expose
    /// at least one access-control system, because initialization reads ACSystems[0] for groups,
    /// workgroups and token profiles.
    /// </summary>
    public class AccessControlMasterDataItemViewModel : WindowPositioningViewModel, INotifyPropertyChanged
    {
        private static Logger Log = LoggerFactory.GetLogger(typeof(AccessControlMasterDataItemViewModel));
        
        /// <summary>
        /// Shared change callback for every editable dependency property. WPF calls it only when
        /// the effective value actually changes, so setting a field to the value it already holds
        /// does not mark the item modified. Properties registered without this callback, such as
        /// IsSelected, IsValid, LicensePlate and TokensTabItemSelected, never set IsModified on
        /// their own.
        /// </summary>
        public static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is AccessControlMasterDataItemViewModel)
            {
                var itemViewModel = sender as AccessControlMasterDataItemViewModel;
                // During Init and UpdateViewModel the flag is true, so values copied in from the
                // person are not reported as user edits.
                if (itemViewModel.IgnorePropertyChanged == false)
                {
                    itemViewModel.IsModified = true;
                }
            }
        }

        #region Dependency Properties

        public static readonly DependencyProperty FirstNameProperty =
            DependencyProperty.Register("FirstName", typeof(string), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata("",
                new PropertyChangedCallback(OnPropertyChanged)));
        public string FirstName
        {
            get
            {
                return (string)GetValue(FirstNameProperty);
            }
            set
            {
                SetValue(FirstNameProperty, value);
            }
        }

        public static readonly DependencyProperty LastNameProperty =
            DependencyProperty.Register("LastName", typeof(string), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata("",
                new PropertyChangedCallback(OnPropertyChanged)));
        public string LastName
        {
            get
            {
                return (string)GetValue(LastNameProperty);
            }
            set
            {
                SetValue(LastNameProperty, value);
            }
        }
        
        /// <summary>
        /// Dirty flag read by OkayCommandHandler and SaveCommandHandler to decide whether
        /// UpdatePerson runs. It has no change callback, so setting it does not re-enter
        /// OnPropertyChanged. Nothing in this class sets it back to false.
        /// </summary>
        public static readonly DependencyProperty IsModifiedProperty =
            DependencyProperty.Register("IsModified", typeof(bool), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(false));
        public bool IsModified
        {
            get
            {
                return (bool)GetValue(IsModifiedProperty);
            }
            set
            {
                SetValue(IsModifiedProperty, value);
            }
        }

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(false,
                new PropertyChangedCallback(OnPropertyChanged)));
        public bool IsEnabled
        {
            get
            {
                return (bool)GetValue(IsEnabledProperty);
            }
            set
            {
                SetValue(IsEnabledProperty, value);
            }
        }

        /// <summary>
        /// Photo shown in the editor. UpdatePerson re-encodes it to JPEG bytes, and UpdateViewModel
        /// decodes it again from Person.Image.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(BitmapImage), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(null,
                new PropertyChangedCallback(OnPropertyChanged)));
        public BitmapImage ImageSource
        {
            get
            {
                return (BitmapImage)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Registered with the modification callback, so choosing a different entry marks the item
        /// modified.
        /// </summary>
        public static readonly DependencyProperty SelectedLprItemProperty =
          DependencyProperty.Register("SelectedLprItem", typeof(LPRMasterData), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(null,
            new PropertyChangedCallback(OnPropertyChanged)));
        public LPRMasterData SelectedLprItem
        {
            get
            {
                return (LPRMasterData)GetValue(SelectedLprItemProperty);
            }
            set
            {
                SetValue(SelectedLprItemProperty, value);
            }
        }

        /// <summary>
        /// Has no change callback, so selecting the item in a list never marks it modified.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(false));
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata("",
                new PropertyChangedCallback(OnPropertyChanged)));
        public string Address
        {
            get
            {
                return (string)GetValue(AddressProperty);
            }
            set
            {
                SetValue(AddressProperty, value);
            }
        }

        public static readonly DependencyProperty PhoneNumberProperty =
            DependencyProperty.Register("PhoneNumber", typeof(string), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata("",
                new PropertyChangedCallback(OnPropertyChanged)));
        public string PhoneNumber
        {
            get
            {
                return (string)GetValue(PhoneNumberProperty);
            }
            set
            {
                SetValue(PhoneNumberProperty, value);
            }
        }

        public static readonly DependencyProperty EmailAddressProperty =
            DependencyProperty.Register("EmailAddress", typeof(string), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata("",
                new PropertyChangedCallback(OnPropertyChanged)));
        public string EmailAddress
        {
            get
            {
                return (string)GetValue(EmailAddressProperty);
            }
            set
            {
                SetValue(EmailAddressProperty, value);
            }
        }

        public static readonly DependencyProperty MobileNumberProperty =
            DependencyProperty.Register("MobileNumber", typeof(string), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata("",
                new PropertyChangedCallback(OnPropertyChanged)));
        public string MobileNumber
        {
            get
            {
                return (string)GetValue(MobileNumberProperty);
            }
            set
            {
                SetValue(MobileNumberProperty, value);
            }
        }

        public static readonly DependencyProperty FaxNumberProperty =
            DependencyProperty.Register("FaxNumber", typeof(string), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata("",
                new PropertyChangedCallback(OnPropertyChanged)));
        public string FaxNumber
        {
            get
            {
                return (string)GetValue(FaxNumberProperty);
            }
            set
            {
                SetValue(FaxNumberProperty, value);
            }
        }

        /// <summary>
        /// Initializes the <see cref="AccessControlMasterDataItemViewModel.IsValidProperty"/>, representing the <see cref="AccessControlMasterDataItemViewModel.IsValid"/> property.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty =
          DependencyProperty.Register("IsValid", typeof(bool), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(false));
        /// <summary>
        /// Gets or sets the IsValid
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (bool)GetValue(IsValidProperty);
            }
            set
            {
                SetValue(IsValidProperty, value);
            }
        }

        /// <summary>
        /// Initializes the <see cref="AccessControlMasterDataItemViewModel.AlwaysValidProperty"/>, representing the <see cref="AccessControlMasterDataItemViewModel.AlwaysValid"/> property.
        /// </summary>
        public static readonly DependencyProperty AlwaysValidProperty =
          DependencyProperty.Register("AlwaysValid", typeof(bool), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(true, new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Gets or sets the AlwaysValid
        /// </summary>
        public bool AlwaysValid
        {
            get
            {
                return (bool)GetValue(AlwaysValidProperty);
            }
            set
            {
                SetValue(AlwaysValidProperty, value);
            }
        }

        #endregion

        #region ViewModels

        /// <summary>
        /// Child collections rebuilt by UpdateViewModel from the person and turned back into person
        /// entries by UpdatePerson. Each is created once in the constructor and only cleared and
        /// refilled after that, so bindings to the same instance stay valid.
        /// </summary>
        public ObservableCollection<AccessControlLicensePlateItemViewModel> LicensePlates { get; protected set; }
        public ObservableCollection<AccessControlGroup> Groups { get; protected set; }
        public ObservableCollection<AccessControlTokenViewModel> Tokens { get; protected set; }
        public ObservableCollection<AccessControlRuleViewModel> Rules { get; protected set; }
        
        /// <summary>
        /// Initializes the <see cref="AccessControlMasterDataItemViewModel.TokenViewModelProperty"/>, representing the <see cref="AccessControlMasterDataItemViewModel.TokenViewModel"/> property.
        /// </summary>
        public static readonly DependencyProperty TokenViewModelProperty =
            DependencyProperty.Register("TokenViewModel", typeof(AccessControlTokenViewModel), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the TokenViewModel
        /// </summary>
        public AccessControlTokenViewModel TokenViewModel
        {
            get
            {
                return (AccessControlTokenViewModel)GetValue(TokenViewModelProperty);
            }
            set
            {
                SetValue(TokenViewModelProperty, value);
                // Besides updating the dependency property, the setter raises this class's own
                // PropertyChanged event. That event is declared with new, so it hides any
                // inherited event of the same name for callers using this type.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("TokenViewModel"));
                }
            }
        }

        /// <summary>
        /// Initializes the <see cref="AccessControlMasterDataItemViewModel.RuleViewModelProperty"/>, representing the <see cref="AccessControlMasterDataItemViewModel.RuleViewModel"/> property.
        /// </summary>
        public static readonly DependencyProperty RuleViewModelProperty =
            DependencyProperty.Register("RuleViewModel", typeof(AccessControlRightsViewModel), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the RuleViewModel
        /// </summary>
        public AccessControlRightsViewModel RuleViewModel
        {
            get
            {
                return (AccessControlRightsViewModel)GetValue(RuleViewModelProperty);
            }
            set
            {
                SetValue(RuleViewModelProperty, value);
            }
        }

        /// <summary>
        /// Changing the group marks the item modified. UpdatePerson stores at most this one group
        /// in Person.AccessGroups.
        /// </summary>
        public static readonly DependencyProperty SelectedGroupProperty =
            DependencyProperty.Register("SelectedGroup", typeof(AccessControlGroup), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(null, OnPropertyChanged));
        public AccessControlGroup SelectedGroup
        {
            get
            {
                return (AccessControlGroup)GetValue(SelectedGroupProperty);
            }
            set
            {
                SetValue(SelectedGroupProperty, value);
            }
        }

        public ObservableCollection<AccessControlWorkgroup> Workgroups { get; protected set; }
        /// <summary>
        /// Selected workgroup. As with the group, only this single value is written back into
        /// Person.Workgroups.
        /// </summary>
        public static readonly DependencyProperty SelectedWorkgroupProperty =
            DependencyProperty.Register("SelectedWorkgroup", typeof(AccessControlWorkgroup), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(null, OnPropertyChanged));
        public AccessControlWorkgroup SelectedWorkgroup
        {
            get
            {
                return (AccessControlWorkgroup)GetValue(SelectedWorkgroupProperty);
            }
            set
            {
                SetValue(SelectedWorkgroupProperty, value);
            }
        }

        /// <summary>
        /// Copied from Person.ID in UpdateViewModel. It is a plain property and raises no change
        /// notification.
        /// </summary>
        public string ExternalUserID { get; private set; }

        public static readonly DependencyProperty ValidFromProperty =
            DependencyProperty.Register("ValidFrom", typeof(DateTime), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(DateTime.Now, OnPropertyChanged));
        /// <summary>
        /// Gets or sets the ValidFrom
        /// </summary>
        public DateTime ValidFrom
        {
            get
            {
                return (DateTime)GetValue(ValidFromProperty);
            }
            set
            {
                SetValue(ValidFromProperty, value);
            }
        }

        public static readonly DependencyProperty ValidToProperty =
            DependencyProperty.Register("ValidTo", typeof(DateTime), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(DateTime.Now + new TimeSpan(24, 0, 0), OnPropertyChanged));
        /// <summary>
        /// Gets or sets the ValidTo
        /// </summary>
        public DateTime ValidTo
        {
            get
            {
                return (DateTime)GetValue(ValidToProperty);
            }
            set
            {
                SetValue(ValidToProperty, value);
            }
        }

        public static readonly DependencyProperty LicensePlateProperty =
            DependencyProperty.Register("LicensePlate", typeof(string), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(""));
        public string LicensePlate
        {
            get
            {
                return (string)GetValue(LicensePlateProperty);
            }
            set
            {
                SetValue(LicensePlateProperty, value);
            }
        }

        public static readonly DependencyProperty TokensTabItemSelectedProperty =
            DependencyProperty.Register("TokensTabItemSelected", typeof(bool), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(false));
        public bool TokensTabItemSelected
        {
            get
            {
                return (bool)GetValue(TokensTabItemSelectedProperty);
            }
            set
            {
                SetValue(TokensTabItemSelectedProperty, value);
            }
        }

        public static readonly DependencyProperty SelectedKnownLicensePlateProperty =
            DependencyProperty.Register("SelectedKnownLicensePlate", typeof(string), typeof(AccessControlMasterDataItemViewModel), new UIPropertyMetadata(null));
        public string SelectedKnownLicensePlate
        {
            get
            {
                return (string)GetValue(SelectedKnownLicensePlateProperty);
            }
            set
            {
                SetValue(SelectedKnownLicensePlateProperty, value);
            }
        }
        #endregion

        #region Events
        public new event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by SaveCommandHandler after UpdatePerson has written a modified item to the
        /// person, with this view model as argument.
        /// </summary>
        public event Action<AccessControlMasterDataItemViewModel> Saved;
        #endregion

        #region Commands

        public ICommand OkayCommand { get; protected set; }
        public ICommand CloseCommand { get; protected set; }
        public ICommand SaveCommand { get; protected set; }
        public ICommand AddTokenCommand { get; protected set; }
        public ICommand AddLicensePlateCommand { get; protected set; }
        public ICommand AddNewLpCommand { get; protected set; }
        public ICommand AddExistingLpCommand { get; protected set; }
        public ICommand RemoveLpCommand { get; protected set; }
        public ICommand AddImageCommand { get; protected set; }
        public ICommand ClearImageCommand { get; protected set; }

        #endregion

        #region ACMS

        public AccessControlPerson Person { get; protected set; }
        /// <summary>
        /// Read live from the editor view model on every access, so the list is always the editor's
        /// current list.
        /// </summary>
        public List<AccessControlSystem> ACSystems
        {
            get
            {
                return MasterDataEditorVm.ACSystems;
            }
        }

        #endregion
        
        /// <summary>
        /// Set once in the constructor. ACSystems depends on it, so it must be assigned before any
        /// ACSystems access in the constructor.
        /// </summary>
        private AccessControlMasterDataEditorViewModel MasterDataEditorVm = null;
        private Guid InstallationID = Guid.Empty;
        /// <summary>
        /// Suppresses OnPropertyChanged while values are copied from the person. UpdateViewModel
        /// sets it back to false at its end, whatever it was before the call.
        /// </summary>
        private bool IgnorePropertyChanged = false;
                
        public AccessControlMasterDataItemViewModel(Guid installationID, AccessControlMasterDataEditorViewModel editorVm, AccessControlPerson person, AccessControlToken token)
        {
            // The editor and installation are stored first because the person branch below and
            // Init both read ACSystems through MasterDataEditorVm.
            InstallationID = installationID;
            MasterDataEditorVm = editorVm;
            LicensePlates = new ObservableCollection<AccessControlLicensePlateItemViewModel>();
            Groups = new ObservableCollection<AccessControlGroup>();
            Tokens = new ObservableCollection<AccessControlTokenViewModel>();
            Rules = new ObservableCollection<AccessControlRuleViewModel>();
            Workgroups = new ObservableCollection<AccessControlWorkgroup>();
            KnownLicensePlates = new ObservableCollection<string>();

            Person = person;

            // An existing person is subscribed so later changes to it refresh the view. Without
            // one, a new person is created on the first access-control system with a one-day
            // validity. For example, ValidFrom 14:30 gives ValidTo 14:30 on the next day. If there
            // is no system either, Person stays null.
            if (Person != null)
            {
                Person.Updated += Person_Updated;                
            }
            else if (ACSystems.Count > 0)
            {
                Person = new AccessControlPerson(ACSystems[0]);
                Person.ValidFrom = DateTime.Now;
                Person.ValidTo = Person.ValidFrom + new TimeSpan(24, 0, 0);
                Person.Updated += Person_Updated;
            }

            // Init must run before InitTokenViewModel so the commands, groups and fields exist
            // when the token form is built.
            Init();
            InitTokenViewModel();

            // preselect a token if the editor was started in token selection mode
            if (TokenViewModel != null && token != null)
            {
                TokenViewModel.ID = token.ID;
                TokensTabItemSelected = true;
            }

            // Restores the last saved window position. StoreNewWindowPositionLeft and
            // StoreNewWindowPositionTop write it back.
            WindowPositionLeft = ConfigurationManager.Conf.AccessControlMasterDataItemEditorLocation.Left;
            WindowPositionTop = ConfigurationManager.Conf.AccessControlMasterDataItemEditorLocation.Top;
            // Created last and given this instance, after all collections and the person are
            // ready.
            RuleViewModel = new AccessControlRightsViewModel(this);
        }

        /// <summary>
        /// The groups and workgroups are loaded before UpdateViewModel because it resolves the
        /// person's group and workgroup by searching those collections. With the flag raised,
        /// selecting the default group or workgroup here does not mark the item modified.
        /// </summary>
        private void Init()
        {
            IgnorePropertyChanged = true;
            InitCommands();
            InitGroups();
            InitWorkgroups();
            UpdateViewModel();
            IgnorePropertyChanged = false;
        }

        #region Init

        #region KnownLicensePlates

        public ObservableCollection<string> KnownLicensePlates { get; protected set; }
        private void InitKnownLicensePlates()
        {
            Task<List<string>> task = new Task<List<string>>(GetKnownLicensePlates);
            task.ContinueWith(GetKnownLicensePlatesCallback);
            task.Start();            
        }

        #endregion

        #region Token View Model

        private void InitTokenViewModel()
        {
            // Token profiles come from the first system only. A null result leaves TokenViewModel
            // unset without logging, and an error result is logged.
            Tuple<AccessControlError, List<AccessControlTokenProfile>> retVal = ACSystems[0].GetTokenProfiles();
            if (retVal != null)
            {
                if (retVal.Item1.IsError)
                {
                    Log.Error("InitTokenViewModel", string.Format("Failed to get the token profiles from the access control system {0} because of the foloowing errors: {1}",
                        ACSystems[0].Name, retVal.Item1.ErrorMsg));
                }
                else
                {
                    // The form starts without a token, so the user fills it in and then uses
                    // AddTokenCommand or AddToken.
                    TokenViewModel = new AccessControlTokenViewModel(this, null, retVal.Item2);
                }
            }
        }

        #endregion

        private void InitGroups()
        {
            // Clears and reloads the groups from the first system. If the call reports an error,
            // the list stays empty and nothing is selected.
            Groups.Clear();
            var retVal = ACSystems[0].GetGroups();
            if (retVal.Item1.IsError)
            {
                Log.Error("InitGroups", "Failed to load the groups because of the following error: " + retVal.Item1.ErrorMsg);
            }
            else
            {
                Groups.AddRange(retVal.Item2);
                // Preselects the group flagged as default, if there is one. For an existing
                // person, UpdateViewModel later replaces this with the person's own first group.
                var defaultGroup = Groups.Find(item => item.IsDefault);
                if (defaultGroup != null) SelectedGroup = defaultGroup;
            }
        }

        private void InitWorkgroups()
        {
            Workgroups.Clear();
            // Loading works like InitGroups. If no workgroup is flagged as default, the first one
            // is chosen, so a non-empty list always ends with a selection.
            var retVal = ACSystems[0].GetWorkgroups();
            if (retVal.Item1.IsError)
            {
                Log.Error("InitWorkgroups", "Failed to load the workgoups because of the following error: " + retVal.Item1.ErrorMsg);
            }
            else
            {
                Workgroups.AddRange(retVal.Item2);
                AccessControlWorkgroup defaultWorkgroup = Workgroups.Find(item => item.IsDefault);
                if (defaultWorkgroup != null)
                {
                    SelectedWorkgroup = defaultWorkgroup;
                }
                else if (Workgroups.Count > 0)
                {
                    SelectedWorkgroup = Workgroups[0];
                }
            }
        }

        private void InitCommands()
        {
            // Binds the handlers below. OkayCommand and CloseCommand only touch this view model;
            // closing the window is handled outside it.
            OkayCommand = new RelayCommand(param => OkayCommandHandler());
            CloseCommand = new RelayCommand(param => CloseCommandHandler());
            SaveCommand = new RelayCommand(param => SaveCommandHandler());
            AddLicensePlateCommand = new RelayCommand(param => AddLicensePlateCommandHandler());
            AddImageCommand = new RelayCommand(param => AddImageCommandHandler());
            ClearImageCommand = new RelayCommand(param => ClearImageCommandHandler());
            AddTokenCommand = new RelayCommand(param => AddTokenCommandHandler());
        }

        #endregion

        #region Command Implementation

        private List<string> GetKnownLicensePlates()
        {
            List<string> retVal = new List<string>();
            RecognitionAgent agent = InstallationManager.GetInstance().GetInstallation(InstallationID).RecognitionAgent;
            if (agent != null)
            {
                MethodResult<IEnumerable<LPRMasterData>> lprRes = agent.GetAllLPRMasterData(false);
                if (lprRes.Result == Error.OK)
                {
                    foreach (var item in lprRes.ReturnValue)
                    {
                        retVal.Add(item.LicensePlateText);
                    }
                }
            }
            else
            {
                Log.Error("GetKnownLicensePlates", "RecgnitionAgent is NULL");
            }

            retVal.Sort();
            
            return retVal;
        }

        private void GetKnownLicensePlatesCallback(Task<List<string>> task)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<List<string>>>(GetKnownLicensePlatesCallback), task);
                return;
            }

            KnownLicensePlates.AddRange(task.Result);
        }

        private void OkayCommandHandler()
        {            
            // Writes back only when something changed. In both cases the subscription to
            // Person.Updated is then removed, so this item stops following later person updates.
            if (IsModified == true)
            {
                // UpdatePerson() saves the view model properties to the person object.
                UpdatePerson();
            }

            Person.Updated -= Person_Updated;
        }

        private void CloseCommandHandler()
        {           
            // Discards edits by not calling UpdatePerson. It only detaches from Person.Updated.
            Person.Updated -= Person_Updated;
        }

        private void SaveCommandHandler()
        {
            // Unlike OkayCommandHandler, it keeps the Person.Updated subscription, so the editor
            // stays live after saving. Saved is raised only when a write-back happened.
            if (IsModified == true)
            {
                // UpdatePerson() saves the view model properties to the person object.
                UpdatePerson();
                if (Saved != null) Saved(this);
            }
        }
        
        private void AddLicensePlateCommandHandler()
        {
            // Adds the typed plate and clears the input. For example, typing "AB123" and adding it
            // produces one plate entry and resets LicensePlate to "". An empty input is ignored,
            // and the same text can be added more than once.
            if (LicensePlate != "")
            {
                AccessControlLicensePlateItemViewModel plateVm = new AccessControlLicensePlateItemViewModel(this);
                plateVm.Text = LicensePlate;
                LicensePlates.Add(plateVm);
                LicensePlate = "";
                IsModified = true;
            }
        }

        private void AddImageCommandHandler()
        {
            // Lets the user pick a BMP or JPG file. A file that cannot be decoded shows an error
            // dialog and leaves ImageSource and IsModified unchanged.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "Image Files(*.BMP;*.JPG)|*.BMP;*.JPG";
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                string strFileName = dlg.FileName;
                try
                {
                    BitmapImage imageSource = new BitmapImage(new Uri(strFileName));
                    ImageSource = imageSource;
                    IsModified = true;
                }
                catch (Exception e)
                {
                    VmsDialogs.ShowError(Resource1.AccessControlMasterDataEditor_ImageLoadingFailed_Msg, Resource1.AccessControlMasterDataEditor_ImageLoadingFailed_Desc);
                    Log.Error("AddImageCommandHandler", "Failed to load image with the following error: " + e.ToString());
                }
            }
        }
        
        private void ClearImageCommandHandler()
        {
            // Setting null already reaches OnPropertyChanged; IsModified is also set explicitly.
            // UpdatePerson then writes a null Person.Image.
            ImageSource = null;
            IsModified = true;
        }
        
        private void AddTokenCommandHandler()
        {
            // Copies the current token form fields into a new token and adds a view model for it.
            // Unlike AddToken, it does not check for an existing ID and does not reset the form.
            AccessControlToken token = new AccessControlToken();
            token.ID = TokenViewModel.ID;
            token.ValidFrom = TokenViewModel.ValidFrom;
            token.ValidTo = TokenViewModel.ValidTo;
            token.Profile = TokenViewModel.SelectedTokenProfile;
            token.AlwaysValid = TokenViewModel.AlwaysValid;
            AccessControlTokenViewModel tokenVm = new AccessControlTokenViewModel(this, token, null);
            Tokens.Add(tokenVm);
            IsModified = true;
        }

        private void UpdatePerson()
        {
            // Basic Data Host Edit
            Person.IsEnabled = IsEnabled;
            Person.FirstName = FirstName;
            Person.LastName = LastName;
            Person.PhoneNumber = PhoneNumber;
            Person.MobileNumber = MobileNumber;
            Person.FaxNumber = FaxNumber;
            Person.Address = Address;
            Person.EmailAddress = EmailAddress;
            Person.ValidFrom = ValidFrom;
            Person.ValidTo = ValidTo;
            Person.AlwaysValid = AlwaysValid;
            // Replaces the person's workgroups and access groups with at most the one selected
            // entry each. A null selection leaves the list empty.
            Person.Workgroups.Clear();
            if (SelectedWorkgroup != null)
            {
                Person.Workgroups.Add(SelectedWorkgroup);
            }
            Person.AccessGroups.Clear();
            if (SelectedGroup != null)
            {
                Person.AccessGroups.Add(SelectedGroup);
            }

            // The bitmap is always re-encoded as JPEG, whatever format was loaded. If encoding
            // throws, the error is logged and Person.Image keeps its previous bytes.
            if (ImageSource != null)
            {
                try
                {
                    Stream stream = ImageSource.StreamSource;
                    Byte[] imageBytes = null;
                    using (MemoryStream outStream = new MemoryStream())
                    {
                        BitmapEncoder enc = new JpegBitmapEncoder();
                        enc.Frames.Add(BitmapFrame.Create(ImageSource));
                        enc.Save(outStream);
                        imageBytes = outStream.ToArray();
                    }
                    Person.Image = imageBytes;
                }
                catch (Exception e)
                {
                    Log.Error("UpdatePerson", "Failed to update person's image with the following error: " + e.ToString());
                }
            }
            else
            {
                Person.Image = null;
            }

            // Identification
            Person.AccessTokens.Clear();
            foreach (AccessControlTokenViewModel tokenVm in Tokens)
            {
                AccessControlToken accessToken = new AccessControlToken();
                accessToken.ID = tokenVm.ID;
                accessToken.Name = tokenVm.Name;
                accessToken.ValidFrom = tokenVm.ValidFrom;
                accessToken.ValidTo = tokenVm.ValidTo;
                accessToken.AlwaysValid = tokenVm.AlwaysValid;
                accessToken.Profile = tokenVm.SelectedTokenProfile;
                Person.AccessTokens.Add(accessToken);
            }

            Person.LicensePlates.Clear();
            foreach (AccessControlLicensePlateItemViewModel plateVm in LicensePlates)
            {
                AccessControlLicensePlate plate = new AccessControlLicensePlate();
                plate.Text = plateVm.Text;
                Person.LicensePlates.Add(plate);
            }

            // Authorization
            Person.Rules.Clear();
            foreach (AccessControlRuleViewModel ruleVm in Rules)
            {
                // Each rule view model builds its own AccessControlRule; how it maps its fields is
                // up to that class.
                AccessControlRule rule = ruleVm.GetAccessControlRule();
                Person.Rules.Add(rule);
            }
        }

        #endregion

        /// <summary>
        /// Person.Updated may be raised on a background thread. Dependency properties may only be
        /// touched on the dispatcher's thread, so the call re-posts itself synchronously with
        /// Invoke and returns. IsModified is not reset, so edits overwritten by the refresh can
        /// still leave the flag set.
        /// </summary>
        private void Person_Updated()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(Person_Updated));
                return;
            }

            UpdateViewModel();
        }

        #region Update

        private void UpdateViewModel()
        {
            // Everything assigned between here and the end counts as loaded data rather than an
            // edit, because OnPropertyChanged skips IsModified while the flag is true.
            IgnorePropertyChanged = true;
            IsEnabled = Person.IsEnabled;
            FirstName = Person.FirstName;
            LastName = Person.LastName;
            ExternalUserID = Person.ID;
            Address = Person.Address;
            PhoneNumber = Person.PhoneNumber;
            FaxNumber = Person.FaxNumber;
            MobileNumber = Person.MobileNumber;
            EmailAddress = Person.EmailAddress;
            AlwaysValid = Person.AlwaysValid;

            // CacheOption OnLoad makes the bitmap read all bytes during EndInit. This lets the
            // memory stream be disposed straight away. When Person.Image is null, ImageSource
            // keeps whatever it held before. A decode failure is only logged.
            if (Person.Image != null)
            {
                try
                {
                    BitmapImage myBitmapImage = new BitmapImage();
                    using (MemoryStream imageStream = new MemoryStream(Person.Image))
                    {
                        myBitmapImage.BeginInit();
                        myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        myBitmapImage.StreamSource = imageStream;
                        myBitmapImage.EndInit();
                        ImageSource = myBitmapImage;
                    }
                }
                catch (Exception e)
                {
                    Log.Error("UpdateViewModel", "Failed to update person's image with error: " + e.ToString());
                }
            }

            // Matching is by ID against the loaded Groups. If no loaded group has the person's
            // first group ID, SelectedGroup becomes null rather than keeping the default.
            if (Person.AccessGroups.Count > 0)
            {
                SelectedGroup = Groups.Find(item => item.ID.Equals(Person.AccessGroups[0].ID));
            }

            if (Person.Workgroups.Count > 0)
            {
                // Same ID lookup for the workgroup. Only the person's first workgroup is used.
                SelectedWorkgroup = Workgroups.Find(item => item.ID.Equals(Person.Workgroups[0].ID));
            }

            // Plates, rules and tokens are cleared and rebuilt, so any entries added in the view
            // but not yet written with UpdatePerson are lost on refresh.
            LicensePlates.Clear();
            foreach (AccessControlLicensePlate plate in Person.LicensePlates)
            {
                AccessControlLicensePlateItemViewModel plateVm = new AccessControlLicensePlateItemViewModel(this);
                plateVm.Text = plate.Text;
                LicensePlates.Add(plateVm);
            }

            Rules.Clear();
            foreach (AccessControlRule rule in Person.Rules)
            {
                // Each rule view model is built from the rule's point, and then its validity and
                // type are copied field by field.
                AccessControlRuleViewModel ruleVm = new AccessControlRuleViewModel(this, rule.Point);
                ruleVm.AlwaysValid = rule.AlwaysValid;
                ruleVm.ValidFrom = rule.ValidFrom;
                ruleVm.ValidTo = rule.ValidTo;
                ruleVm.Type = rule.Type;
                Rules.Add(ruleVm);
            }

            Tokens.Clear();
            foreach (AccessControlToken token in Person.AccessTokens)
            {
                AccessControlTokenViewModel tokenVm = new AccessControlTokenViewModel(this, token, null);
                Tokens.Add(tokenVm);
            }

            // The validity dates come last, after the collections, and the flag is dropped only
            // afterwards.
            ValidFrom = Person.ValidFrom;
            ValidTo = Person.ValidTo;
            IsValid = Person.IsValid;
            IgnorePropertyChanged = false;
        }

        private BitmapImage ImageFromByteArray(Byte[] imageArray)
        {
            if (imageArray == null)
            {
                return null;
            }

            MemoryStream ms = new MemoryStream();
            ms.Write(imageArray, 0, imageArray.Length);
            ms.Position = 0;
            System.Drawing.Image image = System.Drawing.Image.FromStream(ms);

            BitmapImage bmi = new BitmapImage();
            bmi.BeginInit();

            MemoryStream stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            stream.Seek(0, SeekOrigin.Begin);
            bmi.StreamSource = stream;
            bmi.EndInit();

            return bmi;
        }

        #endregion

        #region Public Interface
        public void AddToken(AccessControlTokenViewModel token)
        {
            // Tokens are compared by ID. A duplicate shows an info dialog and changes nothing. On
            // success the token form is replaced by a fresh, empty form that reuses the same
            // profile list. For example, adding ID 42 twice keeps only the first.
            var exists = Tokens.Find(item => item.ID == token.ID);
            if (exists == null)
            {
                Tokens.Add(token);
                TokenViewModel = new AccessControlTokenViewModel(this, null, TokenViewModel.TokenProfiles.ToList());
                IsModified = true;
            }
            else
            {
                VmsDialogs.ShowInfo(Resource1.AccessControlMasterDataEditor_DuplicteToken_Msg, "");
            }
        }

        public void RemoveToken(AccessControlTokenViewModel token)
        {
            // Looks the token up by ID, so a different instance with the same ID still removes the
            // stored entry. Removal happens only after the user answers Yes.
            var exists = Tokens.Find(item => item.ID == token.ID);
            if (exists != null)
            {
                VmsDialogResult result = VmsDialogs.ShowQuestion(Resource1.AccessControlMasterDataEditor_DeleteToken_Msg, "");
                if (result == VmsDialogResult.Yes)
                {
                    Tokens.Remove(exists);
                    IsModified = true;
                }
            }
        }

        public void AddRule(AccessControlRuleViewModel ruleVm)
        {
            // Rule changes always set IsModified, because collection changes do not pass through
            // OnPropertyChanged.
            Rules.Add(ruleVm);
            IsModified = true;
        }

        public void RemoveRule(AccessControlRuleViewModel ruleVm)
        {
            // IsModified is set even if the rule was not in the list.
            Rules.Remove(ruleVm);
            IsModified = true;
        }

        public void RemoveLicenseplate(AccessControlLicensePlateItemViewModel plateVm)
        {
            // As with rules, IsModified is set whether or not the plate was found.
            LicensePlates.Remove(plateVm);
            IsModified = true;
        }
        #endregion

        protected override void StoreNewWindowPositionLeft()
        {
            // The base class runs first, and then the position is saved to the configuration. The
            // cast to int drops the fraction, so for example 120.7 is stored as 120.
            base.StoreNewWindowPositionLeft();
            ConfigurationManager.Conf.AccessControlMasterDataItemEditorLocation.Left = (int)WindowPositionLeft;
        }

        protected override void StoreNewWindowPositionTop()
        {
            // Same order and truncation for the top coordinate, which the constructor reads back
            // on the next open.
            base.StoreNewWindowPositionTop();
            ConfigurationManager.Conf.AccessControlMasterDataItemEditorLocation.Top = (int)WindowPositionTop;
        }
    }
}
