/*
 * Edits one access-control person in a window. The constructor takes the given
 * AccessControlPerson, or creates one on the first access-control system when none is passed and
 * at least one system exists. It then loads groups, workgroups and token profiles from that first
 * system and copies the person into the bindable properties through UpdateViewModel. User edits go
 * through the property setters, which set IsModified unless _ignorePropertyChanged is raised
 * during a bulk load. Okay and Save copy the properties back into the person with UpdatePerson,
 * and Save also raises Saved. The window position is read from and written back to the
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Linq;
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.Base.Configuration;
using Microsoft.Win32;
using SolneDor.TextResources;
using System.Windows;
using SolneDor.Base;
using System.Windows.Controls;

namespace SolneDor.Controls.ViewModels.AccessControl
{
    public class AccessControlMasterDataItemViewModel : WindowPositioningViewModel
    {
        /// <summary>
        /// Shared logger for the failures caught while loading groups, workgroups, token profiles
        /// and images.
        /// </summary>
        private static ILogger Log = LoggerFactory.GetLogger(typeof(AccessControlMasterDataItemViewModel));

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                // MvvmLight's Set returns true only when the stored value actually changes, so
                // assigning the same name again leaves IsModified as it is.
                if (Set(ref _firstName, value))
                    SetModifyFlag();
            }
        }
        /// <summary>
        /// Starts as an empty string so bindings show "" before UpdateViewModel copies the person's
        /// value in.
        /// </summary>
        private string _firstName = "";

        /// <summary>
        /// Marks the editor dirty only outside bulk loads. Init and UpdateViewModel raise
        /// _ignorePropertyChanged while they copy data in, so loading a person does not look like a
        /// user edit. The method only ever sets the flag to true.
        /// </summary>
        private void SetModifyFlag()
        {
                if (!_ignorePropertyChanged)
                    IsModified = true;
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (Set(ref _lastName, value))
                    SetModifyFlag();
            }
        }
        private string _lastName = "";
        
        /// <summary>
        /// Okay and Save write the properties back to the person only while this is true. Its own
        /// setter does not call SetModifyFlag.
        /// </summary>
        public bool IsModified
        {
            get { return _isModified; }
            set { Set(ref _isModified, value); }
        }
        private bool _isModified;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set 
            { 
                if(Set(ref _isEnabled, value))
                    SetModifyFlag();
            }
        }
        private bool _isEnabled;


        public BitmapImage ImageSource
        {
            get { return _imageSource; }
            set
            {
                if(Set(ref _imageSource, value))
                    SetModifyFlag();
            }
        }
        private BitmapImage _imageSource;

        public LPRMasterData SelectedLprItem
        {
            get { return _selectedLprItem; }
            set
            {
                if (Set(ref _selectedLprItem, value))
                    SetModifyFlag();
            }
        }
        private LPRMasterData _selectedLprItem;


        /// <summary>
        /// Changing the selection does not mark the editor as modified.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }
        private bool _isSelected;

        public string Address
        {
            get { return _address; }
            set
            {
                if(Set(ref _address, value))
                    SetModifyFlag();
            }
        }
        private string _address = "";

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                if (Set(ref _phoneNumber, value))
                    SetModifyFlag();
            }
        }
        private string _phoneNumber = "";
        
        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                if (Set(ref _emailAddress, value))
                    SetModifyFlag();
            }
        }
        private string _emailAddress = "";

        public string MobileNumber
        {
            get { return _mobileNumber; }
            set
            {
                if (Set(ref _mobileNumber, value))
                    SetModifyFlag();
            }
        }
        private string _mobileNumber = "";


        public string PagerNumber
        {
            get { return _pagerNumber; }
            set
            {
                if (Set(ref _pagerNumber, value))
                    SetModifyFlag();
            }
        }
        private string _pagerNumber = "";

        /// <summary>
        /// Read through to the editor view model on every access. The constructor and the Init
        /// methods use element 0 as the system to load from.
        /// </summary>
        public List<AccessControlSystem> AccessControllSystems
        {
          get { return _masterDataEditorVm.AcSystems; }
        }

        /// <summary>
        /// Only copied from Person.IsValid in UpdateViewModel. UpdatePerson never writes it back,
        /// and changing it does not mark the editor as modified.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set { Set(ref _isValid, value); }
        }
        private bool _isValid;

        public bool AlwaysValid
        {
            get { return _alwaysValid; }
            set
            {
                if (Set(ref _alwaysValid, value))
                    SetModifyFlag();
            }
        }
        /// <summary>
        /// Starts true, but UpdateViewModel replaces it with the person's value during
        /// construction.
        /// </summary>
        private bool _alwaysValid = true;
        

        public ObservableCollection<AccessControlLicensePlateItemViewModel> LicensePlates { get; protected set; }
        
        public ObservableCollection<AccessControlGroup> Groups { get; protected set; }

        public ObservableCollection<AccessControlTokenViewModel> Tokens { get; protected set; }

        public ObservableCollection<AccessControlRuleViewModel> Rules { get; protected set; }

        /// <summary>
        /// Holds the token that is being typed in. AddTokenCommandHandler copies its fields, and
        /// AddToken replaces it with an empty one after a successful add. It stays null when the
        /// token profiles cannot be loaded.
        /// </summary>
        public AccessControlTokenViewModel TokenViewModel
        {
            get { return _tokenViewModel; }
            set { Set(ref _tokenViewModel, value); }
        }
        private AccessControlTokenViewModel _tokenViewModel;

        /// <summary>
        /// Created last in the constructor and passed this editor.
        /// </summary>
        public AccessControlRightsViewModel RuleViewModel
        {
            get { return _ruleViewModel; }
            set { Set(ref _ruleViewModel, value); }
        }
        private AccessControlRightsViewModel _ruleViewModel;

        public AccessControlGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                if (Set(ref _selectedGroup, value))
                    SetModifyFlag();
            }
        }
        private AccessControlGroup _selectedGroup;

        public ObservableCollection<AccessControlWorkgroup> Workgroups { get; protected set; }

        public AccessControlWorkgroup SelectedWorkgroup
        {
            get { return _selectedWorkgroup; }
            set
            {
                if (Set(ref _selectedWorkgroup, value))
                    SetModifyFlag();
            }
        }
        private AccessControlWorkgroup _selectedWorkgroup;

        /// <summary>
        /// Filled from Person.ID in UpdateViewModel. UpdatePerson does not write it back.
        /// </summary>
        public string ExternalUserID
        {
          get;
          private set;
        }

        public DateTime ValidFrom
        {
            get { return _validFrom; }
            set
            {
                if (Set(ref _validFrom, value))
                    SetModifyFlag();
            }
        }
        /// <summary>
        /// Defaults to the construction time, but UpdateViewModel overwrites it with the person's
        /// ValidFrom while the editor is being constructed.
        /// </summary>
        private DateTime _validFrom = DateTime.Now;

        public DateTime ValidTo
        {
            get { return _validTo; }
            set
            {
                if (Set(ref _validTo, value))
                    SetModifyFlag();
            }
        }
        /// <summary>
        /// Defaults to one day later. For example, built at 10:00, it reads 10:00 the next day
        /// until UpdateViewModel replaces it with Person.ValidTo.
        /// </summary>
        private DateTime _validTo = DateTime.Now + new TimeSpan(1, 0, 0, 0);


        /// <summary>
        /// Input text for AddLicensePlateCommand. Typing here does not mark the editor as modified;
        /// only adding the plate does.
        /// </summary>
        public string LicensePlate
        {
            get { return _licensePlate; }
            set
            {
                Set(ref _licensePlate, value);
            }
        }
        private string _licensePlate = "";

        /// <summary>
        /// Raised only by SaveCommand, after the changes have been written into Person.
        /// </summary>
        public event Action<AccessControlMasterDataItemViewModel> Saved;

        public ICommand OkayCommand { get; protected set; }

        public ICommand CloseCommand { get; protected set; }

        public ICommand SaveCommand { get; protected set; }
        
        public ICommand AddTokenCommand { get; protected set; }

        public ICommand AddLicensePlateCommand { get; protected set; }

        public ICommand AddNewLpCommand { get; protected set; }

        public ICommand AddExistingLpCommand { get; protected set; }

        public ICommand RemoveLpCommand { get; protected set; }

        public ICommand AddImageCommand { get; protected set; }

        public bool TokensTabItemSelected
        {
            get { return _tokensTabItemSelected; }
            set { Set(ref _tokensTabItemSelected, value); }
        }
        private bool _tokensTabItemSelected;

        /// <summary>
        /// Created empty in the constructor.
        /// </summary>
        public ObservableCollection<string> KnownLicensePlates { get; }

        public string SelectedKnownLicensePlate
        {
            get { return _selectedKnownLicensePlate; }
            set { Set(ref _selectedKnownLicensePlate, value); }
        }
        private string _selectedKnownLicensePlate;

        public AccessControlPerson Person { get; }

        /// <summary>
        /// Supplies the access-control systems list through AccessControllSystems.
        /// </summary>
        private readonly AccessControlMasterDataEditorViewModel _masterDataEditorVm;

        /// <summary>
        /// While true, SetModifyFlag does nothing, so property changes made while loading data are
        /// not treated as edits.
        /// </summary>
        private bool _ignorePropertyChanged = false;

        /// <summary>
        /// Person must be assigned before Init, because UpdateViewModel reads it. When a token is
        /// passed and token profiles are available, its ID is placed in the token entry and the
        /// tokens tab is selected.
        /// </summary>
        public AccessControlMasterDataItemViewModel(AccessControlMasterDataEditorViewModel editorVm, AccessControlPerson person, AccessControlToken token)
        {
            _masterDataEditorVm = editorVm;
            LicensePlates = new ObservableCollection<AccessControlLicensePlateItemViewModel>();
            Groups = new ObservableCollection<AccessControlGroup>();
            Tokens = new ObservableCollection<AccessControlTokenViewModel>();
            Rules = new ObservableCollection<AccessControlRuleViewModel>();
            Workgroups = new ObservableCollection<AccessControlWorkgroup>();
            KnownLicensePlates = new ObservableCollection<string>();

            Person = person;
            if (Person != null)
            {
                // Subscribes so that changes raised on the person through OnUpdated refresh this
                // editor. Okay and Close unsubscribe.
                Person.Updated += Person_Updated;
            }
            else if (AccessControllSystems.Count > 0)
            {
                /* create new person */
                Person = new AccessControlPerson(AccessControllSystems[0]);
                Person.ValidFrom = DateTime.Now;
                Person.ValidTo = Person.ValidFrom + new TimeSpan(24, 0, 0);
                Person.Updated += Person_Updated;
            }

            // Loads the lists and the person first, so that the token view model and the rule view
            // model are built on a filled editor.
            Init();
            InitTokenViewModel();
            if (TokenViewModel != null && token != null)
            {
                TokenViewModel.ID = token.ID;
                TokensTabItemSelected = true;
            }
            // Restores the last stored window position from the configuration.
            WindowPositionLeft = ConfigurationManager.Conf.AccessControlMasterDataItemEditorLocation.Left;
            WindowPositionTop = ConfigurationManager.Conf.AccessControlMasterDataItemEditorLocation.Top;
            RuleViewModel = new AccessControlRightsViewModel(this);
        }

        /// <summary>
        /// Groups and workgroups are loaded before UpdateViewModel, so that it can look up the
        /// person's selected group and workgroup by ID in the loaded lists. The guard keeps the
        /// default selections and the copied values from setting IsModified.
        /// </summary>
        private void Init()
        {
            _ignorePropertyChanged = true;
            InitCommands();
            InitGroups();
            InitWorkgroups();
            UpdateViewModel();
            _ignorePropertyChanged = false;
        }

        /// <summary>
        /// Reads the token profiles from the first system. A null result or a reported error leaves
        /// TokenViewModel null; otherwise an empty token entry is created with the loaded profiles.
        /// </summary>
        private void InitTokenViewModel()
        {
            AccessControlSystem acSystem = AccessControllSystems[0];
            var tokenProfileReturn = acSystem.GetTokenProfiles();

            if (tokenProfileReturn != null)
            {
                AccessControlError error = tokenProfileReturn.Item1;
                if (error.IsError)
                {
                    Log.Error(
                        $"InitTokenViewModel",
                        $"Failed to get the token profiles from the access control system {acSystem.Name} " +
                        $"because of the foloowing errors: {error.ErrorMsg}");
                    return;
                }

                List<AccessControlTokenProfile> tokenProfiles = tokenProfileReturn.Item2;
                TokenViewModel = new AccessControlTokenViewModel(this, null, tokenProfiles);
            }
        }

        /// <summary>
        /// On an error it logs and leaves Groups empty. Otherwise it selects the group flagged
        /// IsDefault, and when none is flagged it leaves SelectedGroup unset.
        /// </summary>
        private void InitGroups()
        {
            Groups.Clear();
            var groupReturn = AccessControllSystems[0].GetGroups();
            AccessControlError error = groupReturn.Item1;
            if (error.IsError)
            {
                Log.Error(
                  $"InitGroups",
                  $"Failed to load the groups because of the following error: {error.ErrorMsg}");
                return;
            }
            List<AccessControlGroup> groups = groupReturn.Item2;
            Groups.AddRange(groups);
            var defaultGroup = Groups.Find((item) => item.IsDefault);
            if (defaultGroup != null)
                SelectedGroup = defaultGroup;
        }

        /// <summary>
        /// Same as InitGroups, except that without a default workgroup it falls back to the first
        /// one loaded. For example, with workgroups A and B and neither flagged, A is selected.
        /// </summary>
        private void InitWorkgroups()
        {
            Workgroups.Clear();
            var workgroupsReturn = AccessControllSystems[0].GetWorkgroups();
            AccessControlError error = workgroupsReturn.Item1;
            if (error.IsError)
            {
                Log.Error(
                  $"InitWorkgroups",
                  $"Failed to load the workgoups because of the following error: {error.ErrorMsg}");
                return;
            }
            List<AccessControlWorkgroup> workgroups = workgroupsReturn.Item2;
            Workgroups.AddRange(workgroups);
            var defaultWorkgroup = Workgroups.Find((item) => item.IsDefault);
            if (defaultWorkgroup != null)
                SelectedWorkgroup = defaultWorkgroup;
            else if(Workgroups.Count > 0)
                SelectedWorkgroup = Workgroups[0];
        }

        /// <summary>
        /// The command parameter is ignored by every handler.
        /// </summary>
        private void InitCommands()
        {
            OkayCommand = new RelayCommand((param) => OkayCommandHandler());
            CloseCommand = new RelayCommand((param) => CloseCommandHandler());
            SaveCommand = new RelayCommand((param) => SaveCommandHandler());
            AddLicensePlateCommand = new RelayCommand((param) => AddLicensePlateCommandHandler());
            AddImageCommand = new RelayCommand((param) => AddImageCommandHandler());
            AddTokenCommand = new RelayCommand((param) => AddTokenCommandHandler());
        }

        /// <summary>
        /// Writes back only when something changed. It then unsubscribes from Person.Updated, so
        /// the closed editor no longer refreshes. Saved is not raised here.
        /// </summary>
        private void OkayCommandHandler()
        {
                if (IsModified)
                    UpdatePerson();
                Person.Updated -= Person_Updated;
        }


        /// <summary>
        /// Discards the edits: nothing is written to Person, and the editor only stops listening
        /// for updates.
        /// </summary>
        private void CloseCommandHandler()
        {
              Person.Updated -= Person_Updated;
        }

        /// <summary>
        /// Unlike Okay, it stays subscribed to Person.Updated, so the editor keeps following later
        /// updates. Saved is raised only when there was something to write.
        /// </summary>
        private void SaveCommandHandler()
        {
            if (IsModified)
            {
                UpdatePerson();
                Saved?.Invoke(this);
            }
        }

        /// <summary>
        /// Empty input is ignored. Otherwise the plate is appended, the input is cleared and the
        /// editor is marked modified.
        /// </summary>
        private void AddLicensePlateCommandHandler()
        {
            if (LicensePlate != "")
            {
                LicensePlates.Add(new AccessControlLicensePlateItemViewModel(this) {Text = LicensePlate});
                LicensePlate = "";
                IsModified = true;
            }
        }

        /// <summary>
        /// Lets the user choose a BMP or JPG file. If loading fails, an error dialog is shown and
        /// the failure is logged, and the current image is kept.
        /// </summary>
        private void AddImageCommandHandler()
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "Image Files(*.BMP;*.JPG)|*.BMP;*.JPG";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fileName = dlg.FileName;
                try
                {
                    // Loads the image straight from the chosen file path.
                    BitmapImage image = new BitmapImage(new Uri(fileName));
                    ImageSource = image;
                    IsModified = true;
                }
                catch (Exception exp)
                {
                    VmsDialogs.ShowError(Resource1.AccessControlMasterDataEditor_ImageLoadingFailed_Msg,
                        Resource1.AccessControlMasterDataEditor_ImageLoadingFailed_Desc);
                    Log.Error("AddImageCommandHandler", "Failed to load image with the following error: " + exp);
                }
            }
        }

        /// <summary>
        /// Copies the token entry into a new token view model and appends it. Unlike AddToken, it
        /// does not compare IDs and leaves the entry unchanged.
        /// </summary>
        private void AddTokenCommandHandler()
        {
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

        /// <summary>
        /// Overwrites the person's scalar fields and rebuilds each of its lists from the editor's
        /// state. It does not write ID or IsValid and does not call Person.OnUpdated.
        /// </summary>
        private void UpdatePerson()
        {
            Person.IsEnabled = IsEnabled;
            Person.FirstName = FirstName;
            Person.LastName = LastName;
            Person.PhoneNumber = PhoneNumber;
            Person.MobileNumber = MobileNumber;
            Person.Address = Address;
            Person.EmailAddress = EmailAddress;
            Person.PagerNumber = PagerNumber;
            Person.ValidFrom = ValidFrom;
            Person.ValidTo = ValidTo;
            Person.AlwaysValid = AlwaysValid;

            // The person keeps at most one workgroup and one access group: the current selections.
            Person.Workgroups.Clear();
            if (SelectedWorkgroup != null)
                Person.Workgroups.Add(SelectedWorkgroup);
     
            Person.AccessGroups.Clear();
            if (SelectedGroup != null)
                Person.AccessGroups.Add(SelectedGroup);
            
            /* Save image at byte array */
            if (ImageSource != null)
            {
                // The image is always re-encoded as JPEG, whatever format it was loaded from. If
                // encoding fails, the error is logged and Person.Image keeps its previous bytes.
                try
                {
                    byte[] bytes;
                    using (var stream = new MemoryStream())
                    {
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(ImageSource));
                        encoder.Save(stream);
                        bytes = stream.ToArray();
                    }

                    Person.Image = bytes;
                }
                catch (Exception exp)
                {
                    Log.Error("UpdatePerson", "Failed to update person's image with the following error: " + exp);
                }
            }
            else
            {
                // Removing the image in the editor clears the stored bytes.
                Person.Image = null;
            }

            // New token objects are built from the token view models, so the person does not share
            // instances with the editor.
            Person.AccessTokens.Clear();
            foreach (var someToken in Tokens)
            {
                AccessControlToken token = new AccessControlToken();
                token.ID = someToken.ID;
                token.Name = someToken.Name;
                token.ValidFrom = someToken.ValidFrom;
                token.ValidTo = someToken.ValidTo;
                token.AlwaysValid = someToken.AlwaysValid;
                token.Profile = someToken.SelectedTokenProfile;
                Person.AccessTokens.Add(token);
            }

            Person.LicensePlates.Clear();
            foreach (var licensePlateVm in LicensePlates)
            {
                AccessControlLicensePlate licensePlate = new AccessControlLicensePlate();
                licensePlate.Text = licensePlateVm.Text;
                Person.LicensePlates.Add(licensePlate);
            }

            // Each rule view model produces its own AccessControlRule.
            Person.Rules.Clear();
            foreach (var ruleVm in Rules)
            {
                var rule = ruleVm.GetAccessControlRule();
                Person.Rules.Add(rule);
            }
        }

        /// <summary>
        /// Updated can be raised from any thread. When DelegateUtils.CheckAccess fails, the handler
        /// queues itself through DelegateUtils.Invoke and returns, so UpdateViewModel runs only
        /// after the check passes.
        /// </summary>
        private void Person_Updated()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(Person_Updated));
                return;
            }
            UpdateViewModel();
        }

        /// <summary>
        /// Copies the person into the properties with the guard raised, so a refresh does not set
        /// IsModified; an existing IsModified value is left as it is. The license plate, rule and
        /// token lists are rebuilt, which drops any of their edits that were not written back.
        /// </summary>
        private void UpdateViewModel()
        {
            _ignorePropertyChanged = true;
            IsEnabled = Person.IsEnabled;
            FirstName = Person.FirstName;
            LastName = Person.LastName;
            ExternalUserID = Person.ID;
            Address = Person.Address;
            PhoneNumber = Person.PhoneNumber;
            PagerNumber = Person.PagerNumber;
            MobileNumber = Person.MobileNumber;
            EmailAddress = Person.EmailAddress;
            AlwaysValid = Person.AlwaysValid;
            // When Person.Image is null, the previous ImageSource is kept.
            if (Person.Image != null)
            {
                try
                {
                    BitmapImage bitmap = new BitmapImage();
                    using (MemoryStream ms = new MemoryStream(Person.Image))
                    {
                        bitmap.BeginInit();
                        // OnLoad reads the whole stream during EndInit, so the bitmap stays usable
                        // after the using block disposes the stream.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.StreamSource = ms;
                        bitmap.EndInit();
                    }
                    ImageSource = bitmap;
                }
                catch (Exception exp)
                {
                    // A decoding failure is logged and leaves the previous image in place.
                    Log.Error("UpdateViewModel", "Failed to update person's image with error: " + exp);
                }
            }

            // Only the first group is shown, matched by ID against the loaded Groups. A person
            // without groups keeps the default chosen by InitGroups.
            if (Person.AccessGroups.Count > 0)
                SelectedGroup = Groups.Find((item) => item.ID.Equals(Person.AccessGroups[0].ID));

            if (Person.Workgroups.Count > 0)
                SelectedWorkgroup = Workgroups.Find((item) => item.ID.Equals(Person.Workgroups[0].ID));

            LicensePlates.Clear();
            foreach (var someLicensePlate in Person.LicensePlates)
            {
                AccessControlLicensePlateItemViewModel plateViewModel = new AccessControlLicensePlateItemViewModel(this);
                plateViewModel.Text = someLicensePlate.Text;
                LicensePlates.Add(plateViewModel);
            }


            Rules.Clear();
            foreach (var rule in Person.Rules)
            {
                AccessControlRuleViewModel ruleVm = new AccessControlRuleViewModel(this, rule.Point);
                ruleVm.AlwaysValid = rule.AlwaysValid;
                ruleVm.ValidFrom = rule.ValidFrom;
                ruleVm.ValidTo = rule.ValidTo;
                ruleVm.Type = rule.Type;
                Rules.Add(ruleVm);
            }

            Tokens.Clear();
            foreach (var someToken in Person.AccessTokens)
            {
                AccessControlTokenViewModel tokenVm = new AccessControlTokenViewModel(this, someToken, null);
                Tokens.Add(tokenVm);
            }

            // ValidTo comes from the person's getter, so for an AlwaysValid person it reads
            // ValidFrom plus 100 years.
            ValidFrom = Person.ValidFrom;
            ValidTo = Person.ValidTo;
            IsValid = Person.IsValid;
            
            _ignorePropertyChanged = false;
        }

        /// <summary>
        /// Rejects a token whose ID is already in Tokens and shows an info dialog instead. After a
        /// successful add, it replaces the entry with an empty one that has the same profiles.
        /// </summary>
        public void AddToken(AccessControlTokenViewModel token)
        {
            var tokenVm = Tokens.Find((item) => item.ID == token.ID);
            if (tokenVm == null)
            {
                Tokens.Add(token);
                TokenViewModel = new AccessControlTokenViewModel(this, null, TokenViewModel.TokenProfiles.ToList());
                IsModified = true;
            }
            else
            {
                VmsDialogs.ShowInfo(Resource1.AccessControlMasterDataEditor_DuplicteToken_Msg);
            }
        }

        /// <summary>
        /// Looks up the token by ID rather than by reference, and removes it only after the user
        /// confirms with Yes.
        /// </summary>
        public void RemoveToken(AccessControlTokenViewModel token)
        {
            var tokenVm = Tokens.Find((item) => item.ID == token.ID);
            if (tokenVm != null)
            {
                if (VmsDialogs.ShowQuestion(Resource1.AccessControlMasterDataEditor_DeleteToken_Msg) == VmsDialogResult.Yes)
                {
                    Tokens.Remove(tokenVm);
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Marks the editor modified so that Okay and Save write the rules back.
        /// </summary>
        public void AddRule(AccessControlRuleViewModel ruleVm)
        {
            Rules.Add(ruleVm);
            IsModified = true;
        }

        /// <summary>
        /// IsModified is set even when the rule was not in the list.
        /// </summary>
        public void RemoveRule(AccessControlRuleViewModel ruleVm)
        {
            Rules.Remove(ruleVm);
            IsModified = true;
        }

        /// <summary>
        /// IsModified is set even when the plate was not in the list.
        /// </summary>
        public void RemoveLicenseplate(AccessControlLicensePlateItemViewModel plateVm)
        {
            LicensePlates.Remove(plateVm);
            IsModified = true;
        }

        /// <summary>
        /// Keeps the configuration in step with the window after the base class has stored the new
        /// left position; the value is stored as an int.
        /// </summary>
        protected override void StoreNewWindowPositionLeft()
        {
            base.StoreNewWindowPositionLeft();
            ConfigurationManager.Conf.AccessControlMasterDataItemEditorLocation.Left = (int) WindowPositionLeft;
        }

        /// <summary>
        /// Same as StoreNewWindowPositionLeft, for the top edge.
        /// </summary>
        protected override void StoreNewWindowPositionTop()
        {
            base.StoreNewWindowPositionTop();
            ConfigurationManager.Conf.AccessControlMasterDataItemEditorLocation.Top = (int) WindowPositionTop;
        }
    }   
}
