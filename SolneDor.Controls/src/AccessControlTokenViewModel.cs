/*
 * Wraps one access control token for WPF editing: name, ID, validity window, "always valid" flag
 * and chosen token profile are dependency properties so the view can bind to them. The constructor
 * fills the profile list, creates the commands, then copies an existing token's values in or sets
 * a one-day default window for a new one. The add and remove commands pass this object back to the
 * owning master data item view model. The duration commands move only the end of the window
 * relative to its start, and Convert turns the edited state back into a new token object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using SolneDor.Base;
using SolneDor.TextResources;
using System.Security.Permissions;

namespace SolneDor.Controls
{
    /// <summary>
    /// Derives from DependencyObject rather than implementing change notification, so every
    /// bindable value below is read and written through GetValue/SetValue on the matching
    /// registered property.
    /// </summary>
    public class AccessControlTokenViewModel : DependencyObject
    {
        #region Dependency Properties

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(""));

        public static readonly DependencyProperty IDProperty =
            DependencyProperty.Register("ID", typeof(string), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(""));

        /// <summary>
        /// A new token counts as always valid unless the constructor copies a different flag from
        /// an existing token.
        /// </summary>
        public static readonly DependencyProperty AlwaysValidProperty =
            DependencyProperty.Register("AlwaysValid", typeof(Boolean), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// This default is computed once, when the type's static fields are initialised, not per
        /// instance; the constructor therefore always assigns ValidFrom itself.
        /// </summary>
        public static readonly DependencyProperty ValidFromProperty =
            DependencyProperty.Register("ValidFrom", typeof(DateTime), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(DateTime.Now));

        /// <summary>
        /// Like ValidFrom's default, fixed at type initialisation to seven days after that moment;
        /// the constructor overwrites it for both new and existing tokens.
        /// </summary>
        public static readonly DependencyProperty ValidToProperty =
            DependencyProperty.Register("ValidTo", typeof(DateTime), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(DateTime.Now + new TimeSpan(7,0,0,0)));

        /// <summary>
        /// Only stored and exposed for binding; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register("Selected", typeof(Boolean), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// The command properties stay null until InitCommands runs inside the constructor, so they
        /// are always set before any binding can use them.
        /// </summary>
        public static readonly DependencyProperty AddCommandProperty =
            DependencyProperty.Register("AddCommand", typeof(ICommand), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty OneDayCommandProperty =
            DependencyProperty.Register("OneDayCommand", typeof(ICommand), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SevenDaysCommandProperty =
            DependencyProperty.Register("SevenDaysCommand", typeof(ICommand), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty FourteenDaysCommandProperty =
            DependencyProperty.Register("FourteenDaysCommand", typeof(ICommand), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty OneMonthCommandProperty =
            DependencyProperty.Register("OneMonthCommand", typeof(ICommand), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SixMonthsCommandProperty =
            DependencyProperty.Register("SixMonthsCommand", typeof(ICommand), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty OneYearCommandProperty =
            DependencyProperty.Register("OneYearCommand", typeof(ICommand), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SelectedTokenProfileProperty =
            DependencyProperty.Register("SelectedTokenProfile", typeof(AccessControlTokenProfile), typeof(AccessControlTokenViewModel), new UIPropertyMetadata(null));

        #endregion

        #region Properties

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string ID
        {
            get { return (string)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }       

        public Boolean AlwaysValid
        {
            get { return (Boolean)GetValue(AlwaysValidProperty); }
            set { SetValue(AlwaysValidProperty, value); }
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

        public Boolean Selected
        {
            get { return (Boolean)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public ICommand AddCommand
        {
            get { return (ICommand)GetValue(AddCommandProperty); }
            set { SetValue(AddCommandProperty, value); }
        }

        public ICommand OneDayCommand
        {
            get { return (ICommand)GetValue(OneDayCommandProperty); }
            set { SetValue(OneDayCommandProperty, value); }
        }

        public ICommand SevenDaysCommand
        {
            get { return (ICommand)GetValue(SevenDaysCommandProperty); }
            set { SetValue(SevenDaysCommandProperty, value); }
        }

        public ICommand FourteenDaysCommand
        {
            get { return (ICommand)GetValue(FourteenDaysCommandProperty); }
            set { SetValue(FourteenDaysCommandProperty, value); }
        }

        public ICommand OneMonthCommand
        {
            get { return (ICommand)GetValue(OneMonthCommandProperty); }
            set { SetValue(OneMonthCommandProperty, value); }
        }

        public ICommand SixMonthsCommand
        {
            get { return (ICommand)GetValue(SixMonthsCommandProperty); }
            set { SetValue(SixMonthsCommandProperty, value); }
        }

        public ICommand OneYearCommand
        {
            get { return (ICommand)GetValue(OneYearCommandProperty); }
            set { SetValue(OneYearCommandProperty, value); }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Unlike the other commands this is a plain property with no change notification, assigned
        /// once in InitCommands.
        /// </summary>
        public ICommand RemoveCommand { get; protected set; }

        /// <summary>
        /// Filled once by InitTokenProfiles from the list given to the constructor.
        /// </summary>
        public ObservableCollection<AccessControlTokenProfile> TokenProfiles { get; protected set; }

        public AccessControlTokenProfile SelectedTokenProfile 
        { 
            get { return (AccessControlTokenProfile)GetValue(SelectedTokenProfileProperty); }
            set { SetValue(SelectedTokenProfileProperty, value); }
        }

        #endregion

        #region Life Time Management

        /// <summary>
        /// itemEditorVm must be non-null for the add and remove commands to work; token may be null
        /// for a new entry and tokenProfiles may be null for an empty profile list.
        /// </summary>
        public AccessControlTokenViewModel(AccessControlMasterDataItemViewModel itemEditorVm, AccessControlToken token, List<AccessControlTokenProfile> tokenProfiles)
        {
            this.ItemEditorVm = itemEditorVm;
            this.Token = token;

            // token profiles
            this.TokenProfiles = new ObservableCollection<AccessControlTokenProfile>();
            // Runs before the token values are copied, so the first profile is preselected and
            // only replaced when the existing token carries its own profile.
            InitTokenProfiles(tokenProfiles);

            InitCommands();

            // set the start date to current date time and the stop date to one day later
            // because the default used to set the entire watch period and that was a little
            // confusing
            if (token == null)
            {
                // A new token starts now and ends exactly one day later; ID and Name keep their
                // empty-string defaults and AlwaysValid stays true.
                this.ValidFrom = DateTime.Now;
                this.ValidTo = this.ValidFrom + new TimeSpan(1, 0, 0, 0);
            }
            else
            {
                this.ID = token.ID;
                this.Name = token.Name;
                this.ValidFrom = token.ValidFrom;
                this.ValidTo = token.ValidTo;
                this.AlwaysValid = token.AlwaysValid;
                // A null profile leaves the first entry of TokenProfiles selected, or nothing if
                // the list was empty.
                if (token.Profile != null)
                    this.SelectedTokenProfile = token.Profile;
            }
        }

        #endregion

        #region Private Members

        private AccessControlMasterDataItemViewModel ItemEditorVm;

        /// <summary>
        /// Kept from the constructor, but Convert builds its result from the bound properties, not
        /// from this object.
        /// </summary>
        private AccessControlToken Token;

        /// <summary>
        /// Clears first, so calling it again replaces the list instead of appending; a null or
        /// empty input leaves the list empty and the selection untouched.
        /// </summary>
        private void InitTokenProfiles(List<AccessControlTokenProfile> tokenProfiles)
        {
            this.TokenProfiles.Clear();
            if (tokenProfiles != null)
            {
                this.TokenProfiles.AddRange(tokenProfiles);
                if (TokenProfiles.Count > 0)
                {
                    this.SelectedTokenProfile = TokenProfiles[0];
                }
            }
        }

        /// <summary>
        /// Every duration command ignores its parameter and measures from the current ValidFrom, so
        /// changing the start first and then pressing a duration gives an end relative to the new
        /// start.
        /// </summary>
        private void InitCommands()
        {
            AddCommand = new RelayCommand((param) => AddCommandHandler());
            RemoveCommand = new RelayCommand((param) => RemoveCommandHandler());
            OneDayCommand = new RelayCommand((param) => SetDayCommandHandler(1));
            SevenDaysCommand = new RelayCommand((param) => SetDayCommandHandler(7));
            FourteenDaysCommand = new RelayCommand((param) => SetDayCommandHandler(14));
            OneMonthCommand = new RelayCommand((param) => SetMonthCommandHandler(1));
            SixMonthsCommand = new RelayCommand((param) => SetMonthCommandHandler(6));
            OneYearCommand = new RelayCommand((param) => SetYearCommandHandler(1));
        }

        /// <summary>
        /// Only a non-empty ID hands this view model to the owning editor; an empty ID shows the
        /// info message instead and nothing is added.
        /// </summary>
        private void AddCommandHandler()
        {
            if (this.ID != String.Empty && this.ID != "")
                this.ItemEditorVm.AddToken(this);
            else
                VmsDialogs.ShowInfo(Resource1.AccessControlMasterDataEditor_DuplicteToken_Msg, "");
        }

        private void RemoveCommandHandler()
        {
            this.ItemEditorVm.RemoveToken(this);
        }

        /// <summary>
        /// Example: ValidFrom on the 3rd at 09:00 with days = 7 gives ValidTo on the 10th at 09:00;
        /// the time of day is kept.
        /// </summary>
        private void SetDayCommandHandler(int days)
        {
            this.ValidTo = this.ValidFrom.AddDays(days);
        }

        private void SetMonthCommandHandler(int months)
        {
            // AddMonths clamps to the last valid day, so a start on the 31st plus one month ends
            // on the 30th of a 30-day month.
            this.ValidTo = this.ValidFrom.AddMonths(months);
        }

        private void SetYearCommandHandler(int years)
        {
            // A start on 29 February plus one year ends on 28 February, again by the clamping
            // AddMonths/AddYears perform.
            this.ValidTo = this.ValidFrom.AddYears(years);
        }

        private void Clear()
        {
            ID = "";
        }

        /// <summary>
        /// Returns a new token each call; Profile holds the same profile object that is selected in
        /// the list, not a copy of it.
        /// </summary>
        public static AccessControlToken Convert(AccessControlTokenViewModel vm)
        {
            AccessControlToken token = new AccessControlToken()
            {
                Name = vm.Name,
                ID = vm.ID,
                Profile = vm.SelectedTokenProfile,
                ValidFrom = vm.ValidFrom,
                ValidTo = vm.ValidTo,
                AlwaysValid = vm.AlwaysValid
            };

            return token;
        }

        #endregion
    }
}
