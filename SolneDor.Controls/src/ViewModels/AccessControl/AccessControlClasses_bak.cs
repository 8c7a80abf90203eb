/*
 * Defines the access-control model and the editor view models built on it. AccessControlSystem is
 * a base class whose virtual operations return null or empty tuples, each pairing its result with
 * an AccessControlError, and derived systems override them. AccessControlRightsViewModel loads
 * points from the first system of an AccessControlMasterDataItemViewModel, filters them by type,
 * and turns checked points into AccessControlRuleViewModel entries that it hands back to that
 * editor. AccessControlTokenViewModel edits one token, offers quick validity spans, and passes
 * itself to the editor to be added or removed. Convert and GetAccessControlRule turn the view
 * models back into plain AccessControlToken and AccessControlRule objects.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.AccessControl;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using System.Windows.Threading;
using System.Media;

namespace SolneDor.Controls.ViewModels.AccessControl
{
   /// <summary>
   /// Base class for a connection to an access-control backend. SetCredentials stores the
   /// credentials here. In this class, Connect, GetPersons, AddPerson, SaveChanges,
   /// DeletePerson(string), GetPoints, GetWorkgroups and GetTokenProfiles all return null, and
   /// derived systems override them.
   /// </summary>
   public class AccessControlSystem
   {
      public string Name { get; set; }

      public string Username { get; protected set; }
      public string Password { get; protected set; }
      public bool CredentialsSet { get; protected set; }
      /// <summary>
      /// This is a public field, not a property, so setting it raises no change notification. The
      /// base Connect leaves it untouched, and in this class only Disconnect clears it.
      /// </summary>
      public bool IsConnected = false;

      /// <summary>
      /// Stores both values as given, with no check for null or empty, and sets CredentialsSet to
      /// true even in that case.
      /// </summary>
      public virtual void SetCredentials(
         string username,
         string password)
      {
         this.Username = username;
         this.Password = password;
         this.CredentialsSet = true;
      }

      public virtual AccessControlError Connect(
         string server,
         int port)
      {
         return null;
      }

      public virtual AccessControlError Disconnect()
      {
         IsConnected = false;
         return null;
      }

      public virtual Tuple<AccessControlError, List<AccessControlPerson>> GetPersons()
      {
         return null;
      }

      public virtual AccessControlError AddPerson(AccessControlPerson person)
      {
         return null;
      }

      public virtual AccessControlError SaveChanges(AccessControlPerson person)
      {
         return null;
      }

      /// <summary>
      /// A null person returns an error object that carries a message. Otherwise the person's ID is
      /// forwarded to the virtual string overload, which is the one derived systems override, since
      /// this overload is not virtual.
      /// </summary>
      public AccessControlError DeletePerson(AccessControlPerson person)
      {
         if (person != null)
            return DeletePerson(person.ID);

         return new AccessControlError("Given person is NULL");
      }

      public virtual AccessControlError DeletePerson(string id)
      {
         return null;
      }

      public virtual Tuple<AccessControlError, List<AccessControlGroup>> GetGroups()
      {
         // Unlike the other getters, this returns a tuple whose error and list are both null
         // rather than a null tuple, so Item1 and Item2 can be read without checking the tuple
         // itself.
         return new Tuple<AccessControlError, List<AccessControlGroup>>(null, null);
      }

      public virtual Tuple<AccessControlError, List<AccessControlPoint>> GetPoints()
      {
         return null;
      }

      public virtual Tuple<AccessControlError, List<AccessControlWorkgroup>> GetWorkgroups()
      {
         return null;
      }

      public virtual Tuple<AccessControlError, List<AccessControlTokenProfile>> GetTokenProfiles()
      {
         return null;
      }

      /// <summary>
      /// Raises PersonDeleted only when a handler is attached, so it never invokes a null delegate.
      /// </summary>
      public void OnPersonDeleted(AccessControlPerson person)
      {
         if (this.PersonDeleted != null)
            this.PersonDeleted(person);
      }

      public event Action<AccessControlPerson> PersonDeleted;

      public event Action<AccessControlSystem> Disconnected;
      public void FireDisconnected()
      {
         if (Disconnected != null)
            Disconnected(this);
      }
   }

   /// <summary>
   /// A plain holder for rules; the list starts out empty rather than null.
   /// </summary>
   public class AccessControlPolicy
   {
      public List<AccessControlRule> Rules = new List<AccessControlRule>();
   }

   /// <summary>
   /// Builds access rules from points. It derives from DependencyObject so that SelectedType,
   /// ValidFrom, ValidTo and AlwaysValid are dependency properties the view can bind to. Changing
   /// SelectedType re-filters AvailablePoints through OnSelectedTypeChanged.
   /// </summary>
   public class AccessControlRightsViewModel : DependencyObject
   {
      /// <summary>
      /// The default is the empty string. WPF does not call OnSelectedTypeChanged for the metadata
      /// default, so AvailablePoints stays empty until a non-empty type is set.
      /// </summary>
      public static readonly DependencyProperty SelectedTypeProperty = DependencyProperty
         .Register("SelectedType", typeof(string), typeof(AccessControlRightsViewModel),
                    new UIPropertyMetadata("", new PropertyChangedCallback(OnSelectedTypeChanged)));

      /// <summary>
      /// This default(DateTime) is replaced in the constructor, which sets ValidFrom to now and
      /// ValidTo to one day later.
      /// </summary>
      public static readonly DependencyProperty ValidFromProperty = DependencyProperty
         .Register("ValidFrom", typeof(DateTime), typeof(AccessControlRightsViewModel),
                    new UIPropertyMetadata(default(DateTime)));

      public static readonly DependencyProperty ValidToProperty = DependencyProperty
         .Register("ValidTo", typeof(DateTime), typeof(AccessControlRightsViewModel),
                    new UIPropertyMetadata(default(DateTime)));

      public static readonly DependencyProperty AlwaysValidProperty = DependencyProperty
         .Register("AlwaysValid", typeof(bool), typeof(AccessControlRightsViewModel),
                    new UIPropertyMetadata(true));

      private readonly AccessControlMasterDataItemViewModel _itemEditorVm;
      /// <summary>
      /// Master list of every loaded point. AvailablePoints holds these same entry objects, not
      /// copies, so a check made in the filtered view is visible here when AddCommandHandler walks
      /// this list.
      /// </summary>
      private readonly GenericCheckableListViewModel<AccessControlPoint> _allPoints = new GenericCheckableListViewModel<AccessControlPoint>();

      public GenericCheckableListViewModel<AccessControlPoint> AvailablePoints { get; protected set; }
      public ObservableCollection<string> Types { get; protected set; }

      public string SelectedType
      {
         get { return (string)GetValue(SelectedTypeProperty); }
         set { SetValue(SelectedTypeProperty, value); }
      }

      public DateTime ValidFrom
      {
         get { return (DateTime)GetValue(ValidFromProperty); }
         set { SetValue(ValidFromProperty, value); }
      }

      public DateTime ValidTo
      {
         get { return (DateTime)GetValue(ValidToProperty); }
         set { SetValue(ValidToProperty, value); }
      }

      public bool AlwaysValid
      {
         get { return (bool)GetValue(AlwaysValidProperty); }
         set { SetValue(AlwaysValidProperty, value); }
      }

      public ICommand AddCommand { get; protected set; }

      public AccessControlRightsViewModel(
         AccessControlMasterDataItemViewModel itemEditorVm)
      {
         _itemEditorVm = itemEditorVm;

         SelectedPoints = new List<AccessControlPoint>();
         Types = new ObservableCollection<string>();

         if (AvailablePoints == null)
            AvailablePoints = new GenericCheckableListViewModel<AccessControlPoint>();

         // TimeSpan(1,0,0,0) is one day with zero hours, minutes and seconds, so a ValidFrom of
         // 09:30 gives a ValidTo of 09:30 on the following day.
         ValidFrom = DateTime.Now;
         ValidTo = ValidFrom + new TimeSpan(1, 0, 0, 0);

         // Commands are created before the points load, so AddCommand exists even when loading
         // fails and returns early.
         InitCommands();
         InitPointsAndTypes();
      }

      private void InitCommands()
      {
         var addCommand = new RelayCommand(param => AddCommandHandler());
         AddCommand = addCommand;
      }

      private void InitPointsAndTypes()
      {
         // Only the first system in the editor's list is queried. With no systems, both _allPoints
         // and Types stay empty.
         if (_itemEditorVm.AccessControllSystems.Count > 0)
         {
            var pointsGetResult = _itemEditorVm.AccessControllSystems[0].GetPoints();
            // On an error, the dialog shows the resource text together with the error message, and
            // the return leaves both the point list and the type list unfilled.
            if (pointsGetResult.Item1.IsError)
            {
               VmsDialogs.ShowError(Resource1.AccessControlMasterDataEditor_ErrorOnPointsLoading_Msg,
                                                  pointsGetResult.Item1.ErrorMsg, null);
               return;
            }

            // Each point is wrapped in a checkable entry. The Types check keeps one entry per
            // distinct Type in first-seen order, so points of types A, B, A give Types A, B.
            foreach (var point in pointsGetResult.Item2)
            {
               var genericCheckableListViewModel = new CheckableEntryViewModel<AccessControlPoint>();
               genericCheckableListViewModel.Value = point;
               _allPoints.Elements.Add(genericCheckableListViewModel);


               //create a unique list of controll types
               if (Types.Find(item => item.Equals(point.Type)) == null)
                  Types.Add(point.Type);
            }
         }
      }
      /// <summary>
      /// Creates one rule for each checked entry in _allPoints, not only the visible
      /// AvailablePoints. Entries checked under an earlier type are therefore added too, and all
      /// are stamped with the current SelectedType, dates and AlwaysValid. Unchecking each entry
      /// after it is added stops a second click from adding the same point again.
      /// </summary>
      private void AddCommandHandler()
      {
         foreach (var availablePoint in _allPoints.Elements)
         {
            if (availablePoint.IsChecked)
            {
               AccessControlRuleViewModel newRuleVm = new AccessControlRuleViewModel(_itemEditorVm,
                                                availablePoint.Value);

               // ID and Name repeat what the rule constructor already copied from the point. The
               // dates, AlwaysValid and Type are set only here.
               newRuleVm.ID = availablePoint.Value.ID;
               newRuleVm.Name = availablePoint.Value.Name;
               newRuleVm.ValidFrom = ValidFrom;
               newRuleVm.ValidTo = ValidTo;
               newRuleVm.AlwaysValid = AlwaysValid;
               newRuleVm.Type = SelectedType;

               _itemEditorVm.AddRule(newRuleVm);

               availablePoint.IsChecked = false;
            }
         }
      }

      /// <summary>
      /// The dependency-property metadata requires a static callback. It forwards to the instance
      /// that changed, and the as-cast skips any other DependencyObject.
      /// </summary>
      private static void OnSelectedTypeChanged(
         DependencyObject source,
         DependencyPropertyChangedEventArgs args)
      {
         var vm = source as AccessControlRightsViewModel;
         if (vm != null)
            vm.SelectedTypeChanged();
      }

      private void SelectedTypeChanged()
      {
         // An empty type leaves the previous filtered list in place. A non-empty type rebuilds
         // AvailablePoints from the entries whose point Type matches it by case-sensitive string
         // equality.
         if (SelectedType != "" && SelectedType != string.Empty)
         {
            AvailablePoints.Elements.Clear();

            foreach (var point in _allPoints.Elements)
            {
               if (point.Value.Type == SelectedType)
                  AvailablePoints.Elements.Add(point);
            }
         }
      }

      /// <summary>
      /// Created empty in the constructor; nothing in this class adds to it.
      /// </summary>
      public List<AccessControlPoint> SelectedPoints { get; private set; }
   }

   /// <summary>
   /// Plain rule data produced by AccessControlRuleViewModel.GetAccessControlRule, with no
   /// behaviour of its own.
   /// </summary>
   public class AccessControlRule
   {
      public string Name { get; set; }

      public string ID { get; set; }

      public string Type { get; set; }

      public DateTime ValidFrom { get; set; }

      public DateTime ValidTo { get; set; }

      public bool AlwaysValid { get; set; }

      public AccessControlPoint Point { get; set; }
   }

   /// <summary>
   /// Editable rule row. It keeps a reference to the editor so that RemoveCommand can ask the
   /// editor to take this row out of the editor's rule list.
   /// </summary>
   public class AccessControlRuleViewModel
   {
      public ICommand RemoveCommand { get; protected set; }

      public string Name { get; set; }

      public string ID { get; set; }

      public DateTime ValidFrom { get; set; }

      public DateTime ValidTo { get; set; }

      public bool AlwaysValid { get; set; }

      public string Type { get; set; }

      public AccessControlPoint Point { get; protected set; }

      private AccessControlMasterDataItemViewModel _itemEditorVm;
      public AccessControlRuleViewModel(
         AccessControlMasterDataItemViewModel itemEditorVm,
         AccessControlPoint point)
      {
         _itemEditorVm = itemEditorVm;
         RemoveCommand = new RelayCommand(param => RemoveCommandHandler());

         // With a point, Name and ID come from that point, and the dates stay at default(DateTime)
         // until the caller sets them. Without a point, the rule starts nameless with the widest
         // range, DateTime.MinValue to DateTime.MaxValue.
         if (point != null)
         {
            this.Point = point;
            this.Name = point.Name;
            this.ID = point.ID;
         }
         else
         {
            this.Name = "";
            this.ID = "";
            this.ValidFrom = DateTime.MinValue;
            this.ValidTo = DateTime.MaxValue;
         }
      }

      private void RemoveCommandHandler()
      {
         _itemEditorVm.RemoveRule(this);
      }

      /// <summary>
      /// Copies every field into a new AccessControlRule and shares the same Point object rather
      /// than cloning it.
      /// </summary>
      public AccessControlRule GetAccessControlRule()
      {
         var controlRule = new AccessControlRule()
         {
            Point = this.Point,
            Name = this.Name,
            ValidFrom = this.ValidFrom,
            ValidTo = this.ValidTo,
            ID = this.ID,
            AlwaysValid = this.AlwaysValid,
            Type = this.Type,
         };

         return controlRule;
      }
   }

   /// <summary>
   /// Plain token data exchanged with the system. Convert fills every field except Type, Password
   /// and IsActive, which keep their defaults of null, null and false.
   /// </summary>
   public class AccessControlToken
   {
      public string Name { get; set; }

      public string Type { get; set; }

      public string ID { get; set; }

      public string Password { get; set; }

      public DateTime ValidFrom { get; set; }

      public DateTime ValidTo { get; set; }

      public bool IsActive { get; set; }

      public bool AlwaysValid { get; set; }

      public AccessControlTokenProfile Profile { get; set; }
   }

   /// <summary>
   /// Editable token row built on MVVM Light's ObservableObject, whose Set raises PropertyChanged
   /// only when the value actually changes.
   /// </summary>
   public class AccessControlTokenViewModel : ObservableObject
   {
      private bool _alwaysValid = true;

      private string _name;
      public string Name
      {
         get { return _name; }
         set { Set(ref _name, value); }
      }

      private string _id;
      public string ID
      {
         get { return _id; }
         set { Set(ref _id, value); }
      }

      public bool AlwaysValid
      {
         get { return _alwaysValid; }
         set { Set(ref _alwaysValid, value); }
      }

      private DateTime _validFrom = DateTime.Now;
      public DateTime ValidFrom
      {
         get { return _validFrom; }
         set { Set(ref _validFrom, value); }
      }

      /// <summary>
      /// These field defaults give a seven-day span from creation, but the constructor overwrites
      /// both dates on every path: one day for a new token, and the token's own dates otherwise.
      /// </summary>
      private DateTime _validTo = DateTime.Now + new TimeSpan(7, 0, 0, 0);
      public DateTime ValidTo
      {
         get { return _validTo; }
         set { Set(ref _validTo, value); }
      }

      private bool _selected;
      public bool Selected
      {
         get { return _selected; }
         set { Set(ref _selected, value); }
      }

      private ICommand _addCommand;
      public ICommand AddCommand
      {
         get { return _addCommand; }
         set { Set(ref _addCommand, value); }
      }

      private ICommand _oneDayCommand;
      public ICommand OneDayCommand
      {
         get { return _oneDayCommand; }
         set { Set(ref _oneDayCommand, value); }
      }

      private ICommand _sevenDaysCommand;
      public ICommand SevenDaysCommand
      {
         get { return _sevenDaysCommand; }
         set { Set(ref _sevenDaysCommand, value); }
      }

      private ICommand _fourteenDaysCommand;
      public ICommand FourteenDaysCommand
      {
         get { return _fourteenDaysCommand; }
         set { Set(ref _fourteenDaysCommand, value); }
      }

      private ICommand _oneMonthCommand;
      public ICommand OneMonthCommand
      {
         get { return _oneMonthCommand; }
         set { Set(ref _oneMonthCommand, value); }
      }

      private ICommand _sixMonthCommand;
      public ICommand SixMonthsCommand
      {
         get { return _sixMonthCommand; }
         set { Set(ref _sixMonthCommand, value); }
      }

      private ICommand _oneYearCommand;
      public ICommand OneYearCommand
      {
         get { return _oneYearCommand; }
         set { Set(ref _oneYearCommand, value); }
      }

      public ICommand RemoveCommand { get; protected set; }

      private readonly AccessControlMasterDataItemViewModel _itemEditorVm;
      public ObservableCollection<AccessControlTokenProfile> TokenProfiles { get; }

      private AccessControlTokenProfile _selectedTokenProfile;
      public AccessControlTokenProfile SelectedTokenProfile
      {
         get { return _selectedTokenProfile; }
         set { Set(ref _selectedTokenProfile, value); }
      }


      /// <summary>
      /// Static, so it can be called with any view model. The profile object is shared rather than
      /// copied, and a null vm throws on the first property read.
      /// </summary>
      public static AccessControlToken Convert(AccessControlTokenViewModel vm)
      {
         AccessControlToken token = new AccessControlToken();
         token.Name = vm.Name;
         token.ID = vm.ID;
         token.Profile = vm.SelectedTokenProfile;
         token.ValidFrom = vm.ValidFrom;
         token.ValidTo = vm.ValidTo;
         token.AlwaysValid = vm.AlwaysValid;
         return token;
      }

      /// <summary>
      /// Profiles and commands are set up before the token fields, so SelectedTokenProfile is the
      /// first profile unless the token passed carries its own profile.
      /// </summary>
      public AccessControlTokenViewModel(
         AccessControlMasterDataItemViewModel itemEditorVm,
         AccessControlToken token,
         List<AccessControlTokenProfile> tokenProfiles)
      {
         _itemEditorVm = itemEditorVm;
         TokenProfiles = new ObservableCollection<AccessControlTokenProfile>();

         InitTokenProfiles(tokenProfiles);
         InitCommands();

         // A null token means a new entry: the dates run from now to one day later, and
         // AlwaysValid keeps its field default of true.
         if (token == null)
         {
            this.ValidFrom = DateTime.Now;
            this.ValidTo = ValidFrom + new TimeSpan(1, 0, 0, 0);
            return;
         }

         this.ID = token.ID;
         this.Name = token.Name;
         this.ValidFrom = token.ValidFrom;
         this.ValidTo = token.ValidTo;
         this.AlwaysValid = token.AlwaysValid;
         if (token.Profile != null)
            this.SelectedTokenProfile = token.Profile;
      }

      /// <summary>
      /// Clears first and then copies the given list. A null or empty list leaves TokenProfiles
      /// empty and SelectedTokenProfile unchanged, which is null during construction.
      /// </summary>
      private void InitTokenProfiles(List<AccessControlTokenProfile> tokenProfiles)
      {
         TokenProfiles.Clear();
         if (tokenProfiles != null)
         {
            TokenProfiles.AddRange(tokenProfiles);
            if (TokenProfiles.Count > 0)
               SelectedTokenProfile = TokenProfiles[0];
         }
      }

      /// <summary>
      /// Each span command closes over its own constant, so the day, month and year handlers are
      /// shared and only the amount differs.
      /// </summary>
      private void InitCommands()
      {
         var addCommand = new RelayCommand(param => AddCommandHandler());
         AddCommand = addCommand;

         var removeCommand = new RelayCommand(param => RemoveCommandHandler());
         RemoveCommand = removeCommand;

         var oneDayCommand = new RelayCommand(param => SetDayCommandHandler(1));
         OneDayCommand = oneDayCommand;

         var sevenDaysCommand = new RelayCommand(param => SetDayCommandHandler(7));
         SevenDaysCommand = sevenDaysCommand;

         var fourteenDaysCommand = new RelayCommand(param => SetDayCommandHandler(14));
         FourteenDaysCommand = fourteenDaysCommand;

         var oneMonthCommand = new RelayCommand(param => SetMonthCommandHandler(1));
         OneMonthCommand = oneMonthCommand;

         var sixMonthscommand = new RelayCommand(param => SetMonthCommandHandler(6));
         SixMonthsCommand = sixMonthscommand;

         var oneYearCommand = new RelayCommand(param => SetYearCommandHandler(1));
         OneYearCommand = oneYearCommand;
      }
      /// <summary>
      /// Adds this row to the editor only when ID is not the empty string. An empty ID shows the
      /// info message instead, and nothing is added.
      /// </summary>
      private void AddCommandHandler()
      {
         if (ID != string.Empty && ID != "")
         {
            _itemEditorVm.AddToken(this);
         }
         else
         {
            VmsDialogs.ShowInfo(Resource1.AccessControlMasterDataEditor_DuplicteToken_Msg, "");
         }
      }

      private void RemoveCommandHandler()
      {
         _itemEditorVm.RemoveToken(this);
      }

      /// <summary>
      /// Spans are counted from ValidFrom, not from now: a ValidFrom at noon plus 7 days gives a
      /// ValidTo at noon one week later.
      /// </summary>
      private void SetDayCommandHandler(int days)
      {
         ValidTo = ValidFrom.AddDays(days);
      }

      /// <summary>
      /// AddMonths clamps to the last day of the target month, so a ValidFrom on the 31st plus one
      /// month into a 30-day month gives the 30th.
      /// </summary>
      private void SetMonthCommandHandler(int months)
      {
         ValidTo = ValidFrom.AddMonths(months);
      }

      private void SetYearCommandHandler(int years)
      {
         ValidTo = ValidFrom.AddYears(years);
      }
   }

   /// <summary>
   /// These empty subclasses give token profiles and workgroups their own types for
   /// GetTokenProfiles and GetWorkgroups while reusing the members of AccessControlGroup.
   /// </summary>
   public class AccessControlTokenProfile : AccessControlGroup
   { }

   public class AccessControlWorkgroup : AccessControlGroup
   { }
}
