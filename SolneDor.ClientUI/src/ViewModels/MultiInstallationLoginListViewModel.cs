/*
 * Backs a list of installation login entries together with one shared form (Name, Host, Port,
 * UseNatMapping) that serves both to add a new installation and to edit a selected one. Assigning
 * EditedElement switches the form between edit mode, where it is loaded from that element, and add
 * mode, where it is reset to defaults. Save and Discard end an edit by clearing EditedElement
 * again. Adding builds a temporary entry and connects it, and only the connect callback puts a new
 * element into Elements, built from the configuration. Each form change goes through OnChange to
 * refresh every command's CanExecute, each change to Elements renumbers SortIndex, and SaveChanges
 * writes the whole global configuration.
 */
using GalaSoft.MvvmLight.Messaging;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;
using System;
using System.Linq;
using System.Windows;

namespace SolneDor.ClientUI.ViewModels
{
    public class MultiInstallationLoginListViewModel : InstallationChoiceListViewModel
    {
        /// <summary>
        /// Explicitly assigned owner window; while it is null the getter falls back to
        /// VmsDialogs.OwnerWindow.
        /// </summary>
        private Window _ownerProperty;

        public Window Owner
        {
            get { return _ownerProperty ?? VmsDialogs.OwnerWindow; }
            set
            {
                _ownerProperty = value;
                // Only elements already in the list receive the new owner; elements added later
                // get it in the add callback of AddModeAddExecute.
                foreach (MultiInstallationLoginViewModel element in Elements)
                {
                    element.Owner = value;
                }
            }
        }

        // Name
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(MultiInstallationLoginListViewModel), new UIPropertyMetadata(string.Empty, OnChange));

        /// <summary>
        /// Form field shared by add and edit modes; its registration routes every change through
        /// OnChange, so command availability follows the input.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        // Host
        public static readonly DependencyProperty HostProperty = DependencyProperty.Register("Host", typeof(string), typeof(MultiInstallationLoginListViewModel), new UIPropertyMetadata(string.Empty, OnChange));

        public string Host
        {
            get { return (string)GetValue(HostProperty); }
            set { SetValue(HostProperty, value); }
        }

        // Port
        public static readonly DependencyProperty PortProperty = DependencyProperty.Register("Port", typeof(int), typeof(MultiInstallationLoginListViewModel), new UIPropertyMetadata(60000, OnChange));

        /// <summary>
        /// 60000 is both the registered default and the value the form is reset to in add mode and
        /// after a successful add; save and add both require Port &gt; 0.
        /// </summary>
        public int Port
        {
            get { return (int)GetValue(PortProperty); }
            set { SetValue(PortProperty, value); }
        }

        // UseNatMapping
        public static readonly DependencyProperty UseNatMappingProperty = DependencyProperty.Register("UseNatMapping", typeof(bool), typeof(MultiInstallationLoginListViewModel), new UIPropertyMetadata(false, OnChange));

        public bool UseNatMapping
        {
            get { return (bool)GetValue(UseNatMappingProperty); }
            set { SetValue(UseNatMappingProperty, value); }
        }

        // UseSameCredentialsForAllInstallations
        public bool UseSameCredentialsForAllInstallations
        {
            // Not a dependency property: it reads and writes the global configuration directly, so
            // it raises no OnChange, and it is written to disk only through SaveChanges.
            get { return ConfigurationManager.Conf.UseSameCredentialsForAllInstallations; }
            set { ConfigurationManager.Conf.UseSameCredentialsForAllInstallations = value; }
        }

        // EditMode
        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(bool), typeof(MultiInstallationLoginListViewModel), new UIPropertyMetadata(false, OnEditModeChange));

        /// <summary>
        /// Shared change callback for the form properties; it casts the source directly, so it
        /// assumes it is registered only on this type.
        /// </summary>
        protected static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((MultiInstallationLoginListViewModel)source).OnChange();
        }

        private static void OnEditModeChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            MultiInstallationLoginListViewModel vm = source as MultiInstallationLoginListViewModel;
            if (vm != null)
            {
                vm.OnEditModeChange();
            }
        }

        public bool EditMode
        {
            get { return (bool)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        /// <summary>
        /// Keeps EditMode from staying true without an edited element: setting it while
        /// EditedElement is null flips it back to false, and that second change re-enters here with
        /// false and stops.
        /// </summary>
        private void OnEditModeChange()
        {
            if (EditMode && EditedElement == null)
            {
                EditMode = false;
            }
        }

        private MultiInstallationLoginViewModel _editedElementProperty;

        /// <summary>
        /// Private; set through Edit, EditModeSaveExecute and EditModeDiscardExecute.
        /// </summary>
        private MultiInstallationLoginViewModel EditedElement
        {
            get { return _editedElementProperty; }
            set
            {
                // The field is assigned before EditMode is set to true, so OnEditModeChange
                // already sees a non-null element and does not revert edit mode.
                _editedElementProperty = value;
                if (EditedElement != null)
                {
                    // edit mode
                    EditMode = true;
                    // Loads the element's current property values, which may include pending edits
                    // that are not yet saved to its settings.
                    Name = EditedElement.Name;
                    Host = EditedElement.Host;
                    Port = EditedElement.Port;
                    UseNatMapping = EditedElement.UseNatMapping;
                }
                else
                {
                    // add mode
                    EditMode = false;
                    Name = string.Empty;
                    Host = string.Empty;
                    Port = 60000;
                    UseNatMapping = false;
                }
            }
        }

        // EditCommand
        public RelayCommand EditCommand { get; private set; }

        private void EditExecute()
        {
            // ToList takes a snapshot; with several entries selected each one is passed to Edit in
            // turn, so the last selected one in list order ends up as EditedElement.
            foreach (MultiInstallationLoginViewModel element in Elements.FindAll(e => e.IsSelected).Cast<MultiInstallationLoginViewModel>().ToList())
            {
                Edit(element);
            }
        }

        private bool EditCanExecute()
        {
            // Enabled as soon as at least one element is selected.
            return Elements.Exists(e => e.IsSelected);
        }

        /// <summary>
        /// Also reached from an element's own EditCommand through its list reference.
        /// </summary>
        public void Edit(MultiInstallationLoginViewModel element)
        {
            EditedElement = element;
        }

        // RemoveCommand
        public RelayCommand RemoveCommand { get; private set; }

        private void RemoveExecute()
        {
            // The selection is copied before the loop because Remove takes elements out of
            // Elements while it iterates; each element asks for its own confirmation.
            foreach (MultiInstallationLoginViewModel element in Elements.FindAll(e => e.IsSelected).Cast<MultiInstallationLoginViewModel>().ToList())
            {
                Remove(element);
            }
        }

        private bool RemoveCanExecute()
        {
            return Elements.Exists(e => e.IsSelected);
        }

        /// <summary>
        /// On Yes, every configuration entry with the element's InstallationID is dropped, and then
        /// the element itself; this method does not call ConfigurationManager.Save, and removing
        /// the element renumbers SortIndex through ElementsChanged.
        /// </summary>
        public void Remove(MultiInstallationLoginViewModel element)
        {
            if (VmsDialogs.ShowQuestion(Owner, string.Format(Resource1.MultiInstallationLogin_Remove_Message, element.Name)) == VmsDialogResult.Yes)
            {
                // Remove from Configuration
                ConfigurationManager.Conf.Installations.RemoveAll(e => e.InstallationID.Equals(element.InstallationID));

                // Remove from Elements
                Elements.Remove(element);
            }
        }

        // EditModeSaveCommand
        public RelayCommand EditModeSaveCommand { get; private set; }

        /// <summary>
        /// Only reachable when EditModeSaveCanExecute holds, so EditedElement is not null here; the
        /// form values are pushed into the element, its SaveChanges copies them into its
        /// InstallationSettings, and clearing EditedElement returns the form to add mode with
        /// default values.
        /// </summary>
        private void EditModeSaveExecute()
        {
            EditedElement.Name = Name;
            EditedElement.Host = Host;
            EditedElement.Port = Port;
            EditedElement.UseNatMapping = UseNatMapping;
            EditedElement.SaveChanges();
            EditedElement = null;
        }

        private bool EditModeSaveCanExecute()
        {
            // Needs edit mode with an element and a non-empty Name and Host plus a positive Port;
            // for example, Port 0 or an empty Host keeps Save disabled.
            return EditMode && EditedElement != null && Name != null && !Name.Equals(string.Empty) && Host != null && !Host.Equals(string.Empty) && Port > 0;
        }

        // EditModeDiscardCommand
        public RelayCommand EditModeDiscardCommand { get; private set; }

        /// <summary>
        /// The element reloads its own fields from its settings, and clearing EditedElement resets
        /// the form, so the form's edits are dropped as well.
        /// </summary>
        private void EditModeDiscardExecute()
        {
            EditedElement.DiscardChanges();
            EditedElement = null;
        }

        private bool EditModeDiscardCanExecute()
        {
            return EditMode && EditedElement != null;
        }

        // AddModeAddCommand
        public RelayCommand AddModeAddCommand { get; private set; }

        private void AddModeAddExecute()
        {
            // Settings built from the form; the object initializer assigns Host and Port on the
            // existing EntityMgr instance instead of creating a new one.
            InstallationSettings installationSettings = new InstallationSettings
            {
                Name = Name, 
                EntityMgr =
                {
                    Host = Host,
                    Port = Port
                },
                UseNatMapping = UseNatMapping
            };

            // Temporary entry with no list and no change callback; Connect shows the login, and
            // this entry is not added to Elements itself.
            new MultiInstallationLoginViewModel(null, installationSettings, null)
            {
                Owner = Owner,
                ConnectFinishedCallback = installationID =>
                {
                    // Copy created config element with new Name to Configuration
                    InstallationSettings config = ConfigurationManager.Conf.Installations.Find(e => e.InstallationID.Equals(installationID));
                    // Expects the login to have added a settings entry with this ID to
                    // Conf.Installations; the name is the form's Name at the moment the callback
                    // runs.
                    config.Name = Name;

                    // Add Element to Elements
                    MultiInstallationLoginViewModel element = (MultiInstallationLoginViewModel)CreateNew(config);
                    element.IsSelectedEnabled = true;
                    element.Owner = Owner;
                    // Adding raises CollectionChanged, so the new entry's SortIndex becomes its
                    // position at the end of the list.
                    Elements.Add(element);

                    // Reset input values
                    Name = string.Empty;
                    Host = string.Empty;
                    Port = 60000;
                    UseNatMapping = false;
                }
            }.Connect();
        }

        private bool AddModeAddCanExecute()
        {
            // Adding is allowed only outside edit mode and with the same field rules as saving.
            return !EditMode && EditedElement == null && Name != null && !Name.Equals(string.Empty) && Host != null && !Host.Equals(string.Empty) && Port > 0;
        }

        /// <summary>
        /// Overrides the inherited rule so that OK is always available, whatever is selected.
        /// </summary>
        protected override bool OkCanExecute()
        {
            return true;
        }

        /// <summary>
        /// The base is given a predicate that accepts every installation ID.
        /// </summary>
        public MultiInstallationLoginListViewModel() : base(InstallationChoiceMode.SelectorAnyState, installationID => true)
        {
            // From now on, every change to Elements renumbers the SortIndex of all entries.
            Elements.CollectionChanged += ElementsChanged;

            // EditCommand
            EditCommand = new RelayCommand(param => EditExecute(), param => EditCanExecute());

            // RemoveCommand
            RemoveCommand = new RelayCommand(param => RemoveExecute(), param => RemoveCanExecute());

            // EditModeSaveCommand
            EditModeSaveCommand = new RelayCommand(param => EditModeSaveExecute(), param => EditModeSaveCanExecute());

            // EditModeDiscardCommand
            EditModeDiscardCommand = new RelayCommand(param => EditModeDiscardExecute(), param => EditModeDiscardCanExecute());

            // AddModeAddCommand
            AddModeAddCommand = new RelayCommand(param => AddModeAddExecute(), param => AddModeAddCanExecute());
        }

        /// <summary>
        /// The null checks let this run before the constructor has created all commands.
        /// </summary>
        protected override void OnChange()
        {
            base.OnChange();

            if (EditCommand != null)
            {
                EditCommand.FireCanExecuteChanged();
            }
            if (RemoveCommand != null)
            {
                RemoveCommand.FireCanExecuteChanged();
            }
            if (EditModeSaveCommand != null)
            {
                EditModeSaveCommand.FireCanExecuteChanged();
            }
            if (EditModeDiscardCommand != null)
            {
                EditModeDiscardCommand.FireCanExecuteChanged();
            }
            if (AddModeAddCommand != null)
            {
                AddModeAddCommand.FireCanExecuteChanged();
            }
        }

        /// <summary>
        /// Ignores the event details and renumbers the whole list; for example, after removing
        /// index 1 of three entries the former index 2 gets SortIndex 1.
        /// </summary>
        private void ElementsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Save SortIndex of InstallationSettings
            for (int i = 0; i < Elements.Count; i++)
            {
                Elements[i].InstallationSettings.SortIndex = i;
            }
        }

        /// <summary>
        /// Saves the entire global configuration, including removals, sort order, the
        /// shared-credentials flag and saved edits.
        /// </summary>
        public void SaveChanges()
        {
            ConfigurationManager.Save(ConfigurationManager.Conf);
        }
    }
}
